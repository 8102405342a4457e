/*
 * A settings sheet that slides up from below the screen, shows four switches reflecting the global
 * flags, and lets the user toggle auto-next, auto-explain and night mode. init(caller) positions
 * the sheet, starts a 0.2 s slide with a mask fade, and sets each switch sprite. Start also
 * records the current key receiver as caller, so whichever of Start and init runs later decides
 * which receiver is restored. Done, or the A or Escape key, slides the sheet back down, hands key
 * input back and destroys the panel.
 */
using DG.Tweening;
using UnityEngine;

public class PanelSet : MonoBehaviour
{
    public GameObject content;
    public GameObject switch1;
    public GameObject switch2;
    public GameObject switch3;
    public GameObject switch4;
    public tk2dSlicedSprite mask;

    public Color from;
    public Color to;
    private float colorTime;
    private GameObject caller;
    // Use this for initialization
    void Start()
    {
        setCurrentGO();
        UIAdjustment();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void setCurrentGO()
    {
        caller = keyMonitor.getInstance().CurrentReceiver;
        keyMonitor.getInstance().CurrentReceiver = gameObject;
    }

    void UIAdjustment()
    {
        if (UIadaptation.getXY().x <= UIadaptation.getXY().y)
        {
            // Only the content is scaled on screens that are not wider than tall. init applies the
            // same factor to the slide distance.
            content.transform.localScale = new Vector3(UIadaptation.getOnly(), UIadaptation.getOnly(), 1f);
        }
        else
        {

        }
    }

    void onKeyCode(KeyCode kc)
    {
        if (kc == KeyCode.A || kc == KeyCode.Escape)
        {
            onButtonDone();
        }
    }


    void init(GameObject caller)
    {
        LockScreen.getInstance().lockAll();

        this.caller = caller;
        // The content starts 4.8 units below centre times the screen's Y factor, and is hidden
        // until the tween raises it.
        content.transform.localPosition = new Vector3(0, -4.8f * UIadaptation.getXY().y, 0);
        colorTime = 0f;
        mask.color = from;
        if (UIadaptation.getXY().x <= UIadaptation.getXY().y)
        {
            // The rise is 4.8 × getOnly() on portrait-like screens and a plain 4.8 otherwise, so
            // the visible height matches the content scaling. The unlock happens only when the
            // tween completes.
            content.transform.DOLocalMoveY(-4.8f * UIadaptation.getXY().y + 4.8f * UIadaptation.getOnly(), 0.2f).OnComplete(() =>
            {
                LockScreen.getInstance().unlockAll();
            }).OnUpdate(() =>
            {
                colorTime += Time.deltaTime;
                mask.color = Color.Lerp(from, to, colorTime / 0.2f);
            });
        }
        else
        {
            content.transform.DOLocalMoveY(-4.8f * UIadaptation.getXY().y + 4.8f, 0.2f).OnComplete(() =>
       {
           LockScreen.getInstance().unlockAll();
       }).OnUpdate(() =>
       {
           colorTime += Time.deltaTime;
           mask.color = Color.Lerp(from, to, colorTime / 0.2f);
       });
        }

        // Sprite "11" is shown when a flag is set and "1" when it is cleared. Each switch mirrors
        // one Exchange flag.
        if (Exchange.isAutoNext == true)
        {
            switch1.GetComponent<tk2dSprite>().SetSprite("11");
        }
        else
        {
            switch1.GetComponent<tk2dSprite>().SetSprite("1");
        }

        if (Exchange.isAutoExplain == true)
        {
            switch2.GetComponent<tk2dSprite>().SetSprite("11");
        }
        else
        {
            switch2.GetComponent<tk2dSprite>().SetSprite("1");
        }

        if (Exchange.isSound == true)
        {
            switch3.GetComponent<tk2dSprite>().SetSprite("11");
        }
        else
        {
            switch3.GetComponent<tk2dSprite>().SetSprite("1");
        }

        if (Exchange.isNight == true)
        {
            switch4.GetComponent<tk2dSprite>().SetSprite("11");
        }
        else
        {
            switch4.GetComponent<tk2dSprite>().SetSprite("1");
        }
    }

    void onButtonDone()
    {
        colorTime = 0f;
        mask.color = to;
        LockScreen.getInstance().lockAll();
        // Tweens back to the start position from init, fading the mask from "to" back to "from".
        // The receiver is restored and the object destroyed only on completion.
        content.transform.DOLocalMoveY(-4.8f * UIadaptation.getXY().y, 0.2f).OnComplete(() =>
       {
           LockScreen.getInstance().unlockAll();
           keyMonitor.getInstance().CurrentReceiver = caller;
           Destroy(gameObject);
       }).OnUpdate(() =>
       {
           colorTime += Time.deltaTime;
           mask.color = Color.Lerp(to, from, colorTime / 0.2f);
       });
    }

    void onButton1()
    {
        // The current state is read from Exchange, but the new value is written through UserData.
        // The animation starts from frame 1 of the open or close clip.
        if (Exchange.isAutoNext == true)
        {
            switch1.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("switchClose", 1);
            UserData.getInstance().IsAutoNext = false;
        }
        else
        {
            switch1.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("switchOpen", 1);
            UserData.getInstance().IsAutoNext = true;
        }
    }

    void onButton2()
    {
        if (Exchange.isAutoExplain == true)
        {
            switch2.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("switchClose", 1);
            UserData.getInstance().IsAutoExplain = false;
        }
        else
        {
            switch2.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("switchOpen", 1);
            UserData.getInstance().IsAutoExplain = true;
        }
    }

    void onButton3()
    {

    }

    void onButton4()
    {
        if (Exchange.isNight == true)
        {
            switch4.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("switchClose", 1);
            UserData.getInstance().IsNight = false;
        }
        else
        {
            switch4.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("switchOpen", 1);
            UserData.getInstance().IsNight = true;
        }

        // Broadcast after every toggle, so listeners of "onNight" can react to the new night
        // setting.
        Messenger.Broadcast("onNight");
    }
}

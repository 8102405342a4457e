/*
 * Lists saved exam results for the current license type and the subject in kemu, and lets the user
 * open one in a review panel or delete them all. init saves the previous key receiver, reads the
 * exam_result rows into tiles and slides the panel in from the right. A tile's name holds
 * "id|start", and list maps each id to its detail string, so a press can rebuild the answers and
 * hand them to the review panel. The clear dialog sets isClear, which blocks onBack until Yes or
 * No closes it, and LockScreen is locked for each slide and unlocked when it ends.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using DG.Tweening;

public class PanelResult : MonoBehaviour {

    public Color from;
    public Color to;
    public Color colorDown;
    public Color colorRight;
    public Color colorWrong;
    public GameObject tileInstantiate;
    public GameObject panelReviewInstantiate;
    private GameObject panelList;
    /// <summary>
    /// Vertical spacing between tiles in the scroll content, and the unit used to compute
    /// ContentLength.
    /// </summary>
    private float tileHeight=1;
    /// <summary>
    /// Key receiver that was active before this panel, restored when the panel closes.
    /// </summary>
    private GameObject caller;
    /// <summary>
    /// Result id mapped to its detail string, filled by setContentTile and emptied by clearContent.
    /// </summary>
    private Dictionary<int,string> list=new Dictionary<int,string>();
    /// <summary>
    /// Subject number taken from init; used in the query, the delete and the review panel's init.
    /// </summary>
    private int kemu;
    public GameObject none;
    public GameObject panelScroll;
    public GameObject panelClear;
    public GameObject pTop;
    public tk2dSlicedSprite maskClear;
    public GameObject hint;
    private float colorTime;
    private bool isClear;
    private GameObject currentItem;
    private int[] arrayInt;

    // Use this for initialization
	void Start () {
        ADControl.getInstance().BannerIsShow = false;
      
	}
    /// <summary>
    /// Scales the panel uniformly by getOnly only when the x factor is not larger than y; otherwise
    /// the scale is left unchanged.
    /// </summary>
    private void UIAdjustment()
    {
        if (UIadaptation.getXY().x <= UIadaptation.getXY().y) 
        {
           this.gameObject.transform.localScale=new Vector3(UIadaptation.getOnly(),UIadaptation.getOnly(),1);
        }
        else
        {
        }
    }
    private void setCurrentGO()
    {
        caller = keyMonitor.getInstance().CurrentReceiver;
        keyMonitor.getInstance().CurrentReceiver = this.gameObject;
    }
    /// <summary>
    /// A and Escape both close the panel.
    /// </summary>
    private void onKeyCode(KeyCode kc)
    {
        if (kc == KeyCode.A || kc == KeyCode.Escape)
        {
            onBack();
        }
    }
    /// <summary>
    /// obs must hold the subject as an int at index 0 and the list panel at index 1. The panel is
    /// first placed off-screen to the right at 6.4 times the x factor, then waitTimeTra slides it
    /// in.
    /// </summary>
    private void init(object[] obs)
    {
        setCurrentGO ();
        UIAdjustment();
        this.transform.localPosition = new Vector3(6.4f *UIadaptation.getXY().x, UIadaptation.getXY().y*4.8f, -2);
        kemu =(int)obs[0];
        panelList = obs[1] as GameObject;     
        LockScreen.getInstance().lockAll();
        setContentTile();
       StartCoroutine (waitTimeTra ());
    }
    private void onBack()
    {
        // Ignored while the clear dialog is open.
        if (!isClear)
        {
            LockScreen.getInstance().lockAll();
            // The banner, key receiver and screen lock are restored only after the slide-out ends,
            // just before the object is destroyed; list is cleared right away.
            this.transform.DOLocalMoveX(6.4f * UIadaptation.getXY().x, Exchange.PageMoveTime).OnComplete(() =>
            {
                ADControl.getInstance().BannerIsShow = true;
                keyMonitor.getInstance().CurrentReceiver = caller;
                LockScreen.getInstance().unlockAll();
                Destroy(this.gameObject);
            });
            list.Clear();
            list = null;
            arrayInt = null;
        }
    }
    private void onClear()
    {
        // Does nothing when there are no results to delete.
        if (list.Count > 0)
        {
            isClear = true;
            LockScreen.getInstance().lockAll();
            panelClear.SetActive(true);
            colorTime = 0;
            maskClear.color = from;
            // The mask colour is eased by elapsed time over 0.2s, e.g. after 0.1s it is halfway
            // from from to to; Color.Lerp clamps t past 1.
            hint.transform.DOMoveY(0, 0.2f).OnComplete(() =>
            {
                LockScreen.getInstance().unlockAll();
            }).OnUpdate(() =>
            {
                colorTime += Time.deltaTime;
                maskClear.color = Color.Lerp(from, to, colorTime / 0.2f);
            });
        }    
    }
    /// <summary>
    /// Confirms deletion: fades the mask back from to to from, hides the dialog, then clearContent
    /// removes the tiles and the database rows.
    /// </summary>
    private void onClearYes()
    {
        LockScreen.getInstance().lockAll();
        colorTime = 0;
        maskClear.color = to;
        hint.transform.DOLocalMoveY(1, 0.2f).OnComplete(() =>
           {
               LockScreen.getInstance().unlockAll();
               panelClear.SetActive(false);
               clearContent();
               isClear = false;
           }).OnUpdate(() => 
           {
               colorTime += Time.deltaTime;
               maskClear.color = Color.Lerp(to,from, colorTime / 0.2f);
           });     
    }
    /// <summary>
    /// Same fade-out as onClearYes, but the results are kept.
    /// </summary>
    private void onClearNo()
    {
        LockScreen.getInstance().lockAll();
        colorTime = 0;
        maskClear.color = to;
        hint.transform.DOLocalMoveY(1, 0.2f).OnComplete(() =>
        {
            LockScreen.getInstance().unlockAll();
            panelClear.SetActive(false);
            isClear = false;
        }).OnUpdate(() =>
        {
            colorTime += Time.deltaTime;
            maskClear.color = Color.Lerp(to, from, colorTime / 0.2f);
        });
    }

    /// <summary>
    /// Keeps the id before the first "|" and swaps in the new start, e.g. "12|3" with 5 becomes
    /// "12|5", so the next press on this tile passes the new start.
    /// </summary>
    private void onReflesh(int startNum)
    {
        currentItem.name = currentItem.name.Substring(0, currentItem.name.IndexOf("|")) + "|" + startNum.ToString();
    }

    private void onButtonDown(tk2dUIItem source)
    {
        source.gameObject.GetComponent<tk2dSlicedSprite>().color = colorDown;
    }
    private void onButtonUp(tk2dUIItem source)
    {
        source.gameObject.GetComponent<tk2dSlicedSprite>().color = Color.white;
    }
    private void onButtonPress(tk2dUIItem source)
    {
        currentItem = source.gameObject;
            // Tile names are "id|start" as built in setContentTile.
            string id= source.gameObject.name.Split('|')[0];
            string startNum = source.gameObject.name.Split('|')[1];
            string detail = list[int.Parse(id)];

            // Detail is a "|"-separated list of "number:text" entries, e.g. "1:A|0:B" gives result
            // [1,0] and review ["A","B"]; each entry needs a ":" and an integer before it.
            string[] entries = detail.Split('|');
            string[] pair;
            int[] result = new int[entries.Length];
            // Exchange.review is shared state, so any earlier list is emptied and replaced before
            // the review panel reads it.
            if (Exchange.review != null)
            {
                Exchange.review.Clear();
                Exchange.review = null;
            }
            Exchange.review = new List<string>();
            for (int i = 1; i <= entries.Length; i++)
            {
                pair = null;
                pair = entries[i - 1].Split(':');
                Exchange.review.Add(pair[1]);
                result[i - 1] = int.Parse(pair[0]);
            }
            entries = null;
            pair = null;
            GameObject panel = (GameObject)GameObject.Instantiate(panelReviewInstantiate);
            // Sends this panel as the last argument; currentItem remembers which tile was opened.
            panel.SendMessage("init", new object[] { kemu,int.Parse(startNum),int.Parse(id),result,panelList,this.gameObject});
            LockScreen.getInstance().lockAll();
            arrayInt = result;
    }

    private void clearContent()
    {
        // Destroys the whole "content" container and resets the scroll area to empty at the top.
        Destroy(panelScroll.transform.FindChild("content").gameObject);
        panelScroll.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = 0;
        panelScroll.GetComponent<tk2dUIScrollableArea>().ContentLength = 0;
        panelScroll.GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0);
        // Deletes the stored results for this license type and subject.
        DataBaseControl.getInstance().deletelExamResult(UserData.getInstance().LicenseTypes.ToString(), kemu.ToString());
        list.Clear();
        none.SetActive(true);
    }

    private void setContentTile() 
    {
        int licenseType=UserData.getInstance().LicenseTypes;
        string score = string.Empty;
        string useTime = string.Empty;
        string examTime = string.Empty;
        DbAccess db;
        string uri = DataBaseControl.DBPath;
        db = new DbAccess("URI=file:" + uri);
        // Newest first, so the highest id becomes the top tile.
        SqliteDataReader reader = db.ExecuteQuery("select * from exam_result where licenseType=" + licenseType + " and kemu=" + kemu + " ORDER BY id DESC");
        while (reader.Read())
        {
            score = reader.GetString(reader.GetOrdinal("score"));
            useTime = reader.GetString(reader.GetOrdinal("usetime"));
            examTime = reader.GetString(reader.GetOrdinal("examtime"));
            // A repeated id would make Add throw.
            list.Add(reader.GetInt32(reader.GetOrdinal("id")), reader.GetString(reader.GetOrdinal("detail")));

            GameObject obj = (GameObject)GameObject.Instantiate(tileInstantiate);
            obj.gameObject.name = reader.GetInt32(reader.GetOrdinal("id")).ToString() + "|"+reader.GetString(reader.GetOrdinal("start"));
            obj.GetComponent<tk2dUIItem>().OnDownUIItem += onButtonDown;
            obj.GetComponent<tk2dUIItem>().OnUpUIItem += onButtonUp;
            obj.GetComponent<tk2dUIItem>().OnClickUIItem += onButtonPress;
            obj.transform.parent = panelScroll.GetComponent<tk2dUIScrollableArea>().contentContainer.transform;
            // Each tile sits below the previous one; with tileHeight 1 the first is at y -0.5 and
            // the second at -1.5.
            obj.transform.localPosition = new Vector3(0, -tileHeight / 2 - (list.Count - 1) * tileHeight, 0);
            obj.transform.localScale = new Vector3(1, 1, 1);
            tk2dTextMesh textScore = obj.transform.FindChild("score").GetComponent<tk2dTextMesh>();
            textScore.text = score + "分";
            obj.transform.FindChild("useTime").GetComponent<tk2dTextMesh>().text = useTime;
            obj.transform.FindChild("examTime").GetComponent<tk2dTextMesh>().text = examTime;
            tk2dTextMesh title = obj.transform.FindChild("title").GetComponent<tk2dTextMesh>();
            // Scores of 90 or more get one title in colorRight, the rest the other title in
            // colorWrong; score must parse as an integer.
            if (int.Parse(score) >= 90)
            {
                title.text = "驾考标兵";
                title.color = colorRight;
                textScore.color = colorRight;
            }
            else
            {
                title.text = "马路杀手";
                title.color = colorWrong;
                textScore.color = colorWrong;
            }
           
        }
        reader.Close();
        reader = null;
        db.CloseSqlConnection();
        db = null;
        // The empty-state object stays visible when no rows were read.
        if (list.Count > 0)
        {
            none.SetActive(false);
        }
        panelScroll.GetComponent<tk2dUIScrollableArea>().ContentLength = tileHeight * list.Count;
        // Visible height runs from pTop down to the screen bottom at -4.8 times the y factor,
        // measured in the scroll area's local space.
        float visibleHeight = panelScroll.transform.InverseTransformPoint(pTop.transform.position).y - panelScroll.transform.InverseTransformPoint(new Vector3(0, -4.8f * UIadaptation.getXY().y, 0)).y;
        panelScroll.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = visibleHeight;
    }

    /// <summary>
    /// Waits 0.1s before sliding to x 0, keeping the screen locked until the slide finishes.
    /// </summary>
    private IEnumerator waitTimeTra()
    {
        LockScreen.getInstance().lockAll();
        yield return new WaitForSeconds(0.1f);
        this.transform.DOLocalMoveX(0, Exchange.PageMoveTime).OnComplete(() =>
        {
            LockScreen.getInstance().unlockAll();
        });
    }
}

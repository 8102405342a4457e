/*
 * Shows, for one kemu, how many of the current license's incorrect-answer rows fall in each
 * chapter, and lets the user wipe them, toggle automatic removal or open the exam panel on a
 * chosen set. init stores kemu and the list panel, takes keyboard input from its previous owner,
 * fills the counts through setChapter, sets the switch sprite from Exchange.isAutoRemoveIncorrect
 * and slides the panel in. onBack reverses those steps and destroys the panel. onButtonPress loads
 * dtnum values into the shared Exchange.special list before creating the exam panel. The confirm
 * overlay opened by onClear sets isClear, which keeps onBack from running until a confirm button's
 * tween has finished.
 */
using UnityEngine;
using System.Collections;
using System.Data;
using DG.Tweening;
using Mono.Data.Sqlite;
using System.Collections.Generic;

public class PanelIncorrect : MonoBehaviour
{
    /// <summary>
    /// Ends of the overlay fade: opening goes from→to, and both closing handlers go to→from.
    /// </summary>
    public Color from;
    public Color to;
    /// <summary>
    /// Colour of a button while it is pressed; releasing it sets white again.
    /// </summary>
    public Color buttonPress;

    /// <summary>
    /// Input receiver in charge before this panel opened, given back in onBack.
    /// </summary>
    private GameObject caller;
    /// <summary>
    /// Not used here except to be passed on to each exam panel.
    /// </summary>
    private GameObject panelList;

    public GameObject buttonAll;
    public GameObject[] buttonsChapter;
    public GameObject buttonOnly;
    /// <summary>
    /// Takes over buttonOnly's position when buttonOnly is hidden for license type 1.
    /// </summary>
    public GameObject buttonSwitch;

    public GameObject panelExamInstantiate;

    public GameObject panelClear;
    /// <summary>
    /// Shows the auto-removal setting: init sets sprite "11" when it is on and "1" when it is off,
    /// and onAuto animates it afterwards.
    /// </summary>
    public GameObject switchAuto;
    public tk2dSlicedSprite maskClear;
    public GameObject hint;


    /// <summary>
    /// 1 uses K1_incorrect and numeric chapter matches; any other value uses K4_incorrect and
    /// zero-padded text matches.
    /// </summary>
    private int kemu = 1;

    /// <summary>
    /// Time spent in the running fade; each tween update adds the frame's deltaTime.
    /// </summary>
    private float colorTime;
    /// <summary>
    /// Stays true from the opening of the clear overlay until either confirm button's tween
    /// completes, and blocks onBack meanwhile.
    /// </summary>
    private bool isClear;

    void Start()
    {
        // Hides the banner; onBack turns it back on before destroying the panel.
        ADControl.getInstance().BannerIsShow = false;
    }

    void UIAdjustment()
    {
        // Scales uniformly only when the screen's x value is not greater than its y value.
        if (UIadaptation.getXY().x <= UIadaptation.getXY().y)
        {
            gameObject.transform.localScale = new Vector3(UIadaptation.getOnly(), UIadaptation.getOnly(), 1f);
        }
        else
        {
        }
    }

    void setCurrentGO()
    {
        // The previous receiver is saved first so onBack can hand input back to it.
        caller = keyMonitor.getInstance().CurrentReceiver;
        keyMonitor.getInstance().CurrentReceiver = gameObject;
    }

    void onKeyCode(KeyCode kc)
    {
        // A and Escape both go through onBack, so they respect the isClear guard.
        if (kc == KeyCode.A || kc == KeyCode.Escape)
        {
            onBack();
        }
    }

    void init(object[] obs)
    {
        // Places the panel off-screen to the right (x = 6.4 times the ratio's x); waitTimeTra
        // later moves it to 0. obs[0] must unbox to int.
        transform.localPosition = new Vector3(6.4f * UIadaptation.getXY().x, UIadaptation.getXY().y * 4.8f, -2f);
        kemu = (int)obs[0];
        panelList = obs[1] as GameObject;
        LockScreen.getInstance().lockAll();
        setCurrentGO();
        UIAdjustment();
        setChapter();
        // The switch sprite is set directly from the stored flag, with no animation, so the panel
        // opens already showing the current state.
        if (Exchange.isAutoRemoveIncorrect)
        {
            switchAuto.GetComponent<tk2dSprite>().SetSprite("11");
        }
        else
        {
            switchAuto.GetComponent<tk2dSprite>().SetSprite("1");
        }
        StartCoroutine(waitTimeTra());
    }

    void setChapter()
    {
        int licenseType = UserData.getInstance().LicenseTypes;
        string dbPath = DataBaseControl.DBPath;
        DbAccess dbAccess = new DbAccess("URI=file:" + dbPath);
        // Chapter i (1-based) is counted for button i-1.
        for (int i = 1; i <= buttonsChapter.Length; i++)
        {
            string count = "0";
            if (kemu == 1)
            {
                // For kemu 1, chapternum is matched as a number, and a null scalar leaves the
                // count at "0".
                object o = dbAccess.ExecuteScalar("select count(*) from L" + licenseType + "_incorrect where kemu=" + kemu + " and chapternum=" + i);
                if (o == null)
                { }
                else
                { count = o.ToString(); }
                o = null;
            }
            else
            {
                // For any other kemu, the chapter number is matched as text with a leading zero;
                // for example, chapter 2 becomes '02'.
                object o = dbAccess.ExecuteScalar("select count(*) from L" + licenseType + "_incorrect where kemu=" + kemu + " and chapternum='0" + i + "'");
                if (o == null)
                { }
                else
                { count = o.ToString(); }
                o = null;
            }
            buttonsChapter[i - 1].transform.FindChild("num").GetComponent<tk2dTextMesh>().text = count;
            

        }
        if (kemu == 1)
        {
            // The All count comes from the in-memory list's size rather than from the table.
            buttonAll.transform.FindChild("num").GetComponent<tk2dTextMesh>().text = Exchange.K1_incorrect.Count.ToString();
        }
        else
        {
            buttonAll.transform.FindChild("num").GetComponent<tk2dTextMesh>().text = Exchange.K4_incorrect.Count.ToString();
        }

        // When kemu is 4, buttonOnly is not changed. Otherwise, license type 1 hides it and moves
        // buttonSwitch into its place, while type 2 and any other type show the count of rows
        // outside chapters 1–4 with a label chosen by type.
        if (kemu == 4)
        {
        }
        else
        {
            if (licenseType == 1)
            {
                buttonOnly.SetActive(false);
                buttonSwitch.transform.localPosition = buttonOnly.transform.localPosition;
            }
            else if (licenseType == 2)
            {
                object o = dbAccess.ExecuteScalar("select count(*) from L" + licenseType + "_incorrect where kemu=" + kemu + " and chapternum not in (1,2,3,4)");
                string onlycount = o.ToString();
                o = null;
                buttonOnly.transform.FindChild("t").GetComponent<tk2dTextMesh>().text = "货车专用知识";
                buttonOnly.transform.FindChild("num").GetComponent<tk2dTextMesh>().text = onlycount;
            }
            else
            {
                object o = dbAccess.ExecuteScalar("select count(*) from L" + licenseType + "_incorrect where kemu=" + kemu + " and chapternum not in (1,2,3,4)");
                string onlycount = o.ToString();
                o = null;
                buttonOnly.transform.FindChild("t").GetComponent<tk2dTextMesh>().text = "客车专用知识";
                buttonOnly.transform.FindChild("num").GetComponent<tk2dTextMesh>().text = onlycount;
            }
        }
        // The one connection used for all the counts is closed here.
        dbAccess.CloseSqlConnection();
        dbAccess = null;
    }

    void onBack()
    {
        // Nothing happens while the clear overlay is open.
        if (!isClear)
        {
            LockScreen.getInstance().lockAll();
            // After sliding off-screen, the panel restores the banner, the input receiver and the
            // lock, then destroys itself in the completion callback.
            transform.DOLocalMoveX(6.4f * UIadaptation.getXY().x, Exchange.PageMoveTime, false).OnComplete(delegate ()
            {
                ADControl.getInstance().BannerIsShow = true;
                keyMonitor.getInstance().CurrentReceiver = caller;
                LockScreen.getInstance().unlockAll();
                Destroy(gameObject);
            });
        }
    }

    /// <summary>
    /// Reads the current state from Exchange.isAutoRemoveIncorrect, writes the opposite value to
    /// UserData.IsAutoRemoveIncorrect and plays the matching switch animation from frame 1.
    /// </summary>
    void onAuto()
    {
        if (Exchange.isAutoRemoveIncorrect)
        {
            switchAuto.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("switchClose", 1);
            UserData.getInstance().IsAutoRemoveIncorrect = false;
        }
        else
        {
            switchAuto.GetComponent<tk2dSpriteAnimator>().PlayFromFrame("switchOpen", 1);
            UserData.getInstance().IsAutoRemoveIncorrect = true;
        }
    }

    void onClear()
    {
        // The overlay opens only when the in-memory incorrect list for this kemu is not empty;
        // otherwise the press is ignored and no lock is taken.
        if (kemu == 1)
        {//当前是科目1
            if (Exchange.K1_incorrect.Count > 0)
            {
                isClear = true;
                LockScreen.getInstance().lockAll();
                panelClear.SetActive(true);
                colorTime = 0f;
                // colorTime/0.2 runs from 0 to 1 over the hint's 0.2 s move, and Lerp clamps
                // anything beyond 1 to the final colour.
                maskClear.color = from;
                // The hint goes to world y 0 and the screen unlocks when it arrives.
                hint.transform.DOMoveY(0f, 0.2f, false).OnComplete(delegate ()
                {
                    LockScreen.getInstance().unlockAll();
                }).OnUpdate(delegate ()
                {
                    colorTime += Time.deltaTime;
                    maskClear.color = Color.Lerp(from, to, colorTime / 0.2f);
                });
            }
        }
        else
        {//当前是科目4
            if (Exchange.K4_incorrect.Count > 0)
            {
                isClear = true;
                LockScreen.getInstance().lockAll();
                panelClear.SetActive(true);
                colorTime = 0f;
                maskClear.color = from;
                hint.transform.DOMoveY(0f, 0.2f, false).OnComplete(delegate ()
                {
                    LockScreen.getInstance().unlockAll();
                }).OnUpdate(delegate ()
                {
                    colorTime += Time.deltaTime;
                    maskClear.color = Color.Lerp(from, to, colorTime / 0.2f);
                });
            }
        }
    }

    /// <summary>
    /// Fades the mask back and moves the hint to local y 1. Only after that does it hide the
    /// overlay, call clearContent and allow onBack again.
    /// </summary>
    void onClearYes()
    {
        LockScreen.getInstance().lockAll();
        colorTime = 0f;
        maskClear.color = to;
        hint.transform.DOLocalMoveY(1f, 0.2f, false).OnComplete(delegate ()
        {
            LockScreen.getInstance().unlockAll();
            panelClear.SetActive(false);
            clearContent();
            isClear = false;
        }).OnUpdate(delegate ()
        {
            colorTime += Time.deltaTime;
            maskClear.color = Color.Lerp(to, from, colorTime / 0.2f);
        });
    }

    /// <summary>
    /// Closes the overlay the same way as onClearYes without deleting anything.
    /// </summary>
    void onClearNo()
    {
        LockScreen.getInstance().lockAll();
        colorTime = 0f;
        maskClear.color = to;
        hint.transform.DOLocalMoveY(1f, 0.2f, false).OnComplete(delegate ()
        {
            LockScreen.getInstance().unlockAll();
            panelClear.SetActive(false);
            isClear = false;
        }).OnUpdate(delegate ()
        {
            colorTime += Time.deltaTime;
            maskClear.color = Color.Lerp(to, from, colorTime / 0.2f);
        });
    }

    /// <summary>
    /// Recounts every chapter from the table.
    /// </summary>
    void onReflesh()
    {
        setChapter();
    }

    /// <summary>
    /// Zeroes the labels, deletes every row for this kemu from the current license's incorrect
    /// table and clears K1_incorrect (kemu 1) or K4_incorrect (any other value).
    /// </summary>
    void clearContent()
    {
        for (int i = 1; i <= buttonsChapter.Length; i++)
        {
            buttonsChapter[i - 1].transform.FindChild("num").GetComponent<tk2dTextMesh>().text = "0";
        }
        // Skipped when buttonOnly is missing or inactive, as it is after setChapter hides it for
        // license type 1.
        if (buttonOnly != null && buttonOnly.activeSelf)
        {
            buttonOnly.transform.FindChild("num").GetComponent<tk2dTextMesh>().text = "0";
        }

        buttonAll.transform.FindChild("num").GetComponent<tk2dTextMesh>().text = "0";

        int licenseType = UserData.getInstance().LicenseTypes;
        string dbPath = DataBaseControl.DBPath;
        DbAccess dbAccess = new DbAccess("URI=file:" + dbPath);
        dbAccess.ExecuteScalar("delete from L" + licenseType + "_incorrect where kemu=" + kemu);
        dbAccess.CloseSqlConnection();
        dbAccess = null;

        if (kemu == 1)
        {
            Exchange.K1_incorrect.Clear();
        }
        else
        {
            Exchange.K4_incorrect.Clear();
        }
    }

    void onButtonDown(tk2dUIItem source)
    {
        source.GetComponent<tk2dSlicedSprite>().color = buttonPress;
    }

    void onButtonUp(tk2dUIItem source)
    {
        source.GetComponent<tk2dSlicedSprite>().color = Color.white;
    }

    void onButtonPress(tk2dUIItem source)
    {
        // A zero count ends the press at once, without locking.
        if (source.gameObject.transform.FindChild("num").GetComponent<tk2dTextMesh>().text.Equals("0"))
        {
            return;
        }
        // Locked here, and not unlocked by this class on this path.
        LockScreen.getInstance().lockAll();
        int licenseType = UserData.getInstance().LicenseTypes;
        if (source.gameObject.name.StartsWith("Chapter"))
        {
            // The number comes from the button name after its first seven characters, so
            // "Chapter0" gives 0.
            int chapternum = int.Parse(source.gameObject.name.Substring(7));
            // The shared list is emptied and replaced so the exam panel sees only this query's
            // results.
            if (Exchange.special != null)
            {
                Exchange.special.Clear();
                Exchange.special = null;
            }
            Exchange.special = new List<int>();
            string dbPath = DataBaseControl.DBPath;
            DbAccess dbAccess = new DbAccess("URI=file:" + dbPath);
            SqliteDataReader data;
            if (kemu == 1)
            {
                // For kemu 1, chapter 0 stands for every chapternum not in 1–4; other numbers
                // match exactly.
                if (chapternum != 0)
                {
                    data = dbAccess.ExecuteQuery("select dtnum from L" + licenseType + "_incorrect where kemu=" + kemu + " and chapternum=" + chapternum);
                }
                else
                {
                    data = dbAccess.ExecuteQuery("select dtnum from L" + licenseType + "_incorrect where kemu=" + kemu + " and chapternum not in (1,2,3,4)");
                }
            }
            else
            {
                data = dbAccess.ExecuteQuery("select dtnum from L" + licenseType + "_incorrect where kemu=" + kemu + " and chapternum='0" + chapternum + "'");
            }
            while (data.Read())
            {
                // Each dtnum is read as a string and parsed to an int; a value that is not numeric
                // makes this throw.
                Exchange.special.Add(int.Parse(data.GetString(data.GetOrdinal("dtnum"))));
            }
            data.Close();
            data = null;
            dbAccess.CloseSqlConnection();
            dbAccess = null;
            GameObject panelExam = Instantiate(panelExamInstantiate) as GameObject;
            // Hands 5, kemu, the list panel and this panel to initNew on the new exam panel
            // through SendMessage.
            panelExam.SendMessage("initNew", new object[] { 5, kemu, panelList, gameObject });
        }
        else
        {
            // Any button not named "Chapter…" loads every incorrect row for this kemu.
            if (Exchange.special != null)
            {
                Exchange.special.Clear();
                Exchange.special = null;
            }
            Exchange.special = new List<int>();
            string dbPath = DataBaseControl.DBPath;
            DbAccess dbAccess = new DbAccess("URI=file:" + dbPath);
            SqliteDataReader data = dbAccess.ExecuteQuery("select dtnum from L" + licenseType + "_incorrect where kemu=" + kemu);
            while (data.Read())
            {
                Exchange.special.Add(int.Parse(data.GetString(data.GetOrdinal("dtnum"))));
            }
            data.Close();
            data = null;
            dbAccess.CloseSqlConnection();
            dbAccess = null;
            GameObject panelExam = Instantiate(panelExamInstantiate) as GameObject;
            panelExam.SendMessage("initNew", new object[] { 5, kemu, panelList, gameObject });
        }
    }

    /// <summary>
    /// Fills Exchange.special with the 1-based positions of the DT1 or DT4 rows whose chapterid
    /// text equals chapterNum; with three rows where only row 3 matches, the result is [3].
    /// </summary>
    void createListChapter(string chapterNum)
    {
        if (Exchange.special != null)
        {
            Exchange.special.Clear();
            Exchange.special = null;
        }
        Exchange.special = new List<int>();
        if (kemu == 1)
        {
            for (int i = 1; i <= Exchange.DT1.Rows.Count; i++)
            {
                DataRow dr = Exchange.DT1.Rows[i - 1];
                string temp = dr["chapterid"].ToString();
                if (temp.Equals(chapterNum))
                {
                    Exchange.special.Add(i);
                }
            }
        }
        else
        {
            for (int i = 1; i <= Exchange.DT4.Rows.Count; i++)
            {
                DataRow dr = Exchange.DT4.Rows[i - 1];
                string temp = dr["chapterid"].ToString();
                if (temp.Equals(chapterNum))
                {
                    Exchange.special.Add(i);
                }
            }
        }
    }

    /// <summary>
    /// Locks the screen, waits 0.2 s, slides the panel to x 0 over PageMoveTime, then unlocks when
    /// the slide is done.
    /// </summary>
    IEnumerator waitTimeTra()
    {
        LockScreen.getInstance().lockAll();
        yield return new WaitForSeconds(0.2f);
        transform.DOLocalMoveX(0f, Exchange.PageMoveTime, false).OnComplete(delegate ()
        {
            LockScreen.getInstance().unlockAll();
        });
    }
}

/*
 * Turns press-and-drag on a tk2d background item into horizontal paging of a content object. A
 * press records the world-space pointer and subscribes a per-input-update check. If the first
 * movement is mostly horizontal, the component calls removeScroll on child scrollable areas, stops
 * the content tween and hands over to onMouseMove, which drags the content and tracks its speed.
 * On release, speed and drag distance choose between the previous page, the next page or snapping
 * back. Each move locks the screen and tweens with DOTween; after a fixed-update wait a coroutine
 * updates contentPresentX and currentPageNum, unlocks and raises an event.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

public class PageView : MonoBehaviour
{
    /// <summary>
    /// Compared against mouseSpeed in world units per second; a release at or above this magnitude
    /// changes page whatever the drag distance.
    /// </summary>
    public float mouseSpeedThreshold = 5;
    /// <summary>
    /// Gap in local x between page resting positions; a slow release must have dragged at least
    /// half of it, e.g. 3.2 with 6.4, to change page.
    /// </summary>
    public float pageSpace = 6.4f;
    public tk2dUIItem backgroundUIItem;
    public Axes pageAxes;
    /// <summary>
    /// Pages are numbered from 1 to maxPage; moves past either end snap back or report
    /// Direction.None.
    /// </summary>
    public int maxPage;
    public int initPage;
    public GameObject content;
    /// <summary>
    /// World-space pointer at the press, then at each onMouseMove call, so each drag update adds
    /// only the movement since the previous frame.
    /// </summary>
    Vector2 touchPointSave;
    /// <summary>
    /// Per-frame x delta of the pointer; BackgroundOverUpdate uses a local Vector2 of the same name
    /// instead.
    /// </summary>
    float v2Direction = 0;//正负号用来判断方向
    /// <summary>
    /// Positive means the last frame moved right, toward the previous page; reset to 0 after each
    /// release.
    /// </summary>
    float mouseSpeed = 0;
    public int currentPageNum;
    /// <summary>
    /// Resting x for the current page and the snap-back target; starting from 0 on page 1, two
    /// next-page moves leave it at -12.8 with pageSpace 6.4.
    /// </summary>
    float contentPresentX;
    /// <summary>
    /// True while a horizontal drag or a page tween is active; release logic runs only when it is
    /// set.
    /// </summary>
    public bool isScroll = false;
    /// <summary>
    /// Raised by next, previous and snap-back moves; OnPageMoveDoneAny is raised only by
    /// moveToPage.
    /// </summary>
    public event Action<int,Direction> OnPageMoveDone;
    public event Action<int,Direction> OnPageMoveDoneAny;

	void Start () 
    {

	}

    void OnEnable() {
        backgroundUIItem.OnDown += BackgroundButtonDown;
        backgroundUIItem.OnRelease += BackgroundButtonRelease;
    }

    void OnDisable() {
        backgroundUIItem.OnDown -= BackgroundButtonDown;
        backgroundUIItem.OnRelease -= BackgroundButtonRelease;
        // Also drops both input handlers in case the object is disabled mid-gesture.
        tk2dUIManager.Instance.OnInputUpdate -= BackgroundOverUpdate;
        tk2dUIManager.Instance.OnInputUpdate -= onMouseMove;
    }

    /// <summary>
    /// Resets the position only; currentPageNum is left unchanged.
    /// </summary>
    public void onReflesh()
    {
        contentPresentX = 0;
        content.transform.localPosition = Vector3.zero;
    }

    void BackgroundButtonDown(){
		isScroll = false;
        touchPointSave = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        tk2dUIManager.Instance.OnInputUpdate += BackgroundOverUpdate;
	}

    void BackgroundButtonRelease() {
        tk2dUIManager.Instance.OnInputUpdate -= BackgroundOverUpdate;
        if (isScroll) {
            tk2dUIManager.Instance.OnInputUpdate -= onMouseMove;
            #region 速度判断

            // A fast flick tweens at 1.3 times its speed, e.g. mouseSpeed 10 gives 13 units per
            // second.
            if (mouseSpeed > 0) {
                if (mouseSpeed >= mouseSpeedThreshold) {
                    if (currentPageNum == 1) {
                        moveContentBack();
                    } else {
                        moveToPrePage(Mathf.Abs(mouseSpeed)*1.3f);
                    }
                } else {
                    if (currentPageNum == 1) {
                        moveContentBack();
                    } else if (content.transform.localPosition.x - contentPresentX >= pageSpace / 2) {
                        moveToPrePage();
                    } else {
                        moveContentBack();
                    }
                }
            } else if (mouseSpeed < 0) {
                if (mouseSpeed <= -mouseSpeedThreshold) {
                    if (currentPageNum == maxPage) {
                        moveContentBack();
                    } else {
                        moveToNextPage(Mathf.Abs(mouseSpeed) * 1.3f);
                    }
                } else {
                    if (currentPageNum == maxPage) {
                        moveContentBack();
                    } else if (contentPresentX - content.transform.localPosition.x >= pageSpace / 2) {
                        moveToNextPage();
                    } else {
                        moveContentBack();
                    }
                }
            } else {
                // Zero speed means the pointer was still on the last frame, so only the drag
                // direction decides; with no displacement nothing moves.
                if (contentPresentX > content.transform.localPosition.x) {
                    if (currentPageNum == maxPage) {
                        moveContentBack();
                    } else if (contentPresentX - content.transform.localPosition.x >= pageSpace / 2) {
                        moveToNextPage();
                    } else {
                        moveContentBack();
                    }
                } else if (contentPresentX < content.transform.localPosition.x) {
                    if (currentPageNum == 1) {
                        moveContentBack();
                    } else if (content.transform.localPosition.x - contentPresentX >= pageSpace / 2) {
                        moveToPrePage();
                    } else {
                        moveContentBack();
                    }
                }
            }

            #endregion 速度判断
            mouseSpeed = 0;
        }
    }

    void BackgroundOverUpdate() {
        if (!isScroll) {
            Vector2 curPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // An unchanged position means no movement yet, so the check runs again on the next
            // update.
            if (!curPos.Equals(touchPointSave)) {
                Vector2 v2Direction = curPos - touchPointSave;
                // Ties count as horizontal. A vertical start gives up this press and leaves
                // isScroll false, so the release does nothing.
                if (Mathf.Abs(v2Direction.x) >= Mathf.Abs(v2Direction.y)) {
                    clearTk2dUIScrollableArea();
                    content.transform.DOKill(false);
                    isScroll = true;
                    tk2dUIManager.Instance.OverrideClearAllChildrenPresses(backgroundUIItem);
                    tk2dUIManager.Instance.OnInputUpdate += onMouseMove;
                    tk2dUIManager.Instance.OnInputUpdate -= BackgroundOverUpdate;
                } else {
                    isScroll = false;
                    tk2dUIManager.Instance.OnInputUpdate -= BackgroundOverUpdate;
                }
            } else {
            }
        }
    }

    void onMouseMove() {
        // Delta is taken before touchPointSave is updated; e.g. 0.1 units in 0.02 s gives speed 5,
        // which meets the default threshold.
        v2Direction = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition).x - touchPointSave.x;
        touchPointSave = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        content.transform.localPosition += new Vector3(v2Direction, 0, 0);  //只水平移动
        mouseSpeed = v2Direction / tk2dUITime.deltaTime;
    }

    void clearTk2dUIScrollableArea() {
        for (int i = 0; i <= content.transform.childCount - 1; i++) {
            var scrollUI = content.transform.GetChild(i).GetComponent<tk2dUIScrollableArea>();
            if (scrollUI != null) {
                scrollUI.removeScroll();
            }
        }
    }

    /// <summary>
    /// Tweens are speed based, so speed is in units per second rather than a duration.
    /// </summary>
    void moveContentBack(float speed = 13)
    {
        isScroll = true;
        LockScreen.getInstance().lockAll();
        content.transform.DOKill(false);
        content.transform.DOLocalMoveX(contentPresentX,speed).SetSpeedBased(true).OnComplete(()=>{
			isScroll = false;
            if (OnPageMoveDone != null)
                OnPageMoveDone(currentPageNum,Direction.None);
            LockScreen.getInstance().unlockAll();
		});
    }

	public void moveToNextPage(float speed=13)
    {
        // At the last page no tween runs; listeners still get the current page with None and the
        // screen is unlocked.
        if (currentPageNum >= maxPage)
        {
            if (OnPageMoveDone != null)
                OnPageMoveDone(currentPageNum, Direction.None);
            LockScreen.getInstance().unlockAll();
            return;
        }
        isScroll = true;
        LockScreen.getInstance().lockAll();
        content.transform.DOKill(false);
        // The target comes from the resting x, not from where the drag left the content.
        float x = contentPresentX - pageSpace;
        content.transform.DOLocalMoveX(x, speed).SetSpeedBased(true).OnComplete(() =>
        {
            // Page state changes only after completion; DOKill(false) elsewhere kills the tween
            // without firing this callback, so an interrupted move leaves state unchanged.
            StartCoroutine(waitTimeNext());
		});
    }

    public void moveToPrePage(float speed = 13)
    {
        if (currentPageNum <= 1)
        {
            if (OnPageMoveDone != null)
                OnPageMoveDone(currentPageNum, Direction.None);
            LockScreen.getInstance().unlockAll();
            return;
        }
        isScroll = true;
        LockScreen.getInstance().lockAll();
        content.transform.DOKill(false);
        float x = contentPresentX + pageSpace;
        content.transform.DOLocalMoveX(x, speed).SetSpeedBased(true).OnComplete(() =>
        {
            StartCoroutine(waitTimePre());
        });
    }

    /// <summary>
    /// Tweens exactly one pageSpace toward num after a 0.15 s delay, yet sets currentPageNum to
    /// num; when num equals the current page the left branch is taken.
    /// </summary>
    public void moveToPage(int num, float speed = 15) {
        if (currentPageNum > num) {
            isScroll = true;
            LockScreen.getInstance().lockAll();
            content.transform.DOKill(false);
            float x = contentPresentX + pageSpace;
            content.transform.DOLocalMoveX(x, speed).SetDelay(0.15f).SetSpeedBased(true).OnComplete(() => {
                StartCoroutine(waitTimeAnyRight(num));
            });
        } else {
            isScroll = true;
            LockScreen.getInstance().lockAll();
            content.transform.DOKill(false);
            float x = contentPresentX - pageSpace;
            content.transform.DOLocalMoveX(x, speed).SetDelay(0.15f).SetSpeedBased(true).OnComplete(() => {
                StartCoroutine(waitTimeAnyLeft(num));
            });
        }
    }

    IEnumerator waitTimeNext()
    {
        // Waits one physics step before publishing the new page.
        yield return new WaitForFixedUpdate();
		isScroll = false;
        contentPresentX -= pageSpace;
        currentPageNum++;
        if (OnPageMoveDone != null)
            OnPageMoveDone(currentPageNum,Direction.Left);
        LockScreen.getInstance().unlockAll();
    }

    IEnumerator waitTimePre()
    {
        yield return new WaitForFixedUpdate();
        isScroll = false;
        contentPresentX += pageSpace;
        currentPageNum--;
        if (OnPageMoveDone != null)
            OnPageMoveDone(currentPageNum, Direction.Right);
        LockScreen.getInstance().unlockAll();
    }

    IEnumerator waitTimeAnyRight(int num) {
        yield return new WaitForFixedUpdate();
        isScroll = false;
        // Content moved right by one page, matching the + pageSpace tween target in moveToPage.
        contentPresentX += pageSpace;
        currentPageNum = num;
        if (OnPageMoveDoneAny != null)
            OnPageMoveDoneAny(currentPageNum, Direction.Right);
        LockScreen.getInstance().unlockAll();
    }

    IEnumerator waitTimeAnyLeft(int num) {
        yield return new WaitForFixedUpdate();
        isScroll = false;
        contentPresentX -= pageSpace;
        currentPageNum = num;
        if (OnPageMoveDoneAny != null)
            OnPageMoveDoneAny(currentPageNum, Direction.Left);
        LockScreen.getInstance().unlockAll();
    }

    public enum Axes{  
	    XAxis,  
	    YAxis 
	}

    /// <summary>
    /// Direction the content moved: Left for next page, Right for previous page, None for snap back
    /// or a blocked move.
    /// </summary>
    public enum Direction{
        Right,
        Left,
        None
    }
}

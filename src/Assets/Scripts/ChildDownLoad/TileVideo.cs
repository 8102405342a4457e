/*
 * Drives one row of a video download list: it works out whether the video is finished, being
 * downloaded or partly downloaded, and shows the matching button sprite and one of the undown,
 * down or progress panels. init picks the state in this order: a finished file under
 * persistentDataPath, then a download object already held by DownLoadManager for that file, then a
 * partial ".bin" file, and otherwise not downloaded. A button press moves between states by
 * deleting the finished file, stopping the running download, or starting it again through
 * DownLoadManager. A running download reports back through onUpdateInfo, which sets the bar width
 * and MB text, and onComplete, which switches to finished or paused. init must run before the
 * button is pressed, because it sets path, downloadpath and fs.
 */
using System.IO;
using UnityEngine;
using System;

public class TileVideo : MonoBehaviour
{

    public string path;                     //视频路径
    public float defaultFileLength;         //文件大小
    public string defaultFileTime;          //视频时长
    public GameObject buttonControl;        //按钮（下载，暂停，已经下载）
    public GameObject undown, down, progress;
    public float progressLength;            //进度条长度
    public tk2dSlicedSprite progressBar;    //进度条
    public tk2dTextMesh downloadInfo;       //下载信息  22.8mb/259mb
    public tk2dTextMesh fileInfo;           //文件信息
    private FileState fs;                   //文件状态
    private bool isPause = true;            //是否暂停
    private PointDownLoad pointDownLoad;
    private Vector2 progressBarV2 = new Vector2(0f, 4f);
    private string downloadpath;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame

    void Update()
    {

    }

    /// <summary>
    /// Stores the display values and the source passed to DownLoadManager, then rebuilds the row's
    /// state; reflesh calls it again with the same stored values.
    /// </summary>
    public void init(string _path, float _fileLength, string _fileTime, string _downloadpath)
    {
        path = _path;
        defaultFileLength = _fileLength;
        defaultFileTime = _fileTime;
        downloadpath = _downloadpath;
        string tempPath = Application.persistentDataPath + "/" + path;
        // The partial file is path with everything after the last dot replaced by ".bin", so path
        // must contain a dot or Substring throws.
        string binPath = Application.persistentDataPath + "/" + path.Substring(0,path.LastIndexOf(".")) + ".bin";
        // For example, 259 and "12:30" give "259.00MB/12:30".
        fileInfo.text = defaultFileLength.ToString("f2") + "MB/" + defaultFileTime.ToString();
        if (File.Exists(tempPath))
        {
            fs = FileState.EXIST;
            buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_del");
            down.SetActive(true);
        }
        else
        {
            // The lookup key is the full local path, the same value later passed as the second
            // argument to addDownLoadObject.
            pointDownLoad = DownLoadManager.getInstance().getDownLoadObject(tempPath);
            if (pointDownLoad == null)
            {
                // No live download object but a partial file on disk is treated as paused, with
                // progress read from the file's size.
                if (File.Exists(binPath))
                {
                    fs = FileState.PAUSE;
                    buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_continue");
                    progress.SetActive(true);
                    FileInfo binFile = new FileInfo(binPath);
                    // Bytes to MB: 67108864 bytes gives 64, and with defaultFileLength 256 and
                    // progressLength 200 the bar becomes 50 wide. The total is the size given to
                    // init, not one reported by a download.
                    float tempF = binFile.Length/1024.0f/1024.0f;
                    progressBarV2.x = tempF / defaultFileLength * progressLength;
                    progressBar.dimensions = progressBarV2;
                    downloadInfo.text = tempF.ToString("f2") + "MB/" + defaultFileLength.ToString("f2") + "MB";
                }
                else
                {
                    fs = FileState.UNEXIST;
                    buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_download");
                    undown.SetActive(true);
                }
            }
            else
            {
                // Only DOWNLOADING and PAUSE set up any panel here; any other state leaves all
                // three panels hidden.
                fs = pointDownLoad.getFileState();
                if (fs == FileState.DOWNLOADING)
                {
                    buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_pause");
                    progress.SetActive(true);
                    // Re-attaches the callbacks so the download's progress and completion reach
                    // this row's handlers.
                    pointDownLoad.OnUpdate(onUpdateInfo).OnComplete(onComplete);
                }
                else if (fs == FileState.PAUSE)
                {
                    buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_continue");
                    progress.SetActive(true);
                    float[] tempF = pointDownLoad.getInfo();
                    // getInfo is read as [current MB, total MB], the same pair onUpdateInfo
                    // receives.
                    progressBarV2.x = tempF[0] / tempF[1] * progressLength;
                    progressBar.dimensions = progressBarV2;
                    downloadInfo.text = tempF[0].ToString("f2") + "MB/" + tempF[1].ToString("f2") + "MB";
                    pointDownLoad.OnUpdate(onUpdateInfo).OnComplete(onComplete);
                }
            }
        }
    }

    /// <summary>
    /// Hides all panels and releases any held download object before init chooses the state again
    /// from disk and DownLoadManager.
    /// </summary>
    public void reflesh()
    {
        down.SetActive(false);
        undown.SetActive(false);
        progress.SetActive(false);
        if (pointDownLoad == null)
        {

        }
        else
        {
            pointDownLoad.clear();
            pointDownLoad = null;
        }
        init(path, defaultFileLength, defaultFileTime,downloadpath);
    }

    void OnEnable()
    {
        // Subscribed on enable and removed on disable, so the handler is registered once while the
        // row is active.
        buttonControl.GetComponent<tk2dUIItem>().OnClickUIItem += onButtonControl;
    }

    void OnDisable()
    {
        buttonControl.GetComponent<tk2dUIItem>().OnClickUIItem -= onButtonControl;
        // Only a running download is cleared when the row is disabled.
        if (fs == FileState.DOWNLOADING)
        {
            pointDownLoad.clear();
        }
    }

    private void onUpdateInfo(float currentLength, float fileLength)
    {
        progressBarV2.x = currentLength / fileLength * progressLength;
        progressBar.dimensions = progressBarV2;
        downloadInfo.text = currentLength.ToString("f2") + "MB/" + fileLength.ToString("f2") + "MB";
    }

    /// <summary>
    /// True marks the file finished; false falls back to paused and keeps the progress panel
    /// showing the last reported values.
    /// </summary>
    private void onComplete(bool isFinish)
    {
        if (isFinish)
        {
            fs = FileState.EXIST;
            buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_del");
            progress.SetActive(false);
            down.SetActive(true);
        }
        else
        {
            fs = FileState.PAUSE;
            buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_continue");
            progress.SetActive(true);
            down.SetActive(false);
            undown.SetActive(false);
        }
    }

    private void onButtonControl(tk2dUIItem source)
    {
        if (fs == FileState.EXIST)
        {
            // Only the finished file is deleted here.
            File.Delete(Application.persistentDataPath + "/" + path);
            fs = FileState.UNEXIST;
            buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_download");
            down.SetActive(false);
            undown.SetActive(true);
        }
        else if (fs == FileState.DOWNLOADING)
        {
            // The download object is stopped and released; pressing again builds a new one with
            // the same paths. The progress panel stays visible.
            fs = FileState.PAUSE;
            buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_continue");
            pointDownLoad.stop();
            pointDownLoad = null;
        }
        else if (fs == FileState.PAUSE)
        {
            // Resuming uses the same call as a first start, with the same source, target and
            // ".bin" paths.
            fs = FileState.DOWNLOADING;
            buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_pause");
            pointDownLoad = DownLoadManager.getInstance().addDownLoadObject(downloadpath, Application.persistentDataPath + "/" + path, Application.persistentDataPath + "/" + path.Substring(0, path.LastIndexOf(".")) + ".bin");
            pointDownLoad.OnUpdate(onUpdateInfo).OnComplete(onComplete);
        }
        else if (fs == FileState.UNEXIST)
        {
            fs = FileState.DOWNLOADING;
            buttonControl.GetComponent<tk2dSprite>().SetSprite("videos_pause");
            undown.SetActive(false);
            progress.SetActive(true);
            Debug.Log(path.Substring(0, path.LastIndexOf(".")) + ".bin");
            pointDownLoad = DownLoadManager.getInstance().addDownLoadObject(downloadpath, Application.persistentDataPath + "/" + path, Application.persistentDataPath + "/" + path.Substring(0, path.LastIndexOf(".")) + ".bin");
            pointDownLoad.OnUpdate(onUpdateInfo).OnComplete(onComplete);
        }
    }

}

/*
 * Downloads one URL into a temporary file on a worker thread, resuming from the file's current
 * length, and then moves it to the final name. downloadFile stores the paths and starts
 * FPointDownThread through Loom. The thread reports progress in megabytes to onUpdate; on success
 * it calls onDone(true) on the main thread, removes itself from DownLoadManager and destroys the
 * component. On an error it calls onDone(false) and then stop, which aborts the thread, closes any
 * open streams, clears the callbacks and destroys the component. FPointDown is a coroutine form of
 * the same transfer that also checks isPause.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

public class PointDownLoad : MonoBehaviour
{
    private string fileName;
    private string fileTempName;
    private string url;
    /// <summary>
    /// Both lengths are in megabytes, computed as bytes divided by 1024 twice.
    /// </summary>
    private float fileLength;
    private float currentLength;
    private FileState fileState;
    /// <summary>
    /// Shared by the worker thread and stop, which closes whichever of them are still open.
    /// </summary>
    private FileStream fs;
    private Stream ns;
    private System.Net.WebResponse wr;
    bool isPause;
    private Thread t;
    private HttpWebRequest request;

    /// <summary>
    /// Returns this so the setters can be chained; each call replaces the earlier handler.
    /// </summary>
    public PointDownLoad OnComplete(doneDelegate action)
    {
        onDone = action;
        return this;
    }

    public PointDownLoad OnUpdate(updateDelegate action)
    {
        onUpdate = action;
        return this;
    }

    public delegate void doneDelegate(bool isFinish);
    public delegate void updateDelegate(float fileLength,float currentLength);
    event doneDelegate onDone;
    event updateDelegate onUpdate;


    void Start()
    {
		// Accepts a server certificate only when there are no SSL policy errors, and raises the
		// default connection limit to 50.
		ServicePointManager.ServerCertificateValidationCallback += 
			(Sender, Cert, Chain, Error) =>{
			return Error == SslPolicyErrors.None;
		};

        ServicePointManager.DefaultConnectionLimit = 50;
    }

    public FileState getFileState()
    {
        return fileState;
    }

    public float[] getInfo()
    {
        // The order is current size first, then total size.
        return new float[] { currentLength, fileLength };
    }

    public void clear()
    {
        onDone = null;
        onUpdate = null;
    }

    /// <summary>
    /// Expects t to still be set because it is aborted unconditionally. The object is also removed
    /// from DownLoadManager and destroyed, so it cannot be restarted.
    /// </summary>
    public void stop()
    {
        fileState = FileState.PAUSE;
        isPause = true;
        t.Abort();
        t = null;
        if (wr != null)
        {
            wr.Close();
        }
        if (ns != null)
        {
            ns.Close();
        }
        if (fs != null)
        {
            fs.Close();
        }
        if (request != null)
        {
            request = null;
        }

        wr = null;
        ns = null;
        fs = null;

        DownLoadManager.getInstance().removeDownLoadObject(fileName);
        clear();
        Destroy(this);
    }

    public void downloadFile(string url, string fileName, string fileTempName)
    {
        fileState = FileState.DOWNLOADING;
        this.fileName = fileName;
        this.fileTempName = fileTempName;
        this.url = url;

        System.GC.Collect();

        t = Loom.StartSingleThread(new ThreadStart(FPointDownThread), System.Threading.ThreadPriority.Normal, true);
    }

    void FPointDownThread()
    {
        try
        {
            request = (HttpWebRequest)WebRequest.Create(url);
            request.ServicePoint.ConnectionLimit = 64;
            request.KeepAlive = false;
            // The timeout is in milliseconds, so 5 seconds.
            request.Timeout = 5000;

            long lStartPos = 0;

            // An existing temporary file is opened and the stream is moved to its end, so new
            // bytes are appended. For example, 3 MB already on disk gives a start position of 3
            // MB.
            if(File.Exists(fileTempName))
            {
                fs = File.OpenWrite(fileTempName);
                lStartPos = fs.Length;
                fs.Seek(lStartPos, SeekOrigin.Current);
            }
            else
            {
                // The temporary path must contain '/'. If it does not, the directory text is
                // empty, CreateDirectory throws, and the download ends on the failure path.
                Directory.CreateDirectory(fileTempName.Substring(0, fileTempName.LastIndexOf("/") + 1));
                fs = new FileStream(fileTempName, FileMode.Create);
            }
            if (lStartPos > 0)
            {
                // Asks the server only for the bytes from the resume point onward.
                request.AddRange((int)lStartPos);
            }
            wr = request.GetResponse();

            // The total is the remaining length plus what is already on disk. For example, 7 MB
            // returned plus 3 MB on disk gives a fileLength of 10.
            long countLength = request.GetResponse().ContentLength + lStartPos;
            fileLength = countLength / 1024f / 1024f;

            ns = wr.GetResponseStream();
            int len = 8192;
            byte[] nbytes = new byte[len];
            int nReadSize = 0;
            nReadSize = ns.Read(nbytes, 0, len);
            // Reads 8192-byte chunks until Read returns 0, and updates currentLength from the file
            // size after each write.
            while (nReadSize > 0)
            {
                fs.Write(nbytes, 0, nReadSize);
                nReadSize = ns.Read(nbytes, 0, len);

                currentLength = fs.Length / 1024f / 1024f;

                // Handlers run on the main thread, and the closure reads currentLength when it
                // runs, not when it was queued.
                Loom.DispatchToMainThread(()=>{
                    if (onUpdate != null)
                    {
                        onUpdate(currentLength, fileLength);
                    }
                });
				
            }

			request.Abort();
            wr.Close();
            ns.Close();
            fs.Close();

            request = null;
            wr = null;
            ns = null;
            fs = null;

            // Overwrites any existing final file before the temporary copy is deleted.
            File.Copy(fileTempName, fileName, true);
            File.Delete(fileTempName);
            fileState = FileState.EXIST;
            
            Loom.DispatchToMainThread(()=>{
                if (onDone != null)
                {
                    onDone(true);
                    // Cleared after the call so that completion is reported once.
                    onDone = null;
                }
            
                DownLoadManager.getInstance().removeDownLoadObject(fileName);
                Destroy(this);
            });

            // Ends the worker by aborting it. The catch filter excludes the ThreadAbortException
            // this raises, so success does not fall into the failure path.
            t.Abort();
        }
        catch (Exception e) when (!(e is ThreadAbortException))
        {
            // Covers every other error, including timeouts. The log, toast, onDone(false) and stop
            // all run on the main thread.
            Loom.DispatchToMainThread(()=>{
                Debug.Log(e.Message);
                UnityControl.Toast("下载失败", ToastGravity.ToastGravityBottom);
                if (onDone != null)
                {
                    onDone(false);
                    onDone = null;
                }
                stop();
            });
        }
    }

    /// <summary>
    /// Runs the same transfer on the main thread, one chunk per frame, and calls onUpdate directly.
    /// When isPause is set, it closes the streams, drops onDone and destroys itself while leaving
    /// the temporary file in place for a later resume.
    /// </summary>
    IEnumerator FPointDown()
    {
        System.GC.Collect();
        request = (HttpWebRequest)WebRequest.Create(url);
        request.ServicePoint.ConnectionLimit = 64;
        request.KeepAlive = false;
        request.Timeout = 5000;

        long lStartPos = 0;

        if(File.Exists(fileTempName))
        {
            fs = File.OpenWrite(fileTempName);
            lStartPos = fs.Length;
            fs.Seek(lStartPos, SeekOrigin.Current);
        }
        else
        {
            Directory.CreateDirectory(fileTempName.Substring(0, fileTempName.LastIndexOf("/") + 1));
            fs = new FileStream(fileTempName, FileMode.Create);
        }
        if (lStartPos > 0)
        {
            request.AddRange((int)lStartPos);
            print(lStartPos);
        }
        wr = request.GetResponse();

        long countLength = request.GetResponse().ContentLength + lStartPos;
        fileLength = countLength / 1024f / 1024f;

        ns = wr.GetResponseStream();
        int len = 8192;
        byte[] nbytes = new byte[len];
        int nReadSize = 0;
        nReadSize = ns.Read(nbytes, 0, len);
        while (nReadSize > 0)
        {
            fs.Write(nbytes, 0, nReadSize);
            nReadSize = ns.Read(nbytes, 0, len);

            currentLength = fs.Length / 1024f / 1024f;
            if (onUpdate != null)
            {
                onUpdate(currentLength, fileLength);
            }

            if (isPause)
            {
                request.Abort();
                wr.Close();
                ns.Close();
                fs.Close();

                request = null;
                wr = null;
                ns = null;
                fs = null;
                onDone = null;
                DownLoadManager.getInstance().removeDownLoadObject(fileName);
                Destroy(this);
                yield break;
            }
            // Waits one frame before the next chunk.
            yield return false;
        }

        request.Abort();
        wr.Close();
        ns.Close();
        fs.Close();

        request = null;
        wr = null;
        ns = null;
        fs = null;

        File.Copy(fileTempName, fileName, true);
        File.Delete(fileTempName);
        fileState = FileState.EXIST;
        if (onDone != null)
        {
            onDone(true);
            onDone = null;
        }

        DownLoadManager.getInstance().removeDownLoadObject(fileName);
        Destroy(this);
    }
}

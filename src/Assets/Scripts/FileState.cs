/// <summary>
/// 视频文件的下载状态
/// </summary>
public enum FileState
{
	EXIST,			//已下载
	UNEXIST,		//未下载
	DOWNLOADING,	//下载中
	PAUSE			//暂停
}

/// <summary>
/// 视频播放器的状态
/// </summary>
public enum VideoState
{
	Empty,
	DownLoad,
	Loading,
	Play,
	Pause,
	Stop
}

/*
 * Holds the inspector references for a video player's controls (play button, progress button and
 * bar, full-screen button, time and title texts, and bar layout numbers) and exposes each through
 * a read-only property. setPosition points the up and down bars' camera anchors at Camera.main.
 */
using UnityEngine;
using System;

public class VideoController:MonoBehaviour
{
	/// <summary>
	/// 播放与暂停按钮
	/// </summary>
	public GameObject play;
	/// <summary>
	/// 进度按钮
	/// </summary>
	public GameObject jindu;
	/// <summary>
	/// 进度条
	/// </summary>
	public tk2dSlicedSprite progress;
	/// <summary>
	/// 全屏按钮
	/// </summary>
	public GameObject full;
	/// <summary>
	/// 当前时间
	/// </summary>
	public tk2dTextMesh currentTime;
	/// <summary>
	/// 全部时间
	/// </summary>
	public tk2dTextMesh fullTime;
	/// <summary>
	/// 进度条（未播放部分）与进度条按钮的长图，占图集宽度百分比（起始点）
	/// </summary>
	public float jinduLeft;
	/// <summary>
	/// 进度条（未播放部分）与进度条按钮的长图，占图集宽度百分比（最大宽度）
	/// </summary>
	public float jinduRight;
	/// <summary>
	/// 进度条组件总长度
	/// </summary>
	public int progressLength;
	/// <summary>
	/// 名称
	/// </summary>
	public tk2dTextMesh title;
	/// <summary>
	/// Both must carry a tk2dCameraAnchor for setPosition to work.
	/// </summary>
	public GameObject up,down;

	public GameObject ButtonPlay
	{
		get
		{
			return play;
		}
	}

	public GameObject ButtonJindu
	{
		get
		{
			return jindu;
		}
	}

	public tk2dSlicedSprite Progress
	{
		get
		{
			return progress;
		}
	}

	public GameObject ButtonFull
	{
		get
		{
			return full;
		}
	}

	public tk2dTextMesh CurrentTime
	{
		get
		{
			return currentTime;
		}
	}

	public tk2dTextMesh FullTime
	{
		get
		{
			return fullTime;
		}
	}

	public float JinduLeft
	{
		get
		{
			return jinduLeft;
		}
	}

	public float JinduRight
	{
		get
		{
			return jinduRight;
		}
	}

	public int ProgressLength
	{
		get
		{
			return progressLength;
		}
	}

	public tk2dTextMesh Title
	{
		get
		{
			return title;
		}
	}

	/// <summary>
	/// Sets both anchors to whatever Camera.main is when called.
	/// </summary>
	public void setPosition()
	{
		up.GetComponent<tk2dCameraAnchor>().AnchorCamera = Camera.main;
		down.GetComponent<tk2dCameraAnchor>().AnchorCamera = Camera.main;
	}
}

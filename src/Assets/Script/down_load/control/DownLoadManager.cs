/*
 * Lazy-free singleton mapping file names to PointDownLoad components added on the persistent
 * DownLoadManager-tagged object, so downloads survive scene changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DownLoadManager
{
	private DownLoadItself Itself;
	/// <summary>
	/// Runs during static initialisation, so an object tagged DownLoadManager with DownLoadItself
	/// must exist when the class is first used.
	/// </summary>
	private DownLoadManager(){
		Itself = GameObject.FindGameObjectWithTag ("DownLoadManager").GetComponent<DownLoadItself>();
	}
	
	private static DownLoadManager dlm = new DownLoadManager();
	public static DownLoadManager getInstance(){
		return dlm;
	}


	Dictionary<string, PointDownLoad> list = new Dictionary<string, PointDownLoad>();

	public PointDownLoad getDownLoadObject(String name) {
		if (list.ContainsKey (name)) {
			return list[name];
		}
		return null;
	}
	
	/// <summary>
	/// Keyed by fileName: an existing entry is returned even if url differs.
	/// </summary>
	public PointDownLoad addDownLoadObject(string url, String fileName, String fileTempName) {
		if (list.ContainsKey (fileName)) {
			return list [fileName];
		}
		PointDownLoad tmpPerLoad = Itself.gameObject.AddComponent<PointDownLoad> ();
		tmpPerLoad.downloadFile (url, fileName, fileTempName);
		list.Add (fileName, tmpPerLoad);
		return tmpPerLoad;
	}
	
	/// <summary>
	/// Only drops the map entry; the component stays on the object.
	/// </summary>
	public void removeDownLoadObject(String fileName) {
		if (list.ContainsKey (fileName)) {
			list.Remove(fileName);
		} else {
		}
	}
}

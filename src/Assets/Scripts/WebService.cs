/*
 * On start, a coroutine sends one GET request with WWW to a fixed service address. It logs the
 * reply, parses it into a DataSet, and logs the table count and the first table's row count.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;

public class WebService : MonoBehaviour {

	public string str;

	void Start ()
	{
		initGet();
	}

	void Update ()
	{
		
	}

	void initPost()
	{
		
	}

	void initGet()
	{
		StartCoroutine(initGetCoroutine());
	}

	IEnumerator initGetCoroutine()
	{
		string url = "http://mobilews.example/MobileWP.asmx/Get_StudentTotal_By_GW?sGKDWID=00011010";
		
		WWW www = new WWW (url);
		
		while (!www.isDone) {
			yield return www;
		}
		// A request error ends the coroutine without logging anything.
		if (www.error != null) yield break;
		
		Debug.Log(www.text);
		
		DataSet ds = ConvertXMLToDataSet(www.text);
		
		Debug.Log(ds.Tables.Count);
		if (ds.Tables.Count == 0) yield break;
		
		DataTable dt = ds.Tables[0];
		
		Debug.Log(dt.Rows.Count);
		
	}

	#region XML转DataSet()
	/// <summary> 
	/// XML转DataSet数据集
	/// </summary> 
	private static DataSet ConvertXMLToDataSet(string xmlData)
	{
		StringReader stream = null;
		XmlTextReader reader = null;
		DataSet ds = new DataSet();
		stream = new StringReader(xmlData);
		reader = new XmlTextReader(stream);
		// With a null resolver, the reader fetches no external resources while ReadXml infers
		// tables from the reply.
		reader.XmlResolver = null;
		//从XMLDATA里读DATASET
		ds.ReadXml(reader);
		return ds;
	}
	#endregion
}

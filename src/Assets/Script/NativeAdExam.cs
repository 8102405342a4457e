/*
 * Parses and downloads native ad entries the same way as NativeAd, but draws nothing. A caller
 * pulls entries with getImage and reports shows and clicks back with the entry index and the
 * generation number it was given. refleshJsonTime counts JSON generations, and each entry is
 * stamped with it in outDateFlag. A report whose number no longer matches is dropped, so shows and
 * clicks on entries from a replaced list go unreported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.IO;
using MyJson;

public class NativeAdExam : MonoBehaviour {	

	public delegate void changeHeight(float nativeHeight);
	event changeHeight onChange;
	public void OnChangeHeight(changeHeight action){
		onChange = action;
	}
		
	public float width;
	public float logoRightWidth;
	public float logoLeftWidth;
	
	/// <summary>
	/// Where getImage's fallback scan starts looking for a loaded entry to offer in place of one
	/// still downloading.
	/// </summary>
	private int showIndex;	
	private int maxtIndex;
	
	string adtype = string.Empty;
	
	int currentIndex = -1;
	List<NativeInfoBlock> list = new List<NativeInfoBlock>();
	
	
	string saveJson = string.Empty;
	bool isReport = true;		
	public string testJson;
	/// <summary>
	/// Number of times getImage has wrapped past the last entry.
	/// </summary>
	int loopTime;
	/// <summary>
	/// Generation counter; it starts at 1 and refleshJson increments it.
	/// </summary>
	int refleshJsonTime=1;	
	void Start () {		
	}	
	
	public void setID(string adtype){		
		this.adtype = adtype;
	}	
	
	public void showNative(){		
		ADControl.getInstance().addGameObjectNative(this.gameObject,adtype);
		ADControl.getInstance().getNativeAd(adtype);
	}		
	
	/// <summary>
	/// Same protocol as NativeAd: "loading" and "fail" report height 0 and, once a list is cached,
	/// tear it down. An unchanged list returns early, and a changed one is rebuilt. Entries are not
	/// downloaded here; downloads start from getImage.
	/// </summary>
	void onChangeNative(string json){			
		if(saveJson.Equals(string.Empty)){		
			if(json.Equals("loading")){
				if(onChange!=null)onChange(0);
				return;
			}else if(json.Equals("fail")){
				if(onChange!=null)onChange(0);
				return;
			}		
		}else{
			if(json.Equals("loading")){
				if(onChange!=null)onChange(0);
				saveJson = string.Empty;
				refleshJson();
				return;
			}else if(json.Equals("fail")){
				if(onChange!=null)onChange(0);
				saveJson = string.Empty;
				refleshJson();
				return;
			}
		}
		try{				
			JsonNode_Object ja = (JsonNode_Object)MyJson.MyJson.Parse(json);
			if(ja.ContainsKey(adtype)){
			   	IList<IJsonNode> items = ja[adtype].AsList();
				if(saveJson.Equals(string.Empty)){
					saveJson = items.ToString();
					Debug.Log(adtype+" new native json");
				}else{
					if(saveJson.Equals(items.ToString())){
						Debug.Log(adtype+" same native json");
						return;					
					}
					Debug.Log(adtype+" diff native json");
					refleshJson();
					saveJson = items.ToString();
				}
				maxtIndex = items.Count-1;				
				for (int i = 0; i <=items.Count-1; i++) {
					IDictionary<string,IJsonNode> dic = items[i].asDict();
					NativeInfoBlock nativeInfoBlock = new NativeInfoBlock();										
					nativeInfoBlock.imageUrl = dic["imageUrl"].ToString();															
					nativeInfoBlock.iconUrl = dic["iconUrl"].ToString();
					nativeInfoBlock.logo_leftUrl = dic["logo_leftUrl"].ToString();
					nativeInfoBlock.logo_rightUrl = dic["logo_rightUrl"].ToString();
					nativeInfoBlock.title = dic["title"].ToString();					
					nativeInfoBlock.index = i;
					// Stamps the entry with the current generation so that later reports can be
					// matched against it.
					nativeInfoBlock.outDateFlag = refleshJsonTime;
					list.Add(nativeInfoBlock);
					dic.Clear();
					dic = null;
				}	
				items.Clear();
				items = null;
			}
		}catch{refleshJson();}
	}
	
	/// <summary>
	/// Reports only when the caller's generation equals the current one.
	/// </summary>
	public void onClickNative(int index,int nativeRefleshJsonTime){
		if(isReport&&nativeRefleshJsonTime==refleshJsonTime){
			ADControl.getInstance().clickNativeAdReport(adtype,index);
		}
	}
	
	public void onShowNative(int index, int nativeRefleshJsonTime){
		if(isReport&&nativeRefleshJsonTime==refleshJsonTime){
			ADControl.getInstance().showNativeAdReport(adtype,index);
		}
	}
	
	/// <summary>
	/// Advances the cursor and returns that entry if its image is loaded. With three entries,
	/// currentIndex goes 0, 1, 2. The fourth complete pass then brings loopTime to 4, which resets
	/// it, calls showNative and returns null.
	/// </summary>
	public NativeInfoBlock getImage(){	
		if(list.Count>0){
			currentIndex +=1;				
			if(currentIndex>=maxtIndex+1){
				currentIndex = 0;				
				loopTime+=1;
				if(loopTime>=4){
					loopTime = 0;
					showNative();
					return null;
				}
			}
			if(list[currentIndex].image!=null){						
				if(list[currentIndex].logo_right==null&&!list[currentIndex].isDownloadingLogoRight){
					StartCoroutine(onGetLogoRight(currentIndex));
				}
				if(list[currentIndex].logo_left==null&&!list[currentIndex].isDownloadingLogoLeft){
					StartCoroutine(onGetLogoLeft(currentIndex));
				}							
				return list[currentIndex];
			}else{				
				if(!list[currentIndex].isDownloadingImage){
					StartCoroutine(onGetImage(currentIndex));
				}
				if(list[currentIndex].logo_right==null&&!list[currentIndex].isDownloadingLogoRight){
					StartCoroutine(onGetLogoRight(currentIndex));
				}
				if(list[currentIndex].logo_left==null&&!list[currentIndex].isDownloadingLogoLeft){
					StartCoroutine(onGetLogoLeft(currentIndex));
				}			
				for(int i=showIndex; i<=maxtIndex; i++){
					if(i!=currentIndex&&list[i].image!=null){
						int resultIndex = i;
						showIndex = i+1;
						if(showIndex>=maxtIndex+1){
							showIndex = 0;
						}									
						return list[resultIndex];
					}
				}	
				return null;
			}
		}else{			
			return null;
		}
	}
	
	/// <summary>
	/// Only stores the sprite and its width scale; a later getImage call returns it. A failure
	/// clears the flag so that the next getImage call can retry.
	/// </summary>
	IEnumerator onGetImage(int index){						
		list[index].isDownloadingImage = true;
		WWW www = new WWW(list[index].imageUrl);						
	    while(!www.isDone){
			yield return www;
		}								
		if(www.error!=null||www.texture==null){				
			Debug.Log(www.error);
			list[index].isDownloadingImage = false;	
		}else{			
			Texture2D t2d = null;										
			if(www.texture.width==8&&www.texture.height==8){
				try{
					WebP.Status status  = new WebP.Status();
					t2d = WebP.Texture2DExt.CreateTexture2DFromWebP( www.bytes, false, true , out status, WebP.Texture2DExt.ScaleBy(1.0f));
				}catch{
					t2d = null;
				}
			}else{
				t2d = www.texture;
			}
			if(t2d==null){
				Debug.Log("t2d is null");	
				list[index].isDownloadingImage = false;
			}else{				
				Sprite s = Sprite.Create(t2d, new Rect(0,0,t2d.width,t2d.height),new Vector2(0.5f,0.5f));
			  	list[index].image = s;
				list[index].isDownloadingImage = false;
				float scale = width/t2d.width;
				list[index].scaleImage = scale;				
			}											
		}
	}
	
	IEnumerator onGetLogoRight(int index){								
		list[index].isDownloadingLogoRight = true;
		WWW www = new WWW(list[index].logo_rightUrl);				
		while(!www.isDone){
			yield return www;
		}				
		if(www.error==null){
			Texture2D t2d = www.texture;			
			Sprite s = Sprite.Create(t2d, new Rect(0,0,t2d.width,t2d.height),new Vector2(0.5f,0.5f));
			list[index].logo_right = s;
			list[index].isDownloadingLogoRight = false;	
			float scale = logoRightWidth/t2d.width;
			list[index].scaleLogoRight = scale;
		}else{
			list[index].isDownloadingLogoRight = false;			
		}		
	}
	
	IEnumerator onGetLogoLeft(int index){				
		list[index].isDownloadingLogoLeft = true;		
		WWW www = new WWW(list[index].logo_leftUrl);				
		while(!www.isDone){
			yield return www;
		}				
		if(www.error==null){
			Texture2D t2d = www.texture;			
			Sprite s = Sprite.Create(t2d, new Rect(0,0,t2d.width,t2d.height),new Vector2(0.5f,0.5f));
			list[index].logo_left = s;
			list[index].isDownloadingLogoLeft = false;			
			
			float scale = logoLeftWidth/t2d.width;
			list[index].scaleLogoLeft = scale;
		}else{
			list[index].isDownloadingLogoLeft = false;			
		}
	} 	
	
	public void destroy(){		
		StopAllCoroutines();								
		ADControl.getInstance().removeGameObjectNative(this.gameObject,adtype);
		if(list.Count>0){
			for(int i=1;i<=list.Count;i++){
				list[i-1].icon = null;
				list[i-1].image = null;
				list[i-1].logo_left= null;
				list[i-1].logo_right= null;				
				list[i-1] = null;
			}
		}		
		list.Clear();
		list = null;
	}
	
	/// <summary>
	/// Advances the generation and stops all downloads. Entries are dropped without destroying
	/// their textures, and both cursors are reset; loopTime is kept.
	/// </summary>
	void refleshJson(){		
		refleshJsonTime+=1;
		StopAllCoroutines();							
		if(list.Count>0){
			for(int i=1;i<=list.Count;i++){
				list[i-1].icon = null;
				list[i-1].image = null;
				list[i-1].logo_left= null;
				list[i-1].logo_right= null;				
				list[i-1] = null;
			}
		}		
		list.Clear();		
		currentIndex = -1;					
		maxtIndex = 0;		
		showIndex = 0;		
	}
}


/// <summary>
/// One ad entry: the URLs read from JSON, the downloaded sprites, and in-flight flags that keep a
/// second coroutine from starting for the same asset. The scales fit each texture to its configured
/// width and stay 1 until a download sets them.
/// </summary>
public class NativeInfoBlock{		
	public string imageUrl;
	public string iconUrl;
	public string logo_leftUrl;
	public string logo_rightUrl;
	public string title;		
	public Sprite image;
	public Sprite icon;
	public Sprite logo_left;
	public Sprite logo_right;
	public bool isDownloadingImage;
	public bool isDownloadingLogoRight;
	public bool isDownloadingLogoLeft;
	public int outDateFlag;	//判断这个native是否过时了
	public float scaleImage =1;
	public float scaleLogoRight = 1;
	public float scaleLogoLeft = 1;
	public int index = -1;
}

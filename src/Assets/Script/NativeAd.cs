/*
 * Shows one native ad card that rotates through the entries listed for its adtype. onChangeNative
 * parses the JSON into a list of NativeInfoBlock entries. onRefleshImage steps through that list,
 * starting downloads for the next entry's image and logos. onShowNative lays out the loaded entry
 * and reports the card height through the onChange callback. A DOScaleZ tween on the timer object
 * is the rotation clock: each completion calls onRefleshImage again, and DOKill before every new
 * tween keeps only one pending. refleshJson tears down the list and display whenever the JSON
 * changes, fails or goes back to loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.IO;
using MyJson;

public class NativeAd : MonoBehaviour {	

	public delegate void changeHeight(float nativeHeight);
	event changeHeight onChange;
	/// <summary>
	/// Assigns rather than adds, so a second caller replaces the first listener.
	/// </summary>
	public void OnChangeHeight(changeHeight action){
		onChange = action;
	}
	
	public GameObject bg;
	public GameObject image;
	public GameObject title;
	public GameObject logo_left;
	public GameObject logo_right;
	public GameObject icon;
	
	public float width;
	public float logoRightWidth;
	public float logoLeftWidth;

	/// <summary>
	/// Index of the last entry in list; refleshJson resets it to 0.
	/// </summary>
	private int maxtIndex;	
	
	string adtype = string.Empty;
	
	/// <summary>
	/// Index of the entry on screen; -1 means nothing shown yet, so the first onRefleshImage call
	/// moves to entry 0.
	/// </summary>
	int currentIndex = -1;
	float height_title = 0.6f;
	float contentScale = 0.95f;
	float logoScale = 1.3f;
	List<NativeInfoBlock> list = new List<NativeInfoBlock>();
	
	public GameObject timer;
	
	string saveJson = string.Empty;
	bool isScroll = true;	
	bool isReport = true;
	/// <summary>
	/// Seconds each entry stays up; onChangeNative sets it to 30 for a single entry and 8 for two
	/// or more.
	/// </summary>
	float refleshTime = 2f;	
	public string testJson;	
	
	void Start () {
	}	

	public void setID(string adtype){		
		this.adtype = adtype;
	}	
	
	/// <summary>
	/// Call setID first, because adtype keys both the registration and the JSON lookup.
	/// </summary>
	public void showNative(){		
		ADControl.getInstance().addGameObjectNative(this.gameObject,adtype);
		ADControl.getInstance().getNativeAd(adtype);
	}		
	
	/// <summary>
	/// Receives either a JSON document or the words "loading" or "fail". With nothing cached, those
	/// two words only report height 0. Once a list has been parsed, they also clear saveJson and
	/// tear everything down.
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
				// saveJson holds the string form of the parsed list. An identical list returns
				// early, so the running rotation is not disturbed. A different list first clears
				// the old entries and then rebuilds.
				if(saveJson.Equals(string.Empty)){
					saveJson = items.ToString();
				}else{
					if(saveJson.Equals(items.ToString()))return;							
					refleshJson();
					saveJson = items.ToString();
				}
				maxtIndex = items.Count-1;
				for (int i = 0; i <=items.Count-1; i++) {
					IDictionary<string,IJsonNode> dic = items[i].asDict();
					NativeInfoBlock nativeInfoBlock = new NativeInfoBlock();										
					// A missing key throws here; the catch below then tears everything down, but
					// leaves saveJson as it is.
					nativeInfoBlock.imageUrl = dic["imageUrl"].ToString();															
					nativeInfoBlock.iconUrl = dic["iconUrl"].ToString();
					nativeInfoBlock.logo_leftUrl = dic["logo_leftUrl"].ToString();
					nativeInfoBlock.logo_rightUrl = dic["logo_rightUrl"].ToString();
					nativeInfoBlock.title = dic["title"].ToString();					
					list.Add(nativeInfoBlock);
					dic.Clear();
					dic = null;
				}	
				items.Clear();
				items = null;
				if(list.Count==1){
					refleshTime = 30f;
				}else{
					refleshTime = 8f;
				}
				// Entries start with no sprites, so this call starts the first downloads; display
				// begins when onGetImage finishes.
				onRefleshImage();
			}
		}catch{refleshJson();}
	}
	
	/// <summary>
	/// Expects list[currentIndex].image to be loaded; logos are drawn only if their downloads have
	/// already finished. Worked numbers with width 600 and a 1200×600 image: scaleImage is 0.5, so
	/// the background height is 600*0.5*0.95+60+5 = 350. The image sits at y = -(600*0.5/200*0.95)
	/// - 0.6 = -2.025, and onChange receives 3.5.
	/// </summary>
	void onShowNative(){						
		if(isReport){
			ADControl.getInstance().showNativeAdReport(adtype,currentIndex);
		}
		
		GetComponent<MeshRenderer>().enabled = true;
		
		image.GetComponent<SpriteRenderer>().sprite = null;				
		image.GetComponent<SpriteRenderer>().sprite = list[currentIndex].image;				
		
		image.GetComponent<BoxCollider>().enabled = true;
		image.GetComponent<BoxCollider>().size = new Vector3(list[currentIndex].image.texture.width/100f,list[currentIndex].image.texture.height/100f,0);
		image.transform.localScale = new Vector3(list[currentIndex].scaleImage*contentScale,list[currentIndex].scaleImage*contentScale,1);
		
		// Titles longer than 23 characters become their first 23 characters plus "...".
		if(list[currentIndex].title.Length>23){
			title.GetComponent<tk2dTextMesh>().text = (list[currentIndex].title.Substring(0,23)+"...");
		}else{
			title.GetComponent<tk2dTextMesh>().text = (list[currentIndex].title);
		}		
		
		bg.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(width,list[currentIndex].image.texture.height*list[currentIndex].scaleImage*contentScale+height_title*100+5);
		image.transform.localPosition = new Vector3(0,-list[currentIndex].image.texture.height*list[currentIndex].scaleImage/200*contentScale-height_title,0);
		
		if(list[currentIndex].logo_right!=null){
			logo_right.GetComponent<SpriteRenderer>().sprite = null;				
			logo_right.GetComponent<SpriteRenderer>().sprite = list[currentIndex].logo_right;							
			logo_right.transform.localScale = new Vector3(list[currentIndex].scaleLogoRight*contentScale,list[currentIndex].scaleLogoRight*contentScale,1);
			// Right-aligns the logo within the displayed image width and rests its bottom on the
			// image's bottom edge. Sizes are divided by 100 to turn pixels into units.
			logo_right.transform.localPosition = new Vector3(list[currentIndex].image.texture.width*list[currentIndex].scaleImage*contentScale/200-list[currentIndex].logo_right.texture.width*list[currentIndex].scaleLogoRight*contentScale/200,-list[currentIndex].image.texture.height*list[currentIndex].scaleImage*contentScale/100-height_title+list[currentIndex].logo_right.texture.height*list[currentIndex].scaleLogoRight*contentScale/200,0);
		}else{
			logo_right.GetComponent<SpriteRenderer>().sprite = null;				
		}
		
		if(list[currentIndex].logo_left!=null){
			logo_left.GetComponent<SpriteRenderer>().sprite = null;				
			logo_left.GetComponent<SpriteRenderer>().sprite = list[currentIndex].logo_left;		
			logo_left.transform.localScale = new Vector3(list[currentIndex].scaleLogoLeft*contentScale,list[currentIndex].scaleLogoLeft*contentScale,1);
			// The same placement mirrored to the left edge.
			logo_left.transform.localPosition = new Vector3(-list[currentIndex].image.texture.width*list[currentIndex].scaleImage*contentScale/200+list[currentIndex].logo_left.texture.width*list[currentIndex].scaleLogoLeft*contentScale/200,-list[currentIndex].image.texture.height*list[currentIndex].scaleImage*contentScale/100-height_title+list[currentIndex].logo_left.texture.height*list[currentIndex].scaleLogoLeft*contentScale/200,0);
		}else{
			logo_left.GetComponent<SpriteRenderer>().sprite = null;
		}
		
		if(onChange!=null)onChange(bg.GetComponent<tk2dSlicedSprite>().dimensions.y/100);
	}
	
	void onButtonImage(){				
		if(isReport){
			if(ADControl.getInstance().getNativeType("select").Equals("maiapi")){
				// Click offset from the title's screen position, with y negated before reporting.
				Vector3 v = (Input.mousePosition-Camera.main.WorldToScreenPoint(title.transform.position));	
				UnityControl.ClickNativeAdReportWithPos(adtype,currentIndex,(int)v.x,-(int)v.y);		
				
				timer.transform.DOKill();
				// After one second, drops the current entries and asks ADControl for a new list.
				timer.transform.DOScaleZ(1,1).OnComplete(()=>{					
					refleshJson();					
					ADControl.getInstance().getNativeAd(adtype);
				});						
			}else{
				ADControl.getInstance().clickNativeAdReport(adtype,currentIndex);
			}
		}
	}
	
	void onRefleshImage(){
		if(!isScroll)return;
		// Past the last entry, the cursor wraps to entry 0. If that entry is loaded and the native
		// type for "select" is "maiapi", the method returns without rescheduling, so rotation
		// stops there.
		if(currentIndex+1>list.Count-1){
			if(list[0].image!=null){
				if(ADControl.getInstance().getNativeType("select").Equals("maiapi"))return;
				if(list[0].logo_right==null&&!list[0].isDownloadingLogoRight){
					StartCoroutine(onGetLogoRight(0));
				}
				if(list[0].logo_left==null&&!list[0].isDownloadingLogoLeft){
					StartCoroutine(onGetLogoLeft(0));
				}			
				currentIndex = 0;
				onShowNative();
				timer.transform.DOKill();
				timer.transform.DOScaleZ(1,refleshTime).OnComplete(()=>{					
					onRefleshImage();
				});						
			}else{				
				if(list[0].logo_right==null&&!list[0].isDownloadingLogoRight){
					StartCoroutine(onGetLogoRight(0));
				}
				if(list[0].logo_left==null&&!list[0].isDownloadingLogoLeft){
					StartCoroutine(onGetLogoLeft(0));
				}			
				if(!list[0].isDownloadingImage){
					StartCoroutine(onGetImage(0));
				}
			}
		}else{
			if(list[currentIndex+1].image!=null){						
				if(list[currentIndex+1].logo_right==null&&!list[currentIndex+1].isDownloadingLogoRight){
					StartCoroutine(onGetLogoRight(currentIndex+1));
				}
				if(list[currentIndex+1].logo_left==null&&!list[currentIndex+1].isDownloadingLogoLeft){
					StartCoroutine(onGetLogoLeft(currentIndex+1));
				}			
				// The next entry is loaded: advance, show it, and schedule the following step.
				currentIndex+=1;
				onShowNative();
				timer.transform.DOKill();
				timer.transform.DOScaleZ(1,refleshTime).OnComplete(()=>{					
					onRefleshImage();
				});						
			}else{				
				if(list[currentIndex+1].logo_right==null&&!list[currentIndex+1].isDownloadingLogoRight){
					StartCoroutine(onGetLogoRight(currentIndex+1));
				}
				if(list[currentIndex+1].logo_left==null&&!list[currentIndex+1].isDownloadingLogoLeft){
					StartCoroutine(onGetLogoLeft(currentIndex+1));
				}			
				if(!list[currentIndex+1].isDownloadingImage){
					StartCoroutine(onGetImage(currentIndex+1));
				}
			}
		}		
	}				
	
	/// <summary>
	/// On failure, clears the in-flight flag and retries after refleshTime through onRefleshImage.
	/// On success, jumps currentIndex to this entry, shows it and schedules the next step.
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
			timer.transform.DOKill();
			timer.transform.DOScaleZ(1,refleshTime).OnComplete(()=>{					
				onRefleshImage();
			});						
		}else{
			Texture2D t2d = null;			
			// When ADControl's CartypeBug is set and the adtype is "select", the texture is used
			// as downloaded.
			if(ADControl.getInstance().CartypeBug&&adtype.Equals("select")){				
				t2d = www.texture;
			}else{
				// A texture that loads as 8×8 is decoded from the raw bytes with the WebP library
				// instead; a decode exception falls through to the null branch.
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
			}
			if(t2d==null){
				Debug.Log("t2d is null");	
				list[index].isDownloadingImage = false;
				timer.transform.DOKill();
				timer.transform.DOScaleZ(1,refleshTime).OnComplete(()=>{					
					onRefleshImage();
				});						
			}else{				
				Sprite s = Sprite.Create(t2d, new Rect(0,0,t2d.width,t2d.height),new Vector2(0.5f,0.5f));
			  	list[index].image = s;
				list[index].isDownloadingImage = false;
				// Scale that stretches the texture to the configured card width. For example,
				// 600/1200 gives 0.5.
				float scale = width/t2d.width;
				list[index].scaleImage = scale;
				currentIndex = index;
				onShowNative();
				timer.transform.DOKill();
				timer.transform.DOScaleZ(1,refleshTime).OnComplete(()=>{					
					onRefleshImage();
				});						
			}											
		}
	}
	
	/// <summary>
	/// Logo download. It never drives the rotation; a logo that arrives late appears the next time
	/// its entry is shown.
	/// </summary>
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
	
	/// <summary>
	/// The background height is in pixels; dividing by 100 gives units, matching what onChange
	/// receives.
	/// </summary>
	public float Height(){
		return bg.GetComponent<tk2dSlicedSprite>().dimensions.y/100;
	}
	
	/// <summary>
	/// Leaves list null, so no other method that reads list may run on this component afterwards.
	/// </summary>
	public void destroy(){		
		StopAllCoroutines();						
		timer.transform.DOKill();				
		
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
	/// Pausing kills the pending tween. Resuming waits one second and then continues, but only when
	/// entries exist.
	/// </summary>
	public void setScroll(bool isScroll){
		this.isScroll = isScroll;						
		if(!isScroll){
			timer.transform.DOKill();
		}else{
			timer.transform.DOKill();
			if(list.Count>0)
			timer.transform.DOScaleZ(1,1).OnComplete(()=>{					
				onRefleshImage();
			});					
		}
	}
	
	public void setReport(bool isReport){
		this.isReport = isReport;
	}
	
	/// <summary>
	/// Destroys each downloaded texture and sprite, empties the list and hides the card. It
	/// collapses the background to height 0 and reports 0. It does not touch saveJson; each caller
	/// sets that itself.
	/// </summary>
	void refleshJson(){		
		StopAllCoroutines();			
		timer.transform.DOKill();		
		
		if(list.Count>0){
			for(int i=1;i<=list.Count;i++){
				foreach(Sprite s in new Sprite[]{list[i-1].image,list[i-1].logo_left,list[i-1].logo_right}){
					if(s!=null){Destroy(s.texture);Destroy(s);}
				}
				list[i-1].icon = null;
				list[i-1].image = null;
				list[i-1].logo_left= null;
				list[i-1].logo_right= null;				
				list[i-1] = null;
			}
		}		
		list.Clear();

		GetComponent<MeshRenderer>().enabled = false;
		bg.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(width,0);
		image.GetComponent<SpriteRenderer>().sprite = null;				
		image.GetComponent<BoxCollider>().enabled = false;
		logo_right.GetComponent<SpriteRenderer>().sprite = null;				
		logo_left.GetComponent<SpriteRenderer>().sprite = null;
		title.GetComponent<tk2dTextMesh>().text = string.Empty;
		currentIndex = -1;					
		maxtIndex = 0;				
		if(onChange!=null)onChange(bg.GetComponent<tk2dSlicedSprite>().dimensions.y/100);
	}
}

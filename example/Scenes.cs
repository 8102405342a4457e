// The scenes that the start builds, as the Unity scenes hold them: the first scene (the start class, the ad
// bridge, the lock screen, the download manager), "select" (PageSelect, its ad card and the city picker) and
// "pageMain" (Screens.Main).
// Each object has the fields and child paths that its scripts look up.
using UnityEngine;

public static class Scenes
{
	// An object with named children, each given by its path below it ("content/b1/city").
	public static GameObject Make(string name, params string[] paths)
	{
		return Grow(new GameObject(name), paths);
	}

	// Adds the children on the paths below the object, those that are not there yet.
	public static GameObject Grow(GameObject root, params string[] paths)
	{
		foreach (string path in paths)
		{
			Transform parent = root.transform;
			foreach (string part in path.Split('/'))
			{
				Transform child = parent.Find(part);
				if (child == null)
				{
					child = new GameObject(part).transform;
					child.parent = parent;
				}
				parent = child;
			}
		}
		return root;
	}

	public static GameObject Child(this GameObject go, string path)
	{
		return go.transform.Find(path).gameObject;
	}

	public static T Add<T>(this GameObject go, string path) where T : Component
	{
		return go.Child(path).AddComponent<T>();
	}

	// A tk2dUIItem at the path whose tap sends the method to the screen, as the scene wires it.
	public static tk2dUIItem Wire(GameObject screen, string path, string method)
	{
		tk2dUIItem item = screen.Add<tk2dUIItem>(path);
		item.sendMessageTarget = screen;
		item.SendMessageOnClickMethodName = method;
		return item;
	}

	public static void Register()
	{
		Host.RegisterScene("first", First);
		Host.RegisterScene("select", Select);
		Host.RegisterScene("pageMain", () => Screens.Main());
	}

	public static void First()
	{
		Locker();
		GameObject downLoad = Make("DownLoadManager");
		downLoad.tag = "DownLoadManager";
		downLoad.AddComponent<DownLoadItself>();
		ADInterface();
		Make("PageStart").AddComponent<PageStart>();
	}

	// The lock screen: a collider in front of everything that LockScreen turns on and off.
	public static void Locker()
	{
		GameObject locker = Make("locker");
		locker.tag = "locker";
		locker.transform.localPosition = new Vector3(0, 0, -100);
		BoxCollider c = locker.AddComponent<BoxCollider>();
		c.size = new Vector3(100, 100, 1);
		c.enabled = false;
		locker.AddComponent<ItselfMask>();
	}

	// The bridge from the Android side, with the splash objects that its Awake uses.
	public static ADControlInterface ADInterface()
	{
		GameObject ad = Make("ADControlInterface", "content", "splashP1", "white", "title", "xiaomititle", "commontitle");
		ad.SetActive(false);
		ADControlInterface aci = ad.AddComponent<ADControlInterface>();
		aci.content = ad.Child("content");
		aci.splashP1 = ad.Child("splashP1");
		aci.white = ad.Child("white");
		aci.title = ad.Child("title");
		ad.Add<tk2dCameraAnchor>("title");
		aci.xiaomititle = ad.Child("xiaomititle");
		aci.commontitle = ad.Child("commontitle");
		ad.SetActive(true);
		return aci;
	}

	public static void Select()
	{
		SelectScreen().SetActive(true);
	}

	// PageSelect, built inactive: the start screen of "select", or with isReSelect the prefab the role menu opens.
	public static GameObject SelectScreen()
	{
		GameObject go = Make("PageSelect", "contentUp/text", "contentUp/city", "contentUp/location", "contentUp/b1/select", "contentUp/b2/select",
			"contentUp/b3/select", "contentDown/blue/button", "contentDown/line/line", "bg", "small/t1", "small/t2", "small/t3", "small/t4");
		go.SetActive(false);
		PageSelect ps = go.AddComponent<PageSelect>();
		ps.contentUp = go.Child("contentUp");
		ps.contentDown = go.Child("contentDown");
		ps.text = go.Child("contentUp/text");
		ps.city = go.Child("contentUp/city");
		ps.location = go.Child("contentUp/location");
		foreach (string t in new[] { "contentUp/text", "contentUp/city", "contentUp/location", "small/t1", "small/t2", "small/t3", "small/t4", "contentDown/blue/button" })
			go.Add<tk2dTextMesh>(t);
		ps.city.GetComponent<tk2dTextMesh>().text = "全国通用";
		go.Add<tk2dSprite>("contentDown/blue");
		go.Add<tk2dSprite>("contentDown/line");
		go.Add<SpriteRenderer>("contentDown/line/line");
		go.Add<tk2dSlicedSprite>("bg");
		ps.bg = go.Child("bg");
		ps.small = go.Child("small");
		ps.small.SetActive(false);
		ps.t1 = go.Child("small/t1");
		ps.t2 = go.Child("small/t2");
		ps.t3 = go.Child("small/t3");
		ps.t4 = go.Child("small/t4");
		GameObject[] buttons = new GameObject[3];
		for (int i = 1; i <= 3; i++)
		{
			buttons[i - 1] = go.Child("contentUp/b" + i);
			buttons[i - 1].AddComponent<tk2dButton>();
			go.Add<MeshRenderer>("contentUp/b" + i + "/select");
		}
		ps.b1 = buttons[0];
		ps.b2 = buttons[1];
		ps.b3 = buttons[2];
		ps.native = NativeCard(go.transform);
		ps.panelLocationInstantiate = PanelLocationPrefab();
		return go;
	}

	// The native ad card: a background, the image with its collider, the title, the two logos and a timer.
	public static GameObject NativeCard(Transform parent)
	{
		GameObject card = Make("native", "bg", "image", "title", "logo_left", "logo_right", "icon", "timer");
		card.transform.parent = parent;
		card.AddComponent<MeshRenderer>().enabled = false;
		NativeAd ad = card.AddComponent<NativeAd>();
		ad.bg = card.Child("bg");
		ad.bg.AddComponent<tk2dSlicedSprite>();
		ad.image = card.Child("image");
		ad.image.AddComponent<SpriteRenderer>();
		ad.image.AddComponent<BoxCollider>().enabled = false;
		ad.title = card.Child("title");
		ad.title.AddComponent<tk2dTextMesh>();
		ad.logo_left = card.Child("logo_left");
		ad.logo_left.AddComponent<SpriteRenderer>();
		ad.logo_right = card.Child("logo_right");
		ad.logo_right.AddComponent<SpriteRenderer>();
		ad.icon = card.Child("icon");
		ad.timer = card.Child("timer");
		ad.width = 600;
		ad.logoLeftWidth = ad.logoRightWidth = 60;
		return card;
	}

	// The city picker prefab with its own prefabs for a letter header, a city row and an index letter.
	public static GameObject PanelLocationPrefab()
	{
		GameObject go = Make("PanelLocation", "pTop", "search/input", "search/search", "content/auto/city", "content/contentHot/b1/city",
			"content/contentHot/b2/city", "content/contentPreCity/b1/city", "content/contentPreCity/b2/city", "content/contentPreCity/b3/city",
			"content/contentLetter", "contentIndex");
		go.SetActive(false);
		go.AddComponent<tk2dUIScrollableArea>().contentContainer = go.Child("content");
		PanelLocation pl = go.AddComponent<PanelLocation>();
		pl.pTop = go.Child("pTop");
		pl.inputString = go.Add<tk2dTextMesh>("search/input");
		go.Add<MeshRenderer>("search/search");
		Wire(go, "search", "onInputTouch");
		go.Add<tk2dSlicedSprite>("content/auto");
		pl.locationTitle = go.Child("content/auto/city");
		pl.locationTitle.AddComponent<tk2dTextMesh>();
		Wire(go, "content/auto", "onAutoLocationCity");
		foreach (string row in new[] { "contentHot/b1", "contentHot/b2", "contentPreCity/b1", "contentPreCity/b2", "contentPreCity/b3" })
		{
			Wire(go, "content/" + row, row.StartsWith("contentHot") ? "onHotCity" : "onPreCity");
			go.Add<tk2dTextMesh>("content/" + row + "/city");
		}
		go.Child("content/contentHot/b1/city").GetComponent<tk2dTextMesh>().text = "北京";
		go.Child("content/contentHot/b2/city").GetComponent<tk2dTextMesh>().text = "上海";
		pl.content = go.Child("content");
		pl.contentHot = go.Child("content/contentHot");
		pl.contentPreCity = go.Child("content/contentPreCity");
		pl.contentLetter = go.Child("content/contentLetter");
		pl.contentIndex = go.Child("contentIndex");

		GameObject letter = Make("letter", "title");
		letter.SetActive(false);
		letter.Add<tk2dTextMesh>("title");
		pl.letterInstantiate = Host.AsAsset(letter);
		GameObject city = Make("city", "city");
		city.SetActive(false);
		city.Add<tk2dTextMesh>("city");
		city.AddComponent<tk2dUIItem>();
		pl.citiesInstantiate = Host.AsAsset(city);
		GameObject index = Make("index");
		index.SetActive(false);
		index.AddComponent<tk2dTextMesh>();
		index.AddComponent<tk2dUIItem>();
		pl.letterIndexInstantiate = Host.AsAsset(index);
		return Host.AsAsset(go);
	}
}

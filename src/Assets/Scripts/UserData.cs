/*
 * Keeps user settings and practice progress in PlayerPrefs through one shared instance. Every
 * setter except LicenseTypes also copies its value into the matching Exchange field. initData
 * fills Exchange from the saved preferences. clearData wipes every preference and then writes back
 * the license type, the four flags and the user identity from Exchange. Progress values are stored
 * under keys built from the subject number, Type and license type.
 */
using UnityEngine;

public class UserData {

	private UserData()
	{
	}
	private static UserData ud = new UserData();

	public static UserData getInstance()
	{
		return ud;
	}

	public enum Type
	{
		ShunXu,
		SuiJi,
		BeiTi,
		ZhuanXiang,
		NanTi
	}

	public void initData()
	{
		// A stored 0, or no entry at all, is written back as 0; any other stored value is left as
		// it is.
		int lt = PlayerPrefs.GetInt("LicenseTypes",0);
		if(lt == 0)
		{
			this.LicenseTypes = 0;
		}
		else
		{
		}

		// The text "null" marks a missing key, and then the setter stores the default. Otherwise
		// the saved text is parsed into Exchange only, and bool.Parse throws on anything other
		// than True or False.
		string sIsAutoNext = PlayerPrefs.GetString("isAutoNext","null");
		if(sIsAutoNext.Equals("null"))
		{
			this.IsAutoNext = true;
		}
		else
		{
			Exchange.isAutoNext = bool.Parse(sIsAutoNext);
		}

		string sIsAutoExplain = PlayerPrefs.GetString("isAutoExplain","null");
		if(sIsAutoExplain.Equals("null"))
		{
			this.IsAutoExplain = true;
		}
		else
		{
			Exchange.isAutoExplain = bool.Parse(sIsAutoExplain);
		}

		string sIsNight = PlayerPrefs.GetString("isNight","null");
		if(sIsNight.Equals("null"))
		{
			this.IsNight = false;
		}
		else
		{
			Exchange.isNight = bool.Parse(sIsNight);
		}

		string sIsAutoRemoveIncorrect = PlayerPrefs.GetString("isAutoRemoveIncorrect","null");
		if(sIsAutoRemoveIncorrect.Equals("null"))
		{
			this.IsAutoRemoveIncorrect = false;
		}
		else
		{
			Exchange.isAutoRemoveIncorrect = bool.Parse(sIsAutoRemoveIncorrect);
		}

		// The identity values are read straight from prefs and are empty when they were never set.
		Exchange.UserID = UserID;
		Exchange.UserSchoolID = UserSchoolID;
		Exchange.UserSchoolName = UserSchoolName;
	}

	public void clearData()
	{
		// Read before DeleteAll because the getter reads prefs. The other values come back from
		// Exchange, which DeleteAll leaves alone.
		int tempLt = LicenseTypes;
		PlayerPrefs.DeleteAll();
		LicenseTypes = tempLt;
		IsAutoExplain = Exchange.isAutoExplain;
		IsAutoNext = Exchange.isAutoNext;
		IsAutoRemoveIncorrect = Exchange.isAutoRemoveIncorrect;
		IsNight = Exchange.isNight;
		UserID = Exchange.UserID;
		UserSchoolID = Exchange.UserSchoolID;
		UserSchoolName = Exchange.UserSchoolName;
	}

	public string UserID
	{
		get{ return PlayerPrefs.GetString("UserID",string.Empty);}
		set{ PlayerPrefs.SetString("UserID", value); Exchange.UserID = value;}
	}

	public string UserSchoolID
	{
		get{ return PlayerPrefs.GetString("UserSchoolID",string.Empty);}
		set{ PlayerPrefs.SetString("UserSchoolID", value); Exchange.UserSchoolID = value;}
	}

	public string UserSchoolName
	{
		get{ return PlayerPrefs.GetString("UserSchoolName",string.Empty);}
		set{ PlayerPrefs.SetString("UserSchoolName", value); Exchange.UserSchoolName = value;}
	}

	public int LicenseTypes
	{
		get{ return PlayerPrefs.GetInt("LicenseTypes",0);}
		set{ PlayerPrefs.SetInt("LicenseTypes", value); }
	}

	public bool IsAutoNext
	{
		get{ return bool.Parse(PlayerPrefs.GetString("isAutoNext","true"));}
		set{ PlayerPrefs.SetString("isAutoNext", value.ToString());Exchange.isAutoNext = value;}
	}

	public bool IsAutoExplain
	{
		get{ return bool.Parse(PlayerPrefs.GetString("isAutoExplain","true"));}
		set{ PlayerPrefs.SetString("isAutoExplain", value.ToString());Exchange.isAutoExplain = value;}
	}

	public bool IsNight
	{
		get{ return bool.Parse(PlayerPrefs.GetString("isNight","true"));}
		set{ PlayerPrefs.SetString("isNight", value.ToString());Exchange.isNight = value;}
	}

	public bool IsAutoRemoveIncorrect
	{
		get{ return bool.Parse(PlayerPrefs.GetString("isAutoRemoveIncorrect","false"));}
		set{ PlayerPrefs.SetString("isAutoRemoveIncorrect", value.ToString());Exchange.isAutoRemoveIncorrect = value;}
	}

	//学车考顺序
	// K1_ShunXu_LT0             K1_SuiJi_LT0              K1_BeiTi_LT0              K1_ZhuanXiang_LT0
	//命名规则 K + >科目 + _ + >类型 + _ + LT + >证件类型 + _ + S/Z + >总记录/专项

	//获取记录的练习顺序 分组排序
	public void SetValueSingle(int value,int kemu,Type t ,int licenseTypes = 0)
	{
		string key = string.Empty;
		int lt = licenseTypes;

		// A licenseTypes of 0, the default, means the stored LicenseTypes is used, so an explicit
		// 0 behaves like omitting it.
		if(licenseTypes == 0)
		{
			lt = LicenseTypes;
		}

		// The enum prints its name, so subject 1, SuiJi and license 2 give the key "K1_SuiJi_LT2".
		key = "K" + kemu + "_" + t + "_LT" + lt;
		PlayerPrefs.SetInt(key,value);
	}

	public int GetValueSingle(int kemu,Type t,int licenseTypes = 0)
	{
		string key = string.Empty;
		int lt = licenseTypes;
		
		if(licenseTypes == 0)
		{
			lt = LicenseTypes;
		}
		
		key = "K" + kemu + "_" + t + "_LT" + lt;
		// Returns -1 when nothing is stored under the key.
		return PlayerPrefs.GetInt(key, -1);
	}
	//当前记录 公用 ZhuanXiang1 ZhuanXiang2 ZhuanXiang3
	public void SetValueZhuanXiang(int value,int kemu,int index,int licenseTypes = 0)
	{
		string key = string.Empty;
		int lt = licenseTypes;
		
		if(licenseTypes == 0)
		{
			lt = LicenseTypes;
		}
		
		// The index follows the type name directly, so subject 1, index 3 and license 2 give
		// "K1_ZhuanXiang3_LT2".
		key = "K" + kemu + "_" + Type.ZhuanXiang + index + "_LT" + lt;
		PlayerPrefs.SetInt(key,value);
	}
	
	public int GetValueZhuanXiang(int kemu,int index,int licenseTypes = 0)
	{
		string key = string.Empty;
		int lt = licenseTypes;
		
		if(licenseTypes == 0)
		{
			lt = LicenseTypes;
		}
		
		key = "K" + kemu + "_" + Type.ZhuanXiang + index + "_LT" + lt;
		return PlayerPrefs.GetInt(key,-1);
	}
}

/*
 * Fixed colour palette for night and day modes: background, text, right/wrong answer, button
 * states, submit and banner colours.
 */
using UnityEngine;

public class StaticValues {
	//BG #232323
	//word #666666
	public static Color nightColorBG     = new Color(0.13725490196078f,0.13725490196078f,0.13725490196078f);
	public static Color nightColorWord   = new Color(0.4f,0.4f,0.4f);
	/// <summary>
	/// Answer feedback colours; night versions are darker than the matching day values.
	/// </summary>
	public static Color nightRightColor  = new Color(0.24313725490196f,0.37254901960784f,0.17254901960784f);
	public static Color nightWrongColor  = new Color(0.4745098039215686f,0.20784313725490197f,0.0784313725490196f);
	
	/// <summary>
	/// The night released-button colour equals nightColorBG, so released buttons blend with the
	/// background while pressed ones are darker.
	/// </summary>
	public static Color nightButtonDownColor=new Color(0.10980392156862745f,0.10980392156862745f,0.10980392156862745f);
	public static Color nightButtonUpColor=new Color(0.13725490196078f,0.13725490196078f,0.13725490196078f);
	
	public static Color nightSubmit=new Color(0.09019607843137254f,0.27450980392156865f,0.47843137254901963f);
	
	/// <summary>
	/// Banner tint used only in night mode; there is no day counterpart.
	/// </summary>
	public static Color nightADBanner=new Color(0.39215686f,0.39215686f,0.39215686f);
	
	public static Color dayColorBG = Color.white;
	public static Color dayColorWord = new Color(0.11764705882352941f,0.11764705882352941f,0.11764705882352941f);
	public static Color dayRightColor = new Color(0.05490196078431372f,0.7215686274509804f,0.0f);
	public static Color dayWrongColor = new Color(0.9490196078431372f,0.36470588235294116f,0.00784313725490196f);
	
	public static Color dayButtonDownColor = new Color(0.9333333333333333f,0.9333333333333333f,0.9333333333333333f);
	/// <summary>
	/// The day released-button colour is white like dayColorBG, matching the night scheme where
	/// released buttons match the background.
	/// </summary>
	public static Color dayButtonUpColor = Color.white;
	
	public static Color daySubmit=new Color(0.34509803921568627f,0.6392156862745098f,0.9176470588235294f);
}

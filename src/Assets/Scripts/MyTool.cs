/*
 * Static string and file helpers that share no state. They include regex filters that strip every
 * character outside a class, wrappers over Uri escaping, fixed-width line wrapping, lowercase hex
 * MD5 of a file or of bytes, and whole-file reading. One helper pulls the text of a top-level
 * string element out of an XML reply.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using UnityEngine;

public class MyTool {
	/// <summary>
	/// Each pattern is a negated class, so replacing its matches with an empty string keeps only
	/// the wanted characters. For example, getNumberByRegex turns "a1b22" into "122".
	/// </summary>
	public static string D_number = "[^0-9]";
	public static string D_chinese = "[^一-龥]";
	public static string D_letter = "[^a-zA-Z]";
	public static string D_letterAndNum = "[^a-zA-Z0-9]";
	
	public static string ENTER = "\n";

	//从 返回的xml字符串中 re到输出内容
	public static string getJsonStringFromXml(string xml)
	{

		string str = string.Empty;
		XmlDocument xd = new XmlDocument();
		// With a null resolver, LoadXml does not fetch external resources that the document
		// references.
		xd.XmlResolver = null;

		try
		{
			//接收返回参数，解析xml获取Json格式的结果字符串
			xd.LoadXml(xml);
			// Only top-level nodes are scanned and the first node named string is used; an XML
			// declaration before it is skipped.
			XmlNodeList xmlnl = xd.ChildNodes;
			
			for (int i = 1; i <= xmlnl.Count; ++i)
			{
				XmlNode nd = xmlnl[i - 1];
				if (nd.Name == "string")
				{
					str = nd.InnerText.ToString();
					// The pattern is verbatim, so the literal four characters backslash, r,
					// backslash, n become a real newline.
					str = str.Replace(@"\r\n", ENTER);
					
					break;//单多 string标签的处理
				}
			}

		}
		catch (XmlException e)
		{
			Debug.Log(e);
			// Malformed XML returns the text "error", while valid XML without a string node
			// returns an empty string.
			return "error";
		}
		return str;
	}

    //通过正则表达式来获取数字部分
    public static string getNumberByRegex(string str)
    {
		str = Regex.Replace(str, D_number, string.Empty);
        return str;
    }
//------------------------------------

    //通过正则表达式来获取中文部分
    public static string getChineseByRegex(string str)
    {
		str = Regex.Replace(str, D_chinese, string.Empty);
        return str;
    }

    //通过正则表达式来获取英文部分
    public static string getLetterByRegex(string str)
    {
		str = Regex.Replace(str, D_letter, string.Empty);
        return str;
    }

    //通过正则表达式来获取数字和英文部分
    public static string getLetterAndNumberByRegex(string str)
    {
		str = Regex.Replace(str, D_letterAndNum, string.Empty);
        return str;
    }
//---------------------------------------------

    //对Url进行编码
    public static string getUrlEncode(string str)
    {
		str = System.Uri.EscapeUriString(str);
        return str;
    }

    //对字符串进行编码
    public static string getDataEncode(string str)
    {
        str = System.Uri.EscapeDataString(str);
        return str;
    }

    //对字符串进行解码
    public static string getDataDecode(string str)
    {
        str = System.Uri.UnescapeDataString(str);
        return str;
    }

    //通过正则表达式对一段文本强制换行
    public static string getWrapByRegex(string str,int lineLength)
    {
		//替换所有的换行符 转变为"\n"
		str = Regex.Replace(str, "\r\n", "\n");

		bool remove = false;

		// This is the length of the text after the last newline, or the whole length if there is
		// none. A lineLength of 0 throws here when that length is positive.
		int lastLineLength = str.Length - str.LastIndexOf('\n') - 1;
		if(lastLineLength > 0 && lastLineLength % lineLength == 0)
		{
			remove = true;
		}
		//lineLength表示每行显示的字数
		str = Regex.Replace(str, "(.{" + lineLength + "})", "$1\n");

		//去掉末尾的换行符
		if(remove)
		{
			// Removes the newline that the regex adds after a last line that fills the width
			// exactly. With width 3, "abcdef" becomes "abc", newline, "def".
			str = str.Remove(str.Length-1);
		}

        return str;
    }

	//通过正则表达式对TK2D的文本进行强制换行
	public static string getWrapByRegexTK2D(string str)
	{
		// The two-character text backslash n becomes a caret plus newline, and each space becomes
		// a caret plus a backspace character.
		string wrap = str.Replace("\\n", "^\n");
		wrap = wrap.Replace(" ", "^\b");
		return wrap;
	}

    //获取MD5(32位)
    public static string GetMD5HashFromFile(string fileName)
    {
        try
        {
            FileStream file = new FileStream(fileName, System.IO.FileMode.Open);
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // x2 writes two lowercase hex digits per byte, so the 16-byte digest becomes 32
                // characters.
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            // Any failure is rethrown as a plain Exception that carries only the original message.
            throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }
    //获取字节的MD5(32位)
    public static string GetMD5HashFromByte(byte[] source)
    {
        try
        {
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(source);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("GetMD5HashFromFile() fail,error:" + ex.Message);
        }
    }

    //获取文件字节流
    public static byte[] FileBytes(string fileName)
    {
        // The file is opened before the try, so a missing file throws to the caller. Read errors
        // after that return null, and finally closes the stream in both cases.
        FileStream infil = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        try
        {
            byte[] bytes = new byte[infil.Length];
            infil.Read(bytes, 0, (int)infil.Length);
            return bytes;
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
            return null;
        }
        finally
        {
            if (infil != null)
            {
                infil.Close();
            }
        }
    }
}

/*
 * Holds fixed layout, frame-rate and file-name constants, a few global flags, and a table of game
 * settings parsed from text. SetGameVals fills the table from key=value lines. WebUrl,
 * partresourcesUrl, OpenABTest and OpenGM read that table through GetGameVals, so they only carry
 * real values after SetGameVals has supplied the matching keys.
 */
using UnityEngine;
using Game.Res;
using System.Collections.Generic;



public class GameConst
{
	public const int STANDARD_WIDTH = 1024;
	public const int STANDARD_HEIGHT = 2048;
	
	/// <summary>
	/// 引用的AbConfig中的
	/// </summary>
	public static bool UpdateMode = true;
	
	public static string[] BuildScenes = new string[] {"Assets/GameInit.unity"};


	public const int FRAME_RATE = 30;

	public const string AbContainsAssets = "ab_contains_assets.txt";
	public static bool AsyncDownloadPause = false;
    public static bool PartPackageIsDone = false;
	public static bool GamePause = false;
	public static bool GameShutdown = false;
    public static bool PartPackageNetError = false;
	
	public static bool isScreenVertical
	{
		get
		{
			return true;
		}
	}
	
	public static string WebUrl
	{
		get
		{
			return GetGameVals("android_cdn_root");
		}
		
	}
	/// <summary>
	/// The CDN root and the part path are concatenated; a missing key adds nothing to the string,
	/// because C# concatenation treats null as empty.
	/// </summary>
	public static string partresourcesUrl
	{
		get
		{
			return WebUrl + GetGameVals("part_url");
		}
	
	}


	public const string PrefabDependsFileName = "prefab_depends.txt";

	public const string EditorResRoot = "Resource";

	public static bool OpenABTest
	{
		get
		{
			return GetGameVals("abtest") == "true";
		}
	}

	public static bool OpenGM
	{
		get
		{
			return GetGameVals("gm") == "true";
		}
	}
	


	private static Dictionary<string, string> gameVals = new Dictionary<string, string>();
	public static void SetGameVals(string str)
	{
		Debug.Log("gameVals==================" + str);
		
		// Splitting on both CR and LF and dropping empty entries means Windows line endings and
		// blank lines give no entries and no error log.
		string[] tempStrs = str.Split(new char[] { '\r', '\n' },System.StringSplitOptions.RemoveEmptyEntries);

		for (int i = 0; i < tempStrs.Length; i++)
		{
			// Splits on the first '=', so "a=b=c" stores "b=c". A later duplicate key overwrites
			// the earlier one.
			string[] args = tempStrs[i].Split(new[] { '=' }, 2);
			if (args.Length >= 2)
			{
				gameVals[args[0]] = args[1];
			}
			else
			{
				Debug.LogError("unvalid line: " + tempStrs[i]);
			}
		}
	}

	public static string GetGameVals(string key)
	{
		string val = string.Empty;
		// TryGetValue overwrites val with null when the key is absent, so a missing key returns
		// null; comparisons with "true" then give false.
		gameVals.TryGetValue(key, out val);
		return val;
	}
	
	public static string editorDataPath
    { 
		get{
			return Application.dataPath + "/../../1.clientData";
		}
	}
	
	public static string publishPath
    { 
		get{
			return Application.dataPath + "/../../6.publish/";
		}
	}

	public const int OffsetAB = 2;
}

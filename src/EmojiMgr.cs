//*************************************************************************
//	文件：EmojiMgr.cs
//	创建日期: 2018-7-30
//	说明: 表情管理器
//*************************************************************************
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 表情管理器
/// </summary>
public class EmojiMgr
{
	/// <summary>
	/// 单例
	/// </summary>
	private static EmojiMgr instance;
	
	/// <summary>
	/// 表情名字到表情数据的映射字典
	/// </summary>
	private Dictionary<string, EmojiInfo> emojis = new Dictionary<string, EmojiInfo>();

	/// <summary>
	/// 表情大小
	/// </summary>
	private Vector2Int emojiSize;
	/// <summary>
	/// 表情大小 - 实际像素（等比适应UV大小）
	/// </summary>
	private Vector2Int emojiRealSize;
	/// <summary>
	/// 表情行列数
	/// </summary>
	private Vector2Int rowColEmojiCount;

	/// <summary>
	/// 表情UV尺寸
	/// </summary>
	private Vector2 uvSize;
	/// <summary>
	/// 表情UV实际尺寸
	/// </summary>
	private Vector2 uvRealSize;

	/// <summary>
	/// 单例
	/// </summary>
	public static EmojiMgr Instance
	{
		get
		{
			// The first access loads the data from Resources. If loading fails, the instance stays
			// with empty data and zero sizes.
			if(instance == null)
			{
				instance = new EmojiMgr();
				instance.Init();
			}
			return instance;
		}
	}

	/// <summary>
	/// 表情大小
	/// </summary>
	public Vector2 EmojiSize
	{
		get
		{
			return emojiSize;
		}
	}

	/// <summary>
	/// 每行表情数
	/// </summary>
	public int RowEmojiCount
	{
		get
		{
			return rowColEmojiCount.x;
		}
	}
	
	/// <summary>
	/// 表情UV大小
	/// </summary>
	public Vector2 UVSize
	{
		get
		{
			return uvSize;
		}
	}

	/// <summary>
	/// 表情UV实际大小
	/// </summary>
	public Vector2 UVRealSize
	{
		get
		{
			return uvRealSize;
		}
	}
	
	/// <summary>
	/// 获取一个表情数据（如果没有返回null）
	/// </summary>
	public EmojiInfo GetEmoji(string name)
	{
		EmojiInfo info;
		emojis.TryGetValue(name, out info);
		return info;
	}

	/// <summary>
	/// 表情是否存在
	/// </summary>
	public bool ExistEmoji(string name)
	{
		return emojis.ContainsKey(name);
	}

	/// <summary>
	/// 初始化
	/// </summary>
	private void Init()
	{
		EmojiAsset asset = Resources.Load<EmojiAsset>("Emoji/emoji_data");
		if(asset == null)
		{
			Debug.LogError("未找到表情数据资源!!!!!!!!!!!!!!!!!!");
			return;
		}
		emojiSize = asset.emojiSize;
		emojiRealSize = asset.emojiRealSize;
		rowColEmojiCount = asset.rowColEmojiCount;
		
		// Example: with 8 columns, one cell is 0.125 wide in UV space.
		uvRealSize = new Vector2(1f / rowColEmojiCount.x, 1f / rowColEmojiCount.y);
		// uvSize shrinks the cell by the ratio of emojiSize to emojiRealSize. Example: 32/40 with
		// 8 columns gives 0.1.
		uvSize = new Vector2((float)emojiSize.x / emojiRealSize.x / rowColEmojiCount.x, (float)emojiSize.y / emojiRealSize.y / rowColEmojiCount.y);
		foreach(var info in asset.listEmojiInfo)
		{
			// Dictionary.Add throws on a duplicate name, so emoji names must be unique.
			emojis.Add(info.name, info);
		}
	}
}

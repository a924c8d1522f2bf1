/*
 * A ScriptableObject asset holding emoji sheet settings: emoji sizes, row and column counts, and
 * named frame runs.
 */
using System.Collections.Generic;
using UnityEngine;

//表情配置文件
public class EmojiAsset : ScriptableObject {
	public Vector2Int emojiSize;
	public Vector2Int emojiRealSize;
	public Vector2Int rowColEmojiCount;
	public List<EmojiInfo> listEmojiInfo;
}

[System.Serializable]
public class EmojiInfo
{
	public string name;
	public int startFrame;
	public int frameCount;
}

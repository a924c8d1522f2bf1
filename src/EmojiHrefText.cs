//*************************************************************************
//	文件：EmojiHrefText.cs
//	创建日期: 2018-7-30
//	说明: 支持超链接的表情文本
//*************************************************************************
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// 支持超链接的表情文本
/// </summary>
public class EmojiHrefText : Text, IPointerClickHandler
{
	#region 成员变量
	/// <summary>
	/// 点击超链接回调
	/// </summary>
	public UnityAction<string> onHrefClick;

	/// <summary>
	/// 解析后的超链接信息列表
	/// </summary>
	private List<HrefInfo> m_hrefInfos = new List<HrefInfo>();

	/// <summary>
	/// 解析后的表情标签数据列表
	/// </summary>
	private List<EmojiTagData> m_emojiTags = new List<EmojiTagData>();

	/// <summary>
	/// 文本内容
	/// </summary>
	[TextArea(3, 10)]
	[SerializeField]
	private string _text = string.Empty;
	#endregion

	#region 属性
	/// <summary>
	/// 是否调整表情大小以适应文本行
	/// </summary>
	[SerializeField]
	private bool m_adjustEmojiSize = false;

	/// <summary>
	/// 文本内容
	/// </summary>
	public override string text
	{
		// Returns the raw text with its `<t=...>` tags still in it; the parsed string that is
		// actually rendered lives in m_Text.
		get
		{
			return _text;
		}
		set
		{
			// An empty value clears the mesh and the stored text. If both are already empty it
			// returns early.
			if(string.IsNullOrEmpty(value))
			{
				if(string.IsNullOrEmpty(m_Text) && string.IsNullOrEmpty(_text))
				{
					return;
				}
				// ParseText on an empty value returns an empty string and also releases the pooled
				// link and emoji records of the previous text.
				m_Text = ParseText(value);
				SetVerticesDirty();
			}
			else if(_text != value)
			{
				m_Text = ParseText(value);
				SetVerticesDirty();
				SetLayoutDirty();
			}
			// The raw value is kept even when nothing was re-parsed, so that adjustEmojiSize and
			// Start can parse it again later.
			_text = value;
		}
	}

	/// <summary>
	/// 是否调整表情大小以适应文本行
	/// </summary>
	public bool adjustEmojiSize
	{
		get
		{
			return m_adjustEmojiSize;
		}
		set
		{
			if(m_adjustEmojiSize != value)
			{
				m_adjustEmojiSize = value;

				if(!string.IsNullOrEmpty(_text))
				{
					// Emoji sizes are fixed into the `<quad>` tags at parse time, so toggling the
					// flag has no effect until the raw text is parsed again.
					m_Text = ParseText(_text);
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}
	}
	#endregion

	#region 正则表达式与临时变量
	/// <summary>
	/// 超链接与表情标签正则表达式
	/// </summary>
	private static readonly Regex s_TagRegex = new Regex(@"<t=(\d+)([^>]*)>", RegexOptions.Singleline);

	/// <summary>
	/// 超链接与表情标签参数列表正则表达式
	/// </summary>
	private static readonly Regex s_ParamRegex = new Regex(@"(\w+)=([^\s]+)", RegexOptions.Singleline);

	/// <summary>
	/// 文本构建临时变量
	/// </summary>
	private static readonly StringBuilder s_TextBuilder = new StringBuilder(128);

	/// <summary>
	/// 下划线文本构建器
	/// </summary>
	private static readonly TextGenerator s_UnderlineGenerator = new TextGenerator();

	/// <summary>
	/// 临时顶点数据
	/// </summary>
	private static readonly UIVertex[] s_TempVerts = new UIVertex[4];

	/// <summary>
	/// 下划线位置
	/// </summary>
	private static readonly Vector3[] s_ULPoses = new Vector3[4];
	#endregion

	#region Unity回调函数
	/// <summary>
	/// 实体启动时调用
	/// </summary>
	protected override void Start()
	{
		base.Start();
		alignByGeometry = false;
		resizeTextForBestFit = false;
		// Parsing emits `<color>` and `<quad>` tags, and those take effect only while rich text is
		// on.
		supportRichText = true;
		//设置文本
		m_Text = ParseText(_text);
		SetVerticesDirty();
		//设置布局重建
		SetLayoutDirty();
	}

	/// <summary>
	/// 实体销毁时调用
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		onHrefClick = null;
		// The records go back to their pools here, so their objects can be reused by later
		// instances.
		ReleaseHrefInfos();
		ReleaseEmojiTagInfo();
	}
	#endregion

	#region 资源回收
	/// <summary>
	/// 释放超链接信息列表
	/// </summary>
	private void ReleaseHrefInfos()
	{
		if(m_hrefInfos.Count > 0)
		{
			for(int i = 0; i < m_hrefInfos.Count; ++i)
			{
				Pool<HrefInfo>.Release(m_hrefInfos[i]);
			}
			// The list owns its pooled records until this point; clearing after release keeps a
			// record from being released twice.
			m_hrefInfos.Clear();
		}
	}

	/// <summary>
	/// 释放表情标签信息列表
	/// </summary>
	private void ReleaseEmojiTagInfo()
	{
		if(m_emojiTags.Count > 0)
		{
			for(int i = 0; i < m_emojiTags.Count; ++i)
			{
				Pool<EmojiTagData>.Release(m_emojiTags[i]);
			}
			m_emojiTags.Clear();
		}
	}
	#endregion

	#region 文本解析
	/// <summary>
	/// 文本解析
	/// </summary>
	/// <param name="inputText">输入的文本</param>
	/// <returns>输出的文本</returns>
	private string ParseText(string inputText)
	{
		// Each parse first drops the records of the previous text, so their vertex indices never
		// refer to the new mesh.
		ReleaseHrefInfos();
		ReleaseEmojiTagInfo();

		if(string.IsNullOrEmpty(inputText))
		{
			return string.Empty;
		}

		//解析文本及相关标签
		s_TextBuilder.Remove(0, s_TextBuilder.Length);
		// Group 1 is the tag type and group 2 is everything up to the first '>'. For that part,
		// s_ParamRegex yields key=value pairs whose values run to the next whitespace, so a value
		// cannot contain spaces.
		MatchCollection matches = s_TagRegex.Matches(inputText);
		int lastIndex = 0;
		string lastStr = "";
		// Counts vertices as they would be if rich-text tags and whitespace produced no quads;
		// this is the index set used in non-rich mode.
		int vertexCnt = 0;
		for(int i = 0; i < matches.Count; ++i)
		{
			Match match = matches[i];
			int tagType = int.Parse(match.Groups[1].Value);
			if(tagType == 1)//超链接格式：<t=1 args='params' color='#ffffff'>href</t>
			{
				MatchCollection paramMatches = s_ParamRegex.Matches(match.Groups[2].Value);
				// A rejected tag does not move lastIndex. The tag and the text before it are
				// therefore appended later as plain text.
				if(paramMatches.Count < 2)
				{
					//超链接超链格式错误
					continue;
				}
				// The plain text between the previous tag and this one is copied unchanged.
				lastStr = inputText.Substring(lastIndex, match.Index - lastIndex);
				s_TextBuilder.Append(lastStr);
				// Parameters are used by position: the first value is the callback argument, the
				// second is the shown text, and an optional third is a color.
				string content = paramMatches[1].Groups[2].Value;

				HrefInfo info = Pool<HrefInfo>.Get();
				// Assumes one quad of 4 vertices per character of the built string. For example,
				// with "ab" already built, the link starts at vertex 8.
				info.startIndex = s_TextBuilder.Length * 4;	// 超链接里的文本起始顶点索引
				info.args = paramMatches[0].Groups[2].Value;//参数1 传参用
				m_hrefInfos.Add(info);

				//不使用富文本时相关标签
				vertexCnt += ReplaceRichText(lastStr).Length * 4;
				info.startIndex_NotRichMode = vertexCnt;
				vertexCnt += content.Length * 4;
				info.endIndex_NotRichMode = vertexCnt - 1;

				//判断是否指定了颜色
				Color color;
				// Only a third value that parses as an HTML color wraps the text in a color tag.
				// Otherwise the underline takes the component's own color.
				if(paramMatches.Count > 2 && ColorUtility.TryParseHtmlString(paramMatches[2].Groups[2].Value, out color))
				{
					info.underlineColor = color;
					s_TextBuilder.Append("<color=");
					s_TextBuilder.Append(paramMatches[2].Groups[2].Value);
					s_TextBuilder.Append('>');
					s_TextBuilder.Append(content);
					s_TextBuilder.Append("</color>");
				}
				else
				{
					info.underlineColor = this.color;
					s_TextBuilder.Append(content);
				}
				// This is the last vertex of the last built character, which includes "</color>"
				// when a color was added. For example, a built length of 10 gives 39.
				info.endIndex = (s_TextBuilder.Length - 1) * 4 + 3;	// 超链接里的文本结束顶点索引
			}
			else if(tagType == 2)//表情格式：<t=2 name='qq|2|1'/>
			{
				MatchCollection paramMatches = s_ParamRegex.Matches(match.Groups[2].Value);
				if(paramMatches.Count < 1)
				{
					continue;
				}
				// The value splits on '|' into name, optional width and optional height.
				string[] param = paramMatches[0].Groups[2].Value.Split(new char[] { '|' });
				string name = param[0];//表情名字
				if(!EmojiMgr.Instance.ExistEmoji(name))
				{
					continue;
				}
				lastStr = inputText.Substring(lastIndex, match.Index - lastIndex);
				s_TextBuilder.Append(lastStr);

				//表情大小：|之后的参数分别代表宽高（如果没有则采用系统默认宽高）
				Vector2 size = EmojiMgr.Instance.EmojiSize;
				// With two numbers they set width and height; with one, the emoji is square. A
				// number that fails to parse becomes 0, because TryParse writes 0 on failure.
				if(param.Length > 2)
				{
					float.TryParse(param[1], out size.x);
					float.TryParse(param[2], out size.y);
				}
				else if(param.Length > 1)
				{
					float.TryParse(param[1], out size.x);
					size.y = size.x;
				}
				if(adjustEmojiSize)
				{
					// This caps the emoji at 90% of the rect height minus 1, keeping its aspect
					// ratio. For example, with a height of 30 the cap is 26, so a 32×48 emoji
					// becomes about 17.3×26. Mathf.Max keeps the height at least 1 in a tiny rect.
					float maxHeight = rectTransform.rect.height * 0.9f - 1;
					if(size.y > maxHeight)
					{
						float ratio = size.x / size.y;
						size.y = Mathf.Max(maxHeight, 1);
						size.x = ratio * size.y;
					}
				}
				EmojiTagData tagData = Pool<EmojiTagData>.Get();
				tagData.name = name;
				vertexCnt += ReplaceRichText(lastStr).Length * 4;
				tagData.startIndex_NotRichMode = vertexCnt;
				// An emoji counts as a single quad in the non-rich index set.
				vertexCnt += 4;
				tagData.startIndex = s_TextBuilder.Length * 4;	// 表情顶点起始索引
				m_emojiTags.Add(tagData);

				//适应表情大小用
				if(size.x == size.y)
				{
					s_TextBuilder.Append(string.Format("<quad size={0}/>", size.y));
				}
				else// 宽高不一致，需要特殊处理
				{
					// Quad size sets the height and width is a multiple of it. For example, 40
					// wide by 20 high gives `<quad size=20 width=2/>`.
					s_TextBuilder.Append(string.Format("<quad size={0} width={1}/>", size.y, size.x / size.y));
				}

				//判断是否整个表情都是一个超链接
				if(paramMatches.Count > 1)
				{
					HrefInfo info = Pool<HrefInfo>.Get();
					info.startIndex = tagData.startIndex;
					info.endIndex = info.startIndex + 3;
					info.args = paramMatches[1].Groups[2].Value;
					info.underlineColor = Color.clear;
					info.startIndex_NotRichMode = tagData.startIndex_NotRichMode;
					info.endIndex_NotRichMode = tagData.startIndex_NotRichMode + 3;
					m_hrefInfos.Add(info);
				}
			}
			lastIndex = match.Index + match.Length;
		}
		// The text after the last tag is appended and counted the same way.
		lastStr = inputText.Substring(lastIndex, inputText.Length - lastIndex);
		s_TextBuilder.Append(lastStr);
		vertexCnt += ReplaceRichText(lastStr).Length * 4;
		// UseRichTextMode compares this expected count with the generated vertex count.
		this.finalVertCount = vertexCnt;
		return s_TextBuilder.ToString();
	}
	#endregion

	#region 布局
	/// <summary>
	/// 最终顶点数量
	/// </summary>
	private int finalVertCount;
	
	/// <summary>
	/// 填充网格
	/// </summary>
	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		if(font == null)
		{
			return;
		}
		m_DisableFontTextureRebuiltCallback = true;
		Vector2 size = rectTransform.rect.size;

		TextGenerationSettings settings = GetGenerationSettings(size);
		// The text is laid out into cachedTextGenerator. The verts and lines read below, and in
		// ApplyHrefInfo, come from this layout.
		cachedTextGenerator.PopulateWithErrors(m_Text, settings, gameObject);
		var verts = cachedTextGenerator.verts;
		float unitsPerPixel = 1f / pixelsPerUnit;
		int vertCount = verts.Count;
		if(vertCount <= 0)
		{
			toFill.Clear();
			return;
		}
		// Picks which of the two parsed index sets matches this mesh.
		bool useRichTextMode = UseRichTextMode(vertCount);

		//预处理表情
		for(int i = 0; i < m_emojiTags.Count; ++i)
		{
			int startIndex = useRichTextMode ? m_emojiTags[i].startIndex : m_emojiTags[i].startIndex_NotRichMode;
			if(verts.Count <= startIndex)
			{
				// Emoji indices rise in order, so once one lies past the generated vertices, which
				// happens when text is truncated, all later ones do too.
				break;
			}
			EmojiInfo info = EmojiMgr.Instance.GetEmoji(m_emojiTags[i].name);
			int rowCnt = EmojiMgr.Instance.RowEmojiCount;
			Vector2 uvSize = EmojiMgr.Instance.UVSize;
			Vector2 uvRealSize = EmojiMgr.Instance.UVRealSize;
			// For integer frame numbers, frame 7 in an atlas with 4 per row gives column 3 and row
			// 1. uvRealSize is the size of one atlas cell.
			float startU = info.startFrame % rowCnt * uvRealSize.x;
			float startV = info.startFrame / rowCnt * uvRealSize.y;

			for(int j = 0; j < 4; ++j)
			{
				var vert = verts[startIndex + j];
				switch(j)
				{
					case 0:
						// Vertex 0 is the top-left corner of the quad, 1 top-right, 2 bottom-right
						// and 3 bottom-left. V is also offset by frameCount * 10, which puts it
						// outside the cell's own range.
						vert.uv0 = new Vector2(startU, startV + uvSize.y + info.frameCount * 10);
						break;
					case 1:
						vert.uv0 = new Vector2(startU + uvSize.x, startV + uvSize.y + info.frameCount * 10);
						break;
					case 2:
						vert.uv0 = new Vector2(startU + uvSize.x, startV + info.frameCount * 10);
						break;
					case 3:
						vert.uv0 = new Vector2(startU, startV + info.frameCount * 10);
						break;
				}
				verts[startIndex + j] = vert;
			}
		}
		//修正偏移
		Vector2 roundingOffset = new Vector2(verts[0].position.x, verts[0].position.y) * unitsPerPixel;
		// As in the base Text, the first vertex is snapped to the pixel grid and every vertex is
		// shifted by the same offset.
		roundingOffset = PixelAdjustPoint(roundingOffset) - roundingOffset;

		toFill.Clear();

		if(roundingOffset != Vector2.zero)
		{
			for(int i = 0; i < vertCount; ++i)
			{
				// `i & 3` is the position within the current quad. A quad is emitted on every
				// fourth vertex.
				int pos = i & 3;
				s_TempVerts[pos] = verts[i];
				s_TempVerts[pos].position *= unitsPerPixel;
				s_TempVerts[pos].position.x += roundingOffset.x;
				s_TempVerts[pos].position.y += roundingOffset.y;
				if(pos == 3)
				{
					toFill.AddUIVertexQuad(s_TempVerts);
				}
			}
		}
		else
		{
			for(int i = 0; i < vertCount; ++i)
			{
				int pos = i & 3;
				s_TempVerts[pos] = verts[i];
				s_TempVerts[pos].position *= unitsPerPixel;
				if(pos == 3)
				{
					toFill.AddUIVertexQuad(s_TempVerts);
				}
			}
		}

		if(m_hrefInfos.Count > 0)
		{
			s_UnderlineGenerator.Invalidate();
			// Generating "_" yields glyph UVs from the font texture. All four underline vertices
			// then use the midpoint of vertices 0 and 2, so the whole underline samples one point
			// inside that glyph.
			s_UnderlineGenerator.Populate("_", settings);
			var ulVerts = s_UnderlineGenerator.verts;
			if(ulVerts.Count >= 4)
			{
				Vector2 uv = (ulVerts[0].uv0 + ulVerts[2].uv0) / 2;
				for(int i = 0; i < 4; ++i)
				{
					var ulVert = ulVerts[i];
					ulVert.uv0 = uv;
					ulVerts[i] = ulVert;
				}
				// Underline quads are appended after the text quads, so the text vertex indices
				// used for the link boxes stay valid.
				ApplyHrefInfo(toFill, ulVerts, useRichTextMode);
			}
		}
		m_DisableFontTextureRebuiltCallback = false;
	}

	/// <summary>
	/// 超链接后处理
	/// </summary>
	/// <param name="toFill">顶点帮助</param>
	/// <param name="ulVerts">超链接下划线顶点数据</param>
	private void ApplyHrefInfo(VertexHelper toFill, IList<UIVertex> ulVerts, bool useRichMode)
	{
		UIVertex vert = UIVertex.simpleVert;
		HrefInfo href = null;
		var lines = cachedTextGenerator.lines;
		// 计算超链接包围盒 可能包括多行
		for(int i = 0; i < m_hrefInfos.Count; ++i)
		{
			href = m_hrefInfos[i];
			href.boxes.Clear();
			int startIndex = useRichMode ? href.startIndex : href.startIndex_NotRichMode;
			int endIndex = useRichMode ? href.endIndex : href.endIndex_NotRichMode;
			// A link whose first vertex lies beyond the generated mesh gets no boxes, so it cannot
			// be clicked.
			if(startIndex >= toFill.currentVertCount || endIndex >= toFill.currentIndexCount)
			{
				continue;
			}
			int startChar = startIndex / 4;
			// endIndex is the last vertex of a quad, so 3 is subtracted before dividing. For
			// example, vertices 8 to 39 map to characters 2 to 9.
			int endChar = (endIndex - 3) / 4;
			KeyValuePair<int, int> lineIndex = GetHrefBetweenLines(startChar, endChar, lines);
			// One past the last vertex, capped at the mesh size.
			int clampedEndIndex = Mathf.Min(endIndex + 1, toFill.currentVertCount);
			if(lineIndex.Key == lineIndex.Value)// only one line
			{
				toFill.PopulateUIVertex(ref vert, startIndex);
				float x1 = vert.position.x;
				// clampedEndIndex - 2 is vertex 2 of the last quad, the right edge of the link's
				// last character.
				toFill.PopulateUIVertex(ref vert, clampedEndIndex - 2);
				float x2 = vert.position.x;
				float min = float.MaxValue, max = float.MinValue;
				// The top comes from vertex 0 and the bottom from vertex 2 of each quad, so the
				// box covers the tallest glyph on the line.
				for(int j = startIndex; j < clampedEndIndex; j += 4)
				{
					toFill.PopulateUIVertex(ref vert, j);
					if(vert.position.y > max)
					{
						max = vert.position.y;
					}
					toFill.PopulateUIVertex(ref vert, j + 2);
					if(vert.position.y < min)
					{
						min = vert.position.y;
					}
				}
				// Positions were already scaled and offset, so the boxes share the local space
				// that the click handler tests against.
				href.boxes.Add(Rect.MinMaxRect(x1, min, x2, max));
			}
			else
			{
				for(int j = lineIndex.Key; j <= lineIndex.Value; ++j)
				{
					// Lines after the first start at their first character. Lines before the last
					// end one vertex before the next line begins.
					int start = j == lineIndex.Key ? startIndex : lines[j].startCharIdx * 4;
					int end = j == lineIndex.Value ? clampedEndIndex : lines[j + 1].startCharIdx * 4 - 1;
					toFill.PopulateUIVertex(ref vert, start);
					float x1 = vert.position.x;
					toFill.PopulateUIVertex(ref vert, end - 2);
					float x2 = vert.position.x;
					float min = float.MaxValue, max = float.MinValue;
					for(int k = start; k < end; k += 4)
					{
						toFill.PopulateUIVertex(ref vert, k);
						if(vert.position.y > max)
						{
							max = vert.position.y;
						}
						toFill.PopulateUIVertex(ref vert, k + 2);
						if(vert.position.y < min)
						{
							min = vert.position.y;
						}
					}
					href.boxes.Add(Rect.MinMaxRect(x1, min, x2, max));
				}
			}
		}
		// 绘制下划线 需放在计算完超链接包围盒之后- -!
		for(int i = 0; i < m_hrefInfos.Count; ++i)
		{
			href = m_hrefInfos[i];
			// Zero alpha marks links that draw no underline, such as emoji links.
			if(href.underlineColor.a != 0)
			{
				for(int j = 0; j < href.boxes.Count; ++j)
				{
					AddUnderline(toFill, ulVerts, href.boxes[j].position, href.boxes[j].width, href.underlineColor);
				}
			}
		}
	}

	/// <summary>
	/// 获取起始索引和结束界限之间的换行范围
	/// </summary>
	private KeyValuePair<int, int> GetHrefBetweenLines(int start, int end, IList<UILineInfo> lines)
	{
		int startLine = 0;
		int endLine = lines.Count - 1;
		for(int i = 0; i <= endLine; ++i)
		{
			if(lines[i].startCharIdx <= start)
			{
				startLine = i;
			}
			if(lines[i].startCharIdx >= end)
			{
				endLine = lines[i].startCharIdx == end ? i : i - 1;
				break;
			}
		}
		return new KeyValuePair<int, int>(startLine, endLine);
	}

	/// <summary>
	/// 添加下划线
	/// </summary>
	/// <param name="toFill">顶点帮助</param>
	/// <param name="ulVerts">下划线文本顶点数据</param>
	/// <param name="startPos">文本开始坐标</param>
	/// <param name="width">文本宽度</param>
	/// <param name="ulColor">文本颜色</param>
	private void AddUnderline(VertexHelper toFill, IList<UIVertex> ulVerts, Vector2 startPos, float width, Color ulColor)
	{
		// The underline is 10% of the font size thick, capped at 4 units above size 40. For
		// example, size 20 gives -2.
		float offest = fontSize <= 40 ? -0.1f * fontSize : -4;
		// A box's position is its lower-left corner, so the underline hangs below the bottom of
		// the glyphs.
		s_ULPoses[0] = startPos;
		s_ULPoses[1] = s_ULPoses[0] + new Vector3(width, 0);
		s_ULPoses[2] = s_ULPoses[0] + new Vector3(width, offest);
		s_ULPoses[3] = s_ULPoses[0] + new Vector3(0, offest);
		for(int i = 0; i < 4; ++i)
		{
			s_TempVerts[i] = ulVerts[i];
			s_TempVerts[i].color = ulColor;
			s_TempVerts[i].position = s_ULPoses[i];
		}
		toFill.AddUIVertexQuad(s_TempVerts);
	}
	#endregion

	#region 事件（点击）
	/// <summary>
	/// 触发点击事件
	/// </summary>
	/// <param name="eventData">指针事件数据</param>
	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		if(eventData.button != PointerEventData.InputButton.Left)
		{
			return;
		}
		Vector2 local;
		// The click is converted to the same local space in which the boxes were built.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out local);
		for(int i = 0; i < m_hrefInfos.Count; ++i)
		{
			HrefInfo href = m_hrefInfos[i];
			var boxes = href.boxes;
			for(int j = 0; j < boxes.Count; ++j)
			{
				// The first matching link in parse order wins. The search stops there even when no
				// callback is set.
				if(boxes[j].Contains(local))
				{
					if(onHrefClick != null)
					{
						onHrefClick(href.args);
					}
					return;
				}
			}
		}
	}
	#endregion

	#region 不使用富文本时的处理
	/// <summary>
	/// 是否使用富文本模式显示
	/// </summary>
	/// <param name="vertCount">当前顶点数量</param>
	private bool UseRichTextMode(int vertCount)
	{
		if(vertCount == finalVertCount)
		{
			// When the generated count equals the tag-free count, rich mode is chosen only if that
			// count exceeds four vertices per visible character.
			return vertCount > cachedTextGenerator.characterCountVisible * 4;
		}
		TextGenerationSettings settings = GetGenerationSettings(Vector2.zero);
		// Otherwise rich mode is chosen when the text fits the rect in either direction or when
		// either overflow mode is Overflow.
		return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, settings) / pixelsPerUnit < rectTransform.sizeDelta.x ||
			horizontalOverflow == HorizontalWrapMode.Overflow ||
			cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, settings = GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0.0f))) / pixelsPerUnit < rectTransform.sizeDelta.y ||
			verticalOverflow == VerticalWrapMode.Overflow;
	}

	/// <summary>
	/// 替换富文本超链模式对顶点数的影响
	/// </summary>
	/// <param name="str">原始文本</param>
	/// <returns>富文本替换后的文本</returns>
	private static string ReplaceRichText(string str)
	{
		// This removes exactly the tags and whitespace that the non-rich vertex count ignores. For
		// example, "<b>a b</b>\n" becomes "ab", which is 8 vertices.
		str = Regex.Replace(str, "<color=(.+?)>", "");
		str = str.Replace("</color>", "");
		str = Regex.Replace(str, "<size=(.+?)>", "");
		str = str.Replace("</size>", "");
		str = str.Replace("<b>", "");
		str = str.Replace("</b>", "");
		str = str.Replace("<i>", "");
		str = str.Replace("</i>", "");
		str = str.Replace("\n", "");
		str = str.Replace("\t", "");
		str = str.Replace("\r", "");
		str = str.Replace(" ", "");
		return str;
	}
	#endregion

	#region 成员类
	/// <summary>
	/// 超链接信息类
	/// </summary>
	private class HrefInfo
	{
		/// <summary>
		/// 超链接文本起始索引
		/// </summary>
		public int startIndex;
		/// <summary>
		/// 超链接文本结束索引
		/// </summary>
		public int endIndex;

		/// <summary>
		/// 超链接文本起始索引 - 不使用富文本模式
		/// </summary>
		public int startIndex_NotRichMode;
		/// <summary>
		/// 超链接文本结束索引 - 不使用富文本模式
		/// </summary>
		public int endIndex_NotRichMode;

		/// <summary>
		/// 所有文本包围盒位置（左下角）
		/// </summary>
		public List<Rect> boxes = new List<Rect>();
		/// <summary>
		/// 点击超链接回调传值参数
		/// </summary>
		public string args;
		/// <summary>
		/// 下划线颜色（如果不需要则颜色A分量为0）
		/// </summary>
		public Color underlineColor;
	}

	/// <summary>
	/// 表情标签数据类
	/// </summary>
	private class EmojiTagData
	{
		/// <summary>
		/// 表情标签文本起始索引
		/// </summary>
		public int startIndex;
		/// <summary>
		/// 表情标签文本起始索引 - 不使用富文本模式
		/// </summary>
		public int startIndex_NotRichMode;
		/// <summary>
		/// 表情名字
		/// </summary>
		public string name;
	}
	#endregion
}

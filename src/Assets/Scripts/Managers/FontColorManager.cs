/*
 * Maps each font color type to a color set in the inspector array, and serves it as a Color or as
 * tk2d or Unity text color code strings through static lookups that fall back to white for any
 * type not defined.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FontColorManager : ManagerBase<FontColorManager>
{
	[Serializable]
	public class FontColorDefine
	{
		public FONT_COLOR_TYPE m_type;

		public Color color;
	}

	public FontColorDefine[] m_fontColorDefination;

	/// <summary>
	/// Static so the getters work without an instance; it stays empty until InitManager runs, so
	/// any lookup before then returns white.
	/// </summary>
	private static Dictionary<FONT_COLOR_TYPE, Color> m_fontColorDefinationList = new Dictionary<FONT_COLOR_TYPE, Color>();

	protected override void InitManager()
	{
		m_fontColorDefinationList.Clear();
		for (int i = 0; i < m_fontColorDefination.Length; i++)
		{
			// Dictionary.Add throws on a repeated type, so each type may appear only once in the
			// inspector array.
			m_fontColorDefinationList.Add(m_fontColorDefination[i].m_type, m_fontColorDefination[i].color);
		}
	}

	protected override void StartManager()
	{
	}

	public static Color GetColor(FONT_COLOR_TYPE type)
	{
		if (!m_fontColorDefinationList.ContainsKey(type))
		{
			return Color.white;
		}
		return m_fontColorDefinationList[type];
	}

	public static string GetColorCodeTK2D(FONT_COLOR_TYPE type)
	{
		if (!m_fontColorDefinationList.ContainsKey(type))
		{
			return Color.white.ToTk2dTextColorCode();
		}
		return m_fontColorDefinationList[type].ToTk2dTextColorCode();
	}

	public static string GetColorCodeUnity(FONT_COLOR_TYPE type)
	{
		if (!m_fontColorDefinationList.ContainsKey(type))
		{
			return Color.white.ToUnityTextColorCode();
		}
		return m_fontColorDefinationList[type].ToUnityTextColorCode();
	}
}

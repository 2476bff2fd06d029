// Stand-in for EZ GUI / SpriteManager 2, written for this project: a plain replacement
// that lets the game's code run without the kit. Own code, written from the game's callers.
// This file: SpriteText, a text label. Nothing is drawn; the text and its settings are kept,
// and its size is estimated from the character size (a character is half as wide as tall).
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	public enum Alignment_Type
	{
		Left,
		Center,
		Right
	}

	// Width of a character, as a part of the character size.
	public const float CHAR_WIDTH = 0.5f;

	public string text = "";
	public float characterSize = 1f;
	public float lineSpacing = 1.1f;
	public float maxWidth = 0f;
	public bool pixelPerfect = false;
	public Color color = Color.white;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Alignment_Type alignment = Alignment_Type.Left;
	public Camera renderCamera;

	[NonSerialized] private Rect3D m_ClippingRect;

	public string Text
	{
		get { return text; }
		set { text = (value == null) ? "" : value; }
	}

	public Anchor_Pos Anchor
	{
		get { return anchor; }
		set { anchor = value; }
	}

	public Rect3D ClippingRect
	{
		get { return m_ClippingRect; }
		set { m_ClippingRect = value; }
	}

	public void SetAlignment(Alignment_Type a)
	{
		alignment = a;
	}

	public void SetAnchor(Anchor_Pos a)
	{
		anchor = a;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	// Re-applies the render camera (for pixel-perfect sizing; nothing to do here).
	public void SetCamera()
	{
		SetCamera(renderCamera);
	}

	public void SetCamera(Camera c)
	{
		renderCamera = c;
	}

	// The lines as shown: split at line breaks, then wrapped at maxWidth (when set).
	public string[] GetDisplayLines()
	{
		List<string> lines = new List<string>();
		float charWidth = characterSize * CHAR_WIDTH;
		int maxChars = (maxWidth > 0f && charWidth > 0f) ? Math.Max(1, (int)(maxWidth / charWidth)) : int.MaxValue;
		string[] paragraphs = Text.Replace("\r", "").Split('\n');
		for (int p = 0; p < paragraphs.Length; p++)
		{
			string line = "";
			string[] words = paragraphs[p].Split(' ');
			for (int w = 0; w < words.Length; w++)
			{
				string candidate = (line.Length == 0) ? words[w] : line + " " + words[w];
				if (candidate.Length > maxChars && line.Length > 0)
				{
					lines.Add(line);
					line = words[w];
				}
				else
					line = candidate;
			}
			lines.Add(line);
		}
		return lines.ToArray();
	}

	public int GetDisplayLineCount()
	{
		return GetDisplayLines().Length;
	}

	// Width of the widest line shown.
	public float TotalWidth
	{
		get
		{
			int longest = 0;
			string[] lines = GetDisplayLines();
			for (int i = 0; i < lines.Length; i++)
				longest = Math.Max(longest, lines[i].Length);
			return longest * characterSize * CHAR_WIDTH;
		}
	}
}

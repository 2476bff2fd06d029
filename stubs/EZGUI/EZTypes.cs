// Stand-in for EZ GUI / SpriteManager 2, written for this project: a plain replacement
// that lets the game's code run without the kit. Own code, written from the game's callers.
// This file: the small shared types (pointer info, interfaces, frames, animation records).
using System;
using UnityEngine;

// What a pointer (mouse or touch) did to a control; handed to the input delegates.
public struct POINTER_INFO
{
	public Vector3 inputDelta;		// move since last time; z carries the scroll wheel
}

// What a drag and drop event carries.
public struct EZDragDropParams
{
}

// Anything that can be dragged and dropped.
public interface IEZDragDrop
{
}

// Any GUI control: buttons, sliders, lists, panels.
public interface IUIObject
{
	GameObject gameObject { get; }
}

// A control that takes keyboard text.
public interface IKeyFocusable
{
	string Content { get; set; }
}

// An item of a UIScrollList.
public interface IUIListObject : IUIObject
{
	int Index { get; set; }
	UIScrollList List { get; set; }
	string Text { get; set; }
}

// One frame of a packed sprite (named by the game's ISpriteAggregator).
public class CSpriteFrame
{
}

// An animation of a packed sprite, as set up in the editor (or by the host building a scene).
// loopCycles: 0 plays once, n repeats n more times, -1 loops for ever.
// Missing art: it plays frameCount blank frames.
[Serializable]
public class TextureAnim
{
	public string name = "";
	public int loopCycles = 0;
	public float framerate = 10f;
	public int frameCount = 4;

	public TextureAnim()
	{
	}

	public TextureAnim(string animName, int frames, float fps, int loops)
	{
		name = animName;
		frameCount = frames;
		framerate = fps;
		loopCycles = loops;
	}

	public int GetFrameCount()
	{
		return Math.Max(1, frameCount);
	}

	public UVAnimation BuildUVAnim()
	{
		return new UVAnimation(name, GetFrameCount(), framerate, loopCycles);
	}
}

// A flat rectangle in space given by three corners (used for clipping).
public struct Rect3D
{
	private Vector3 m_tl;
	private Vector3 m_tr;
	private Vector3 m_bl;

	public Rect3D(Vector3 tl, Vector3 tr, Vector3 bl)
	{
		m_tl = tl;
		m_tr = tr;
		m_bl = bl;
	}

	public Vector3 topLeft { get { return m_tl; } }
	public Vector3 topRight { get { return m_tr; } }
	public Vector3 bottomLeft { get { return m_bl; } }
	public Vector3 bottomRight { get { return m_tr + (m_bl - m_tl); } }
	public float width { get { return Vector3.Distance(m_tl, m_tr); } }
	public float height { get { return Vector3.Distance(m_tl, m_bl); } }
}

// A camera that renders the GUI, as listed in UIManager.uiCameras.
[Serializable]
public class EZCameraSettings
{
	public Camera camera;
}

// Stand-in for EZ GUI / SpriteManager 2, written for this project: a plain replacement
// that lets the game's code run without the kit. Own code, written from the game's callers.
// This file: the sprites (SpriteRoot, SpriteBase, AutoSpriteBase, PackedSprite, Sprite)
// and their animations (UVAnimation, UVAnimation_Auto, UVAnimation_Multi).
// Nothing is drawn: a sprite keeps its size, colour, anchor, UVs and hidden state, and plays
// its animations frame by frame over time, calling the frame and completion delegates.
using System;
using UnityEngine;

// A running animation: how many frames, how fast, how often it loops, and where it is.
// loopCycles: 0 plays once, n repeats n more times, -1 loops for ever.
public class UVAnimation
{
	public string name = "";
	public int loopCycles = 0;
	public float framerate = 10f;
	public int index = -1;

	protected int frameCount = 1;
	protected int curFrame = 0;
	protected int stepDir = 1;
	protected int cyclesDone = 0;

	public UVAnimation()
	{
	}

	public UVAnimation(string animName, int frames, float fps, int loops)
	{
		name = animName;
		frameCount = frames;
		framerate = fps;
		loopCycles = loops;
	}

	public virtual int GetFrameCount()
	{
		return Math.Max(1, frameCount);
	}

	public int GetCurPosition()
	{
		return curFrame;
	}

	public void SetCurrentFrame(int frame)
	{
		curFrame = Math.Max(0, Math.Min(GetFrameCount() - 1, frame));
	}

	public void Reset(bool reverse)
	{
		stepDir = reverse ? -1 : 1;
		cyclesDone = 0;
		curFrame = reverse ? GetFrameCount() - 1 : 0;
	}

	// Goes to the next frame; false when the animation has ended (it stays on its last frame).
	public bool StepFrame()
	{
		int next = curFrame + stepDir;
		if (next >= 0 && next < GetFrameCount())
		{
			curFrame = next;
			return true;
		}
		if (loopCycles < 0 || cyclesDone < loopCycles)
		{
			cyclesDone++;
			curFrame = (stepDir > 0) ? 0 : GetFrameCount() - 1;
			return true;
		}
		return false;
	}
}

// A clip cut from a grid of cells in a texture (SM2 Sprite's animations).
[Serializable]
public class UVAnimation_Auto : UVAnimation
{
	public Vector2 start;
	public Vector2 pixelsToNextColumnAndRow;
	public int cols = 1;
	public int rows = 1;
	public int totalCells = 1;

	public override int GetFrameCount()
	{
		if (totalCells > 0)
			return totalCells;
		return Math.Max(1, cols * rows);
	}
}

// An animation of an SM2 Sprite made of several clips played one after the other.
[Serializable]
public class UVAnimation_Multi
{
	public string name = "";
	public int loopCycles = 0;
	public float framerate = 10f;
	public UVAnimation_Auto[] clips = new UVAnimation_Auto[0];

	// Rebuilds the frames from the clips (after a clip's start moved); returns the clips.
	public UVAnimation_Auto[] BuildUVAnim(SpriteRoot s)
	{
		if (clips == null)
			clips = new UVAnimation_Auto[0];
		return clips;
	}

	public int GetFrameCount()
	{
		int count = 0;
		if (clips != null)
			for (int i = 0; i < clips.Length; i++)
				if (clips[i] != null)
					count += clips[i].GetFrameCount();
		return Math.Max(1, count);
	}

	public UVAnimation ToUVAnimation()
	{
		return new UVAnimation(name, GetFrameCount(), framerate, loopCycles);
	}
}

// Whatever is drawn as a quad: size, colour, anchor, UVs, hidden state.
public abstract class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT,
		TEXTURE_OFFSET
	}

	public float width = 0f;
	public float height = 0f;
	public Vector3 offset = Vector3.zero;
	public Color color = Color.white;
	public ANCHOR_METHOD anchor = ANCHOR_METHOD.TEXTURE_OFFSET;
	public bool autoResize = true;
	public bool pixelPerfect = false;
	public Camera renderCamera;
	public Vector2 bleedCompensation = Vector2.zero;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

	protected bool m_bHidden = false;
	protected Material m_Material;
	protected Rect3D m_ClippingRect;

	public virtual void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public virtual void Hide(bool tf)
	{
		m_bHidden = tf;
	}

	public bool IsHidden()
	{
		return m_bHidden;
	}

	public void SetAnchor(ANCHOR_METHOD a)
	{
		anchor = a;
	}

	public void SetBleedCompensation(float x, float y)
	{
		bleedCompensation = new Vector2(x, y);
	}

	public void SetMaterial(Material m)
	{
		m_Material = m;
	}

	public void SetUVs(Rect uv)
	{
		uvRect = uv;
	}

	public Rect GetUVs()
	{
		return uvRect;
	}

	// Top-left corner relative to the object's origin, from the anchor (y up).
	public Vector3 TopLeft
	{
		get
		{
			float x = -width * 0.5f;
			float y = height * 0.5f;
			switch (anchor)
			{
				case ANCHOR_METHOD.UPPER_LEFT: x = 0f; y = 0f; break;
				case ANCHOR_METHOD.UPPER_CENTER: y = 0f; break;
				case ANCHOR_METHOD.UPPER_RIGHT: x = -width; y = 0f; break;
				case ANCHOR_METHOD.MIDDLE_LEFT: x = 0f; break;
				case ANCHOR_METHOD.MIDDLE_RIGHT: x = -width; break;
				case ANCHOR_METHOD.BOTTOM_LEFT: x = 0f; y = height; break;
				case ANCHOR_METHOD.BOTTOM_CENTER: y = height; break;
				case ANCHOR_METHOD.BOTTOM_RIGHT: x = -width; y = height; break;
			}
			return new Vector3(x + offset.x, y + offset.y, offset.z);
		}
	}

	public Vector3 BottomRight
	{
		get
		{
			Vector3 tl = TopLeft;
			return new Vector3(tl.x + width, tl.y - height, tl.z);
		}
	}

	public virtual Rect3D ClippingRect
	{
		get { return m_ClippingRect; }
		set { m_ClippingRect = value; }
	}

	// Gives up the sprite's drawing (the object itself stays).
	public virtual void Delete()
	{
		Hide(true);
	}
}

// A sprite that plays animations over time.
public abstract class SpriteBase : SpriteRoot, ISpriteAnimatable
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);
	public delegate void AnimFrameDelegate(SpriteBase sprite, int frame);

	// What plays when the art is missing: a blank animation of a few frames.
	public const int BLANK_FRAME_COUNT = 4;
	public const float BLANK_FRAMERATE = 10f;

	[NonSerialized] protected UVAnimation curAnim;
	[NonSerialized] protected int curAnimIndex = -1;
	[NonSerialized] protected bool animating = false;
	[NonSerialized] protected bool animEnded = false;
	[NonSerialized] protected float timeSinceLastFrame = 0f;
	[NonSerialized] protected AnimCompleteDelegate animCompleteDelegate;
	[NonSerialized] protected AnimFrameDelegate animFrameDelegate;
	[NonSerialized] private ISpriteAnimatable m_prev;
	[NonSerialized] private ISpriteAnimatable m_next;

	// How many animations the sprite defines, and a fresh running copy of one of them.
	protected virtual int GetAnimCount()
	{
		return 0;
	}

	protected virtual UVAnimation BuildAnim(int index)
	{
		return null;
	}

	public int CurAnimIndex
	{
		get { return curAnimIndex; }
		set { curAnimIndex = value; }
	}

	public UVAnimation GetCurAnim()
	{
		return curAnim;
	}

	public bool IsAnimating()
	{
		return animating;
	}

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
	{
		animCompleteDelegate = del;
	}

	public void SetAnimFrameDelegate(AnimFrameDelegate del)
	{
		animFrameDelegate = del;
	}

	public virtual void PlayAnim(int index)
	{
		PlayAnim(index, 0);
	}

	public virtual void PlayAnim(int index, int frame)
	{
		StartAnim(FindAnim(index), index, frame, false);
	}

	public virtual void PlayAnim(string animName)
	{
		int count = GetAnimCount();
		for (int i = 0; i < count; i++)
		{
			UVAnimation anim = BuildAnim(i);
			if (anim != null && anim.name == animName)
			{
				StartAnim(anim, i, 0, false);
				return;
			}
		}
		StartAnim(new UVAnimation(animName, BLANK_FRAME_COUNT, BLANK_FRAMERATE, 0), -1, 0, false);
	}

	public virtual void PlayAnimInReverse(int index)
	{
		StartAnim(FindAnim(index), index, -1, true);
	}

	public void PauseAnim()
	{
		animating = false;
	}

	public void UnpauseAnim()
	{
		if (curAnim != null && !animEnded)
			animating = true;
	}

	public void StopAnim()
	{
		animating = false;
		animEnded = true;
		if (curAnim != null)
			curAnim.Reset(false);
	}

	public override void Delete()
	{
		StopAnim();
		base.Delete();
	}

	private UVAnimation FindAnim(int index)
	{
		UVAnimation anim = null;
		if (index >= 0 && index < GetAnimCount())
			anim = BuildAnim(index);
		if (anim == null)
			anim = new UVAnimation("", BLANK_FRAME_COUNT, BLANK_FRAMERATE, 0);
		return anim;
	}

	protected void StartAnim(UVAnimation anim, int index, int frame, bool reverse)
	{
		anim.index = index;
		if (anim.framerate <= 0f)
			anim.framerate = BLANK_FRAMERATE;
		anim.Reset(reverse);
		if (frame >= 0 && !reverse)
			anim.SetCurrentFrame(frame);
		curAnim = anim;
		curAnimIndex = index;
		timeSinceLastFrame = 0f;
		animating = true;
		animEnded = false;
	}

	// Advances the current animation by some seconds; false once it is no longer animating.
	public bool StepAnim(float time)
	{
		if (!animating || curAnim == null)
			return false;
		timeSinceLastFrame += time;
		// (a small margin so that steps of exactly one frame's time don't fall short by rounding)
		while (animating && curAnim != null && timeSinceLastFrame >= 1f / curAnim.framerate - 0.0001f)
		{
			UVAnimation anim = curAnim;
			timeSinceLastFrame = Math.Max(0f, timeSinceLastFrame - 1f / anim.framerate);
			if (anim.StepFrame())
			{
				if (animFrameDelegate != null)
					animFrameDelegate(this, anim.GetCurPosition());
			}
			else
			{
				animating = false;
				animEnded = true;
				if (animCompleteDelegate != null)
					animCompleteDelegate(this);
			}
		}
		return animating;
	}

	ISpriteAnimatable ISpriteAnimatable.prev
	{
		get { return m_prev; }
		set { m_prev = value; }
	}

	ISpriteAnimatable ISpriteAnimatable.next
	{
		get { return m_next; }
		set { m_next = value; }
	}

	protected virtual void Update()
	{
		if (animating)
			StepAnim(Time.deltaTime);
	}
}

// A sprite whose animations are lists of frames (TextureAnim).
public abstract class AutoSpriteBase : SpriteBase
{
	public TextureAnim[] textureAnimations = new TextureAnim[0];

	protected override int GetAnimCount()
	{
		return textureAnimations == null ? 0 : textureAnimations.Length;
	}

	protected override UVAnimation BuildAnim(int index)
	{
		TextureAnim anim = textureAnimations[index];
		return anim == null ? null : anim.BuildUVAnim();
	}
}

// SM2's packed (atlas) sprite.
public class PackedSprite : AutoSpriteBase
{
}

// SM2's plain sprite: animations cut from a grid of cells.
public class Sprite : SpriteBase
{
	public UVAnimation_Multi[] animations = new UVAnimation_Multi[0];
	public Vector2 lowerLeftPixel;

	public void SetLowerLeftPixel(int x, int y)
	{
		lowerLeftPixel = new Vector2(x, y);
	}

	protected override int GetAnimCount()
	{
		return animations == null ? 0 : animations.Length;
	}

	protected override UVAnimation BuildAnim(int index)
	{
		UVAnimation_Multi anim = animations[index];
		return anim == null ? null : anim.ToUVAnimation();
	}
}

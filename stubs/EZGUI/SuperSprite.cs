// Stand-in for EZ GUI / SpriteManager 2, written for this project: a plain replacement
// that lets the game's code run without the kit. Own code, written from the game's callers.
// This file: SuperSprite, a sprite made of several sprites, each animation playing one or
// more of its sprites' animations in turn.
using System;
using UnityEngine;

// One step of a SuperSprite animation: a sprite and the name of its animation to play.
[Serializable]
public class SuperSpriteAnimElement
{
	public SpriteBase sprite;
	public string animName = "";
	public bool playInReverse = false;

	public void Play()
	{
		if (sprite == null)
			return;
		sprite.Hide(false);
		if (!playInReverse)
		{
			sprite.PlayAnim(animName);
			return;
		}
		sprite.PlayAnim(animName);
		int index = sprite.CurAnimIndex;
		if (index >= 0)
			sprite.PlayAnimInReverse(index);
	}
}

// A named SuperSprite animation: its steps, and how often it loops (-1 for ever).
[Serializable]
public class SuperSpriteAnim
{
	public string name = "";
	public int loopCycles = 0;
	public SuperSpriteAnimElement[] spriteAnims = new SuperSpriteAnimElement[0];

	[NonSerialized] private int m_nCurElement = 0;
	[NonSerialized] private int m_nCyclesDone = 0;

	// Index of the step now playing.
	public int GetCurAnim()
	{
		return m_nCurElement;
	}

	public SuperSpriteAnimElement CurrentElement
	{
		get
		{
			if (spriteAnims == null || m_nCurElement < 0 || m_nCurElement >= spriteAnims.Length)
				return null;
			return spriteAnims[m_nCurElement];
		}
	}

	public void Start()
	{
		m_nCurElement = 0;
		m_nCyclesDone = 0;
		ShowOnly(CurrentElement);
		if (CurrentElement != null)
			CurrentElement.Play();
	}

	// Goes to the next step; false when the animation is over.
	public bool Next()
	{
		int count = spriteAnims == null ? 0 : spriteAnims.Length;
		if (m_nCurElement + 1 < count)
			m_nCurElement++;
		else if (count > 0 && (loopCycles < 0 || m_nCyclesDone < loopCycles))
		{
			m_nCyclesDone++;
			m_nCurElement = 0;
		}
		else
			return false;
		ShowOnly(CurrentElement);
		if (CurrentElement != null)
			CurrentElement.Play();
		return true;
	}

	public void Stop()
	{
		SuperSpriteAnimElement elem = CurrentElement;
		if (elem != null && elem.sprite != null)
			elem.sprite.StopAnim();
	}

	public void Pause()
	{
		SuperSpriteAnimElement elem = CurrentElement;
		if (elem != null && elem.sprite != null)
			elem.sprite.PauseAnim();
	}

	public void Unpause()
	{
		SuperSpriteAnimElement elem = CurrentElement;
		if (elem != null && elem.sprite != null)
			elem.sprite.UnpauseAnim();
	}

	public void HideAll()
	{
		ShowOnly(null);
	}

	private void ShowOnly(SuperSpriteAnimElement shown)
	{
		if (spriteAnims == null)
			return;
		for (int i = 0; i < spriteAnims.Length; i++)
			if (spriteAnims[i] != null && spriteAnims[i].sprite != null && spriteAnims[i] != shown)
				spriteAnims[i].sprite.Hide(true);
	}
}

public class SuperSprite : MonoBehaviour
{
	public SuperSpriteAnim[] animations = new SuperSpriteAnim[0];

	[NonSerialized] private SuperSpriteAnim m_curAnim;
	[NonSerialized] private bool m_bAnimating = false;
	[NonSerialized] private bool m_bPaused = false;
	[NonSerialized] private float m_fBlankTimeLeft = 0f;

	public SpriteBase CurrentSprite
	{
		get
		{
			if (m_curAnim == null || m_curAnim.CurrentElement == null)
				return null;
			return m_curAnim.CurrentElement.sprite;
		}
	}

	public SuperSpriteAnim GetAnim(int index)
	{
		if (animations == null || index < 0 || index >= animations.Length)
			return null;
		return animations[index];
	}

	public SuperSpriteAnim GetAnim(string animName)
	{
		if (animations != null)
			for (int i = 0; i < animations.Length; i++)
				if (animations[i] != null && animations[i].name == animName)
					return animations[i];
		return null;
	}

	public SuperSpriteAnim GetCurAnim()
	{
		return m_curAnim;
	}

	public bool IsAnimating()
	{
		return m_bAnimating && !m_bPaused;
	}

	// Plays the named animation; a name it doesn't define plays as a blank animation.
	public void PlayAnim(string animName)
	{
		SuperSpriteAnim anim = GetAnim(animName);
		if (anim == null)
		{
			anim = new SuperSpriteAnim();
			anim.name = animName;
		}
		PlayAnim(anim);
	}

	public void PlayAnim(SuperSpriteAnim anim)
	{
		if (m_curAnim != null && m_curAnim != anim)
		{
			m_curAnim.Stop();
			m_curAnim.HideAll();
		}
		m_curAnim = anim;
		m_bAnimating = true;
		m_bPaused = false;
		m_fBlankTimeLeft = SpriteBase.BLANK_FRAME_COUNT / SpriteBase.BLANK_FRAMERATE;
		anim.Start();
	}

	public void StopAnim()
	{
		if (m_curAnim != null)
			m_curAnim.Stop();
		m_bAnimating = false;
		m_bPaused = false;
	}

	public void PauseAnim()
	{
		if (m_curAnim != null)
			m_curAnim.Pause();
		m_bPaused = true;
	}

	public void UnpauseAnim()
	{
		if (m_curAnim != null)
			m_curAnim.Unpause();
		m_bPaused = false;
	}

	// The steps' sprites animate themselves; this watches them end and goes on to the next.
	private void Update()
	{
		if (!m_bAnimating || m_bPaused || m_curAnim == null)
			return;
		SpriteBase sprite = CurrentSprite;
		bool bStepDone;
		if (sprite == null)
		{
			m_fBlankTimeLeft -= Time.deltaTime;
			bStepDone = m_fBlankTimeLeft <= 0f;
		}
		else
			bStepDone = !sprite.IsAnimating();
		if (bStepDone)
		{
			m_fBlankTimeLeft = SpriteBase.BLANK_FRAME_COUNT / SpriteBase.BLANK_FRAMERATE;
			if (!m_curAnim.Next())
				m_bAnimating = false;
		}
	}
}

using System;
using System.Xml;
using UnityEngine;

///
/// One key frame of an AnimatedSprite: during fDuration seconds the sprite moves from vStart
/// to vEnd (local position) and scales from fStartScale to fEndScale.
/// When the key starts: the sprite is shown or hidden (bVisible), flipped (bIsFlipped),
/// plays its animation nAnimId (-1: keeps the current one), plays the sound mapAudio
/// (Aud_Count: none), and if bCallback is set UpdateAnim returns AnimReturn.AnimCbk once.
///
/// In the map XML (MAPEVENT / ANIMSPRITE / SPRITE), a key is one self-closing KEY element;
/// every attribute is optional (default in brackets):
///   <KEY fDuration="1.5"                     seconds [1]
///        vStartX="0" vStartY="0" vStartZ="0" start position [0, 0, 0]
///        vEndX="0" vEndY="0" vEndZ="0"       end position [the start position]
///        fStartScale="1" fEndScale="1"       scales [1, 1]
///        bIsFlipped="false"                  mirrored along x [false]
///        bVisible="true"                     shown during the key [true]
///        nAnimId="-1"                        animation index played at the start [-1: none]
///        mapAudio="Aud_Hut"                  a MapAudio name played at the start [none]
///        bCallback="true"/>                  raises the event callback at the start [false]
/// A map event resolves (MapSpec.ResolveEventAttack / ResolveRenfort) when one of its
/// sprites reaches a key with bCallback="true": every MAPEVENT needs one such key.
///
public struct AnimKey
{
	public Vector3		vStart;
	public Vector3		vEnd;
	public float		fDuration;
	public float		fStartScale;
	public float		fEndScale;
	public bool			bIsFlipped;
	public bool			bVisible;
	public int			nAnimId;
	public MapAudio		mapAudio;
	public bool			bCallback;

	public void SetDefaultValues()
	{
		vStart = Vector3.zero;
		vEnd = Vector3.zero;
		fDuration = 1.0f;
		fStartScale = 1.0f;
		fEndScale = 1.0f;
		bIsFlipped = false;
		bVisible = true;
		nAnimId = -1;
		mapAudio = MapAudio.Aud_Count;
		bCallback = false;
	}

	// Reads the attributes of the current KEY element (the reader stays on it)
	public void ReadFromXml(ref XmlReader xr)
	{
		SetDefaultValues();
		fDuration = Tools.GetXmlFloatAttribute(ref xr, "fDuration", 1.0f);
		vStart.x = Tools.GetXmlFloatAttribute(ref xr, "vStartX", 0.0f);
		vStart.y = Tools.GetXmlFloatAttribute(ref xr, "vStartY", 0.0f);
		vStart.z = Tools.GetXmlFloatAttribute(ref xr, "vStartZ", 0.0f);
		vEnd.x = Tools.GetXmlFloatAttribute(ref xr, "vEndX", vStart.x);
		vEnd.y = Tools.GetXmlFloatAttribute(ref xr, "vEndY", vStart.y);
		vEnd.z = Tools.GetXmlFloatAttribute(ref xr, "vEndZ", vStart.z);
		vStart = Tools.ConvertToIPhoneResolution(vStart);
		vEnd = Tools.ConvertToIPhoneResolution(vEnd);
		fStartScale = Tools.GetXmlFloatAttribute(ref xr, "fStartScale", 1.0f);
		fEndScale = Tools.GetXmlFloatAttribute(ref xr, "fEndScale", 1.0f);
		bIsFlipped = Tools.ReadBool(xr.GetAttribute("bIsFlipped"), false);
		bVisible = Tools.ReadBool(xr.GetAttribute("bVisible"), true);
		nAnimId = Tools.GetXmlIntAttribute(ref xr, "nAnimId", -1);
		string sAudio = xr.GetAttribute("mapAudio");
		if (sAudio != null && sAudio != string.Empty)
		{
			mapAudio = (MapAudio)Enum.Parse(typeof(MapAudio), sAudio);
		}
		bCallback = Tools.ReadBool(xr.GetAttribute("bCallback"), false);
	}
}

///
/// A sprite (PackedSprite m_Ps or SuperSprite m_Ss) moved, scaled and shown along key frames
/// over Time.time
///
public class AnimatedSprite
{
	public PackedSprite		m_Ps;
	public SuperSprite		m_Ss;
	// An array: the callers change the fields of a key in place (m_KeyArray[2].vEnd = ...)
	public AnimKey[]		m_KeyArray = new AnimKey[0];

	private float			m_fStartTime;
	private bool			m_bLoop;
	private bool			m_bIsPlaying;
	private int				m_nCurKey = -1;

	public AnimatedSprite()
	{
	}

	public void AddKeyFrame(AnimKey key)
	{
		Array.Resize(ref m_KeyArray, m_KeyArray.Length + 1);
		m_KeyArray[m_KeyArray.Length - 1] = key;
	}

	// Starts from the first key: the sprite takes the first key's place at once,
	// the key's animation, sound and callback come with the next UpdateAnim
	public void PlayAnim(bool bLoop)
	{
		m_bLoop = bLoop;
		m_fStartTime = Time.time;
		m_nCurKey = -1;
		m_bIsPlaying = m_KeyArray.Length > 0;
		if (m_bIsPlaying)
		{
			SetVisible(m_KeyArray[0].bVisible);
			ApplyKey(0, 0.0f);
		}
	}

	// Anim_Play while it plays, AnimCbk on the frame a bCallback key is reached,
	// Anim_End once the last key is over (never when looping)
	public AnimReturn UpdateAnim()
	{
		if (!m_bIsPlaying)
		{
			return AnimReturn.Anim_End;
		}

		int nLast = m_KeyArray.Length - 1;
		float fTotal = GetTotalDuration();
		float fElapsed = Time.time - m_fStartTime;
		bool bCallback = false;

		if (fElapsed >= fTotal)
		{
			// The keys not reached yet still raise their events
			bCallback |= EnterKeys(nLast);
			if (!m_bLoop || fTotal <= 0.0f)
			{
				ApplyKey(nLast, 1.0f);
				if (!m_bLoop)
				{
					m_bIsPlaying = false;
				}
				return bCallback ? AnimReturn.AnimCbk : (m_bIsPlaying ? AnimReturn.Anim_Play : AnimReturn.Anim_End);
			}
			// Loop: start again from the first key
			int nLoops = Mathf.FloorToInt(fElapsed / fTotal);
			m_fStartTime += nLoops * fTotal;
			fElapsed -= nLoops * fTotal;
			m_nCurKey = -1;
		}

		// Key playing now
		int nKey = 0;
		float fKeyStart = 0.0f;
		while (nKey < nLast && fElapsed >= fKeyStart + m_KeyArray[nKey].fDuration)
		{
			fKeyStart += m_KeyArray[nKey].fDuration;
			nKey++;
		}
		bCallback |= EnterKeys(nKey);

		float fDuration = m_KeyArray[nKey].fDuration;
		float fT = fDuration > 0.0f ? Mathf.Clamp01((fElapsed - fKeyStart) / fDuration) : 1.0f;
		ApplyKey(nKey, fT);

		return bCallback ? AnimReturn.AnimCbk : AnimReturn.Anim_Play;
	}

	public void Destroy()
	{
		m_bIsPlaying = false;
		if (m_Ps != null)
		{
			UnityEngine.Object.Destroy(m_Ps.gameObject);
			m_Ps = null;
		}
		if (m_Ss != null)
		{
			UnityEngine.Object.Destroy(m_Ss.gameObject);
			m_Ss = null;
		}
	}

	private float GetTotalDuration()
	{
		float fTotal = 0.0f;
		for (int i = 0; i < m_KeyArray.Length; i++)
		{
			fTotal += Mathf.Max(0.0f, m_KeyArray[i].fDuration);
		}
		return fTotal;
	}

	// Starts the keys after the current one up to nKey; true if one of them has the callback
	private bool EnterKeys(int nKey)
	{
		bool bCallback = false;
		while (m_nCurKey < nKey)
		{
			m_nCurKey++;
			bCallback |= EnterKey(m_nCurKey);
		}
		return bCallback;
	}

	private bool EnterKey(int nKey)
	{
		AnimKey key = m_KeyArray[nKey];
		SetVisible(key.bVisible);
		if (key.nAnimId >= 0)
		{
			if (m_Ps != null && (m_Ps.CurAnimIndex != key.nAnimId || !m_Ps.IsAnimating()))
			{
				m_Ps.PlayAnim(key.nAnimId);
			}
			if (m_Ss != null)
			{
				SuperSpriteAnim anim = m_Ss.GetAnim(key.nAnimId);
				if (anim != null && (m_Ss.GetCurAnim() != anim || !m_Ss.IsAnimating()))
				{
					m_Ss.PlayAnim(anim.name);
				}
			}
		}
		if (key.mapAudio != MapAudio.Aud_Count)
		{
			MapSpec.PlaySfx(key.mapAudio, false);
		}
		return key.bCallback;
	}

	// Position and scale of the key at fT (0: start, 1: end)
	private void ApplyKey(int nKey, float fT)
	{
		Transform tr = GetTransform();
		if (tr == null)
		{
			return;
		}
		AnimKey key = m_KeyArray[nKey];
		tr.localPosition = Vector3.Lerp(key.vStart, key.vEnd, fT);
		float fScale = Mathf.Lerp(key.fStartScale, key.fEndScale, fT);
		tr.localScale = new Vector3(key.bIsFlipped ? -fScale : fScale, fScale, tr.localScale.z);
	}

	private void SetVisible(bool bVisible)
	{
		if (m_Ps != null)
		{
			m_Ps.gameObject.SetActiveRecursively(bVisible);
		}
		if (m_Ss != null)
		{
			m_Ss.gameObject.SetActiveRecursively(bVisible);
		}
	}

	private Transform GetTransform()
	{
		if (m_Ps != null)
		{
			return m_Ps.transform;
		}
		if (m_Ss != null)
		{
			return m_Ss.transform;
		}
		return null;
	}
}

/*
 * Loads one map event from a historical spec XML section: how it triggers, candidate country ids,
 * animated sprites with keyframes, and timed sounds. ComputeMapEvent decides whether the event
 * fires and picks a target country. SetMapEventMapId then aims the sprite keys at that country,
 * and Play restarts the sound clock. UpdateMapEvent is called repeatedly until it returns true,
 * and it asks the map to resolve the event when an animation reaches its callback key. Play and
 * UpdateSound share m_fStartTime and the bPlayed flags of the scene sounds. BlinkButtonInfo groups
 * a blink flag, a start time and a button list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class MapEvent
{
	public MapEventType				mapEventType;
	/// <summary>
	/// Chance from 0 to 1 that the event fires on a check; the value -1 switches ComputeMapEvent to
	/// turn-modulo mode instead.
	/// </summary>
	public float					fPercent;
	public int						nTurnModulo;
	public int[]					CountryIdArray;
	public AnimatedSprite[]			AnimSpriteArray;
	public MapEventSprite			mapSprite;
	/// <summary>
	/// When true, a country counts as a target only if an army is on it; otherwise only the side
	/// owning the country is checked.
	/// </summary>
	public bool						m_bNeedArmyPresent;
	
	// For Sound Management
	public float					m_fStartTime;
	public SceneSound[]				m_SceneSoundArray;
	public Camera					m_MainCamera;
		
	public MapEvent()
	{
	}
	
	///
	/// Read map event contained in Historical Spec Files
	///
	public void ReadMapEventFromXml(ref XmlReader xr, MapSpec Ms)
	{
		// CtryCount sizes the array up front; if fewer CTRY elements are found, the loop logs and
		// stops, and the remaining entries stay 0.
		int CtryCount = int.Parse(xr.GetAttribute("CtryCount"));
		// Invariant culture makes "0.25" parse the same whatever the machine locale is.
		fPercent = float.Parse(xr.GetAttribute("Percent"), System.Globalization.CultureInfo.InvariantCulture);
		nTurnModulo = int.Parse(xr.GetAttribute("TurnModulo"));
		m_bNeedArmyPresent = Tools.ReadBool(xr.GetAttribute("ArmyPresent"), false);
		mapEventType = (MapEventType)Enum.Parse(typeof(MapEventType), xr.GetAttribute("EventType"));
		
		// XmlReader only moves forward, so the sections are sought in this order: CTRYLIST,
		// ANIMSPRITE, SOUNDLIST.
		if (Tools.FindStartElement("CTRYLIST", ref xr))
		{
			CountryIdArray = new int[CtryCount];
			for (int i = 0; i < CtryCount; i++)
			{
				if (!Tools.FindStartElement("CTRY", ref xr))
				{
					Debug.LogError("Error in XML File, can't find expected CTRY");
					break;
				}
				CountryIdArray[i] = int.Parse(xr.GetAttribute("nId"));
			}
		}

		if (Tools.FindStartElement("ANIMSPRITE", ref xr))
		{
			int nSprites = int.Parse(xr.GetAttribute("Sprite"));
			AnimSpriteArray = new AnimatedSprite[nSprites];
			for (int nSprite = 0; nSprite < nSprites; nSprite++)
			{
				// The sprite object exists even when no SPRITE element follows, so the array holds
				// no null entries.
				AnimSpriteArray[nSprite] = new AnimatedSprite();
				if (!Tools.FindStartElement("SPRITE", ref xr))
					continue;
				// The field is overwritten for each sprite, so after loading it holds the type of
				// the last sprite read.
				mapSprite = (MapEventSprite)Enum.Parse(typeof(MapEventSprite), xr.GetAttribute("sPriteId"));
				switch (mapSprite)
				{
				case MapEventSprite.Sprite_Indian:
					AnimSpriteArray[nSprite].m_Ps = (PackedSprite)UnityEngine.Object.Instantiate(Ms.IndianPrefab);
					break;
				case MapEventSprite.Sprite_Tomahawk:
					AnimSpriteArray[nSprite].m_Ps = (PackedSprite)UnityEngine.Object.Instantiate(Ms.TomahawkPrefab);
					break;
				case MapEventSprite.Sprite_Mexican:
					AnimSpriteArray[nSprite].m_Ps = (PackedSprite)UnityEngine.Object.Instantiate(Ms.MexicanPrefab);
					break;
				case MapEventSprite.Sprite_Bomb:
					AnimSpriteArray[nSprite].m_Ps = (PackedSprite)UnityEngine.Object.Instantiate(Ms.BombPrefab);
					break;
				case MapEventSprite.Sprite_Renfort:
					AnimSpriteArray[nSprite].m_Ps = (PackedSprite)UnityEngine.Object.Instantiate(Ms.RenfortPrefab);
					break;
				case MapEventSprite.Sprite_UnitRenfort:
					AnimSpriteArray[nSprite].m_Ps = (PackedSprite)UnityEngine.Object.Instantiate(Ms.RenfortArmyPrefab);
					// The army reinforcement sprite starts hidden; SetMapEventMapId sets its
					// animation for the target side.
					AnimSpriteArray[nSprite].m_Ps.gameObject.SetActiveRecursively(false);
					break;
				}
				if (m_MainCamera != null)
					Tools.SetParentCamera(AnimSpriteArray[nSprite].m_Ps.gameObject, m_MainCamera.gameObject);
				// Find all keyframes
				while (xr.Read() && !(xr.Name.ToUpper() == "SPRITE" && xr.NodeType == XmlNodeType.EndElement))
				{
					// Nodes other than KEY start tags are skipped until the closing SPRITE tag is
					// reached.
					if (xr.NodeType != XmlNodeType.Element || xr.Name.ToUpper() != "KEY")
						continue;
					AnimKey Key = new AnimKey();
					Key.ReadFromXml(ref xr);
					AnimSpriteArray[nSprite].AddKeyFrame(Key);	
				}
				// The animation starts looping at load; Play later restarts it with the caller's
				// loop flag.
				AnimSpriteArray[nSprite].PlayAnim(true);
			}
		}

		if (Tools.FindStartElement("SOUNDLIST", ref xr))
		{
			int nSounds = int.Parse(xr.GetAttribute("Sounds"));
			m_SceneSoundArray = new SceneSound[nSounds];
			for (int nSndCount = 0; nSndCount < nSounds; nSndCount++)
			{
				if (!Tools.FindStartElement("SOUND", ref xr))
				{
					Debug.LogError("Error in XML File, can't find expected SOUND");
					break;
				}
				m_SceneSoundArray[nSndCount].nSndId = (int)Enum.Parse(typeof(MapAudio), xr.GetAttribute("nSndId"));
				m_SceneSoundArray[nSndCount].bLoop = Tools.ReadBool(xr.GetAttribute("bLoop"), false);
				m_SceneSoundArray[nSndCount].fStartTime = Tools.GetXmlFloatAttribute(ref xr, "fStartTime", 0f);
				// An end time of -1 means the sound has no end, and UpdateSound never stops it.
				m_SceneSoundArray[nSndCount].fEndTime = Tools.GetXmlFloatAttribute(ref xr, "fEndTime", -1f);
			}
		}

		// Drains the remaining nodes up to the closing MAPEVENT tag, so the reader is left after
		// this event.
		while (xr.Read() && !(xr.Name.ToUpper() == "MAPEVENT" && xr.NodeType == XmlNodeType.EndElement))
		{
		}
	}

	public bool UpdateMapEvent(MapSpec map)
	{
		// Stays true only if every sprite's UpdateAnim returned Anim_End on this call; an empty
		// array gives true.
		bool bFinished = true;
		UpdateSound();
		for (int i = 0; i < AnimSpriteArray.Length; i++)
		{
			AnimReturn ret = AnimSpriteArray[i].UpdateAnim();

			// Attack events (Indian, Mexican) and reinforcement events resolve on the callback
			// key; other event types only animate.
			if (ret == AnimReturn.AnimCbk)
			{
				switch (mapEventType)
				{
				case MapEventType.Evt_Indian:
					map.ResolveEventAttack();
					break;
				case MapEventType.Evt_Mexican:
					map.ResolveEventAttack();
					break;
				case MapEventType.Evt_Renfort:
					map.ResolveRenfort();
					break;
				}
			}

			bFinished &= ret == AnimReturn.Anim_End;
		}
		
		return bFinished;
	}
	
	public void DisableMapEvent()
	{
		for (int i = 0; i < AnimSpriteArray.Length; i++)
		{
			AnimSpriteArray[i].m_Ps.gameObject.SetActiveRecursively(false);
		}
	}

	public void Play(bool bIsLoop)
	{
		// ResetSounds clears bPlayed, so every scene sound can fire again relative to the new
		// start time.
		m_fStartTime = Time.time;
		ResetSounds();
		for (int i = 0; i < AnimSpriteArray.Length; i++)
		{
			AnimSpriteArray[i].PlayAnim(bIsLoop);
		}
	}

	public int ComputeMapEvent(MapSpec map)
	{
		bool	bIsActive = false;
		
		// Example: with fPercent 0.3 the event fires when the draw is at most 0.3. In modulo mode
		// with nTurnModulo 4, turn 8 fires and turn 9 does not.
		if (fPercent != -1.0f)
		{
			float	fRand = UnityEngine.Random.Range(0.0f, 1.0f);
			bIsActive = fPercent >= fRand;
		}
		else
		{
			int		nTurn = GameSingleton.Instance.GetDate();
			bIsActive = (nTurn % nTurnModulo) == 0; // Multiple of nTurnModulo
		}

		if (bIsActive == true)
		{
			// Grown by one slot for each valid country via Array.Resize.
			int[] AvailableCountry = new int[0];
			MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
			// Check which CountryId may be valid targets
			for (int i = 0; i < CountryIdArray.Length; i++)
			{
				bool bIsValid = false;
				if (m_bNeedArmyPresent == true)
				{
					int dummy = -1;
					bIsValid = (mapInfo.GetArmyOnMapId(CountryIdArray[i], ref dummy) != ARMY_SIDE.AS_Neutral);
				}
				else
				{
					bIsValid = (mapInfo.GetCountrySide(CountryIdArray[i]) != ARMY_SIDE.AS_Neutral);
				}

				if (bIsValid == true)
				{
					Array.Resize(ref AvailableCountry, AvailableCountry.Length + 1);
					AvailableCountry[AvailableCountry.Length - 1] = CountryIdArray[i];
				}
			}
			if (AvailableCountry.Length > 0)
			{
				// The integer Random.Range excludes its upper bound, so idx falls in 0..Length-1.
				// The method returns -1 when the event is inactive or has no valid country.
				int	idx = UnityEngine.Random.Range(0, AvailableCountry.Length);
				return AvailableCountry[idx];
			}
		}

		return -1;
	}

	public void SetMapEventMapId(MapSpec map, int nMapId)
	{
		Country country = map.GetCountry(nMapId);
		Vector2	vCountryPos = country.m_Infos.m_vPivot;

		switch (mapEventType)
		{
		case MapEventType.Evt_Indian:
			// Sprite 1's third key ends on the country pivot and the fourth key holds there, so
			// the XML must give at least two sprites and four keys.
			AnimSpriteArray[1].m_KeyArray[2].vEnd = vCountryPos;
			AnimSpriteArray[1].m_KeyArray[3].vStart = vCountryPos;
			AnimSpriteArray[1].m_KeyArray[3].vEnd = vCountryPos;
			break;
		case MapEventType.Evt_Renfort:
			// The sprite is shown briefly around PlayAnim, which picks the animation from the
			// side's integer value, then hidden again; key 1 plays the trumpet for that side.
			AnimSpriteArray[1].m_Ps.gameObject.SetActiveRecursively(true);
			AnimSpriteArray[1].m_Ps.PlayAnim((int)country.m_Infos.m_ArmySide);
			AnimSpriteArray[1].m_Ps.gameObject.SetActiveRecursively(false);

			AnimSpriteArray[1].m_KeyArray[1].mapAudio = country.m_Infos.m_ArmySide == ARMY_SIDE.AS_South ? MapAudio.Snd_TrumpetDiskaunt : MapAudio.Snd_TrumpetNorth;

			break;
		}
	}

	public void UpdateSound()
	{
		float fCurrentTime = Time.time - m_fStartTime;
		
		if (m_SceneSoundArray != null)
		{
			for (int sc = 0; sc < m_SceneSoundArray.Length; sc++)
			{
				// Bit 0x01 means an end time is set and 0x02 means the end time has passed.
				// Example: start 1, end 4: at t=2 the flags are 1 and the sound plays once; at t=5
				// the flags are 3, so it is stopped and reset. With end -1 the flags never reach
				// 3.
				int nFlags = (m_SceneSoundArray[sc].fEndTime == -1) ? 0x00 : 0x01;
				nFlags |= (m_SceneSoundArray[sc].fEndTime < fCurrentTime) ? 0x02 : 0x00;
				if ((m_SceneSoundArray[sc].bPlayed == false) && (m_SceneSoundArray[sc].fStartTime <= fCurrentTime) && (nFlags != (0x01 | 0x02)))
				{
					m_SceneSoundArray[sc].nChannel = MapSpec.PlaySfx((MapAudio)m_SceneSoundArray[sc].nSndId, m_SceneSoundArray[sc].bLoop);
					m_SceneSoundArray[sc].bPlayed = true;
				}
				else if (((nFlags == (0x01 | 0x02))) && (m_SceneSoundArray[sc].bPlayed == true))
				{
					m_SceneSoundArray[sc].bPlayed = false;
					MapSpec.StopSfx(m_SceneSoundArray[sc].nChannel);
				}
			}
		}
	}

	public void ResetSounds()
	{
		if (m_SceneSoundArray != null)
		{
			for (int sc = 0; sc < m_SceneSoundArray.Length; sc++)
			{
				m_SceneSoundArray[sc].bPlayed = false;
			}
		}
	}

}


/// <summary>
/// Holds a blink flag, its start time and the buttons concerned; no behaviour is defined here.
/// </summary>
public class BlinkButtonInfo
{
	public	bool	bIsBlinking;
	public	float	fStartTime;
	public List<UIButton>	ButtonList = new List<UIButton>();
};

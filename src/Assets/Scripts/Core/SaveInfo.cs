/*
 * Holds a campaign map's save state and a player's achievement counters, with SerializationInfo
 * constructors and GetObjectData for serialization, XmlAttribute markings for XML, and a
 * hand-written XML reader for loading scenario files. MapInfo owns an array of ArmyInfo entries,
 * each found by its map id, and a list of OccupiedCountry entries that give countries their
 * owners. It also packs environment options, help flags and per-side shop bonus counts into int
 * bitmasks. LoadFile reads text through Tools.LoadTextFile, finds each SAVE element and hands the
 * reader to ReadDataFromXml, which fills the fields in document order. AchievementInfo adds to its
 * counters and calls GameSingleton.SetAchWin once a count reaches a GameConfig threshold.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using UnityEngine;

/// <summary>
/// Achievement counters; the SerializationInfo keys differ from the field names (nSoutGameWon is
/// stored as "SouthGameWon"), so the constructor and GetObjectData must use the same strings.
/// </summary>
[Serializable]
public struct AchievementInfo
{
	[XmlAttribute]
	public int	nGameWon;
	[XmlAttribute]
	public int	nHardGameWon;
	[XmlAttribute]
	public int	nSoutGameWon;
	[XmlAttribute]
	public int	nNorthGameWon;
	[XmlAttribute]
	public int	nDifficultyWon;
	[XmlAttribute]
	public int	nHardGameWonRow;
	[XmlAttribute]
	public int	nBattleWon;
	[XmlAttribute]
	public int	nCapturedStateCount;
	[XmlAttribute]
	public int	nCapturedFortCount;
	[XmlAttribute]
	public int	nTrainAttackCount;

	/// <summary>
	/// Every key is required; SerializationInfo.GetValue throws SerializationException for a
	/// missing one, and unlike MapInfo nothing here catches it.
	/// </summary>
	public AchievementInfo(SerializationInfo info, StreamingContext ctxt)
	{
		nGameWon = (int)info.GetValue("GameWon", typeof(int));
		nHardGameWon = (int)info.GetValue("HardGameWon", typeof(int));
		nSoutGameWon = (int)info.GetValue("SouthGameWon", typeof(int));
		nNorthGameWon = (int)info.GetValue("NorthGameWon", typeof(int));
		nDifficultyWon = (int)info.GetValue("DifficultyMaskWon", typeof(int));
		nHardGameWonRow = (int)info.GetValue("HardGameWonRow", typeof(int));
		nBattleWon = (int)info.GetValue("BattleWon", typeof(int));
		nCapturedStateCount = (int)info.GetValue("StateCaptured", typeof(int));
		nCapturedFortCount = (int)info.GetValue("FortCaptured", typeof(int));
		nTrainAttackCount = (int)info.GetValue("TrainAttack", typeof(int));
	}
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("GameWon", nGameWon);
		info.AddValue("HardGameWon", nHardGameWon);
		info.AddValue("SouthGameWon", nSoutGameWon);
		info.AddValue("NorthGameWon", nNorthGameWon);
		info.AddValue("DifficultyMaskWon", nDifficultyWon);
		info.AddValue("HardGameWonRow", nHardGameWonRow);
		info.AddValue("BattleWon", nBattleWon);
		info.AddValue("StateCaptured", nCapturedStateCount);
		info.AddValue("FortCaptured", nCapturedFortCount);
		info.AddValue("TrainAttack", nTrainAttackCount);
	}
	/// <summary>
	/// Adds nAdd to the counter picked by GC_Ach, then checks each tier on its own, so one call can
	/// unlock several tiers, and SetAchWin runs again on every later call for tiers already
	/// reached. With Win_00 at 1 and Win_01 at 10, nGameWon going from 9 to 10 calls SetAchWin for
	/// both labels.
	/// </summary>
	public void AddAchievement(GameCenterAchievement GC_Ach, int nAdd)
	{
		GameSingleton GS = GameSingleton.Instance;
		GameConfig GConfig = GS.gameConfig;
		switch (GC_Ach)
		{
			case GameCenterAchievement.GC_GameWon:
				nGameWon += nAdd;
				if (nGameWon >= GConfig.Ach_Win_00.Value) GS.SetAchWin(GConfig.Ach_Win_00.Label);
				if (nGameWon >= GConfig.Ach_Win_01.Value) GS.SetAchWin(GConfig.Ach_Win_01.Label);
				if (nGameWon >= GConfig.Ach_Win_02.Value) GS.SetAchWin(GConfig.Ach_Win_02.Label);
				break;
			case GameCenterAchievement.GC_HardGameWon:
				nHardGameWon += nAdd;
				if (nHardGameWon >= GConfig.Ach_HardWin.Value) GS.SetAchWin(GConfig.Ach_HardWin.Label);
				break;
			case GameCenterAchievement.GC_SoutGameWon:
				nSoutGameWon += nAdd;
				if (nSoutGameWon >= GConfig.Ach_SouthWin.Value) GS.SetAchWin(GConfig.Ach_SouthWin.Label);
				break;
			case GameCenterAchievement.GC_NorthGameWon:
				nNorthGameWon += nAdd;
				if (nNorthGameWon >= GConfig.Ach_NorthWin.Value) GS.SetAchWin(GConfig.Ach_NorthWin.Label);
				break;
			case GameCenterAchievement.GC_DifficultyWon:
				// Here nAdd is a bit index, not an amount: nAdd 2 sets bit value 4. The test is
				// equality, so the award needs the mask to match Ach_AllCharacter.Value exactly;
				// any extra bit set keeps it from matching.
				nDifficultyWon = nDifficultyWon | (1 << nAdd);
				if (nDifficultyWon == GConfig.Ach_AllCharacter.Value) GS.SetAchWin(GConfig.Ach_AllCharacter.Label);
				break;
			case GameCenterAchievement.GC_HardGameWonRow:
				// nAdd of -1 resets the streak to 0; any other value adds to it. After a reset the
				// threshold check still runs, against 0.
				nHardGameWonRow = (nAdd == -1) ? 0 : nHardGameWonRow + nAdd;
				if (nHardGameWonRow >= GConfig.Ach_HardWinRow.Value) GS.SetAchWin(GConfig.Ach_HardWinRow.Label);
				break;
			case GameCenterAchievement.GC_BattleWon:
				nBattleWon += nAdd;
				if (nBattleWon >= GConfig.Ach_Battle_00.Value) GS.SetAchWin(GConfig.Ach_Battle_00.Label);
				if (nBattleWon >= GConfig.Ach_Battle_01.Value) GS.SetAchWin(GConfig.Ach_Battle_01.Label);
				if (nBattleWon >= GConfig.Ach_Battle_02.Value) GS.SetAchWin(GConfig.Ach_Battle_02.Label);
				break;
			case GameCenterAchievement.GC_CapturedStateCount:
				nCapturedStateCount += nAdd;
				if (nCapturedStateCount >= GConfig.Ach_Conquerer_00.Value) GS.SetAchWin(GConfig.Ach_Conquerer_00.Label);
				if (nCapturedStateCount >= GConfig.Ach_Conquerer_01.Value) GS.SetAchWin(GConfig.Ach_Conquerer_01.Label);
				if (nCapturedStateCount >= GConfig.Ach_Conquerer_02.Value) GS.SetAchWin(GConfig.Ach_Conquerer_02.Label);
				break;
			case GameCenterAchievement.GC_CapturedFortCount:
				nCapturedFortCount += nAdd;
				if (nCapturedFortCount >= GConfig.Ach_Fort_00.Value) GS.SetAchWin(GConfig.Ach_Fort_00.Label);
				if (nCapturedFortCount >= GConfig.Ach_Fort_01.Value) GS.SetAchWin(GConfig.Ach_Fort_01.Label);
				if (nCapturedFortCount >= GConfig.Ach_Fort_02.Value) GS.SetAchWin(GConfig.Ach_Fort_02.Label);
				break;
			case GameCenterAchievement.GC_TrainAttackCount:
				nTrainAttackCount += nAdd;
				if (nTrainAttackCount >= GConfig.Ach_Train_00.Value) GS.SetAchWin(GConfig.Ach_Train_00.Label);
				if (nTrainAttackCount >= GConfig.Ach_Train_01.Value) GS.SetAchWin(GConfig.Ach_Train_01.Label);
				if (nTrainAttackCount >= GConfig.Ach_Train_02.Value) GS.SetAchWin(GConfig.Ach_Train_02.Label);
				break;
		}
	}
}

/// <summary>
/// Force sizes by unit type, the map cell it stands on, its side and whether it has acted this
/// turn.
/// </summary>
[Serializable]
public class ArmyInfo
{
	[XmlAttribute]
	public int		nCav;
	[XmlAttribute]
	public int		nInf;
	[XmlAttribute]
	public int		nArt;
	[XmlAttribute]
	public int		nMapId;
	[XmlAttribute]
	public bool		bAlreadyPlay;
	[XmlAttribute]
	public	ARMY_SIDE		nSide;
	
	public ArmyInfo()
	{
	}
	public ArmyInfo(SerializationInfo info, StreamingContext ctxt)
	{
		nCav = (int)info.GetValue("nCav", typeof(int));
		nInf = (int)info.GetValue("nInf", typeof(int));
		nArt = (int)info.GetValue("nArt", typeof(int));
		nMapId = (int)info.GetValue("nMapId", typeof(int));
		bAlreadyPlay = (bool)info.GetValue("bAlreadyPlay", typeof(bool));
		nSide = (ARMY_SIDE)info.GetValue("nSide", typeof(ARMY_SIDE));
	}
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("nCav", nCav);
		info.AddValue("nInf", nInf);
		info.AddValue("nArt", nArt);
		info.AddValue("nMapId", nMapId);
		info.AddValue("bAlreadyPlay", bAlreadyPlay);
		info.AddValue("nSide", nSide);

	}
	public void DebugPrint()
	{
		Debug.Log("### nCav : " + nCav + " ## nInf : " + nInf + " ## nArt : " + nArt);
		Debug.Log("### nMapId : " + nMapId + " ## bAlreadyPlay : " + bAlreadyPlay + " ## nSide : " + nSide);
	}
	/// <summary>
	/// The reader must be on an ARMY element. nCav, nInf, nArt, nMapId and nSide are required:
	/// int.Parse throws on a missing attribute, and Enum.Parse accepts an enum name or number,
	/// matched case-sensitively.
	/// </summary>
	public void ReadDataFromXml(ref XmlReader xr)
	{
		nCav = int.Parse(xr.GetAttribute("nCav"));
		nInf = int.Parse(xr.GetAttribute("nInf"));
		nArt = int.Parse(xr.GetAttribute("nArt"));
		nMapId = int.Parse(xr.GetAttribute("nMapId"));
		bAlreadyPlay = Tools.ReadBool(xr.GetAttribute("bAlreadyPlay"), false);
		nSide = (ARMY_SIDE)Enum.Parse(typeof(ARMY_SIDE), xr.GetAttribute("nSide"));
	}

	/// <summary>
	/// Adds only the unit counts of AI; this army keeps its map id, side and played flag, and AI is
	/// not changed.
	/// </summary>
	public void MergeArmy(ArmyInfo AI)
	{
		nCav += AI.nCav;
		nInf += AI.nInf;
		nArt += AI.nArt;
	}
	public int GetArmySize()
	{
		GameConfig GConfig = GameSingleton.Instance.gameConfig;
		int nSoldierCount = nInf + nCav + nArt;
		int nArmyTypeSoldierCount = GConfig.BattleInfUnitsCount + GConfig.BattleCavUnitsCount + GConfig.BattleArtUnitsCount;
		
		// (soldiers - 1) divided by the soldiers in one full set of unit types, capped at 2. With
		// a set of 10, 10 soldiers give 9/10 = 0, 11 give 1 and 30 give min(2, 2) = 2; 0 soldiers
		// give -1/10, which truncates to 0. The config sum must not be 0, or the division throws
		// DivideByZeroException.
		int nPotentialSquareCount = Math.Min(2, (nSoldierCount - 1) / nArmyTypeSoldierCount);
		return nPotentialSquareCount;
	}
	public int GetSoldiersCount()
	{
		return nCav + nInf + nArt;
	}
}
/// <summary>
/// A country id with its owner; ids missing from MapInfo's list count as neutral in GetCountrySide.
/// </summary>
[Serializable]
public class OccupiedCountry
{
	[XmlAttribute]
	public int			nId;
	[XmlAttribute]
	public ARMY_SIDE	nSide;

	public OccupiedCountry()
	{
	}
	
	public OccupiedCountry( SerializationInfo info, StreamingContext ctxt)
	{
		nId = (int)info.GetValue("nId", typeof(int));
		nSide = (ARMY_SIDE)info.GetValue("nSide", typeof(ARMY_SIDE));
	}
	
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("nId", nId);
		info.AddValue("nSide", nSide);
	}
}
/// <summary>
/// Full save state of one campaign. ArmyArray indices shift when an army is deleted, so callers
/// must not keep indices across DeleteArmy or MergeArmy.
/// </summary>
[Serializable]
public class MapInfo : ISerializable
{
	// All Army information : Each army is recognize by its map id.
	public ArmyInfo[]			ArmyArray;
	[XmlAttribute]
	public int					nDate;
	[XmlAttribute]
	public int					nStartDate;
	[XmlAttribute]
	public ARMY_SIDE			nSideTurn;
	/// <summary>
	/// One bit per MapEventInfo value; Reset sets 7, that is bits 0, 1 and 2.
	/// </summary>
	[XmlAttribute]
	public int					nEnvironmentMask;
	[XmlAttribute]
	public int					nMeteoMapId;

	/// <summary>
	/// Each mask packs several small shop-bonus counters at GameConfig shift positions; read and
	/// change them only through AddBonus, GetBonusCount and IsBonusAvailable.
	/// </summary>
	[XmlAttribute]
	public int					nNorthBonusMask;
	[XmlAttribute]
	public int					nSouthBonusMask;
	[XmlAttribute]
	public int					nNorthGold;
	[XmlAttribute]
	public int					nSouthGold;

	[XmlAttribute]
	public ControllerMode		NorthCtrl;
	[XmlAttribute]
	public ControllerMode		SouthCtrl;
	[XmlAttribute]
	public ControllerMode		PlayerCtrl;

	[XmlAttribute]
	public GameDifficulty		NorthDifficulty;
	[XmlAttribute]
	public GameDifficulty		SouthDifficulty;
	/// <summary>
	/// The field initializer runs before either constructor, so the list is non-null even when
	/// deserialization stops before "OccupiedList".
	/// </summary>
	public List<OccupiedCountry>	OccupiedCountryList = new List<OccupiedCountry>();

	[XmlAttribute]
	public int						nShowHelpMask;

	[XmlAttribute]
	public bool						bIsTrainMove;

	/// <summary>
	/// ArmyArray stays null here; AddArmy, GetArmyOnMapId and the other army methods read
	/// ArmyArray.Length and throw NullReferenceException until a file is loaded or the array is
	/// assigned.
	/// </summary>
	public MapInfo()
	{
		Reset();
	}

	/// <summary>
	/// Keys are read in order, and a missing one throws SerializationException, which is swallowed.
	/// That field and every field after it keep CLR defaults (0, null, false); Reset is not called.
	/// A stream without "TrainMove" therefore still loads every other value, so newly added keys
	/// belong at the end of this sequence.
	/// </summary>
	public MapInfo(SerializationInfo info, StreamingContext ctxt)
	{
		try
		{
			ArmyArray = (ArmyInfo[])info.GetValue("ArmyArray", typeof(ArmyInfo[]));
			nDate = (int)info.GetValue("Date", typeof(int));
			nStartDate = (int)info.GetValue("StartDate", typeof(int));
			nSideTurn = (ARMY_SIDE)info.GetValue("SideTurn", typeof(ARMY_SIDE));
			nEnvironmentMask = (int)info.GetValue("EnvironmentMask", typeof(int));
			nMeteoMapId = (int)info.GetValue("MeteoMap", typeof(int));
			nNorthBonusMask = (int)info.GetValue("NorthBonus", typeof(int));
			nSouthBonusMask = (int)info.GetValue("SouthBonus", typeof(int));
			nNorthGold = (int)info.GetValue("NorthGold", typeof(int));
			nSouthGold = (int)info.GetValue("SouthGold", typeof(int));
			NorthCtrl = (ControllerMode)info.GetValue("NorthCtrl", typeof(ControllerMode));
			SouthCtrl = (ControllerMode)info.GetValue("SouthCtrl", typeof(ControllerMode));
			PlayerCtrl = (ControllerMode)info.GetValue("PlayerCtrl", typeof(ControllerMode));
			NorthDifficulty = (GameDifficulty)info.GetValue("NorthDifficulty", typeof(GameDifficulty));
			SouthDifficulty = (GameDifficulty)info.GetValue("SouthDifficulty", typeof(GameDifficulty));
			OccupiedCountryList = (List<OccupiedCountry>)info.GetValue("OccupiedList", typeof(List<OccupiedCountry>));
			nShowHelpMask = (int)info.GetValue("ShowHelpMask", typeof(int));
			bIsTrainMove = (bool)info.GetValue("TrainMove", typeof(bool));
		}
		catch (SerializationException)
		{
		}
	}
	/// <summary>
	/// Resets only controllers, the environment and help masks, difficulties, the train flag and
	/// the weather id; armies, dates, gold, bonuses and countries keep their values. nShowHelpMask
	/// 63 turns on help bits 0 through 5, and nMeteoMapId -1 stands for no weather map.
	/// </summary>
	public void Reset()
	{
		NorthCtrl = ControllerMode.Ctrl_P1;
		SouthCtrl = ControllerMode.Ctrl_IA;
		PlayerCtrl = ControllerMode.Ctrl_Touch;
		nEnvironmentMask = 7;
		nShowHelpMask = 63;
		NorthDifficulty = GameDifficulty.GDiff_Medium;
		SouthDifficulty = GameDifficulty.GDiff_Medium;
		bIsTrainMove = false;
		nMeteoMapId = -1;
	}

	/// <summary>
	/// The keys written here must match the strings read in the deserialization constructor.
	/// </summary>
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		info.AddValue("ArmyArray", ArmyArray);
		info.AddValue("Date", nDate);
		info.AddValue("StartDate", nStartDate);
		info.AddValue("SideTurn", nSideTurn);
		info.AddValue("EnvironmentMask", nEnvironmentMask);
		info.AddValue("MeteoMap", nMeteoMapId);
		info.AddValue("NorthBonus", nNorthBonusMask);
		info.AddValue("SouthBonus", nSouthBonusMask);
		info.AddValue("NorthGold", nNorthGold);
		info.AddValue("SouthGold", nSouthGold);
		info.AddValue("NorthCtrl", NorthCtrl);
		info.AddValue("SouthCtrl", SouthCtrl);
		info.AddValue("PlayerCtrl", PlayerCtrl);
		info.AddValue("NorthDifficulty", NorthDifficulty);
		info.AddValue("SouthDifficulty", SouthDifficulty);
		info.AddValue("OccupiedList", OccupiedCountryList);
		info.AddValue("ShowHelpMask", nShowHelpMask);
		info.AddValue("TrainMove", bIsTrainMove);
	}
	public void DebugPrint()
	{
		Debug.Log("### ArmyArray");
		if (ArmyArray != null)
		{
			for (int i = 0; i < ArmyArray.Length; ++i)
			{
				ArmyArray[i].DebugPrint();
			}
		}
		Debug.Log("### Date : " + nDate);
		Debug.Log("### SideTurn : " + nSideTurn);
		Debug.Log("### EnvironmentMask : " + nEnvironmentMask);
		Debug.Log("### MeteoMap : " + nMeteoMapId);
		Debug.Log("### NorthCtrl : " + NorthCtrl);
		Debug.Log("### SouthCtrl : " + SouthCtrl);
		Debug.Log("### NorthDifficulty : " + NorthDifficulty);
		Debug.Log("### SouthDifficulty : " + SouthDifficulty);
		Debug.Log("### OccupiedList ");
		foreach (OccupiedCountry OC in OccupiedCountryList)
		{
			Debug.Log("### Oc " + OC.nId + " ## " + OC.nSide);
		}
	}
	public void DebugArmyPrint()
	{
		Debug.Log("### ArmyArray");
		if (ArmyArray != null)
		{
			for (int i = 0; i < ArmyArray.Length; ++i)
			{
				ArmyArray[i].DebugPrint();
			}
		}

	}

	/// <summary>
	/// Returns false only when the loaded text is empty; malformed XML surfaces as an XmlException
	/// from the reader. When Tools.LoadTextFile reports the text came from resources, the first
	/// character is consumed before parsing. Each SAVE element found goes to ReadDataFromXml, which
	/// leaves the reader at that SAVE's end tag, and the outer loop carries on from there.
	/// </summary>
	public bool LoadFile(string sFileName)
	{
		bool bIsResources = true;
		string sSaveInfo = Tools.LoadTextFile(sFileName, ".xml", ref bIsResources);

		if (sSaveInfo != string.Empty)
		{
			StringReader sr = new StringReader(sSaveInfo);

			if (bIsResources)
			{
				sr.Read();
			}

			XmlReader xr = XmlReader.Create(sr);

			while (xr.Read())
			{
				if (xr.NodeType == XmlNodeType.Element)
				{
					switch (xr.Name.ToUpper())
					{
						case "SAVE":
							ReadDataFromXml(ref xr);
							break;
					}
				}
			}
			sr = null;
			return true;
		}
		return false;
	}

	/// <summary>
	/// The reader is on the SAVE element. nDate and nSideTurn are required, while nEnvironment and
	/// nMeteoMap are optional and keep the current values when absent. nStartDate is set equal to
	/// nDate, so GetWarTime is 0 right after a load. XmlReader only moves forward, so NORTH, SOUTH,
	/// ARMYARRAY and COUNTRYLIST are looked for in that order.
	/// </summary>
	public void ReadDataFromXml(ref XmlReader xr)
	{
		
		nDate = int.Parse(xr.GetAttribute("nDate"));
		nStartDate = nDate;
		nSideTurn = (ARMY_SIDE)Enum.Parse(typeof(ARMY_SIDE), xr.GetAttribute("nSideTurn"));
		
		nEnvironmentMask = Tools.GetXmlIntAttribute(ref xr, "nEnvironment", nEnvironmentMask);
		nMeteoMapId = Tools.GetXmlIntAttribute(ref xr, "nMeteoMap", nMeteoMapId);

		// When a side's element is not found, its bonus mask and gold keep their previous values.
		if (Tools.FindStartElement("NORTH", ref xr))
		{
			nNorthBonusMask = int.Parse(xr.GetAttribute("nBonusMask"));
			nNorthGold = int.Parse(xr.GetAttribute("nGold"));
		}

		if (Tools.FindStartElement("SOUTH", ref xr))
		{
			nSouthBonusMask = int.Parse(xr.GetAttribute("nBonusMask"));
			nSouthGold = int.Parse(xr.GetAttribute("nGold"));
		}

		if (Tools.FindStartElement("ARMYARRAY", ref xr))
		{
			// Starts empty and grows by one slot for each ARMY element; the loop stops at the
			// ARMYARRAY end tag, so ARMY elements after it are not read.
			ArmyArray = new ArmyInfo[0];
			
			while (xr.Read())
			{
				if (xr.NodeType == XmlNodeType.Element)
				{
					if (xr.Name.ToUpper() == "ARMY")
					{
						int nLength = ArmyArray.Length;
						Array.Resize(ref ArmyArray, nLength + 1);
						ArmyArray[nLength] = new ArmyInfo();
						ArmyArray[nLength].ReadDataFromXml(ref xr);
					}
				}
				else if (xr.NodeType == XmlNodeType.EndElement)
				{
					if (xr.Name.ToUpper() == "ARMYARRAY")
					{
						break;
					}
				}
			}
		}

		if (Tools.FindStartElement("COUNTRYLIST", ref xr))
		{
			// Replaces any existing list, so countries come only from this file's COUNTRY
			// elements.
			OccupiedCountryList = new List<OccupiedCountry>();
			while (Tools.FindStartElement("COUNTRY", ref xr))
			{
				OccupiedCountry OC = new OccupiedCountry();
				OC.nId = int.Parse(xr.GetAttribute("nId"));
				OC.nSide = (ARMY_SIDE)Enum.Parse(typeof(ARMY_SIDE), xr.GetAttribute("nSide"));
				OccupiedCountryList.Add(OC);
			}
		}

		// Skips the remaining content up to the SAVE end tag so LoadFile's loop resumes after this
		// save.
		while (xr.Read())
		{
			if ((xr.Name.ToUpper() == "SAVE") && (xr.NodeType == XmlNodeType.EndElement)) break;
		}
	}
	/// <summary>
	/// The bit index is the numeric MapEventInfo value: a value of 3 ORs in 8 when enabling and
	/// clears bit 3 when disabling.
	/// </summary>
	public void SetEnvironmentInfo(MapEventInfo Me, bool bIsEnable)
	{
		if (bIsEnable) nEnvironmentMask |= 1 << (int)Me;
		else nEnvironmentMask &= ~(1 << (int)Me);
	}
	/// <summary>
	/// Flips the bit for Me and returns its new state.
	/// </summary>
	public bool ToogleEnvironmentInfo(MapEventInfo Me)
	{

		bool bIsEnable = !IsEnvironmentInfoEnable(Me);

		if (bIsEnable) nEnvironmentMask |= 1 << (int)Me;
		else nEnvironmentMask &= ~(1 << (int)Me);

		return bIsEnable;
	}

	/// <summary>
	/// True when the bit for Me is set in nEnvironmentMask.
	/// </summary>
	public bool IsEnvironmentInfoEnable(MapEventInfo Me)
	{
		return ((nEnvironmentMask & (1 << (int)Me)) != 0);
	}

	public void SetControl(ARMY_SIDE As, ControllerMode CMode)
	{
		switch (As)
		{
			case ARMY_SIDE.AS_North:
				NorthCtrl = CMode;
				break;
			case ARMY_SIDE.AS_South:
				SouthCtrl = CMode;
				break;
			case ARMY_SIDE.AS_Neutral:
				PlayerCtrl = CMode;
				break;
		}
	}
	/// <summary>
	/// North switches between IA and P1, South between IA and P2; any other current mode, such as
	/// Ctrl_Touch, is left as is and returned. Other sides change nothing and return Ctrl_Count.
	/// </summary>
	public ControllerMode ToogleControl(ARMY_SIDE As)
	{
		switch (As)
		{
			case ARMY_SIDE.AS_North:
				switch (NorthCtrl)
				{
					case ControllerMode.Ctrl_IA:
						NorthCtrl = ControllerMode.Ctrl_P1;
						break;
					case ControllerMode.Ctrl_P1:
						NorthCtrl = ControllerMode.Ctrl_IA;
						break;
				}
				return NorthCtrl;
			case ARMY_SIDE.AS_South:
				switch (SouthCtrl)
				{
					case ControllerMode.Ctrl_IA:
						SouthCtrl = ControllerMode.Ctrl_P2;
						break;
					case ControllerMode.Ctrl_P2:
						SouthCtrl = ControllerMode.Ctrl_IA;
						break;
				}
				return SouthCtrl;	
		}
		return ControllerMode.Ctrl_Count;
	}

	/// <summary>
	/// Only North and South have difficulties; other sides are ignored.
	/// </summary>
	public void SetDifficulty(ARMY_SIDE As, GameDifficulty Diff)
	{
		switch (As)
		{
			case ARMY_SIDE.AS_North:
				NorthDifficulty = Diff;
				break;
			case ARMY_SIDE.AS_South:
				SouthDifficulty = Diff;
				break;
		}
	}

	/// <summary>
	/// Returns GDiff_Count for any side other than North or South.
	/// </summary>
	public GameDifficulty GetDifficulty(ARMY_SIDE As)
	{
		switch (As)
		{
			case ARMY_SIDE.AS_North:
				return NorthDifficulty;
			case ARMY_SIDE.AS_South:
				return SouthDifficulty;
		}
		return GameDifficulty.GDiff_Count;
	}
	/// <summary>
	/// Mini-games are played when the Me_Automatic environment bit is clear.
	/// </summary>
	public bool IsMiniGamesPlay()
	{
		return !IsEnvironmentInfoEnable(MapEventInfo.Me_Automatic);
	}
	/// <summary>
	/// Returns false only when the country already belongs to As. An unknown id is appended, so
	/// adding only through this method keeps each id listed once.
	/// </summary>
	public bool SetCountrySide(int nId, ARMY_SIDE As)
	{
		foreach (OccupiedCountry OC in OccupiedCountryList)
		{
			if (OC.nId == nId)
			{
				if (OC.nSide == As) return false;
				OC.nSide = As;
				return true;
			}
		}
		OccupiedCountry OCNew = new OccupiedCountry();
		OCNew.nId = nId;
		OCNew.nSide = As;
		OccupiedCountryList.Add(OCNew);
		return true;
	}

	public ARMY_SIDE GetCountrySide(int nId)
	{
		foreach (OccupiedCountry OC in OccupiedCountryList)
		{
			if (OC.nId == nId) return OC.nSide;
		}

		return ARMY_SIDE.AS_Neutral;
	}
	/// <summary>
	/// True if As owns at least one listed country.
	/// </summary>
	public bool HasArmyAcountry(ARMY_SIDE As)
	{
		foreach (OccupiedCountry OC in OccupiedCountryList)
		{
			if (OC.nSide == As) return true;
		}
		return false;
	}

	public void SetWeatherMapId(int nId)
	{
		nMeteoMapId = nId;
	}
	public int GetWeatherMapId()
	{
		return nMeteoMapId;
	}
	/// <summary>
	/// Returns the side of the first army on nMapId and its index through nArmyId. When none is
	/// found, nArmyId is left untouched and AS_Neutral is returned, the same result as a neutral
	/// army.
	/// </summary>
	public ARMY_SIDE GetArmyOnMapId(int nMapId, ref int nArmyId)
	{
		for (int i = 0; i < ArmyArray.Length; ++i)
		{
			if (ArmyArray[i].nMapId == nMapId)
			{
				nArmyId = i;
				return ArmyArray[i].nSide;
			}
		}
		return ARMY_SIDE.AS_Neutral;
	}

	public ARMY_SIDE GetArmyOnMapId(int nMapId)
	{
		for(int i = 0; i < ArmyArray.Length; ++i)
		{
			if (ArmyArray[i].nMapId == nMapId)
			{
				return ArmyArray[i].nSide;
			}
		}
		return ARMY_SIDE.AS_Neutral;
	}
	/// <summary>
	/// Index of the first army on nMapId other than the one at index nId, or -1 when there is none.
	/// </summary>
	public int GetOtherArmyOnMapId(int nMapId, int nId)
	{
		for (int i = 0; i < ArmyArray.Length; ++i)
		{
			if (ArmyArray[i].nMapId == nMapId && i != nId)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Adds the merged army's units to the first, then deletes the merged entry. DeleteArmy shifts
	/// later entries down, so nFirstId drops by one when the merged entry came before it: with
	/// first 3 and merged 1, the surviving army ends at index 2.
	/// </summary>
	public void MergeArmy(ref int nFirstId, int nMergedId)
	{
		ArmyInfo AI = ArmyArray[nFirstId];
		ArmyInfo AIMerged = ArmyArray[nMergedId];

		AI.MergeArmy(AIMerged);

		DeleteArmy(nMergedId);

		if (nMergedId < nFirstId) nFirstId -= 1;
	}

	/// <summary>
	/// Shifts every entry after nId down one slot and shrinks the array by one.
	/// </summary>
	public void DeleteArmy(int nId)
	{
		for (int i = nId; i < ArmyArray.Length - 1; ++i)
		{
			ArmyArray[i] = ArmyArray[i + 1];
		}
		Array.Resize(ref ArmyArray, ArmyArray.Length - 1);
	}

	/// <summary>
	/// Index of the first army on nMapId, or -1 when none stands there.
	/// </summary>
	public int GetArmyId(int nMapId)
	{
		for (int i = 0; i < ArmyArray.Length; ++i)
		{
			if (ArmyArray[i].nMapId == nMapId)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Appends an army with 6 infantry, 3 cavalry and 2 artillery (11 soldiers) that has not yet
	/// played this turn.
	/// </summary>
	public void AddArmy(int nMapId, ARMY_SIDE As)
	{
		int nLen = ArmyArray.Length;
		Array.Resize(ref ArmyArray, nLen + 1);

		ArmyArray[nLen] = new ArmyInfo();
		ArmyArray[nLen].bAlreadyPlay = false;
		ArmyArray[nLen].nArt = 2;
		ArmyArray[nLen].nInf = 6;
		ArmyArray[nLen].nCav = 3;
		ArmyArray[nLen].nMapId = nMapId;
		ArmyArray[nLen].nSide = As;
	}

	/// <summary>
	/// Overwrites the three unit counts only; map id, side and played flag are unchanged.
	/// </summary>
	public void UpdateArmy(int nArmyId, ArmyRegimentInfo RegInfo)
	{
		ArmyInfo AI = ArmyArray[nArmyId];

		AI.nArt = RegInfo.nArt;
		AI.nCav = RegInfo.nCav;
		AI.nInf = RegInfo.nInf;
	}

	/// <summary>
	/// (int)Si - 1 indexes the five mask/shift pairs, so Si must map to 1 through 5, or the arrays
	/// throw IndexOutOfRangeException. A count is read as (mask &amp; (max &lt;&lt; shift))
	/// &gt;&gt; shift, and max is the highest count allowed. A positive nIncr applies only below
	/// max, a negative one only above 0, and nIncr 0 returns false. For example, with max 3 at
	/// shift 2 and a North mask of 4, the count is 1; nIncr 1 makes it 2, bits 2-3 are cleared and
	/// 2 &lt;&lt; 2 = 8 is ORed in, giving 8.
	/// </summary>
	public bool AddBonus(ARMY_SIDE AS, ShopItemList Si, int nIncr)
	{
		int[] nMaskArray = new int[] { GameConfig.BONUS_ARTAMMNU_MASK, GameConfig.BONUS_HORSESPEED_MASK, GameConfig.BONUS_FORTLIFE_MASK, GameConfig.BONUS_METEO_MASK, GameConfig.BONUS_MAPATTACK_MASK };
		int[] nBitShift = new int[] { GameConfig.BONUS_ARTAMMNU_SHIFT, GameConfig.BONUS_HORSESPEED_SHIFT, GameConfig.BONUS_FORTLIFE_SHIFT, GameConfig.BONUS_METEO_SHIFT, GameConfig.BONUS_MAPATTACK_SHIFT };

		int nCount = 0;
		int nBonus = (int)Si - 1;

		if( AS == ARMY_SIDE.AS_North ) 
		{
			nCount = (nNorthBonusMask & (nMaskArray[nBonus] << nBitShift[nBonus])) >> nBitShift[nBonus];
		}
		else
		{
			nCount = (nSouthBonusMask & (nMaskArray[nBonus] << nBitShift[nBonus])) >> nBitShift[nBonus];
		}
		Debug.Log("##### nCount : " + nCount + " ## " + (AS == ARMY_SIDE.AS_North? nNorthBonusMask : nSouthBonusMask));
		if( (nCount < nMaskArray[nBonus] && nIncr > 0) || (nCount > 0 && nIncr < 0) )
		{
			nCount += nIncr;
			if (AS == ARMY_SIDE.AS_North)
			{
				nNorthBonusMask &= ~(nMaskArray[nBonus] << nBitShift[nBonus]);
				nNorthBonusMask |= nCount << nBitShift[nBonus];
			}
			else
			{
				nSouthBonusMask &= ~(nMaskArray[nBonus] << nBitShift[nBonus]);
				nSouthBonusMask |= nCount << nBitShift[nBonus];
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same field extraction as AddBonus, with no change to the mask.
	/// </summary>
	public int GetBonusCount(ARMY_SIDE AS, ShopItemList Si)
	{
		int[] nMaskArray = new int[] { GameConfig.BONUS_ARTAMMNU_MASK, GameConfig.BONUS_HORSESPEED_MASK, GameConfig.BONUS_FORTLIFE_MASK, GameConfig.BONUS_METEO_MASK, GameConfig.BONUS_MAPATTACK_MASK };
		int[] nBitShift = new int[] { GameConfig.BONUS_ARTAMMNU_SHIFT, GameConfig.BONUS_HORSESPEED_SHIFT, GameConfig.BONUS_FORTLIFE_SHIFT, GameConfig.BONUS_METEO_SHIFT, GameConfig.BONUS_MAPATTACK_SHIFT };

		int nCount = 0;
		int nBonus = (int)Si - 1;

		if (AS == ARMY_SIDE.AS_North)
		{
			nCount = (nNorthBonusMask & (nMaskArray[nBonus] << nBitShift[nBonus])) >> nBitShift[nBonus];
		}
		else
		{
			nCount = (nSouthBonusMask & (nMaskArray[nBonus] << nBitShift[nBonus])) >> nBitShift[nBonus];
		}
		return nCount;
	}

	/// <summary>
	/// True while the count is below its maximum, meaning one more can still be added.
	/// </summary>
	public bool IsBonusAvailable(ARMY_SIDE AS, ShopItemList Si)
	{
		int[] nMaskArray = new int[] { GameConfig.BONUS_ARTAMMNU_MASK, GameConfig.BONUS_HORSESPEED_MASK, GameConfig.BONUS_FORTLIFE_MASK, GameConfig.BONUS_METEO_MASK, GameConfig.BONUS_MAPATTACK_MASK };
		int[] nBitShift = new int[] { GameConfig.BONUS_ARTAMMNU_SHIFT, GameConfig.BONUS_HORSESPEED_SHIFT, GameConfig.BONUS_FORTLIFE_SHIFT, GameConfig.BONUS_METEO_SHIFT, GameConfig.BONUS_MAPATTACK_SHIFT };

		int nCount = 0;
		int nBonus = (int)Si - 1;

		if (AS == ARMY_SIDE.AS_North)
		{
			nCount = (nNorthBonusMask & (nMaskArray[nBonus] << nBitShift[nBonus])) >> nBitShift[nBonus];
		}
		else
		{
			nCount = (nSouthBonusMask & (nMaskArray[nBonus] << nBitShift[nBonus])) >> nBitShift[nBonus];
		}
		if( nCount < nMaskArray[nBonus] )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when As owns a country on which GetArmyOnMapId finds no army or a neutral one; country
	/// ids are compared with army map ids, so they share one numbering.
	/// </summary>
	public bool IsFreeCountry(ARMY_SIDE As)
	{
		foreach (OccupiedCountry OC in OccupiedCountryList)
		{
			if (OC.nSide == As && GetArmyOnMapId(OC.nId) == ARMY_SIDE.AS_Neutral)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An index out of range throws IndexOutOfRangeException; the null check only covers an empty
	/// slot.
	/// </summary>
	public void SetArmyPlayed(int nArmyId)
	{
		ArmyInfo AI = ArmyArray[nArmyId];
		if (AI != null)
		{
			AI.bAlreadyPlay = true;
		}
	}
	public void ResetArmyPlayed(int nArmyId)
	{
		ArmyInfo AI = ArmyArray[nArmyId];
		if (AI != null)
		{
			AI.bAlreadyPlay = false;
		}
	}
	/// <summary>
	/// Elapsed date units since the start; a XML load sets both dates equal, so this starts at 0.
	/// </summary>
	public int GetWarTime()
	{
		return nDate - nStartDate;
	}
	/// <summary>
	/// One bit per SceneFrom value; Reset's 63 shows help for values 0 through 5.
	/// </summary>
	public bool IsHelpShow(SceneFrom SFr)
	{
		return ((nShowHelpMask & (1 << (int)SFr)) != 0);
	}
}

/*
 * Declares plain data structs grouping related values for controls, the map, configuration, scene
 * transitions, battles and forts; none has methods. Being structs they are copied on assignment,
 * but array and List fields are references, so copies share one underlying collection. Fields of a
 * default instance hold zero, false or null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/////////////////////////////////
//////// DEFINE CONTROL /////////
public struct ArmyObject
{
	public PackedSprite Ps;
	public PackedSprite PsAlreadyPlay;
}

///////////////////////////////
//// DEFINE MAP STRUCTURE /////

public struct SideInfo
{
	public RiverSide RSide;
	public int nBridgeId;
}

public struct PathNode
{
	public float fDistance;
	public int nPrevious;
};

//used in Map to indicate history of * Rail Road *
public struct RailWay
{
	public int[] CountryIdArray;
}

public struct MapArmyInfo
{
	public ArmyInfo AInfo;
	public int nId;
}

//////////////////////////////
///// DEFINE CONFIGURATION ///

public struct KEYBOARD_INFO
{
	public int insert;
}

/// <summary>
/// Marked Serializable so Unity can store a prop id and position as serialized data.
/// </summary>
[Serializable]
public struct PropsMap
{
	public int nPropId;
	public Vector2 vPos;
}

public struct HighLightCountry
{
	public bool bIsEnable;
	/// <summary>
	/// Defaults to null, so it needs a List assigned before use, and any copy of the struct shares
	/// this same List.
	/// </summary>
	public List<Country> CtryList;
	public float fStartTime;
};

/////////////////////////////////////////
//////// DEFINE GAME AND MENU //////////

public struct GameSetting
{
	public bool bIsSplash;
}

public struct ArmyRegimentInfo
{
	public int nInf;
	public int nCav;
	public int nArt;
}

//// DEFINE MAP TRANSITIONS ////

public struct TrainInfo
{
	public ARMY_SIDE AttackerSide;
	public TrainResult Tr;
	public Vector2 vAttackPoint;
	public Vector2 vDestPoint;
	public float fDestTime;
	public float fAttackTime;
	public int nRwId;
}

public struct SceneSound
{
	public int nSndId;
	public float fStartTime;
	public float fEndTime;
	public bool bLoop;
	public int nChannel;
	public bool bPlayed;
}

////////////////
//// BATTLE ////

public struct ShotInfos
{
	public Vector3 vStartPos;
	public Vector3 vDir;
	public float fStartTime;
	public float fDuration;
	public float fSpeed;
	public float fDamage;
	public float fResistance;
	public ARMY_SIDE armySide;
	public ShotDamageType damageType;
};

/////////////
//// FORT ///

public struct FortInfo
{
	public int nMapId;
	public int nMapIdFrom;
	public int nArmyIdAtt;
	public ARMY_SIDE AttackerSide;
	public FortResult Fr;
}

//// BATTLE ////

public struct BattleInfo
{
	public int nMapId;
	public int nMapIdFrom;
	public int nArmyIdAtt;
	public int nArmyIdDef;
	public BattleResult Br;
	/// <summary>
	/// BattleInfo repeats FortInfo's map and attacker fields and adds the defender id, the battle
	/// result and whether a fort attack follows.
	/// </summary>
	public bool bIsFortAttackNext;
	public ARMY_SIDE AttackerSide;
}

public struct EndInfo
{
	public ARMY_SIDE ArmySide;
	public bool bIsWin;
}

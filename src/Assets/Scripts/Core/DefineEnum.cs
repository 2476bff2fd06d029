/*
 * Declares the enumerations for difficulty, achievements, controllers, armies, units, maps,
 * battles, transitions, events, scenes and shop items, plus callback and asset-lookup delegate
 * signatures, with no state or logic. Each enum sets only its first member to 0, so the rest take
 * consecutive values in declaration order, and many end with a count member equal to the number of
 * members before it. Inserting or reordering members shifts every later value and that count.
 */
using UnityEngine;
using System;

public enum GameDifficulty
{
	GDiff_Easy = 0,
	GDiff_Medium,
	GDiff_Hard,
	/// <summary>
	/// GDiff_Count is 3, one past GDiff_Hard at 2; it is a sentinel, not a playable difficulty.
	/// </summary>
	GDiff_Count,
}

public enum GameCenterAchievement
{
	GC_GameWon = 0,
	GC_HardGameWon,
	GC_SoutGameWon,
	GC_NorthGameWon,
	GC_DifficultyWon,
	GC_HardGameWonRow,
	GC_BattleWon,
	GC_CapturedStateCount,
	GC_CapturedFortCount,
	GC_TrainAttackCount,

	/// <summary>
	/// Ten achievements come before this, so GC_Count is 10, and a new achievement must go above it
	/// to keep the count right.
	/// </summary>
	GC_Count,
}

public enum ControllerMode
{
	Ctrl_IA = 0,
	Ctrl_P1,
	Ctrl_P2,
	Ctrl_TP,
	Ctrl_Touch,
	Ctrl_TP_P1,
	Ctrl_TP_P2,
	/// <summary>
	/// Ctrl_Count is 7; the members run from Ctrl_IA at 0 to Ctrl_TP_P2 at 6.
	/// </summary>
	Ctrl_Count,
}

public enum BattleMode
{
	BM_PLvsIA = 0,
	BM_IAvsIA,
	BM_PLvsPL,
	BM_Count,
}

public enum ARMY_SIDE
{
	AS_North = 0,
	AS_South,
	/// <summary>
	/// AS_Neutral at 2 is a real member, so AS_Count is 3, not 2.
	/// </summary>
	AS_Neutral,
	AS_Count,
}

public enum ARMY_ANIM
{
	Anim_Normal = 0,
	Anim_Died,
	Anim_SizeMedium,
	Anim_SizeBig,
	Anim_Attack,
	
	Anim_Count,
}

public enum AnimReturn
{
	Anim_End = 0,
	Anim_Play,
	AnimCbk,
}

public enum SubAction
{
	Act_Move = 0,
	Act_Fire,
	Act_MoveAndFire,
	/// <summary>
	/// Act_Complete is 3 and Act_Count 4; TroupAction reuses the names Act_Complete and Act_Count
	/// with values 2 and 4, which cannot clash because C# enum members are always qualified by
	/// their type.
	/// </summary>
	Act_Complete,

	Act_Count,
}

public enum UNIT_TYPE
{
	UType_Infantry = 0,
	UType_Cavalry,
	UType_Artillry,
	UType_Count,
}

public enum UNIT_ANIM
{
	Anim_StandLeft = 0,
	Anim_RunUp,
	Anim_RunLeft,
	Anim_RunDown,
	Anim_RunRight,
	Anim_Fire,
	Anim_RunFight,
	Anim_Death,
	Anim_Charge,
	Anim_Brake,
	/// <summary>
	/// Anim_Count here is 10 and is separate from ARMY_ANIM.Anim_Count, which is 5.
	/// </summary>
	Anim_Count,
}

public enum PopupType
{
	Pop_Ok = 0,
	Pop_YesNo,

	Pop_Count,
}

public enum BridgeGateType
{
	BG_Bridge = 0,
	BG_Natural,

	BG_Count,
}

public enum GATE_TYPE
{
	GateLeft = 0,
	GateRight,
	GateCount,
}

public enum BRIDGE_State
{
	BRI_NORMAL = 0,
	BRI_ENDOMAGED,
	BRI_BROKEN,
	BRI_COUNT,
}

public enum POPUP_ANIM_STATE
{
	POPST_OPEN = 0,
	POPST_CLOSE,
	POPST_CLOSING,
	POPST_OPENING,
	POPST_COUNT,
}

public enum RiverSide
{
	RS_Left = 0,
	RS_GateLeft,
	RS_Right,
	RS_GateRight,
	RS_OnBridge,
};

public enum MapReactor
{
	MapR_Normal = 0,
	MapR_Block,
	MapR_OnBridge,
	MapR_OnUnsafeBridge,
	MapR_Dead,
	MapR_Count,
}

public enum RegMoveMode
{
	Move_Normal = 0,
	Move_Charge,
	Move_Intro,
	Move_Retire,
	Move_Count,
}

public enum RegFormationType
{
	Reg_FormFire = 0,
	Reg_FormMove,
	Reg_FormCount,
}

public enum RegStrategieMove
{
	RSMove_None = 0,
	RSMove_Unit,
	RSMove_Pos,
	RSMove_Count,
}

public enum RegimentAction
{
	ActR_Fire = 0,
	ActR_Endfire,
	ActR_Nothing,
	ActR_Count,
};

public enum OnBridgeState
{
	Bri_NotOn = 0,
	Bri_OnSafe,
	Bri_OnNoSafe,
	Bri_Count,
}

public enum ShotDamageType
{
	Damage_Continue = 0,
	Damage_End,
};

public enum BattleState
{
	BS_Run = 0,
	BS_Pause,
	/// <summary>
	/// BattleState.BS_Count and BATTLE_SIDE.BS_Count are distinct members that share a name and
	/// both equal 2.
	/// </summary>
	BS_Count,	
}

public enum BATTLE_SIDE
{
	BS_Left = 0,
	BS_Right,
	BS_Count,
}

public enum BattleResult
{
	BR_Att_Defeat = 0,
	BR_Att_Retreat,
	BR_Def_Defeat,
	BR_Def_Retreat,
	BR_Draw,
	BR_AttackFort,
}

public enum BattleSound
{
	BSnd_ArtFire = 0,
	BSnd_ArtHit,
	BSnd_ArtHitten,
	BSnd_CavHit,
	BSnd_CavHitten,
	BSnd_InfHit,
	BSnd_InfHitten,
	BSnd_Retreat,
	BSnd_Attack,
	BSnd_Formation,
	BSnd_SelInf,
	BSnd_SelCav,
	BSnd_SelArt,
}

public enum TroupAction
{
	Act_Defend = 0,
	Act_Attack,
	Act_Complete,
	Act_Wait,
	Act_Count,
}

public enum TransitionType
{
	Trans_Train = 0,
	Trans_TrainAttack,
	Trans_TrainRobed,
	Trans_TrainGain,
	Trans_Move,
	Trans_Battle,
	Trans_BattleWin,
	Trans_BattleLose,
	Trans_FortAttack,
	Trans_FortWin,
	Trans_FortLose,
	Trans_Weather,
	Trans_IndianAttk,
	Trans_IndianResult,
	Trans_Renfort,
	Trans_RenfortSuccess,
	/// <summary>
	/// Trans_Count is 16, one past Trans_RenfortSuccess at 15.
	/// </summary>
	Trans_Count
}

public enum FortResult
{
	FR_Att_Defeat = 0,
	FR_Att_Complete,
	FR_Count,
}

public enum TrainResult
{
	TR_Att_Defeat = 0,
	TR_Att_Complete,
	TR_Count,
}

public enum MapEventInfo
{
	Me_Attack = 0,
	Me_Weather,
	Me_Renfort,
	Me_Automatic,
}

public enum MapEventSprite
{
	Sprite_Indian = 0,
	Sprite_Tomahawk,
	Sprite_Bomb,
	Sprite_Mexican,
	Sprite_Renfort,
	Sprite_UnitRenfort,
}

public enum MapEventType
{
	Evt_Indian = 0,
	Evt_Mexican,
	Evt_Renfort,
}

public enum IA_Tactic
{
	IA_Random = 0,
	IA_RailStation,
	IA_BigArmy,
	IA_Coward,
	IA_Fight,
	IA_Renforcement,
	IA_Count,
}

public enum Sce_Ps
{
	Sce_PsBank = 0,
	Sce_PsSoldierN,
	Sce_PsSoldierS,
	Sce_PsTrain,
	Sce_PsMoney,
	Sce_PsTrainAttackNVsS,
	Sce_PsTrainAttackSVsN,
	Sce_PsFortBg,
	Sce_FortFg,
	Sce_FortFlag,
	Sce_PsBattleNVsS,
	Sce_PsBattleSVsN,
	Sce_PsBankBkg,
	Sce_Border,
}

public enum Sce_Sound
{
	Sce_SndFortAttack = 0,
	Sce_SndTAttTrain,
	Sce_SndTAttHorse,
	Sce_SndTAttHorse2,
	Sce_SndBattleCanon,
	Sce_SndBattleCrow,
	Sce_BankHandle,
	Sce_BankLock,
	Sce_BankDoor,
	Sce_BankJoke,

}

public enum ST_Type
{
	Stt_GoalLabel = 0,
	Stt_GoalDesc,

	Stt_GPLabel,
	Stt_GPDesc,
	Stt_GPLabel2,
	Stt_GPDesc2,
}

//===== Define the shop items =====//

public enum ShopItemList
{
	/// <summary>
	/// SI_Count is 6, the number of shop items from SI_NewUnit at 0 to SI_IndianProtect at 5.
	/// </summary>
	SI_NewUnit = 0,
	SI_CannonAmmunition,
	SI_ShootSpeed,
	SI_LiveUp,
	SI_Umbrella,
	SI_IndianProtect,
	SI_Count,
}

//===== Define a delegate type. =====//

public delegate string GetAssetPathDelegate(UnityEngine.Object asset);
/// <summary>
/// LoadAssetDelegate and AssetLoaderDelegate share one signature but are separate delegate types,
/// so a variable of one cannot be assigned to the other without wrapping or converting it.
/// </summary>
public delegate string GUIDFromPathDelegate(string path);
public delegate UnityEngine.Object AssetLoaderDelegate(string path, System.Type type);
public delegate string PathFromGUIDDelegate(string guid);
public delegate UnityEngine.Object LoadAssetDelegate(string path, System.Type type);

public delegate void OnEndCallback();

public delegate void EZDragDropDelegate(EZDragDropParams parms);

/// <summary>
/// The pointer data is passed by ref, so a handler can change the caller's POINTER_INFO in place.
/// </summary>
public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public delegate void EZKeyboardCommitDelegate(IKeyFocusable control);

public delegate void EZValueChangedDelegate(IUIObject obj);

public delegate void DelegateOnCreditFinished();
public delegate void DelegateOnHelpPress();
public delegate void DelegateOnInfoBtnPress();
public delegate void DelegateOnShopDone(ShopItemList Si);
public delegate void DelegateOnVideoStop();

public delegate void LanguageChangedDelegate();

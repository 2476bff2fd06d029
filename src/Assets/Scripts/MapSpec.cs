/*
 * Runs the campaign map of a two-sided game. It loads countries, railways and map events from XML,
 * builds army sprites from the saved MapInfo, and drives each turn as a state machine. Update
 * dispatches on MapState: intro or help, pause, timed tempo or transition, scene playback, or
 * play. During play it steps through MapTurnStep: train run and gold gain, army selection and
 * moves, the weather move, map events after the South's turn, then end of turn. Battles, fort
 * attacks and train ambushes go to other scenes through GameSingleton's GameContext, or are
 * resolved at random in place when mini-games are off; UpdateFromLastScene then applies the
 * result. One MoveInfo carries whichever movement is animating, and the ArmyObject array must stay
 * index-aligned with MapInfo.ArmyArray.
 */
using System.IO;
using UnityEngine;
using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;

#region MapState
/// <summary>
/// Scene the map was entered from, kept in GameContext.m_FromScene. It is also used for the scene
/// to load after a transition. UpdateFromLastScene switches on it to choose the opening turn step
/// and to apply a battle, fort or train result.
/// </summary>
public enum SceneFrom
{
	From_Map = 0,
	From_Menu,
	From_Options,
	From_Battle,
	From_Fort,
	From_Train,
	From_Acta,

	From_Count
}

/// <summary>
/// Scene-player sequences shown over the map. Sce_Count doubles as the "nothing pending" value of
/// m_SceneToPlayAfterTransition.
/// </summary>
public enum  Sce_Type
{
	Sce_Train = 0,
	Sce_TrainMove,
	Sce_TrainAttack,
	Sce_Money,
	Sce_BankOpen,
	Sce_BankClose,
	Sce_Weather,
	Sce_Menu,
	Sce_Battle,
	Sce_FortAttack,
	Sce_FortComplete,
	Sce_MapEvent,

	Sce_Count
}

/// <summary>
/// Steps of one side's turn, in the order UpdateGamePlay normally runs them. SelectArmy, SelectMove
/// and MoveArmy loop until no army is left. MapEvent is reached only after the South's weather
/// step. Step_AnimPlaying makes UpdateGamePlay do nothing.
/// </summary>
public enum MapTurnStep
{
	Step_Start = 0,
	Step_SelectTrain,
	Step_MoveTrain,
	Step_MoneyGain,
	Step_SelectMove,
	Step_SelectArmy,
	Step_MoveArmy,
	Step_SelectWeather,
	Step_MoveWeather,
	Step_MapEvent,
	Step_EndTurn,
	Step_AnimPlaying,

	Step_Count
}

/// <summary>
/// Top-level state read by Update. Map_Intro and Map_help make Update return at once, so any popup
/// that sets them halts the turn until its callback restores Map_Play.
/// </summary>
public enum MapState
{
	Map_Intro = 0,
	Map_help,
	Map_Play,
	Map_Pause,
	Map_Tempo,
	Map_Transition,
	Map_Sce,

	Map_Count
}

/// <summary>
/// Each value is an index into AssetHolder.MapSfxArray in PlaySfx, so inserting or reordering
/// entries changes which clip plays. Values beyond the array's length are skipped without sound.
/// </summary>
public enum MapAudio
{
	Aud_Train = 0,
	Aud_TrainAttack,
	Aud_BankOpen,
	Aud_Victory,
	Aud_Defeat,
	Aud_SelectNorth,
	Aud_SelectSouth,
	Aud_WeatherWind,
	Aud_CloudRain,
	Aud_ArmysSmall,
	Aud_ArmysMedium,
	Aud_ArmysLarge,
	Aud_MenuOpen,
	Aud_MenuClose,
	Aud_Weather_TeaseNorth,
	Aud_Weather_TeaseNorthOut,
	Aud_Weather_TeaseSouth,
	Aud_Weather_TeaseSouthOut,
	Aud_Btn,
	Aud_BtnOut,
	Aud_TrainMove,
	Aud_TrainStop,
	Aud_Bonus_01,
	Aud_Bonus_02,
	Aud_Bonus_03,
	Aud_Bonus_04,
	Aud_Bonus_05,
	Aud_Hut,
	Aud_IndianDance,
	Aud_Horse,
	Aud_HorseEnd,
	Aud_Shop,
	Aud_TriumphalMarch,
	Aud_DeathUnit,
	Aud_BankClose,
	Aud_TrainMoney,
	Aud_Achievement,
	Aud_BoatLeft,
	Aud_BoatLeftEnd,
	Aud_BoatRight,
	Aud_BoatRightEnd,
	Snd_TrumpetNorth,
	Snd_TrumpetDiskaunt,

	Aud_Count
}

/// <summary>
/// Tracks the one long sound that mutes the ambiance. PlaySfx fills it in, and UpdateSpecialSound
/// clears it and unmutes once its channel stops.
/// </summary>
public struct SpecialSound
{
	public bool bIsPlaying;
	public int  nChannel;
	
	public SpecialSound(int nChan)
	{
		bIsPlaying = false;
		nChannel   = nChan;
	}
}

/// <summary>
/// Movement record shared by the train, gold-bag, weather and army animations. Each turn step owns
/// it in turn, so only one of them uses it at a time. Position is interpolated from vStart to vEnd
/// over fTotalTime seconds, measured from fStartTime.
/// </summary>
public struct MoveInfo
{
	public bool bIsEnable;
	public bool bIsReverse;
	public int nActualMoney;
	public int nTotalGoldBag;
	public int nActualGoldBag;
	public int nTargetMapId;
	/// <summary>
	/// For army moves this holds the Dest* flags. For the train, 0 means the ride reaches its end
	/// and 1 means an enemy army stops it.
	/// </summary>
	public int nDestinationInfoMask;
	public float fStartTime;
	public float fTotalTime;
	/// <summary>
	/// Spline parameters of the train run. A start greater than the end means the train runs from
	/// the far end back (bIsReverse).
	/// </summary>
	public float fSplineStart;
	public float fSplineEnd;
	public int nRwId;
	public UnityEngine.Vector2 vStart;
	public UnityEngine.Vector2 vEnd;
	public ARMY_SIDE GoldSide;
}

#endregion

public class MapSpec : MonoBehaviour 
{
	public const float BLINKTIME = 0.5f; 
	/// <summary>
	/// Speeds in map units per second: a move lasts its straight-line distance divided by the
	/// speed, so 600 units at ARMYSPEED take 2 s.
	/// </summary>
	public const float ARMYSPEED = 300f;
	public const float TRAINSPEED = 200f;
	public const float GOLDSPEED = 500f;
	public const float WEATHERSPEED = 100f;
	public const float BACK_TEMPO_TIME = 1f;		//time before returning from transition screen
	public const float END_TEMPO_TIME = 3f;			//tempo before launch ending
	/// <summary>
	/// Z depths that layer army, train and weather sprites under the camera.
	/// </summary>
	public const int MAP_ARMY_Z = 7000;
	public const int MAP_TRAIN_Z = 7600;
	public const int MAP_WEATHER_Z = 6000;
	public const int MAP_WEATHER_OFFSET_Y = 10;
	public const int MAP_TRAIN_OFFSET_Y = 60;
	public const int SELECTION_OFFSET_X = -8;
	public const int SELECTION_OFFSET_Y = -43;
	public const float BUTTON_BLINKTIME = 0.5f;		//time for skip button blink
	public const float EVENTATTACK_DESTROYPERCENT = -1f;
	/// <summary>
	/// Bit flags for Pathfinding. BIGARMY lets a path pass through own armies smaller than size 2.
	/// AVOIDOPPONENT rejects countries holding an enemy army. Either AVOIDOPPONENT or
	/// REFUSEOPPONENT makes enemy-adjacent countries cost 0.1 more, and REFUSEOPPONENT rejects an
	/// enemy-adjacent start country.
	/// </summary>
	public const int PATHPREF_BIGARMY = 1;
	public const int PATHPREF_AVOIDOPPONENT = 2;
	public const int PATHPREF_REFUSEOPPONENT = 4;
	public const int EventMask_Reinforcement = 1;
	public const int EventMask_Indian = 2;
	public const int EventMask_Mexican = 4;
	public const int RailWay_Station = 1;
	public const int RailWay_Line_00 = 2;
	public const int RailWay_Line_01 = 4;
	public const int RailWay_Line_02 = 8;
	public const int RailWay_Line_03 = 16;
	public const int RailWay_Line_04 = 32;
	/// <summary>
	/// Flags OR-ed into MoveInfo.nDestinationInfoMask by SetMove and decoded by MoveArmy; 5 means
	/// an enemy army on an enemy railway station.
	/// </summary>
	public const int DestOpponentArmyPresent = 1;
	public const int DestAllyArmyPresent = 2;
	public const int DestOpponentRailStation = 4;
	public const int DestRailAttack = 1;
	 
	/// <summary>
	/// Tint of railway highlights the North owns; South ones use Country.COLORSOUTH.
	/// </summary>
	public static Color COLORNORTHRAIL = new Color(40.0f / 255.0f, 160.0f / 255.0f, 195.0f / 255.0f, 0.5f);
	
	public List<Country> m_CountryList = new List<Country>();
	private List<RailWay> m_RailWayList = new List<RailWay>();
	private List<MapEvent> m_MapEvent = new List<MapEvent>();
	/// <summary>
	/// Map_Count means "not set yet". Start assigns the real state, and m_ResumeState holds the
	/// state saved by the menu button.
	/// </summary>
	private MapState m_MapState = MapState.Map_Count;
	private MapState m_ResumeState = MapState.Map_Count;
	/// <summary>
	/// Hand-offs between phases. m_SceneToGoAfterTransition is the scene EventLaunchScene loads or
	/// resolves when a transition ends. m_SceneToPlayAfterTransition is the scene-player sequence
	/// to start when a tempo or transition ends, with Sce_Count meaning none.
	/// </summary>
	private SceneFrom m_SceneToGoAfterTransition = SceneFrom.From_Map;
	private Sce_Type m_SceneToPlayAfterTransition = Sce_Type.Sce_Count;
	private bool m_SceneToFreeze = true;
	/// <summary>
	/// Transition to show once the current scene-player sequence stops; Trans_Count means none.
	/// </summary>
	private TransitionType m_TransitionToPlayAfterScene = TransitionType.Trans_Count;
	/// <summary>
	/// One-shot side override for PlayScene, reset to neutral after each use.
	/// </summary>
	private ARMY_SIDE m_ArmySideForScene = ARMY_SIDE.AS_Neutral;
	/// <summary>
	/// Index into m_MapEvent of the event being processed this round, -1 between rounds.
	/// m_nEventMapId is the country that event targets.
	/// </summary>
	private int m_nActualEvent = -1;
	private int m_nEventMapId = -1;
	/// <summary>
	/// Army sprites kept at the same indices as MapInfo.ArmyArray. AddArmy and DeleteArmy resize
	/// this array to match.
	/// </summary>
	private	ArmyObject[] m_ArmyArray;
	/// <summary>
	/// Start time of the running tempo or transition; -1 makes the next Update frame start the
	/// timer.
	/// </summary>
	private float m_TempoTime = -1;
	private float m_PauseTime = -1;
	private bool m_bResumeButtons = false;
	/// <summary>
	/// Army indices whose removal was requested during Map_Tempo; Update deletes them once the
	/// tempo ends.
	/// </summary>
	private List<int> m_TempoDeleteArmy = new List<int>();
	private ArmyInfoPopup m_ArmyInfoPopup; 
	private ArmyGoldPopup m_ArmyGoldPopup;
	private DatePopup m_DatePopup;
	private ShopPopup m_ShopPopup;
	private MapTurnStep m_TurnStep;
	/// <summary>
	/// True when an umbrella bought mid-turn triggered the weather move, so MoveWeather returns to
	/// army selection instead of ending the turn.
	/// </summary>
	private bool m_bIsWeatherInPlayerTurn;
	private ARMY_SIDE m_TurnSide;
	/// <summary>
	/// Army under the pointer, refreshed every gameplay frame, and the army picked to move.
	/// </summary>
	private MapArmyInfo m_OverflyAInfo;
	private MapArmyInfo m_PlayingArmy;
	private PackedSprite m_PsTrain;
	private PackedSprite m_PsGold;
	private PackedSprite m_PsWeather;
	private PackedSprite m_PsIndian;
	private PackedSprite m_PsMexican;
	private PackedSprite m_SelectionSprite;
	private MoveInfo m_MoveInfo;
	private HighLightCountry m_HLCountry;
	/// <summary>
	/// Set by the new-unit purchase: SelectMove then places a new army on the tapped country
	/// instead of moving one.
	/// </summary>
	private bool m_bIsForNewUnit;
	/// <summary>
	/// Set when a battle the attacker won must be followed by a fort attack. The attack is launched
	/// once the loser's death animation ends or its retreat move finishes, and army selection waits
	/// meanwhile.
	/// </summary>
	private bool m_bIsFortAttack;
	private TransitionPopup m_TransitionPopup;
	private MenuPopup m_MenuPopup;
	private bool m_bIsEventEnded;
	private MapController[] m_MapcontrollerArray;
	private bool m_bIsGameEnded;
	private BlinkButtonInfo m_BlinkInfo = new BlinkButtonInfo();
	private bool m_bIsStartGame;
	/// <summary>
	/// Whether the last outlaw attack was blocked by the protection bonus; chooses the result text.
	/// </summary>
	private bool m_bIsMapAttackAvoid;
	/// <summary>
	/// Set by PlayEvent so the chosen map event starts playing after its transition closes.
	/// </summary>
	private bool m_bPlayEventAfterTransition;

	private static SpecialSound m_SpecialSound = new SpecialSound(-1);
	
	#region Prefab
	
	/// <summary>
	/// Railway splines, which must be ordered like m_RailWayList: SelectTrain passes a railway's
	/// list index as the spline index.
	/// </summary>
	public SplineController[] m_RWSplineArray;
	public PackedSprite NorthArmyPrefab;
	public PackedSprite SouthArmyPrefab;
	public PackedSprite RenfortArmyPrefab;
	public PackedSprite ArmyflagPrefab;
	public PackedSprite TrainPrefab;
	public PackedSprite GoldPrefab;
	public PackedSprite MexicanPrefab;
	public PackedSprite BombPrefab;
	public PackedSprite WeatherPrefab;
	public PackedSprite IndianPrefab;
	public PackedSprite TomahawkPrefab;
	public PackedSprite RenfortPrefab;
	public PackedSprite SelectionPrefab;
	public ArmyInfoPopup InfoPopupPrefab; 
	public ArmyGoldPopup GoldPopupPrefab;
	public DatePopup DatePopupPrefab;
	public ShopPopup ShopPopupPrefab;
	public TransitionPopup TransitionPopupPrefab;
	public MenuPopup MenuPopupPrefab;
	public Camera MainCamera;
	public ScenePlayer m_ScenePlayer;
	
	public UIActionBtn m_SkipButton;
	public UIActionBtn m_MenuButton;
	
	/// <summary>
	/// Last position passed to GetCountryByPos.
	/// </summary>
	public Vector2 m_vInputPos = Vector2.zero;
	/// <summary>
	/// Railway highlight sprites, matched to m_RailWayList by index in CheckRailStationOwner;
	/// missing entries are skipped.
	/// </summary>
	public PackedSprite[] HighLightRailArray;
	#endregion
	
	#region MonoBehavior
	public void Awake()
	{
		GameSingleton.Instance.ManageResolution(true);
	}
	
	// Use this for initialization
	void Start () 
	{
		// Must run first: every step below looks countries up in m_CountryList.
		LoadFile("Map/MapSpec");
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
		AssetHolder assetHolder = GameSingleton.Instance.AssetHolder;
		gameCtxt.PlayAmbiance(assetHolder.GameAmbArray[(int)GameAmbiance.GA_Map]);
		SaveData saveData = GameSingleton.Instance.saveData;
		
		m_bIsStartGame = false;
		// A date of 0 marks a profile with no campaign yet. The start save is named from 1861 plus
		// the chosen start offset, so offset 2 loads Map/MapSave_1863. Gold is then set and the
		// profile saved at once.
		if (saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate == 0)
		{
			saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].LoadFile("Map/MapSave_" + (1861 + gameCtxt.m_nStartDate).ToString());
			m_bIsStartGame = true;
			SetPocketMoney();
			GameSingleton.Instance.Save();
		}
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		
		// Each popup and sprite is created only when its prefab is assigned, and parented to the
		// camera so its local position is in the same space as the countries.
		if(SelectionPrefab != null)
		{
			m_SelectionSprite = Instantiate(SelectionPrefab) as PackedSprite;
			m_SelectionSprite.gameObject.SetActiveRecursively(false);
			Tools.SetParentCamera(m_SelectionSprite.gameObject, MainCamera.gameObject);
		}
		if (InfoPopupPrefab != null)
		{
			m_ArmyInfoPopup = Instantiate(InfoPopupPrefab) as ArmyInfoPopup;
			m_ArmyInfoPopup.ShowHide(false);
			Tools.SetParentCamera(m_ArmyInfoPopup.gameObject, MainCamera.gameObject);
		}
		if (GoldPopupPrefab != null)
		{
			m_ArmyGoldPopup = Instantiate(GoldPopupPrefab) as ArmyGoldPopup;
			UpdateGoldInfo();
			Tools.SetParentCamera(m_ArmyGoldPopup.gameObject, MainCamera.gameObject);
		}
		if (ShopPopupPrefab != null)
		{
			m_ShopPopup = Instantiate(ShopPopupPrefab) as ShopPopup;
			m_ShopPopup.SetShopDoneCbk(new DelegateOnShopDone(UpdateShopping));
			m_ShopPopup.EnableShop(false);
		}
		if(GoldPrefab != null)
		{
			m_PsGold = Instantiate(GoldPrefab) as PackedSprite;
			m_PsGold.gameObject.SetActiveRecursively(false);
			Tools.SetParentCamera(m_PsGold.gameObject, MainCamera.gameObject);
		}
		if(DatePopupPrefab != null)
		{
			m_DatePopup = Instantiate(DatePopupPrefab) as DatePopup;
			Tools.SetParentCamera(m_DatePopup.gameObject, MainCamera.gameObject);
		}
		if(TrainPrefab != null)
		{
			m_PsTrain = Instantiate(TrainPrefab) as PackedSprite;
			m_PsTrain.gameObject.SetActiveRecursively(false);
			Tools.SetParentCamera(m_PsTrain.gameObject, MainCamera.gameObject);
		}
		if(m_SkipButton != null)
		{
			EnableSkipButton(false);
			m_SkipButton.SetValueChangedDelegate(OnSkipButtonPress);
		}
		// Without weather, the meteo country id is stored as -1, which SetWeather ignores.
		if(WeatherPrefab != null && map.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather))
		{
			m_PsWeather = Instantiate(WeatherPrefab) as PackedSprite;
			InitWeather(m_bIsStartGame);
			Tools.SetParentCamera(m_PsWeather.gameObject, MainCamera.gameObject);
		}
		else
			saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nMeteoMapId = -1;
		
		// Splines are initialised before any train move samples them.
		if(m_RWSplineArray != null)
			for(int i=0; i<m_RWSplineArray.Length; i++)
				m_RWSplineArray[i].Init();
		if(TransitionPopupPrefab != null)
		{
			m_TransitionPopup = Instantiate(TransitionPopupPrefab) as TransitionPopup;
			Tools.SetParentCamera(m_TransitionPopup.gameObject, MainCamera.gameObject);
			m_TransitionPopup.ShowHide(false);
		}
		if(MenuPopupPrefab != null)
		{
			m_MenuPopup = Instantiate(MenuPopupPrefab) as MenuPopup;
			m_MenuPopup.SetMapSpec(this);
			if(m_MenuButton != null)
				m_MenuButton.SetValueChangedDelegate(OnMenuButtonPress);
			EnableMenuButton(true);
			Tools.SetParentCamera(m_MenuPopup.gameObject, MainCamera.gameObject);
		}
		// With map attacks disabled, the first two loaded events are switched off. This relies on
		// the XML listing those two events first, matching PlayEvent's skipping of indices 0 and
		// 1.
		if(!map.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack))
		{
			MapEvent[] eventArray = m_MapEvent.ToArray();
			eventArray[0].DisableMapEvent();
			eventArray[1].DisableMapEvent();
		}
		// Read before InitTroup because the played-army markers it builds depend on the side to
		// play.
		m_TurnSide = GameSingleton.Instance.GetSideTurn();
		UpdateDate(true);
		m_DatePopup.SetTurn(m_TurnSide);
		m_HLCountry.bIsEnable = false;
		m_OverflyAInfo.AInfo = null;
		m_PlayingArmy.AInfo = null;
		// Order matters. InitTroup builds the army sprites, and InitCountrySide applies saved
		// ownership so that HideAllCountry can dim owned countries and hide neutral ones.
		// Controllers must exist before UpdateFromLastScene, whose SetCountrySide calls query
		// them.
		InitTroup();
		InitCountrySide();
		HideAllCountry();
		InitController();
		
		// A new campaign shows help when enabled and then the intro text; a resumed one starts
		// with a short tempo.
		if (m_bIsStartGame == true)
		{
			Debug.Log("#### show help : "+saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].IsHelpShow(SceneFrom.From_Map));
			if (saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].IsHelpShow(SceneFrom.From_Map) == true)
			{
				m_MapState = MapState.Map_help;
				GameSingleton.Instance.ShowHelp(true, SceneFrom.From_Map, new DelegateOnHelpPress(OnHelpPress), false);
			}
			else
				OnHelpPress();
		}
		else
		{
			m_MapState = MapState.Map_Tempo;
			m_TempoDeleteArmy.Clear();
		}
		// Applies the outcome of the scene just left; it needs the armies and controllers built
		// above.
		UpdateFromLastScene();
		
		TransformToIphone();
		
		CheckRailStationOwner();
		
	}
	
	private void SetPocketMoney()
	{
		GameConfig conf = GameSingleton.Instance.gameConfig;
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		int index = (int)map.NorthDifficulty;
		map.nNorthGold = index < conf.StartGoldArray.Length ? conf.StartGoldArray[index] : 0;
		index = (int)map.SouthDifficulty;
		map.nSouthGold = index < conf.StartGoldArray.Length ? conf.StartGoldArray[index] : 0;
	}

	void OnDestroy()
	{
		// Drops references and destroys the sprites this component created. The gold, date, shop,
		// transition and menu popups are only dereferenced here.
		if(m_ScenePlayer != null)
		{
			m_ScenePlayer = null;
		}
		if(m_CountryList != null)
		{
			m_CountryList.Clear();
			m_CountryList = null;
		}
		if(m_RailWayList != null)
		{
			m_RailWayList.Clear();
			m_RailWayList = null;
		}
		if(m_MapEvent != null)
		{
			m_MapEvent.Clear();
			m_MapEvent = null;
		}
		if(m_TempoDeleteArmy != null)
		{
			m_TempoDeleteArmy.Clear();
			m_TempoDeleteArmy = null;
		}
		m_ArmyArray = null;
		m_MapcontrollerArray = null;
		
		if(m_ArmyInfoPopup != null)
		{
			m_ArmyInfoPopup.Destroy();
			m_ArmyInfoPopup = null;
		}
		Tools.DeletePackedSprite(ref m_PsTrain);
		Tools.DeletePackedSprite(ref m_PsGold);
		Tools.DeletePackedSprite(ref m_PsWeather);
		Tools.DeletePackedSprite(ref m_PsIndian);
		Tools.DeletePackedSprite(ref m_PsMexican);
		Tools.DeletePackedSprite(ref m_SelectionSprite);
		m_ArmyGoldPopup = null;
		m_DatePopup = null;
		m_ShopPopup = null;
		m_TransitionPopup = null;
		m_MenuPopup = null;
		
		if(m_HLCountry.CtryList != null)
		{
			m_HLCountry.CtryList.Clear();
			m_HLCountry.CtryList = null;
		}
	}
	#endregion
	
	#region Help
	public void OnHelpPress()
	{
		// Callback after the help screen, also called directly when help is off. A new campaign
		// shows the intro text for its start year and waits in Map_Intro for OnInfoPopupPress;
		// otherwise a tempo starts.
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
		if (m_bIsStartGame == true)
		{
			GameSingleton.Instance.ShowInfoText(true, new DelegateOnInfoBtnPress(OnInfoPopupPress), "str_battle_intro_" + (1861 + gameCtxt.m_nStartDate).ToString(), true);
			GameSingleton.Instance.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
			m_MapState = MapState.Map_Intro;
		}
		else
		{
			m_MapState = MapState.Map_Tempo;
			m_TempoDeleteArmy.Clear();
		}
	}
	#endregion
	
	#region Controller
	public void InitController()
	{
		// Builds one controller per side, with index 0 and 1 matching the ARMY_SIDE casts. Any
		// mode other than Ctrl_IA gets a player controller, and only the AI controller is given
		// this MapSpec.
		m_MapcontrollerArray = new MapController[2];
		for(int i=0; i<2; i++)
		{
			ControllerMode cMod = GameSingleton.Instance.GetArmyController((ARMY_SIDE)i);
			switch(cMod)
			{
				case ControllerMode.Ctrl_IA:
					m_MapcontrollerArray[i] = new MapControllerIA();
					((MapControllerIA)(m_MapcontrollerArray[i])).SetMapSpec(this, (ARMY_SIDE)i); 
					break;
				case ControllerMode.Ctrl_P1:
				default:
					m_MapcontrollerArray[i] = new MapControllerPlayer();
					break;
			}
		}
	}
	#endregion
	
	public MapTurnStep GetTurnStep()
	{
		return m_TurnStep;
	}
	
	#region Load / Init
	
	public void UpdateFromLastScene()
	{
		// Chooses the turn step from the scene the map came from and applies the result stored in
		// GameContext. Start calls it, and so do ResolveBattle, ResolveFortAttack and
		// ResolveTrainAttack right after writing a random result.
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		ARMY_SIDE otherSide = ARMY_SIDE.AS_Neutral;
		// A debug launch is handled as an entry from the menu, so the turn starts fresh.
		if(gameCtxt.m_bIsDebugLaunch)
		{
			gameCtxt.m_bIsDebugLaunch = false;
			gameCtxt.m_FromScene = SceneFrom.From_Menu;
		}
		switch(gameCtxt.m_FromScene)
		{
			case SceneFrom.From_Menu:
				m_TurnStep = MapTurnStep.Step_Start;
				break;
			case SceneFrom.From_Options:
				m_TurnStep = MapTurnStep.Step_SelectArmy;
				break;
			case SceneFrom.From_Battle:
				m_TurnStep = MapTurnStep.Step_SelectArmy;
				// otherSide is the defender's side.
				otherSide = (gameCtxt.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
				ARMY_SIDE sideToConquest = ARMY_SIDE.AS_Neutral;
				switch(gameCtxt.m_BattleInfo.Br)
				{
					// Attacker lost: its army is removed. If the defender has no soldiers left, it
					// is removed too, and either way the country goes to the defender's side.
					case BattleResult.BR_Att_Defeat:
						PlaySfx(otherSide == ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
						// Checked before the attacker is deleted, because the deletion can shift
						// the defender's index.
						if(!CheckArmyAlive(gameCtxt.m_BattleInfo.nArmyIdDef))
							sideToConquest = otherSide;
						mapInfo.DeleteArmy(gameCtxt.m_BattleInfo.nArmyIdAtt);
						DeleteArmy(gameCtxt.m_BattleInfo.nArmyIdAtt, true);
						if(sideToConquest != ARMY_SIDE.AS_Neutral)
						{
							// The defender is looked up again by country, since removing the
							// attacker may have shifted its index.
							int nDef = mapInfo.GetArmyId(gameCtxt.m_BattleInfo.nMapId);
							mapInfo.DeleteArmy(nDef);
							DeleteArmy(nDef, true);
						}
						SetCountrySide(gameCtxt.m_BattleInfo.nMapId, otherSide);
						SetTransition(TransitionType.Trans_BattleLose);
						break;
						
					case BattleResult.BR_Def_Defeat:
						DefenderDefeated(gameCtxt, mapInfo);
						break;
						
					// Attacker retreats: its army walks back to its origin country without the
					// ally check, and the country stays with the defender.
					case BattleResult.BR_Att_Retreat:
						PlaySfx(otherSide == ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
						SetPlayingArmy(gameCtxt.m_BattleInfo.nArmyIdAtt);
						SetMove(GetCountry(gameCtxt.m_BattleInfo.nMapId), GetCountry(gameCtxt.m_BattleInfo.nMapIdFrom), false);
						SetCountrySide(gameCtxt.m_BattleInfo.nMapId, otherSide);
						SetTransition(TransitionType.Trans_BattleLose);
						break;
						
					// Defender retreats to a random neighbour its side owns. With none, it counts
					// as defeated. Otherwise the country passes to the attacker, and a queued fort
					// attack replaces the win transition.
					case BattleResult.BR_Def_Retreat:
						Country destCountry = GetRetreatCountry(gameCtxt.m_BattleInfo.nMapId, otherSide);
						if(destCountry == null)//no country where the retreat is possible
						{
							DefenderDefeated(gameCtxt, mapInfo);
						}
						else
						{
							PlaySfx(gameCtxt.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
							SetCountrySide(gameCtxt.m_BattleInfo.nMapId, gameCtxt.m_BattleInfo.AttackerSide);
							SetPlayingArmy(gameCtxt.m_BattleInfo.nArmyIdDef);
							SetMove(GetCountry(gameCtxt.m_BattleInfo.nMapId), destCountry, false);
							if(gameCtxt.m_BattleInfo.bIsFortAttackNext)
								m_bIsFortAttack = true;
							else
								SetTransition(TransitionType.Trans_BattleWin);
						}
						break;
						
					// Draw: both armies are removed. Deleting the attacker shifts later entries
					// down by one, so attacker 2 and defender 5 make the defender 4 before its
					// deletion.
					case BattleResult.BR_Draw:
						mapInfo.DeleteArmy(gameCtxt.m_BattleInfo.nArmyIdAtt);
						DeleteArmy(gameCtxt.m_BattleInfo.nArmyIdAtt, true);
						if(gameCtxt.m_BattleInfo.nArmyIdDef > gameCtxt.m_BattleInfo.nArmyIdAtt)
							gameCtxt.m_BattleInfo.nArmyIdDef --; //decal
						mapInfo.DeleteArmy(gameCtxt.m_BattleInfo.nArmyIdDef);
						DeleteArmy(gameCtxt.m_BattleInfo.nArmyIdDef, true);
						SetCountrySide(gameCtxt.m_BattleInfo.nMapId, otherSide);
						break;
						
					case BattleResult.BR_AttackFort:
						LaunchFortAttack(gameCtxt.m_BattleInfo.nArmyIdAtt, gameCtxt.m_BattleInfo.nMapId, gameCtxt.m_BattleInfo.nMapIdFrom);
						break;
				}
				break;
			// Fort results always return to army selection; the fort scene or completion scene
			// plays after the transition.
			case SceneFrom.From_Fort:
				m_TurnStep = MapTurnStep.Step_SelectArmy;
				otherSide = (gameCtxt.m_FortInfo.AttackerSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
				Debug.Log("#### return for fort attack : "+gameCtxt.m_FortInfo.Fr);
				switch(gameCtxt.m_FortInfo.Fr)
				{
					// Failed fort attack: the country goes back to the defending side and the
					// attacker walks back to its origin.
					case FortResult.FR_Att_Defeat:
						PlaySfx(m_TurnSide != ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
						SetCountrySide(gameCtxt.m_FortInfo.nMapId, otherSide);
						SetPlayingArmy(gameCtxt.m_FortInfo.nArmyIdAtt);
						SetMove(GetCountry(gameCtxt.m_FortInfo.nMapId), GetCountry(gameCtxt.m_FortInfo.nMapIdFrom), false);
						SetTransition(TransitionType.Trans_FortLose);
						m_SceneToPlayAfterTransition = Sce_Type.Sce_FortAttack;
						break;
						
					case FortResult.FR_Att_Complete:
						PlaySfx(m_TurnSide == ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
						SetCountrySide(gameCtxt.m_FortInfo.nMapId, m_TurnSide);
						SetTransition(TransitionType.Trans_FortWin);
						m_SceneToPlayAfterTransition = Sce_Type.Sce_FortComplete;
						break;
				}
				break;
			// Enters Map_Play directly. A failed ambush resumes the train from the attack point to
			// its planned end; a successful one shows the train at the attack point and flies its
			// gold to the robbing side.
			case SceneFrom.From_Train:
				m_MapState = MapState.Map_Play;
				switch(gameCtxt.m_TrainInfo.Tr)
				{
					case TrainResult.TR_Att_Defeat:
						PlaySfx(gameCtxt.m_TrainInfo.AttackerSide != ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
						//Resume train move
						m_TurnStep = MapTurnStep.Step_MoveTrain;
						PlayScene(Sce_Type.Sce_TrainMove, false);
						SetTrainSplineMove(gameCtxt.m_TrainInfo.fAttackTime, gameCtxt.m_TrainInfo.fDestTime, gameCtxt.m_TrainInfo.nRwId);
						break;
					case TrainResult.TR_Att_Complete:
						PlaySfx(gameCtxt.m_TrainInfo.AttackerSide == ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
						//Show train
						Vector3 trainPos = gameCtxt.m_TrainInfo.vAttackPoint;
						trainPos.y += MAP_TRAIN_OFFSET_Y;
						trainPos.z = MAP_TRAIN_Z;
						m_PsTrain.transform.localPosition = trainPos;
						m_PsTrain.gameObject.SetActiveRecursively(true);
						//Show money gain
						SetMoneyGain(gameCtxt.m_TrainInfo.AttackerSide);
						m_TurnStep = MapTurnStep.Step_MoneyGain;
						// The bank scene is shown for the robbing side, the opponent of the side
						// whose turn it is.
						m_ArmySideForScene = (m_TurnSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North);
						m_SceneToPlayAfterTransition = Sce_Type.Sce_BankOpen;
						m_SceneToFreeze = true;
						SetTransition(TransitionType.Trans_TrainRobed);
						break;
				}
				break;
		}
	}
	
	private void DefenderDefeated(GameContext gameCtxt, MapInfo mapInfo)
	{
		PlaySfx(gameCtxt.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? MapAudio.Aud_Victory : MapAudio.Aud_Defeat, false);
		mapInfo.DeleteArmy(gameCtxt.m_BattleInfo.nArmyIdDef);
		DeleteArmy(gameCtxt.m_BattleInfo.nArmyIdDef, true);
		if(gameCtxt.m_BattleInfo.bIsFortAttackNext)
		{
			if(gameCtxt.m_BattleInfo.nArmyIdAtt > gameCtxt.m_BattleInfo.nArmyIdDef)
				gameCtxt.m_BattleInfo.nArmyIdAtt --; //decal
			m_bIsFortAttack = true;
		}
		else
		{
			SetTransition(TransitionType.Trans_BattleWin);
			SetCountrySide(gameCtxt.m_BattleInfo.nMapId, gameCtxt.m_BattleInfo.AttackerSide);
		}
	}
	#endregion
	
	#region Update
	void Update () 
	{
		// Runs every frame, even when paused, so the ambiance comes back once a special sound
		// ends.
		UpdateSpecialSound();
		float time = Time.time;
		switch(m_MapState)
		{
			case MapState.Map_Intro:    
			case MapState.Map_help:		return;//Intro is running
			
			case MapState.Map_Tempo:	//tempo to show the army moving
			case MapState.Map_Transition:
				// The first frame of a tempo or transition only records its start time.
				if(m_TempoTime == -1)
				{
					m_TempoTime = time;
				}
				else
				{
					// After the game ends, the tempo waits END_TEMPO_TIME and loads the ending.
					// Switching to Map_Intro makes later frames return at once, so the scene is
					// loaded only once.
					if(m_bIsGameEnded)
					{
						if(time - m_TempoTime > END_TEMPO_TIME)
						{
							EndGame();
							m_MapState = MapState.Map_Intro; //to not relaunch
						}
						return;
					}
					// Transitions last 3 s and plain tempos 1 s.
					float waitTime = m_MapState == MapState.Map_Transition ? END_TEMPO_TIME : BACK_TEMPO_TIME;
					if(time - m_TempoTime > waitTime)
					{
						m_TempoTime = -1;
						if(m_MapState == MapState.Map_Transition && m_TransitionPopup != null)
						{
							m_TransitionPopup.ShowHide(false);
							// When the transition led into another scene or resolved one in place,
							// the rest of this branch is skipped.
							if(EventLaunchScene())	//if the TransitionPopup is a return from scenae player, then return immediatly
								return;
						}
						// Map_Play is set before the deferred deletions so DeleteArmy removes
						// those armies now instead of adding them again to the list being
						// iterated.
						m_MapState = MapState.Map_Play;
						// Restarting the clock stops an in-progress move from jumping ahead by the
						// time the tempo took.
						m_MoveInfo.fStartTime = time;
						// Buttons are enabled only during the army phase, and only for a human
						// side.
						if(m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove || m_TurnStep == MapTurnStep.Step_MoveArmy)
						{
							bool bIsIA = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
							EnableButtons(!bIsIA, true);
						}
						foreach(int nArmyId in m_TempoDeleteArmy)
						{
							Debug.Log("#### delete army in tempo");
							DeleteArmy(nArmyId, true);
						}
						m_TempoDeleteArmy.Clear();
						
						if(m_SceneToPlayAfterTransition != Sce_Type.Sce_Count)
						{
							PlayScene(m_SceneToPlayAfterTransition, m_SceneToFreeze);
							// The money slot is taken again once the bank scene is playing, since
							// the scene player supplies its position.
							if(m_TurnStep == MapTurnStep.Step_MoneyGain)
							{
								m_MoveInfo.vEnd = GetMoneyPosition(m_MoveInfo.nActualMoney);
							}
							m_SceneToPlayAfterTransition = Sce_Type.Sce_Count;
						}
						if(m_bPlayEventAfterTransition)
						{
							MapEvent[] eventArray = m_MapEvent.ToArray();
							eventArray[m_nActualEvent].Play(false);
							m_bPlayEventAfterTransition = false;
						}
						if(m_TurnStep == MapTurnStep.Step_MoveArmy)
						{
							PlaySfx(MapAudio.Aud_SelectNorth, false);
						}
					}
					else
					{
						if(m_MapState == MapState.Map_Transition && m_TransitionPopup != null)
							m_TransitionPopup.UpdateInTime();
					}
				}
				break;
			
			case MapState.Map_Play: 
				UpdateGamePlay();
				break;
			
			// Waits until the scene player stops or is absent. It then shows the queued
			// transition, launches a pending scene, or returns to play with a fresh move clock.
			case MapState.Map_Sce: //pause because scene player is playing
				if(m_ScenePlayer == null || !m_ScenePlayer.IsPlaying())
				{
					if(m_TransitionToPlayAfterScene != TransitionType.Trans_Count)
					{
						SetTransition(m_TransitionToPlayAfterScene);
						m_TransitionToPlayAfterScene = TransitionType.Trans_Count;
					}
					else if(!EventLaunchScene())
					{
						m_MoveInfo.fStartTime = time;
						m_MapState = MapState.Map_Play;
					}
				}
				break;
				
			case MapState.Map_Pause:	return;		//game in pause
		}
	}
	
	private void EndGame()
	{
		GameSingleton gameInst = GameSingleton.Instance;
		gameInst.LoadScene("Ending");
	}
	
	private bool EventLaunchScene()
	{
		// Acts on m_SceneToGoAfterTransition when a transition ends or a scene stops. With
		// mini-games on, it loads the Battle, FortCapture or TrainAttack scene. Otherwise it
		// clears the pending value, re-enables buttons for a human side, marks the attacker played
		// and resolves the fight at random here. Returns true when it took over the flow.
		GameSingleton gameInst = GameSingleton.Instance;
		GameContext gameCtxt = gameInst.gameContext;
		if(gameInst.GetMapInfo().IsMiniGamesPlay())
		{
			switch(m_SceneToGoAfterTransition)
			{
				case SceneFrom.From_Battle:
					gameInst.LoadScene("Battle");
					return true;
				case SceneFrom.From_Fort:
					gameInst.LoadScene("FortCapture");
					return true;
				case SceneFrom.From_Train:
					gameInst.LoadScene("TrainAttack");
					return true;
				default:
					return false;
			}
		}
		//All actions is done, just update map 
		SceneFrom sceneFrom = m_SceneToGoAfterTransition;
		m_SceneToGoAfterTransition = SceneFrom.From_Map;
		bool bIsIA = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
		EnableButtons(!bIsIA, true);
		switch(sceneFrom)
		{
			case SceneFrom.From_Battle:
				m_ArmyArray[gameCtxt.m_BattleInfo.nArmyIdAtt].PsAlreadyPlay.gameObject.SetActiveRecursively(true);
				ResolveBattle();
				return true;
			
			case SceneFrom.From_Fort:
				m_ArmyArray[gameCtxt.m_FortInfo.nArmyIdAtt].PsAlreadyPlay.gameObject.SetActiveRecursively(true);
				ResolveFortAttack();
				return true;
			
			case SceneFrom.From_Train:
				ResolveTrainAttack();
				return true;
		}
		return false;
	}
	
	private void UpdateGamePlay()
	{
		// Refreshes the hovered army and the blinking buttons, then runs the handler for the
		// current step; each handler advances m_TurnStep itself.
		UpdateArmyOverFly();
		BlinkButton();
		switch(m_TurnStep)
		{
			case MapTurnStep.Step_Start:
				m_TurnStep = MapTurnStep.Step_SelectTrain;
				break;
				
			case MapTurnStep.Step_SelectTrain:
				SelectTrain();
				break;
				
			case MapTurnStep.Step_MoveTrain:
				MoveTrain();
				break;
				
			case MapTurnStep.Step_MoneyGain:
				GainMoney();
				break;
				
			case MapTurnStep.Step_SelectArmy:
				// Army selection waits while the shop is open or a fort attack is queued. A human
				// closes the shop by tapping outside it.
				if(!m_ShopPopup.IsOpen())
				{
					if(!m_bIsFortAttack)
						SelectArmy();
				}
				else
				{
					if(m_MapcontrollerArray[(int)m_TurnSide].IsIA())
						//if the IA is playing force it to close the shop 
						m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
					else
						CheckIfCloseShop();
				}
				break;
				
			case MapTurnStep.Step_SelectMove:
				if(!m_ShopPopup.IsOpen())
				{
					SelectMove();
				}
				else
				{
					if(m_MapcontrollerArray[(int)m_TurnSide].IsIA())
						//if the IA is playing force it to close the shop 
						m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
					else
						CheckIfCloseShop();
				}
				break;
				
			case MapTurnStep.Step_MoveArmy:
				MoveArmy();
				break;
				
			case MapTurnStep.Step_SelectWeather:
				SelectWeather();
				break;
				
			case MapTurnStep.Step_MoveWeather:
				MoveWeather();
				break;
				
			case MapTurnStep.Step_MapEvent:
				PlayEvent();
				break;
				
			case MapTurnStep.Step_EndTurn:
				EndTurn();
				break;
			case MapTurnStep.Step_AnimPlaying:
				break;
		}
	}
	#endregion
	
	#region Train
	private void SelectTrain()
	{
		// Runs the turn's train. A railway qualifies when both its end countries belong to the
		// side to play, and railways with no enemy army on them are preferred. Otherwise one with
		// an enemy is taken, and the ride ends in an ambush. If no railway qualifies or the train
		// already ran this turn, play moves straight to army selection.
		m_MoveInfo.bIsEnable = false;
		m_TurnStep = MapTurnStep.Step_MoveTrain;
		int i=0;
		bool bHaveOwn = false;
		List<int> freeList = new List<int>();
		List<int> atkList = new List<int>();
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		foreach(RailWay rw in m_RailWayList)
		{
			Country country = GetCountry(rw.CountryIdArray[0]);
			Country countryEnd = GetCountry(rw.CountryIdArray[rw.CountryIdArray.Length -1]);
			if(country.m_Infos.m_ArmySide == m_TurnSide && countryEnd.m_Infos.m_ArmySide == m_TurnSide)
			{
				bHaveOwn = true;
				if(IsTrainAttack(rw))
				{
					atkList.Add(i);
				}
				else
				{
					freeList.Add(i);
				}
			}
			i++;
		}
		if(bHaveOwn && !mapInfo.bIsTrainMove)
		{
			int[] freeArray = freeList.ToArray();
			int[] atkArray = atkList.ToArray();
			i = -1;
			RailWay[] rwArray = m_RailWayList.ToArray();
			if(freeArray.Length != 0)
			{
				i = freeArray[UnityEngine.Random.Range(0, freeArray.Length)];
			}
			else
			{
				i = atkArray[UnityEngine.Random.Range(0, atkArray.Length)];
			}
			RailWay rw = rwArray[i];
			// Random direction: reverse runs the spline from 1 back to 0.
			bool bReverse = UnityEngine.Random.Range(0, 2) == 0;
			// Must precede ComputeTrainAttack, which reads the rail id and spline end stored here.
			SetTrainSplineMove(bReverse ? 1 : 0, bReverse ? 0 : 1, i);
			
			ComputeTrainAttack(rw, bReverse);
			SetTransition(TransitionType.Trans_Train);
			m_SceneToPlayAfterTransition = Sce_Type.Sce_TrainMove;
			// The train scene does not freeze the map, so the train keeps moving while it plays.
			m_SceneToFreeze = false;
		}
		else
		{
			SetTransition(TransitionType.Trans_Move);
			m_TurnStep = MapTurnStep.Step_SelectArmy;
			mapInfo.bIsTrainMove = true;
		}
	}
	
	private bool HasTrain(ARMY_SIDE As)
	{
		// True when the side owns both ends of at least one railway.
		foreach(RailWay rw in m_RailWayList)
		{
			Country country = GetCountry(rw.CountryIdArray[0]);
			Country countryEnd = GetCountry(rw.CountryIdArray[rw.CountryIdArray.Length -1]);
			if(country.m_Infos.m_ArmySide == As && countryEnd.m_Infos.m_ArmySide == As)
			{
				return true;
			}
		}
		return false;
	}
	
	private void SetTrainMove(Vector2 vStart, Vector2 vEnd)
	{
		// Straight-line form of SetTrainSplineMove: places and shows the train at vStart and times
		// the move at TRAINSPEED.
		float fTime = Time.time;
		m_MoveInfo.vStart = vStart;
		m_MoveInfo.vEnd = vEnd;
		m_MoveInfo.fStartTime = fTime;
		m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / TRAINSPEED;
		m_MoveInfo.bIsEnable = true;
		Vector3 vMove = m_MoveInfo.vStart;
		vMove.y += MAP_TRAIN_OFFSET_Y;
		vMove.z = MAP_TRAIN_Z;
		m_PsTrain.transform.localPosition = vMove;
		m_PsTrain.gameObject.SetActiveRecursively(true);
	}
	
	private void SetTrainSplineMove(float fStart, float fEnd, int nRailId)
	{
		// Without a spline for nRailId, the previous vStart and vEnd are kept. Duration uses the
		// straight-line distance between the endpoints, so ends 400 units apart give 2 s whatever
		// the track's shape.
		float fTime = Time.time;
		if(m_RWSplineArray != null && m_RWSplineArray[nRailId] != null)
		{
			m_MoveInfo.vStart = m_RWSplineArray[nRailId].GetPositionAtTime(fStart);
			m_MoveInfo.vEnd = m_RWSplineArray[nRailId].GetPositionAtTime(fEnd);
			m_MoveInfo.fSplineStart = fStart;
			m_MoveInfo.fSplineEnd = fEnd;
			m_MoveInfo.nRwId = nRailId;
			m_MoveInfo.bIsReverse = fStart > fEnd;
		}
		m_MoveInfo.fStartTime = fTime;
		m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / TRAINSPEED;
		m_MoveInfo.bIsEnable = true;
		Vector3 trainPos = m_MoveInfo.vStart;
		trainPos.y += MAP_TRAIN_OFFSET_Y;
		trainPos.z = MAP_TRAIN_Z;
		m_PsTrain.transform.localPosition = trainPos;
		Vector3 trainScale = Vector3.one;
		// An x scale of -1 mirrors the sprite when it runs backwards.
		trainScale.x = m_MoveInfo.bIsReverse ? -1 : 1;
		m_PsTrain.transform.localScale = trainScale;
		m_PsTrain.gameObject.SetActiveRecursively(true);
		PlaySfx(MapAudio.Aud_TrainMove, true);
	}
	
	private void ComputeTrainAttack(RailWay Rw, bool bReverse)
	{
		// Walks the railway's countries in travel order, back to front when reversed, and stops at
		// the first one holding an enemy army. The full run is saved in m_TrainInfo so a failed
		// ambush can resume it, while the current move is cut at that country's m_fRailWayTime and
		// retimed. Example: countries 3, 7 and 9 run in reverse with an enemy on 7 stop at 7's
		// time.
		ARMY_SIDE otherSide = (m_TurnSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
		m_MoveInfo.nDestinationInfoMask = 0;
		for(int i=0; i<Rw.CountryIdArray.Length; i++)
		{
			int idx = bReverse ? (Rw.CountryIdArray.Length - 1) - i : i;
			if(gameInfo.GetArmyOnMapId(Rw.CountryIdArray[idx]) == otherSide)
			{
				Country country = GetCountry(Rw.CountryIdArray[idx]);
				gameCtxt.m_TrainInfo.AttackerSide = otherSide;
				gameCtxt.m_TrainInfo.vDestPoint = m_MoveInfo.vEnd;
				gameCtxt.m_TrainInfo.nRwId = m_MoveInfo.nRwId;
				gameCtxt.m_TrainInfo.fAttackTime = country.m_Infos.m_fRailWayTime;
				gameCtxt.m_TrainInfo.fDestTime = m_MoveInfo.fSplineEnd;
				if(m_RWSplineArray != null && m_RWSplineArray[m_MoveInfo.nRwId] != null)
				{
					m_MoveInfo.vEnd = m_RWSplineArray[m_MoveInfo.nRwId].GetPositionAtTime(country.m_Infos.m_fRailWayTime);
					m_MoveInfo.fSplineEnd = country.m_Infos.m_fRailWayTime;
				}
				m_MoveInfo.nDestinationInfoMask = 1;
				m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / TRAINSPEED;
				break;
			}
		}
	}
	
	private bool IsTrainAttack(RailWay Rw)
	{
		// True when any country on the railway holds an army of the side not playing; it also
		// resets the destination mask.
		ARMY_SIDE otherSide = (m_TurnSide == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
		m_MoveInfo.nDestinationInfoMask = 0;
		for(int i=0; i<Rw.CountryIdArray.Length; i++)
		{
			if(gameInfo.GetArmyOnMapId(Rw.CountryIdArray[i]) == otherSide)
			{
				return true;
			}
		}
		return false;
	}
	
	public int GetRailStationCount(ARMY_SIDE As)
	{
		// Counts distinct railway end countries the side owns; a station shared by several
		// railways counts once. Example: owned railways A–B and A–C give 3.
		int nCount = 0;
		List<int> idList = new List<int>();
		foreach(RailWay rw in m_RailWayList)
		{
			Country country = GetCountry(rw.CountryIdArray[0]);
			Country countryEnd = GetCountry(rw.CountryIdArray[rw.CountryIdArray.Length -1]);
			if(idList.IndexOf(country.m_Infos.m_nId) == -1)
			{
				idList.Add(country.m_Infos.m_nId);
				if(country.m_Infos.m_ArmySide == As)
					nCount++;
			}
			if(idList.IndexOf(countryEnd.m_Infos.m_nId) == -1)
			{
				idList.Add(countryEnd.m_Infos.m_nId);
				if(countryEnd.m_Infos.m_ArmySide == As)
					nCount++;
			}
		}
		return nCount;
	}
	
	private bool IsRailSation(int nMapId, ARMY_SIDE As)
	{
		// With a side given, true only for a railway end owned by the other, non-neutral side.
		// With AS_Neutral, true for any railway end.
		Country country = GetCountry(nMapId);
		if(As != ARMY_SIDE.AS_Neutral)
		{
			if(country.m_Infos.m_ArmySide == ARMY_SIDE.AS_Neutral || country.m_Infos.m_ArmySide == As)
				return false;
		}
		foreach(RailWay rw in m_RailWayList)
		{
			if(nMapId == rw.CountryIdArray[0] || nMapId == rw.CountryIdArray[rw.CountryIdArray.Length -1])
			{
				return true;
			}
		}
		return false;
	}
	
	private void MoveTrain()
	{
		bool bIsMoveDone = !m_MoveInfo.bIsEnable;
		float fTime = Time.time;
		if(m_MoveInfo.bIsEnable)
		{
			// Mathf.Min clamps to exactly 1, so the arrival test below still fires after a late
			// frame.
			float fT = Mathf.Min(1, (fTime - m_MoveInfo.fStartTime) / m_MoveInfo.fTotalTime);
			Vector3 vPos = m_MoveInfo.vStart + fT * (m_MoveInfo.vEnd - m_MoveInfo.vStart);
			if(m_RWSplineArray != null && m_RWSplineArray[m_MoveInfo.nRwId] != null)
			{
				// The spline parameter follows the same fraction: start 1, end 0 and fT 0.25 give
				// 0.75.
				float fPosInSpline = m_MoveInfo.fSplineStart + (m_MoveInfo.fSplineEnd - m_MoveInfo.fSplineStart) * fT;
				vPos = m_RWSplineArray[m_MoveInfo.nRwId].GetPositionAtTime(fPosInSpline);
			}
			vPos.y += MAP_TRAIN_OFFSET_Y;
			vPos.z = MAP_TRAIN_Z;
			m_PsTrain.transform.localPosition = vPos;
			if(fT == 1)
			{
				// Mask 0 means the run is complete and gold is collected. Otherwise the ambush
				// scene freezes the map and LaunchTrainAttack queues the train-attack transition
				// for when it stops.
				if(m_MoveInfo.nDestinationInfoMask == 0)
				{
					StopScene();
					StopSfx();
					PlaySfx(MapAudio.Aud_TrainStop, false);
					SetMoneyGain(m_TurnSide);
					bIsMoveDone = true;
				}
				else
				{
					StopScene();
					StopSfx();
					PlayScene(Sce_Type.Sce_TrainAttack, true);
					LaunchTrainAttack();
				}
			}
		}
		// Reached on a completed run, or at once when no move was set up. It queues the bank scene
		// after the gain transition and marks the train as used this turn.
		if(bIsMoveDone)
		{
			m_SceneToPlayAfterTransition = Sce_Type.Sce_BankOpen;
			m_SceneToFreeze = true;
			SetTransition(TransitionType.Trans_TrainGain);
			m_TurnStep = MapTurnStep.Step_MoneyGain;
			MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
			gameInfo.bIsTrainMove = true;
		}
	}
	
	private void SetMoneyGain(ARMY_SIDE As)
	{
		// Sets up the gold-bag flight from the train to the money slot, with one bag per station
		// the side to play owns. GainMoney flies the bags one after another, and the bag sprite
		// stays hidden until then.
		float fTime = Time.time;
		m_MoveInfo.nActualMoney = GameSingleton.Instance.GetArmyMoney(As);
		m_MoveInfo.nTotalGoldBag = GetRailStationCount(m_TurnSide);
		m_MoveInfo.nActualGoldBag = 0;
		m_MoveInfo.vStart = m_PsTrain.transform.localPosition;
		m_MoveInfo.vEnd = GetMoneyPosition(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag);
		m_MoveInfo.fStartTime = fTime;
		m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / GOLDSPEED;
		m_MoveInfo.GoldSide = As;
		m_MoveInfo.bIsEnable = true;
		Vector3 vTmp = m_MoveInfo.vStart;
		vTmp.z = 5;
		m_PsGold.transform.localPosition = vTmp;
		m_PsGold.gameObject.SetActiveRecursively(false);
	}
	#endregion
	
	private void EndTurn()
	{
		// Hands the turn to the other side and clears its played markers. The date advances only
		// when play returns to the North, so one date covers a North and a South turn. Train use
		// is reset and the game saved.
		GameSingleton gameInst = GameSingleton.Instance;
		m_TurnSide = m_TurnSide == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		gameInst.saveData.SetTurnSide(m_TurnSide);
		foreach(ArmyObject armyObj in m_ArmyArray)
		{
			if(armyObj.PsAlreadyPlay != null)
				armyObj.PsAlreadyPlay.gameObject.SetActiveRecursively(false);
		}
		if(m_TurnSide == ARMY_SIDE.AS_North)
		{
			gameInst.SetDate(gameInst.GetDate() + 1);
			UpdateDate(false);
		}
		m_DatePopup.SetTurn(m_TurnSide);
		m_TurnStep = MapTurnStep.Step_Start;
		if(m_ShopPopup != null)
		{ 
			// after the end of each turn I update the costs in the card.
			m_ShopPopup.UpdateItemList();
		}
		//self init train turn
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
		gameInfo.bIsTrainMove = false;
		GameSingleton.Instance.Save();
	}
	
	private void UpdateDate(bool bIsInit)
	{
		if(m_DatePopup != null)
		{
			int date = GameSingleton.Instance.GetDate();
			m_DatePopup.SetDate(date);
			if(!bIsInit)
				m_DatePopup.SetDateAnim();
		}
	}
	
	#region Weather
	private void SelectWeather()
	{
		// Moves the weather to a random neighbour of its current country.
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();	
		if(gameInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather))
		{
			Country countryFrom = GetCountry(gameInfo.nMeteoMapId);
			int nNeighbourgIndex = UnityEngine.Random.Range(0, countryFrom.m_Infos.m_nNeighbourgArray.Length);
			Country countryTo = GetCountry(countryFrom.m_Infos.m_nNeighbourgArray[nNeighbourgIndex]);
			// vStart and vEnd are Vector2, so the z given here is dropped; MoveWeather sets the
			// depth itself.
			m_MoveInfo.vStart = new Vector3(countryFrom.m_Infos.m_vPivot.x, countryFrom.m_Infos.m_vPivot.y, -120f);
			m_MoveInfo.vEnd = new Vector3(countryTo.m_Infos.m_vPivot.x, countryTo.m_Infos.m_vPivot.y, -120f);
			m_MoveInfo.fStartTime = Time.time;
			m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / WEATHERSPEED;
			m_MoveInfo.bIsEnable = true;
			m_MoveInfo.nTargetMapId = countryTo.m_Infos.m_nId;
			m_TurnStep = MapTurnStep.Step_MoveWeather;
			PlaySfx(MapAudio.Aud_CloudRain, true);
			// An umbrella-triggered move plays without the weather transition.
			if(!m_bIsWeatherInPlayerTurn)
				SetTransition(TransitionType.Trans_Weather);
		}
		else
		{
			// With weather off, the South's turn goes on to map events and the North's turn ends,
			// as after a weather move.
			if(m_TurnSide == ARMY_SIDE.AS_South)
			{
				m_TurnStep = MapTurnStep.Step_MapEvent;
			}
			else
			{
				m_TurnStep = MapTurnStep.Step_EndTurn;
			}
		}
	}
	
	private void MoveWeather()
	{
		bool bIsMoveDone = !m_MoveInfo.bIsEnable;
		float fTime = Time.time;
		if(m_MoveInfo.bIsEnable)
		{
			float fT = Mathf.Min(1, (fTime - m_MoveInfo.fStartTime) / m_MoveInfo.fTotalTime);
			Vector3 vPos = m_MoveInfo.vStart + fT * (m_MoveInfo.vEnd - m_MoveInfo.vStart);
			vPos.y += MAP_WEATHER_OFFSET_Y;
			vPos.z = MAP_WEATHER_Z;
			m_PsWeather.transform.localPosition = vPos;
			if(fT == 1)
			{
				bIsMoveDone = true;
				m_MoveInfo.bIsEnable = false;
				GameSingleton.Instance.SetWeatherMapId(m_MoveInfo.nTargetMapId);
			}
		}
		if(bIsMoveDone)
		{
			StopSfx();
			MapArmyInfo armyInfo = GetArmyByCountry(m_MoveInfo.nTargetMapId);
			// If an army stands where the weather lands and its side can spend an umbrella bonus,
			// the bonus is used and the weather moves again from there.
			if( armyInfo.nId != -1
				&& GameSingleton.Instance.AddBonus(armyInfo.AInfo.nSide, ShopItemList.SI_Umbrella, -1))
			{
				m_ArmyGoldPopup.UseBonus((int)armyInfo.AInfo.nSide, ShopItemList.SI_Umbrella);
				m_TurnStep = MapTurnStep.Step_SelectWeather;
				PlaySfx(MapAudio.Aud_Bonus_04, false);
				return;
			}
			// An umbrella move returns to the same player's army selection.
			if(m_bIsWeatherInPlayerTurn)
			{
				m_bIsWeatherInPlayerTurn = false;
				m_TurnStep = MapTurnStep.Step_SelectArmy;
				m_HLCountry.bIsEnable = false;
			}
			else
			{
				if(m_TurnSide == ARMY_SIDE.AS_South)
				{
					m_TurnStep = MapTurnStep.Step_MapEvent;
				}
				else
				{
					m_TurnStep = MapTurnStep.Step_EndTurn;
				}
			}
		}
	}
	#endregion
	
	#region Army
	private void MoveArmy()
	{
		bool bIsMoveDone = !m_MoveInfo.bIsEnable;
		float fTime = Time.time;
		if(m_MoveInfo.bIsEnable)
		{
			float fT = Mathf.Min(1, (fTime - m_MoveInfo.fStartTime) / m_MoveInfo.fTotalTime);
			Vector3 vPos = m_MoveInfo.vStart + fT * (m_MoveInfo.vEnd - m_MoveInfo.vStart);
			vPos.z = MAP_ARMY_Z;
			m_ArmyArray[m_PlayingArmy.nId].Ps.transform.localPosition = vPos;
			if(fT == 1)
			{
				bIsMoveDone = true;
				bool bIsDestinationFriend = (m_MoveInfo.nDestinationInfoMask & DestAllyArmyPresent) != 0;
				bool bIsRailAttack = (m_MoveInfo.nDestinationInfoMask & DestOpponentRailStation) != 0;
				bool bIsArmyAttack = (m_MoveInfo.nDestinationInfoMask & DestOpponentArmyPresent) != 0;
				// The origin country is kept for the battle or fort record, as UpdateMapArmy may
				// change the army's country.
				int nBackupMapArmyId = m_PlayingArmy.AInfo.nMapId;
				// UpdateMapArmy writes the new position and may change the army's index through
				// ref. It returns an index to drop after a merge or elimination, or -1.
				int nArmyFusion = GameSingleton.Instance.saveData.UpdateMapArmy(ref m_PlayingArmy.nId, m_MoveInfo.nTargetMapId, bIsDestinationFriend);
				int nArmyNewId = m_PlayingArmy.nId;
				bool bIsTurnArmy = m_PlayingArmy.AInfo.nSide == m_TurnSide;
				// Without a fight, the mover takes the country at once; a plain move onto a
				// country without an ally marks the army as played.
				if(!bIsRailAttack && !bIsArmyAttack)
				{
					SetCountrySide(m_MoveInfo.nTargetMapId, m_PlayingArmy.AInfo.nSide);
					if(!bIsDestinationFriend && bIsTurnArmy && m_ArmyArray[nArmyNewId].PsAlreadyPlay != null)
					{
						m_ArmyArray[nArmyNewId].PsAlreadyPlay.gameObject.SetActiveRecursively(true);
					}
				}
				//Backup army is delete because fusion or eliminated army - only when moved army had not count been decreased
				if(nArmyFusion != -1)
					DeleteArmy(nArmyFusion, false);
				if(bIsDestinationFriend)
				{
				//moved army need size anim after fusion
					PlayArmySizeAnim(nArmyNewId);
					if(bIsTurnArmy && m_ArmyArray[nArmyNewId].PsAlreadyPlay != null)
					{
						m_ArmyArray[nArmyNewId].PsAlreadyPlay.gameObject.SetActiveRecursively(true);
					}
				}
				// An enemy army means battle, with the fort flag passed on when the country is
				// also an enemy station. A station without an army goes straight to the fort
				// attack.
				if(bIsArmyAttack)
				{
					LaunchBattle(m_PlayingArmy.nId, m_MoveInfo.nTargetMapId, bIsRailAttack, nBackupMapArmyId);
				}
				else if(bIsRailAttack && LaunchFortAttack(m_PlayingArmy.nId, m_MoveInfo.nTargetMapId, nBackupMapArmyId))
				{
					return;
				}
				// A fort attack queued by a defender's retreat starts once that retreat move
				// arrives.
				if(m_bIsFortAttack == true)
				{
					GameContext gameCtxt = GameSingleton.Instance.gameContext;
					int nArmyID = GetArmyOnFortAttack(gameCtxt.m_BattleInfo.nMapId, gameCtxt.m_BattleInfo.AttackerSide, gameCtxt.m_BattleInfo.nArmyIdAtt);
					m_bIsFortAttack = false;
					LaunchFortAttack(nArmyID, gameCtxt.m_BattleInfo.nMapId, gameCtxt.m_BattleInfo.nMapIdFrom);
				}
			}
		}
		if(bIsMoveDone)
		{
			m_TurnStep = MapTurnStep.Step_SelectArmy;
		}
	}
	
	void DeleteArmy(int nDeleteArmy, bool bPlayDeleteAnim)
	{
		// During a tempo, the removal is deferred to m_TempoDeleteArmy and done by Update when the
		// tempo ends.
		if(m_MapState == MapState.Map_Tempo)
		{
			m_TempoDeleteArmy.Add(nDeleteArmy);
			return;
		}

		Debug.Log("#### DeleteArmy : "+nDeleteArmy+" ## "+bPlayDeleteAnim);
		int nCount = m_ArmyArray.Length -1;
		if(bPlayDeleteAnim)
		{
			// With the animation, the sprite is pushed 100 units toward the camera and destroyed
			// by OnArmyAnimEvent when the death animation ends; without it, the sprite is
			// destroyed now.
			m_ArmyArray[nDeleteArmy].Ps.transform.Translate(new Vector3(0, 0, -100));
			m_ArmyArray[nDeleteArmy].Ps.PlayAnim((int)ARMY_ANIM.Anim_Died);
			PlaySfx(MapAudio.Aud_DeathUnit, false);
		}
		else
			Destroy(m_ArmyArray[nDeleteArmy].Ps.gameObject);
		// Later entries shift down to keep indices aligned with the saved armies: deleting 1 of 4
		// moves 2 to 1 and 3 to 2, leaving 3.
		for(int i=nDeleteArmy; i<nCount; i++)
			m_ArmyArray[i] = m_ArmyArray[i+1];
		Array.Resize(ref m_ArmyArray, nCount);
		// Hovered and playing references are cleared because their indices may no longer be valid.
		m_OverflyAInfo.AInfo = null;
		m_OverflyAInfo.nId = -1;
		m_PlayingArmy.AInfo = null;
		m_PlayingArmy.nId = -1;
	}

	bool CheckArmyAlive(int nId)
	{
		// True while the saved army at nId still has soldiers.
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();	
		if(gameInfo.ArmyArray[nId].GetSoldiersCount() == 0)
		{
			return false;
		}
		return true;
	}
	
	void AddArmy(int nMapId, ARMY_SIDE As)
	{
		// Adds the army to the saved data and a sprite at the same last index.
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();	
		gameInfo.AddArmy(nMapId, As);
		int nCount = m_ArmyArray.Length +1;
		Array.Resize(ref m_ArmyArray, nCount);
		InstantiateArmy(nCount-1, gameInfo);
	}
	
	void InstantiateArmy(int nId, MapInfo map)
	{
		// Builds the sprite for saved army nId with its side's prefab, places it at its country's
		// pivot and sets its played marker and size animation.
		m_ArmyArray[nId] = new ArmyObject();
		if(map.ArmyArray[nId].nSide == ARMY_SIDE.AS_North)
			m_ArmyArray[nId].Ps = Instantiate(NorthArmyPrefab) as PackedSprite;
		else
			m_ArmyArray[nId].Ps = Instantiate(SouthArmyPrefab) as PackedSprite;
		m_ArmyArray[nId].Ps.transform.parent = MainCamera.transform;
		m_ArmyArray[nId].Ps.transform.localScale = Vector3.one;
		m_ArmyArray[nId].Ps.SetAnimCompleteDelegate(OnArmyAnimEvent);
		Country country = GetCountry(map.ArmyArray[nId].nMapId);
		Vector3 pos = country.m_Infos.m_vPivot;
		// Depth offset uses the value of WEATHERSPEED, 100.
		pos.z -= WEATHERSPEED;
		m_ArmyArray[nId].Ps.gameObject.transform.localPosition = pos;
		InitAlreadyPlayPs(nId);
		PlayArmySizeAnim(nId);
	}
	#endregion
	
	
	#region Gold
	private void GainMoney()
	{
		bool bIsMoveDone = !m_MoveInfo.bIsEnable;
		float fTime = Time.time;
		if(m_MoveInfo.bIsEnable)
		{
			// Each bag flies from the train to the next money slot. On arrival, 1 gold is credited
			// and the next bag aims at slot nActualMoney plus nActualGoldBag, so with 3 stations
			// three bags arrive and 3 gold is added one at a time.
			float fT = Mathf.Min(1, (fTime - m_MoveInfo.fStartTime) / m_MoveInfo.fTotalTime);
			Vector3 vPos = m_MoveInfo.vStart + fT * (m_MoveInfo.vEnd - m_MoveInfo.vStart);
			vPos.z = 5; //on top
			m_PsGold.transform.localPosition = vPos;
			m_PsGold.gameObject.SetActiveRecursively(true);
			if(fT == 1)
			{
				PlaySfx(MapAudio.Aud_TrainMoney, false);
				GameSingleton gameInst = GameSingleton.Instance;
				gameInst.GainArmyMoney(m_MoveInfo.GoldSide, 1);
				UpdateGoldInfo();
				if(m_ScenePlayer != null)
				{
					m_ScenePlayer.AddMoney(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag);
				}
				m_MoveInfo.nActualGoldBag ++;
				if(m_MoveInfo.nActualGoldBag >= m_MoveInfo.nTotalGoldBag)
				{
					bIsMoveDone = true;
					m_PsGold.gameObject.SetActiveRecursively(false);
					m_PsTrain.gameObject.SetActiveRecursively(false);
				}
				else
				{
					m_MoveInfo.fStartTime = fTime;
					m_MoveInfo.vEnd = GetMoneyPosition(m_MoveInfo.nActualMoney + m_MoveInfo.nActualGoldBag);
				}
			}
		}
		// After the last bag, the bank-close scene plays and the move transition follows it.
		if(bIsMoveDone)
		{
			m_TurnStep = MapTurnStep.Step_SelectArmy;
			m_TransitionToPlayAfterScene = TransitionType.Trans_Move;
			PlayScene(Sce_Type.Sce_BankClose, true);
		}
	}
	#endregion
	
	
	#region SelectArmy
	
	private void SelectArmy()
	{
		float fTime = Time.time;
		if(!m_HLCountry.bIsEnable)
		{
			// The highlight list is rebuilt whenever it is off, for instance after each move. An
			// empty list means no army is left to play, so a human's skip button starts blinking.
			if(InitArmyCountryList())
			{
				m_HLCountry.bIsEnable = true;
				m_HLCountry.fStartTime = fTime;
			}
			else
			{
				if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA())
				{
					AddBlinkButton(m_SkipButton);
				}
			}
		}
		UpdateCountryBlink(fTime);
		
		bool bIsPressed = false;
		if(m_MapcontrollerArray[(int)m_TurnSide] != null)
		{
			bIsPressed = m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
			if(m_MapcontrollerArray[(int)m_TurnSide].IsIA())
				UpdateArmyOverFly();
		}
		if(bIsPressed)
		{
			// A tap on an army sprite wins; otherwise the army in a tapped highlighted country is
			// taken. Only an unplayed army of the side to play can be selected.
			if(m_OverflyAInfo.AInfo == null)
			{
				Vector2 vInputPos = Vector2.zero;
				if(m_MapcontrollerArray[(int)m_TurnSide] != null)
					vInputPos = m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition();
				Country country = GetCountryByPos(vInputPos);
				if(country != null && m_HLCountry.CtryList.Contains(country))
				{
					m_OverflyAInfo = GetArmyByCountry(country.m_Infos.m_nId);
				}
			}
			if(m_OverflyAInfo.AInfo != null && m_OverflyAInfo.AInfo.nSide == m_TurnSide && !m_OverflyAInfo.AInfo.bAlreadyPlay)
			{
				SetPlayingArmySelected();
			}
		}
	}
	
	private void SetPlayingArmySelected()
	{
		PlaySfx((m_TurnSide == ARMY_SIDE.AS_North) ? MapAudio.Aud_SelectNorth : MapAudio.Aud_SelectSouth, false);
		m_PlayingArmy.AInfo = m_OverflyAInfo.AInfo;
		m_PlayingArmy.nId = m_OverflyAInfo.nId;
		HideAllCountry();
		m_TurnStep = MapTurnStep.Step_SelectMove;
		SetArmySelected(true, m_PlayingArmy.nId);		
	}
	
	private void SetArmySelected(bool bIsSelect, int nId)
	{
		// The info popup shows m_OverflyAInfo, the army that led to the selection, and appears
		// only for a human side.
		bool bShow = m_OverflyAInfo.AInfo != null;
		if(m_SelectionSprite != null)
		{
			if(bIsSelect)
			{
				Vector3 vPos = m_ArmyArray[nId].Ps.transform.localPosition;
				vPos.z = 8000;
				vPos.x += SELECTION_OFFSET_X;
				vPos.y += SELECTION_OFFSET_Y;
				m_SelectionSprite.gameObject.transform.localPosition = vPos;
			}
			m_SelectionSprite.gameObject.SetActiveRecursively(bIsSelect);	
		}
		if(m_ArmyInfoPopup != null && !m_MapcontrollerArray[(int)m_TurnSide].IsIA())
		{
			m_ArmyInfoPopup.ShowHide(bIsSelect && bShow);
			if(bIsSelect && bShow)
			{
				m_ArmyInfoPopup.SetInfo(m_OverflyAInfo.AInfo, GetCountry(m_OverflyAInfo.AInfo.nMapId));
			}
		}
	}
	
	private void UpdateCountryBlink(float fTime)
	{
		// Alpha pulses with each BLINKTIME period. At the start of a period the cosine argument is
		// -1 and alpha is about 0.54; a quarter second in, the argument is 0 and alpha is 1.
		float fValue = Mathf.Max(0.1f, Mathf.Cos(-1.0f + 2.0f * ((fTime - m_HLCountry.fStartTime) % BLINKTIME) / BLINKTIME));
		foreach(Country country in m_HLCountry.CtryList)
		{
			Color color = country.m_Sprite.color;
			country.m_Sprite.SetColor(new Color(color.r, color.g, color.b, fValue));
		}
	}
	#endregion
	
	#region SelectMove
	private void SelectMove()
	{
		float fTime = Time.time;
		// When no neighbour list can be built because no army is selected, play falls back to army
		// selection.
		if(!m_HLCountry.bIsEnable)
		{
			if(InitMoveCountryList())
			{
				m_HLCountry.bIsEnable = true;
				m_HLCountry.fStartTime = fTime;
			}
			else
			{
				m_TurnStep = MapTurnStep.Step_SelectArmy;
				return;
			}
		}
		UpdateCountryBlink(fTime);
		
		bool bIsPressed = false;
		if(m_MapcontrollerArray[(int)m_TurnSide] != null)
		{
			bIsPressed = m_MapcontrollerArray[(int)m_TurnSide].IsActionPress();
		}
		if(bIsPressed)
		{
			Vector2 vInputPos = Vector2.zero;
			if(m_MapcontrollerArray[(int)m_TurnSide] != null)
				vInputPos = m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition();
			Country country = GetCountryByPos(vInputPos);
			if(country != null)
			{
				if(m_HLCountry.CtryList.Contains(country))
				{
					PlaySfx((m_TurnSide == ARMY_SIDE.AS_North) ? 
						MapAudio.Aud_SelectNorth : MapAudio.Aud_SelectSouth, false);
					// New-unit mode places the army on the tapped country and returns to army
					// selection.
					if(m_bIsForNewUnit)
					{
						m_bIsForNewUnit = false;
						m_HLCountry.bIsEnable = false;
						HideAllCountry();
						m_TurnStep = MapTurnStep.Step_SelectArmy;
						AddArmy(country.m_Infos.m_nId, m_TurnSide);
						bool bIsIA = m_MapcontrollerArray[(int)m_TurnSide].IsIA();
						EnableButtons(!bIsIA, true);
					}
					else
					{
						Country oldPos = GetCountry(m_PlayingArmy.AInfo.nMapId);
						SetMove(oldPos, country, true);
					}
				}
				else if(!m_bIsForNewUnit)//Debug double touch / click on GUI >> select another army instead of closing..
				{
					if(	m_PlayingArmy.AInfo != null && 
						country.m_Infos.m_nId == m_PlayingArmy.AInfo.nMapId && 
						!m_MapcontrollerArray[(int)m_TurnSide].IsIA())
					{
						SetArmySelected(false, -1);
						m_HLCountry.bIsEnable = false;
						HideAllCountry();
						m_TurnStep = MapTurnStep.Step_SelectArmy;
					}
					else if(IsArmyOnCountry(country.m_Infos.m_nId))
					{
						SetArmySelected(false, -1);
						m_OverflyAInfo = GetArmyByCountry(country.m_Infos.m_nId);
						SetPlayingArmySelected();
					}
				}
			}
		}
	}
	
	private void SetMove(Country start, Country end, bool bTestAlly)
	{
		// Builds the destination mask: any army there counts as ally or opponent relative to the
		// mover, and an enemy-owned railway end adds the station flag. An enemy army makes both
		// armies play their attack animation.
		m_MoveInfo.nDestinationInfoMask = 0;
		GameSingleton gameInst = GameSingleton.Instance;
		int ndx = -1;
		ARMY_SIDE As = gameInst.GetArmyOnMapId(end.m_Infos.m_nId, ref ndx);
		if(As != ARMY_SIDE.AS_Neutral)
			m_MoveInfo.nDestinationInfoMask |= (As != m_PlayingArmy.AInfo.nSide ) ? DestOpponentArmyPresent : DestAllyArmyPresent;
		if(IsRailSation(end.m_Infos.m_nId, m_PlayingArmy.AInfo.nSide))
			m_MoveInfo.nDestinationInfoMask |= DestOpponentRailStation;
		if((m_MoveInfo.nDestinationInfoMask & DestOpponentArmyPresent) != 0)
		{
			m_ArmyArray[m_PlayingArmy.nId].Ps.PlayAnim((int)ARMY_ANIM.Anim_Attack); //attack possible
			m_ArmyArray[ndx].Ps.PlayAnim((int)ARMY_ANIM.Anim_Attack);
		}
		// Buttons are locked for any move that will start a fight.
		if((m_MoveInfo.nDestinationInfoMask & (DestOpponentArmyPresent | DestOpponentRailStation)) != 0)
			EnableButtons(false, true);
				
		m_MoveInfo.vStart = new Vector3(start.m_Infos.m_vPivot.x, start.m_Infos.m_vPivot.y, MAP_ARMY_Z);
		m_MoveInfo.vEnd = new Vector3(end.m_Infos.m_vPivot.x, end.m_Infos.m_vPivot.y, MAP_ARMY_Z);
		m_MoveInfo.fTotalTime = (m_MoveInfo.vEnd - m_MoveInfo.vStart).magnitude / ARMYSPEED;
		m_MoveInfo.bIsEnable = true;
		m_MoveInfo.nTargetMapId = end.m_Infos.m_nId;
		// AI moves, forced moves such as retreats (bTestAlly false) and moves without an ally at
		// the destination start at once. A human joining an ally first confirms the merge in a
		// yes/no popup, and Map_help pauses Update meanwhile.
		if(m_MapcontrollerArray[(int)m_TurnSide].IsIA() || !bTestAlly || (m_MoveInfo.nDestinationInfoMask & DestAllyArmyPresent) == 0)
		{
			SetMoveConfirm();
		}
		else
		{
			m_MapState = MapState.Map_help;
			GameSingleton.Instance.ShowYesNoPopup(true, LangManager.GetInstance().GetString("str_map_fusion"), new DelegateOnInfoBtnPress(OnConfirmMove), new DelegateOnInfoBtnPress(OnCancelMove));
		}
	}
	
	public void SetMoveConfirm()
	{
		float fTime = Time.time;
		SetArmySelected(false, -1);
		// The move clock starts here, so time spent on the popup is not counted.
		m_MoveInfo.fStartTime = fTime;
		HideAllCountry();
		
		m_TurnStep = MapTurnStep.Step_MoveArmy;
	}
	
	public void OnConfirmMove()
	{
		GameSingleton.Instance.ShowYesNoPopup(false, string.Empty, null, null);
		m_MapState = MapState.Map_Play;
		SetMoveConfirm();
	}
	
	public void OnCancelMove()
	{
		GameSingleton.Instance.ShowYesNoPopup(false, string.Empty, null, null);
		// Turning the highlight off makes SelectMove rebuild the neighbour list on the next frame.
		m_HLCountry.bIsEnable = false;
		m_MapState = MapState.Map_Play;
		m_TurnStep = MapTurnStep.Step_SelectMove;
	}
	
	private void UpdateArmyOverFly()
	{
		m_OverflyAInfo = GetOverFlyArmy();
	}
	
		
	#endregion
	
	#region Init
	public bool LoadFile(string sFileName)
	{
		// COUNTRY, RAILWAY and MAPEVENT elements, in any letter case, are appended in file order.
		// Other code relies on that order: railways match splines and highlights, and events match
		// PlayEvent's indices. Returns false for empty text.
		bool bIsDirectory = true;
		string str = Tools.LoadTextFile(sFileName, ".xml", ref bIsDirectory);
		if(str != string.Empty)
		{
			StringReader txtReader = new StringReader(str);
			// When Tools reports bIsDirectory, the first character is skipped before parsing.
			if(bIsDirectory)
				txtReader.Read();
			XmlReader xr = XmlReader.Create(txtReader);
			while (xr.Read()) 
			{
				if (xr.NodeType == XmlNodeType.Element) 
				{
					switch(xr.Name.ToUpper())
					{
						case "COUNTRY":
							CountryInfos info = new CountryInfos();
							info.ReadFromXml(ref xr);
							Country country = new Country(info, ArmyflagPrefab, MainCamera.transform);
							m_CountryList.Add(country);
							break;
						case "RAILWAY":
							RailWay rw = ReadRailWayFromXml(ref xr);
							m_RailWayList.Add(rw);
							break;
						case "MAPEVENT":
							MapEvent me = new MapEvent();
							me.m_MainCamera = MainCamera;
							me.ReadMapEventFromXml(ref xr, this);
							m_MapEvent.Add(me);
							break;
					}
				}
			}
			return true;
		}
		return false;
	}
	
	public RailWay ReadRailWayFromXml(ref XmlReader xr)
	{
		RailWay rw;
		rw = new RailWay();
		// stepCount sizes the id array before the STP elements are read. A missing STP logs an
		// error and leaves the remaining ids at 0.
		int nStepCount = int.Parse(xr.GetAttribute("stepCount"));
		if(Tools.FindStartElement("RWSTEP_ARRAY", ref xr))
		{
			rw.CountryIdArray = new int[nStepCount];
			for(int i=0; i<nStepCount; i++)
			{
				if(!Tools.FindStartElement("STP", ref xr))
				{
					Debug.LogError("Error in XML File, can't find expected STP");
					break;
				}
				rw.CountryIdArray[i] = int.Parse(xr.GetAttribute("nId"));
			}
		}
		// Advances to the RAILWAY end tag so the outer loop resumes after this element.
		while(xr.Read() &&( xr.Name.ToUpper() != "RAILWAY" || xr.NodeType != XmlNodeType.EndElement)) {}
		return rw;
	}
	
	public Country GetCountry(int nId)
	{
		// Linear search by id; returns null for an unknown id.
		foreach(Country country in m_CountryList)
		{
			if(country.m_Infos.m_nId == nId) 
			{
				return country;
			}
		}
		return null;
	}

	public void HideAllCountry()
	{
		// Owned countries are shown at alpha 0.8 and neutral ones hidden. The highlight is turned
		// off, so selection steps rebuild it.
		foreach(Country country in m_CountryList)
		{
			if(country.m_Infos.m_ArmySide != ARMY_SIDE.AS_Neutral)
			{
				Color color = country.m_Sprite.color;
				country.m_Sprite.SetColor(new Color(color.r, color.g, color.b, 0.8f));
			}
			else
				country.ShowHide(false);
		}
		m_HLCountry.bIsEnable = false;
	}
	
	public void InitTroup()
	{
		// One sprite per saved army, at the same index.
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		int nArmies = map.ArmyArray.Length;
		m_ArmyArray = new ArmyObject[nArmies];
		for(int i=0; i<nArmies; i++)
		{
			InstantiateArmy(i, map);
		}
	}
	
	public void InitAlreadyPlayPs(int i)
	{
		// The "PlayedArmy" child marker is shown only for armies of the side to play that have
		// already moved.
		Transform trans = m_ArmyArray[i].Ps.transform.Find("PlayedArmy");
		if(trans != null)
		{
			m_ArmyArray[i].PsAlreadyPlay = trans.gameObject.GetComponentInChildren<PackedSprite>();
			if(m_ArmyArray[i].PsAlreadyPlay)
			{
				MapInfo map = GameSingleton.Instance.GetMapInfo();
				m_ArmyArray[i].PsAlreadyPlay.gameObject.SetActiveRecursively(map.ArmyArray[i].bAlreadyPlay && m_TurnSide == map.ArmyArray[i].nSide);
			}
		}
	}
	
	public void SetArmyPlayed(int nId, bool bPlayed)
	{
		if(m_ArmyArray[nId].PsAlreadyPlay)
			m_ArmyArray[nId].PsAlreadyPlay.gameObject.SetActiveRecursively(bPlayed);
	}
	
	public void PlayArmySizeAnim(int nId)
	{
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		// Sizes 0, 1 and 2 map to normal, medium and big; any other value leaves the current
		// animation.
		int nSize = map.ArmyArray[nId].GetArmySize();
		switch(nSize)
		{
			case 0: m_ArmyArray[nId].Ps.PlayAnim((int)ARMY_ANIM.Anim_Normal); break;
			case 1: m_ArmyArray[nId].Ps.PlayAnim((int)ARMY_ANIM.Anim_SizeMedium); break;
			case 2: m_ArmyArray[nId].Ps.PlayAnim((int)ARMY_ANIM.Anim_SizeBig); break;
		}
	}
	
	public void InitCountrySide()
	{
		// Copies saved ownership onto each occupied country's visual.
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		foreach(OccupiedCountry ocCtry in mapInfo.OccupiedCountryList)
		{
			Country country = GetCountry(ocCtry.nId);
			country.m_Infos.m_ArmySide = ocCtry.nSide;
			country.UpdateCountrySide();
		}
	}
	
	public void SetCountrySide(int nId, ARMY_SIDE As)
	{
		Country country = GetCountry(nId);
		country.m_Infos.m_ArmySide = As; 
		country.UpdateCountrySide();
		country.ShowHide(true);
		// When the saved owner update returns true, a human capture counts toward the achievement,
		// and a railway end refreshes the rail highlights. The end of the game is then checked.
		if(GameSingleton.Instance.SetCountrySide(nId, As))
		{
			if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA())
				GameSingleton.Instance.AddAchievement(GameCenterAchievement.GC_CapturedStateCount, 1);
			if(IsRailSation(nId, ARMY_SIDE.AS_Neutral))
			{
				CheckRailStationOwner();
			}
			CheckGameEnded();
		}
	}
	#endregion
	
	#region Dynamic
	
	public MapArmyInfo GetOverFlyArmy()
	{
		// Army under the controller's input position, or nId -1 with no info.
		Vector2 vInputPos = Vector2.zero;
		if(m_MapcontrollerArray[(int)m_TurnSide] != null)
			vInputPos = m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition();
		return GetArmyByPos(vInputPos);
	}	
	
	public MapArmyInfo GetArmyByPos(Vector2 vPos)
	{
		MapInfo info = GameSingleton.Instance.GetMapInfo();	
		MapArmyInfo armyInfo;
		armyInfo.nId = -1;
		armyInfo.AInfo = null;
		for(int i=0; i<m_ArmyArray.Length; i++)
		{
			if(m_ArmyArray[i].Ps != null)
			{
				// The hit box is centred on the sprite: at (100, 50), 40 wide and 20 high, it
				// spans x 80–120 and y 40–60. The first hit in index order wins.
				Rect rect = new Rect(m_ArmyArray[i].Ps.transform.localPosition.x - m_ArmyArray[i].Ps.width / 2, m_ArmyArray[i].Ps.transform.localPosition.y - m_ArmyArray[i].Ps.height / 2, m_ArmyArray[i].Ps.width, m_ArmyArray[i].Ps.height);
				if(rect.Contains(vPos) && info.ArmyArray[i] != null)
				{
					armyInfo.AInfo = info.ArmyArray[i];
					armyInfo.nId = i;
					return armyInfo;
				}
			}
		}
		return armyInfo;
	}
	
	public MapArmyInfo GetArmyByCountry(int nMapId)
	{
		MapInfo info = GameSingleton.Instance.GetMapInfo();	
		MapArmyInfo armyInfo;
		armyInfo.nId = -1;
		armyInfo.AInfo = null;
		for(int i=0; i<m_ArmyArray.Length; i++)
		{
			// First army with a sprite standing on the country, or nId -1.
			if(m_ArmyArray[i].Ps != null && info.ArmyArray[i].nMapId == nMapId)
			{
				armyInfo.AInfo = info.ArmyArray[i];
				armyInfo.nId = i;
				return armyInfo;
			}
		}
		return armyInfo;
	}
	
	public void SetPlayingArmy(int nId)
	{
		MapInfo info = GameSingleton.Instance.GetMapInfo();
		m_PlayingArmy.nId = nId;
		m_PlayingArmy.AInfo = info.ArmyArray[nId];		
	}
	
	public Country GetCountryByPos(Vector2 vPos)
	{
		// Taps on the shop button never select a country. A bounding-box hit is confirmed per
		// pixel by IsInTexture, with the offset taken from the box's lower corner.
		if(m_ShopPopup.IsOnShopButton(vPos))
		{
			return null;
		}
		m_vInputPos = vPos;
		foreach(Country country in m_CountryList)
		{
			Rect rect= new Rect(country.m_Sprite.transform.localPosition.x - country.m_Sprite.width / 2, country.m_Sprite.transform.localPosition.y - country.m_Sprite.height / 2, country.m_Sprite.width, country.m_Sprite.height);
			if(rect.Contains(vPos))
			{
				Vector2 vInTexture = vPos - new Vector2(rect.x, rect.y);
				if(country.IsInTexture(vInTexture))
					return country;
			}
		}
		return null;
	}
	
	bool InitArmyCountryList()
	{
		MapInfo info = GameSingleton.Instance.GetMapInfo();	
		int nArmyCount = info.ArmyArray.Length;
		// Highlights countries of the side's unplayed armies. An army standing under the weather
		// is marked played instead and stays out of the list. Returns whether any army can still
		// move.
		if(m_HLCountry.CtryList == null)
			m_HLCountry.CtryList = new List<Country>();
		else
			m_HLCountry.CtryList.Clear();
		bool bFind = false;
		for(int i=0; i<nArmyCount; i++)
		{
			if(info.ArmyArray[i].nSide == m_TurnSide && !info.ArmyArray[i].bAlreadyPlay)
			{
				if(info.ArmyArray[i].nMapId == info.nMeteoMapId)
				{
					info.ArmyArray[i].bAlreadyPlay = true;
					SetArmyPlayed(i, true);
				}
				else
				{
					Country country = GetCountry(info.ArmyArray[i].nMapId);
					bFind = true;
					country.ShowHide(true);
					m_HLCountry.CtryList.Add(country);
				}
			}
		}
		return bFind;
	}
	
	bool IsArmyOnCountry(int nMapId)
	{
		MapInfo info = GameSingleton.Instance.GetMapInfo();	
		int nArmyCount = info.ArmyArray.Length;
		for(int i=0; i<nArmyCount; i++)
		{
			if(info.ArmyArray[i].nSide == m_TurnSide && !info.ArmyArray[i].bAlreadyPlay)
			{
				if(info.ArmyArray[i].nMapId == nMapId)
				{
					return true; 
				}
			}
		}
		return false;
	}
	
	bool InitMoveCountryList()
	{
		// Highlights the selected army's neighbours. It reuses the list created by
		// InitArmyCountryList and returns false when no army is selected.
		if(m_PlayingArmy.AInfo != null)
		{
			Country country = GetCountry(m_PlayingArmy.AInfo.nMapId);
			m_HLCountry.CtryList.Clear();
			for(int i=0; i<country.m_Infos.m_nNeighbourgArray.Length; i++)
			{
				Country countryNext = GetCountry(country.m_Infos.m_nNeighbourgArray[i]);
				countryNext.ShowHide(true);
				m_HLCountry.CtryList.Add(countryNext);
			}
			return true;
		}
		else
			return false;
	}
	
	bool InitNewUnitCountryList()
	{
		// Highlights the side's own countries with no army for placing a bought unit; the
		// highlight stays off when none qualifies.
		HideAllCountry();
		MapInfo info = GameSingleton.Instance.GetMapInfo();	
		m_HLCountry.CtryList.Clear();
		m_HLCountry.bIsEnable = false;
		foreach(Country country in m_CountryList)
		{
			if(country.m_Infos.m_ArmySide == m_TurnSide && info.GetArmyOnMapId(country.m_Infos.m_nId) == ARMY_SIDE.AS_Neutral)
			{
				m_HLCountry.CtryList.Add(country);
				country.ShowHide(true);
				m_HLCountry.bIsEnable = true;
			}
		}
		return true;
		
	}
	
	private Country GetRetreatCountry(int nCtryId, ARMY_SIDE As)
	{
		// Random neighbour of the country owned by the given side, or null when none is.
		Country[] countryList = new Country[0];
		Country country = GetCountry(nCtryId);
		for(int i=0; i<country.m_Infos.m_nNeighbourgArray.Length; i++)
		{
			Country neighbour = GetCountry(country.m_Infos.m_nNeighbourgArray[i]);
			if(neighbour.m_Infos.m_ArmySide == As)
			{
				Array.Resize(ref countryList, countryList.Length +1);
				countryList[countryList.Length -1] = neighbour;
			}
		}
		if(countryList.Length == 0)
			return null;
		int nRand = UnityEngine.Random.Range(0, countryList.Length);
		return countryList[nRand];
	}
	#endregion
	
	#region Popup
	public void UpdateGoldInfo()
	{
		// Shows both sides' gold and refreshes shop prices against it.
		GameSingleton gameInst = GameSingleton.Instance;
		for(int i=0; i<2; i++)
		{
			int nGold = gameInst.GetArmyMoney((ARMY_SIDE)i);
			m_ArmyGoldPopup.SetInfos(i, nGold);
		}
		if(m_ShopPopup != null)
			m_ShopPopup.UpdateItemList();
	}
	#endregion
	#region Shop
	public void UpdateShopping(ShopItemList Si)
	{
		// Applies a purchase. A new unit switches SelectMove into placement mode. The battle
		// bonuses and protection are stored for the side, while an umbrella is either used at once
		// or stored.
		GameSingleton gameInst = GameSingleton.Instance;
		m_ShopPopup.ShowHide(false, false);
		switch(Si)
		{
			case ShopItemList.SI_NewUnit:
				InitNewUnitCountryList();
				m_bIsForNewUnit = true;
				m_TurnStep = MapTurnStep.Step_SelectMove;
				RemoveBlinkButton(m_SkipButton);
				EnableButtons(false, false);
				break;
			case ShopItemList.SI_CannonAmmunition:
			case ShopItemList.SI_ShootSpeed:
			case ShopItemList.SI_LiveUp:
				gameInst.AddBonus(m_TurnSide, Si, 1);
				break;
			case ShopItemList.SI_IndianProtect:
				m_ArmyGoldPopup.AddBonus((int)m_TurnSide, ShopItemList.SI_IndianProtect);
				gameInst.AddBonus(m_TurnSide, Si, 1);
				break;
			case ShopItemList.SI_Umbrella:
				MapArmyInfo armyInfo = GetArmyByCountry(gameInst.GetWeatherMapId());
				// When the weather sits on the side's own army, the umbrella is used at once: the
				// army becomes playable again and the weather moves within this turn.
				if(armyInfo.nId != -1 && armyInfo.AInfo.nSide == m_TurnSide)
				{
					PlaySfx(MapAudio.Aud_Bonus_04, false);
					MapInfo gameInfo = gameInst.GetMapInfo();
					gameInfo.ResetArmyPlayed(armyInfo.nId);
					SetArmyPlayed(armyInfo.nId, false);
					m_bIsWeatherInPlayerTurn = true;
					m_TurnStep = MapTurnStep.Step_SelectWeather;
					UpdateGoldInfo();
					return;
				}
				m_ArmyGoldPopup.AddBonus((int)m_TurnSide, ShopItemList.SI_Umbrella);
				gameInst.AddBonus(m_TurnSide, Si, 1);
				break;
		}
		UpdateGoldInfo();
		// A human gets a confirmation text with the current bonus count filled in.
		if(!m_MapcontrollerArray[(int)m_TurnSide].IsIA())
		{
			string sTxt = string.Empty;
			LangManager lang = LangManager.GetInstance();
			int count = 0;
			switch(Si)
			{
				case ShopItemList.SI_NewUnit:
					sTxt = lang.GetString("str_buy_unit"); 
					break;
				case ShopItemList.SI_CannonAmmunition: 
					sTxt = lang.GetString("str_buy_cannon"); 
					count = gameInst.GetBonusCount(m_TurnSide, Si);
					sTxt = sTxt.Replace("%COUNT%", count.ToString()); 
					break;
				case ShopItemList.SI_ShootSpeed: 
					sTxt = lang.GetString("str_buy_gunspeed"); 
					count = gameInst.GetBonusCount(m_TurnSide, Si);
					sTxt = sTxt.Replace("%TIME%", count.ToString()); 
					break;
				case ShopItemList.SI_LiveUp:
					sTxt = lang.GetString("str_buy_extraLife"); 
					count = gameInst.GetBonusCount(m_TurnSide, Si);
					sTxt = sTxt.Replace("%HEART%", count.ToString()); 
					break;
				case ShopItemList.SI_IndianProtect:
					sTxt = lang.GetString("str_buy_protect"); 
					break;
				case ShopItemList.SI_Umbrella:
					sTxt = lang.GetString("str_buy_weather"); 
					break;
			}
			GameSingleton.Instance.ShowInfoText(true, new DelegateOnInfoBtnPress(OnShopPopupPress), sTxt, false);
			GameSingleton.Instance.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
			// Map_Intro halts Update until OnShopPopupPress restores play.
			m_MapState = MapState.Map_Intro;
		}
	}
	
	public void OnShopPopupPress()
	{
		// Closes the shop message and resets the controller's input timer so the closing tap is
		// not reused.
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, true);
		m_MapcontrollerArray[(int)m_TurnSide].ReSetLastInputTime();
		m_MapState = MapState.Map_Play;
	}
	
	public bool IsNewUnit()
	{
		return m_bIsForNewUnit;
	}
	#endregion
	
	#region Weather
	public void InitWeather(bool bStart)
	{
		// A new campaign or a missing id picks a random index from 0 to Count-1 and uses it as the
		// country id.
		int nMapId = GameSingleton.Instance.GetWeatherMapId();
		if(bStart || nMapId == -1) // first time
		{
			nMapId = UnityEngine.Random.Range(0, m_CountryList.Count);
		}
		SetWeather(nMapId);
	}
	
	public void SetWeather(int nId)
	{
		// -1 means no weather; nothing is placed.
		if(nId == -1)
			return;
		Country country = GetCountry(nId);
		if(m_PsWeather != null)
		{
			Vector3 vPos = country.m_Infos.m_vPivot;
			vPos.y += MAP_WEATHER_OFFSET_Y;
			vPos.z = MAP_WEATHER_Z;
			m_PsWeather.transform.localPosition = vPos;
			GameSingleton.Instance.SetWeatherMapId(nId);
		}
	}
	#endregion
	#region Fight
	
	public bool LaunchBattle(int nAttId, int nMapId, bool bIsFortAttack, int nMapIdFrom)
	{
		// Records the battle for the battle scene or the in-place result, picks the battlefield,
		// and plays the battle scene with its transition queued. The defender is the other army on
		// the country. An attacker id of -1 flags a debug launch.
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
		ComputeBattleMapId(nMapId);
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
	 	gameCtxt.m_BattleInfo.nArmyIdAtt = nAttId;
		gameCtxt.m_BattleInfo.nMapId = nMapId;
		gameCtxt.m_BattleInfo.nMapIdFrom = nMapIdFrom;
		gameCtxt.m_BattleInfo.nArmyIdDef = gameInfo.GetOtherArmyOnMapId(nMapId, nAttId);
		gameCtxt.m_BattleInfo.AttackerSide = m_TurnSide;
		gameCtxt.m_BattleInfo.bIsFortAttackNext = bIsFortAttack;
		gameCtxt.m_FromScene = SceneFrom.From_Map;
		gameCtxt.m_bIsDebugLaunch = nAttId == -1;
		m_TransitionToPlayAfterScene = TransitionType.Trans_Battle;
		PlayScene(Sce_Type.Sce_Battle, true);
		return false;
	}
	
	public int GetArmyOnFortAttack(int nMapId, ARMY_SIDE As, int nDefault)
	{
		// Army of the given side on the country, or nDefault when there is none.
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nArmy = mapInfo.GetArmyId(nMapId);
		if(nArmy != -1)
		{
			if(mapInfo.ArmyArray[nArmy].nSide == As)
				return nArmy;
		}
		return nDefault; 
	}
	
	public bool LaunchFortAttack(int nAttId, int nMapId, int nMapIdFrom)
	{
		// Records the fort attack, then plays the fort scene with its transition queued; the value
		// returned is false.
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
		gameCtxt.m_FromScene = SceneFrom.From_Map;
		gameCtxt.m_FortInfo.AttackerSide = m_TurnSide;
		gameCtxt.m_FortInfo.nMapIdFrom = nMapIdFrom;
		gameCtxt.m_FortInfo.nMapId = nMapId;
		gameCtxt.m_FortInfo.nArmyIdAtt = nAttId;
		gameCtxt.m_bIsDebugLaunch = nAttId == -1;
		
		m_TransitionToPlayAfterScene = TransitionType.Trans_FortAttack;
		PlayScene(Sce_Type.Sce_FortAttack, true);
		return false;
	}
	
	public void ResolveFortAttack()
	{
		// In-place fort result: even odds of capture or defeat.
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
		gameCtxt.m_FromScene = SceneFrom.From_Fort;
		int nRand = UnityEngine.Random.Range(0,2);
		gameCtxt.m_FortInfo.Fr = (nRand == 1) ? FortResult.FR_Att_Complete : FortResult.FR_Att_Defeat;
		UpdateFromLastScene();
	}
	
	public void ResolveTrainAttack()
	{
		// In-place train result: even odds. The scene and sound are stopped and the mask cleared
		// before applying it.
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
		gameCtxt.m_FromScene = SceneFrom.From_Train;
		StopScene();
		StopSfx();
		m_MoveInfo.nDestinationInfoMask = 0;
		int nRand = UnityEngine.Random.Range(0,2);
		gameCtxt.m_TrainInfo.Tr = (nRand == 1) ? TrainResult.TR_Att_Complete : TrainResult.TR_Att_Defeat;
		UpdateFromLastScene();
	}
	
	public void ResolveBattle()
	{
		// In-place battle result from a roll of 0–99. Rolls 0–39 defeat the attacker and 40–79
		// defeat the defender. Rolls 80–89 make the attacker retreat and 90–99 make the defender
		// retreat.
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
		gameCtxt.m_FromScene = SceneFrom.From_Battle;
		int nRand = UnityEngine.Random.Range(0,100);

		if(nRand < 40)
			gameCtxt.m_BattleInfo.Br = BattleResult.BR_Att_Defeat;
		else if(nRand < 80)
			gameCtxt.m_BattleInfo.Br = BattleResult.BR_Def_Defeat;
		else if(nRand < 90)
			gameCtxt.m_BattleInfo.Br = BattleResult.BR_Att_Retreat;
		else
			gameCtxt.m_BattleInfo.Br = BattleResult.BR_Def_Retreat;
		
		m_ArmyArray[gameCtxt.m_BattleInfo.nArmyIdAtt].Ps.PlayAnim((int)ARMY_ANIM.Anim_Normal);
		m_ArmyArray[gameCtxt.m_BattleInfo.nArmyIdDef].Ps.PlayAnim((int)ARMY_ANIM.Anim_Normal);
		UpdateFromLastScene();
	}
	
	public void LaunchTrainAttack()
	{
		LaunchTrainAttack(false);
	}
	
	public void LaunchTrainAttack(bool bIsDebug)
	{
		// Stores the ambush point and queues the train-attack transition for when the current
		// scene stops. A debug launch plays the ambush scene itself and records the side to play
		// as attacker.
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
		gameCtxt.m_FromScene = SceneFrom.From_Map;
		gameCtxt.m_bIsDebugLaunch = bIsDebug;
		gameCtxt.m_TrainInfo.vAttackPoint = m_MoveInfo.vEnd;
		if(bIsDebug)
		{
			PlayScene(Sce_Type.Sce_TrainAttack, true);
			gameCtxt.m_TrainInfo.AttackerSide = m_TurnSide;
		}
		m_TransitionToPlayAfterScene = TransitionType.Trans_TrainAttack;
	}
	#endregion
	#region MapEvent
	public void PlayEvent()
	{
		// Advances through the events one by one each round. Bit 1 of nMask means attacks are off,
		// so events 0 and 1 are skipped by jumping to 2. Bit 2 means reinforcements are off, so
		// the last event is skipped. Both bits skip everything.
		MapEvent[] eventArray = m_MapEvent.ToArray();
		if(m_nActualEvent == -1 || m_bIsEventEnded)
		{
			//turn start 
			m_bIsEventEnded = false;
			m_nActualEvent ++;
			MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();	
			int nMask = 0;
			nMask |= !gameInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack) ? 1 : 0;
			nMask |= !gameInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Renfort) ? 2 : 0;
			switch(nMask)
			{
				case 3:
					m_nActualEvent = eventArray.Length;
					break; //break cause end of turn so jump to the end
				case 1:
					if(m_nActualEvent == 0)
						m_nActualEvent = 2;
					break;
				case 2:
					if(m_nActualEvent == eventArray.Length -1)
						m_nActualEvent = eventArray.Length;
					break;
			}
			if(m_nActualEvent >= eventArray.Length)
			{
				m_nActualEvent = -1;
				m_TurnStep = MapTurnStep.Step_EndTurn;
				return;
			}
			else
			{
				// An event with no target country (-1) is marked ended, so the next frame moves
				// on.
				m_nEventMapId = eventArray[m_nActualEvent].ComputeMapEvent(this);
				if(m_nEventMapId == -1)
				{
					m_bIsEventEnded = true;
					return;
				}
				eventArray[m_nActualEvent].SetMapEventMapId(this, m_nEventMapId);
				m_bPlayEventAfterTransition = true;
				// Event 2 uses the reinforcement transition; the others use the outlaw-attack one.
				if(m_nActualEvent != 2)
					SetTransition(TransitionType.Trans_IndianAttk);
				else
					SetTransition(TransitionType.Trans_Renfort);
			}
			
		}
		else
		{
			// While an event plays, it is updated each frame until it reports completion.
			if(eventArray[m_nActualEvent].UpdateMapEvent(this))
				m_bIsEventEnded = true;
		}
	}
	
	public void ResolveEventAttack()
	{
		// An outlaw attack takes one battle's worth of each unit type from the target army, never
		// below 0. Example: 5 artillery with BattleArtUnitsCount 3 leaves 2. An army left with
		// nothing is removed, and a side holding the protection bonus spends it instead.
		GameConfig gConfig = GameSingleton.Instance.gameConfig;
		MapInfo gMapInfo = GameSingleton.Instance.GetMapInfo();
		MapArmyInfo armyInfo = GetArmyByCountry(m_nEventMapId);
		if(armyInfo.nId != -1)
		{
			m_bIsMapAttackAvoid = false;
			if(!GameSingleton.Instance.AddBonus(armyInfo.AInfo.nSide, ShopItemList.SI_IndianProtect, -1))
			{
				ArmyRegimentInfo regiInfo;
				regiInfo.nArt = Mathf.Max(0, armyInfo.AInfo.nArt - gConfig.BattleArtUnitsCount);
				regiInfo.nCav = Mathf.Max(0, armyInfo.AInfo.nCav - gConfig.BattleCavUnitsCount);
				regiInfo.nInf = Mathf.Max(0, armyInfo.AInfo.nInf - gConfig.BattleInfUnitsCount);
				if(regiInfo.nArt > 0 || regiInfo.nCav > 0 || regiInfo.nInf > 0)
				{
					gMapInfo.UpdateArmy(armyInfo.nId, regiInfo);
					PlayArmySizeAnim(armyInfo.nId);
				}
				else
				{
					gMapInfo.DeleteArmy(armyInfo.nId);
					DeleteArmy(armyInfo.nId, true);
				}
			}
			else
			{
				m_bIsMapAttackAvoid = true;
				m_ArmyGoldPopup.UseBonus((int)armyInfo.AInfo.nSide, ShopItemList.SI_IndianProtect);
				PlaySfx(MapAudio.Aud_Bonus_05, false);
			}
			SetTransition(TransitionType.Trans_IndianResult);
		}
	}
	
	public void ResolveRenfort()
	{
		// Reinforcements add one battle's worth of each unit type, capped at three: 8 infantry
		// with BattleInfUnitsCount 4 gives min(12, 12) = 12. A country without an army gets a new
		// one for its owner.
		GameConfig gConfig = GameSingleton.Instance.gameConfig;
		MapInfo gMapInfo = GameSingleton.Instance.GetMapInfo();
		MapArmyInfo armyInfo = GetArmyByCountry(m_nEventMapId);
		if(armyInfo.nId != -1)
		{
			ArmyRegimentInfo regiInfo;
			regiInfo.nArt = Mathf.Min(3 * gConfig.BattleArtUnitsCount, armyInfo.AInfo.nArt + gConfig.BattleArtUnitsCount);
			regiInfo.nCav = Mathf.Min(3 * gConfig.BattleCavUnitsCount, armyInfo.AInfo.nCav + gConfig.BattleCavUnitsCount);
			regiInfo.nInf = Mathf.Min(3 * gConfig.BattleInfUnitsCount, armyInfo.AInfo.nInf + gConfig.BattleInfUnitsCount);
			gMapInfo.UpdateArmy(armyInfo.nId, regiInfo);
			PlayArmySizeAnim(armyInfo.nId);
		}
		else
		{
			AddArmy(m_nEventMapId, gMapInfo.GetCountrySide(m_nEventMapId));
		}
		SetTransition(TransitionType.Trans_RenfortSuccess);
	}
	#endregion
	
	public HighLightCountry GetHighLightCountry()
	{
		return m_HLCountry;
	}

	public ShopPopup GetShopPopup()
	{
		return m_ShopPopup;
	}
	
	public void OnArmyAnimEvent(SpriteBase sprt)
	{
		// When a death animation finishes, the sprite is destroyed and the end of the game is
		// checked. A queued fort attack starts if the game goes on.
		int nIndex = sprt.CurAnimIndex;
		if(nIndex == (int)ARMY_ANIM.Anim_Died)
		{
			Destroy(sprt.gameObject);
			CheckGameEnded();
			if(m_bIsFortAttack == true && m_bIsGameEnded == false)
			{
				m_bIsFortAttack = false;
				GameContext gameCtxt = GameSingleton.Instance.gameContext;
				int nArmyID = GetArmyOnFortAttack(gameCtxt.m_BattleInfo.nMapId, gameCtxt.m_BattleInfo.AttackerSide, gameCtxt.m_BattleInfo.nArmyIdAtt);
				LaunchFortAttack(nArmyID, gameCtxt.m_BattleInfo.nMapId, gameCtxt.m_BattleInfo.nMapIdFrom);
			}
		}
	}
	
	public void CheckGameEnded()
	{
		// Sets bit 1 for the North and bit 2 for the South when that side can still play: it has
		// an army, owns both ends of a railway, or has enough gold for a new unit and holds a
		// country. A mask of 3 means the game goes on.
		GameSingleton gameInst = GameSingleton.Instance;
		MapInfo gameInfo = gameInst.GetMapInfo();	
		//Case of fusion with 0 countries owned
		int nArmyCount = gameInfo.ArmyArray.Length;
		int nArmySides = 0;
		for(int i=0; i<nArmyCount; i++)
		{
			nArmySides |= (1<<(int)gameInfo.ArmyArray[i].nSide);
		}
		if(nArmySides != 3)
		{
			nArmySides |= HasTrain(ARMY_SIDE.AS_North) ? 1 : 0;
			nArmySides |= HasTrain(ARMY_SIDE.AS_South) ? 2 : 0;
		}
		if(nArmySides != 3)
		{
			//No train or army but may be a 0 gold to buy new units with 0 country owned, then no other chance to go back in the game
			GameConfig gConfig = gameInst.gameConfig;
			int price = gConfig.MapBonusInfoArray[(int)ShopItemList.SI_NewUnit].nPrice;
			for(int i=0; i<2; i++) //Check for North and South 
			{
				int nGold = gameInst.GetArmyMoney((ARMY_SIDE)i);
				bool bOwnState = gameInfo.HasArmyAcountry((ARMY_SIDE)i);
				nArmySides |= (nGold >= price && bOwnState) ? (1<<i) : 0;
			}
		}
		if(nArmySides != 3)
		{
			GameContext gameCtxt = GameSingleton.Instance.gameContext;
			gameCtxt.m_FromScene = SceneFrom.From_Menu;
			m_bIsGameEnded = true;
			// Mask 1 means only the North can continue. It is reported as a North win when the
			// North is human or both sides are AI, otherwise as a South loss; mask 2 mirrors this.
			// Mask 0 reports a loss for the North unless only the South is human.
			switch(nArmySides)
			{
				case 0:
					gameCtxt.m_EndInfo.bIsWin = false;
					if(!m_MapcontrollerArray[0].IsIA() || m_MapcontrollerArray[1].IsIA())//multi-player or player vs IA
						gameCtxt.m_EndInfo.ArmySide = ARMY_SIDE.AS_North;
					else
						gameCtxt.m_EndInfo.ArmySide = ARMY_SIDE.AS_South;
					break;
				case 1:
					if(!m_MapcontrollerArray[0].IsIA() || m_MapcontrollerArray[1].IsIA())//multi-player or player vs IA
					{
						gameCtxt.m_EndInfo.bIsWin = true;
						gameCtxt.m_EndInfo.ArmySide = ARMY_SIDE.AS_North;
					}
					else
					{
						gameCtxt.m_EndInfo.bIsWin = false;
						gameCtxt.m_EndInfo.ArmySide = ARMY_SIDE.AS_South;
					}
					break;
				case 2:
					if(!m_MapcontrollerArray[1].IsIA() || m_MapcontrollerArray[0].IsIA())//multi-player or player vs IA
					{
						gameCtxt.m_EndInfo.bIsWin = true;
						gameCtxt.m_EndInfo.ArmySide = ARMY_SIDE.AS_South;
					}
					else
					{
						gameCtxt.m_EndInfo.bIsWin = false;
						gameCtxt.m_EndInfo.ArmySide = ARMY_SIDE.AS_North;
					}
					break;
			}
			if(m_TransitionPopup)
				m_TransitionPopup.ShowHide(false);
			// The ending is reached through the tempo, which loads it after END_TEMPO_TIME.
			m_MapState = MapState.Map_Tempo;
			m_TempoTime = -1;
		}
	}
	
	public int[] GetNotOwnRailStation(ARMY_SIDE As)
	{
		// Distinct railway end countries whose saved owner is not the given side.
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();	
		List<int> idList = new List<int>();
		List<int> idList2 = new List<int>();
		foreach(RailWay rw in m_RailWayList)
		{
			Country country = GetCountry(rw.CountryIdArray[0]);
			Country countryEnd = GetCountry(rw.CountryIdArray[rw.CountryIdArray.Length -1]);
			if(idList2.IndexOf(country.m_Infos.m_nId) == -1)
			{
				idList2.Add(country.m_Infos.m_nId);
				if(gameInfo.GetCountrySide(country.m_Infos.m_nId) != As)
					idList.Add(country.m_Infos.m_nId);
			}
			if(idList2.IndexOf(countryEnd.m_Infos.m_nId) == -1)
			{
				idList2.Add(countryEnd.m_Infos.m_nId);
				if(gameInfo.GetCountrySide(countryEnd.m_Infos.m_nId) != As)
					idList.Add(countryEnd.m_Infos.m_nId);
			}
		}
		return idList.ToArray();
	}
	
	public int[] GetOpponentArray(ARMY_SIDE As)
	{
		// Country ids of every army not on the given side.
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
		List<int> idList = new List<int>();
		for(int i=0; i<gameInfo.ArmyArray.Length; i++)
		{
			if(gameInfo.ArmyArray[i].nSide != As)
			{
				idList.Add(gameInfo.ArmyArray[i].nMapId);
			}
		}
		return idList.ToArray(); 
	}
	
	public int[] GetOpponentCountryArray(ARMY_SIDE As)
	{
		// Occupied country ids owned by another side.
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
		List<int> idList = new List<int>();
		foreach(OccupiedCountry ocCtry in gameInfo.OccupiedCountryList)
		{
			if(ocCtry.nSide != As)
			{
				idList.Add(ocCtry.nId);
			}
		}
		return idList.ToArray();
	}

	public int GetArmyCount(ARMY_SIDE As)
	{
		// Armies of the side, plus one while a bought unit is waiting to be placed.
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
		int nCount = 0;
		for(int i=0; i<gameInfo.ArmyArray.Length; i++)
		{
			if(gameInfo.ArmyArray[i].nSide == As)
			{
				nCount ++;
			}
		}
		if(As == m_TurnSide && m_bIsForNewUnit)
			nCount ++;
		return nCount;
	}

	public int[] Pathfinding(int nStart, int nEnd, ARMY_SIDE As, int PathPreference)
	{
		// Breadth-wise search over country ids, which must run from 0 to the country count minus 1
		// because they index pNode. Returns an empty array when start equals end, and null when
		// the start is invalid or the end unreachable.
		if(nStart == nEnd)
			return new int[0];
		if(!IsValidCountry(nStart, As, PathPreference, 0))
			return null;
		Country[] countrys = m_CountryList.ToArray();
		int nLen = countrys.Length;
		PathNode[] pNode = new PathNode[nLen];
		List<int> idList = new List<int>();
		int i;
		for( i=0; i<nLen; i++)
		{
			pNode[i].fDistance = (i == nStart ? 0 : -1);
			pNode[i].nPrevious = -1;
		}
		idList.Add(nStart);
		bool bIsFound = false;
		while(!bIsFound)
		{
			int[] idArray = idList.ToArray();
			if(idArray.Length == 0)
			{
				break;
			}
			idList.Clear();
			for( i=0; i<idArray.Length; i++)
			{
				Country country = GetCountry(idArray[i]);
				int nCurr = country.m_Infos.m_nId;
				// Each hop costs 1, plus 0.1 into a country next to an enemy. A random draw breaks
				// ties between equal distances.
				float fDist = pNode[nCurr].fDistance + 1;
				for(int j=0; j<country.m_Infos.m_nNeighbourgArray.Length; j++)
				{
					int nNext = country.m_Infos.m_nNeighbourgArray[j];
					int rnd = UnityEngine.Random.Range(0,2);
					bool bValid = IsValidCountry(nNext, As, PathPreference, fDist);
					if(bValid)
					{
						float fVal = 0;
						if(IsDangerousCountry(nNext, As, PathPreference))
							fVal = 0.1f;
						if(pNode[nNext].fDistance == -1 || pNode[nNext].fDistance > fDist + fVal || (pNode[nNext].fDistance == fDist && rnd == 1))
						{
							pNode[nNext].fDistance = fDist + fVal;
							pNode[nNext].nPrevious = nCurr;
							idList.Add(nNext);
							// The search stops as soon as nEnd is first reached.
							if(nNext == nEnd)
							{
								bIsFound = true;
								break;
							}
						}
					}
				}
				if(bIsFound)
					break;
			}
		}
		// Walks nPrevious back from the end and reverses. Example: 0 to 2 through 1 where 1 is
		// dangerous sets 1 to 1.1 and 2 to 2.1, giving [0, 1, 2].
		if(bIsFound)
		{
			idList.Clear();
			int nBack = nEnd;
			while(nBack != nStart)
			{
				idList.Add(nBack);
				nBack = pNode[nBack].nPrevious;
			}
			idList.Add(nStart);
			idList.Reverse();
			return idList.ToArray();
		}
		return null;//No way from nStart to nEnd
	}
	
	public bool IsDangerousCountry(int nId, ARMY_SIDE As, int PathPreference)
	{
		// Only with AVOIDOPPONENT or REFUSEOPPONENT: true when a neighbour holds an army of
		// another side.
		if((PathPreference & (PATHPREF_AVOIDOPPONENT | PATHPREF_REFUSEOPPONENT)) != 0)
		{
			MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
			Country country = GetCountry(nId);
			int ndx = -1;
			foreach(int nCountry in country.m_Infos.m_nNeighbourgArray)
			{
				ARMY_SIDE armySide = gameInfo.GetArmyOnMapId(nCountry, ref ndx);
				if(armySide != ARMY_SIDE.AS_Neutral && armySide != As)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public Country[] RemoveEnnemyCountry(ARMY_SIDE As, Country[] countryArray)
	{
		// Drops countries holding enemy armies; if that leaves nothing, the original array is
		// returned.
		List<Country> countryList = new List<Country>();
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
		int ndx = -1;
		foreach(Country ctry in countryArray)
		{
			ARMY_SIDE armySide = gameInfo.GetArmyOnMapId(ctry.m_Infos.m_nId, ref ndx);
			if(armySide == ARMY_SIDE.AS_Neutral || armySide == As)
			{
				countryList.Add(ctry);
			}
		}
		Country[] retArray = countryList.ToArray();
		if(retArray.Length == 0)
			return countryArray;
		return retArray;
	}
	
	private bool IsValidCountry(int nMapId, ARMY_SIDE As, int PathPreference, float fDist)
	{
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
		int ndx = -1;
		// Rejects enemy-held countries under AVOIDOPPONENT. It also rejects own armies unless
		// BIGARMY is set and the army is below size 2. A start (fDist 0) next to an enemy is
		// rejected under REFUSEOPPONENT.
		ARMY_SIDE armySide = gameInfo.GetArmyOnMapId(nMapId, ref ndx);
		if(armySide != ARMY_SIDE.AS_Neutral)
		{
			int nSize = gameInfo.ArmyArray[ndx].GetArmySize();
			if(armySide != As && (PathPreference & PATHPREF_AVOIDOPPONENT) != 0) //army on the country and it's not me -> not valid
			{
				return false;
			}
			if(armySide == As)
			{
				if((PathPreference & PATHPREF_BIGARMY) == 0 || nSize == 2)
					return false;
			}
		}
		if((PathPreference & PATHPREF_REFUSEOPPONENT) != 0 && fDist == 0 && IsDangerousCountry(nMapId, As, PathPreference))
			return false;
		return true;
	}
	
	//Info Press
	public void OnInfoPopupPress()
	{
		// Closes the intro or info text and resumes play; when the game has ended, the Map level
		// is reloaded.
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, false);
		PlaySfx(MapAudio.Aud_Btn, false);
		m_MapState = MapState.Map_Play;
		if(m_bIsGameEnded)
			Application.LoadLevel("Map");
	}
	
	public void OnSkipButtonPress(IUIObject obj)
	{
		// Skips the rest of the side's army phase: all its unplayed armies are marked played and
		// the weather step begins.
		PlaySfx(MapAudio.Aud_Btn, false);
		RemoveBlinkButton(m_SkipButton);
		MapInfo gameInfo = GameSingleton.Instance.GetMapInfo();
		for(int i=0; i<gameInfo.ArmyArray.Length; i++)
		{
			if(gameInfo.ArmyArray[i].nSide == m_TurnSide && !gameInfo.ArmyArray[i].bAlreadyPlay)
			{
				gameInfo.SetArmyPlayed(i);
			}
		}
		if(m_TurnStep == MapTurnStep.Step_SelectArmy || m_TurnStep == MapTurnStep.Step_SelectMove)
		{
			HideAllCountry();
			m_TurnStep = MapTurnStep.Step_SelectWeather;
		}
		EnableButtons(false, true);
	}
	
	public void OnMenuButtonPress(IUIObject obj)
	{
		PlaySfx(MapAudio.Aud_Btn, false);
		// Opens the menu and pauses. It remembers the state, whether the skip button was enabled
		// and the pause time, so Resume can restore them.
		if(m_MenuPopup != null)
		{
			m_MenuPopup.ShowHide(true);
			m_ResumeState = m_MapState;
			m_MapState = MapState.Map_Pause;
			m_bResumeButtons = m_SkipButton != null && m_SkipButton.controlIsEnabled;
			EnableButtons(false, false);
			m_PauseTime = Time.time;
		}
	}
	
	public void Resume()
	{
		// Restores the state and buttons, then shifts the move and tempo clocks by the pause
		// length: after a 4 s pause, fStartTime moves 4 s later, so nothing jumps.
		m_MenuPopup.ShowHide(false);
		m_MapState = m_ResumeState;
		EnableButtons(m_bResumeButtons, true);
		float fDelta = Time.time - m_PauseTime;
		m_MoveInfo.fStartTime += fDelta;
		if(m_TempoTime != -1)
			m_TempoTime += fDelta;
	}
	
	public void EnableMenuButton(bool bEnable)
	{
		if(m_MenuButton != null)
		{
			m_MenuButton.SetControlState(bEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		}
	}
	
	public void EnableSkipButton(bool bEnable)
	{
		if(m_SkipButton != null)
		{
			m_SkipButton.SetControlState(bEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		}
	}
	
	public void EnableButtons(bool bEnable, bool bMenuEnable)
	{
		// The skip button and the shop share one flag; the menu button has its own.
		EnableMenuButton(bMenuEnable);
		EnableSkipButton(bEnable);
		m_ShopPopup.EnableShop(bEnable);
	}
	
	public static int PlaySfx(MapAudio MAud, bool bLoop = false)
	{
		// Plays a clip from MapSfxArray and returns its channel, or -1 when the clip is missing.
		// Train, boat and Indian dance sounds mute the ambiance until UpdateSpecialSound sees
		// their channel stop.
		GameSingleton gameInst = GameSingleton.Instance;
		AssetHolder assetHolder = gameInst.AssetHolder;
		int nAud = (int)MAud;
		if(assetHolder.MapSfxArray.Length > nAud && assetHolder.MapSfxArray[nAud] != null)
		{
			int nChannel = gameInst.PlaySfx(assetHolder.MapSfxArray[nAud], bLoop);
			switch(MAud)
			{
				case MapAudio.Aud_Train:
				case MapAudio.Aud_BoatLeft:
				case MapAudio.Aud_IndianDance:
					if(nChannel != -1)
					{
						m_SpecialSound.bIsPlaying = true;
						m_SpecialSound.nChannel = nChannel;
						gameInst.MuteAmb();
					}
					break;
			}
			return nChannel;
		}
		return -1;
	}
	
	public void UpdateSpecialSound()
	{
		// Unmutes the ambiance once the special sound's channel stops playing.
		if(m_SpecialSound.bIsPlaying && m_SpecialSound.nChannel != -1)
		{
			GameSingleton gameInst = GameSingleton.Instance;
			if(!gameInst.IsChannelPlaying(m_SpecialSound.nChannel))
			{
				m_SpecialSound.bIsPlaying = false;
				gameInst.UnMuteAmb();
			}
		}
	}
	
	public static void StopSfx(int nChannel)
	{
		GameSingleton gameInst = GameSingleton.Instance;
		gameInst.StopSfx(nChannel);
	}
	
	public static void StopSfx()
	{
		// Forwards -1 as the channel; this is the call used to stop the train and weather loops.
		StopSfx(-1);
	}
		
	public void SetTransition(TransitionType TType)
	{
		// Builds the localized banner text with camp names filled in and switches to
		// Map_Transition. Battle, fort-attack and train-attack transitions also set the scene to
		// launch when they end. Nothing happens without a popup or during Map_Intro.
		if(m_TransitionPopup != null && m_MapState != MapState.Map_Intro)
		{
			MapInfo gInfo = GameSingleton.Instance.GetMapInfo();
			string sTxt = string.Empty;
			string sCamp = string.Empty;
			int nCount = 0;
			LangManager lang = LangManager.GetInstance();
			switch(TType)
			{
				case TransitionType.Trans_Battle:
					sTxt = lang.GetString("str_trans_05");
					sCamp = lang.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					sCamp = lang.GetString(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
					sTxt = sTxt.Replace("%CAMP2%", sCamp);
					m_SceneToGoAfterTransition = SceneFrom.From_Battle;
					break;
				case TransitionType.Trans_BattleLose:
					sTxt = lang.GetString("str_trans_07");
					sCamp = lang.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					break;
				case TransitionType.Trans_BattleWin:
					sTxt = lang.GetString("str_trans_06");
					sCamp = lang.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					break;
				case TransitionType.Trans_FortAttack:
					sTxt = lang.GetString("str_trans_08");
					sCamp = lang.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					sCamp = lang.GetString(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
					sTxt = sTxt.Replace("%CAMP2%", sCamp);
					m_SceneToGoAfterTransition = SceneFrom.From_Fort;
					break;
				case TransitionType.Trans_FortLose:
					sTxt = lang.GetString("str_trans_10");
					sCamp = lang.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					break;
				case TransitionType.Trans_FortWin:
					sTxt = lang.GetString("str_trans_09");
					sCamp = lang.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					break;
				case TransitionType.Trans_Move:
					sTxt = lang.GetString(!m_MapcontrollerArray[(int)m_TurnSide].IsIA() ? "str_trans_04" : "str_trans_04_B");
					sCamp = lang.GetString(!m_MapcontrollerArray[(int)m_TurnSide].IsIA() ? "str_you" : "str_opponent");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					break;
				case TransitionType.Trans_Train:
					sTxt = lang.GetString("str_trans_00");
					sCamp = lang.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					break;
				case TransitionType.Trans_TrainAttack:
					sTxt = lang.GetString("str_trans_01");
					sCamp = lang.GetString(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					sCamp = lang.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
					sTxt = sTxt.Replace("%CAMP2%", sCamp);
					m_SceneToGoAfterTransition = SceneFrom.From_Train;
					break;
				case TransitionType.Trans_TrainGain:
					sTxt = lang.GetString("str_trans_03");
					sCamp = lang.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					nCount = GetRailStationCount(m_TurnSide);
					sTxt = sTxt.Replace("%COUNT%", nCount.ToString());
					break;
				case TransitionType.Trans_TrainRobed:
					sTxt = lang.GetString("str_trans_03");
					sCamp = lang.GetString(m_TurnSide != ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					nCount = GetRailStationCount(m_TurnSide);
					sTxt = sTxt.Replace("%COUNT%", nCount.ToString());
					break;
				case TransitionType.Trans_Weather:
					sTxt = lang.GetString("str_trans_11");
					sCamp = lang.GetString(m_TurnSide == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					break;
				case TransitionType.Trans_IndianAttk:
					sTxt = lang.GetString("str_trans_12");
					sCamp = lang.GetString(m_nActualEvent == 0 ? "str_indians" : "str_mexicans");
					sTxt = sTxt.Replace("%OUTLAW%", sCamp);
					break;
				case TransitionType.Trans_IndianResult:
					sTxt = lang.GetString(m_bIsMapAttackAvoid ? "str_trans_13_B" : "str_trans_13");
					sCamp = lang.GetString(m_nActualEvent == 0 ? "str_indians" : "str_mexicans");
					sTxt = sTxt.Replace("%OUTLAW%", sCamp);
					if(m_bIsMapAttackAvoid)
						sCamp = lang.GetString(gInfo.GetCountrySide(m_nEventMapId) == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					else
						sCamp = lang.GetString(gInfo.GetCountrySide(m_nEventMapId) == ARMY_SIDE.AS_North ? "str_nordiste" : "str_sudiste");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					break;
				case TransitionType.Trans_Renfort:
					sTxt = lang.GetString("str_trans_14");
					break;
				case TransitionType.Trans_RenfortSuccess:
					sTxt = lang.GetString("str_trans_15");
					sCamp = lang.GetString(gInfo.GetCountrySide(m_nEventMapId) == ARMY_SIDE.AS_North ? "str_nordistes" : "str_sudistes");
					sTxt = sTxt.Replace("%CAMP%", sCamp);
					break;
			}
			m_TransitionPopup.StartAnim();
			m_TransitionPopup.SetText(sTxt);
			m_MapState = MapState.Map_Transition;
		}
	}
	
	public void ComputeBattleMapId(int nMapId)
	{
		// Two rolls pick the battlefield. The first sets bit 0x01 when it falls within the plain
		// percent. The second sets 0x02 within the canyon percent, or 0x04 within canyon plus
		// river. Example: plain 0.5, canyon 0.2, river 0.6 with rolls 0.3 and 0.7 give 0x05, so
		// map 3.
		GameContext gameCtxt = GameSingleton.Instance.gameContext;
		Country country = GetCountry(nMapId);
		float fRand = UnityEngine.Random.Range(0f, 1f);
		int nBattleMask = 0;
		nBattleMask |= fRand <= country.m_Infos.m_fPlainPercent ? 0x01 : 0x00;
		fRand = UnityEngine.Random.Range(0f, 1f);
		if(fRand <= country.m_Infos.m_fCanyonPercent)
			nBattleMask |= 0x02;
		else if(fRand <= (country.m_Infos.m_fCanyonPercent + country.m_Infos.m_fRiverPercent))
			nBattleMask |= 0x04;
		switch(nBattleMask)
		{
			case 0x00: gameCtxt.BattleMapId = 0; break;
			case 0x01: gameCtxt.BattleMapId = 2; break;
			case 0x02: gameCtxt.BattleMapId = 1; break;
			case 0x03: gameCtxt.BattleMapId = 5; break;
			case 0x04: gameCtxt.BattleMapId = 4; break;
			case 0x05: gameCtxt.BattleMapId = 3; break;
		}
	}
	
	public void PlayScene(Sce_Type Sce, bool bFreeze)
	{
		if(m_ScenePlayer != null)
		{
			// The scene uses the one-shot side override when set, otherwise the side to play.
			// Freezing enters Map_Sce and drops any scene pending after a transition.
			ARMY_SIDE As = m_ArmySideForScene == ARMY_SIDE.AS_Neutral ? m_TurnSide : m_ArmySideForScene;
			m_ArmySideForScene = ARMY_SIDE.AS_Neutral;
			m_ScenePlayer.PlayScene(Sce, As);
			if(bFreeze)
			{
				m_MapState = MapState.Map_Sce;
				m_SceneToPlayAfterTransition = Sce_Type.Sce_Count;
			}
		}
	}
	
	public void StopScene()
	{
		if(m_ScenePlayer != null)
		{
			m_ScenePlayer.StopScene();
		}
	}
	
	public Vector2 GetMoneyPosition(int nMoneyId)
	{
		// The money slot comes from the scene player, or the gold popup's position without one.
		if(m_ScenePlayer != null)
		{
			return m_ScenePlayer.GetMoneyPosition(nMoneyId);
		}
		return m_ArmyGoldPopup.transform.localPosition;
	}
	
	public void BlinkButton()
	{
		// Buttons toggle every half BUTTON_BLINKTIME: (elapsed mod 0.5) / 0.25 gives 0 in the
		// first quarter second and 1 in the second. A hovered button is left alone, and the first
		// call only starts the clock.
		UIButton[] buttonArray = m_BlinkInfo.ButtonList.ToArray();
		if(m_BlinkInfo.bIsBlinking && buttonArray.Length > 0)
		{
			float elapsTime = Time.time - m_BlinkInfo.fStartTime;
			int nFrame = (int)((elapsTime % BUTTON_BLINKTIME) / (BUTTON_BLINKTIME / 2));
			foreach(UIButton But in buttonArray)
			{
				if(But.controlState != UIButton.CONTROL_STATE.OVER)
					But.SetControlState(nFrame == 0 ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.ACTIVE);
			}
			
		}
		else
		{
			m_BlinkInfo.bIsBlinking = true;
			m_BlinkInfo.fStartTime = Time.time;
		}
	}
	
	public void AddBlinkButton(UIButton Btn)
	{
		// Lists ignore duplicates, so repeated adds from SelectArmy are harmless.
		if(!m_BlinkInfo.ButtonList.Contains(Btn))
		{
			m_BlinkInfo.ButtonList.Add(Btn);
		}
	}
	
	public void RemoveBlinkButton(UIButton Btn)
	{
		if(m_BlinkInfo.ButtonList.Contains(Btn))
		{
			m_BlinkInfo.ButtonList.Remove(Btn);
		}
	}
	
	public void CheckRailStationOwner()
	{
		// A railway is lit in its owner's colour when both end countries share a non-neutral side,
		// otherwise its highlight is hidden.
		int nCount = 0;
		foreach(RailWay rw in m_RailWayList)
		{
			if(HighLightRailArray != null && HighLightRailArray.Length > nCount && HighLightRailArray[nCount] != null)
			{
				Country country = GetCountry(rw.CountryIdArray[0]);
				Country countryEnd = GetCountry(rw.CountryIdArray[rw.CountryIdArray.Length -1]);
				if(country.m_Infos.m_ArmySide == countryEnd.m_Infos.m_ArmySide && countryEnd.m_Infos.m_ArmySide != ARMY_SIDE.AS_Neutral)
				{
					HighLightRailArray[nCount].SetColor(country.m_Infos.m_ArmySide == ARMY_SIDE.AS_North ? COLORNORTHRAIL : Country.COLORSOUTH);
					HighLightRailArray[nCount].gameObject.SetActiveRecursively(true);
				}
				else
					HighLightRailArray[nCount].gameObject.SetActiveRecursively(false);
			}
			nCount ++;
		}
	}
	
	void CheckIfCloseShop()
	{
		bool bDone = false;
		// While the info text is shown, taps are ignored. Otherwise a tap outside the shop's
		// collider box, centred on the shop, closes it.
		if(GameSingleton.Instance.infoPopup != null && GameSingleton.Instance.infoPopup.gameObject.active)
			bDone = true;
		if(!bDone && m_MapcontrollerArray[(int)m_TurnSide].IsActionPress())
		{
			Vector2 vInputPos = m_MapcontrollerArray[(int)m_TurnSide].GetInputPosition();
			BoxCollider sCollider = m_ShopPopup.GetComponent<BoxCollider>();
			if(sCollider != null)
			{
				Rect rect;
				rect = new Rect();
				rect.width = sCollider.size.x;
				rect.height = sCollider.size.y;
				rect.x = m_ShopPopup.transform.localPosition.x - rect.width/ 2;
				rect.y = m_ShopPopup.transform.localPosition.y - rect.height/ 2;
				if(!rect.Contains(vInputPos))
					m_ShopPopup.ShowHide(false, false);
			}
		}
	}
	
	private void TransformToIphone()
	{
	}
	
	public void CheckSaveBeforeExit()
	{
		//Treat the stop of money gained
		StopSfx();
		if(m_TurnStep == MapTurnStep.Step_MoneyGain)
		{
			//Validate the number of gold bag currently passed
			int nBagLeft = m_MoveInfo.nTotalGoldBag - m_MoveInfo.nActualGoldBag;
			if(nBagLeft != 0)
			{
				GameSingleton gameInst = GameSingleton.Instance;
				gameInst.GainArmyMoney(m_MoveInfo.GoldSide, nBagLeft);
			}
		}
	}
}

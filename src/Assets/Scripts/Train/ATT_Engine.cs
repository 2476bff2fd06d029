/*
 * Runs the train-attack minigame, in which a player on horseback chases a train. It extends
 * Engine: it builds the player, wagons, enemies, obstacles, wheel sprites and defender arrows,
 * then moves them every frame according to the game state. Train and player speed both come from
 * the scroll speed of the third animated background. SetSpeedCoef rescales that speed whenever the
 * player is hit, runs again, or the game is paused or resumed, and it re-bases the train position
 * so the train never jumps. The attacker wins when the locomotive's x drops below half the screen
 * width. The attacker loses when the player's heart count reaches zero.
 */
using UnityEngine;
using System;

public class ATT_Engine : Engine
{
	/// <summary>
	/// Members are cast to int and passed to PlaySfx, so their order is an index order: inserting a
	/// member shifts the value of every later one.
	/// </summary>
	public enum GAME_SOUNDS : int
	{
		GS_START = 0,
		GS_HEARTLIFE_LOST,
		GS_WIN,
		GS_LOSE,
		GS_P_JUMP,
		GS_P_HIT_TREE,
		GS_P_HIT_ROCK,
		GS_P_HIT_FALL,
		GS_P_CROUCH,
		GS_P_RELOAD,
		GS_P_SHOOT,
		GS_E_HIT,
		GS_E_JUMP,
		GS_ARROW
	}
	
	#region Members
	
	/// <summary>
	/// Callback signatures handed to the player, the enemies, the controllers and the obstacles;
	/// the private On... handlers below match them.
	/// </summary>
	public delegate void EnemyDisappearDelegate();
	
	public delegate void EnemyJumpDelegate();

	public delegate void StumbleDelegate(int nHeartLifeCount);
	
	public delegate void TreeDelegate(int nHeartLifeCount);
	
	public delegate void FallDelegate(int nHeartLifeCount);
	
	public delegate void RunDelegate();

	public delegate void PlayerShootDelegate(Vector2 v2ShootPos);

	public delegate void ObstacleDelegate(ATT_Obstacle.OBSTACLE_TYPE type);
	
	#region Game vars

	/// <summary>
	/// The single attacker, created in Init from one of two templates; Update reads its Y every
	/// frame without a null check, so Init must have created it.
	/// </summary>
	private ATT_Player               m_player = null;
	/// <summary>
	/// Horizontal scroll speed of background 2, set in SetSpeedCoef and fed to the enemy controller
	/// and the obstacles each frame.
	/// </summary>
	private float                    m_fPlayerSpeed = 0; 

	private ATT_Enemy[]              m_enemyArray = null;

	private ATT_PlayerActions        m_playerActions = null; // IA if single
	
	private ATT_EnemyActionsArray    m_enemyActions = null;

	public  AnimateBkg[]             m_animateBkgArray = null;
	/// <summary>
	/// Scroll speeds of the backgrounds as authored, captured in Start; SetSpeedCoef always scales
	/// from these, never from the current speeds, so repeated coefficients do not compound.
	/// </summary>
	private float[]                  m_fInitialBkgSpeedArray = null;
	
	// Tweak preferences with constructor ===============================
	/// <summary>
	/// The wagon size along X.
	/// </summary>
	public static float              WAGON_SIZE_X = 1020f;
	/// <summary>
	/// The m_f train speed.
	/// </summary>
	public static float              m_fTrainSpeed = 600f;

	/// <summary>
	/// Train x is m_fTrainInitialPosX + m_fTrainRelativeSpeed * m_fTrainAccumulatedTime. On a speed
	/// change the distance travelled so far is folded into the initial x and the time is reset.
	/// Example: relative speed 200 over 3 s adds 600 to the initial x, and the new speed then
	/// starts from that point.
	/// </summary>
	private float                    m_fTrainAccumulatedTime = 0;
	private float                    m_fTrainInitialPosX  = 0f;
	private float                    m_fTrainRelativeSpeed = 0f;

	public  GameObject[]             m_wagonTemplates = null;
	public  int                      m_nWagonCountToInstanciate = 0;
	/// <summary>
	/// Index 0 is the locomotive, placed furthest right; GetWagon counts from the opposite end.
	/// </summary>
	private ATT_Wagon[]              m_wagonArray = null;

	// For animations
	public  GameObject[]             m_wheelTemplates = null;
	private GameObject               m_wheelLoco = null ;
	/// <summary>
	/// Two wheel sets are placed per wagon, so 4 covers two wagons; the count must stay even
	/// because Update checks the limit only after each pair.
	/// </summary>
	private int                      m_nWheelWagonCount = 4 ;
	private GameObject[]             m_wheelWagonArray = null ;
	public  GameObject               m_machinistPrefab = null ;
	public  SuperSprite              m_machinistSprites = null ;
	public  SuperSprite              m_smokeChimneySprites = null ;
	public  SuperSprite              m_smokeWheelsSprites = null;
	
	/// <summary>
	/// The m_f enemy idle delay min.
	/// </summary>
	public static float              m_fEnemyIdleDelayMin = 1f;
	/// <summary>
	/// The m_f enemy idle delay max.
	/// </summary>
	public static float              m_fEnemyIdleDelayMax = 3f;

	/// <summary>
	/// The m_n enemy by wagon max.
	/// </summary>
	public static int                m_nEnemyByWagonMax = 4;

	// Obstacles
	public  GameObject               m_obstaclesTemplate = null;
	public  int                      m_nObstacleCountToInstanciate = 0;
	private ATT_Obstacle[]           m_obstacleArray = null;

	// Arrows for targets
	/// <summary>
	/// The arrow template.
	/// </summary>
	public GameObject                m_arrowTemplate = null;
	/// <summary>
	/// The m_n arrow count.
	/// </summary>
	public int                       m_nArrowCount = 0;
	/// <summary>
	/// Pool of defender arrow objects, positioned over visible window placements by MoveTrain.
	/// </summary>
	private GameObject[]             m_arrowArray = null;
	/// <summary>
	/// One flag per placement, indexed nNumWagon * m_nEnemyByWagonMax + nNumPlacement; a set flag
	/// keeps that placement's arrow hidden.
	/// </summary>
	private bool[]                   m_bUsedArrowArray=null;

	// Mini player
	public GameObject                m_miniTrainObj = null ;
	public PackedSprite              m_miniPlayerSprites = null ;
	/// <summary>
	/// Zero means not captured yet; Init records the sprite's authored x once and uses it as the
	/// left end of the progress bar.
	/// </summary>
	private float                    m_fMiniPlayerStartPosX = 0f;

	// Buttons
	public UIButton                  m_jumpBtn=null ;
	public UIButton                  m_bendDownBtn=null ;

	/// <summary>
	/// The m_warning obj.
	/// </summary>
	public GameObject                m_warningObj=null ;
	/// <summary>
	/// The m_warning sprite.
	/// </summary>
	public PackedSprite              m_warningSprite=null ;
	/// <summary>
	/// The m_warning BKG sprite.
	/// </summary>
	public PackedSprite              m_warningBkgSprite=null ;
	/// <summary>
	/// The m_f warning start time.
	/// </summary>
	private float                    m_fWarningStartTime=0f ;
	
	/// <summary>
	/// The m_run audio source.
	/// </summary>
	public AudioSource               m_runAudioSrc = null;
	/// <summary>
	/// The m_loco audio source.
	/// </summary>
	public AudioSource               m_locoAudioSrc = null;
	/// <summary>
	/// The m_wind audio source.
	/// </summary>
	public AudioSource               m_windAudioSrc = null;
	/// <summary>
	/// The m_wheel audio source.
	/// </summary>
	public AudioSource               m_wheelAudioSrc = null;
	/// <summary>
	/// The m_horn audio source.
	/// </summary>
	public AudioSource               m_hornAudioSrc = null;
	
	/// <summary>
	/// The horn is due once Time.time passes m_hornLastPlayTime + m_hornLastPlayDelay; the delay is
	/// re-rolled between 5 and 10 seconds after each play.
	/// </summary>
	private float                    m_hornLastPlayTime = 0f;
	private float                    m_hornLastPlayDelay = 5f;

	/// <summary>
	/// The m_f current speed.
	/// </summary>
	private float                    m_fCurrentSpeed = 1f;
	/// <summary>
	/// Coefficient saved by OnPause and restored by OnResume.
	/// </summary>
	private float					 m_fSpeedBeforePause = 1f;

	/// <summary>
	/// The m_f max sfx volume.
	/// </summary>
	private float                    m_fMaxSfxVolume = 1f;
	#endregion
	
	#endregion
	
	#region Properties
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static new ATT_Engine Instance
	{
		get
		{
			// The cast throws InvalidCastException if the shared instance is a different Engine
			// subclass.
			return (ATT_Engine)Engine.s_instance;
		}
	}
	
	/// <summary>
	/// Gets the params.
	/// </summary>
	/// <value>
	/// The params.
	/// </value>
	public new ATT_Params Params
	{
		get
		{
			// Casts the base class parameters; they must have been created as ATT_Params.
			return (ATT_Params)m_params;
		}
	}	
	#endregion
	
	#region Init
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		GameSingleton.Instance.ManageResolution(true);

		// BKG Initial Speeds
		if (m_animateBkgArray!=null)
		{
			// These speeds must be captured before anything calls SetSpeedCoef, because that
			// method multiplies them and would otherwise index a null array.
			int nAnimateBkgCount = m_animateBkgArray.Length;
			if (nAnimateBkgCount>0)
			{
				m_fInitialBkgSpeedArray = new float[nAnimateBkgCount];
				for (int i=0; i<nAnimateBkgCount; ++i)
				{
					m_fInitialBkgSpeedArray[i] = m_animateBkgArray[i].m_v2OffsetBySecond.x;
				}
			}
		}

		// Controllers
		InitControllers(GameSingleton.Instance.gameContext.m_TrainInfo.AttackerSide);

		// Init 
		base.Start ();

		// The saved SFX volume becomes the ceiling for the wind, wheel, locomotive, horn and run
		// sounds.
		m_fMaxSfxVolume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
		
		if(m_windAudioSrc != null)
			m_windAudioSrc.volume = m_fMaxSfxVolume;

		if(m_wheelAudioSrc != null)
			m_wheelAudioSrc.volume = m_fMaxSfxVolume;

		AssetHolder holder = GameSingleton.Instance.AssetHolder;
		// Starts the train ambiance taken from the shared asset holder.
		GameSingleton.Instance.gameContext.PlayAmbiance(holder.GameAmbArray[(int)GameAmbiance.GA_Train]);
	}	

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
		// Runs the base teardown first, then this class's Destroy, then drops the remaining
		// references.
		base.OnDestroy();

		// Destroy game objects
		Destroy ();

		// Release resources
		m_fInitialBkgSpeedArray = null;
		m_playerActions = null;
		m_enemyActions = null;
		m_animateBkgArray = null;
	}

	protected override Settings CreateSetting()
	{
		// Supplies the train-specific settings component that the base engine uses for its
		// parameters.
		return gameObject.AddComponent<ATT_Settings>();
	}
	
	/// <summary>
	/// Init parameters
	/// </summary>
	protected override void Init()
	{
		// Hearts are refreshed first; the override below shows them only for a human attacker.
		UpdateHeartLifes();

		int nWagonGroup = 0;
		float fWagonPosX = 0f;
		GameObject instObj = null;

		// Enemies per wagon, with the locomotive carrying none. Example: 10 enemies and 5 wagons
		// give ceil(10 / 4) = 3.
		int nEnemyGroupCount = Mathf.CeilToInt( (float)m_nEnemyCountToInstanciate / (float)(m_nWagonCountToInstanciate-1));
		// Fixes the per-wagon placement cap for this run; it sizes m_bUsedArrowArray and bounds
		// the arrow placements in MoveTrain and UseArrow.
		m_nEnemyByWagonMax = 6;
		
		///////////////
		// Init Player
		if ( m_playerTemplates != null )
		{
			// Template 0 is used for the north army and template 1 otherwise.
			GameObject playerTemplate = (m_bIsAttackerInNorthArmy) ? m_playerTemplates[0] : m_playerTemplates[1];
			instObj = InstantiateGameObject ( playerTemplate );
			m_player = (ATT_Player)instObj.AddComponent("ATT_Player");
			m_player.Init( m_nHeartLifeCountToInstanciate );
			m_player.SetOnStumbleDelegate(OnStumbleDetected);
			m_player.SetOnTreeDelegate(OnTreeDetected);
			m_player.SetOnFallDelegate(OnFallDetected);
			m_player.SetOnRunDelegate(OnRunDetected);

			// Init player buttons
			if(m_player != null)
			{
				// Jump and crouch buttons are shown only when a human controls the attacker.
				bool bIsButtonVisible = (m_attackerCtrl!=GAME_CONTROLLER.GC_AI); 

				if (m_jumpBtn != null)
				{
					m_jumpBtn.gameObject.SetActiveRecursively(bIsButtonVisible);
				}
				
				if (m_bendDownBtn != null)
				{
					m_bendDownBtn.gameObject.SetActiveRecursively(bIsButtonVisible);
				}

				// Init player actions
				if (!bIsButtonVisible)
				{
					// With no human attacker, the AI controller drives the player.
					m_playerActions = new ATT_PlayerAIController(m_player);
				}
				else
				{
					// A human attacker gets a controller bound to the two buttons; bIsP1 tells it
					// whether player one's mouse is the input.
					bool bIsP1 = (m_attackerCtrl == GAME_CONTROLLER.GC_P1_MOUSE);
					m_playerActions = new ATT_PlayerHumanController(m_player, bIsP1, m_jumpBtn, m_bendDownBtn);
				}

				if (m_playerActions != null)
				{
					// Both controller types report shots back to OnPlayerShoot, which spends
					// bullets and hit-tests enemies.
					m_playerActions.SetPlayerShootDelegate(OnPlayerShoot);
				}
			}
		}

		// The train motion is reset before SetSpeedCoef, so its fold adds nothing and speeds are
		// derived fresh from coefficient 1.
		m_fTrainInitialPosX = 0f;
		m_fTrainAccumulatedTime = 0f;
		m_fTrainRelativeSpeed = 0f;
		SetSpeedCoef( 1f );

		///////////////
		// Init Wagons
		if (m_wagonTemplates != null
		&& m_wagonTemplates.Length > 0
		&& m_nWagonCountToInstanciate > 0)
		{
			int nWagonTemplateCount = m_wagonTemplates.Length;
			m_wagonArray = new ATT_Wagon[m_nWagonCountToInstanciate];
			for (int i = 0; i < m_nWagonCountToInstanciate; ++i)
			{
				// Choose wagon group
				if (i == 0)
				{
					// Slot 0 always takes template 0, and slot 1 always takes the last template.
					nWagonGroup = 0; // // Loco
				}
				else if (i == 1)
				{
					nWagonGroup = nWagonTemplateCount - 1; // // Last wagon
				}
				else
				{
					// The integer Random.Range excludes its max, so middle wagons use templates 1
					// to count-2. Example: with 4 templates, slots from 2 on use template 1 or 2.
					nWagonGroup = UnityEngine.Random.Range( 1, nWagonTemplateCount-1);
				}

				// // Init
				fWagonPosX = ((float)m_nWagonCountToInstanciate - (float)i -0.5f) * ATT_Engine.WAGON_SIZE_X
					+ Tools.GetSuperCameraScreenWidth() * 0.5f;
				
				// Instanciation
				instObj = InstantiateGameObject ( m_wagonTemplates[nWagonGroup] );
				m_wagonArray[i] = (ATT_Wagon)instObj.AddComponent("ATT_Wagon");
				m_wagonArray[i].Init( fWagonPosX, i, nWagonGroup );
			}
		}

		// Wheels
		if(m_wheelTemplates != null
		&& m_wheelTemplates.Length==2) 
		{
			// Exactly two wheel templates are required: the locomotive wheels, then the wagon
			// wheels.
			m_wheelLoco = InstantiateGameObject (m_wheelTemplates[0]) ;

			m_wheelWagonArray = new GameObject[m_nWheelWagonCount];
			for (int i=0; i<m_nWheelWagonCount; ++i)
			{
				m_wheelWagonArray[i] = InstantiateGameObject (m_wheelTemplates[1]) ;
			}
		}

		/////////////////
		// Init Enemies
		if (m_enemyTemplates != null
		&&  m_enemyTemplates.Length > 0
		&&  m_nEnemyCountToInstanciate > 0)
		{
			int nEnemyTemplateCount = m_enemyTemplates.Length;
			
			// Init array
			m_enemyArray = new ATT_Enemy[m_nEnemyCountToInstanciate];
			if (m_enemyArray != null)
			{
				// Init index
				int nFirstIndex = 0;
				// The first half of the templates is used by default, and the second half when the
				// attacker is north. Only the first template of that half is instantiated.
				// Example: 4 templates and a north attacker give index 2.
				int nLastIndex = nEnemyTemplateCount / 2;
				if (m_bIsAttackerInNorthArmy)
				{
					nFirstIndex = nLastIndex;
					nLastIndex = nEnemyTemplateCount;
				}
				
				// Instanciation
				for (int i = 0; i < m_nEnemyCountToInstanciate; ++i)
				{
					// // ENEMY CHARACTER
					// Choose enemy type
					int nEnemyGroup = nFirstIndex;

					// Prepare instanciation
					int nWagonNum = Mathf.FloorToInt( (float)i / (float)nEnemyGroupCount );
					
					// Calc pos				
					fWagonPosX = nWagonNum * ATT_Engine.WAGON_SIZE_X
						+ Tools.GetSuperCameraScreenWidth() * 0.5f;
					
					// Instanciation
					instObj = InstantiateGameObject ( m_enemyTemplates[nEnemyGroup] );
					m_enemyArray[i] = (ATT_Enemy)instObj.AddComponent("ATT_Enemy");
					m_enemyArray[i].Init( fWagonPosX, nWagonNum, i % nEnemyGroupCount );
					m_enemyArray[i].SetEnemyDisappearDelegate(OnEnemyDisappearDetected);
					m_enemyArray[i].SetEnemyJumpDelegate(OnEnemyJumpDetected);
				}//for

				// Init enemy actions
				if (m_defenderCtrl == GAME_CONTROLLER.GC_AI)
				{
					// An AI defender gets the AI controller; otherwise a human controller is built
					// only when an arrow template exists, and m_enemyActions stays null without
					// one.
					m_enemyActions = new ATT_EnemyAIController( m_enemyArray, m_player.GetX() );
				}
				else if (m_arrowTemplate != null)
				{
					// Init arrows
					m_arrowArray = new GameObject[m_nArrowCount];
					for (int i=0; i<m_nArrowCount; ++i)
					{
						m_arrowArray[i] = InstantiateGameObject(m_arrowTemplate);
					}
					
					// Counts placements on wagons only, without the locomotive. Example: 5 slots
					// and a cap of 6 give 4 * 6 = 24 flags.
					int nPlacementsTotal = GetWagonCount() * m_nEnemyByWagonMax;
					m_bUsedArrowArray=new bool[nPlacementsTotal];
					for (int i=0; i<nPlacementsTotal; ++i)
					{
						m_bUsedArrowArray[i] = false;
					}
					
					bool bIsP1 = (m_defenderCtrl == GAME_CONTROLLER.GC_P1_MOUSE);
					m_enemyActions = new ATT_EnemyHumanController( m_enemyArray, m_player.GetX(), m_arrowArray, bIsP1 );
				}
				
				// Init common action with enemy
				if (m_enemyActions != null)
				{
					// Obstacle callbacks from either controller type go through
					// OnObstacleDetected.
					m_enemyActions.SetObstacleDelegate(OnObstacleDetected);
				}
			}
		}

		//////////////////
		// Init Obstacles
		if (m_obstaclesTemplate != null)
		{
			// Instanciation
			m_obstacleArray = new ATT_Obstacle[m_nObstacleCountToInstanciate];
			for (int i = 0; i < m_nObstacleCountToInstanciate; ++i)
			{
				// Instanciation
				instObj = InstantiateGameObject ( m_obstaclesTemplate );
				m_obstacleArray[i] = (ATT_Obstacle)instObj.AddComponent("ATT_Obstacle");
				// Each obstacle gets the player's x and reports hits through OnObstacleDetected.
				m_obstacleArray[i].Init( m_player.GetX(), OnObstacleDetected );
			}
		}

		// Init mini player
		if(m_miniPlayerSprites != null)
		{
			m_miniPlayerSprites.PlayAnim( m_bIsAttackerInNorthArmy ? "MiniHero_N" : "MiniHero_S" );

			// Captured only once, so a later Init does not treat an already moved sprite position
			// as the start.
			if(m_fMiniPlayerStartPosX == 0f)
				m_fMiniPlayerStartPosX = m_miniPlayerSprites.transform.localPosition.x;
		}

		// Starts the horn schedule from now; the first horn can sound 5 seconds later.
		m_hornLastPlayTime = Time.time;

		////////////
		// Init IHM
		InitWarning();
		
		// Init machinist
		if ( m_machinistPrefab != null )
		{
			// The spawned machinist replaces any inspector-assigned sprite in m_machinistSprites.
			GameObject machinistObj = InstantiateGameObject ( m_machinistPrefab );
			m_machinistSprites = machinistObj.GetComponent<SuperSprite>() ;
		}
		
		// Init common and superclass things
		base.Init ();
		
		// Bullets on top of wagons
		for (int i=0; i<m_nBulletCountToInstanciate; ++i)
		{
			// Each bullet icon is raised by 70 units in local Y after base.Init, over whatever
			// position base.Init leaves it at.
			Vector3 v3 = m_bulletArray[i].transform.localPosition ;
			v3.y += 70f ;
			m_bulletArray[i].transform.localPosition = v3 ;
		}
	}

	/// <summary>
	/// Destroy this instance
	/// </summary>
	protected override void Destroy()
	{
		// Player
		if (m_player != null)
		{
			// The player controller is torn down only inside this branch, so it remains if the
			// player is already null.
			m_player.Destroy();
			UnityEngine.Object.DestroyObject(m_player.gameObject);
			m_player = null;

			// Player actions
			if (m_playerActions != null)
			{
				m_playerActions.Destroy();
				m_playerActions = null;
			}
		}
		
		// Reset background speed
		SetSpeedCoef( 1f);
		
		// Wagons
		if (m_wagonArray != null)
		{
			for (int i = 0; i < m_wagonArray.Length; ++i)
			{
				if (m_wagonArray[i] != null)
				{
					m_wagonArray[i].Destroy();
					UnityEngine.Object.DestroyObject(m_wagonArray[i].gameObject);
					m_wagonArray[i] = null;
				}
			}
			m_wagonArray = null;
		}

		// wheels
		if (m_wheelLoco != null)
		{
			UnityEngine.Object.DestroyObject(m_wheelLoco);
			m_wheelLoco = null;
		}

		if(m_wheelWagonArray != null)
		{
			// Iterates m_nWheelWagonCount, the same count Init used to fill the array.
			for (int i = 0; i < m_nWheelWagonCount; ++i)
			{
				UnityEngine.Object.DestroyObject(m_wheelWagonArray[i].gameObject) ;
				m_wheelWagonArray[i] = null;
			}
			m_wheelWagonArray = null;
		}

		// Enemies
		if (m_enemyArray != null)
		{
			for (int i = 0; i < m_enemyArray.Length; ++i)
			{
				if (m_enemyArray[i] != null)
				{
					m_enemyArray[i].Destroy();
					UnityEngine.Object.DestroyObject( m_enemyArray[i].gameObject );
					m_enemyArray[i] = null;
				}
			}
			m_enemyArray = null;
		}

		// Enemy arrows
		if (m_arrowArray != null)
		{
			for (int i = 0; i < m_arrowArray.Length; ++i)
			{
				if (m_arrowArray[i] != null)
				{
					UnityEngine.Object.DestroyObject( m_arrowArray[i].gameObject );
					m_arrowArray[i] = null;
				}
			}
			m_arrowArray = null;
		}	

		// Obstacles
		if (m_obstacleArray != null)
		{
			for (int i = 0; i < m_obstacleArray.Length; ++i)
			{
				if (m_obstacleArray[i] != null)
				{
					UnityEngine.Object.Destroy( m_obstacleArray[i].gameObject );
					m_obstacleArray[i] = null;
				}
			}
			m_obstacleArray = null;
		}	

		// Machinist
		if (m_machinistSprites != null)
		{
			Debug.Log ("OnMachinist Destroy");
			UnityEngine.Object.Destroy(m_machinistSprites.gameObject);
			m_machinistSprites = null;
		}
		// Clearing the prefab means a later Init will not spawn another machinist.
		m_machinistPrefab = null;

		// Destroy common and superclass things
		base.Destroy();
	}
	#endregion
	
	#region Updates
	/// <summary>
	/// Updates once per frame.
	/// </summary>
	protected override void Update()
	{
		// Train position
		if (m_wagonArray != null
		&&  m_wagonArray.Length > 1)
		{
			// The locomotive x drives the win test, obstacle activation, progress ratio and
			// decoration offsets. This block needs at least two wagons, and m_player must exist.
			float fTrainX = m_wagonArray[0].GetX();
			float fScreenHalfWidth = Tools.GetSuperCameraScreenWidth() * 0.5f;
			float fPlayerPosY = m_player.GetY(); 
			
			// Update game parts according to game state
			switch (m_nState)
			{
				case GAME_STATE.GS_NONE:
				{
					break;
				}//none
				case GAME_STATE.GS_STARTING:
				{
					// init values
					if (m_arrowArray != null)
					{
						// Arrows stay hidden for as long as the game is starting.
						for (int i=0; i<m_nArrowCount; ++i)
						{
							m_arrowArray[i].SetActiveRecursively(false);
						}
					}
					break;
				}//start
				case GAME_STATE.GS_SETTINGS:
				{
					break;
				}//settings
				case GAME_STATE.GS_PLAYING:
				{
					m_bUseHitCursorOnGui	= false;
					// Train position
					MoveTrain();
					Vector2 v2EnemyPos = Vector2.zero;
					// Update enemy controller
					if (m_enemyActions != null)
					{
						m_enemyActions.UpdatePlayerSpeed(m_fPlayerSpeed);
						m_enemyActions.UpdatePlayerPosY(fPlayerPosY);
						m_enemyActions.UpdateActions();
						// The nearest enemy position feeds the player controller; it stays at zero
						// when there is no enemy controller.
						v2EnemyPos = m_enemyActions.GetNearEnemyPos();
					}
					// Update player controller
					if (m_playerActions != null)
					{
						m_playerActions.SetEnemyPos(v2EnemyPos);
						m_playerActions.UpdateActions();
					}
					// Game win
					if (m_wagonArray != null
					&&  fTrainX < fScreenHalfWidth)
					{
						ChangeState( GAME_STATE.GS_WIN);
						PlaySfx ((int)GAME_SOUNDS.GS_WIN);
					}
					break;
				}//true game
				case GAME_STATE.GS_WIN:
				{
					break;
				}//win
				case GAME_STATE.GS_LOSE:
				{
					// After a loss the train keeps moving away until quit is pressed.
					if (m_bQuitPressed) break;
					
					// Train position
					MoveTrain();
					// Update enemy controller
					if (m_enemyActions != null)
					{
						m_enemyActions.UpdatePlayerSpeed(m_fPlayerSpeed);
						m_enemyActions.UpdatePlayerPosY(fPlayerPosY);
						// Only the basic enemy actions run after a loss, while the player
						// controller plays the fall and end animations.
						m_enemyActions.UpdateBasicActions();
					}
					if (m_playerActions != null)
					{
						m_playerActions.UpdateForFall();
						m_playerActions.EndOfAnimationActions();
					}
					break;
				}//lose
				case GAME_STATE.GS_PAUSE:
				{
					break;
				}//pause
				case GAME_STATE.GS_QUIT:
				{
					break;
				}//quit
			}//switch
			
			// Obstacles
			bool bIsActiveObstacle = ((m_nState == GAME_STATE.GS_PLAYING)
			                          && (fTrainX > fScreenHalfWidth + ATT_Engine.WAGON_SIZE_X * 0.5f));
			// Obstacles may disappear when the attacker is not human or when the difficulty is
			// hard.
			bool bDisappearEnableObstacle = ((!m_bIsAttackerHumanPlayer) || (m_nPlayerDifficulty==GAME_DIFFICULTY.GD_HARD));
			for (int i=0; i<m_nObstacleCountToInstanciate; ++i)
			{
				m_obstacleArray[i].UpdateObstacle(bIsActiveObstacle, m_fPlayerSpeed, bDisappearEnableObstacle);
				
				if ((m_attackerCtrl==GAME_CONTROLLER.GC_AI)
				&&  m_playerActions != null
				&&  m_obstacleArray[i].IsActivated() )
				{
					// The AI player learns the x and type of active obstacles; when several are
					// active, the last one in the array wins.
					m_playerActions.SetObstaclePosX( m_obstacleArray[i].GetX());
					m_playerActions.SetObstacleType( m_obstacleArray[i].GetObstacleType());
				}
			}//for
			
			// fGameRatio is progress toward the win. Example: with 5 slots and a half width of
			// 512, the span is 5100 - 512 = 4588. A locomotive at 5102 gives (4588 - 5102 + 512) /
			// 4588 ≈ 0, and one at 512 gives exactly 1.
			float fSimulationLastWagonPosX = (m_wagonArray.Length) * ATT_Engine.WAGON_SIZE_X - fScreenHalfWidth;
			float fGameRatio = (fSimulationLastWagonPosX - fTrainX + fScreenHalfWidth) / fSimulationLastWagonPosX;
			
			// Move Mini player
			if (m_miniPlayerSprites != null
			&&  m_miniTrainObj != null
			&&  m_wagonArray != null)
			{
				Vector3 v3MiniPos = m_miniPlayerSprites.transform.localPosition;
				// Mathf.Lerp clamps the ratio to 0..1, so the mini player stops at 50 units left
				// of the mini train.
				v3MiniPos.x = Mathf.Lerp( m_fMiniPlayerStartPosX, m_miniTrainObj.transform.localPosition.x - 50f, fGameRatio);
				m_miniPlayerSprites.transform.localPosition = v3MiniPos;
			}
			
			// machinist
			if ( m_machinistSprites != null
			&& m_wagonArray != null)
			{
				Vector3 v3 = m_machinistSprites.transform.localPosition ;
				// The machinist, smoke and locomotive wheel sprites follow fixed offsets from the
				// locomotive.
				v3.x = m_wagonArray[0].GetX() - 557f ;
				v3.y = m_wagonArray[0].GetY() - 343f ;
				m_machinistSprites.transform.localPosition = v3;
			}

			// Smoke
			if ( m_smokeChimneySprites != null
			&& m_wagonArray != null)
			{
				Vector3 v3 = m_smokeChimneySprites.transform.localPosition ;
				v3.x = m_wagonArray[0].GetX() - 420f ;
				v3.y = m_wagonArray[0].GetY() - 50f ;
				m_smokeChimneySprites.transform.localPosition = v3;
			}

			if ( m_smokeWheelsSprites != null
			&& m_wagonArray != null)
			{
				Vector3 v3 = m_smokeWheelsSprites.transform.localPosition ;
				v3.x = m_wagonArray[0].GetX() - 425f ;
				v3.y = m_wagonArray[0].GetY() - 455f ;
				m_smokeWheelsSprites.transform.localPosition = v3;
			}

			// Wheels
			if ( m_wheelLoco != null
			&& m_wagonArray != null)
			{
				Vector3 v3 = m_wheelLoco.transform.localPosition ;
				v3.x = m_wagonArray[0].GetX() - 338f ;
				v3.y = m_wagonArray[0].GetY() - 457f ;
				m_wheelLoco.transform.localPosition = v3 ;
			}

			if (m_wheelWagonArray!=null
			&&  m_wagonArray!=null)
			{
				// Find  wagons in the screen
				float fHalfScreenWidth = Tools.GetSuperCameraScreenWidth() * 0.5f ;
				int nNumWheel = 0 ;
				int nWagonCount = GetWagonCount() ;
				// GetWagon(i) for i below GetWagonCount walks from the back toward the locomotive
				// without reaching it. Each wagon whose x is past the left edge minus 50 gets
				// wheel sets at x-810 and x-215, until all 4 are used.
				for ( int i=0 ; i < nWagonCount ; ++i )
				{
					ATT_Wagon w = GetWagon( i ) ;
					if ( w != null )
					{
						float f ;
						float fPosY ;
						f = w.GetX () ;
						fPosY = w.GetY () ;		// Raise back wagons
						if ( f > -fHalfScreenWidth - 50f )
						{
							Vector3 v3 = m_wheelWagonArray[nNumWheel].transform.localPosition ;
							v3.x = f - 810f ;
							v3.y = fPosY - 475f ;
							m_wheelWagonArray[nNumWheel].SetActiveRecursively(true);
							m_wheelWagonArray[nNumWheel++].transform.localPosition = v3 ;
							v3.x = f - 215f ;
							m_wheelWagonArray[nNumWheel].SetActiveRecursively(true);
							m_wheelWagonArray[nNumWheel++].transform.localPosition = v3 ;
							if ( nNumWheel == m_nWheelWagonCount ) break ;
						}
					}
				} //for
				// If fewer than 4 sets were placed, the next set goes under the locomotive at
				// x-810 and the rest are hidden.
				if ( nNumWheel != m_nWheelWagonCount )
				{
					// Could only instanciate start of wagons
					Vector3 v3 = m_wheelWagonArray[nNumWheel].transform.localPosition ;
					v3.x = m_wagonArray[0].GetX() - 810f ;
					v3.y = m_wagonArray[0].GetY() - 476f ;
					m_wheelWagonArray[nNumWheel++].transform.localPosition = v3 ;
					for (int i = nNumWheel; i < m_nWheelWagonCount; ++i)
					{
						m_wheelWagonArray[i].SetActiveRecursively(false);
					}
				}
			}

			// Update train audio
			if(m_locoAudioSrc != null)
			{
				// Locomotive volume grows with progress, up to the SFX ceiling.
				m_locoAudioSrc.volume = fGameRatio * m_fMaxSfxVolume;
			}

			// The horn sounds only before 80% progress, at a volume scaled by progress.
			if(m_hornAudioSrc != null
			&& fGameRatio < 0.8f
			&& Time.time > m_hornLastPlayTime+m_hornLastPlayDelay)
			{
				m_hornAudioSrc.volume = fGameRatio * m_fMaxSfxVolume;
				m_hornAudioSrc.Play();
				
				// Middle date between triggers = ok => no cumulative delay
				m_hornLastPlayTime += m_hornLastPlayDelay;
				
				m_hornLastPlayDelay = UnityEngine.Random.Range(5.0f, 10f);
			}
			
			// Update warning
			UpdateWarning();	
		}

		// Other updates
		base.Update ();
	}
	
	/// <summary>
	/// Changes the state.
	/// </summary>
	/// <param name='state'>
	/// State.
	/// </param>
	public override void ChangeState(GAME_STATE state)
	{
		// The base class handles the state change first; this override records the train result
		// and triggers state effects.
		base.ChangeState(state);

		switch(state)
		{
		case GAME_STATE.GS_WIN:
			// The stored result is read by ShowEndPopup to pick the win or lose text.
			GameSingleton.Instance.gameContext.m_TrainInfo.Tr = TrainResult.TR_Att_Complete;
			if (m_machinistSprites != null)
				m_machinistSprites.PlayAnim("HandsUp");
			if (m_playerActions != null)
			{
				m_playerActions.Action(ATT_PlayerActions.PLAYER_ACTION.PA_WIN);
			}
			break;
		case GAME_STATE.GS_LOSE:
			GameSingleton.Instance.gameContext.m_TrainInfo.Tr = TrainResult.TR_Att_Defeat;
			break;
		case GAME_STATE.GS_QUIT:
			// Records the train as the scene being left.
			GameSingleton.Instance.gameContext.m_FromScene = SceneFrom.From_Train;
			break;
		default:
			break;
		}
	}

	public void PlayMachinistAnim(string sAnim)
	{
		// Needs m_machinistSprites to be set. Parenting it to the main camera makes the machinist
		// follow camera moves.
		m_machinistSprites.PlayAnim(sAnim);
			
		// Camera linked to camera movements
		Tools.SetParentCamera( m_machinistSprites.gameObject, m_MainCamera.gameObject);
	}
	
	#endregion

	#region Tuning
	/// <summary>
	/// Init the game tuning
	/// </summary>
	protected override void InitGameTuning()
	{
		// Original parameters depend on both difficulties and on whether the attacker is human;
		// current, min and max come from the settings.
		ATT_Params paramsOrigin = (ATT_Params)m_settings.GetOriginalParams( m_nPlayerDifficulty, m_nEnemyDifficulty, (m_attackerCtrl!=GAME_CONTROLLER.GC_AI) );
		ATT_Params paramsCurrent = (ATT_Params)m_params;
		ATT_Params paramsMin = (ATT_Params)m_settings.m_minParams;
		ATT_Params paramsMax = (ATT_Params)m_settings.m_maxParams;

		// Capacity 17 matches the AddVariable calls. Their order defines the indices that
		// UpdateGameTuning and SaveGameTuning use, so all three methods must change together.
		m_gameTuning = new GameTuning(17);
		m_gameTuning.AddVariable("Heart Lifes", paramsOrigin.m_nHeartLifeCount, paramsCurrent.m_nHeartLifeCount, paramsMin.m_nHeartLifeCount, paramsMax.m_nHeartLifeCount	, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Player Shoot Delay", paramsOrigin.m_fPlayerShootDelay, paramsCurrent.m_fPlayerShootDelay, paramsMin.m_fPlayerShootDelay, paramsMax.m_fPlayerShootDelay);
		m_gameTuning.AddVariable("AI Shoot Range", paramsOrigin.m_fAiShootRange, paramsCurrent.m_fAiShootRange, paramsMin.m_fAiShootRange, paramsMax.m_fAiShootRange);
		m_gameTuning.AddVariable("AI Shoot Delay", paramsOrigin.m_fAiShootDelay, paramsCurrent.m_fAiShootDelay, paramsMin.m_fAiShootDelay, paramsMax.m_fAiShootDelay);
		m_gameTuning.AddVariable("AI Shoot Random", paramsOrigin.m_fAiShootRandom, paramsCurrent.m_fAiShootRandom, paramsMin.m_fAiShootRandom, paramsMax.m_fAiShootRandom);
		m_gameTuning.AddVariable("AI Jump Range", paramsOrigin.m_fAiJumpRange, paramsCurrent.m_fAiJumpRange, paramsMin.m_fAiJumpRange, paramsMax.m_fAiJumpRange);
		m_gameTuning.AddVariable("Enemy Count", paramsOrigin.m_nEnemyCount, paramsCurrent.m_nEnemyCount, paramsMin.m_nEnemyCount, paramsMax.m_nEnemyCount, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Enemy By Wagon Max", paramsOrigin.m_nEnemyByWagonMax, paramsCurrent.m_nEnemyByWagonMax, paramsMin.m_nEnemyByWagonMax, paramsMax.m_nEnemyByWagonMax, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Enemy Idle Delay Min", paramsOrigin.m_fEnemyIdleDelayMin, paramsCurrent.m_fEnemyIdleDelayMin, paramsMin.m_fEnemyIdleDelayMin, paramsMax.m_fEnemyIdleDelayMin,TuningVariable.VAR_TYPE.VT_FLOAT,true);
		m_gameTuning.AddVariable("Max", paramsOrigin.m_fEnemyIdleDelayMax, paramsCurrent.m_fEnemyIdleDelayMax, paramsMin.m_fEnemyIdleDelayMax, paramsMax.m_fEnemyIdleDelayMax);
		m_gameTuning.AddVariable("Player Bullet Count", paramsOrigin.m_nBulletCount, paramsCurrent.m_nBulletCount, paramsMin.m_nBulletCount, paramsMax.m_nBulletCount, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Bullet Reload Time", paramsOrigin.m_fBulletReloadTime, paramsCurrent.m_fBulletReloadTime, paramsMin.m_fBulletReloadTime, paramsMax.m_fBulletReloadTime);
		m_gameTuning.AddVariable("Wagon Count", paramsOrigin.m_nWagonCount, paramsCurrent.m_nWagonCount, paramsMin.m_nWagonCount, paramsMax.m_nWagonCount, TuningVariable.VAR_TYPE.VT_INT);
		m_gameTuning.AddVariable("Obstacle Time Min", paramsOrigin.m_fObstacleMinTime, paramsCurrent.m_fObstacleMinTime, paramsMin.m_fObstacleMinTime, paramsMax.m_fObstacleMinTime, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", paramsOrigin.m_fObstacleMaxTime, paramsCurrent.m_fObstacleMaxTime, paramsMin.m_fObstacleMaxTime, paramsMax.m_fObstacleMaxTime);
		m_gameTuning.AddVariable("Train Speed Ratio", paramsOrigin.m_fTrainSpeedRatio, paramsCurrent.m_fTrainSpeedRatio, paramsMin.m_fTrainSpeedRatio, paramsMax.m_fTrainSpeedRatio);
		m_gameTuning.AddVariable("Horse Speed Ratio", paramsOrigin.m_fHorseSpeedRatio, paramsCurrent.m_fHorseSpeedRatio, paramsMin.m_fHorseSpeedRatio, paramsMax.m_fHorseSpeedRatio);
	}

	/// <summary>
	/// Updates the game tuning with free values
	/// </summary>
	protected override void UpdateGameTuning()
	{
		ATT_Params paramsOrigin = (ATT_Params)m_settings.GetOriginalParams( m_nPlayerDifficulty, m_nEnemyDifficulty, (m_attackerCtrl!=GAME_CONTROLLER.GC_AI) );
		ATT_Params paramsCurrent = (ATT_Params)m_params;

		// Indices follow the AddVariable order in InitGameTuning.
		m_gameTuning.SetValue(0, paramsOrigin.m_nHeartLifeCount, paramsCurrent.m_nHeartLifeCount);
		m_gameTuning.SetValue(1, paramsOrigin.m_fPlayerShootDelay, paramsCurrent.m_fPlayerShootDelay);
		m_gameTuning.SetValue(2, paramsOrigin.m_fAiShootRange, paramsCurrent.m_fAiShootRange);
		m_gameTuning.SetValue(3, paramsOrigin.m_fAiShootDelay, paramsCurrent.m_fAiShootDelay);
		m_gameTuning.SetValue(4, paramsOrigin.m_fAiShootRandom, paramsCurrent.m_fAiShootRandom);
		m_gameTuning.SetValue(5, paramsOrigin.m_fAiJumpRange, paramsCurrent.m_fAiJumpRange);
		m_gameTuning.SetValue(6, paramsOrigin.m_nEnemyCount, paramsCurrent.m_nEnemyCount);
		m_gameTuning.SetValue(7, paramsOrigin.m_nEnemyByWagonMax, paramsCurrent.m_nEnemyByWagonMax);
		m_gameTuning.SetValue(8, paramsOrigin.m_fEnemyIdleDelayMin, paramsCurrent.m_fEnemyIdleDelayMin);
		m_gameTuning.SetValue(9, paramsOrigin.m_fEnemyIdleDelayMax, paramsCurrent.m_fEnemyIdleDelayMax);
		m_gameTuning.SetValue(10, paramsOrigin.m_nBulletCount, paramsCurrent.m_nBulletCount);
		m_gameTuning.SetValue(11, paramsOrigin.m_fBulletReloadTime, paramsCurrent.m_fBulletReloadTime);
		m_gameTuning.SetValue(12, paramsOrigin.m_nWagonCount, paramsCurrent.m_nWagonCount);
		m_gameTuning.SetValue(13, paramsOrigin.m_fObstacleMinTime, paramsCurrent.m_fObstacleMinTime);
		m_gameTuning.SetValue(14, paramsOrigin.m_fObstacleMaxTime, paramsCurrent.m_fObstacleMaxTime);
		m_gameTuning.SetValue(15, paramsOrigin.m_fTrainSpeedRatio, paramsCurrent.m_fTrainSpeedRatio);
		m_gameTuning.SetValue(16, paramsOrigin.m_fHorseSpeedRatio, paramsCurrent.m_fHorseSpeedRatio);
	}

	/// <summary>
	/// Updates the game tuning
	/// </summary>
	protected override void SaveGameTuning()
	{
		ATT_Params paramsCurrent = (ATT_Params)m_params;
		
		// Integer parameters are read back with GetValueInt, and float ones with GetValue.
		paramsCurrent.m_nHeartLifeCount = m_gameTuning.GetValueInt(0);
		paramsCurrent.m_fPlayerShootDelay = m_gameTuning.GetValue(1);	
		paramsCurrent.m_fAiShootRange = m_gameTuning.GetValue(2);	
		paramsCurrent.m_fAiShootDelay = m_gameTuning.GetValue(3);	
		paramsCurrent.m_fAiShootRandom = m_gameTuning.GetValue(4);	
		paramsCurrent.m_fAiJumpRange = m_gameTuning.GetValue(5);	
		paramsCurrent.m_nEnemyCount = m_gameTuning.GetValueInt(6);	
		paramsCurrent.m_nEnemyByWagonMax = m_gameTuning.GetValueInt(7);	
		paramsCurrent.m_fEnemyIdleDelayMin = m_gameTuning.GetValue(8);	
		paramsCurrent.m_fEnemyIdleDelayMax = m_gameTuning.GetValue(9);	
		paramsCurrent.m_nBulletCount = m_gameTuning.GetValueInt(10);	
		paramsCurrent.m_fBulletReloadTime = m_gameTuning.GetValue(11);	
		paramsCurrent.m_nWagonCount = m_gameTuning.GetValueInt(12);
		paramsCurrent.m_fObstacleMinTime = m_gameTuning.GetValue(13);	
		paramsCurrent.m_fObstacleMaxTime = m_gameTuning.GetValue(14);
		paramsCurrent.m_fTrainSpeedRatio = m_gameTuning.GetValue(15);
		paramsCurrent.m_fHorseSpeedRatio = m_gameTuning.GetValue(16);

		// Pushes the saved values into the instance counts, so the next Init builds with them.
		UpdateCountToInstantiate();
	}
	
	/// <summary>
	/// Updates the count to instantiate with free values
	/// </summary>
	protected override void UpdateCountToInstantiate()
	{
		ATT_Params paramsCurrent = (ATT_Params)m_params;
		
		// Init later overwrites m_nEnemyByWagonMax with 6 whenever it runs.
		m_nHeartLifeCountToInstanciate = paramsCurrent.m_nHeartLifeCount;
		m_nEnemyByWagonMax = paramsCurrent.m_nEnemyByWagonMax;
		m_fEnemyIdleDelayMin = paramsCurrent.m_fEnemyIdleDelayMin;
		m_fEnemyIdleDelayMax = paramsCurrent.m_fEnemyIdleDelayMax;
		m_nEnemyCount = paramsCurrent.m_nEnemyCount;
		m_nEnemyCountToInstanciate = paramsCurrent.m_nEnemyCount;
		m_nBulletCount = paramsCurrent.m_nBulletCount;
		m_nBulletCountToInstanciate = paramsCurrent.m_nBulletCount;
		m_nWagonCountToInstanciate = paramsCurrent.m_nWagonCount;
	}
	#endregion

	#region Helpers
	/// <summary>
	/// Gets the explication text.
	/// </summary>
	/// <returns>
	/// The explication text.
	/// </returns>
	protected override string GetExplicationText()
	{
		// Help text in French giving the goal and the attacker and defender controls.
		string text = "=== ATTAQUE DU TRAIN ===\n\n" ;
		text += "Objectif : Rattraper la locomotive pour arreter le train !\n\n" ;
		text += "Commandes 'Attaquant' :\n" ;
		text += " - Cliquer sur le cheval pour se baisser face a une branche d'arbre\n";
		text += " - Emmener le cheval vers le haut pour sauter les obstacles\n" ;
		text += " - Cliquer sur un ennemi pour le tuer\n\n" ;
		text += "Commandes 'Defenseur' :\n" ;
		text += " - Cliquer sur une fleche bleue pour faire apparaitre un defenseur\n" ;
		return text ;
	}

	/// <summary>
	/// Update heart lifes
	/// </summary>
	protected override void UpdateHeartLifes()
	{
		// Heart icons are managed only when a human plays the attacker.
		if (m_bIsAttackerHumanPlayer)
		{
			base.UpdateHeartLifes();
		}
	}

	/// <summary>
	/// Gets a wagon, counted from the back of the train.
	/// </summary>
	/// <param name='nNumWagon'>
	/// N num wagon.
	/// </param>
	/// <returns>
	/// The wagon, or null if out of range.
	/// </returns>
	public ATT_Wagon GetWagon(int nNumWagon)
	{
		// Counts from the back of the array. Example: with 5 slots, wagon 0 is index 4 and wagon 4
		// is index 0, the locomotive. Out-of-range numbers return null.
		if ((nNumWagon >= 0) && (nNumWagon < m_nWagonCountToInstanciate))
		{
			int nIndex = m_nWagonCountToInstanciate - nNumWagon - 1;
			if ((nIndex >= 0) && (nIndex < m_wagonArray.Length))
			{
				return m_wagonArray[nIndex];
			}
		}
		return null;
	}

	/// <summary>
	/// Gets the wagon count, locomotive excluded.
	/// </summary>
	/// <returns>
	/// The wagon count.
	/// </returns>
	public int GetWagonCount()
	{
		// Excludes the locomotive; 0 slots gives -1, which makes the callers' loops run zero
		// times.
		return m_nWagonCountToInstanciate - 1;
	}

	/// <summary>
	/// Moves the train, its living enemies and the defender arrows.
	/// </summary>
	private void MoveTrain()
	{
		m_fTrainAccumulatedTime += Time.deltaTime;
		// Absolute train x for this frame; see the motion fields for how speed changes are folded
		// in.
		float fTrainPosX = m_fTrainInitialPosX + m_fTrainRelativeSpeed * m_fTrainAccumulatedTime;

		// Wagons
		for (int i = 0; i < m_nWagonCountToInstanciate; ++i)
		{
			// Every wagon receives the same train x.
			m_wagonArray[i].SetPosX(fTrainPosX);
		}

		// Living enemies
		for (int i = 0; i < m_nEnemyCountToInstanciate; ++i)
		{
			// Dead enemies are no longer carried by the train.
			if (!m_enemyArray[i].IsDead())
			{
				m_enemyArray[i].SetPosX(fTrainPosX);
			}
		}

		// Arrows for human defender
		if (m_defenderCtrl != GAME_CONTROLLER.GC_AI
		&&  m_arrowArray != null)
		{
			Vector3 v3ArrowPos = Vector3.zero;
			float fHalfScreenWidth = Tools.GetSuperCameraScreenWidth() * 0.5f;
			int nArrowIndex = 0;
			int nWagonCount = GetWagonCount();

			// Arrows are placed only while enemies remain; otherwise all of them are hidden below.
			if (m_nEnemyCount > 0)
			{
				for (int nNumWagon = 0; nNumWagon < nWagonCount; ++nNumWagon)
				{
					ATT_Wagon wagon = GetWagon(nNumWagon);
					// The placements on a wagon are bounded both by its windows and by the
					// per-wagon cap.
					int nPlacementCount = Mathf.Min(wagon.GetWindowCount(), m_nEnemyByWagonMax);
					for (int nNumPlacement = 0; nNumPlacement < nPlacementCount; ++nNumPlacement)
					{
						float fArrowPosX;
						ATT_Window window = wagon.GetWindow(nNumPlacement);
						if (window != null)
						{
							// Example: train x -200, wagon 2 and window x 300 give -200 + 2040 +
							// 300 = 2140, off screen for a width of 1024.
							fArrowPosX = fTrainPosX + nNumWagon * ATT_Engine.WAGON_SIZE_X + window.m_v2Position.x;
						}
						else
						{
							// Without a window the arrow is placed a full wagon left of the train
							// x.
							fArrowPosX = fTrainPosX - ATT_Engine.WAGON_SIZE_X;
						}

						// Visible on screen
						if (fArrowPosX > -fHalfScreenWidth - 50f
						&&  fArrowPosX < fHalfScreenWidth + 50f
						&&  nArrowIndex < m_nArrowCount
						&&  m_arrowArray[nArrowIndex] != null)
						{
							if (nArrowIndex == 0)
							{
								// The enemy controller learns the wagon and placement of arrow 0.
								m_enemyActions.SetFirstArrowWagon(nNumWagon);
								m_enemyActions.SetFirstArrowPlacement(nNumPlacement);
							}

							v3ArrowPos = m_arrowArray[nArrowIndex].transform.localPosition;
							v3ArrowPos.x = fArrowPosX;
							// Arrows bob at a quarter of the screen height, 10 units up and down,
							// at 5 radians per second.
							v3ArrowPos.y = Tools.GetSuperCameraScreenHeight() * 0.25f + Mathf.Sin(Time.time * 5f) * 10f;
							m_arrowArray[nArrowIndex].transform.localPosition = v3ArrowPos;

							int nUsedArrowIndex = nNumWagon * m_nEnemyByWagonMax + nNumPlacement;
							// An arrow whose placement was used by UseArrow stays hidden.
							m_arrowArray[nArrowIndex].SetActiveRecursively(!m_bUsedArrowArray[nUsedArrowIndex]);
							nArrowIndex++;
						}
					}
				}
			}

			// Hide unused arrows
			for (int i = nArrowIndex; i < m_nArrowCount; ++i)
			{
				m_arrowArray[i].SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// Updates the heart lifes.
	/// </summary>
	/// <param name='nHeartLifeCount'>
	/// N heart life count.
	/// </param>
	/// <param name='fNewSpeed'>
	/// F new speed.
	/// </param>
	private void UpdateHeartLifes(int nHeartLifeCount, float fNewSpeed)
	{
		// Hearts below the count show Full and the rest show Empty. Example: count 2 of 3 gives
		// Full, Full, Empty.
		for (int i=0; i<m_nHeartLifeCountToInstanciate; ++i)
		{
			m_heartLifeArray[i].PlayAnim((i<nHeartLifeCount) ? "Full":"Empty" );
		}

		if(nHeartLifeCount==0)
		{
			// No hearts left means a loss.
			ChangeState(GAME_STATE.GS_LOSE);
		}

		// Every call slows or stops the backgrounds and plays the heart-lost sound, including the
		// fall case.
		SetSpeedCoef(fNewSpeed);
		// Sfx
		PlaySfx((int)GAME_SOUNDS.GS_HEARTLIFE_LOST);
	}

	/// <summary>
	/// Raises the obstacle detected event.
	/// </summary>
	/// <param name='type'>
	/// Type.
	/// </param>
	private void OnObstacleDetected(ATT_Obstacle.OBSTACLE_TYPE type)
	{
		// Notify their respective controllers
		if (m_nState == GAME_STATE.GS_PLAYING)
			m_playerActions.OnObstacleDetected(type);
	}

	/// <summary>
	/// Changes the speed of the background animations
	/// </summary>
	/// <param name="fSpeedCoef">The new speed coef</param>
	private void SetSpeedCoef(float fSpeedCoef)
	{
		// Update standard backgrounds		
		m_fCurrentSpeed = fSpeedCoef;
		
		if (m_animateBkgArray!=null)
		{
			int nAnimateBkgCount = m_animateBkgArray.Length;
			if (nAnimateBkgCount>0)
			{
				for (int i=0; i<nAnimateBkgCount; ++i)
				{
					// Change background speed
					m_animateBkgArray[i].m_v2OffsetBySecond.x = m_fInitialBkgSpeedArray[i] * fSpeedCoef * Params.m_fHorseSpeedRatio;
					// Clears the background's accumulated time so the new speed starts from now.
					m_animateBkgArray[i].ResetAccumulatedTime();
					// Other things to update
					if (i==2) // In current order
					{
						// Save accumulated offset and accumulated time for train background
						m_fTrainInitialPosX += m_fTrainRelativeSpeed*m_fTrainAccumulatedTime;
						// Update new speeds
						m_fPlayerSpeed = m_animateBkgArray[i].m_v2OffsetBySecond.x; 
						// Example: train speed 600 at ratio 1 with a player speed of 400 gives
						// 200. A hit at coefficient 0.5 drops the player speed to 200, so the
						// train gains 400 per second.
						m_fTrainRelativeSpeed = m_fTrainSpeed * Params.m_fTrainSpeedRatio - m_fPlayerSpeed;
						// Reset accumulated time
						m_fTrainAccumulatedTime = 0f;
					}
				}
			}
		}

		// Update enemies if disabled
		if (m_enemyArray != null)
		{
			for (int i = 0, nCount = m_enemyArray.Length; i < nCount ; ++i)
			{
				// Only enemies the controller reports as jumped are re-based on the new speed.
				if ((m_enemyArray[i] != null) && m_enemyActions.HasJumped(i))
				{
					m_enemyArray[i].FixInitialPosX();
				}
			}
		}//for
		
		// Update obstacles
		if (m_obstacleArray!=null)
		{
			for (int i=0; i<m_nObstacleCountToInstanciate; ++i)
			{
				if (m_obstacleArray[i] != null)
				{
					// Obstacles are re-based so the speed change does not move them.
					m_obstacleArray[i].FixInitialPosX();
				}
			}//for
		}
	}

	/// <summary>
	/// Uses an arrow
	/// </summary>
	/// <param name='nNumWagon'>
	/// N num wagon.
	/// </param>
	/// <param name='nNumPlacement'>
	/// N num placement.
	/// </param>
	public void UseArrow( int nNumWagon, int nNumPlacement)
	{
		// Wagon and placement are range-checked. The window is marked taken and the arrow flagged.
		// Example: wagon 1 and placement 2 with a cap of 6 give flag 8.
		if ((nNumWagon>=0) && (nNumWagon<GetWagonCount()))
		{
			ATT_Wagon wagon = GetWagon( nNumWagon);
			if ((nNumPlacement>=0) && (nNumPlacement<m_nEnemyByWagonMax))
			{
				ATT_Window window = wagon.GetWindow( nNumPlacement);
				window.m_bIsFree = false;
				int nUsedArrowIndex = ((nNumWagon*m_nEnemyByWagonMax) + nNumPlacement);
				m_bUsedArrowArray[nUsedArrowIndex] = true;
			}
		}
	}

	/// <summary>
	/// Inits the warning.
	/// </summary>
	public void InitWarning()
	{
		if (m_warningObj != null && m_warningBkgSprite != null)
		{
			// Zero marks the warning inactive; the background is set to 75% opacity.
			m_fWarningStartTime=0f;
			m_warningObj.SetActiveRecursively( false);
			m_warningBkgSprite.SetColor( new Color(1f, 1f, 1f, 0.75f));
		}
	}

	/// <summary>
	/// Actives the warning.
	/// </summary>
	/// <param name='type'>
	/// Type.
	/// </param>
	public void ActiveWarning( ATT_Obstacle.OBSTACLE_TYPE type)
	{
		if (m_warningObj != null && m_warningSprite != null)
		{
			// Records the trigger time. UpdateWarning shows the warning from 1 to 2.25 seconds
			// later.
			m_fWarningStartTime = Time.time;

			Vector3	v3WarningPos = m_warningObj.transform.localPosition;
			// Orange by default; a crack turns it red with r 0.8 and g 0.1.
			Color	clrWarning = new Color(1f, 0.5f, 0f, 1f);
			
			v3WarningPos.x = Tools.GetSuperCameraScreenWidth() * 0.35f;

			switch (type)
			{
				case ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0:
				{
					// The warning's height depends on the obstacle: cracks low, rocks a little
					// higher, trees above the centre.
					v3WarningPos.y = -Tools.GetSuperCameraScreenHeight() * 0.3f;
					clrWarning.r = 0.8f;
					clrWarning.g = 0.1f;
					break;
				}
				case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_0:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_1:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_2:
				{
					v3WarningPos.y = -Tools.GetSuperCameraScreenHeight() * 0.2f;
					break;
				}
				case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_0:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_1:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_2:
				{
					v3WarningPos.y = Tools.GetSuperCameraScreenHeight() * 0.1f;
					break;
				}
			}

			m_warningObj.transform.position = v3WarningPos;
			m_warningSprite.SetColor( clrWarning);
		}
	}

	/// <summary>
	/// Updates the warning.
	/// </summary>
	private void UpdateWarning()
	{
		if (m_warningObj != null
		&& m_warningSprite != null
		&& m_fWarningStartTime != 0f)
		{
			// Example: a delta of 1.1 gives 0.1 mod 0.5, so the warning is on; 1.3 gives 0.3, so
			// it is off. This makes the sprite blink twice a second inside the window.
			float fDelta = Time.time - m_fWarningStartTime;
			if ((fDelta > 1f) && (fDelta < 2.25f))
			{
				m_warningObj.SetActiveRecursively(true);
				m_warningSprite.gameObject.active = ((fDelta%0.5f) < 0.25f);
			}
			else
			{
				// Outside the window the warning is hidden each frame, since the start time stays
				// nonzero.
				m_warningObj.SetActiveRecursively(false);
			}
		}
	}
	#endregion//Helpers

	#region Events
	/// <summary>
	/// Raises the stumble detected event.
	/// </summary>
	/// <param name='nHeartLifeCount'>
	/// N heart life count.
	/// </param>
	private void OnStumbleDetected(int nHeartLifeCount)
	{
		// Sfx
		PlaySfx((int)GAME_SOUNDS.GS_P_HIT_ROCK);
		// A stumble mutes the gallop and halves the speed.
		SetRunSoundVolume(0f);
		UpdateHeartLifes(nHeartLifeCount, 0.5f);
	}
	
	/// <summary>
	/// Raises the tree detected event.
	/// </summary>
	/// <param name='nHeartLifeCount'>
	/// N heart life count.
	/// </param>
	private void OnTreeDetected(int nHeartLifeCount)
	{
		// Sfx
		PlaySfx((int)GAME_SOUNDS.GS_P_HIT_TREE);
		SetRunSoundVolume(0f);
		// A tree hit is handled like a stumble, with its own sound.
		UpdateHeartLifes(nHeartLifeCount, 0.5f);
	}

	private void OnFallDetected(int nHeartLifeCount)
	{
		// Sfx
		PlaySfx((int)GAME_SOUNDS.GS_P_HIT_FALL);
		SetRunSoundVolume(0f);
		// A fall ignores the given count. It passes zero hearts, which forces a loss, and
		// coefficient 0, which stops the backgrounds.
		UpdateHeartLifes(0, 0f);
	}

	/// <summary>
	/// Raises the run detected event.
	/// </summary>
	private void OnRunDetected()
	{
		// Running again restores full speed and the gallop volume.
		SetSpeedCoef(1f);
		SetRunSoundVolume(m_fMaxSfxVolume);
	}

	private void OnEnemyDisappearDetected()
	{
		// Decrements the remaining enemy count when the attacker is not AI, then lets the
		// controller wake another enemy.
		if(m_attackerCtrl != GAME_CONTROLLER.GC_AI)
		{
			m_nEnemyCount--;
		}
		if (m_enemyActions != null)
		{
			m_enemyActions.WakeUpAnEnemy();
		}
	}

	private void OnEnemyJumpDetected()
	{
		// A jumping enemy lowers the remaining count when the defender is human.
		if(m_defenderCtrl != GAME_CONTROLLER.GC_AI)
		{
			m_nEnemyCount--;
		}
	}

	protected override void OnBulletReloaded()
	{
		// Reloaded Bullet
		 PlaySfx((int)GAME_SOUNDS.GS_P_RELOAD);
	}
	
	protected override void OnAllBulletsReloaded()
	{
		// Once all bullets are back, the player is told to run; m_playerActions must exist.
		m_playerActions.Action(ATT_PlayerActions.PLAYER_ACTION.PA_RUN);
	}
	
	/// <summary>
	/// Raises the player shoot event.
	/// </summary>
	/// <param name='v2ShootPos'>
	/// V2 shoot position.
	/// </param>
	private void OnPlayerShoot( Vector2 v2ShootPos)
	{
		// Player actions
		if (m_nBulletCount <= 0
		||  m_bulletArray == null)
		{
			// With no bullets left or no bullet icons, the shot is ignored.
			return;
		}

		// Consume bullet
		m_nBulletCount--;
		for (int i=0; i<m_nBulletCountToInstanciate; ++i)
		{
			// Icons below the new count show Full. Example: 3 icons and a count of 1 give Full,
			// Empty, Empty.
			m_bulletArray[i].PlayAnim((i < m_nBulletCount) ? "Full" : "Empty");
		}

		// Update enemies
		bool bIsShootTouchingEnemy = m_enemyActions.OnPlayerShoot( v2ShootPos);// Enemies actions
		
		// Shoot
		if (m_shootSprites != null)
		{
			Vector3 v3 = m_shootSprites.transform.position ;
			// Converts screen coordinates with a corner origin to centred ones. Example: (612,
			// 484) on a 1024x768 screen gives (100, 100).
			v3.x = v2ShootPos.x - Tools.GetSuperCameraScreenWidth () * 0.5f;
			v3.y = v2ShootPos.y - Tools.GetSuperCameraScreenHeight () * 0.5f;
			m_shootSprites.transform.localPosition = v3 ;
			m_shootSprites.gameObject.SetActiveRecursively(true);
			// Sprites animation
			m_shootSprites.PlayAnim( (bIsShootTouchingEnemy) ? "Touched":"Missed");
			// BKG animation
			m_shootTime = Time.time;
		}
		
		// Sfx
		PlaySfx((int)GAME_SOUNDS.GS_P_SHOOT);

		if (bIsShootTouchingEnemy)
		{
			// A hit adds the enemy-hit sound after the shot sound.
			PlaySfx((int)GAME_SOUNDS.GS_E_HIT);
		}
	}

	/// <summary>
	/// Sets the run sound volume
	/// </summary>
	/// <param name="fVolume">The new sound volume</param>
	public void SetRunSoundVolume(float fVolume)
	{
		if (m_runAudioSrc != null)
		{
			m_runAudioSrc.volume = fVolume;
		}
	}
	#endregion
	
	#region Overrides Methods
	protected override void ShowHelp(bool bQuitEnable)
	{
		// Closing the help resumes through OnResume.
		GameSingleton.Instance.ShowHelp(true, SceneFrom.From_Train, new DelegateOnHelpPress(OnResume), bQuitEnable);
	}
	
	protected override bool IsHelp()
	{
		MapInfo map = GameSingleton.Instance.GetMapInfo();
		// Asks the saved map info whether train help is due.
		return map.IsHelpShow (SceneFrom.From_Train);
	}

	protected override void OnPause()
	{
		base.OnPause();

		// Saves the coefficient and stops the backgrounds. SetSpeedCoef re-bases the train, so
		// resuming continues from the same x.
		m_fSpeedBeforePause = m_fCurrentSpeed;
		SetSpeedCoef(0f);

		if (m_playerActions!=null)
		{
			m_playerActions.OnPause();
		}

		if (m_enemyActions!=null)
		{
			m_enemyActions.OnPause();
		}		

		if (m_machinistSprites != null)
		{
			m_machinistSprites.PauseAnim();
		}

		if (m_smokeChimneySprites != null)
		{
			m_smokeChimneySprites.PauseAnim();
		}

		if (m_smokeWheelsSprites != null)
		{
			m_smokeWheelsSprites.PauseAnim();
		}

		if (m_wheelLoco != null)
		{
			// Wheel objects are paused through their PackedSprite component, if they have one.
			PackedSprite ps = m_wheelLoco.GetComponent<PackedSprite>() ;
			if (ps != null)
			{
				ps.PauseAnim ();
			}
		}
		if (m_wheelWagonArray != null)
		{
			for (int i = 0; i < m_nWheelWagonCount; ++i)
			{
				PackedSprite ps = m_wheelWagonArray[i].GetComponent<PackedSprite>() ;
				if (ps != null)
				{
					ps.PauseAnim ();
				}
			}
		}
	}

	protected override void OnResume()
	{
		base.OnResume();

		// Restores the pre-pause speed; the re-basing in SetSpeedCoef avoids a position jump.
		SetSpeedCoef(m_fSpeedBeforePause);

		if (m_playerActions!=null)
		{
			m_playerActions.OnResume();
		}
		
		if (m_enemyActions!=null)
		{
			m_enemyActions.OnResume();
		}		

		if (m_machinistSprites != null)
		{
			m_machinistSprites.UnpauseAnim();
		}

		if (m_smokeChimneySprites != null)
		{
			m_smokeChimneySprites.UnpauseAnim();
		}

		if (m_smokeWheelsSprites != null)
		{
			m_smokeWheelsSprites.UnpauseAnim();
		}
		
		if (m_wheelLoco != null)
		{
			PackedSprite ps = m_wheelLoco.GetComponent<PackedSprite>() ;
			if (ps != null)
			{
				ps.UnpauseAnim ();
			}
		}
		if (m_wheelWagonArray != null)
		{
			for (int i = 0; i < m_nWheelWagonCount; ++i)
			{
				PackedSprite ps = m_wheelWagonArray[i].GetComponent<PackedSprite>() ;
				if (ps != null)
				{
					ps.UnpauseAnim ();
				}
			}
		}
	}

	public override void ShowEndPopup()
	{
		// Another win = new achievement increment
		bool isWin = false;
		GameSingleton gInstance = GameSingleton.Instance;
		GameContext gCtx = gInstance.gameContext;
		// The key becomes str_train_ plus att_ or def_, then win or lose, following the human
		// side.
		string key = "str_train_" + (m_bIsAttackerHumanPlayer ? "att_" : "def_");

		// A human attacker wins on a completed attack; a human defender wins on any other result.
		// Either win adds one to the train achievement.
		if((gCtx.m_TrainInfo.Tr == TrainResult.TR_Att_Complete && m_bIsAttackerHumanPlayer) 
		|| (gCtx.m_TrainInfo.Tr != TrainResult.TR_Att_Complete && !m_bIsAttackerHumanPlayer))
		{
			isWin = true;
			gInstance.AddAchievement(GameCenterAchievement.GC_TrainAttackCount, 1);
		}
		key += (isWin ? "win" : "lose");
		
		// Raises the popup depth before showing the centred text, which is dismissed through
		// OnEndPopupPress.
		gInstance.SetInfoPopupZ(70f);
		gInstance.ShowInfoText(true, new DelegateOnInfoBtnPress(OnEndPopupPress), key, true);
		gInstance.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
	}
	#endregion
}

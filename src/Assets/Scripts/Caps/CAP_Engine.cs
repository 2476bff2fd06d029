/*
 * Runs the fort-capture shooting minigame on top of Engine. Init builds the hiding places, the
 * player and the enemies from templates, then links a player controller and an enemy AI controller
 * back to this class through shoot and hit callbacks. In the playing state both controllers update
 * each frame. Their callbacks spend bullets, place the shot marker, apply a two-second hit
 * cooldown, redraw heart and bullet sprites and switch to win or lose. State changes store the
 * fort result in the shared game context, and ShowEndPopup reads it back to choose its text. The
 * tuning methods copy CAP_Params fields to and from a twenty-slot GameTuning by fixed index and
 * set the counts Init builds from.
 */
using System;
using UnityEngine;

public class CAP_Engine : Engine
{
	//Sound enum
	public enum GAME_SOUNDS : int
	{
		GS_START = 0,						//Beginning
		GS_HEARTLIFE_LOST,					//Player lost a heart
		GS_BUTTON,							//Player press UI button
		GS_GAUGE_OVER,						//Player gauge is empty, he should hide

		//Player
		GS_P_SHOW,							//Player show to shoot
		GS_P_HIDE,							//Player hide from enemies
		GS_P_SHOOT,							//Player shoot
		GS_P_RELOAD,						//Player reload
		GS_P_HIT,							//Player is hit by enemy

		GS_WIN,
		GS_LOSE,
		GS_GUN_IMPACT,

		//Enemy
		GS_E_SHOW,							//Enemy show to shoot
		GS_E_HIDE,							//Enemy hide from player
		GS_E_SHOOT,							//Enemy shoot
		GS_E_HIT,							//Enemy is hit by player

	}

	private CAP_Player m_player;
	/// <summary>
	/// Time.time of the last enemy shot that reached the player; zero means the player has not been
	/// hit yet, which OnEnemyShoot treats as no cooldown.
	/// </summary>
	private float m_fLastPlayerHitTime;

	//Enemies 
	private CAP_Enemy[] m_enemyArray;
	
	//Hiding Places
	public GameObject[] m_hidingPlaceTemplates;				//Array of hiding place 
	public int m_nHidingPlaceCountToInstanciate;			//Total the total amount of hiding place to instantiate	

	public int m_nHidingPlaceCountToUse;					//The amount of hiding places enemies can use (it may different from total to leave some "empty place" to add randomness)

	private CAP_HidingPlace[] m_hidingPlaceArray;			//Array of hiding place initialized


	//Actions
	private CAP_PlayerActions m_playerActions;				//Player action manager
	private CAP_EnemyActionsArray m_enemyActions;			//Enemy action manager
	
	///Delegates
	public delegate void PlayerShootDelegate(Vector2 v2ShootPos);
	public delegate void EnemyShootDelegate();

	public delegate void PlayerHitDelegate(int nHeartLifeCount);
	public delegate void EnemyHitDelegate(int nEnemyInLifeCount);

	//UI
	public UIButton m_hideButton;								//Hide UI Button
	public UISlider m_gaugeSlider;								//Gauge UI Slider
	/// <summary>
	/// Multiplier lowered by OnEnemyHit as enemies die and reset to 1 in Init, because a static
	/// field keeps its value from one game to the next.
	/// </summary>
	public static float s_fEnemyPercentDelay = 1.0f;

	public AnimateBkg m_skyAnimateBkg;							//To manage parallax on clouds
	public Sprite m_bkgSprite;									//The sprite used as background BKG_ATT
	public Material[] m_bkgMaterialArray;						//Array of background materials (0 - human attacker, 1 - human defender)
	public PackedSprite m_flagSprites;							//Handles the fort flags

	public AudioSource m_loopAudioSrc;							//Loop sound Wall work


	/// <summary>
	/// Casts the base singleton, so it is only valid while the active Engine is a CAP_Engine.
	/// </summary>
	public static CAP_Engine Instance 
	{
		get 
		{
			return (CAP_Engine)s_instance;
		}
	}

	public CAP_Params Params 
	{
		get
		{
        	return (CAP_Params)m_params;
		}
    }

	/////////////////////////////////////////////////////////////////
	// Standard Unity and Engine functions
	/////////////////////////////////////////////////////////////////

	/// <summary>
	/// Inherited from Monobehaviour.
	/// </summary>
	protected override void Start()
	{
		GameSingleton.Instance.ManageResolution(true);			

		// Controllers are chosen from the fort's attacker side before base.Start runs; Init and
		// the tuning methods read m_attackerCtrl.
		InitControllers(GameSingleton.Instance.gameContext.m_FortInfo.AttackerSide);
		
		base.Start();

		if(m_loopAudioSrc != null)
		{
			// Loop volume is 80% of the saved SFX option, e.g. an option of 0.5 gives 0.4.
			m_loopAudioSrc.volume = 0.8f * GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
		}
		AssetHolder assetHolder = GameSingleton.Instance.AssetHolder;
		GameSingleton.Instance.gameContext.PlayAmbiance(assetHolder.GameAmbArray[(int)GameAmbiance.GA_Fort]);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Removes the spawned hiding places, player and enemies and releases both controllers.
		Destroy();
	}
	
	/// <summary>
	/// Create the application settings as a component of our gameObject.
	/// </summary>
	protected override Settings CreateSetting()
	{
		return (Settings)this.gameObject.AddComponent("CAP_Settings");
	}

	protected override void Init()
	{
		// Needs exactly two materials; the index comes from whether the human plays the attacker.
		if(m_bkgSprite != null && m_bkgMaterialArray != null && m_bkgMaterialArray.Length == 2)
		{
			m_bkgSprite.SetMaterial(m_bkgMaterialArray[(m_bIsAttackerHumanPlayer ? 0 : 1)]);
		}
	
		//Update the life hearts
		UpdateHeartLifes();	
		s_fEnemyPercentDelay = 1.0f;

		GameObject goCur;
		float fPosX;
		float fPosY;
		
		//Create the hiding places
		if(m_hidingPlaceTemplates != null)
		{
			int nTemplateCount = m_hidingPlaceTemplates.Length;
			if(nTemplateCount > 0 && m_nHidingPlaceCountToInstanciate > 0)
			{
    			m_hidingPlaceArray = new CAP_HidingPlace[m_nHidingPlaceCountToInstanciate];
				
    			//Init hiding places
    			for(int i = 0; i < m_nHidingPlaceCountToInstanciate; i++)
    			{
    				// Templates are reused in turn: with 3 templates and 7 places, the template
    				// indices go 0,1,2,0,1,2,0.
    				int nIdx = i % nTemplateCount;
    				
    				fPosX = 0;
    				fPosY = 0;
    				
    				goCur  = InstantiateOffsetSprite(m_hidingPlaceTemplates[nIdx]);				
    			
    				m_hidingPlaceArray[i] = goCur.GetComponent<CAP_HidingPlace>();
    				m_hidingPlaceArray[i].Init(fPosX, fPosY);
    			}
			}
    		
		}		
		if(m_playerTemplates != null)
		{
			// The first player template is used when the human is in the north army, the second
			// otherwise.
			GameObject goTmp = (IsHumanPlayerInNorthArmy() ? m_playerTemplates[0] : m_playerTemplates[1]);
			fPosX = Tools.GetSuperCameraScreenWidth() * 0.5f;
			fPosY = 150;

			goCur  = InstantiateGameObject(goTmp);
			m_player = goCur.AddComponent("CAP_Player") as CAP_Player;
			if(m_player != null)
			{
				m_player.Init(fPosX, fPosY, m_nHeartLifeCountToInstanciate);
				// Only a mouse attacker controller reads player input; any other controller builds
				// the player controller with input off.
				bool bIsPlayerInput = m_attackerCtrl == Engine.GAME_CONTROLLER.GC_P1_MOUSE;
				m_playerActions = new CAP_PlayerHumanController(m_player, m_hideButton, m_gaugeSlider, bIsPlayerInput);
				if(m_playerActions != null)
				{
					// The controller reports shots and hits back through these two callbacks.
					m_playerActions.SetPlayerShootDelegate(OnPlayerShoot);
					m_playerActions.SetPlayerHitDelegate(OnPlayerHit);
				}
			}
		}
		
		if(m_enemyTemplates != null)
		{
			int nTemplateCount = m_enemyTemplates.Length;
			if(nTemplateCount > 0 && m_nEnemyCountToInstanciate > 0)
			{
				m_enemyArray = new CAP_Enemy[m_nEnemyCountToInstanciate];
				
				// Draws m_nHidingPlaceCountToUse distinct hiding place indices by rejection: a
				// draw equal to an earlier one is drawn again. The loop can only end when that
				// count is at most the number of hiding places, which SaveGameTuning keeps by
				// clamping. It also depends on m_hidingPlaceArray having been built above.
				int[] hideArray = new int[m_nHidingPlaceCountToUse];
				bool bSameValue = false;
				for(int j = 0; j < m_nHidingPlaceCountToUse; j++)
				{
					do
					{
    					hideArray[j] = UnityEngine.Random.Range(0, m_hidingPlaceArray.Length);
						bSameValue = false;
    					
						for(int k = 0; k < j; k++)
						{
							if(hideArray[j] == hideArray[k])
							{
								bSameValue = true;
								break;
							}
						}
					}while(bSameValue);

				}
				
				// Enemy templates are split in half by army. With 4 templates, a south human faces
				// templates 0–1 and a north human faces 2–3, since the integer Random.Range
				// excludes its upper bound. With 5 templates the halves are 0–1 and 2–4.
				int nStart = 0;
				int nEnd = nTemplateCount/2;
				if(IsHumanPlayerInNorthArmy())
				{
					nStart = nEnd;
					nEnd = nTemplateCount;
				}	

				//Init enemies
				for(int i = 0; i < m_nEnemyCountToInstanciate; i++)
				{
					GameObject goTemplate = m_enemyTemplates[UnityEngine.Random.Range(nStart, nEnd)];
					
					//We make sure to use all the hiding places in a random way
					int nHideIdx = hideArray[(i < m_nHidingPlaceCountToUse ? i : UnityEngine.Random.Range(0, m_nHidingPlaceCountToUse))];
					CAP_HidingPlace hideTarget = m_hidingPlaceArray[nHideIdx];
					
					goCur  = InstantiateGameObject(goTemplate);
					m_enemyArray[i]= goCur.AddComponent("CAP_Enemy") as CAP_Enemy;
					// The enemy receives both the place and its index in m_hidingPlaceArray.
					m_enemyArray[i].Init(hideTarget, nHideIdx);
				}
			
				//Init action controller
				if(m_enemyArray != null)
				{
					m_enemyActions = new CAP_EnemyAIController(m_enemyArray);
					if(m_enemyActions != null)
					{
						m_enemyActions.SetEnemyShootDelegate(OnEnemyShoot);
						m_enemyActions.SetEnemyHitDelegate(OnEnemyHit);
					}
				}
			}		
		}

		if(m_flagSprites != null)
		{
			// Plays the south flag when the attacker is in the north army, otherwise the north
			// flag.
			m_flagSprites.PlayAnim(m_bIsAttackerInNorthArmy ? "Flag_S" : "Flag_N");
		}

		// base.Init runs last, after every object above exists.
		base.Init();
	}
	
	protected override void Destroy()
	{
		//Destroy hiding places
		if(m_hidingPlaceArray != null)
		{
			for(int i = 0; i < m_hidingPlaceArray.Length; i++)
			{
				if(m_hidingPlaceArray[i] != null)
				{
					DestroyObject(m_hidingPlaceArray[i].gameObject);
				}
			}
			// Set to null so a later call skips this block.
			m_hidingPlaceArray = null;
		}
		//Destroy players
		if(m_player != null)
		{
			DestroyObject(m_player.gameObject);
			m_player = null;

			if(m_playerActions != null)
			{
				// The player controller is only released inside this block, matching Init, which
				// only creates it when the player component exists.
				m_playerActions.Destroy();
				m_playerActions = null;
			}
		}
		//Destroy enemies
		if(m_enemyArray != null)
		{
			for(int i = 0; i < m_enemyArray.Length; i++)
			{
				if(m_enemyArray[i] != null)
				{
					DestroyObject(m_enemyArray[i].gameObject);
				}
			}
			m_enemyArray = null;

			if(m_enemyActions != null)
			{
				m_enemyActions.Destroy();
				m_enemyActions = null;
			}
		}

		base.Destroy();
	}
	
	/// <summary>
	/// Inherited from Monobehaviour, called every frame.
	/// </summary>
	protected override void Update()
	{
		// Only GS_PLAYING drives the enemies. In GS_LOSE the player controller keeps updating
		// while the enemies stay still, and the other states do nothing here before base.Update.
		switch(m_nState)
		{
			case GAME_STATE.GS_NONE:
				break;

			case GAME_STATE.GS_STARTING:
				break;

			case GAME_STATE.GS_SETTINGS:
				break;

			case GAME_STATE.GS_PLAYING:
				{
					m_bUseHitCursorOnGui = false;
					//Update player actions
					if(m_playerActions != null)
					{
						m_playerActions.UpdateActions();
					}
					//Update enemy actions
					if(m_enemyActions != null)
					{
						m_enemyActions.UpdateActions();
					}
				}
				break;

			case GAME_STATE.GS_WIN:						
				break;

			case GAME_STATE.GS_LOSE:
				if(m_playerActions != null)
				{
					m_playerActions.UpdateActions();
				}
				break;

			case GAME_STATE.GS_PAUSE:
				break;

			case GAME_STATE.GS_QUIT:
				break;
		}

		base.Update();
    }

	public override void ChangeState(GAME_STATE state)
	{
		// The base state change happens first. The result is then stored relative to the attacker:
		// a human attacker winning records FR_Att_Complete, and a human defender winning records
		// FR_Att_Defeat.
		base.ChangeState(state);
		
		switch(state)
		{
			case GAME_STATE.GS_WIN:
				GameSingleton.Instance.gameContext.m_FortInfo.Fr = (m_bIsAttackerHumanPlayer ? FortResult.FR_Att_Complete : FortResult.FR_Att_Defeat);
				break;
			
			case GAME_STATE.GS_LOSE:
				GameSingleton.Instance.gameContext.m_FortInfo.Fr = (m_bIsAttackerHumanPlayer ? FortResult.FR_Att_Defeat : FortResult.FR_Att_Complete);
				break;
			
			case GAME_STATE.GS_QUIT:
				GameSingleton.Instance.gameContext.m_FromScene = SceneFrom.From_Fort;
				break;
		}
	}

	/// <summary>
	/// Called when a bullet is reloaded
	/// </summary>
	protected override void OnBulletReloaded()
	{
		PlaySfx((int)GAME_SOUNDS.GS_P_RELOAD);
	}

	/// <summary>
	/// Called when all the bullets are reloaded
	/// </summary>
	protected override void OnAllBulletsReloaded()
	{
		if((m_playerActions != null))
		{
			// The reload-end action is sent only once all bullets are back; each single bullet
			// only plays the reload sound.
			m_playerActions.Action(CAP_PlayerActions.PLAYER_ACTION.PA_RELOAD_END);
		}
	}

	/// <summary>
	/// Called when player clicked on shoot button
	/// </summary>
	private void OnPlayerShoot(Vector2 v2ShootPos)
	{
		// A shot needs the enemy controller, at least one bullet left and the bullet sprites.
		if((m_enemyActions != null) && m_nBulletCount > 0 && m_bulletArray != null)
		{
			m_nBulletCount--;
			// Redraws every bullet sprite: with 6 bullets and 5 left after this shot, sprites 0–4
			// show Full and sprite 5 shows Empty.
			for(int i = 0; i < m_nBulletCountToInstanciate; i++)
			{
				m_bulletArray[i].PlayAnim((i < m_nBulletCount ? "Full" : "Empty"));
			}

			//Check if an enemy has been touched
			bool bHit = m_enemyActions.OnPlayerShoot(v2ShootPos);
			
			if(m_shootSprites != null)
			{
				Vector3 v3CurPos = m_shootSprites.transform.localPosition;
				float fWidth = Tools.GetSuperCameraScreenWidth();

				// The shot point is in screen pixels, but the marker is placed relative to the
				// screen centre: with a width of 1024, x 700 gives 188, and y is shifted the same
				// way by half the height.
				v3CurPos.x = v2ShootPos.x - fWidth * 0.5f;
				v3CurPos.y = v2ShootPos.y - Tools.GetSuperCameraScreenHeight() * 0.5f;

				m_shootSprites.transform.localPosition = v3CurPos;
				m_shootSprites.gameObject.SetActiveRecursively(true);

				m_shootSprites.PlayAnim(bHit ? "Touched" : "Missed");

				m_shootTime = Time.time;
			}
			
			PlaySfx((int)GAME_SOUNDS.GS_P_SHOOT);

			//Play bullet hit sound, or impact sound
			if(bHit)
			{
				PlaySfx((int)GAME_SOUNDS.GS_E_HIT);
			}
			else
			{
				PlaySfx((int)GAME_SOUNDS.GS_GUN_IMPACT);
			}
		}
	}

	/// <summary>
	/// Called when enemy attacks the player
	/// </summary>
	private void OnEnemyShoot()
	{			
		if(m_playerActions != null)
		{
			// The player can be hit at most once every two seconds: after a hit at 10.0 s, shots
			// up to 12.0 s do no damage. Zero means the player has never been hit.
			bool bHit = (m_fLastPlayerHitTime == 0 || Time.time - m_fLastPlayerHitTime > 2);

			PlaySfx((int)GAME_SOUNDS.GS_E_SHOOT);
			//Only check if player can be hit when not hiding
			if(bHit && !m_playerActions.IsHidden())
			{			
				m_playerActions.Action(CAP_PlayerActions.PLAYER_ACTION.PA_HIT);
				// The cooldown restarts only when a shot lands; shots taken while hidden do not
				// reset it.
				m_fLastPlayerHitTime = Time.time;
			}
		}		
	}
	
	/// <summary>
	/// Called when player is hurt by enemy
	/// </summary>
	private void OnPlayerHit(int nHeartLifeCount)
	{		
		// nHeartLifeCount is the number of hearts left as reported by the player controller;
		// sprites below that index show Full.
		for(int i = 0; i < m_nHeartLifeCountToInstanciate; i++)
		{
			m_heartLifeArray[i].PlayAnim((i < nHeartLifeCount ? "Full" : "Empty"));
		}
		
		PlaySfx((int)GAME_SOUNDS.GS_HEARTLIFE_LOST);
		//If player has no more HP he lose
		if(nHeartLifeCount == 0)
		{
			// ChangeState also stores the fort result that the end popup reads. The player-hit
			// sound plays only while hearts remain.
			ChangeState(GAME_STATE.GS_LOSE);
			PlaySfx((int)GAME_SOUNDS.GS_LOSE);
		}
		else
		{
			PlaySfx((int)GAME_SOUNDS.GS_P_HIT);
		}
	}

	/// <summary>
	/// Called when remain in live is changed because enemy is hit
	/// </summary>
	private void OnEnemyHit(int nEnemyInLifeCount)
	{		
		m_nEnemyCount = nEnemyInLifeCount;
		
		if(m_nEnemyCount > 0)
		{
			// Moves linearly from 1 at full strength to m_fEnemyEndPercentDelay/100 with one enemy
			// left. With 5 enemies and a value of 50, 4 left gives t = 3/4 and 0.875, and 1 left
			// gives t = 0 and 0.5.
			s_fEnemyPercentDelay = Mathf.Lerp(this.Params.m_fEnemyEndPercentDelay / 100.0f, 1f, (m_nEnemyCount - 1) / (float)(m_nEnemyCountToInstanciate - 1));
		}

		//If remain enemy is
		if(nEnemyInLifeCount == 0)
		{
			if(m_playerActions != null)
			{
				// The win action goes to the player before the state switches to GS_WIN.
				m_playerActions.Action(CAP_PlayerActions.PLAYER_ACTION.PA_WIN);
			}

			PlaySfx((int)GAME_SOUNDS.GS_WIN);
			ChangeState(GAME_STATE.GS_WIN);
		}
		//Otherwise play hit sound
		else
		{
			PlaySfx((int)GAME_SOUNDS.GS_E_HIT);
		}
	}

	/////////////////////////////////////////////////////////////////
	// Hiding places
	/////////////////////////////////////////////////////////////////

	public int GetHidingPlaceCount()
	{
		// Valid only after Init has created the hiding places.
		return m_hidingPlaceArray.Length;
	}

	public CAP_HidingPlace GetHidingPlace(int nNumPlace)
	{
		// An index out of range returns null instead of throwing.
		if(nNumPlace >= 0 && nNumPlace < m_hidingPlaceArray.Length)
		{
			return m_hidingPlaceArray[nNumPlace];
		}
		return null;
	}

	/////////////////////////////////////////////////////////////////
	protected override void InitGameTuning()
	{
		// Original params depend on both difficulties and on whether the attacker is controlled by
		// anything other than AI; paramsResult is the live set that Init's counts come from.
		CAP_Params paramsToUse = (CAP_Params)m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != Engine.GAME_CONTROLLER.GC_AI);
		CAP_Params paramsResult = this.Params;
		CAP_Params paramsMin = (CAP_Params)m_settings.m_minParams;
		CAP_Params paramsMax = (CAP_Params)m_settings.m_maxParams;

		// The capacity of 20 matches the 20 AddVariable calls, whose order fixes the indices 0–19
		// used by UpdateGameTuning and SaveGameTuning, so the three lists must stay aligned. Each
		// row labelled Max holds the maximum that pairs with the Min row above it.
		m_gameTuning = new GameTuning(20);
		m_gameTuning.AddVariable("Heart Lifes", paramsToUse.m_nHeartLifeCount, paramsResult.m_nHeartLifeCount, paramsMin.m_nHeartLifeCount, paramsMax.m_nHeartLifeCount, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Enemy Count", paramsToUse.m_nEnemyCount, paramsResult.m_nEnemyCount, paramsMin.m_nEnemyCount, paramsMax.m_nEnemyCount, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Hiding Place Count", paramsToUse.m_nHidingPlaceCount, paramsResult.m_nHidingPlaceCount, paramsMin.m_nHidingPlaceCount, paramsMax.m_nHidingPlaceCount, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Hiding Place Used", paramsToUse.m_nHidingPlaceUsed, paramsResult.m_nHidingPlaceUsed, paramsMin.m_nHidingPlaceUsed, paramsMax.m_nHidingPlaceUsed, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Enemy At Same Time", paramsToUse.m_nEnemyAtSameTime, paramsResult.m_nEnemyAtSameTime, paramsMin.m_nEnemyAtSameTime, paramsMax.m_nEnemyAtSameTime, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Gauge Empty Speed", paramsToUse.m_fPlayerHideEmptySpeed, paramsResult.m_fPlayerHideEmptySpeed, paramsMin.m_fPlayerHideEmptySpeed, paramsMax.m_fPlayerHideEmptySpeed, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Gauge Full Speed", paramsToUse.m_fPlayerHideFullSpeed, paramsResult.m_fPlayerHideFullSpeed, paramsMin.m_fPlayerHideFullSpeed, paramsMax.m_fPlayerHideFullSpeed, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy Show Delay Min", paramsToUse.m_fEnemyShowDelayMin, paramsResult.m_fEnemyShowDelayMin, paramsMin.m_fEnemyShowDelayMin, paramsMax.m_fEnemyShowDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", paramsToUse.m_fEnemyShowDelayMax, paramsResult.m_fEnemyShowDelayMax, paramsMin.m_fEnemyShowDelayMax, paramsMax.m_fEnemyShowDelayMax, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy Shoot Delay Min", paramsToUse.m_fEnemyShootDelayMin, paramsResult.m_fEnemyShootDelayMin, paramsMin.m_fEnemyShootDelayMin, paramsMax.m_fEnemyShootDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", paramsToUse.m_fEnemyShootDelayMax, paramsResult.m_fEnemyShootDelayMax, paramsMin.m_fEnemyShootDelayMax, paramsMax.m_fEnemyShootDelayMax, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy Hide Delay Min", paramsToUse.m_fEnemyHideDelayMin, paramsResult.m_fEnemyHideDelayMin, paramsMin.m_fEnemyHideDelayMin, paramsMax.m_fEnemyHideDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", paramsToUse.m_fEnemyHideDelayMax, paramsResult.m_fEnemyHideDelayMax, paramsMin.m_fEnemyHideDelayMax, paramsMax.m_fEnemyHideDelayMax, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy Idle Delay Min", paramsToUse.m_fEnemyIdleDelayMin, paramsResult.m_fEnemyIdleDelayMin, paramsMin.m_fEnemyIdleDelayMin, paramsMax.m_fEnemyIdleDelayMin, TuningVariable.VAR_TYPE.VT_FLOAT, true);
		m_gameTuning.AddVariable("Max", paramsToUse.m_fEnemyIdleDelayMax, paramsResult.m_fEnemyIdleDelayMax, paramsMin.m_fEnemyIdleDelayMax, paramsMax.m_fEnemyIdleDelayMax, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Player Shoot Delay (s)", paramsToUse.m_fPlayerShootDelay, paramsResult.m_fPlayerShootDelay, paramsMin.m_fPlayerShootDelay, paramsMax.m_fPlayerShootDelay, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Player Bullet Count", paramsToUse.m_nBulletCount, paramsResult.m_nBulletCount, paramsMin.m_nBulletCount, paramsMax.m_nBulletCount, TuningVariable.VAR_TYPE.VT_INT, false);
		m_gameTuning.AddVariable("Bullet Reload Time", paramsToUse.m_fBulletReloadTime, paramsResult.m_fBulletReloadTime, paramsMin.m_fBulletReloadTime, paramsMax.m_fBulletReloadTime, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy Time To Spawn", paramsToUse.m_fEnemyTimeToSpawn, paramsResult.m_fEnemyTimeToSpawn, paramsMin.m_fEnemyTimeToSpawn, paramsMax.m_fEnemyTimeToSpawn, TuningVariable.VAR_TYPE.VT_FLOAT, false);
		m_gameTuning.AddVariable("Enemy End Percent Delay", paramsToUse.m_fEnemyEndPercentDelay, paramsResult.m_fEnemyEndPercentDelay, paramsMin.m_fEnemyEndPercentDelay, paramsMax.m_fEnemyEndPercentDelay, TuningVariable.VAR_TYPE.VT_FLOAT, false);
	}

	protected override void UpdateGameTuning()
	{
		CAP_Params paramsToUse = (CAP_Params)m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != Engine.GAME_CONTROLLER.GC_AI);
		CAP_Params paramsResult = this.Params;
		
		m_gameTuning.SetValue(0, paramsToUse.m_nHeartLifeCount, paramsResult.m_nHeartLifeCount);
		m_gameTuning.SetValue(1, paramsToUse.m_nEnemyCount, paramsResult.m_nEnemyCount);
		m_gameTuning.SetValue(2, paramsToUse.m_nHidingPlaceCount, paramsResult.m_nHidingPlaceCount);
		m_gameTuning.SetValue(3, paramsToUse.m_nHidingPlaceUsed, paramsResult.m_nHidingPlaceUsed);
		m_gameTuning.SetValue(4, paramsToUse.m_nEnemyAtSameTime, paramsResult.m_nEnemyAtSameTime);
		m_gameTuning.SetValue(5, paramsToUse.m_fPlayerHideEmptySpeed, paramsResult.m_fPlayerHideEmptySpeed);
		m_gameTuning.SetValue(6, paramsToUse.m_fPlayerHideFullSpeed, paramsResult.m_fPlayerHideFullSpeed);
		m_gameTuning.SetValue(7, paramsToUse.m_fEnemyShowDelayMin, paramsResult.m_fEnemyShowDelayMin);
		m_gameTuning.SetValue(8, paramsToUse.m_fEnemyShowDelayMax, paramsResult.m_fEnemyShowDelayMax);
		m_gameTuning.SetValue(9, paramsToUse.m_fEnemyShootDelayMin, paramsResult.m_fEnemyShootDelayMin);
		m_gameTuning.SetValue(10, paramsToUse.m_fEnemyShootDelayMax, paramsResult.m_fEnemyShootDelayMax);
		m_gameTuning.SetValue(11, paramsToUse.m_fEnemyHideDelayMin, paramsResult.m_fEnemyHideDelayMin);
		m_gameTuning.SetValue(12, paramsToUse.m_fEnemyHideDelayMax, paramsResult.m_fEnemyHideDelayMax);
		m_gameTuning.SetValue(13, paramsToUse.m_fEnemyIdleDelayMin, paramsResult.m_fEnemyIdleDelayMin);
		m_gameTuning.SetValue(14, paramsToUse.m_fEnemyIdleDelayMax, paramsResult.m_fEnemyIdleDelayMax);
		m_gameTuning.SetValue(15, paramsToUse.m_fPlayerShootDelay, paramsResult.m_fPlayerShootDelay);
		m_gameTuning.SetValue(16, paramsToUse.m_nBulletCount, paramsResult.m_nBulletCount);
		m_gameTuning.SetValue(17, paramsToUse.m_fBulletReloadTime, paramsResult.m_fBulletReloadTime);
		m_gameTuning.SetValue(18, paramsToUse.m_fEnemyTimeToSpawn, paramsResult.m_fEnemyTimeToSpawn);
		m_gameTuning.SetValue(19, paramsToUse.m_fEnemyEndPercentDelay, paramsResult.m_fEnemyEndPercentDelay);
	}

	/// <summary>
	/// Called to copy the tuning variables to the real game params and update game set whenever it is needed
	/// </summary>
	protected override void SaveGameTuning()
	{
		CAP_Params paramsResult = this.Params;

		paramsResult.m_nHeartLifeCount = m_gameTuning.GetValueInt(0);
		paramsResult.m_nEnemyCount = m_gameTuning.GetValueInt(1);
		paramsResult.m_nHidingPlaceCount = m_gameTuning.GetValueInt(2);
		paramsResult.m_nHidingPlaceUsed = m_gameTuning.GetValueInt(3);
		paramsResult.m_nEnemyAtSameTime = m_gameTuning.GetValueInt(4);
		paramsResult.m_fPlayerHideEmptySpeed = m_gameTuning.GetValue(5);
		paramsResult.m_fPlayerHideFullSpeed = m_gameTuning.GetValue(6);
		paramsResult.m_fEnemyShowDelayMin = m_gameTuning.GetValue(7);
		paramsResult.m_fEnemyShowDelayMax = m_gameTuning.GetValue(8);
		paramsResult.m_fEnemyShootDelayMin = m_gameTuning.GetValue(9);
		paramsResult.m_fEnemyShootDelayMax = m_gameTuning.GetValue(10);
		paramsResult.m_fEnemyHideDelayMin = m_gameTuning.GetValue(11);
		paramsResult.m_fEnemyHideDelayMax = m_gameTuning.GetValue(12);
		paramsResult.m_fEnemyIdleDelayMin = m_gameTuning.GetValue(13);
		paramsResult.m_fEnemyIdleDelayMax = m_gameTuning.GetValue(14);
		paramsResult.m_fPlayerShootDelay = m_gameTuning.GetValue(15);
		paramsResult.m_nBulletCount = m_gameTuning.GetValueInt(16);
		paramsResult.m_fBulletReloadTime = m_gameTuning.GetValue(17);
		paramsResult.m_fEnemyTimeToSpawn = m_gameTuning.GetValue(18);
		paramsResult.m_fEnemyEndPercentDelay = m_gameTuning.GetValue(19);

		// Keeps the used places and the simultaneous enemies within the place count: with 5
		// places, a used value of 7 becomes 5. Init's distinct-place draw depends on the first
		// clamp.
		paramsResult.m_nHidingPlaceUsed = Mathf.Min(paramsResult.m_nHidingPlaceUsed, paramsResult.m_nHidingPlaceCount);
		paramsResult.m_nEnemyAtSameTime = Mathf.Min(paramsResult.m_nEnemyAtSameTime, paramsResult.m_nHidingPlaceCount);

		// Refreshes the counts so that the next Init builds with the saved values.
		UpdateCountToInstantiate();
	}

	/// <summary>
	/// Update instance objects count
	/// </summary>
	protected override void UpdateCountToInstantiate()
	{
		CAP_Params paramsResult = this.Params;

		m_nHeartLifeCountToInstanciate = paramsResult.m_nHeartLifeCount;
		// m_nEnemyCount is the live remaining count that OnEnemyHit lowers, so it is reset here to
		// the full count.
		m_nEnemyCount = paramsResult.m_nEnemyCount;
		m_nEnemyCountToInstanciate = paramsResult.m_nEnemyCount;
		m_nHidingPlaceCountToInstanciate = paramsResult.m_nHidingPlaceCount;
		m_nHidingPlaceCountToUse = paramsResult.m_nHidingPlaceUsed;
		m_nBulletCount = paramsResult.m_nBulletCount;
		m_nBulletCountToInstanciate = paramsResult.m_nBulletCount;
	}

	///////////////////////////////////// GUI /////////////////////////////////////////////////
	protected override string GetExplicationText()
	{
		string szText = "=== CAPTURE DU FORT ===\n\n";
		
		// The enemy count in the help text comes from m_nEnemyCount, so it reflects the tuned
		// count.
		szText += "Objectif : tuer les " + m_nEnemyCount.ToString() + " enemis !\n\n";

		szText += "Commandes :\n";
		szText += " - Cliquer sur les ennemis pour les tuer lorqu'ils sont \u00E0 decouvert\n";
		szText += " - Appuyer sur le bouton bleu ou CTRL gauche\n pour se baisser et eviter les balles\n\n";

		return szText;
	}

	protected override void ShowHelp(bool bQuitEnable)
	{
        GameSingleton.Instance.ShowHelp(true, SceneFrom.From_Fort, OnResume, bQuitEnable);
	}

	protected override bool IsHelp()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		// Help visibility is stored per scene in the map info.
		return mapInfo.IsHelpShow(SceneFrom.From_Fort);
	}

	protected override bool IsHeroInNorthArmy()
	{
		return IsHumanPlayerInNorthArmy();
	}

	protected override void OnPause()
	{
		base.OnPause();

		if(m_playerActions != null)
		{
			m_playerActions.OnPause();
		}

		if(m_enemyActions != null)
		{
			m_enemyActions.OnPause();
		}

		if(m_skyAnimateBkg != null)
		{
			// A scroll speed of zero freezes the cloud parallax; OnResume restores it to -15.
			m_skyAnimateBkg.m_v2OffsetBySecond.x = 0;
		}

		if(m_flagSprites != null)
		{
			m_flagSprites.PauseAnim();
		}
	}

	protected override void OnResume()
	{
		base.OnResume();

		if(m_playerActions != null)
		{
			m_playerActions.OnResume();
		}

		if(m_enemyActions != null)
		{
			m_enemyActions.OnResume();
		}
		
		if(m_skyAnimateBkg != null)
		{
			m_skyAnimateBkg.m_v2OffsetBySecond.x = -15;
		}
		
		if(m_flagSprites != null)
		{
			m_flagSprites.UnpauseAnim();
		}
	}

	public override void ShowEndPopup()
	{
		bool bWin = false;
		string szTitle;

		GameSingleton	gameSingleton = GameSingleton.Instance;
		GameContext gameContext = gameSingleton.gameContext;
		// Builds a string key such as str_fort_att_win or str_fort_def_lose.
		szTitle = "str_fort_" + (m_bIsAttackerHumanPlayer ? "att_" : "def_");
		
		//Check win condition
		if((gameContext.m_FortInfo.Fr == FortResult.FR_Att_Complete && m_bIsAttackerHumanPlayer)
		|| (gameContext.m_FortInfo.Fr != FortResult.FR_Att_Complete && !m_bIsAttackerHumanPlayer))
		{
			// A defender wins on any result other than FR_Att_Complete. Each win adds one to the
			// captured-fort achievement, whichever side the human played.
			bWin = true;
			gameSingleton.AddAchievement(GameCenterAchievement.GC_CapturedFortCount, 1);
		}
		szTitle += (bWin ? "win" : "lose");
	
		gameSingleton.SetInfoPopupZ(70f);
		gameSingleton.ShowInfoText(true, OnEndPopupPress, szTitle, true);
		gameSingleton.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
	}
}

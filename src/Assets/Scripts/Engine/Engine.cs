/*
 * Runs one battle scene as a Unity component. It chooses the battle's parameters, builds the
 * heart, enemy-count and bullet sprites on screen, and runs a state machine that both Update and
 * OnGUI switch on. Start runs once: it stores the static instance, loads saved choices in debug
 * mode, gets a Settings object from the overridable CreateSetting, picks difficulties and params,
 * then calls Init, which ends by entering GS_STARTING. ChangeState is the only code that writes
 * m_nState and its start time, and pause and resume shift that start time by the time spent
 * paused. Derived engines fill the empty virtual hooks for help, tuning, counts and reload events,
 * and most debug screens rebuild the scene by calling Destroy and then Init.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class Engine : MonoBehaviour
{
    //====================================================//
    // Constants
    //====================================================//
	public const float IPHONE_CURSOR_SHOWTIME = 0.5f;
	
    //====================================================//
    // Header
    //====================================================//

    //--------------// PlayerSettings //---------------//
    public enum GAME_CONTROLLER
    {
        /// <summary>
        /// Only GC_AI marks a side as non-human wherever the human flag is derived, so the mouse
        /// and keyboard values both count as human.
        /// </summary>
        GC_AI           = 0,
        GC_P1_MOUSE     = 1,
        GC_P2_KEYBOARD  = 2
    }

    //------------------// Parameters //-----------------//
    public Params m_params;     // Tableau de paramètres contenant plusieurs colonnes pour chacun des Gos paramétrables

    //------------------// Game Logic //-----------------//
    public enum GAME_DIFFICULTY
    {
        /// <summary>
        /// These int values go into PlayerPrefs and serve as SelectionGrid indices, so the order
        /// 0..2 must match the three titles on the difficulties screen.
        /// </summary>
        GD_EASY    = 0,
        GD_NORMAL  = 1,
        GD_HARD    = 2
    }

    public enum GAME_STATE
    {
        /// <summary>
        /// Update and OnGUI both switch on these values. GS_WIN, GS_LOSE and GS_PAUSE draw their
        /// screens only in debug mode, and GS_QUIT loads the map scene from Update.
        /// </summary>
        GS_NONE         = 0,
        GS_STARTING     = 1,
        GS_PLAYING      = 2,
        GS_DIFFICULTIES = 3,
        GS_WIN          = 4,
        GS_LOSE         = 5,
        GS_SETTINGS     = 6,
        GS_PAUSE        = 7,
        GS_QUIT         = 8
    }

    //---------------// Debug & Test //-----------------//
    public bool m_bIsInDebug;
    /// <summary>
    /// Set from PlayerPrefs in debug mode, from the map's attacking army in InitControllers, or by
    /// the debug start screen grid. UpdateDifficulties and IsHumanPlayerInNorthArmy read it
    /// together with the human flag.
    /// </summary>
    public bool m_bIsAttackerInNorthArmy;
    /// <summary>
    /// Recomputed as m_attackerCtrl != GC_AI each time the code assigns m_attackerCtrl.
    /// </summary>
    public bool m_bIsAttackerHumanPlayer;
    public GAME_CONTROLLER m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
    public GAME_CONTROLLER m_defenderCtrl;

    
    //====================================================//
    // Members
    //====================================================//

    //------------------// Singleton //------------------//
    protected static Engine s_instance = null;
    /// <summary>
    /// Set in Start, so it returns null until the first Start runs, and a later Engine's Start
    /// replaces it.
    /// </summary>
    public static Engine Instance { get { return s_instance; } }

    //--------------// Player Settings //----------------//
    protected GAME_STATE m_nStateBeforePause = GAME_STATE.GS_PLAYING ;

    //----------------// Game Logic //-------------------//
    protected GAME_STATE m_nState;
    /// <summary>
    /// Time.time at the last ChangeState. Update adds 3 seconds to it to delay the end popup, and
    /// OnResume pushes it forward by the paused time.
    /// </summary>
    protected float m_fStateStartTime;
    /// <summary>
    /// Read from PlayerPrefs in debug mode or from the map info otherwise, then passed to Settings
    /// to pick the params set.
    /// </summary>
    protected GAME_DIFFICULTY m_nPlayerDifficulty;
    protected GAME_DIFFICULTY m_nEnemyDifficulty;
    protected Settings m_settings;
	protected GameTuning m_gameTuning;

    //------------------// Templates //------------------//
    public GameObject[] m_playerTemplates;
    public GameObject[] m_enemyTemplates;
    public int m_nEnemyCountToInstanciate;
    
    /// <summary>
    /// Init reads the heart count. UpdateHeartLifes adds shop bonus lives to it after the derived
    /// UpdateCountToInstantiate has run.
    /// </summary>
    public GameObject m_heartLifeTemplate;  // Represents heart lifes
    public int m_nHeartLifeCountToInstanciate;
    /// <summary>
    /// One entry per heart. A slot stays null if the template has no PackedSprite, and Destroy
    /// skips null slots.
    /// </summary>
    protected PackedSprite[] m_heartLifeArray;

    public GameObject m_enemyCountTemplate;   // Represents number of enemies
    protected SpriteText m_enemyCountLabel;
    protected PackedSprite m_enemyCountSprites;
    /// <summary>
    /// Shown as count / m_nEnemyCountToInstanciate. Init resets it to the full count, and OnGUI
    /// rewrites the label on every pass, so derived code only needs to change this number.
    /// </summary>
    protected int m_nEnemyCount;

    public GameObject m_bulletTemplate;
    public int m_nBulletCountToInstanciate;
    protected PackedSprite[] m_bulletArray;
    /// <summary>
    /// Number of full bullets. It is also the index of the next slot that ReloadOneBullet refills.
    /// </summary>
    protected int m_nBulletCount;
	
	/// <summary>
	/// Deactivated by Init, and hidden again by Update once a second has passed since m_shootTime.
	/// </summary>
	public PackedSprite m_shootSprites;  // Sprite used when cannon is shooting
	public float IphoneCursorTimer = -1 ;
	/// <summary>
	/// Set to Time.time each time ChangeState enters GS_PLAYING, and -1 before that.
	/// </summary>
	public float IphoneResumeCursorTimer = -1 ;
	
    /// <summary>
    /// Zero means no shot effect is pending. Update hides the effect only when this is nonzero and
    /// more than one second old.
    /// </summary>
    protected float m_shootTime;
    
	public Texture2D m_cursorHitTexture;
	public Texture2D m_cursorNopTexture;
	
	protected bool m_bUseHitCursorOnGui;
	/// <summary>
	/// The setter ORs the new value in, so once true it stays true through this property. Only a
	/// direct write to the field clears it.
	/// </summary>
	public bool ShowHitCursor
	{
		get { return m_bUseHitCursorOnGui; }
		set { m_bUseHitCursorOnGui = m_bUseHitCursorOnGui || value; }
	}
	
	protected bool m_bUseNopCursorOnGui;
	/// <summary>
	/// When both flags are set, OnGUI draws the hit cursor instead of this one.
	/// </summary>
	public bool ShowNopCursor
	{
		get { return m_bUseNopCursorOnGui; }
		set { m_bUseNopCursorOnGui = value; }
	}
	
    //-------------------// Sounds //--------------------//
    public enum GAME_SOUNDS
    {
        /// <summary>
        /// Used as an index into m_audioArray through PlaySfx.
        /// </summary>
        GS_START = 0
    }

    /// <summary>
    /// PlaySfx ignores any index outside this array.
    /// </summary>
    public AudioClip[] m_audioArray;
    public AudioSource m_audioSrc;

    //--------------// Public Methods //-----------------//
    protected virtual void Start()
    {
        // Save instance
        s_instance = this;

        // Load difficulty in debug mode
        if (m_bIsInDebug)
        {
            // Saved difficulties and controllers are loaded before settings, so the params chosen
            // below use them.
            LoadDifficulties();
            LoadPlayerParams();
        }

        // Create Settings and default params files
        m_settings = CreateSetting();
        // In this class CreateSetting returns null, so only an override yields settings.
        if (m_settings != null)
        {
            m_settings.Init();
            // Init runs first, then the saved custom values are loaded, so GetCustomParams can
            // return them in debug mode.
            m_settings.LoadCustomParams();
        }
        else
        {
            UnityEngine.Debug.Log("Settings not loaded !!!");
        }

        // Update difficulty from singleton (not debug mode)
        if (!m_bIsInDebug)
        {
            // Outside debug mode the map info decides the difficulties, using the army side and
            // human flags as they stand at this point.
            UpdateDifficulties();
        }

        // Update parameters
        UpdateCurrentParams();

        // Init our engine
        Init();

        // Init GameTuning
        InitGameTuning();
    }

    /// <summary>
    /// Unity calls this when the component goes away. It removes the spawned HUD sprites, releases
    /// settings and tuning through their own Destroy, and drops the template references.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Destroy();

        if (m_settings != null)
        {
            m_settings.Destroy();
            m_settings = null;
        }
        

        if (m_gameTuning != null)
        {
            m_gameTuning.Destroy();
            m_gameTuning = null;
        }

        m_playerTemplates = null;
        m_enemyTemplates = null;
    }

    /// <summary>
    /// Hook for derived engines. The base returns null, which leaves the engine without Settings.
    /// </summary>
    protected virtual Settings CreateSetting()
    {
        return null;
    }

    //------------------// Controllers //----------------//
    protected void InitControllers(ARMY_SIDE attacker)
    {
        // Battles not started from the map keep the inspector or PlayerPrefs controllers and only
        // refresh the human flag. Map battles overwrite the side, the controllers and the debug
        // flag from the game singleton.
        GameSingleton instance = GameSingleton.Instance;
        GameContext gameContext = instance.gameContext;

        if (gameContext.m_FromScene != SceneFrom.From_Map)
        {
            m_bIsAttackerHumanPlayer = m_attackerCtrl != GAME_CONTROLLER.GC_AI;
            return;
        }

        // Compute if we are in debug mode to avoid debug GUI to appear
        m_bIsInDebug = false;

        // Compute if attacker is in north army
        m_bIsAttackerInNorthArmy = attacker == ARMY_SIDE.AS_North;

        // Gets attacker controller from game singleton
        switch (instance.GetArmyController(attacker))
        {
        // Ctrl_P2 and any other mode map to GC_P1_MOUSE here, so only Ctrl_IA gives an AI side.
        case ControllerMode.Ctrl_IA: m_attackerCtrl = GAME_CONTROLLER.GC_AI; break;
        case ControllerMode.Ctrl_P1: m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE; break;
        case ControllerMode.Ctrl_P2: m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE; break;
        default: m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE; break;
        }

        // Gets defender controller from game singleton
        ARMY_SIDE defender = attacker == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
        // The defending army is the opposite of the attacking one.
        switch (instance.GetArmyController(defender))
        {
        case ControllerMode.Ctrl_IA: m_defenderCtrl = GAME_CONTROLLER.GC_AI; break;
        case ControllerMode.Ctrl_P1: m_defenderCtrl = GAME_CONTROLLER.GC_P1_MOUSE; break;
        case ControllerMode.Ctrl_P2: m_defenderCtrl = GAME_CONTROLLER.GC_P1_MOUSE; break;
        default: m_defenderCtrl = GAME_CONTROLLER.GC_P1_MOUSE; break;
        }

        // Store attacker data
        m_bIsAttackerHumanPlayer = m_attackerCtrl != GAME_CONTROLLER.GC_AI;
    }

    //-------------------// Sounds //--------------------//
    protected void PlayAmbiance(int nNumAmbiance)
    {
        // Does nothing when the chosen ambiance slot is empty. Otherwise the game context plays
        // the clip.
        AssetHolder assetHolder = GameSingleton.Instance.AssetHolder;
        if( assetHolder.GameAmbArray[nNumAmbiance] == null )
            return;

        GameSingleton.Instance.gameContext.PlayAmbiance( assetHolder.GameAmbArray[nNumAmbiance] );
    }


    //------------------// Game logic //-----------------//
    protected virtual void Init()
    {
        // --- Instanciate all HeartLifes ---//
        if (m_heartLifeTemplate != null && m_nHeartLifeCountToInstanciate > 0)
        {
            m_heartLifeArray = new PackedSprite[m_nHeartLifeCountToInstanciate];
            for (int i = 0; i < m_nHeartLifeCountToInstanciate; ++i)
            {
                GameObject heartLifeGO = InstantiateGameObject(m_heartLifeTemplate);
                PackedSprite heartLifePS = heartLifeGO.GetComponent<PackedSprite>();
                if (heartLifePS != null)
                {
                    Vector3 pos = heartLifePS.transform.localPosition;
                    // Hearts run left to right from the top-left. For i = 1 on a 1024 by 768
                    // screen, x = 70 + 65 - 512 = -377 and y = 384 - 42 = 342.
                    pos.x = 70 + i*65 - SuperCamera.ScreenSize.width * 0.5f;
                    pos.y = SuperCamera.ScreenSize.height * 0.5f - 42;
                    pos.z = 50;
                    heartLifePS.transform.localPosition = pos;
                    heartLifePS.PlayAnim("Full");
                    m_heartLifeArray[i] = heartLifePS;
                }
            }
        }

        // --- Instanciate Enemy Count ---//
        if (m_enemyCountTemplate != null)
        {
            GameObject enemyCountGO = InstantiateGameObject(m_enemyCountTemplate);
            m_enemyCountSprites = enemyCountGO.GetComponent<PackedSprite>();
            // The counter shows the army opposite the hero, so a north hero plays the South
            // animation.
            if (m_enemyCountSprites != null)
                m_enemyCountSprites.PlayAnim(IsHeroInNorthArmy() ? "South" : "North");
            // The count starts full again on every Init, so a rebuild from the debug screens
            // resets progress.
            m_nEnemyCount = m_nEnemyCountToInstanciate;
            m_enemyCountLabel = enemyCountGO.GetComponentInChildren<SpriteText>();
            if (m_enemyCountLabel != null)
            {
                m_enemyCountLabel.Text = m_nEnemyCount.ToString() + " / " + m_nEnemyCountToInstanciate.ToString();
            }
        }

        // --- Instanciate all Bullets ---//
        if (m_bulletTemplate != null && m_nBulletCountToInstanciate > 0)
        {
            m_bulletArray = new PackedSprite[m_nBulletCountToInstanciate];
            for (int i = 0; i < m_nBulletCountToInstanciate; ++i)
            {
                GameObject bulletGO = InstantiateGameObject(m_bulletTemplate);
                PackedSprite bulletPS = bulletGO.GetComponent<PackedSprite>();
                if (bulletPS != null)
                {
                    Vector3 pos = bulletPS.transform.localPosition;
                    // Each extra bullet sits 36 units further left and lower in z than the
                    // template. The third one (i = 2) moves by x -72 and z -3.
                    pos.x -= i*36;
                    pos.z -= i+1;
                    bulletPS.transform.localPosition = pos;
                    bulletPS.PlayAnim("Full");
                    m_bulletArray[i] = bulletPS;
                }
            }
            // Set only when bullets were built; otherwise the count keeps its previous value.
            m_nBulletCount = m_nBulletCountToInstanciate;
        }
		// Shooting effects aren't shown at the beginning
		if(m_shootSprites != null) {
			m_shootSprites.gameObject.SetActiveRecursively(false);
		}
        // --- Go to starting state ---//
		ChangeState(GAME_STATE.GS_STARTING);
    }

    /// <summary>
    /// Destroys only the HUD objects made by Init and nulls their arrays and sprite reference.
    /// Calling it twice, or before Init, does nothing more. The enemy label is a child of the
    /// counter object, so it goes with it.
    /// </summary>
    protected virtual void Destroy()
    {
        if (m_heartLifeArray != null)
        {
            for (int i = 0; i < m_heartLifeArray.Length; ++i)
            {
                if (m_heartLifeArray[i] != null)
                {
                    DestroyObject(m_heartLifeArray[i].gameObject);
                }
            }
            m_heartLifeArray = null;
        }

        if (m_enemyCountSprites != null)
        {
            DestroyObject(m_enemyCountSprites.gameObject);
            m_enemyCountSprites = null;
        }

        if (m_bulletArray != null)
        {
            for (int i = 0; i < m_bulletArray.Length; ++i)
            {
                if (m_bulletArray[i] != null)
                {
                    DestroyObject(m_bulletArray[i].gameObject);
                }
            }
            m_bulletArray = null;
        }
    }

    protected virtual void Update()
    {
        // Update handles only timed work. Drawing and button handling happen in OnGUI for the same
        // state.
        switch (m_nState)
        {
        case GAME_STATE.GS_NONE: break;

        case GAME_STATE.GS_STARTING: break;

        case GAME_STATE.GS_SETTINGS: break;

        case GAME_STATE.GS_PLAYING:
            // Hides the shot effect once a second has passed and resets the timer to zero, so this
            // runs once per shot.
            if (m_shootSprites != null && m_shootTime != 0.0f && Time.time > (m_shootTime + 1.0f))
            {
                m_shootSprites.gameObject.SetActiveRecursively(false);
                m_shootTime = 0.0f;
            }
            break;

        case GAME_STATE.GS_WIN:
            // The win popup waits three seconds after GS_WIN and fires once. m_bIsWaitingPopup,
            // set by ShowEndPopup, also blocks it afterwards.
            if (!m_bIsInDebug && !m_bIsWaitingPopup && Time.time > (m_fStateStartTime + 3.0f) && !m_bIsEndPopupShown)
            {
                ShowEndPopup();
                m_bIsEndPopupShown = true;
            }
            break;

        case GAME_STATE.GS_LOSE:
            if (!m_bIsInDebug && !m_bIsWaitingPopup)
            {
                // A loss skips the three-second wait when quit was pressed in the help popup.
                if (Time.time > (m_fStateStartTime + 3.0f) || m_bQuitPressed)
                {
                    if (!m_bIsEndPopupShown)
                    {
                        ShowEndPopup();
                        m_bIsEndPopupShown = true;
                    }
                }
            }
            break;

        case GAME_STATE.GS_PAUSE:
            break;

        case GAME_STATE.GS_QUIT:
            // GS_QUIT is reached through OnEndPopupPress and leads back to the map scene.
            GameSingleton.Instance.LoadScene("Map");
            break;
        }
    }

    /// <summary>
    /// Set by OnQuitPress. This class never clears it.
    /// </summary>
    protected bool m_bQuitPressed;
    /// <summary>
    /// Set by ShowEndPopup before the popup shows, so Update stops calling it.
    /// </summary>
    protected bool m_bIsWaitingPopup;
    /// <summary>
    /// Makes sure ShowEndPopup runs only once per end state.
    /// </summary>
    protected bool m_bIsEndPopupShown;

    /// <summary>
    /// Hides the info text, resets the info popup's depth and text alignment, then enters GS_QUIT
    /// so the next Update loads the map.
    /// </summary>
    public void OnEndPopupPress()
    {
        GameSingleton instance = GameSingleton.Instance;
        instance.ShowInfoText(false, null, string.Empty, false);
        instance.SetInfoPopupZ(70);
        instance.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Left);
        ChangeState(GAME_STATE.GS_QUIT);
    }

    /// <summary>
    /// The base shows nothing and quits at once. An override can show a real popup and call
    /// OnEndPopupPress when it is pressed.
    /// </summary>
    public virtual void ShowEndPopup()
    {
        m_bIsWaitingPopup = true;
        OnEndPopupPress();
    }


    /// <summary>
    /// Sets the state and its start time. Outside debug mode it also shows help when entering pause
    /// or start.
    /// </summary>
    public virtual void ChangeState(GAME_STATE state)
    {
        m_nState = state;
        m_fStateStartTime = Time.time;
		
		if (state == GAME_STATE.GS_PLAYING)
		{
			// Entering play stamps the resume time for the cursor.
			IphoneResumeCursorTimer = Time.time;
		}

        if (!m_bIsInDebug)
        {
            // Pause always shows help. Start shows it only when IsHelp agrees; otherwise OnResume
            // runs at once and calls ChangeState again with m_nStateBeforePause, GS_PLAYING by
            // default.
            if (state == GAME_STATE.GS_PAUSE || state == GAME_STATE.GS_STARTING)
            {
                bool bShowHelp = true;
                if (state == GAME_STATE.GS_STARTING)
                {
                    bShowHelp = IsHelp();
                    UnityEngine.Debug.Log("##### bShowHelp : " + bShowHelp);
                }
                if (bShowHelp)
                {
                    ShowHelp(state != GAME_STATE.GS_STARTING);
                    // The help popup's quit callback is reassigned on every showing, replacing any
                    // earlier one.
                    GameSingleton.Instance.helpPopup.m_OnQuitDlg = OnQuitPress;
                    // Recording the pause start lets OnResume shift m_fStateStartTime by the time
                    // spent in help.
                    m_fPauseStartTime = Time.time;
                }
                else
                {
                    OnResume();
                }
            }
        }
    }
    /// <summary>
    /// Quitting from help counts as a loss when the hero and the human share an army, and as a win
    /// otherwise. For example, hero north and human north gives GS_LOSE.
    /// </summary>
    private void OnQuitPress()
    {
        m_bQuitPressed = true;
        ChangeState(IsHeroInNorthArmy() == IsHumanPlayerInNorthArmy() ? GAME_STATE.GS_LOSE : GAME_STATE.GS_WIN);
    }

    /// <summary>
    /// Derived engines decide whether the opening help appears. The base always shows it.
    /// </summary>
    protected virtual bool IsHelp()
    {
        return true;
    }

    /// <summary>
    /// bIsQuit is true for pause and false for the opening help.
    /// </summary>
    protected virtual void ShowHelp(bool bIsQuit)
    {
    }

    /// <summary>
    /// Text drawn on the debug start screen. The base returns an empty string.
    /// </summary>
    protected virtual string GetExplicationText()
    {
        return string.Empty;
    }

    /// <summary>
    /// True when the attacking army is north and human, or south and AI, since the human then
    /// defends north. Attacking north with AI gives false.
    /// </summary>
    protected virtual bool IsHumanPlayerInNorthArmy()
    {
        return m_bIsAttackerInNorthArmy == m_bIsAttackerHumanPlayer;
    }

    /// <summary>
    /// In the base the hero is on the attacking army's side.
    /// </summary>
    protected virtual bool IsHeroInNorthArmy()
    {
        return m_bIsAttackerInNorthArmy;
    }

    /// <summary>
    /// Remembers the current state unless pausing from GS_STARTING outside debug mode. While custom
    /// params are being tested, a pause opens the settings screen instead.
    /// </summary>
    protected virtual void OnPause()
    {
        m_fPauseStartTime = Time.time;
        if (m_nState != GAME_STATE.GS_STARTING || m_bIsInDebug)
            m_nStateBeforePause = m_nState ;
        ChangeState(m_bIsTestingParams ? GAME_STATE.GS_SETTINGS : GAME_STATE.GS_PAUSE);
    }

    /// <summary>
    /// ChangeState runs first and resets the start time; the pause length is then added to it.
    /// Paused at 10 s and resumed at 14 s gives 14 + 4 = 18 s.
    /// </summary>
    protected virtual void OnResume()
    {
        ChangeState(m_nStateBeforePause);
        float pauseTime = GetPauseTime();
        m_fStateStartTime += pauseTime;
    }

    /// <summary>
    /// Zero means no pause has been recorded. Resuming does not reset it, so later reads measure
    /// from the last pause start.
    /// </summary>
    protected float m_fPauseStartTime = 0.0f;
    /// <summary>
    /// Seconds since the last pause start, or 0 if none was recorded.
    /// </summary>
    public float GetPauseTime()
    {
        if (m_fPauseStartTime > 0.0f)
        {
            return Time.time - m_fPauseStartTime;
        }
        return 0.0f;
    }

    /// <summary>
    /// Draws the debug screens and the custom cursor
    /// </summary>
    private void OnGUI()
    {
        // Created on each GUI pass and used only for the large win and lose labels.
        GUIStyle guiStyleLabel = new GUIStyle(GUI.skin.box);
        if (m_enemyCountLabel != null)
        {
            // Rewritten on every GUI event so the label follows m_nEnemyCount.
            m_enemyCountLabel.Text = m_nEnemyCount.ToString() + " / " + m_nEnemyCountToInstanciate.ToString();
        }

        // The system cursor is turned back on each pass. Only the playing branch hides it, when it
        // draws a custom cursor.
        Screen.showCursor = true;
        switch (m_nState)
        {
            //---------------------------------------------------------//
            case GAME_STATE.GS_NONE:
                break;

    //--------------------------------------------------------------//
    //--------------------------------------------------------------//
            case GAME_STATE.GS_STARTING:
                // Outside debug mode the start state draws nothing; help comes from ChangeState
                // instead.
                if (!m_bIsInDebug)
                    break;

                // -------------------------
                // ----- Start screen ------
                // -------------------------
                {
                    GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);

                    string sExplicationText = GetExplicationText();
                    GUI.Box(new Rect((Screen.width * 0.5f) - 200, (Screen.height * 0.5f) - 320, 400, 180), string.Empty);
                    GUI.Box(new Rect((Screen.width * 0.5f) - 200, (Screen.height * 0.5f) - 320, 400, 180), sExplicationText);

                    // Starting play only changes the state, since Init has already built the HUD.
                    if (GUI.Button(new Rect((Screen.width*0.5f) - 150, (Screen.height*0.5f) - 50, 300, 40), "COMMENCER"))
                    {
                        PlaySfx((int)GAME_SOUNDS.GS_START);
                        ChangeState(GAME_STATE.GS_PLAYING);
                    }
                
                    string strDifficulties = "DIFFICULTES ( Player ";
                    switch (m_nPlayerDifficulty)
                    {
                    case GAME_DIFFICULTY.GD_EASY: strDifficulties += "Easy"; break;
                    case GAME_DIFFICULTY.GD_NORMAL: strDifficulties += "Normal"; break;
                    case GAME_DIFFICULTY.GD_HARD: strDifficulties += "Hard"; break;
                    }
                    strDifficulties += " / Enemy ";
                    switch (m_nEnemyDifficulty)
                    {
                    case GAME_DIFFICULTY.GD_EASY: strDifficulties += "Easy"; break;
                    case GAME_DIFFICULTY.GD_NORMAL: strDifficulties += "Normal"; break;
                    case GAME_DIFFICULTY.GD_HARD: strDifficulties += "Hard"; break;
                    }
                    strDifficulties += " )";

                    if (GUI.Button(new Rect((Screen.width*0.5f) - 150, (Screen.height*0.5f) + 10, 300, 40), strDifficulties))
                    {
                        ChangeState(GAME_STATE.GS_DIFFICULTIES);
                    }

                    if (m_bIsInDebug)
                    {
                        //-------------------------------------------------------//
                        // Player (he always plays sometimes in north army)
                        //-------------------------------------------------------//
                        string[] sPlayerControllerString = new string[2];
                        sPlayerControllerString[0] = "Player is Defender";
                        sPlayerControllerString[1] = "Player is Attacker";

                        // The grid treats the attacking side as human only when it uses the mouse,
                        // so a keyboard setup shows the first label.
                        bool bIsPlayerHuman = (m_attackerCtrl == GAME_CONTROLLER.GC_P1_MOUSE);

                        // SelectionGrid returns the clicked index, and 1 means the second label.
                        bool bPlayerFieldNewValue = (GUI.SelectionGrid(new Rect((Screen.width * 0.5f) - 150, (Screen.height * 0.5f) + 60, 300, 40), (bIsPlayerHuman ? 1 : 0), sPlayerControllerString, 2) == 1 ? true : false);

                    
                        string[] sArmyControllerString = new string[2];
                        sArmyControllerString[0] = "Attacker South";
                        sArmyControllerString[1] = "Attacker North";

                        bool bArmyFieldNewValue = (GUI.SelectionGrid(new Rect((Screen.width * 0.5f) - 150, (Screen.height * 0.5f) + 100, 300, 40), m_bIsAttackerInNorthArmy ? 1 : 0, sArmyControllerString, 2) == 1 ? true : false);

                        // A change in either grid saves the choices and rebuilds params, tuning
                        // and HUD at once. The defending side always gets the controller opposite
                        // the attacking one.
                        if ((bArmyFieldNewValue != m_bIsAttackerInNorthArmy) || (bPlayerFieldNewValue != bIsPlayerHuman))
                        {
                            m_bIsAttackerInNorthArmy = bArmyFieldNewValue;
                            m_attackerCtrl = bPlayerFieldNewValue ? GAME_CONTROLLER.GC_P1_MOUSE : GAME_CONTROLLER.GC_AI;
                            m_defenderCtrl = bPlayerFieldNewValue ? GAME_CONTROLLER.GC_AI : GAME_CONTROLLER.GC_P1_MOUSE;
                            m_bIsAttackerHumanPlayer = m_attackerCtrl != GAME_CONTROLLER.GC_AI;
                            SavePlayerParams();
                            UpdateCurrentParams();
							UpdateGameTuning();
                            Destroy();
                            Init();
                        }

                        // Puts the keyboard on the defending side while the attacking side keeps
                        // the mouse, then rebuilds as above.
                        if (GUI.Button(new Rect((Screen.width * 0.5f) + 200, (Screen.height * 0.5f) + 100, 150, 40), "Player Vs Player"))
                        {
                            m_bIsAttackerInNorthArmy = bArmyFieldNewValue;
                            m_attackerCtrl = GAME_CONTROLLER.GC_P1_MOUSE;
                            m_defenderCtrl = GAME_CONTROLLER.GC_P2_KEYBOARD;
                            m_bIsAttackerHumanPlayer = m_attackerCtrl != GAME_CONTROLLER.GC_AI;
                            SavePlayerParams();
                            UpdateCurrentParams();
							UpdateGameTuning();
                            Destroy();
                            Init();
                        }

                        // ---- Go to Battle mode ---- //
                        if (GUI.Button(new Rect((Screen.width * 0.5f) - 150, (Screen.height * 0.5f) + 200, 300, 40), "MODE BATTLE"))
                        {
                            // Leaves this scene for the Battle level directly, without the state
                            // machine.
                            Application.LoadLevel("Battle");
                        }
                    }
                }
                break;

    //--------------------------------------------------------------//
    //--------------------------------------------------------------//
            case GAME_STATE.GS_DIFFICULTIES:
                // -------------------------
                // ---- Difficulties -------
                // -------------------------
                {
                    GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);

                    GUI.Box(new Rect((Screen.width * 0.5f) - 200, (Screen.height * 0.5f) - 250, 400, 400), string.Empty);

					string[] strTitles = new string[3];
					strTitles[0] = "Player Easy";
					strTitles[1] = "Player Normal";
					strTitles[2] = "Player Hard";
                    // Casting the grid index back works because the enum values 0..2 follow the
                    // title order.
                    m_nPlayerDifficulty = (GAME_DIFFICULTY)GUI.SelectionGrid(new Rect((Screen.width * 0.5f) - 170, (Screen.height * 0.5f) - 220, 150, 120), ((int)m_nPlayerDifficulty), strTitles, 1);

					strTitles[0] = "Enemy Easy";
					strTitles[1] = "Enemy Normal";
					strTitles[2] = "Enemy Hard";
                    m_nEnemyDifficulty = (GAME_DIFFICULTY)GUI.SelectionGrid(new Rect((Screen.width * 0.5f) + 20, (Screen.height * 0.5f) - 220, 150, 120), ((int)m_nEnemyDifficulty), strTitles, 1);

                    // Cancel keeps the grid choices in memory but neither saves them nor rebuilds
                    // params.
                    if (GUI.Button(new Rect((Screen.width * 0.5f) - 150, (Screen.height * 0.5f) + 60, 100, 40), "CANCEL"))
                    {
                        ChangeState(GAME_STATE.GS_STARTING);
                    }
                    if (GUI.Button(new Rect((Screen.width * 0.5f) + 50, (Screen.height * 0.5f) + 60, 100, 40), "APPLY"))
                    {
                        // Apply saves to PlayerPrefs before rebuilding, so the params lookup and a
                        // later debug Start see the same difficulties.
                        SaveDifficulties();
                        UpdateCurrentParams();
						UpdateGameTuning();
                        Destroy();
                        Init();
                        ChangeState(GAME_STATE.GS_STARTING);
                    }
                    if (GUI.Button(new Rect((Screen.width * 0.5f) - 150, (Screen.height * 0.5f), 300, 40), "PARAMETRES"))
                    {
                        // Opens the tuning screen with the new params without rebuilding the HUD.
                        SaveDifficulties();
                        UpdateCurrentParams();
						UpdateGameTuning();
                        ChangeState(GAME_STATE.GS_SETTINGS);
                    }
                }
                break;

	//--------------------------------------------------------------//
	//--------------------------------------------------------------//
            case GAME_STATE.GS_PLAYING:
                
                {
					// The hit cursor has priority over the nop cursor. With neither set, the
					// system cursor stays visible.
					Texture2D myCursor = null ;
                    if( m_bUseHitCursorOnGui )
                    {
                        myCursor = m_cursorHitTexture ;
                    }
                    else if( m_bUseNopCursorOnGui )
                    {
                        myCursor = m_cursorNopTexture ;
                    }
					if( myCursor != null )
					{						
						Vector3 mPos = Input.mousePosition;
						float scale = Tools.GetRatioCoeff() ;
						float width = myCursor.width * scale ;
						float height = myCursor.height * scale;
						// GUI space has y downward, so mouse y is flipped. On a 768-high screen
						// with mouse y 100 and a 32-high scaled cursor, the top is 768 - 100 - 16
						// = 652.
						GUI.Label( new Rect(mPos.x - width * 0.5f, Screen.height - mPos.y - height * 0.5f, width, height), myCursor );
						Screen.showCursor = false ;
					}
                }
                break;

    //--------------------------------------------------------------//
    //--------------------------------------------------------------//
            case GAME_STATE.GS_SETTINGS:
                // -------------------------
                // ---- Settings Screen ----
                // -------------------------
                {
                    float widthRect = 630, heightRect = 630;
                    // The tuning panel is centred: on a 1280-wide screen, x = (1280 - 630) / 2 =
                    // 325.
                    m_gameTuning.DrawGUI((Screen.width - widthRect) * 0.5f, (Screen.height - heightRect) * 0.5f, widthRect, heightRect);

                    // -------------------------
                    // ---- Settings Sliders ---
                    GUI.Box(new Rect((Screen.width - widthRect) * 0.5f, (Screen.height + heightRect) * 0.5f - 105, widthRect, 100), string.Empty);

                    if (GUI.Button(new Rect((Screen.width * 0.5f) - 275, (Screen.height * 0.5f) + 220, 150, 40), "CANCEL"))
                    {
                        // Cancel reloads the saved custom values, drops edits made since the last
                        // save, and leaves test mode.
                        m_settings.LoadCustomParams();
                        UpdateCurrentParams();
                        Destroy();
                        Init();
                        ChangeState(GAME_STATE.GS_DIFFICULTIES);
                        m_bIsTestingParams = false;
                    }

                    // Reset copies the original values into the existing m_params object instead
                    // of replacing it, then refreshes the tuning widgets.
                    if (GUI.Button(new Rect((Screen.width * 0.5f) - 50, (Screen.height * 0.5f) + 225, 100, 30), "RESET"))
                    {
                        // Reset params
                        m_params.Copy(m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI));

                        // Update sliders
						UpdateGameTuning();
                    }

                    if (GUI.Button(new Rect((Screen.width * 0.5f) + 125, (Screen.height * 0.5f) + 220, 150, 40), "APPLY CUSTOM"))
                    {
                        // Pushes widget values into params, then writes the custom params to
                        // storage before rebuilding.
                        SaveGameTuning();
                        m_settings.SaveCustomParams();
                        Destroy();
                        Init();
                        ChangeState(GAME_STATE.GS_DIFFICULTIES);
                        m_bIsTestingParams = false;
                    }

                    if (GUI.Button(new Rect((Screen.width - widthRect) * 0.5f + 10, (Screen.height + heightRect) * 0.5f - 40, 250, 30), "PLAY WITH CUSTOM VALUES"))
                    {
                        // Plays with the edited values without saving them. m_bIsTestingParams
                        // makes a later pause reopen this screen.
                        SaveGameTuning();
                        Destroy();
                        Init();
                        ChangeState(GAME_STATE.GS_PLAYING);
                        PlaySfx((int)GAME_SOUNDS.GS_START);
                        m_bIsTestingParams = true;
                    }

                    if (GUI.Button(new Rect((Screen.width + widthRect) * 0.5f - 260, (Screen.height + heightRect) * 0.5f - 40, 250, 30), "PLAY WITH DEFAULT VALUES"))
                    {
                        // Replaces m_params with the original set, so the edits are dropped from
                        // it. Counts are refreshed before Init builds the HUD.
                        m_params = m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI);
                        UpdateCountToInstantiate();
                        Destroy();
                        Init();
                        ChangeState(GAME_STATE.GS_PLAYING);
                        PlaySfx((int)GAME_SOUNDS.GS_START);
                        m_bIsTestingParams = true;
                    }
                }
                break;

    //--------------------------------------------------------------//
    //--------------------------------------------------------------//
            case GAME_STATE.GS_WIN:
                // -------------------------
                // ------ Win Screen -------
                // -------------------------
                {
                    // Outside debug mode the end screens draw nothing, and Update's end popup is
                    // used instead.
                    if (!m_bIsInDebug) // remove this line if you want to add playerDifficulty
                        return;
                    GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
                    guiStyleLabel.fontSize = 32 ;
                    guiStyleLabel.alignment = TextAnchor.MiddleCenter ;
                    GUI.Box(new Rect(0f, 0, Screen.width, Screen.height * 0.65f), "CONGRATULATIONS - YOU WIN !!!", guiStyleLabel);

                    if (GUI.Button(new Rect((Screen.width * 0.5f) - 50, (Screen.height * 0.5f) - 60, 100, 40), "RESTART"))
                    {
                        Destroy();
                        Init();
                        ChangeState(GAME_STATE.GS_PLAYING);
                        PlaySfx((int)GAME_SOUNDS.GS_START);
                    }

                    // Quit here only rebuilds through Init, which returns the state to
                    // GS_STARTING.
                    if (GUI.Button(new Rect((Screen.width * 0.5f) - 50, (Screen.height * 0.5f) + 20, 100, 40), "QUIT"))
                    {
                        Destroy();
                        Init();
                    }
                }
                break;

    //--------------------------------------------------------------//
    //--------------------------------------------------------------//
            case GAME_STATE.GS_LOSE:
                // -------------------------
                // ------ Lose Screen ------
                // -------------------------
                {
                    if (!m_bIsInDebug) // remove this line if you want to add playerDifficulty
                        return;
                    GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);
                    guiStyleLabel.fontSize = 32 ;
                    guiStyleLabel.alignment = TextAnchor.MiddleCenter ;
                    GUI.Box(new Rect(0f, 0, Screen.width, Screen.height*0.65f), "GAME OVER - YOU LOSE !!!", guiStyleLabel);


                    if (GUI.Button(new Rect((Screen.width * 0.5f) - 50, (Screen.height * 0.5f) - 60, 100, 40), "RESTART"))
                    {
                        Destroy();
                        Init();
                        ChangeState(GAME_STATE.GS_PLAYING);
                        PlaySfx((int)GAME_SOUNDS.GS_START);
                    }

                    // Same as the win screen: Init puts the state back to GS_STARTING.
                    if (GUI.Button(new Rect((Screen.width * 0.5f) - 50, (Screen.height * 0.5f) + 20, 100, 40), "QUIT"))
                    {
                        Destroy();
                        Init();
                    }
                }
                break;

    //--------------------------------------------------------------//
    //--------------------------------------------------------------//
            case GAME_STATE.GS_PAUSE:
                // -------------------------
                // -------- Pause ----------
                // -------------------------
                {
                    // Outside debug mode the pause view is the help popup that ChangeState opened.
                    if (!m_bIsInDebug)  // remove this line if you want to add playerDifficulty
                        break;

                    GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);

                    if (GUI.Button(new Rect((Screen.width*0.5f) - 50, (Screen.height*0.5f) - 120, 100, 40), "CONTINUE"))
                    {
                        // Returns to the state saved by OnPause, with the state start time shifted
                        // by the pause length.
                        OnResume();
                    }

                    if (GUI.Button(new Rect((Screen.width*0.5f) - 50, (Screen.height*0.5f) - 60, 100, 40), "RESTART"))
                    {
                        Destroy();
                        Init();
                        ChangeState(GAME_STATE.GS_PLAYING);
                        PlaySfx((int)GAME_SOUNDS.GS_START);
                    }

                    if (GUI.Button(new Rect((Screen.width*0.5f) - 50, (Screen.height*0.5f) + 20, 100, 40), "QUIT"))
                    {
                        // Rebuilding through Init returns to GS_STARTING rather than leaving the
                        // scene.
                        Destroy();
                        Init();
                    }
                }
                break;
        }
    }

    //--------------// Protected Methods //--------------//
    public int GetBulletCount()
    {
        // Number of full bullets, as lowered by derived code and raised by the reload chain.
        return m_nBulletCount;
    }

    /// <summary>
    /// Starts a chain that refills one bullet every fWaitBulletTime seconds until the full count is
    /// reached.
    /// </summary>
    public void Reload(float fWaitBulletTime)
    {
	    StartCoroutine(ReloadOneBullet(fWaitBulletTime));
    }
    
    /// <summary>
    /// Each step refills the slot at m_nBulletCount, fires OnBulletReloaded, waits, then starts a
    /// fresh coroutine; once full, OnAllBulletsReloaded fires. With 3 of 5 full and 0.5 s, bullets
    /// refill at 0 s and 0.5 s and the full event comes at 1 s. Calling Reload during a chain
    /// starts a second chain.
    /// </summary>
    IEnumerator ReloadOneBullet(float fWaitTime)
    {
        if (m_nBulletCount < m_nBulletCountToInstanciate)
        {
	        m_bulletArray[m_nBulletCount].PlayAnim("Full");
	        m_nBulletCount ++;
            OnBulletReloaded();
			yield return new WaitForSeconds(fWaitTime);
		    StartCoroutine(ReloadOneBullet(fWaitTime));
        }
        else
        {
            OnAllBulletsReloaded();
        }
    }

    /// <summary>
    /// Called after each single bullet refill.
    /// </summary>
    protected virtual void OnBulletReloaded()
    {
    }

    /// <summary>
    /// Called once a reload chain finds every bullet full.
    /// </summary>
    protected virtual void OnAllBulletsReloaded()
    {
    }

    /// <summary>
    /// Called once at the end of Start, after Init has built the HUD.
    /// </summary>
    protected virtual void InitGameTuning()
    {
    }

    /// <summary>
    /// Called after params change, so the tuning widgets can show the current m_params.
    /// </summary>
    protected virtual void UpdateGameTuning()
    {
    }

    /// <summary>
    /// Called before saving or playing with custom values, to copy widget values into m_params.
    /// </summary>
    protected virtual void SaveGameTuning()
    {
    }

    /// <summary>
    /// Derived engines set the instantiate counts from m_params here. It runs after every params
    /// update.
    /// </summary>
    protected virtual void UpdateCountToInstantiate()
    {
    }

    /// <summary>
    /// Reads shop bonus lives for the north army, or for the south when north is AI-controlled.
    /// Counts are recomputed first, then the bonus is added: if the override sets 3 hearts and the
    /// shop reports 2, Init builds 5.
    /// </summary>
    protected virtual void UpdateHeartLifes()
    {
        // --- Compute number of heart lifes from game singleton ---//
        ARMY_SIDE eArmyType = ARMY_SIDE.AS_North;
        if (GameSingleton.Instance.GetArmyController(ARMY_SIDE.AS_North) == ControllerMode.Ctrl_IA)
        {
            eArmyType = ARMY_SIDE.AS_South;
        }
        int nBonusLives = GameSingleton.Instance.GetBonusCount(eArmyType, ShopItemList.SI_LiveUp);
        UpdateCountToInstantiate();
        m_nHeartLifeCountToInstanciate += nBonusLives;
    }

    //----------------// Params Methods //---------------//
    protected bool m_bIsTestingParams;
    /// <summary>
    /// Debug mode uses the custom params saved through the tuning screen, and normal play uses the
    /// originals. The last argument selects the set for a human attacking side.
    /// </summary>
    private void UpdateCurrentParams()
    {
        if (m_bIsInDebug)
            m_params = m_settings.GetCustomParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI);
        else
            m_params = m_settings.GetOriginalParams(m_nPlayerDifficulty, m_nEnemyDifficulty, m_attackerCtrl != GAME_CONTROLLER.GC_AI);
        UpdateCountToInstantiate();
    }

    //---------------// Difficulties //------------------//
    protected void LoadDifficulties()
    {
        // Each key falls back to the current field value when nothing was saved.
        m_nPlayerDifficulty = (GAME_DIFFICULTY)PlayerPrefs.GetInt("PlayerDifficulty", ((int)m_nPlayerDifficulty));
        m_nEnemyDifficulty = (GAME_DIFFICULTY)PlayerPrefs.GetInt("EnemyDifficulty", ((int)m_nEnemyDifficulty));
    }
    
    protected void SaveDifficulties()
    {
        // Stored as the enum's int values under the keys LoadDifficulties reads.
        PlayerPrefs.SetInt("PlayerDifficulty", ((int)m_nPlayerDifficulty));
        PlayerPrefs.SetInt("EnemyDifficulty", ((int)m_nEnemyDifficulty));
    }

    protected virtual void UpdateDifficulties()
    {
        MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
        // The player's difficulty is the inverse of the map difficulty of the human's army. The
        // enemy's is the other army's map difficulty, unchanged.
        if (m_bIsAttackerInNorthArmy)
        {
            if (m_bIsAttackerHumanPlayer)
            {
                // We are attacking, so enemy is inversed : Hard -> Easy, Medium->Medium, Easy->Hard
                m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty( mapInfo.GetDifficulty(ARMY_SIDE.AS_North) );
                m_nEnemyDifficulty = (GAME_DIFFICULTY)mapInfo.GetDifficulty(ARMY_SIDE.AS_South);
            }
            else
            {
                // We are defending, so enemy is inversed : Hard -> Easy, Medium->Medium, Easy->Hard
                m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty( mapInfo.GetDifficulty(ARMY_SIDE.AS_South) );
                m_nEnemyDifficulty = (GAME_DIFFICULTY)mapInfo.GetDifficulty(ARMY_SIDE.AS_North);
            }
        }
        else
        {
            if (m_bIsAttackerHumanPlayer)
            {
                // We are attacking, so enemy is inversed : Hard -> Easy, Medium->Medium, Easy->Hard
                m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty( mapInfo.GetDifficulty(ARMY_SIDE.AS_South) );
                m_nEnemyDifficulty = (GAME_DIFFICULTY)mapInfo.GetDifficulty(ARMY_SIDE.AS_North);
            }
            else
            {
                // We are defending, so enemy is inversed : Hard -> Easy, Medium->Medium, Easy->Hard
                m_nPlayerDifficulty = (GAME_DIFFICULTY)Tools.GetInverseDifficulty( mapInfo.GetDifficulty(ARMY_SIDE.AS_North) );
                m_nEnemyDifficulty = (GAME_DIFFICULTY)mapInfo.GetDifficulty(ARMY_SIDE.AS_South);
            }
        }
    }

    //-----------------// Player Params //-----------------//
    protected void LoadPlayerParams()
    {
        // The key read here holds the attacking army's side. The human flag is rebuilt from the
        // loaded controller.
        m_bIsAttackerInNorthArmy = (PlayerPrefs.GetInt("IsPlayerInNorthArmy", m_bIsAttackerInNorthArmy ? 1 : 0) == 1);
        m_attackerCtrl = (GAME_CONTROLLER)PlayerPrefs.GetInt("AttackerController", ((int)m_attackerCtrl));
        m_defenderCtrl = (GAME_CONTROLLER)PlayerPrefs.GetInt("DefenderController", ((int)m_defenderCtrl));
        m_bIsAttackerHumanPlayer = m_attackerCtrl != GAME_CONTROLLER.GC_AI;
    }

    protected void SavePlayerParams()
    {
        // Writes the same three keys that LoadPlayerParams reads, with the side stored as 1 or 0.
        PlayerPrefs.SetInt("IsPlayerInNorthArmy", m_bIsAttackerInNorthArmy ? 1 : 0);
        PlayerPrefs.SetInt("AttackerController", ((int)m_attackerCtrl));
        PlayerPrefs.SetInt("DefenderController", ((int)m_defenderCtrl));
    }

    //------------------// Play Sounds //------------------//
    public void PlaySfx(int nSfxIdx)
    {
        // Volume is read from the saved options on each call, so option changes apply to the next
        // sound.
        if (m_audioSrc != null && nSfxIdx >= 0 && nSfxIdx < m_audioArray.Length)
        {
            m_audioSrc.volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
            m_audioSrc.PlayOneShot(m_audioArray[nSfxIdx]);
        }
    }
    //------------// Instanciation Methods //----------//

    public Camera m_MainCamera;

    /// <summary>
    /// Parenting under the camera changes the copy's local transform, so local position and scale
    /// are saved first and restored after. Without a camera the copy stays unparented.
    /// </summary>
    public GameObject InstantiateGameObject(GameObject template)
    {
        GameObject goNew = UnityEngine.Object.Instantiate(template) as GameObject;
        if (m_MainCamera != null)
        {
            Vector3 vPos = goNew.transform.localPosition;
            Vector3 vScale = goNew.transform.localScale;
            Tools.SetParentCamera(goNew, m_MainCamera.gameObject);
            goNew.transform.localScale = vScale;
            goNew.transform.localPosition = vPos;
        }

        return goNew;
    }

    /// <summary>
    /// Same as InstantiateGameObject, for a SuperSprite component.
    /// </summary>
    public SuperSprite InstantiateSuperSprite(SuperSprite template)
    {
        SuperSprite goNew = UnityEngine.Object.Instantiate(template) as SuperSprite;
        if (m_MainCamera != null)
        {
            Vector3 vPos = goNew.transform.localPosition;
            Vector3 vScale = goNew.transform.localScale;
            Tools.SetParentCamera(goNew.gameObject, m_MainCamera.gameObject);
            goNew.transform.localScale = vScale;
            goNew.transform.localPosition = vPos;
        }

        return goNew;
    }

    /// <summary>
    /// Also keeps the PackedSprite width and height across reparenting. The value -1 marks a
    /// missing sprite, and then nothing is restored.
    /// </summary>
    public GameObject InstantiateOffsetSprite(GameObject template)
    {
        GameObject goNew = UnityEngine.Object.Instantiate(template) as GameObject;
        if (m_MainCamera != null)
        {
            Vector3 vPos = goNew.transform.localPosition;
            Vector3 vScale = goNew.transform.localScale;
            PackedSprite ps = goNew.GetComponent<PackedSprite>();
            float width = -1;
            float height = -1;
            if (ps != null)
            {
                width = ps.width;
                height = ps.height;
            }
            Tools.SetParentCamera(goNew, m_MainCamera.gameObject);
            if (ps != null)
            {
                ps.width = width;
                ps.height = height;
            }
            goNew.transform.localScale = vScale;
            goNew.transform.localPosition = vPos;
        }

        return goNew;
    }
} // end of class Engine

/*
 * Runs one two-army battle inside a Unity scene. Start builds the battle field, picks the army
 * setups (from the map context or fixed defaults), and creates both armies with InitController.
 * Each frame, Update moves the armies and resolves shots until an army stops or is beaten.
 * EndBattle then records the result in the shared game context, writes survivors back to the map
 * and sets m_fBattleEndTimer. From then on Update only waits to show the result popup, whose
 * button leads to OnEndPopPress. Pause, help and quit callbacks switch m_BattleState and restart
 * the input tempo.
 */
using System;
using UnityEngine;

/// <summary>
/// Main class.
/// </summary>
public class Battle : MonoBehaviour
{
    /// <summary>
    /// Update shows the result popup only once Time.time minus m_fBattleEndTimer exceeds this many
    /// seconds.
    /// </summary>
    public const float ENDBATTLE_TEMPO = 1.0f; // Tempo for show popup btween end battle and restore screen.
    /// <summary>
    /// Update skips all battle logic until this many seconds have passed since m_fInputTimer, so
    /// the tap that closed a popup does not reach the units.
    /// </summary>
    public const float INPUT_TEMPO = 0.3f; // Tempo after letting start touch.

    // Inspector parameters.
    public Sprite m_BkgSprite; // Background.
    /// <summary>
    /// Given by InitController to whichever army is on BS_Left.
    /// </summary>
    public HudInfos m_HudLeftSide; // Left army hud.
    public HudInfos m_HudRightSide; // Right army hud.
    public UIActionBtn m_PauseButton; // Pause button.
    /// <summary>
    /// Replaced in Start by the scene object found by name, then handed to IA-controlled armies.
    /// </summary>
    public GameObject m_TouchPad; // Touch pad.
    public GameObject m_TouchPadP1;
    public GameObject m_TouchPadP2;
    /// <summary>
    /// Every non-IA army receives this pad, whatever controller mode the map gives it.
    /// </summary>
    public GameObject m_TactPad; // Tactil pad.

    // Member data.
    private BattleField m_BattleField; // Battle field object.
    /// <summary>
    /// Index 0 is the North/left army and index 1 the South/right army. An army's index is also its
    /// bit in the end masks built by Update.
    /// </summary>
    private Army[] m_ArmyArray; // armies array.
    private BattleState m_BattleState; // Battle state.
    /// <summary>
    /// Same indexing as m_ArmyArray; InitController reads it, so it must be filled first.
    /// </summary>
    private ArmyInfo[] m_ArmyInfoArray; // Army infos.
    /// <summary>
    /// -1 while the battle runs; once EndBattle stores Time.time here, Update stops moving armies
    /// and OnQuitPress stops ending the battle.
    /// </summary>
    private float m_fBattleEndTimer; // maintain end battle tempo.
    /// <summary>
    /// -1 once the input tempo has elapsed.
    /// </summary>
    float m_fInputTimer; // Timer between Help or Pause screen and battle.

    /// <summary>
    /// Keeps the result popup from being shown more than once.
    /// </summary>
    private bool m_bEndPopupShow = false;
    /// <summary>
    /// Set by OnEndPopPress outside map play, so Update stops for good.
    /// </summary>
    public bool m_bIsBattleEnded;

    // Temp.
    public Camera m_MainCamera;

    #region MonoBehaviour

    // Use this for initialization
    void Start()
    {
        GameSingleton.Instance.ManageResolution(true);

        // -1 marks the battle as not yet ended.
        m_fBattleEndTimer = -1.0f;
        GameContext gameContext = GameSingleton.Instance.gameContext;
        MapInfo pMap = GameSingleton.Instance.GetMapInfo();
        //--- init touchable pads
        m_TouchPad = GameObject.Find("TouchPad");
        // Find returns null when no active object has that name, so each pad is checked before
        // use.
        if (m_TouchPad != null)
            m_TouchPad.SetActiveRecursively(false);
        if (m_PauseButton != null)
            m_PauseButton.SetValueChangedDelegate(OnPausePress);
        if (m_TouchPadP1 != null)
            m_TouchPadP1.SetActiveRecursively(false);
        if (m_TouchPadP2 != null)
            m_TouchPadP2.SetActiveRecursively(false);
        if (m_TactPad != null)
            m_TactPad.SetActiveRecursively(false);

        // Init battle field.
        m_BattleField = new BattleField(m_BkgSprite, m_MainCamera.transform);

        // --- Init armies.
        m_ArmyArray = new Army[2];

        // Set state.
        m_BattleState = gameContext.m_bIsBattleReload || !pMap.IsHelpShow(SceneFrom.From_Battle) ?
                BattleState.BS_Run : BattleState.BS_Pause;
        // I known, it's not very pretty ... but did not find another way.
        m_fInputTimer = Time.time; // timer to avoid shoot at battle begining.

        // Show battle rule if need.
        if (m_BattleState == BattleState.BS_Pause)
            GameSingleton.Instance.ShowHelp(true, SceneFrom.From_Battle, OnHelpPress, false);

        // Cleared before the armies exist, so a reload only affects this one Start.
        m_bIsBattleEnded = false;
        // Contexte.
        gameContext.m_bIsBattleReload = false;

        // Init armies.
        if (gameContext.m_FromScene == SceneFrom.From_Map && !gameContext.m_bIsDebugLaunch)
        {
            // Editor or debug launches skip this and use the defaults below.
            LoadArmy();
        }
        else
        {
            // If launch from editor => default settings.
            m_ArmyInfoArray = new ArmyInfo[2];
            // Each side gets 3 cavalry, 6 infantry and 2 artillery, with map id -1 (no map army).
            m_ArmyInfoArray[0] = new ArmyInfo();
            m_ArmyInfoArray[0].nCav = 3;
            m_ArmyInfoArray[0].nInf = 6;
            m_ArmyInfoArray[0].nArt = 2;
            m_ArmyInfoArray[0].nMapId = -1;
            m_ArmyInfoArray[0].bAlreadyPlay = false;
            m_ArmyInfoArray[0].nSide = ARMY_SIDE.AS_North;
            m_ArmyInfoArray[1] = new ArmyInfo();
            m_ArmyInfoArray[1].nCav = 3;
            m_ArmyInfoArray[1].nInf = 6;
            m_ArmyInfoArray[1].nArt = 2;
            m_ArmyInfoArray[1].nMapId = -1;
            m_ArmyInfoArray[1].bAlreadyPlay = false;
            m_ArmyInfoArray[1].nSide = ARMY_SIDE.AS_South;
        }

        // Init armies controllers.
        bool bForceControlerOne = pMap.NorthCtrl != ControllerMode.Ctrl_IA // Pas IA dans cette version.
                                    && pMap.SouthCtrl != ControllerMode.Ctrl_IA;
        // When neither map side is IA, the non-attacker is forced to IA. For example, with North
        // attacking, North keeps its map controller and South becomes IA.
        InitController(0, ARMY_SIDE.AS_North, BATTLE_SIDE.BS_Left, pMap,
            bForceControlerOne && gameContext.m_BattleInfo.AttackerSide != ARMY_SIDE.AS_North);
        InitController(1, ARMY_SIDE.AS_South, BATTLE_SIDE.BS_Right, pMap,
            bForceControlerOne && gameContext.m_BattleInfo.AttackerSide != ARMY_SIDE.AS_South);
    }
    /// <summary>
    /// Help popup callback: resumes the battle and restarts the input tempo from now.
    /// </summary>
    public void OnHelpPress()
    {
        m_BattleState = BattleState.BS_Run;
        m_fInputTimer = Time.time;
        BattleSingleton.Instance.SetPause(false);
        return;
    }
    /// <summary>
    /// False when no help popup exists; otherwise the popup object's active flag.
    /// </summary>
    public bool IsHelpShow()
    {
        if (GameSingleton.Instance.helpPopup != null)
        {
            return GameSingleton.Instance.helpPopup.gameObject.active;
        }
        return false;
    }
    /// <summary>
    /// Quit from the pause dialog ends the battle as a retreat of army 1 if army 0 is IA, else of
    /// army 0.
    /// </summary>
    public void OnQuitPress()
    {
        m_BattleState = BattleState.BS_Run;
        m_fInputTimer = Time.time;
        // Skipped once the battle has already ended, so the stored result is not overwritten.
        if (m_fBattleEndTimer == -1)
            EndBattle(m_ArmyArray[0].m_bIsIA ? 1 : 0, true);
        return;
    }

    /// <summary>
    /// Stops all armies before pausing, then reopens help with the quit option wired to
    /// OnQuitPress.
    /// </summary>
    public void OnPausePress(IUIObject obj)
    {
        m_BattleState = BattleState.BS_Pause;
        HalteArmy();
        BattleSingleton.Instance.SetPause(true);
        GameSingleton.Instance.ShowHelp(true, SceneFrom.From_Battle, OnHelpPress, true);
        GameSingleton.Instance.helpPopup.m_OnQuitDlg = OnQuitPress;
        return;
    }

    /// <summary>
    /// IA mode is used when forced; otherwise the map's mode for that side. Any non-IA mode becomes
    /// Ctrl_Touch with the tactile pad, while IA keeps m_TouchPad.
    /// </summary>
    public void InitController(int nId, ARMY_SIDE As, BATTLE_SIDE Bs, MapInfo pMap, bool bForceIA)
    {
        ControllerMode cMode = bForceIA ? ControllerMode.Ctrl_IA : (As == ARMY_SIDE.AS_North ? pMap.NorthCtrl : pMap.SouthCtrl);
        GameObject touchPad = m_TouchPad;
        if (cMode != ControllerMode.Ctrl_IA)
        {
            cMode = ControllerMode.Ctrl_Touch;
            touchPad = m_TactPad;
        }
        m_ArmyArray[nId] = new Army(new TeamInfos(As, Bs), cMode,
            Bs == BATTLE_SIDE.BS_Left ? m_HudLeftSide : m_HudRightSide,
            touchPad, m_ArmyInfoArray[nId], Bs, m_MainCamera.transform);
    }

    /// <summary>
    /// Destroys both armies and then the field, clearing each reference.
    /// </summary>
    public void OnDestroy()
    {
        for (int nIndex = 0; nIndex < m_ArmyArray.Length; ++nIndex)
        {
            if (m_ArmyArray[nIndex] != null)
            {
                m_ArmyArray[nIndex].Destroy();
                m_ArmyArray[nIndex] = null;
            }
        }
        m_ArmyArray = null;

        // Destroy battle field.
        m_BattleField.Destroy();
        m_BattleField = null;
    }

    /// <summary>
    /// Always puts the North army info at index 0, whichever side attacks.
    /// </summary>
    void LoadArmy()
    {
        GameContext gameContext = GameSingleton.Instance.gameContext;
        MapInfo pMap = GameSingleton.Instance.GetMapInfo();
        m_ArmyInfoArray = new ArmyInfo[2];
        if (gameContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North)
        {
            m_ArmyInfoArray[0] = pMap.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt];
            m_ArmyInfoArray[1] = pMap.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef];
        }
        else
        {
            m_ArmyInfoArray[0] = pMap.ArmyArray[gameContext.m_BattleInfo.nArmyIdDef];
            m_ArmyInfoArray[1] = pMap.ArmyArray[gameContext.m_BattleInfo.nArmyIdAtt];
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        // Update background.
        m_BattleField.Update();

        // After the battle ends, Update returns here every frame and no longer moves armies.
        if (m_fBattleEndTimer != -1)
        {
            // Check battle end tempo.
            float fCurTime = Time.time;
            // Waits for the tempo, a popup not yet shown, and no visible transition.
            if ((fCurTime - m_fBattleEndTimer > ENDBATTLE_TEMPO) && !m_bEndPopupShow && !BattleSingleton.Instance.IsTransitionVisible())
            {
                // Show battle end result.
                m_bEndPopupShow = true;
                GameContext gameContext = GameSingleton.Instance.gameContext;
                // Texts are chosen by whether the attacker is IA. For example, BR_Att_Defeat with
                // an IA attacker shows the win text and counts as a win.
                bool bIsIA = m_ArmyArray[(int)gameContext.m_BattleInfo.AttackerSide].m_bIsIA;
                bool bIsArmyWin = false;
                string sWhyResouceName = String.Empty;
                switch (gameContext.m_BattleInfo.Br)
                {
                    case BattleResult.BR_Att_Defeat: sWhyResouceName = bIsIA ? "str_battle_win_ko" : "str_battle_lose_ko"; bIsArmyWin = bIsIA; break;
                    case BattleResult.BR_Att_Retreat: sWhyResouceName = bIsIA ? "str_battle_win_retreat" : "str_battle_lose_retreat"; bIsArmyWin = bIsIA; break;
                    case BattleResult.BR_Def_Defeat: sWhyResouceName = bIsIA ? "str_battle_lose_ko" : "str_battle_win_ko"; bIsArmyWin = !bIsIA; break;
                    case BattleResult.BR_Def_Retreat: sWhyResouceName = bIsIA ? "str_battle_lose_retreat" : "str_battle_win_retreat"; bIsArmyWin = !bIsIA; break;
                }
                if (bIsArmyWin)
                {
                    GameSingleton.Instance.AddAchievement(GameCenterAchievement.GC_BattleWon, 1);
                }

                // The popup's button calls OnEndPopPress.
                GameSingleton.Instance.ShowInfoText(true, OnEndPopPress, sWhyResouceName, true);
                GameSingleton.Instance.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Center);
            }
            return;
        }

        // If pause => quit update.
        if (m_BattleState == BattleState.BS_Pause || m_bIsBattleEnded)
        {
            return;
        }

        // Avoid initial units tap from battle input tempo check.
        if (m_fInputTimer != -1)
        {
            // The first frame past the tempo clears the timer and goes on; earlier frames return.
            if ((Time.time - m_fInputTimer) > INPUT_TEMPO)
                m_fInputTimer = -1.0f;
            else
                return;
        }

        // Update armies.
        int nEndMask = 0;
        if (m_ArmyArray != null)
        {
            // Each army is updated against the other; index Length-1-i is the opponent when there
            // are two. An army whose Update returns false sets its bit, so only army 1 gives 2 and
            // both give 3.
            for (int nArmyIndex = 0; nArmyIndex < m_ArmyArray.Length; ++nArmyIndex)
                nEndMask |= (m_ArmyArray[nArmyIndex].Update(m_BattleField, m_ArmyArray[m_ArmyArray.Length - 1 - nArmyIndex]) == false) ? 1 << nArmyIndex : 0;
        }
        // A mask of 3 is passed whole to EndBattle as a draw; a single bit is turned into that
        // army's index.
        if (nEndMask != 0)
        {
            // Battle end.
            if (nEndMask == ((1 << m_ArmyArray.Length) - 1))
                EndBattle(nEndMask, true);
            else
            {
                for (int nIndex = 0; nIndex < m_ArmyArray.Length; ++nIndex)
                {
                    if ((nEndMask & (1 << nIndex)) != 0)
                        EndBattle(nIndex, true);
                }
            }
        }
        else
        {
            // Order matters: shots advance, then the field and the armies resolve them, and only
            // then are they cleaned.
            ShotContainer shotContainer = ShotContainer.Instance;

            // Update shot container.
            shotContainer.Update();
            int nResolveEnd = 0;
            // When the field reports changed connections, each army re-resolves its bridges before
            // its own Resolve.
            bool bConnectionsChanged = m_BattleField.Resolve(ref shotContainer);
            // Resolve armies.
            if (m_ArmyArray != null)
            {
                for (int nArmyIndex = 0; nArmyIndex < m_ArmyArray.Length; ++nArmyIndex)
                {
                    if (bConnectionsChanged)
                        m_ArmyArray[nArmyIndex].ResolveBridge(m_BattleField);
                    // A true Resolve marks the army as beaten, and the battle then ends as a
                    // defeat rather than a retreat.
                    nResolveEnd |= (m_ArmyArray[nArmyIndex].Resolve(ref shotContainer, m_BattleField)) ? 1 << nArmyIndex : 0;
                }
            }
            // Clean shot container.
            shotContainer.Clean();

            if (nResolveEnd != 0)
            {
                // Battle end.
                if (nResolveEnd == ((1 << m_ArmyArray.Length) - 1))
                    EndBattle(nResolveEnd, false);
                else
                {
                    for (int nIndex = 0; nIndex < m_ArmyArray.Length; ++nIndex)
                    {
                        if ((nResolveEnd & (1 << nIndex)) != 0)
                            EndBattle(nIndex, false);
                    }
                }
            }
        }
    }
    #endregion

    #region Private
    /// <summary>
    /// From the map it goes back to the Map scene with From_Battle set; otherwise the battle is
    /// marked ended and paused.
    /// </summary>
    private void OnEndPopPress()
    {
        GameSingleton.Instance.ShowInfoText(false, null, String.Empty, false);
        GameContext gameContext = GameSingleton.Instance.gameContext;
        if (gameContext.m_FromScene == SceneFrom.From_Map)
        {
            gameContext.m_FromScene = SceneFrom.From_Battle;
            GameSingleton.Instance.LoadScene("Map");
        }
        else
        {
            m_bIsBattleEnded = true;
            m_BattleState = BattleState.BS_Pause;
        }
    }

    /// <summary>
    /// nDefeatArmyId is an army index (0 or 1) or the full mask 3 for a draw. Returns true when
    /// results are not written to the map.
    /// </summary>
    private bool EndBattle(int nDefeatArmyId, bool bIsRetreat)
    { 
        GameContext gameContext = GameSingleton.Instance.gameContext;
        MapInfo pMap = GameSingleton.Instance.GetMapInfo();

        // Halte all armies.
        HalteArmy();


        // Compute end type.
        bool bIsDrawGame = nDefeatArmyId == ((1 << m_ArmyArray.Length) - 1);
        // A draw by retreat is charged to the attacker: 0 if North attacks, else 1.
        if (bIsDrawGame && bIsRetreat)
            nDefeatArmyId = (gameContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North) ? 0 : 1;
        m_fBattleEndTimer = Time.time;
        // A retreating army with no survivors counts as defeated instead.
        if (bIsRetreat && nDefeatArmyId != 3)
        {
            ArmyRegimentInfo sInfo = m_ArmyArray[nDefeatArmyId].GetSurvivor();
            if (sInfo.nArt == 0 && sInfo.nCav == 0 && sInfo.nInf == 0)
                bIsRetreat = false;
        }
        // A draw with no retreat counts as an attacker defeat.
        if (bIsDrawGame && !bIsRetreat)
            gameContext.m_BattleInfo.Br = BattleResult.BR_Att_Defeat;
        else
        {
            // Codes are 0/1 for army 0/1 retreating and 2/3 for army 0/1 defeated. For example,
            // army 1 retreating with North attacking gives 1, which maps to BR_Def_Retreat.
            int nWinArmy = (bIsRetreat ? 0 : 2) + nDefeatArmyId;
            switch (nWinArmy)
            {
                case 0: gameContext.m_BattleInfo.Br = gameContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? BattleResult.BR_Att_Retreat : BattleResult.BR_Def_Retreat; break;
                case 1: gameContext.m_BattleInfo.Br = gameContext.m_BattleInfo.AttackerSide != ARMY_SIDE.AS_North ? BattleResult.BR_Att_Retreat : BattleResult.BR_Def_Retreat; break;
                case 2: gameContext.m_BattleInfo.Br = gameContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North ? BattleResult.BR_Att_Defeat : BattleResult.BR_Def_Defeat; break;
                case 3: gameContext.m_BattleInfo.Br = gameContext.m_BattleInfo.AttackerSide != ARMY_SIDE.AS_North ? BattleResult.BR_Att_Defeat : BattleResult.BR_Def_Defeat; break;
            }
        }

        // Save results to attacked an defence armies.
        if (gameContext.m_FromScene == SceneFrom.From_Map && !gameContext.m_bIsDebugLaunch)
        {
            MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
            // Army 0 is North, so it holds the attacker's survivors only when North attacks.
            if (gameContext.m_BattleInfo.AttackerSide == ARMY_SIDE.AS_North)
            {
                ArmyRegimentInfo newArmy = m_ArmyArray[0].GetSurvivor();
                mapInfo.UpdateArmy(gameContext.m_BattleInfo.nArmyIdAtt, newArmy);
                newArmy = m_ArmyArray[1].GetSurvivor();
                mapInfo.UpdateArmy(gameContext.m_BattleInfo.nArmyIdDef, newArmy);
            }
            else
            {
                ArmyRegimentInfo newArmy = m_ArmyArray[1].GetSurvivor();
                mapInfo.UpdateArmy(gameContext.m_BattleInfo.nArmyIdAtt, newArmy);
                newArmy = m_ArmyArray[0].GetSurvivor();
                mapInfo.UpdateArmy(gameContext.m_BattleInfo.nArmyIdDef, newArmy);
            }
        }
        else
        {
            if (bIsDrawGame)
            {
                nDefeatArmyId = 0;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Skips null entries and a null array, so it can run before the armies exist or after
    /// OnDestroy.
    /// </summary>
    public void HalteArmy()
    {
        if (m_ArmyArray != null)
            for (int nIndex = 0; nIndex < m_ArmyArray.Length; ++nIndex)
                if (m_ArmyArray[nIndex] != null)
                    m_ArmyArray[nIndex].Halte();
    }
    #endregion
}

/*
 * Drives the game settings menu, whose choices are written straight into the shared MapInfo and
 * GameContext held by GameSingleton. Start gives North to the player and South to the AI, fills
 * the difficulty labels, sprites and arrow buttons, and binds each toggle to its callback. The
 * main panel handles the side and the difficulty of each side. The advanced panel edits the four
 * environment flags and the start year. UpdateAdvancedSettings takes a snapshot of these; Cancel
 * restores it and Validate renews it. Each change plays a sound from SOUNDS and writes a localized
 * hint into the help label.
 */
using UnityEngine;

/// <summary>
/// Menu : Game settings
/// </summary>
public class MNU_Settings : MNU_Common
{
	//-------------------------------------------------------------------------
	// PUBLIC MEMBERS
	//-------------------------------------------------------------------------
	
	public PackedSprite		m_titleSprites;
	public UIPanel			m_mainPanel;
	public UIPanel			m_advancedPanel;
	public SpriteText		m_startDateLabel;
	public ToggleButtons	m_selectNorthToggle;
	public ToggleButtons	m_selectSouthToggle;
	public ToggleButtons	m_attacksToggle;
	public ToggleButtons	m_weatherToggle;
	public ToggleButtons	m_reinforcementToggle;
	public ToggleButtons	m_automaticToggle;
	public HiddenGagScript	m_hiddenGagScript;
	public SpriteText		m_northDifficultyLabel;
	public SpriteText		m_southDifficultyLabel;
	public PackedSprite		m_northDifficultySprite;
	public PackedSprite		m_southDifficultySprite;
	public SpriteText		m_helpLabel;
	public UIButton			m_levelNorthPrev;
	public UIButton			m_levelNorthNext;
	public UIButton			m_levelSouthPrev;
	public UIButton			m_levelSouthNext;
	
	/// <summary>
	/// Snapshot fields: UpdateAdvancedSettings copies the current MapInfo flags and start date
	/// index here, each only when its widget is assigned. OnCancelButton writes them back to undo
	/// edits made in the advanced panel.
	/// </summary>
	private bool			m_bIsAttacksActivated;
	private bool			m_bIsWeatherActivated;
	private bool			m_bIsReinforcementActivated;
	private bool			m_bAreBattlesAutomatic;
	private int				m_nStartDate;
	/// <summary>
	/// True while the advanced panel is shown; MoveToAdvancedPanel sets it and MoveToMainPanel
	/// clears it.
	/// </summary>
	private bool			m_bIsInAdvancedSettings;

	/// <summary>
	/// Each value is cast to int and passed to PlaySfx, so the order of members fixes the index
	/// each call uses; inserting a member shifts every later one.
	/// </summary>
	public enum SOUNDS {
		S_OK = 0,
		S_BACK,
		S_PREV,
		S_NEXT,
		S_ADVANCED,
		S_GO,
		S_SELECT,
		S_CHOICE,
		S_GAG,
	};
		
	//-------------------------------------------------------------------------
	// MENU BASE FUNCTIONS
	//-------------------------------------------------------------------------

	void Start()
	{
		GameSingleton.Instance.ManageResolution(true);
		
		if (m_titleSprites != null)
		{
			// Only the language named FR gets the French title animation; every other language
			// gets EN.
			m_titleSprites.PlayAnim(LangManager.GetInstance().GetCurrentLanguageName() == "FR" ? "FR" : "EN");
		}
		
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
				
		// Update various UI elements
        UpdateDifficultyText();
        UpdateDifficultySprites();
        UpdateDifficultyPrevNextButtons();
		
		// Setup North/South control choice
		mapInfo.NorthCtrl = ControllerMode.Ctrl_P1;
		// Each entry to this menu gives North to the player and South to the AI, whatever was set
		// before, so the toggles below start from that pair.
		mapInfo.SouthCtrl = ControllerMode.Ctrl_IA;
		if (m_selectNorthToggle != null)
		{
			m_selectNorthToggle.SetButtonValidateDelegate(OnSelectNorthButton);
			// ON means the side is not AI-controlled. Both select callbacks swap the two sides
			// together, so the toggles are refreshed from MapInfo after each swap.
			m_selectNorthToggle.SetButtonState(mapInfo.NorthCtrl != ControllerMode.Ctrl_IA ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}
		
		if (m_selectSouthToggle != null)
		{
			m_selectSouthToggle.SetButtonValidateDelegate(OnSelectSouthButton);
			m_selectSouthToggle.SetButtonState(mapInfo.SouthCtrl != ControllerMode.Ctrl_IA ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);		
		}

		// This first call also takes the snapshot that OnCancelButton restores.
		UpdateAdvancedSettings();
		
		AssetHolder ah = GameSingleton.Instance.AssetHolder;
		GameSingleton.Instance.gameContext.PlayAmbiance(ah.GameAmbArray[(int)GameAmbiance.GA_Menu]);
		
		GameSingleton.Instance.SetInfoPopupZ(50.0f);
		// Hides any info popup that is still open, so the menu starts without one.
		OnCloseInfoText();
		
		// A gag to be played when the user hits several times the cross icon
		if (m_hiddenGagScript != null)
		{
			m_hiddenGagScript.SetTriggerHiddenGag(OnHiddenGag);
		}		
	}
	
	//-------------------------------------------------------------------------
	// HIDDEN GAG
	//-------------------------------------------------------------------------
	
	void OnHiddenGag()
	{
		PlaySfx((int)SOUNDS.S_GAG);
	}
	
	//-------------------------------------------------------------------------
	// SETTINGS
	//-------------------------------------------------------------------------
	
	void UpdateDifficultyText()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nDifficulty;
		
		// The enum is read as an int and handed to GetTextDifficulty, which localizes it through
		// Tools.GetForceTextFromDifficulty.
		nDifficulty = (int)mapInfo.GetDifficulty(ARMY_SIDE.AS_North);
		if (m_northDifficultyLabel != null)
		{
			m_northDifficultyLabel.Text = GetTextDifficulty(nDifficulty, true, mapInfo.NorthCtrl != ControllerMode.Ctrl_IA);
		}

		nDifficulty = (int)mapInfo.GetDifficulty(ARMY_SIDE.AS_South);
		if (m_southDifficultyLabel != null)
		{
			m_southDifficultyLabel.Text = GetTextDifficulty(nDifficulty, true, mapInfo.SouthCtrl != ControllerMode.Ctrl_IA);
		}
	}
	
	void UpdateDifficultySprites()
	{		
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nDifficulty;
		
		nDifficulty = (int)mapInfo.GetDifficulty(ARMY_SIDE.AS_North);
		if (m_northDifficultySprite != null)
		{
			// With bLocalize false the name is the fixed English word Easy, Normal or Hard. It is
			// used as the animation name, so the sprite needs animations with exactly those names.
			m_northDifficultySprite.PlayAnim(GetTextDifficulty(nDifficulty, false, true));
		}

		nDifficulty = (int)mapInfo.GetDifficulty(ARMY_SIDE.AS_South);
		if (m_southDifficultySprite != null)
		{
			m_southDifficultySprite.PlayAnim(GetTextDifficulty(nDifficulty, false, true));
		}
	}

	void UpdateDifficultyPrevNextButtons()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nDifficulty;
		
		nDifficulty = (int)mapInfo.GetDifficulty(ARMY_SIDE.AS_North);
		if (m_levelNorthPrev != null)
		{
			// Difficulty is treated as 0 to 2: Prev is disabled at 0 and Next at 2, while at 1
			// both arrows are enabled.
			m_levelNorthPrev.controlIsEnabled = nDifficulty > 0;
		}
		if (m_levelNorthNext != null)
		{
			m_levelNorthNext.controlIsEnabled = nDifficulty < 2;
		}

		nDifficulty = (int)mapInfo.GetDifficulty(ARMY_SIDE.AS_South);
		if (m_levelSouthPrev != null)
		{
			m_levelSouthPrev.controlIsEnabled = nDifficulty > 0;
		}
		if (m_levelSouthNext != null)
		{
			m_levelSouthNext.controlIsEnabled = nDifficulty < 2;
		}
	}
			
	void UpdateAdvancedSettings()
	{
		// Update the various environment settings
		GameContext gameContext = GameSingleton.Instance.gameContext;			
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
			
		if (m_attacksToggle != null)
		{
			// Reads the live flag into the snapshot field before showing it, so after every call
			// the toggle and the snapshot agree.
			m_bIsAttacksActivated = mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack);
			m_attacksToggle.SetButtonValidateDelegate(OnEventAttackButton);
			m_attacksToggle.SetButtonState(m_bIsAttacksActivated ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}
			
		if (m_weatherToggle != null)
		{
			m_bIsWeatherActivated = mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather);
			m_weatherToggle.SetButtonValidateDelegate(OnEventWeatherButton);
			m_weatherToggle.SetButtonState(m_bIsWeatherActivated ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);	
		}

		if (m_reinforcementToggle != null)
		{
			m_bIsReinforcementActivated = mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Renfort);
			m_reinforcementToggle.SetButtonValidateDelegate(OnEventReinforcementButton);
			m_reinforcementToggle.SetButtonState(m_bIsReinforcementActivated ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}
		
		if (m_automaticToggle != null)
		{
			m_bAreBattlesAutomatic = mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Automatic);
			m_automaticToggle.SetButtonValidateDelegate(OnAutomaticButton);
			m_automaticToggle.SetButtonState(m_bAreBattlesAutomatic ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
		}
		
		if (m_startDateLabel != null)
		{
			// The start date is an index added to 1861, so index 2 shows 1863.
			m_nStartDate = gameContext.m_nStartDate;
			m_startDateLabel.Text = (1861 + m_nStartDate).ToString();
		}
	}
	
	//-------------------------------------------------------------------------
	// CALLBACKS
	//-------------------------------------------------------------------------
	
	void OnGoButton()
	{
		// The settings are already stored in MapInfo and GameContext, so leaving for the Map scene
		// needs only the sound and the scene load.
		GameSingleton gameSingleton = GameSingleton.Instance;
		
		// Play sound
		PlaySfx((int)SOUNDS.S_GO);
		
		// To map scene
		gameSingleton.LoadScene("Map");		
	}
	
	void OnAdvancedButton()
	{
		PlaySfx((int)SOUNDS.S_ADVANCED);
		
		// Switch to advanced panel
		MoveToAdvancedPanel();
	}
	
	void OnBackButton()
	{
		PlaySfx((int)SOUNDS.S_BACK);
		
		// Back to title
		Application.LoadLevel("Title");
	}
	
	void OnCancelButton()
	{
		GameContext gameContext = GameSingleton.Instance.gameContext;			
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		
		// Reset settings
		mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Attack, m_bIsAttacksActivated);
		// Writes the snapshot back over whatever the toggles stored while the advanced panel was
		// open, then does the same for the start date. UpdateAdvancedSettings then redraws the
		// toggles from the restored values.
		mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Weather, m_bIsWeatherActivated);
		mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Renfort, m_bIsReinforcementActivated);
		mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Automatic, m_bAreBattlesAutomatic);
		gameContext.m_nStartDate = m_nStartDate;
		UpdateAdvancedSettings();
		
		PlaySfx((int)SOUNDS.S_BACK);
		
		// Switch to main panel
		MoveToMainPanel();
	}
	
	void OnValidateButton()
	{
		// The toggles have already written their values to MapInfo, so accepting only needs a
		// fresh snapshot, which becomes the new point Cancel returns to.
		UpdateAdvancedSettings();
		
		PlaySfx((int)SOUNDS.S_OK);
		
		// Switch to main panel
		MoveToMainPanel();
	}
	
	void MoveToAdvancedPanel()
	{
		if (m_mainPanel != null)
		{
			m_mainPanel.Dismiss();
		}
		
		if (m_advancedPanel != null)
		{
			m_advancedPanel.BringIn();
		}
		
		m_bIsInAdvancedSettings = true;
		
		// The hidden gag is switched off while the advanced panel is up; MoveToMainPanel switches
		// it back on.
		if (m_hiddenGagScript != null)
		{
			m_hiddenGagScript.Active = false;
		}
	}
	
	void MoveToMainPanel()
	{
		if (m_mainPanel != null)
		{
			m_mainPanel.BringIn();
		}
		
		if (m_advancedPanel != null)
		{
			m_advancedPanel.Dismiss();
		}
		
		m_bIsInAdvancedSettings = false;
		
		if (m_hiddenGagScript != null)
		{
			m_hiddenGagScript.Active = true;
		}
	}
	
	void OnLevelNorthNextButton()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();	
		
		// This guard keeps the step from wrapping in UpdateDifficulty: pressing Next on Hard does
		// nothing and plays no sound.
		if (mapInfo.GetDifficulty(ARMY_SIDE.AS_North) != GameDifficulty.GDiff_Hard)
		{
			UpdateDifficulty(ARMY_SIDE.AS_North, 1);
		}
	}
	
	void OnLevelNorthPrevButton()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();	
		
		// Same guard at the low end: on Easy the step is skipped.
		if (mapInfo.GetDifficulty(ARMY_SIDE.AS_North) != GameDifficulty.GDiff_Easy)
		{
			UpdateDifficulty(ARMY_SIDE.AS_North, -1);
		}
	}

	void OnLevelSouthNextButton()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();	
		
		// Same Hard guard for the South side.
		if (mapInfo.GetDifficulty(ARMY_SIDE.AS_South) != GameDifficulty.GDiff_Hard)
		{
			UpdateDifficulty(ARMY_SIDE.AS_South, 1);
		}
	}
	
	void OnLevelSouthPrevButton()
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();	
		
		if (mapInfo.GetDifficulty(ARMY_SIDE.AS_South) != GameDifficulty.GDiff_Easy)
		{
			UpdateDifficulty(ARMY_SIDE.AS_South, -1);
		}	
	}
	
	void UpdateDifficulty(ARMY_SIDE As, int nDirection)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();	
		
		// Play sound
		if (nDirection == 1)
		{
			// Any direction other than 1 plays the Prev sound.
			PlaySfx((int)SOUNDS.S_NEXT);
		}
		else
		{
			PlaySfx((int)SOUNDS.S_PREV);
		}
		
		// Update
		int nNextDifficulty = (int)mapInfo.GetDifficulty(As) + nDirection;
		// Adding 3 before the modulo keeps the result in 0..2 when the step is -1. From 0, (-1 +
		// 3) % 3 = 2; from 2 stepping +1, (3 + 3) % 3 = 0. Through the arrow buttons the callers'
		// guards keep both of these cases from being reached.
		nNextDifficulty = (nNextDifficulty + 3) % 3;
		mapInfo.SetDifficulty(As, (GameDifficulty)nNextDifficulty);
		
		UpdateDifficultyText();
		UpdateDifficultySprites();
		UpdateDifficultyPrevNextButtons();
		
		if (As == ARMY_SIDE.AS_North)
		{
			// The help text gets the localized force name for the new level, looked up from the
			// string ID that GetForceIdFromDifficulty returns.
			SetHelpText("str_settings_difficulty_north", "%NDIFFICULTY%", GetForceIdFromDifficulty(nNextDifficulty), true);
		}
		else
		{
			SetHelpText("str_settings_difficulty_south", "%SDIFFICULTY%", GetForceIdFromDifficulty(nNextDifficulty), true);
		}
	}
	
	void OnEventAttackButton(int nState)
	{
		PlaySfx((int)SOUNDS.S_CHOICE);
		
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		// The toggle writes straight into MapInfo; only OnCancelButton undoes it, using the
		// snapshot.
		mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Attack, nState == ToggleButtons.STATE_ON);
		
		SetSimpleHelpText(nState == ToggleButtons.STATE_ON ? "str_settings_indian_on" : "str_settings_indian_off");
	}
	
	void OnEventWeatherButton(int nState)
	{
		PlaySfx((int)SOUNDS.S_CHOICE);		
		
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();		
		mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Weather, nState == ToggleButtons.STATE_ON);
		
		SetSimpleHelpText(nState == ToggleButtons.STATE_ON ? "str_settings_storm_on" : "str_settings_storm_off");
	}
	
	void OnEventReinforcementButton(int nState)
	{
		PlaySfx((int)SOUNDS.S_CHOICE);
		
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();		
		mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Renfort, nState == ToggleButtons.STATE_ON);
		
		SetSimpleHelpText(nState == ToggleButtons.STATE_ON ? "str_settings_reinforcements_on" : "str_settings_reinforcements_off");
	}
	
	void OnAutomaticButton(int nState)
	{
		PlaySfx((int)SOUNDS.S_CHOICE);
		
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		mapInfo.SetEnvironmentInfo(MapEventInfo.Me_Automatic, nState == ToggleButtons.STATE_ON);
		
		SetSimpleHelpText(nState != ToggleButtons.STATE_ON ? "str_settings_resolution_on" : "str_settings_resolution_off");
	}

	// Start date  selection
	void OnStartDateButton()
	{
		PlaySfx((int)SOUNDS.S_CHOICE);
		GameContext gameContext = GameSingleton.Instance.gameContext;
		
		// Cycles the index through 0..3 and wraps: from 3, (3 + 1) % 4 = 0, so the label goes from
		// 1864 to 1861. The new value goes into GameContext at once, while the Cancel snapshot is
		// left alone.
		gameContext.m_nStartDate = (gameContext.m_nStartDate + 1) % 4;
		string sStartDate = (gameContext.m_nStartDate + 1861).ToString();
		if (m_startDateLabel != null)
		{
			m_startDateLabel.Text = sStartDate;
		}
		
		// The year is inserted as literal text, hence false for bIsReplaceValueId.
		SetHelpText("str_settings_year", "%YEAR%", sStartDate, false);
	}
	
	void OnAttacksHelpButton()
	{
		ShowInfoText("str_settings_indian_help");
	}
	
	void OnAutomaticHelpButton()
	{
		ShowInfoText("str_settings_resolution_help");
	}
	
	void OnReinforcementHelpButton()
	{
		ShowInfoText("str_settings_reinforcements_help");
	}
	
	void OnWeatherHelpButton()
	{
		ShowInfoText("str_settings_storm_help");
	}
	
	void OnStartDateHelpButton()
	{
		ShowInfoText("str_settings_year_help");
	}	
	
	void ShowInfoText(string sTextId)
	{
		// OnCloseInfoText is passed as the close callback, so closing hides the popup through the
		// same call that Start uses.
		GameSingleton.Instance.ShowInfoText(true, OnCloseInfoText, sTextId, true);
	}
	
	void OnCloseInfoText()
	{
		GameSingleton.Instance.ShowInfoText(false, null, string.Empty, false);
	}	

	
    void OnSelectNorthButton(int nState)
    {
        PlaySfx((int)SOUNDS.S_SELECT);

        MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();		

        // Toggling both sides together swaps control between North and South, starting from the
        // pair set in Start.
        mapInfo.ToogleControl(ARMY_SIDE.AS_North);
        mapInfo.ToogleControl(ARMY_SIDE.AS_South);

        if( m_selectSouthToggle != null )
        {
            // Only the opposite toggle is set here, with its state recomputed from MapInfo after
            // the swap.
            m_selectSouthToggle.SetButtonState(mapInfo.SouthCtrl != ControllerMode.Ctrl_IA ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
        }

        // The help line names the side now held by the player, judged through North: if North is
        // not AI, str_nordistes is used.
        SetHelpText("str_settings_side", "%PCAMP%", mapInfo.NorthCtrl != ControllerMode.Ctrl_IA ? "str_nordistes" : "str_sudistes", true);

        // The difficulty sprites are not refreshed, because the levels themselves did not change.
        UpdateDifficultyText();
        UpdateDifficultyPrevNextButtons();
    }
	
    void OnSelectSouthButton(int nState)
    {
        PlaySfx((int)SOUNDS.S_SELECT);

        MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();		

        mapInfo.ToogleControl(ARMY_SIDE.AS_North);
        mapInfo.ToogleControl(ARMY_SIDE.AS_South);

        if( m_selectNorthToggle != null )
        {
            m_selectNorthToggle.SetButtonState(mapInfo.NorthCtrl != ControllerMode.Ctrl_IA ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
        }

        SetHelpText("str_settings_side", "%PCAMP%", mapInfo.NorthCtrl != ControllerMode.Ctrl_IA ? "str_nordistes" : "str_sudistes", true);

        UpdateDifficultyText();
        UpdateDifficultyPrevNextButtons();
    }

    string GetAnimWithParams( bool bIsNorthSide, bool bIsPlayerCtrl, int nDifficulty )
    {
        // Builds a name such as N_PLA_Hard for North, player, level 2, or S_CPU_Easy for South,
        // AI, level 0.
        string sRes = bIsNorthSide ? "N_" : "S_";
        sRes += bIsPlayerCtrl ? "PLA_": "CPU_";
        sRes += GetTextDifficulty(nDifficulty, false, true);

        return sRes;
    }
	
    string GetTextDifficulty( int nDifficulty, bool bLocalize, bool bIsPlayer )
    {
		string sRes = string.Empty;

        // bLocalize chooses between display text from Tools and the fixed English animation names.
        // On the second path a value outside 0..2 yields an empty string.
        if( bLocalize )
        {
		    GameDifficulty eDifficulty = (GameDifficulty)nDifficulty;
			
			sRes = Tools.GetForceTextFromDifficulty(eDifficulty);
        }
        else
        {
            switch( nDifficulty )
            {
                case 0:         sRes = "Easy";      break;
                case 1:         sRes = "Normal";    break;
                case 2:         sRes = "Hard";      break;
            }
        }

        return sRes;
    }

    string GetForceIdFromDifficulty( int nDifficulty )
    {
		string sRes = string.Empty;

        // Maps the level to a string ID that SetHelpText then localizes; a level outside 0..2
        // gives an empty ID.
        switch(nDifficulty)
        {
            case 0:         sRes = "str_settings_weaks";		break;
            case 1:         sRes = "str_settings_normals";		break;
            case 2:         sRes = "str_settings_strongs";		break;
        }

        return sRes;
    }

    public void SetSimpleHelpText( string sTextId )
    {
        // Does nothing when no help label is assigned.
        if(m_helpLabel != null)
        {
            LangManager lang = LangManager.GetInstance();		
			m_helpLabel.Text = lang.GetString(sTextId);            
        }
    }
	
	public void SetHelpText( string sTextId, string sReplaceTag, string sReplaceValue, bool bIsReplaceValueId )
	{
		if(m_helpLabel != null)
		{
			LangManager lang = LangManager.GetInstance();		
			string sText = lang.GetString(sTextId);
			// Every occurrence of the tag is replaced. When bIsReplaceValueId is true, the value
			// is itself a string ID and is localized first, e.g. str_nordistes; otherwise it is
			// used as given, e.g. 1862.
			m_helpLabel.Text = sText.Replace(sReplaceTag, bIsReplaceValueId ? lang.GetString(sReplaceValue) : sReplaceValue);			
		}
	}	
}

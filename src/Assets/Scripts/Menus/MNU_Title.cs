/*
 * Runs the title menu: profile selection, the new-game and resume flow, and links to the success,
 * options and freemium screens. Start shows the stored profile through ActivateProfile, which
 * saves the choice and lays out the profile summary from what IsSavedGame reports. Play opens a
 * popup in which Yes launches the Map and New leads to Settings, through a confirmation panel when
 * a save already exists. Every path into the Map or Settings calls ResetGameContext first. Update
 * watches the freemium flag so the in-app button disappears once the flag turns off.
 */
using UnityEngine;

public class MNU_Title : MNU_Common
{
	//-------------------------------------------------------------------------
	// PUBLIC MEMBERS
	//-------------------------------------------------------------------------
	
	public enum SOUNDS
	{
		S_OK,
		S_QUIT,
		S_SELECT,
		S_BACK,
	};

	/// <summary>
	/// Cast to int and stored as nSelectedProfile in the save data, and cast back in Start, so the
	/// order of members must match the stored numbers.
	/// </summary>
	public enum PROFILE
	{
		P_A,
		P_B,
		P_C,
	};

	public PackedSprite 	m_titleSprite;
	
	public UIActionBtn		m_playBtn;
	public UIActionBtn		m_successBtn;
	public UIActionBtn		m_optionsBtn;
	public UIActionBtn		m_quitBtn;
    public UIActionBtn      m_FreemiumBtn;

	public UIPanel	  		m_popupPanel;
	public UIButton   		m_profile1Btn;
	public UIButton   		m_profile2Btn;
	public UIButton   		m_profile3Btn;
	public UIButton   		m_continueBtn;
	public SpriteText		m_statusLabel;
	public SpriteText		m_dateLabel;
	public SpriteText		m_playerLabel;
	public SpriteText		m_cpuLabel;
	public SpriteText		m_difficultyPlayer1Label;
	public SpriteText		m_difficultyPlayer2Label;
	public PackedSprite 	m_player1Sprite;
	public PackedSprite 	m_player2Sprite;
	
	public UIPanel	  		m_confirmPanel;
    /// <summary>
    /// Cached in Start and compared every frame in Update with GameSingleton.IsFreemiumVersion.
    /// </summary>
    public bool             m_bFreemiumVersion;
	
	//-------------------------------------------------------------------------
	// MENU BASE FUNCTIONS
	//-------------------------------------------------------------------------
	
	void Start()
	{
		GameSingleton.Instance.ManageResolution(true);
		iOSTools.ShowActivityIndicator(false);
		
		if (m_titleSprite != null)
		{
			m_titleSprite.PlayAnim(LangManager.GetInstance().GetCurrentLanguageName() == "FR" ? "FR" : "EN");
		}
		
		// Restores the last chosen profile silently; false suppresses the select sound.
		ActivateProfile((PROFILE)GameSingleton.Instance.saveData.m_OptionsInfo.nSelectedProfile, false);

		AssetHolder ah = GameSingleton.Instance.AssetHolder;

		GameSingleton.Instance.gameContext.PlayAmbiance(ah.GameAmbArray[(int)GameAmbiance.GA_Menu]);
        m_bFreemiumVersion = GameSingleton.IsFreemiumVersion();

        if (m_FreemiumBtn != null)
        {  
            // The button is hidden outside the freemium build, and its delegate is bound only when
            // it is shown.
            m_FreemiumBtn.gameObject.SetActiveRecursively(m_bFreemiumVersion);
            if (m_bFreemiumVersion) 
            {
                m_FreemiumBtn.SetValueChangedDelegate(OnFreemiumBtn);
            }
        }
	}

    void Update()
    {
        // Only the change from freemium to full is handled. Once the flag goes false the button is
        // hidden, the check stops, and the button is not shown again in this scene.
        if ( m_bFreemiumVersion && !GameSingleton.IsFreemiumVersion())
        {
            m_bFreemiumVersion = false;
            if (m_FreemiumBtn != null)
            {
                m_FreemiumBtn.gameObject.SetActiveRecursively(false);
            }            
        }
    }


	//-------------------------------------------------------------------------
	// CALLBACKS
	//-------------------------------------------------------------------------
	
	void OnPlayButton()
	{
		if (m_popupPanel != null)
		{
			m_popupPanel.BringIn();
		}
		else
		{
			// Without a popup panel, Play goes straight to the new-game path, which plays its own
			// S_OK before this method plays S_OK again.
			OnPopupNewButton();
		}
		
		PlaySfx((int)SOUNDS.S_OK);		
	}
	
	void OnProfile1Button()
	{
		ActivateProfile(PROFILE.P_A, true);
	}
	
	void OnProfile2Button()
	{
		ActivateProfile(PROFILE.P_B, true);
	}
	
	void OnProfile3Button()
	{
		ActivateProfile(PROFILE.P_C, true);
	}
	
	void ActivateProfile(PROFILE profile, bool bPlaySound)
	{
		GameSingleton gameSingleton = GameSingleton.Instance;
	
		if (m_profile1Btn != null)
		{	
			// The active profile's button is disabled and the other two are enabled, so the
			// current profile cannot be picked again.
			m_profile1Btn.controlIsEnabled = profile != PROFILE.P_A;
		}
		if (m_profile2Btn != null)
		{
			m_profile2Btn.controlIsEnabled = profile != PROFILE.P_B;
		}
		if (m_profile3Btn != null)
		{
			m_profile3Btn.controlIsEnabled = profile != PROFILE.P_C;
		}
				
		int nProfile = (int)profile;		
		// The selection is written to the save data before IsSavedGame and GetWarTime are called
		// below.
		gameSingleton.saveData.m_OptionsInfo.nSelectedProfile = nProfile;		
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
				
		// New empty game or saved game?
		bool bIsSaved = gameSingleton.IsSavedGame();
				
		if (m_dateLabel != null)
		{
			Vector3 vPos = m_dateLabel.transform.localPosition;
			
			if (bIsSaved)
			{
				int nDate = gameSingleton.GetWarTime();
				LangManager lang = LangManager.GetInstance();
				string sText = lang.GetString("str_info_elapsedMonth");
				// Puts the number of elapsed months into the localized template, e.g. 5 in place
				// of %COUNT%.
				sText = sText.Replace("%COUNT%", nDate.ToString());
				
				m_dateLabel.Anchor = SpriteText.Anchor_Pos.Middle_Left;
				m_dateLabel.Text = sText;
				vPos.x = -40.0f;
			}
			else
			{
				m_dateLabel.Anchor = SpriteText.Anchor_Pos.Middle_Center; 
				m_dateLabel.Text = "...";
				vPos.x = 0.0f;
			}
						
			m_dateLabel.transform.localPosition = vPos;
		}
				
		// Rows follow who controls North. If North is AI, its difficulty sits on the CPU row and
		// South's on the player row, otherwise the reverse; e.g. with North as CPU, label 1 gets y
		// = fYCPU and label 2 gets y = fYPlayer.
		bool bNorthIsCPU = gameSingleton.GetArmyController(ARMY_SIDE.AS_North) == ControllerMode.Ctrl_IA;
		
		float fYPlayer = 0.0f;
		float fYCPU = 0.0f;
		
		// Row heights come from the player and CPU labels; a missing label leaves its row at 0.
		if( m_playerLabel != null )
			fYPlayer = m_playerLabel.transform.localPosition.y;
		
		if( m_cpuLabel != null )
			fYCPU = m_cpuLabel.transform.localPosition.y;			
		
		if (m_difficultyPlayer1Label != null)
		{
			Vector3 vPos = m_difficultyPlayer1Label.transform.localPosition;
			
			if (bIsSaved)
			{					
				GameDifficulty gdDiff = mapInfo.GetDifficulty(ARMY_SIDE.AS_North);
				
				m_difficultyPlayer1Label.Anchor = SpriteText.Anchor_Pos.Middle_Left;
				m_difficultyPlayer1Label.Text = Tools.GetForceTextFromDifficulty(gdDiff);
				vPos.x = 20;
				vPos.y = bNorthIsCPU ? fYCPU: fYPlayer;
			}
			else
			{
				m_difficultyPlayer1Label.Anchor = SpriteText.Anchor_Pos.Middle_Center; 
				m_difficultyPlayer1Label.Text = "...";
				// With no save, the label is centred as a placeholder and its y is left unchanged.
				vPos.x = 0.0f;
			}
			
			m_difficultyPlayer1Label.transform.localPosition = vPos;
		}
		
		if (m_difficultyPlayer2Label != null)
		{
			Vector3 vPos = m_difficultyPlayer2Label.transform.localPosition;

			if (bIsSaved)
			{
				GameDifficulty gdDiff = mapInfo.GetDifficulty(ARMY_SIDE.AS_South);
				
				m_difficultyPlayer2Label.Anchor = SpriteText.Anchor_Pos.Middle_Left;
				m_difficultyPlayer2Label.Text = Tools.GetForceTextFromDifficulty(gdDiff);
				vPos.x = 20;
				vPos.y = bNorthIsCPU ? fYPlayer: fYCPU;
			}
			else
			{
				m_difficultyPlayer2Label.Anchor = SpriteText.Anchor_Pos.Middle_Center; 
				m_difficultyPlayer2Label.Text = "...";
				vPos.x = 0.0f;
			}
			
			m_difficultyPlayer2Label.transform.localPosition = vPos;
		}
		
		if (m_player1Sprite != null)
		{
			if( bIsSaved )
			{
				Vector3 vPos = m_player1Sprite.transform.localPosition;
				vPos.y = bNorthIsCPU ? fYCPU : fYPlayer;
				m_player1Sprite.transform.localPosition = vPos;
			}

			// The side sprites are shown only when a save exists, and so is the Continue button
			// below.
			m_player1Sprite.gameObject.SetActiveRecursively(bIsSaved);
		}
		
		if (m_player2Sprite != null)
		{
			if( bIsSaved )
			{
				Vector3 vPos = m_player2Sprite.transform.localPosition;
				vPos.y = bNorthIsCPU ? fYPlayer : fYCPU;	
				m_player2Sprite.transform.localPosition = vPos;
			}

			m_player2Sprite.gameObject.SetActiveRecursively(bIsSaved);
		}
		
		if (m_continueBtn != null)
		{
			m_continueBtn.gameObject.SetActiveRecursively(bIsSaved);
		}

		if (m_statusLabel != null)
		{
			string sStatusId = bIsSaved ? "str_profiles_inprogress" : "str_profiles_empty_game"; 
			LangManager lang = LangManager.GetInstance();
			m_statusLabel.Text = lang.GetString(sStatusId);
		}
		
		if (bPlaySound)
		{
			PlaySfx((int)SOUNDS.S_SELECT);
		}
	}
	
	void LaunchMap()
	{
		GameSingleton gameSingleton = GameSingleton.Instance;
		
		// Play sound
		PlaySfx((int)SOUNDS.S_OK);

		// Resets the origin and the start date before loading the Map, the same reset the new-game
		// paths use.
		ResetGameContext();
			
		// To map scene
		gameSingleton.LoadScene("Map");		
	}

	void OnPopupCrossButton()
	{
		PlaySfx((int)SOUNDS.S_BACK);		

		if (m_popupPanel != null)
		{
			m_popupPanel.Dismiss();
		}
	}
	
	void OnPopupYesButton()
	{
		LaunchMap();
	}
	
	void OnConfirmValidateButton()
	{
		GameSingleton gameSingleton = GameSingleton.Instance;
		
		// New game here
		gameSingleton.SetNewGame();
		
		// Play sound
		PlaySfx((int)SOUNDS.S_OK);
		
		ResetGameContext();
			
		// To settings scene
		gameSingleton.LoadScene("Settings");	
	}

	void ResetGameContext()
	{
		GameSingleton gameSingleton = GameSingleton.Instance;
		
		gameSingleton.gameContext.m_FromScene = SceneFrom.From_Menu;
		// Index 0 appears as 1861 in the settings menu.
		gameSingleton.gameContext.m_nStartDate = 0;	
	}
	
	void OnConfirmCancelButton()
	{
		if (m_confirmPanel != null)
		{
			m_confirmPanel.Dismiss();
		}		
		
		if (m_popupPanel != null)
		{
			m_popupPanel.BringIn();
		}
	}	

	void OnPopupNewButton()
	{
		GameSingleton gameSingleton = GameSingleton.Instance;
		
		// Play sound
		PlaySfx((int)SOUNDS.S_OK);		
		
		// New empty game or saved game?
		if (gameSingleton.IsSavedGame())
		{
			// Ask for confirmation before overwriting the saved game
			if (m_popupPanel != null)
			{
				// With an existing save, New only swaps the popup for the confirmation panel.
				// OnConfirmValidateButton then starts the new game, and OnConfirmCancelButton
				// returns to the popup.
				m_popupPanel.Dismiss();
			}
			
			if (m_confirmPanel != null)
			{
				m_confirmPanel.BringIn();
			}
		}
		else
		{
			// New game here
			gameSingleton.SetNewGame();
			ResetGameContext();
			
			// To settings scene
			Application.LoadLevel("Settings");
		}		
	}

	void OnSuccessButton()
	{
		GameSingleton gameSingleton = GameSingleton.Instance;
		
		// The target scene is recorded on GameSingleton before the Loading scene is opened.
		gameSingleton.sNextScene = "Success";
		// Play sound
		PlaySfx((int)SOUNDS.S_OK);		
		Application.LoadLevel("Loading");
	}		
	
	void OnOptionsButton()
	{
		GameSingleton gameSingleton = GameSingleton.Instance;
		
		// Play sound
		PlaySfx((int)SOUNDS.S_OK);		

		// Marks the menu as the origin before the Options scene loads.
		gameSingleton.gameContext.m_FromScene = SceneFrom.From_Menu;
		
		// To options scene
		iOSTools.ShowActivityIndicator(true);
		Application.LoadLevel("Options");		
	}
	
	void OnQuitButton()
	{
		PlaySfx((int)SOUNDS.S_QUIT);		
		Application.Quit();
	}

    void OnFreemiumBtn( IUIObject obj )
    {
        // The event object is not inspected; any value change on the button opens the in-app
        // popup.
        GameSingleton.Instance.OpenInAppPopup(true);
    }

}

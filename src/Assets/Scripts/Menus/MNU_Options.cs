/*
 * Drives the options menu: language flag cycling, music and effect volume sliders, help and
 * windowed toggles, credits, and leaving the menu. Start syncs each control with the saved options
 * and the current language. The handlers write changes back into GameSingleton's save data or
 * MapInfo, and leaving saves them. Update checks the windowed toggle every frame against the saved
 * full-screen flag. Credits swap the main panel for the credits panel, and the credits script's
 * end delegate swaps them back.
 */
using UnityEngine;

public class MNU_Options : MNU_Common 
{
    public PackedSprite m_titleSprites;
    public PackedSprite m_flagSprites;
    public UISlider m_bgmSlider;
    public UISlider m_sfxSlider;
    public CreditsScript m_creditsScript;
    public UIPanel m_creditsPanel;
    public UIPanel m_mainPanel;
    public ToggleButtons m_showHelpBtn;
    public ToggleButtons m_windowedBtn;
    public GameObject m_langGroup;

    private int m_nCurrentFlagIdx;
    private AudioListener m_audioListener;
    /// <summary>
    /// Language codes in flag order; the same strings name the flag animations and are passed to
    /// LangManager.
    /// </summary>
    private string[] m_flagAnimArray = {"FR", "EN", "GE", "SP", "IT", "NL"};
    /// <summary>
    /// Counts effect-volume updates so the first two pass silently.
    /// </summary>
    private int m_nSfxSliderUpdateCount;

    /// <summary>
    /// Indices passed to the inherited PlaySfx and PlayOnlySfx.
    /// </summary>
    public enum SOUNDS { S_OK=0, S_BACK, S_PREV, S_NEXT, S_GAUGE }; 

    /////////////////////////////////////////////////////////////////////
    // MonoBehaviour functions
    /////////////////////////////////////////////////////////////////////
    void Start()
    {            
        GameSingleton.Instance.ManageResolution(true);
        iOSTools.ShowActivityIndicator(false);
        string lang = LangManager.GetInstance().GetCurrentLanguageName();
        // If the current language is not in the list, the index stays at its default of 0.
        for(int i=0;i<m_flagAnimArray.Length;i++)
        {
            if(m_flagAnimArray[i] == lang)
                m_nCurrentFlagIdx = i;
        }
        // With more than one language this also reapplies the matched language; otherwise it hides
        // the language controls.
        UpdateFlag();

        m_audioListener = GameObject.FindObjectOfType(typeof(AudioListener)) as AudioListener;
        if(m_bgmSlider != null)
            m_bgmSlider.Value = GameSingleton.Instance.saveData.m_OptionsInfo.fMusicVolume;

        if(m_sfxSlider != null)
            m_sfxSlider.Value = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;

        if(m_showHelpBtn != null)
        {
            m_showHelpBtn.SetButtonValidateDelegate(OnShowHelpButton);
        }
        UpdateShowHelp();

        if(m_windowedBtn != null)
        {
            m_windowedBtn.SetButtonValidateDelegate(OnWindowedButton);
        }
        UpdateWindowed();

        AssetHolder ah = GameSingleton.Instance.AssetHolder;
        GameSingleton.Instance.gameContext.PlayAmbiance(ah.GameAmbArray[(int)GameAmbiance.GA_Menu]);

        if(m_creditsScript != null)
        {
            m_creditsScript.SetEndDelegate(OnEndCredits);
        }
    }

    void Update()
    {
        CheckWindowed();
    }

    /////////////////////////////////////////////////////////////////////
    // Private functions 
    /////////////////////////////////////////////////////////////////////
    private void OnBackButton()
    {
        PlaySfx((int)SOUNDS.S_BACK);
        GameSingleton gs = GameSingleton.Instance;
        gs.Save();
        iOSTools.ShowActivityIndicator(true);
        // Returns to the title scene when opened from the menu; otherwise it marks the options
        // screen as the origin and goes back to the map.
        if(gs.gameContext.m_FromScene == SceneFrom.From_Menu)
            Application.LoadLevel("Title");
        else
        {
            gs.gameContext.m_FromScene = SceneFrom.From_Options;
            gs.LoadScene("Map");
        }
    }

    private void OnLangPrevButton()
    {
        int nbFlags = m_flagAnimArray.Length; 
        if(LangManager.GetLanguageCount() > 0)
        {
            // Steps back with wraparound, e.g. index 0 of 6 becomes (0+6-1)%6 = 5; the loop then
            // skips codes that LangManager reports as -1.
            m_nCurrentFlagIdx = (m_nCurrentFlagIdx+nbFlags-1)%nbFlags;
            while(LangManager.GetLanguageIndex(m_flagAnimArray[m_nCurrentFlagIdx]) == -1)
                m_nCurrentFlagIdx = (m_nCurrentFlagIdx+nbFlags-1)%nbFlags;
            UpdateFlag();
            PlaySfx((int)SOUNDS.S_PREV);
        }
    }
    private void OnLangNextButton()
    {
        int nbFlags = m_flagAnimArray.Length; 
        if(LangManager.GetLanguageCount() > 0)
        {
            // Same as the previous button but forward: index 5 of 6 wraps to 0.
            m_nCurrentFlagIdx = (m_nCurrentFlagIdx+1)%nbFlags;
            while(LangManager.GetLanguageIndex(m_flagAnimArray[m_nCurrentFlagIdx]) == -1)
                m_nCurrentFlagIdx = (m_nCurrentFlagIdx+1)%nbFlags;
            UpdateFlag();
            PlaySfx((int)SOUNDS.S_NEXT);
        }
    }

    private void UpdateFlag()
    {
        if(LangManager.GetLanguageCount() > 1)
        {
            if(m_flagSprites != null)
                m_flagSprites.PlayAnim(m_flagAnimArray[m_nCurrentFlagIdx]);
            LangManager lm = LangManager.GetInstance();
            lm.ChangeCurrentLanguage(m_flagAnimArray[m_nCurrentFlagIdx]);
            if(m_titleSprites != null)
                m_titleSprites.PlayAnim((LangManager.GetInstance().GetCurrentLanguageName()=="FR")?"FR":"EN");
        }
        else if(m_langGroup != null)
        {
            m_langGroup.SetActiveRecursively(false);
        }
    }

    // Sliders
    private void OnMusicSlider()
    {
        if(m_bgmSlider != null)
            UpdateMusicVolume(m_bgmSlider.Value);
    }

    private void OnMusicPrevButton()
    {
        // Changes the slider by 0.1 per press.
        if(m_bgmSlider != null)
            m_bgmSlider.Value -= 0.1f;
        PlaySfx((int)SOUNDS.S_PREV);
    }
    private void OnMusicNextButton()
    {
        if(m_bgmSlider != null)
            m_bgmSlider.Value += 0.1f;
        PlaySfx((int)SOUNDS.S_NEXT);
    }

    private void OnSfxSlider()
    {
        if(m_sfxSlider != null)
            UpdateSfxVolume(m_sfxSlider.Value);
    }
    private void OnSfxPrevButton() 
    {
        if(m_sfxSlider != null)
            m_sfxSlider.Value -= 0.1f;
        PlaySfx((int)SOUNDS.S_PREV);
    }
    private void OnSfxNextButton() 
    {
        if(m_sfxSlider != null)
            m_sfxSlider.Value += 0.1f;
        PlaySfx((int)SOUNDS.S_NEXT);
    }

    private void UpdateMusicVolume(float fVolume)
    {
        // Applies the volume straight to the audio source on the listener's object, and also hands
        // it to GameSingleton.
        if(m_audioListener != null && m_audioListener.audio != null)
            m_audioListener.audio.volume = fVolume;

        GameSingleton gs = GameSingleton.Instance;
        gs.SetMusicVolume(fVolume);
    }

    private void UpdateSfxVolume(float fVolume)
    {
        GameSingleton gs = GameSingleton.Instance;
        gs.saveData.m_OptionsInfo.fSfxVolume = fVolume;
        m_nSfxSliderUpdateCount++;
        // From the third update on, a gauge sound previews the new level, but only when no effect
        // is already playing.
        if(m_nSfxSliderUpdateCount > 2 && !IsPlayingSfx())
            PlayOnlySfx((int)SOUNDS.S_GAUGE);
    }

    private void OnShowHelpButton(int nState)
    {
        MapInfo mi = GameSingleton.Instance.GetMapInfo();
        // Toggles help: any nonzero mask is cleared to 0, and 0 becomes 63.
        if(mi.nShowHelpMask != 0)
            mi.nShowHelpMask = 0;
        else
            mi.nShowHelpMask = 63;
        
        UpdateShowHelp();
    }

    private void UpdateShowHelp()
    {
        if(m_showHelpBtn != null)
        {
            MapInfo mi = GameSingleton.Instance.GetMapInfo();
            m_showHelpBtn.SetButtonState((mi.nShowHelpMask != 0) ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
        }
    }


    private void OnWindowedButton(int nState)
    {
        OptionsInfo oi = GameSingleton.Instance.saveData.m_OptionsInfo;
        // Flips the saved full-screen flag and applies it at once through
        // SuperCamera.CheckResolution.
        oi.bFullScreen = !oi.bFullScreen;
        SuperCamera.CheckResolution(oi.bFullScreen);
        UpdateWindowed();
    }

    private void UpdateWindowed()
    {
        if(m_windowedBtn != null)
        {
            bool bWin = !GameSingleton.Instance.saveData.m_OptionsInfo.bFullScreen;
            // Button ON means windowed, the opposite of bFullScreen.
            m_windowedBtn.SetButtonState((bWin) ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
        }
    }

    private void CheckWindowed()
    {
        if(m_windowedBtn != null)
        {
            int nState = m_windowedBtn.GetState();
            bool bWin = !GameSingleton.Instance.saveData.m_OptionsInfo.bFullScreen;
            // Resets the button whenever its state differs from the saved flag, so the saved
            // option decides what the button shows.
            if((nState == ToggleButtons.STATE_ON && bWin == false) || (nState != ToggleButtons.STATE_ON && bWin))
            {
                m_windowedBtn.SetButtonState((bWin) ? ToggleButtons.STATE_ON : ToggleButtons.STATE_OFF);
            }
        }
    }

    /// <summary>
    /// The credits script calls OnEndCredits when scrolling finishes, which undoes these steps.
    /// </summary>
    private void OnCreditsButton()
    {
        if(m_mainPanel != null)
            m_mainPanel.Dismiss();
        if(m_creditsPanel != null)
            m_creditsPanel.BringIn();
        if(m_creditsScript != null)
            m_creditsScript.StartScrolling();
        PlaySfx((int)SOUNDS.S_OK);
    }

    private void OnEndCredits()
    {
        if(m_creditsPanel != null)
            m_creditsPanel.Dismiss();
        if(m_mainPanel != null)
            m_mainPanel.BringIn();
        if(m_creditsScript != null)
            m_creditsScript.StopScrolling();
        PlaySfx((int)SOUNDS.S_BACK);
    }
}

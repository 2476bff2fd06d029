/*
 * A lazily created MonoBehaviour that lives across scenes and holds the game's audio sources,
 * loaded config assets, popups and save data. Most of its game-state methods forward to the
 * MapInfo of the currently selected profile. The first read of Instance builds everything: a
 * GameObject with ten effect sources and one music source, AssetHolder and GameConfig from
 * Resources, the save data and the XML settings. Other members rely on that setup having run.
 * Update polls the music source every frame and applies the fullscreen option. Music comes either
 * from a clip or from a path streamed through WWW in a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;

public class GameSingleton : MonoBehaviour {
    /// <summary>
    /// Size of the effect-source pool, and so the most effects that can sound at once; PlaySfx
    /// returns -1 once every source is busy.
    /// </summary>
    public const int AUDIO_SOURCE_COUNT = 10;
	/// <summary>
	/// Seconds since Instance was first built after which Update opens the in-app popup, when
	/// IsFreemiumVersion reports true.
	/// </summary>
	public const float FREEMIUM_TIME_LIMIT = 15f;
	
	//variable
	public GameConfig       gameConfig;
	public AssetHolder	    AssetHolder;
	public GameContext		gameContext;
	public SaveData			saveData;
	public HelpPopup		helpPopup;
	public InfoPopup		infoPopup;
	public InAppPopup inAppPopup;

	public GameSetting		m_GameSetting;
	
	public string sNextScene        = string.Empty;
	public string m_sDebugMsg       = string.Empty;
	/// <summary>
	/// Time.time taken when Instance is first built; Update measures the freemium limit from here.
	/// </summary>
	private float m_StartApplicationTime;

	/// <summary>
	/// Indexed by the channel numbers that PlaySfx returns and that StopSfx and IsChannelPlaying
	/// accept.
	/// </summary>
	private AudioSource[] m_SfxAudioSrcArray;
	// The audiosource component responsible for the background music
	private AudioSource	  m_MusicAudioSource;

    
   	/// <summary>
   	/// The component is created by AddComponent inside Instance, not with new.
   	/// </summary>
   	private GameSingleton(){
   }
   	
   	/// <summary>
   	/// Stays null until the first read of Instance.
   	/// </summary>
   	static GameSingleton _instance = null;
    
    //----------------------------------------
	void Update() {
		// The music source is started whenever it is idle and holds a ready clip. A clip assigned
		// by LoadMusic therefore starts once it is ready, and if the music stops it starts again
		// on the next frame.
		m_sDebugMsg = "Update";
    	//NETLOADING IMPLEMENTATION
        if ( !m_MusicAudioSource.isPlaying && m_MusicAudioSource.clip!=null && m_MusicAudioSource.clip.isReadyToPlay)
        {			
        	m_sDebugMsg = "Play ! ";
        	m_MusicAudioSource.Play();
        }else{
        	m_sDebugMsg  = "www.ready : "+(m_MusicAudioSource.clip!=null)+" ## "+m_MusicAudioSource.isPlaying;
        }
        
        
        // Runs every frame, so a change to the fullscreen option takes effect without any other
        // call.
        SuperCamera.CheckFullScreen(saveData.m_OptionsInfo.bFullScreen);
		if(IsFreemiumVersion() && (Time.time - m_StartApplicationTime) > FREEMIUM_TIME_LIMIT)
			OpenInAppPopup(false);
    }
	
	public static GameSingleton Instance {
      get {
             if (_instance == null) {
                  Debug.Log("GameSingleton instantiation");
                  GameObject go = new GameObject ();
                 _instance = go.AddComponent<GameSingleton> ();
                 go.name = "GameSingleton";
                 // Keeps the object and its audio sources alive through LoadScene.
                 DontDestroyOnLoad(go);
                 _instance.m_SfxAudioSrcArray = new AudioSource[AUDIO_SOURCE_COUNT];
                 for(int i=0; i<AUDIO_SOURCE_COUNT; i++){
                 	_instance.m_SfxAudioSrcArray[i] = go.AddComponent<AudioSource>();
                 }
                 _instance.m_MusicAudioSource = go.AddComponent<AudioSource>();
				 go.AddComponent<OrientationScript>();

                 // The prefabs are loaded from Resources by name and cloned. The clones are also
                 // kept across scenes, because the popup methods read their prefab fields later.
                 _instance.AssetHolder = (AssetHolder) Instantiate( Resources.Load("AssetHolder", typeof(AssetHolder))) ;
                 DontDestroyOnLoad(_instance.AssetHolder);
				 _instance.gameConfig = (GameConfig) Instantiate( Resources.Load("GameConfig", typeof(GameConfig))) ;
				 DontDestroyOnLoad(_instance.gameConfig);
								 
                 _instance.gameContext = new GameContext();
                 // Supplies the saveData that every MapInfo accessor below indexes.
                 _instance.saveData = SaveLoad.Load();
				 _instance.helpPopup = (HelpPopup)Instantiate(_instance.AssetHolder.HelpPopupPrefab);
				 _instance.infoPopup = (InfoPopup)Instantiate(_instance.AssetHolder.InfoPopupPrefab);
				 // The info popup starts hidden; the help popup keeps whatever state its prefab
				 // has.
				 _instance.infoPopup.ShowHide(false);
				 CheckFreemiumVersion();
				 _instance.m_StartApplicationTime = Time.time;
				 _instance.ReadSetting();
             }
             return _instance;
         }
    }
    
    public MapInfo GetMapInfo(){
    	// nSelectedProfile picks the entry in m_MapInfoArray. Every accessor below indexes the
    	// same way, so changing the selected profile switches which game they read and write.
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile];
    }
    
    public ARMY_SIDE GetSideTurn(){
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSideTurn;
    }
    
    public int GetArmyMoney(ARMY_SIDE As){
    	if(As == ARMY_SIDE.AS_South)
    		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold;
    	else
    		return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold;
    }
    
    /// <summary>
    /// Gold is deducted only when the cost fits. With 50 gold, a cost of 60 returns false and
    /// leaves 50, while a cost of 50 returns true and leaves 0. Any side other than AS_South is
    /// charged to the north.
    /// </summary>
    public bool SpendArmyMoney(ARMY_SIDE As, int nCost){
    	if(As == ARMY_SIDE.AS_South){
    		if(nCost<=saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold)
	    	{
	    		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold-=nCost;
	    		return true;
	    	}
    	}
    	else{
    		if(nCost<=saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold)
	    	{
	    		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold-=nCost;
	    		return true;
	    	}
    	}
    	return false;
    }
    
    /// <summary>
    /// No cap or sign check is applied; any side other than AS_South credits the north.
    /// </summary>
    public void GainArmyMoney(ARMY_SIDE As, int nGain){
    	if(As == ARMY_SIDE.AS_South)
    		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nSouthGold+=nGain;
    	else
    		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nNorthGold+=nGain;
    }
    
    public int GetDate()
    {
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate;
    }
    
    public int GetWarTime()
    {
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetWarTime();
    }
    
    public void SetDate(int nDate)
    {
    	saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate = nDate;
    }
    
    public bool SetCountrySide(int nId, ARMY_SIDE As)
    {
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].SetCountrySide(nId,As);
    }
    
    public void SetWeatherMapId(int nId){
    	saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].SetWeatherMapId(nId);
    }
    
    public int GetWeatherMapId(){
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetWeatherMapId();
    }
    
    public ARMY_SIDE GetArmyOnMapId(int nMapId, ref int nArmyId)
    {
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetArmyOnMapId(nMapId, ref nArmyId);
    }
    
    public ARMY_SIDE GetArmyOnMapId(int nMapId)
    {
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetArmyOnMapId(nMapId);
    }
    
    /// <summary>
    /// Any side other than AS_North gets the south controller.
    /// </summary>
    public ControllerMode GetArmyController(ARMY_SIDE As)
    {
    	MapInfo mi = saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile];
    	if(As==ARMY_SIDE.AS_North)
    	{
    		return mi.NorthCtrl;
    	}
    	
		return mi.SouthCtrl;	
    }
    
    public bool AddBonus(ARMY_SIDE AS, ShopItemList Si, int nIncr)
    {
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].AddBonus(AS, Si, nIncr);
    }
    
    public int GetBonusCount(ARMY_SIDE AS, ShopItemList Si)
    {
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].GetBonusCount(AS, Si);
    }
    
    public bool IsFreeCountry(ARMY_SIDE As)
    {
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].IsFreeCountry(As);
    }
    
    public bool IsBonusAvailable(ARMY_SIDE AS, ShopItemList Si)
    {
    	return saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].IsBonusAvailable(AS, Si);
    }
    
    public bool IsSavedGame()
    {
    	// A date of 0 marks a profile with no game in progress; SetNewGame writes 0 before it
    	// calls Reset.
    	return (saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate!=0);
    }
    
    public void SetNewGame()
    {
    	saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].nDate = 0;
		saveData.m_MapInfoArray[saveData.m_OptionsInfo.nSelectedProfile].Reset();
    }
    
    /// <summary>
    /// Plays the clip on the first idle source and returns that source's index as the channel, or
    /// returns -1 when the clip is null or all ten sources are busy. The volume is read from the
    /// options at play time, so a later change to fSfxVolume does not affect effects already
    /// playing.
    /// </summary>
    public int PlaySfx(AudioClip clip, bool bLoop){
    	if(clip!=null){
    		for(int i=0; i<AUDIO_SOURCE_COUNT; i++){
    			if(m_SfxAudioSrcArray[i] != null && !m_SfxAudioSrcArray[i].isPlaying){
    				m_SfxAudioSrcArray[i].volume = saveData.m_OptionsInfo.fSfxVolume;
    				m_SfxAudioSrcArray[i].clip   = clip;
    				m_SfxAudioSrcArray[i].loop   = bLoop;
    				m_SfxAudioSrcArray[i].Play();
    				return i;
    			}
    		}
    	}
    	
    	return -1;
    }
    
    public void StopSfx(int nChannel){
    	if(m_SfxAudioSrcArray!=null){
    		// A channel of -1 stops every source; any other out-of-range channel is ignored.
    		if(nChannel==(-1)){
    			for(int i=0; i<AUDIO_SOURCE_COUNT; i++){
    				if(m_SfxAudioSrcArray[i]!=null){
    					m_SfxAudioSrcArray[i].Stop();
    				}
    			}
	    	}
	    	else if(nChannel>=0 && nChannel<m_SfxAudioSrcArray.Length){
				m_SfxAudioSrcArray[nChannel].Stop();
			}
	    }
    }//StopSfx
    
    /// <summary>
    /// A channel index stays valid after its clip ends, and PlaySfx may hand it to another clip. A
    /// true result can therefore belong to a different sound.
    /// </summary>
    public bool IsChannelPlaying(int nChannel){
    	if(m_SfxAudioSrcArray!=null && nChannel>=0 && nChannel<m_SfxAudioSrcArray.Length){
			return m_SfxAudioSrcArray[nChannel].isPlaying;
		}
		return false;
    }
    #region save
    public void Save(){
    	SaveLoad.Save(saveData);
    }
    #endregion 

    /// <summary>
    /// When the popup has to be created, only its scene is set, and ShowHide is not called on that
    /// path. The delegate and the quit-button state are applied on both paths.
    /// </summary>
    public void ShowHelp(bool bIsShow, SceneFrom Sce, DelegateOnHelpPress Dlg, bool bQuitEnable ){
    	if(helpPopup==null){
    		helpPopup = (HelpPopup)Instantiate(AssetHolder.HelpPopupPrefab);
	    	helpPopup.m_SceneFrom = Sce;
    	}else{
    		helpPopup.ShowHide(bIsShow, Sce);
    	}
    	
		helpPopup.m_OnHelpDlg = Dlg;
		helpPopup.EnableQuitButton(bQuitEnable);
    }
    
    
    /// <summary>
    /// bIsTxtId picks between SetTextId, which takes an id, and SetText, which takes literal text.
    /// Text is applied only when showing.
    /// </summary>
    public void ShowInfoText(bool bIsShow, DelegateOnInfoBtnPress Dlg, string sTxtId, bool bIsTxtId){
    	if(infoPopup==null){
			infoPopup = (InfoPopup)Instantiate(AssetHolder.InfoPopupPrefab);
    	}
    	
    	if(infoPopup!=null){
    		infoPopup.ShowHide(bIsShow);
    		if(bIsShow){
    			if(bIsTxtId){
					infoPopup.SetTextId(sTxtId);
    			}else{
    				infoPopup.SetText(sTxtId);
    			}
    		}
	    }
	    
	    infoPopup.OnInfoPopDlg = Dlg;
    }
    
    /// <summary>
    /// Both delegates are reassigned even when hiding, which replaces callbacks left by earlier
    /// calls.
    /// </summary>
    public void ShowYesNoPopup(bool bIsShow, string sTxt, DelegateOnInfoBtnPress Dlg, DelegateOnInfoBtnPress DlgCancel ){
    	if(infoPopup==null){
			infoPopup = (InfoPopup)Instantiate(AssetHolder.InfoPopupPrefab);
    	}
    	
    	if(infoPopup!=null){
    		infoPopup.ShowHide(bIsShow);
    		if(bIsShow ){
    			infoPopup.OpenYesNoPopup(sTxt);
    		}
			infoPopup.OnInfoPopDlg = Dlg;
			infoPopup.OnCancelInfoPopDlg = DlgCancel;
    	}
    }
    /// <summary>
    /// Moves only the depth and keeps x and y. The popup is created first if it does not exist.
    /// </summary>
    public void SetInfoPopupZ(float fz ){
    	if(infoPopup==null){
			infoPopup = (InfoPopup)Instantiate(AssetHolder.InfoPopupPrefab);
    	}
    	
    	if(infoPopup!=null){
    		Vector3 pos = infoPopup.gameObject.transform.position;
			pos.z = fz;
			infoPopup.gameObject.transform.position = pos;
    	}
    }
    #region Audio
    /// <summary>
	/// Method used to play some music "in-game" (background) that are loop.
	/// </summary>
	public void PlayAmbiance(AudioClip clip){
		// A null clip is ignored. The source restarts only for a different clip or when it is
		// stopped, so repeated calls with the clip already playing do not restart it from the
		// beginning.
		if(clip==null){
			return;
		}
		
		if(m_MusicAudioSource!=null ){
			if(m_MusicAudioSource.clip!=clip || !m_MusicAudioSource.isPlaying){
				float fAmbiance = saveData.m_OptionsInfo.fMusicVolume;
				// Keeps the music volume independent of AudioListener.volume.
				m_MusicAudioSource.ignoreListenerVolume = true;
				m_MusicAudioSource.Stop();
				m_MusicAudioSource.clip   = clip;
				m_MusicAudioSource.loop   = true;
				m_MusicAudioSource.volume = fAmbiance;
				m_MusicAudioSource.Play();
			}
		}
		else{
			Debug.Log("audioSrc not found !!!");
		}
	}
	
	/// <summary>
	/// Returns early when a clip of that name is already playing. Otherwise it stops the source and
	/// sets loop and volume; the clip itself is assigned later by the LoadMusic coroutine.
	/// </summary>
	public void PlayAmbiance(string sName){
		if(m_MusicAudioSource!=null ){
			if(m_MusicAudioSource.clip!=null && m_MusicAudioSource.clip.name==sName && m_MusicAudioSource.isPlaying){
				
				return;
			}
			float fAmbiance = saveData.m_OptionsInfo.fMusicVolume;
			
			m_MusicAudioSource.ignoreListenerVolume = true;
			m_MusicAudioSource.Stop();
			m_MusicAudioSource.loop   = true;
			m_MusicAudioSource.volume = fAmbiance;
			this.StartCoroutine(LoadMusic(sName));
			
		}
	}
	
	/// <summary>
	/// sName is passed to WWW as a URL. The coroutine resumes once the download finishes, then
	/// assigns the audio clip and plays it.
	/// </summary>
	public IEnumerator LoadMusic(string sName) {
		m_sDebugMsg = sName;
			// Start a download of the given URL
			
			WWW www = new WWW(sName);
			// wait until the download is done
			yield return www;
			// assign the downloaded AudioClip to the audiosource and play it
			
			m_MusicAudioSource.clip = www.audioClip;
			m_MusicAudioSource.Play();
			m_sDebugMsg = "www.size : "+www.size+" ## "+m_MusicAudioSource.isPlaying;

	}
	
	
	/// <summary>
	/// Lowers the music to a third of the smaller of the music and effect volumes. For example,
	/// music 0.9 and effects 0.6 give 0.2. It does nothing while the effect volume is 0.
	/// </summary>
	public void MuteAmb(){
		if(saveData.m_OptionsInfo.fSfxVolume > 0)
			m_MusicAudioSource.volume = Mathf.Min(saveData.m_OptionsInfo.fMusicVolume, saveData.m_OptionsInfo.fSfxVolume)/3f;
		
	}
	
	/// <summary>
	/// Restores the stored music volume, again only while the effect volume is above 0.
	/// </summary>
	public void UnMuteAmb(){
		if(saveData.m_OptionsInfo.fSfxVolume > 0)
			m_MusicAudioSource.volume = saveData.m_OptionsInfo.fMusicVolume;
	}
	
	/// <summary>
	/// The value is kept in saveData, which Save passes to SaveLoad.Save, and it is also applied at
	/// once to a live source.
	/// </summary>
	public void SetMusicVolume(float fVolume){
		saveData.m_OptionsInfo.fMusicVolume=fVolume;
		if(m_MusicAudioSource!=null){
			m_MusicAudioSource.volume = fVolume;
		}
	}
	#endregion
    
    #region Achievement
    public void AddAchievement(GameCenterAchievement GC_Ach, int nAdd){
    	saveData.m_AchievementInfo.AddAchievement(GC_Ach, nAdd);
    }
    
    /// <summary>
    /// Submits the achievement at 100 only when a player is logged in; otherwise it only logs.
    /// </summary>
    public void SetAchWin(string sLbl){
    		Debug.Log("#### Ach win : "+sLbl+" ## "+GameCenterBinding.IsGameCenterAvailable()+" ## "+GameCenterBinding.IsGameCenterPlayerLogged());
			if(GameCenterBinding.IsGameCenterPlayerLogged())
				GameCenterBinding.SubmitAchievement(sLbl, 100);
    }
    #endregion
	
	public void LoadScene(string sSceneLbl){
		Application.LoadLevel(sSceneLbl);
	}
	#region ResolutionManagement
    public void ManageResolution(bool bHideIndicator){
    	SuperCamera.CheckResolution(saveData.m_OptionsInfo.bFullScreen);
    }
	#endregion
	
	#region FREEMIUM VERSION:
	/// <summary>
	/// Writes 0 only when the key is absent, so an existing stored value is kept.
	/// </summary>
	public static void CheckFreemiumVersion(){
		if (!PlayerPrefs.HasKey ("FreemiumVersion")) {
			PlayerPrefs.SetInt("FreemiumVersion", 0); // 0 = full version, 1 = free version (some restrictions).
		}
	}
	
	public static bool IsFreemiumVersion(){
		return false;
	}
	
	public static void SetFremiumVersion(bool bFreemium){
		PlayerPrefs.SetInt("FreemiumVersion", bFreemium?1:0);
	}
	
	/// <summary>
	/// Does nothing unless the freemium check passes and the prefab is assigned. The popup is
	/// created once and then reused.
	/// </summary>
	public void OpenInAppPopup(bool bCancelAccept ){
		if (IsFreemiumVersion () && AssetHolder.InAppPopupPrefab != null) {
			if (inAppPopup == null) {
				inAppPopup = GameObject.Instantiate (AssetHolder.InAppPopupPrefab) as InAppPopup;
			}			
			inAppPopup.Open (bCancelAccept);
		}
		
		
	}
	#endregion
	
	/// <summary>
	/// m_GameSetting is replaced with defaults first, so a missing or empty file leaves the
	/// defaults and returns false. Only VARIABLE elements are handled; the element name is matched
	/// in any case, while the name attribute must equal SPLASH exactly.
	/// </summary>
	public bool ReadSetting(){
		bool bFind = true;
		m_GameSetting = new GameSetting();
		string sFile = Tools.LoadTextFile("External/Settings", 
									".xml",
									ref bFind);
		
		if(sFile!=string.Empty){
			StringReader stringReader = new StringReader(sFile);
			XmlReader reader = XmlReader.Create(stringReader);
			string tmpStr;
			
			while(reader.Read()){
				if(reader.NodeType == XmlNodeType.Element){
				
					switch(reader.Name.ToUpper()){
						case "VARIABLE":
							tmpStr = reader.GetAttribute("name");
							if(tmpStr == "SPLASH"){
								string sValue = reader.GetAttribute("value");
								// A value that ReadBool cannot read falls back to false.
								m_GameSetting.bIsSplash = Tools.ReadBool(sValue, false );
							}
						break;
						
					}//End Switch
				}//End 2 if
			}//End While()
			return true;
		}// End if
		return false;
	}
}

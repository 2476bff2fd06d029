// What each scene file holds, built the way the scene would be: the scene's scripts, the objects they
// read, and the buttons wired by name to the callbacks the scene's buttons call. Art is blank placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	// Each scene's own part of `show`: what its game objects hold that the object list does not tell
	public static readonly Dictionary<string, Func<string>> ShowParts = new Dictionary<string, Func<string>>();

	/// <summary>
	/// Builds the prefabs first, then maps each scene name to the method that builds it. Host.Start
	/// calls this before loading Boot, and the load command checks these same names with HasScene,
	/// so a scene left out here can never be loaded. ShowParts gets entries only for Map,
	/// FortCapture and Battle; Host.Show looks them up by the loaded scene's name, and any other
	/// scene adds nothing to show.
	/// </summary>
	public static void Register()
	{
		RegisterPrefabs();
		UnityEngine.Engine.RegisterScene("Boot", Boot);
		UnityEngine.Engine.RegisterScene("Logo", Logo);
		UnityEngine.Engine.RegisterScene("Title", Title);
		UnityEngine.Engine.RegisterScene("Settings", Settings);
		UnityEngine.Engine.RegisterScene("Options", Options);
		UnityEngine.Engine.RegisterScene("Loading", Loading);
		UnityEngine.Engine.RegisterScene("Success", Success);
		UnityEngine.Engine.RegisterScene("Map", Map);
		UnityEngine.Engine.RegisterScene("Ending", Ending);
		ShowParts["Map"] = ShowMap;
		UnityEngine.Engine.RegisterScene("FortCapture", FortCapture);
		ShowParts["FortCapture"] = ShowFort;
		UnityEngine.Engine.RegisterScene("TrainAttack", TrainAttack);
		UnityEngine.Engine.RegisterScene("Battle", BattleScene);
		ShowParts["Battle"] = ShowBattle;
	}

	// The prefabs that scripts load by Resources path
	static void RegisterPrefabs()
	{
		// Every prefab below is built inside the engine's BuildingAssets scope. The using block
		// closes that scope when it ends, even if one of the builders throws.
		using (UnityEngine.Engine.BuildingAssets())
		{
			AssetHolder holder = new GameObject("AssetHolder").AddComponent<AssetHolder>();
			holder.HelpPopupPrefab = HelpPopupPrefab();
			holder.InfoPopupPrefab = InfoPopupPrefab();
			holder.InAppPopupPrefab = InAppPopupPrefab();
			// Each name becomes one blank AudioClip with that name, and the array keeps the order
			// in which the names are listed.
			holder.GameAmbArray = Array.ConvertAll(new string[] { "AmbBattle", "AmbTrain", "AmbDefeat", "AmbMap", "AmbMenu", "AmbFort" }, Clip);
			holder.BattleAmbArray = Array.ConvertAll(new string[] { "BattleAmb1", "BattleAmb2" }, Clip);
			// One clip per MapAudio name, so the array has exactly as many entries as the enum has
			// names, in the enum's value order.
			holder.MapSfxArray = Array.ConvertAll(Enum.GetNames(typeof(MapAudio)), Clip);
			Resources.RegisterPrefab("AssetHolder", holder.gameObject);
			GameConfig config = new GameObject("GameConfig").AddComponent<GameConfig>();
			// The shop's bonuses: new unit, cannon ammunition, shoot speed, life up, umbrella, Indian protection
			config.MapBonusInfoArray = new MapBonusInfo[] { new MapBonusInfo(0, 3), new MapBonusInfo(1, 4), new MapBonusInfo(2, 2), new MapBonusInfo(3, 5), new MapBonusInfo(4, 2), new MapBonusInfo(5, 3) };
			// GameConfig has to be registered before RegisterBattlePrefabs runs, because that
			// method loads it by this path and writes into its UnitInfoArray.
			Resources.RegisterPrefab("GameConfig", config.gameObject);
			MapPrefabs();
			EndPrefabs();
			RegisterFortPrefabs();
			RegisterBattlePrefabs();
		}
	}

	static HelpPopup HelpPopupPrefab()
	{
		HelpPopup popup = Obj("HelpPopup", null, 0f, 0f).AddComponent<HelpPopup>();
		// Six empty SpriteText children fill the popup's text slots.
		popup.m_STArray = new SpriteText[6];
		for (int i = 0; i < popup.m_STArray.Length; i++) popup.m_STArray[i] = Text("HelpText" + i, popup.gameObject, 0f, 0f, "");
		// These buttons have no script and an empty method name, so pressing one calls nothing by
		// name. They act only through the popup fields they are stored in.
		popup.m_PopButton = Button("HelpOkButton", popup.gameObject, -160f, -150f, null, null, "str_btn_ok");
		popup.m_QuitPopButton = Button("HelpQuitButton", popup.gameObject, 160f, -150f, null, null, "str_btn_quit");
		popup.m_CheckBoxGroup = Obj("HelpCheckBox", popup.gameObject, 0f, -200f);
		// The toggle has no label; show lists it with " state N" taken from its StateNum.
		popup.m_ShowToggle = Button<UIStateToggleBtn>("HelpShowToggle", popup.m_CheckBoxGroup, 0f, 0f, null, null, null);
		popup.m_BoxCollider = popup.gameObject.AddComponent<BoxCollider>();
		popup.m_BoxCollider.size = new Vector3(600f, 400f, 1f);
		return popup;
	}

	static InfoPopup InfoPopupPrefab()
	{
		InfoPopup popup = Obj("InfoPopup", null, 0f, 0f).AddComponent<InfoPopup>();
		popup.m_bShowAtStart = false;
		popup.m_InfoText = Text("InfoText", popup.gameObject, 0f, 40f, "");
		popup.m_InfoText.maxWidth = 500f;
		popup.m_PopupButton = Button("InfoOkButton", popup.gameObject, 0f, -80f, null, null, "str_btn_ok");
		popup.m_CancelButton = Button("InfoCancelButton", popup.gameObject, 100f, -80f, null, null, "str_btn_cancel");
		popup.m_BoxCollider = popup.gameObject.AddComponent<BoxCollider>();
		popup.m_BoxCollider.size = new Vector3(500f, 200f, 1f);
		return popup;
	}

	static InAppPopup InAppPopupPrefab()
	{
		InAppPopup popup = Obj("InAppPopup", null, 0f, 0f).AddComponent<InAppPopup>();
		popup.ConfirmBtn = Button("InAppConfirmButton", popup.gameObject, -100f, -80f, null, null, "str_btn_ok");
		popup.CancelBtn = Button("InAppCancelButton", popup.gameObject, 100f, -80f, null, null, "str_btn_cancel");
		// The prefab is stored inactive along with all of its children. Host's show skips inactive
		// objects, so none of this popup is listed until it is activated.
		popup.gameObject.SetActiveRecursively(false);
		return popup;
	}

	// Boot: the splash (when Settings.xml sets SPLASH), then the intro video
	static void Boot()
	{
		// The camera sits at x 0, y 0, so Host.ScreenPoint puts world (0, 0) at the screen's
		// centre. For example, on an 800x600 screen, world (0, 80) shows at (400, 380).
		MainCamera();
		// The splash first: its Start holds the video back while it shows
		SplashScript splash = Sprite<Sprite>("Splash", null, 0f, 0f).gameObject.AddComponent<SplashScript>();
		GameObject video = Obj("IntroVideo", null, 0f, 0f);
		VideoPlayerScript player = video.AddComponent<VideoPlayerScript>();
		Material movie = new Material();
		// Because the renderer's main texture is a MovieTexture, show describes this object as
		// "[movie playing]" or "[movie stopped]".
		movie.mainTexture = new MovieTexture();
		video.AddComponent<Renderer>().material = movie;
		video.AddComponent<AudioSource>().clip = Clip("IntroVideo");
		splash.videoPlayer = player;
	}

	// Logo: the studio's logo, then the title menu
	static void Logo()
	{
		MainCamera();
		LogoScript logo = Obj("Logo", null, 0f, 0f).AddComponent<LogoScript>();
		Sprite<PackedSprite>("LorledorLogo", logo.gameObject, 0f, 0f);
		// This skip button has no label. click can find it only by its object name, and its target
		// scene is set just below.
		UIBtnLoadScene skip = Button<UIBtnLoadScene>("LorledorLogButton", null, 0f, 0f, null, null, null);
		skip.scene = "Title";
		skip.gameObject.AddComponent<LogoButtonScript>().bIsLoadScene = true;
	}

	static void Title()
	{
		MainCamera();
		MNU_Title menu = Obj("TitleMenu", null, 0f, 0f).AddComponent<MNU_Title>();
		MenuSounds(menu, typeof(MNU_Title.SOUNDS));
		menu.m_titleSprite = Sprite<PackedSprite>("TitleSprite", menu.gameObject, 0f, 250f);
		GameObject main = Obj("MainMenu", menu.gameObject, 0f, 0f);
		// Each button calls the named method on the menu. Host.Click looks for the object name
		// first (PlayButton), then for a button whose label text matches.
		menu.m_playBtn = Button("PlayButton", main, 0f, 80f, menu, "OnPlayButton", "str_title_btn_play");
		menu.m_successBtn = Button("SuccessButton", main, 0f, 0f, menu, "OnSuccessButton", "str_title_btn_success");
		menu.m_optionsBtn = Button("OptionsButton", main, 0f, -80f, menu, "OnOptionsButton", "str_title_btn_options");
		menu.m_quitBtn = Button("QuitButton", main, 0f, -160f, menu, "OnQuitButton", "str_title_btn_quit");

		// Panel with false deactivates the popup's object, so its buttons can't be clicked or
		// shown until the menu activates it.
		menu.m_popupPanel = Panel("ProfilePopup", menu.gameObject, false);
		GameObject popup = menu.m_popupPanel.gameObject;
		menu.m_profile1Btn = Button("Profile1Button", popup, -200f, 150f, menu, "OnProfile1Button", "str_profile_1");
		menu.m_profile2Btn = Button("Profile2Button", popup, 0f, 150f, menu, "OnProfile2Button", "str_profile_2");
		menu.m_profile3Btn = Button("Profile3Button", popup, 200f, 150f, menu, "OnProfile3Button", "str_profile_3");
		menu.m_statusLabel = Text("StatusLabel", popup, 0f, 80f, "");
		menu.m_dateLabel = Text("DateLabel", popup, 0f, 40f, "");
		menu.m_playerLabel = Label("PlayerLabel", popup, -150f, 0f, "str_you");
		menu.m_cpuLabel = Label("CpuLabel", popup, -150f, -40f, "str_opponent");
		menu.m_difficultyPlayer1Label = Text("NorthStrengthLabel", popup, 0f, 0f, "");
		menu.m_difficultyPlayer2Label = Text("SouthStrengthLabel", popup, 0f, -40f, "");
		menu.m_player1Sprite = Sprite<PackedSprite>("NorthFlag", popup, -60f, 0f);
		menu.m_player2Sprite = Sprite<PackedSprite>("SouthFlag", popup, -60f, -40f);
		menu.m_continueBtn = Button("ContinueButton", popup, -120f, -120f, menu, "OnPopupYesButton", "str_title_btn_continue");
		// Unlike the buttons above, NewGameButton and CloseButton are not stored in the menu's
		// fields. They act only through the method names they call.
		Button("NewGameButton", popup, 120f, -120f, menu, "OnPopupNewButton", "str_title_btn_new");
		// With no text id there is no label, so click can reach this button only through the name
		// CloseButton.
		Button("CloseButton", popup, 280f, 200f, menu, "OnPopupCrossButton", null);

		menu.m_confirmPanel = Panel("ConfirmPopup", menu.gameObject, false);
		GameObject confirm = menu.m_confirmPanel.gameObject;
		Label("ConfirmText", confirm, 0f, 60f, "str_title_confirm_new");
		Button("ConfirmValidateButton", confirm, -100f, -60f, menu, "OnConfirmValidateButton", "str_btn_ok");
		Button("ConfirmCancelButton", confirm, 100f, -60f, menu, "OnConfirmCancelButton", "str_btn_cancel");
	}

	static void Settings()
	{
		MainCamera();
		MNU_Settings menu = Obj("SettingsMenu", null, 0f, 0f).AddComponent<MNU_Settings>();
		MenuSounds(menu, typeof(MNU_Settings.SOUNDS));
		menu.m_titleSprites = Sprite<PackedSprite>("TitleSprite", menu.gameObject, 0f, 300f);
		menu.m_helpLabel = Text("HelpLabel", menu.gameObject, 0f, -300f, "");

		menu.m_mainPanel = Panel("MainPanel", menu.gameObject, true);
		GameObject main = menu.m_mainPanel.gameObject;
		Label("SideLabel", main, -250f, 180f, "str_settings_side_title");
		// Each Toggle adds two buttons under it, SelectNorthOff and SelectNorthOn, and these are
		// the names that click and show use.
		menu.m_selectNorthToggle = Toggle("SelectNorth", main, -100f, 180f);
		menu.m_selectSouthToggle = Toggle("SelectSouth", main, 100f, 180f);
		Label("NorthStrengthTitle", main, -250f, 80f, "str_settings_north_title");
		menu.m_levelNorthPrev = Button<UIButton>("LevelNorthPrevButton", main, -100f, 80f, menu, "OnLevelNorthPrevButton", null);
		menu.m_northDifficultyLabel = Text("NorthStrengthLabel", main, 0f, 80f, "");
		menu.m_northDifficultySprite = Sprite<PackedSprite>("NorthStrengthSprite", main, 0f, 40f);
		menu.m_levelNorthNext = Button<UIButton>("LevelNorthNextButton", main, 100f, 80f, menu, "OnLevelNorthNextButton", null);
		Label("SouthStrengthTitle", main, -250f, -20f, "str_settings_south_title");
		menu.m_levelSouthPrev = Button<UIButton>("LevelSouthPrevButton", main, -100f, -20f, menu, "OnLevelSouthPrevButton", null);
		menu.m_southDifficultyLabel = Text("SouthStrengthLabel", main, 0f, -20f, "");
		menu.m_southDifficultySprite = Sprite<PackedSprite>("SouthStrengthSprite", main, 0f, -60f);
		menu.m_levelSouthNext = Button<UIButton>("LevelSouthNextButton", main, 100f, -20f, menu, "OnLevelSouthNextButton", null);
		Button("AdvancedButton", main, -200f, -200f, menu, "OnAdvancedButton", "str_settings_btn_advanced");
		Button("BackButton", main, 0f, -200f, menu, "OnBackButton", "str_btn_back");
		Button("GoButton", main, 200f, -200f, menu, "OnGoButton", "str_settings_btn_go");

		menu.m_advancedPanel = Panel("AdvancedPanel", menu.gameObject, false);
		GameObject adv = menu.m_advancedPanel.gameObject;
		// The events and labels arrays are paired by index, so they must have the same length and
		// the same order.
		string[] events = { "Attacks", "Weather", "Reinforcement", "Automatic" };
		string[] labels = { "str_settings_indian_title", "str_settings_storm_title", "str_settings_reinforcements_title", "str_settings_resolution_title" };
		ToggleButtons[] toggles = new ToggleButtons[events.Length];
		for (int i = 0; i < events.Length; i++)
		{
			// Rows step down by 70: Attacks at 180, Weather at 110, Reinforcement at 40, Automatic
			// at -30.
			float y = 180f - i * 70f;
			Label(events[i] + "Label", adv, -250f, y, labels[i]);
			toggles[i] = Toggle(events[i], adv, 0f, y);
			// The method name is built from the event name, so the Weather row calls
			// OnWeatherHelpButton.
			Button(events[i] + "HelpButton", adv, 150f, y, menu, "On" + events[i] + "HelpButton", null);
		}
		// These assignments depend on the order of the events array: index 0 is Attacks, through
		// index 3, which is Automatic.
		menu.m_attacksToggle = toggles[0];
		menu.m_weatherToggle = toggles[1];
		menu.m_reinforcementToggle = toggles[2];
		menu.m_automaticToggle = toggles[3];
		Label("StartDateTitle", adv, -250f, -100f, "str_settings_year_title");
		menu.m_startDateLabel = Text("StartDateLabel", adv, 0f, -100f, "");
		Button("StartDateButton", adv, 80f, -100f, menu, "OnStartDateButton", null);
		Button("StartDateHelpButton", adv, 150f, -100f, menu, "OnStartDateHelpButton", null);
		Button("ValidateButton", adv, -100f, -200f, menu, "OnValidateButton", "str_btn_ok");
		Button("CancelButton", adv, 100f, -200f, menu, "OnCancelButton", "str_btn_cancel");

		// The gag: a tap on the cross icon at the top right
		PackedSprite gag = Sprite<PackedSprite>("GagCross", menu.gameObject, 440f, 330f);
		// A 64 by 64 collider around the cross at (440, 330) gives the tap something to hit.
		gag.gameObject.AddComponent<BoxCollider>().size = new Vector3(64f, 64f, 1f);
		menu.m_hiddenGagScript = gag.gameObject.AddComponent<HiddenGagScript>();
	}

	static void Options()
	{
		MainCamera();
		MNU_Options menu = Obj("OptionsMenu", null, 0f, 0f).AddComponent<MNU_Options>();
		MenuSounds(menu, typeof(MNU_Options.SOUNDS));
		menu.m_titleSprites = Sprite<PackedSprite>("TitleSprite", menu.gameObject, 0f, 300f);

		menu.m_mainPanel = Panel("MainPanel", menu.gameObject, true);
		GameObject main = menu.m_mainPanel.gameObject;
		menu.m_langGroup = Obj("LanguageGroup", main, 0f, 180f);
		Label("LanguageLabel", menu.m_langGroup, -250f, 0f, "str_options_language");
		Button("LangPrevButton", menu.m_langGroup, -100f, 0f, menu, "OnLangPrevButton", null);
		menu.m_flagSprites = Sprite<PackedSprite>("LanguageFlag", menu.m_langGroup, 0f, 0f);
		Button("LangNextButton", menu.m_langGroup, 100f, 0f, menu, "OnLangNextButton", null);

		Label("MusicLabel", main, -250f, 100f, "str_options_music");
		Button("MusicPrevButton", main, -100f, 100f, menu, "OnMusicPrevButton", null);
		// The sliders are built as buttons, so click and tap can reach them. show prints their
		// value with two decimals, as "[slider 0.50]".
		menu.m_bgmSlider = Button<UISlider>("MusicSlider", main, 0f, 100f, menu, "OnMusicSlider", null);
		Button("MusicNextButton", main, 100f, 100f, menu, "OnMusicNextButton", null);
		Label("SfxLabel", main, -250f, 30f, "str_options_sfx");
		Button("SfxPrevButton", main, -100f, 30f, menu, "OnSfxPrevButton", null);
		menu.m_sfxSlider = Button<UISlider>("SfxSlider", main, 0f, 30f, menu, "OnSfxSlider", null);
		Button("SfxNextButton", main, 100f, 30f, menu, "OnSfxNextButton", null);

		Label("ShowHelpLabel", main, -250f, -40f, "str_options_help");
		menu.m_showHelpBtn = Toggle("ShowHelp", main, 0f, -40f);
		Label("WindowedLabel", main, -250f, -110f, "str_options_windowed");
		menu.m_windowedBtn = Toggle("Windowed", main, 0f, -110f);
		Button("CreditsButton", main, -100f, -200f, menu, "OnCreditsButton", "str_options_credits");
		Button("BackButton", main, 100f, -200f, menu, "OnBackButton", "str_btn_back");

		menu.m_creditsPanel = Panel("CreditsPanel", menu.gameObject, false);
		GameObject credits = menu.m_creditsPanel.gameObject;
		// The credits script is placed on the menu's object, which stays active, rather than on
		// the hidden credits panel. Its text lives in the panel and starts at y -400.
		menu.m_creditsScript = menu.gameObject.AddComponent<CreditsScript>();
		menu.m_creditsScript.creditsText = Text("CreditsText", credits, 0f, -400f, "");
		Button("EndCreditsButton", credits, 440f, -330f, menu, "OnEndCredits", "str_btn_back");
	}

	// Loading: loads the scene that the game asked for next
	static void Loading()
	{
		MainCamera();
		Obj("Loading", null, 0f, 0f).AddComponent<Loading>();
		// With a null parent the label becomes a root object, which is where show starts walking
		// the scene.
		Label("LoadingText", null, 0f, 0f, "str_loading");
	}

	// Success: the achievements, and the way back to the title menu
	static void Success()
	{
		MainCamera();
		MNU_Success menu = Obj("SuccessMenu", null, 0f, 0f).AddComponent<MNU_Success>();
		Label("SuccessTitle", menu.gameObject, 0f, 300f, "str_title_btn_success");
		// BackButton is this scene's only button and calls the menu's OnBackButton.
		Button("BackButton", menu.gameObject, 0f, -300f, menu, "OnBackButton", "str_btn_back");
	}
}

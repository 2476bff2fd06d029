using System.Text.RegularExpressions;
using Xunit;

public class FortCaptureTests
{
	// The war of 1861 continued from the title menu, with the bonuses already bought, and the North's army of Kansas in
	// Indian Territory, next to Texas, a southern station with no army. A player of the North attacks it; against a
	// player of the South, the North's computer is attacking when the pause menu's fort button is pressed (a fort that
	// the side whose turn it is attacks). The map then loads FortCapture.
	static void LaunchFromMap(Game game, ARMY_SIDE attacker)
	{
		// The war is read before ContinueWar loads the year's file into it, so the bonuses a
		// caller bought beforehand can be written back in the setup.
		MapInfo war = GameSingleton.Instance.GetMapInfo();
		int nNorthBonus = war.nNorthBonusMask, nSouthBonus = war.nSouthBonusMask;
		game.ContinueWar(1861, mi =>
		{
			mi.nNorthBonusMask = nNorthBonus;
			mi.nSouthBonusMask = nSouthBonus;
			// With the train taken as moved, the turn reaches army selection without a train's run
			// first.
			mi.bIsTrainMove = true;
			// Army 2 stands in Indian Territory, state 15. The state is made northern too, since
			// an army must stand in a state of its own side.
			mi.ArmyArray[2].nMapId = 15;
			mi.SetCountrySide(15, ARMY_SIDE.AS_North);
		});
		// With the computer playing the North, no tap selects an army. The pause menu's quick fort
		// makes the side whose turn it is attack.
		if (war.NorthCtrl == ControllerMode.Ctrl_IA)
			game.Run("wait 0.2", "click MenuButton", "click QuickFortButton");
		else
		{
			// The human North: once an army is selectable, tap Indian Territory at (128, 264),
			// then Texas at (128, 144).
			Assert.True(game.WaitFor(", selectable", 8f));
			game.Run("tap 128 264", "wait 0.4", "tap 128 144");
		}
		// The time covers the attack's transition on the map and the scene load. On failure the
		// message is the screen.
		Assert.True(game.WaitFor("Scene: FortCapture", 15f), game.Show());
		// One more step, so the new scene has run before the screen is read.
		game.Run("wait 0.1");
	}

	// The campaign as the settings menu leaves it when the human takes the South (its side toggle)
	static void HumanPlaysSouth()
	{
		GameSingleton.Instance.GetMapInfo().ToogleControl(ARMY_SIDE.AS_North);
		GameSingleton.Instance.GetMapInfo().ToogleControl(ARMY_SIDE.AS_South);
	}

	static string Line(Game game, string start)
	{
		// Screen lines are indented by two spaces. With no match the result is an empty string,
		// never null.
		return Regex.Match(game.Show(), "^  " + Regex.Escape(start) + ".*$", RegexOptions.Multiline).Value;
	}

	// Plays on for at most that long until the screen matches; returns the match
	static Match WaitFor(Game game, string pattern, float fSeconds)
	{
		Match m = Regex.Match(game.Show(), pattern);
		// The screen is checked before the first wait, so a match already shown costs no time.
		// After that it is checked every 0.1 s, about fSeconds * 10 times.
		for (float t = 0f; !m.Success && t < fSeconds; t += 0.1f)
		{
			game.Run("wait 0.1");
			m = Regex.Match(game.Show(), pattern);
		}
		return m;
	}

	// Shoots at enemies out of cover (an enemy stands above its place's point) until that many stand
	static void ShootDownTo(Game game, int nStanding, float fSeconds)
	{
		// The slash is needed: for 1 standing, "Enemies: 1" alone would also match "Enemies:
		// 10/10".
		for (float t = 0f; t < fSeconds && !Line(game, "Enemies").StartsWith("  Enemies: " + nStanding + "/"); t += 0.1f)
		{
			// Only enemies out of cover are targets. Hidden, spawning and idle ones are passed
			// over.
			Match m = Regex.Match(game.Show(), @"Place \d+ at \((\d+), (\d+)\): enemy \d+ EA_(SHOW|SHOOT|WATCH)");
			// The tap lands 5 right and 15 above the place's point, on the enemy's body. With no
			// target out, it waits a step instead.
			game.Run(m.Success ? "tap " + (int.Parse(m.Groups[1].Value) + 5) + " " + (int.Parse(m.Groups[2].Value) + 15) : "wait 0.1");
		}
		// If the time runs out first, this fails with the line as it stands.
		Assert.StartsWith("  Enemies: " + nStanding + "/", Line(game, "Enemies"));
	}

	[Fact]
	public void FromTheMapTheHumanPlaysHisSideWithTheCampaignStrengthsAfterTheHelp()
	{
		using (Game game = new Game())
		{
			HumanPlaysSouth();
			// The South is set easy, yet the fight shows both sides at the attacking North's
			// strength.
			GameSingleton.Instance.GetMapInfo().SetDifficulty(ARMY_SIDE.AS_North, GameDifficulty.GDiff_Hard);
			GameSingleton.Instance.GetMapInfo().SetDifficulty(ARMY_SIDE.AS_South, GameDifficulty.GDiff_Easy);
			LaunchFromMap(game, ARMY_SIDE.AS_North);
			string screen = game.Show();
			Assert.Contains("Fort: North attacks; the human is the defender; Player GD_HARD, Enemy GD_HARD; GS_STARTING", screen);
			Assert.Contains("Shooter (South): shown (PA_NONE), bullets 10/10, gauge 1.00, hearts 3/3", screen);
			Assert.Contains("Enemies: 16/16", screen);
			Assert.Contains("FortFlag anim Flag_S", screen);
			Assert.Contains("HelpText1 \"Take the fort, or hold it.\"", screen);
			// Launched from the map, the fight has no debug panel and its start button.
			Assert.DoesNotContain("COMMENCER", screen);
			game.Run("click HelpOkButton");
			Assert.Contains("GS_PLAYING", Line(game, "Fort:"));
			Assert.DoesNotContain("HelpOkButton", game.Show());
		}
	}

	[Fact]
	public void TheShooterShootsReloadsAndHidesUntilHisGaugeEmptiesWithTheShopBonuses()
	{
		using (Game game = new Game())
		{
			GameSingleton.Instance.GetMapInfo().SetDifficulty(ARMY_SIDE.AS_North, GameDifficulty.GDiff_Hard);
			GameSingleton.Instance.GetMapInfo().SetDifficulty(ARMY_SIDE.AS_South, GameDifficulty.GDiff_Easy);
			// Two life ups take the three hearts of this strength to seven.
			GameSingleton.Instance.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_LiveUp, 2);
			for (int i = 0; i < 3; i++) GameSingleton.Instance.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_ShootSpeed, 1);
			LaunchFromMap(game, ARMY_SIDE.AS_North);
			game.Run("click HelpOkButton");
			Assert.Contains("hearts 7/7, a shot every 0.30 s", Line(game, "Shooter"));
			// Ten shots 0.37 s apart: the shoot speed bonus lets each one go, then he reloads behind his shield
			for (int i = 0; i < 10; i++) game.Run("tap 512 650", "wait 0.3");
			// The extra 0.2 s lets the reload start after the last tap.
			game.Run("wait 0.2");
			Assert.Contains("hidden (PA_RELOAD_BEGIN), bullets 1/10", Line(game, "Shooter"));
			Assert.Contains("ShotSprite anim Missed", game.Show());
			// Three seconds are enough to fill the clip again.
			game.Run("wait 3");
			Assert.Contains("bullets 10/10", Line(game, "Shooter"));
			// Held down, the hide button keeps him hidden while the gauge empties; empty, it forces him out
			game.Run("press 92 64", "wait 1");
			// The gauge bounds allow for step timing: after about a second held, it stands between
			// 0.70 and 0.89.
			Assert.Matches(@"hidden \(PA_HIDE\), bullets 10/10, gauge 0\.[78]\d", Line(game, "Shooter"));
			Assert.Matches(@"HideGauge \[slider 0\.[78]", game.Show());
			game.Run("wait 3.5");
			Assert.Contains("shown", Line(game, "Shooter"));
			// Releasing after he was forced out changes nothing.
			game.Run("release", "wait 0.5");
			Assert.Contains("shown", Line(game, "Shooter"));
		}
	}

	[Fact]
	public void EnemiesComeOutShootHideAndQueueBehindTheFallenFasterAsTheFightGoes()
	{
		using (Game game = new Game())
		{
			GameSingleton.Instance.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_LiveUp, 1);
			// Loaded directly, the fight starts from the debug panel's start button, at its
			// default tuning.
			game.Run("load FortCapture", "click COMMENCER");
			Assert.Contains("Enemies: 10/10 standing, delays x1.00", game.Show());
			Assert.True(WaitFor(game, @"EA_SHOOT", 20f).Success);
			// One enemy shot costs one of the six hearts.
			Assert.True(WaitFor(game, @"hearts 5/6", 3f).Success);
			Assert.True(WaitFor(game, @"EA_HIDE", 5f).Success);
			ShootDownTo(game, 9, 20f);
			string screen = game.Show();
			// After one enemy down, the spawn delays already shrink, to 0.94 of their start.
			Assert.Contains("Enemies: 9/10 standing, delays x0.94", screen);
			Assert.Matches(@"enemy \d+ EA_SPAWN, \d waiting", screen);
			// Only the fallen one's queue moves to a free place: the other places keep theirs
			Assert.True(Regex.Matches(screen, @"Place \d[^\n]*waiting").Count >= 3, screen);
			// A new fight starts at the full delays and with the hearts of the first start again
			game.Run("click PauseButton", "click RESTART", "click PauseButton", "click RESTART");
			Assert.Contains("Enemies: 10/10 standing, delays x1.00", game.Show());
			Assert.Contains("hearts 6/6", Line(game, "Shooter"));
		}
	}

	[Fact]
	public void EveryEnemyDownWinsAndTheEndPopupReturnsToTheMapWithTheFortTaken()
	{
		using (Game game = new Game())
		{
			GameSingleton.Instance.GetMapInfo().SetDifficulty(ARMY_SIDE.AS_North, GameDifficulty.GDiff_Hard);
			GameSingleton.Instance.GetMapInfo().SetDifficulty(ARMY_SIDE.AS_South, GameDifficulty.GDiff_Easy);
			LaunchFromMap(game, ARMY_SIDE.AS_North);
			game.Run("click HelpOkButton");
			ShootDownTo(game, 0, 90f);
			Assert.Contains("GS_WIN", Line(game, "Fort:"));
			game.Run("wait 3.1");
			Assert.Contains("InfoText \"Victory! / The fort is yours.\"", game.Show());
			game.Run("click InfoOkButton", "wait 0.1");
			Assert.Equal("Map", game.Scene);
			// The fight leaves its result in the game context for the map to apply when it loads.
			Assert.Equal(SceneFrom.From_Fort, GameSingleton.Instance.gameContext.m_FromScene);
			Assert.Equal(FortResult.FR_Att_Complete, GameSingleton.Instance.gameContext.m_FortInfo.Fr);
			// Capturing a fort counts once toward the achievements.
			Assert.Equal(1, GameSingleton.Instance.saveData.m_AchievementInfo.nCapturedFortCount);
			Assert.True(game.WaitFor("TransitionText \"The Northerners take the fort!\"", 2f));
			Assert.Contains("Texas at (128, 144): North", game.Show());
		}
	}

	[Fact]
	public void QuitFromThePauseOrNoHeartsLeftLosesAndTheMapGetsTheAttackersResult()
	{
		// The attacker quits: with the help off the fight starts at once, and the pause opens the help with its quit button
		using (Game game = new Game())
		{
			// With no help bits set, no help popup shows and the fight starts at once. Both sides
			// are at normal strength.
			GameSingleton.Instance.GetMapInfo().nShowHelpMask = 0;
			LaunchFromMap(game, ARMY_SIDE.AS_North);
			Assert.Contains("the human is the attacker; Player GD_NORMAL, Enemy GD_NORMAL; GS_PLAYING", Line(game, "Fort:"));
			// Quitting counts as the attacker's defeat.
			game.Run("click PauseButton", "click HelpQuitButton", "wait 0.1");
			Assert.Contains("InfoText \"Defeat! / The fort holds out.\"", game.Show());
			game.Run("click InfoOkButton", "wait 0.1");
			Assert.Equal("Map", game.Scene);
			Assert.Equal(SceneFrom.From_Fort, GameSingleton.Instance.gameContext.m_FromScene);
			Assert.Equal(FortResult.FR_Att_Defeat, GameSingleton.Instance.gameContext.m_FortInfo.Fr);
			Assert.True(game.WaitFor("TransitionText \"The Northerners fail to take the fort!\"", 2f));
		}
		// The defender never hides: his last heart lost, the fort falls to the attacker
		using (Game game = new Game())
		{
			HumanPlaysSouth();
			GameSingleton.Instance.GetMapInfo().SetDifficulty(ARMY_SIDE.AS_North, GameDifficulty.GDiff_Hard);
			GameSingleton.Instance.GetMapInfo().SetDifficulty(ARMY_SIDE.AS_South, GameDifficulty.GDiff_Easy);
			LaunchFromMap(game, ARMY_SIDE.AS_North);
			game.Run("click HelpOkButton");
			// The human defender does nothing. The computer's attack must empty his hearts within
			// 90 s.
			Assert.True(WaitFor(game, "GS_LOSE", 90f).Success);
			Assert.Contains("hearts 0/3", Line(game, "Shooter"));
			game.Run("wait 3.1");
			Assert.Contains("InfoText \"Defeat! / The fort has fallen.\"", game.Show());
			// The result is kept from the attacker's side: the fort is taken.
			Assert.Equal(FortResult.FR_Att_Complete, GameSingleton.Instance.gameContext.m_FortInfo.Fr);
			// A fort of the pause menu: the map goes on as it was
			game.Run("click InfoOkButton", "wait 0.1");
			Assert.Equal("Map", game.Scene);
		}
	}

	[Fact]
	public void LoadedDirectlyTheDebugPanelSetsRolesDifficultiesTuningRestartsAndQuits()
	{
		using (Game game = new Game())
		{
			game.Run("load FortCapture");
			string screen = game.Show();
			Assert.Contains("GUI Button: COMMENCER", screen);
			Assert.Contains("GUI Button: MODE BATTLE", screen);
			Assert.DoesNotContain("HelpOkButton", screen);
			game.Run("click Player is Defender");
			Assert.Contains("Fort: South attacks; the human is the defender; Player GD_EASY, Enemy GD_EASY; GS_STARTING", game.Show());
			// Choosing the defender gives the human the North's shooter against a southern attack.
			Assert.Contains("GUI Grid: Player is Defender | Player is Attacker (0)", game.Show());
			Assert.Contains("Shooter (North)", game.Show());
			game.Run("click DIFFICULTES ( Player Easy / Enemy Easy )", "click Player Hard", "click APPLY");
			Assert.Contains("GUI Button: DIFFICULTES ( Player Hard / Enemy Easy )", game.Show());
			Assert.Contains("hearts 3/3", Line(game, "Shooter"));
			// The tuning sliders show the values of these difficulties, and play with them
			game.Run("click DIFFICULTES ( Player Hard / Enemy Easy )", "click PARAMETRES");
			// The Heart Lifes slider runs from x 418 to 633 at y 681. A tap at its right end sets
			// its maximum.
			Assert.Contains("GUI Slider: Heart Lifes 3 from (418, 681) to (633, 681)\n  GUI Box: 3 ( 3 )\n  GUI Box: Enemy Count :\n  GUI Slider: Enemy Count 10 from", game.Show());
			game.Run("click PLAY WITH DEFAULT VALUES");
			Assert.Contains("GS_PLAYING", Line(game, "Fort:"));
			game.Run("click PauseButton");
			Assert.Contains("GS_SETTINGS", Line(game, "Fort:"));
			// The first CANCEL closes the tuning, the second the difficulties. Started again, the
			// pause offers CONTINUE and RESTART.
			game.Run("click CANCEL", "click CANCEL", "click COMMENCER", "click PauseButton");
			Assert.Contains("GUI Button: CONTINUE", game.Show());
			game.Run("click RESTART");
			Assert.Contains("GS_PLAYING", Line(game, "Fort:"));
			// Quitting a directly loaded fight returns to the debug panel, not to the map.
			game.Run("click PauseButton", "click QUIT");
			Assert.Contains("GS_STARTING", Line(game, "Fort:"));
			game.Run("click MODE BATTLE");
			Assert.Equal("Battle", game.Scene);
		}
	}

	// A tuning slider moved by the mouse, then applied: the fight plays with its value (the next enemy of a place takes
	// the time to spawn, 5 s instead of 2)
	[Fact]
	public void ATuningSliderMovedByTheMouseIsPlayedOnceApplied()
	{
		using (Game game = new Game())
		{
			game.Run("load FortCapture", "click DIFFICULTES ( Player Easy / Enemy Easy )", "click PARAMETRES");
			Match slider = Regex.Match(game.Show(), @"GUI Slider: Enemy Time To Spawn 2 from \(\d+, \d+\) to \((\d+), (\d+)\)");
			// A tap at the slider's right end sets its maximum, 5.
			game.Run("tap " + slider.Groups[1].Value + " " + slider.Groups[2].Value);
			Assert.Contains("GUI Slider: Enemy Time To Spawn 5 from", game.Show());
			game.Run("click APPLY CUSTOM", "click CANCEL", "click COMMENCER");
			ShootDownTo(game, 9, 20f);
			Assert.Matches(@"enemy \d+ EA_SPAWN, \d waiting", game.Show());
			// Four seconds after the fall, the next enemy is still spawning. It must be idle
			// before five have passed.
			game.Run("wait 4");
			Assert.Matches(@"enemy \d+ EA_SPAWN, \d waiting", game.Show());
			Assert.True(WaitFor(game, @"enemy \d+ EA_IDLE, \d waiting", 1.5f).Success);
		}
	}

	[Fact]
	public void TheDebugPanelsRoleAndTheDefendersCustomValuesArePlayedAgainOnTheNextRun()
	{
		string sFolder;
		using (Game game = new Game())
		{
			sFolder = game.Folder;
			// The tap sets Heart Lifes to its maximum. With APPLY CUSTOM the value is stored, and
			// the next run shows 9 hearts.
			game.Run("load FortCapture", "click Player is Defender", "click DIFFICULTES ( Player Easy / Enemy Easy )", "click PARAMETRES", "tap 633 681", "click APPLY CUSTOM");
		}
		// The same folder is used, so the second game reads the first one's saved settings, as a
		// second run of the program would.
		using (Game game = new Game(sFolder))
		{
			game.Run("load FortCapture");
			Assert.Contains("GUI Grid: Player is Defender | Player is Attacker (0)", game.Show());
			Assert.Contains("the human is the defender", Line(game, "Fort:"));
			Assert.Contains("Shooter (North): shown (PA_NONE), bullets 10/10, gauge 1.00, hearts 9/9", game.Show());
		}
	}
}

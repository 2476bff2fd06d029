/*
 * Tests of the settings screen for a new war, each reaching it through ToSettings by way of the
 * title's Play and New Game. They check that choosing a side hands the other side to the computer
 * and that difficulty steps stop at their ends. They also check that the advanced panel changes
 * MapInfo and the game context's start date only on Validate, and that the hidden gag answers a
 * tap only on the main panel.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
	static Game ToSettings()
	{
		Game game = new Game();
		game.ToTitle();
		// A fresh Game's selected profile holds no war, so New Game opens Settings without a
		// confirmation.
		game.Run("click PlayButton", "click NewGameButton");
		Assert.Equal("Settings", game.Scene);
		return game;
	}

	[Fact]
	public void SideAndStrengthAreChosenForTheNewWar()
	{
		using (Game game = ToSettings())
		{
			Assert.Contains("SelectNorthOn", game.Show());
			// Turning the South on turns the North off and gives the North to the computer
			// (Ctrl_IA).
			game.Run("click SelectSouthOff");
			string screen = game.Show();
			Assert.Contains("SelectSouthOn", screen);
			Assert.Contains("SelectNorthOff", screen);
			Assert.Contains("HelpLabel \"You lead the Southerners.\"", screen);
			MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
			Assert.Equal(ControllerMode.Ctrl_IA, mapInfo.NorthCtrl);
			Assert.NotEqual(ControllerMode.Ctrl_IA, mapInfo.SouthCtrl);

			// One step up reaches GDiff_Hard, the top, so the button is disabled and a further
			// click is refused, with the refusal text returned by Run.
			game.Run("click LevelNorthNextButton");
			Assert.Equal(GameDifficulty.GDiff_Hard, mapInfo.GetDifficulty(ARMY_SIDE.AS_North));
			Assert.Contains("LevelNorthNextButton [button, disabled]", game.Show());
			Assert.Contains("LevelNorthNextButton is disabled", game.Run("click LevelNorthNextButton"));
			// One step down takes the South to GDiff_Easy, shown as Weak.
			game.Run("click LevelSouthPrevButton");
			Assert.Equal(GameDifficulty.GDiff_Easy, mapInfo.GetDifficulty(ARMY_SIDE.AS_South));
			Assert.Contains("SouthStrengthLabel \"Weak\"", game.Show());
		}
	}

	[Fact]
	public void AdvancedSettingsAreKeptOnValidateAndRestoredOnCancel()
	{
		using (Game game = ToSettings())
		{
			MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
			game.Run("click AdvancedButton");
			Assert.Contains("StartDateLabel \"1861\"", game.Show());
			game.Run("click WeatherHelpButton");
			Assert.Contains("InfoText \"Weather", game.Show());
			game.Run("click InfoOkButton");
			Assert.DoesNotContain("InfoText", game.Show());

			// Cancel discards both the weather toggle and the two date steps, so weather stays
			// enabled and m_nStartDate stays 0.
			game.Run("click WeatherOn", "click StartDateButton", "click StartDateButton", "click CancelButton");
			Assert.True(mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Weather));
			Assert.Equal(0, GameSingleton.Instance.gameContext.m_nStartDate);
			Assert.Contains("AdvancedButton", game.Show());

			// Validate keeps them: attacks off, automatic on, and one date step making
			// m_nStartDate 1.
			game.Run("click AdvancedButton", "click AttacksOn", "click AutomaticOff", "click StartDateButton", "click ValidateButton");
			Assert.False(mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Attack));
			Assert.True(mapInfo.IsEnvironmentInfoEnable(MapEventInfo.Me_Automatic));
			Assert.Equal(1, GameSingleton.Instance.gameContext.m_nStartDate);

			// The start year goes round 1861 to 1864
			game.Run("click AdvancedButton", "click StartDateButton", "click StartDateButton");
			// From 1862 (index 1), two steps give 1864 and a third wraps round to 1861.
			Assert.Contains("StartDateLabel \"1864\"", game.Show());
			game.Run("click StartDateButton");
			Assert.Contains("StartDateLabel \"1861\"", game.Show());
		}
	}

	[Fact]
	public void BackReturnsToTitle()
	{
		using (Game game = ToSettings())
		{
			game.Run("click BackButton");
			Assert.Equal("Title", game.Scene);
		}
	}

	[Fact]
	public void TheHiddenGagPlaysOnATapOnTheCrossOnlyOnTheMainPanel()
	{
		using (Game game = ToSettings())
		{
			game.Run("tap 100 100");
			Assert.DoesNotContain("GagCross anim Gag", game.Show());
			// The same tap at 952,714 that starts the gag on the main panel does nothing while the
			// advanced panel is open.
			game.Run("click AdvancedButton", "tap 952 714");
			Assert.DoesNotContain("GagCross anim Gag", game.Show());
			game.Run("click CancelButton", "tap 952 714");
			Assert.Contains("GagCross anim Gag", game.Show());
		}
	}
}

/*
 * Tests of the boot sequence and the title menu: each drives a fresh Game through scripted
 * commands (waits, taps and clicks) and checks its Scene name or the screen text that Show
 * returns. Every test disposes its Game through using, and most reach the title with ToTitle
 * before clicking. The profile tests first load or change save data through GameSingleton, or
 * start from a folder holding a saved war, so the title reflects it. They then check that
 * Continue, New Game, achievements and Quit lead to Map, Settings, Success by way of Loading, or a
 * quit request.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void BootShowsSplashThenVideoWhichAClickSkipsThenLogosThenTitle()
	{
		using (Game game = new Game())
		{
			game.Run("wait 0.1");
			Assert.Contains("Splash at", game.Show());
			// At 0.1 seconds the video is on screen but stopped; after the six-second wait it
			// plays, and a tap anywhere skips it to the logos.
			Assert.Contains("IntroVideo [movie stopped]", game.Show());
			game.Run("wait 6");
			Assert.Contains("IntroVideo [movie playing]", game.Show());
			game.Run("tap 500 400");
			Assert.Equal("Logo", game.Scene);
			game.Run("wait 3");
			Assert.Equal("Title", game.Scene);
			Assert.Contains("PlayButton [button] \"Play\"", game.Show());
		}
	}

	[Fact]
	public void TitleProfilesSayEmptyOrInProgressAndContinueLoadsTheMap()
	{
		using (Game game = new Game())
		{
			// Profile 2: the war of 1862, seven months on, against a strong South
			MapInfo war = GameSingleton.Instance.saveData.m_MapInfoArray[1];
			// Index 1 is the second profile, the one Profile2Button selects; loading the 1862 save
			// and adding 7 to nDate makes the title report a war seven months in.
			war.LoadFile("Map/MapSave_1862");
			war.nDate += 7;
			war.SouthDifficulty = GameDifficulty.GDiff_Hard;
			game.ToTitle();
			game.Run("click PlayButton");
			string screen = game.Show();
			Assert.Contains("StatusLabel \"New war\"", screen);
			// The profile selected first holds no war, so it reads New war and no Continue button
			// is offered.
			Assert.DoesNotContain("ContinueButton", screen);
			game.Run("click Profile2Button");
			screen = game.Show();
			Assert.Contains("StatusLabel \"War in progress\"", screen);
			Assert.Contains("DateLabel \"7 months", screen);
			Assert.Contains("SouthStrengthLabel \"Strong\"", screen);
			// The selected profile's button is shown disabled.
			Assert.Contains("Profile2Button [button, disabled]", screen);
			game.Run("click ContinueButton");
			Assert.Equal("Map", game.Scene);
			Assert.Contains("Map: October 1862, North's turn (player)", game.Show());
			Assert.Contains("Army of the South in Arkansas", game.Show());
		}
	}

	[Fact]
	public void NewGameOverASavedWarAsksFirstThenStartsFromScratch()
	{
		// The folder's second profile already holds a war, which is why New Game asks for
		// confirmation before anything is lost.
		using (Game game = new Game(Game.FolderWithSavedWar()))
		{
			game.ToTitle();
			game.Run("click PlayButton", "click Profile2Button", "click NewGameButton");
			Assert.Equal("Title", game.Scene);
			Assert.Contains("ConfirmValidateButton", game.Show());
			game.Run("click ConfirmCancelButton");
			Assert.DoesNotContain("ConfirmValidateButton", game.Show());
			Assert.Contains("StatusLabel \"War in progress\"", game.Show());
			game.Run("click NewGameButton", "click ConfirmValidateButton");
			Assert.Equal("Settings", game.Scene);
			Assert.False(GameSingleton.Instance.IsSavedGame());
		}
	}

	[Fact]
	public void AchievementsGoThroughLoadingAndBackToTitle()
	{
		using (Game game = new Game())
		{
			game.ToTitle();
			game.Run("click SuccessButton");
			Assert.Equal("Loading", game.Scene);
			game.Run("wait 0.2");
			Assert.Equal("Success", game.Scene);
			game.Run("click BackButton");
			Assert.Equal("Title", game.Scene);
		}
	}

	[Fact]
	public void QuitEndsTheGame()
	{
		using (Game game = new Game())
		{
			game.ToTitle();
			game.Run("click QuitButton");
			Assert.True(UnityEngine.Engine.QuitRequested);
		}
	}
}

/*
 * Tests of the options screen, each reaching it through ToOptions, which builds a Game, goes to
 * the title and clicks OptionsButton. They check that language, volume, help and window changes
 * reach the shared OptionsInfo and MapInfo at once. They also check that the credits scroll away
 * and return, and that leaving through Back saves the options, so that a later Game on the same
 * folder finds them.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class OptionsTests
{
	/// <summary>
	/// sFolder lets a second Game reopen the folder an earlier one wrote, as
	/// ProfilesAndOptionsAreKeptForTheNextRun does; the caller owns the returned Game and must
	/// dispose it.
	/// </summary>
	static Game ToOptions(string sFolder = null)
	{
		Game game = new Game(sFolder);
		game.ToTitle();
		game.Run("click OptionsButton");
		Assert.Equal("Options", game.Scene);
		return game;
	}

	[Fact]
	public void LanguageChangesTheShownTextsAtOnce()
	{
		using (Game game = ToOptions())
		{
			Assert.Contains("MusicLabel \"Music\"", game.Show());
			game.Run("click LangNextButton");
			Assert.Equal("FR", LangManager.GetInstance().GetCurrentLanguageName());
			string screen = game.Show();
			Assert.Contains("MusicLabel \"Musique\"", screen);
			Assert.Contains("BackButton [button] \"Retour\"", screen);
			Assert.Contains("TitleSprite anim FR", screen);
			// Only English and French exist: the other flags are skipped both ways
			game.Run("click LangNextButton");
			Assert.Contains("MusicLabel \"Music\"", game.Show());
			game.Run("click LangPrevButton");
			Assert.Contains("MusicLabel \"Musique\"", game.Show());
		}
	}

	[Fact]
	public void VolumesHelpAndWindowGoToTheOptionsAndBackWritesThemToTitle()
	{
		using (Game game = ToOptions())
		{
			OptionsInfo options = GameSingleton.Instance.saveData.m_OptionsInfo;
			game.Run("click MusicNextButton");
			// The third argument compares to three decimal places, absorbing float rounding.
			Assert.Equal(0.6f, options.fMusicVolume, 3);
			((UISlider)AutoSpriteControlBase.FindActive("SfxSlider")).Value = 0.25f;
			Assert.Equal(0.25f, options.fSfxVolume, 3);
			// Three steps down from 0.25 must land exactly on 0.
			game.Run("click SfxPrevButton", "click SfxPrevButton", "click SfxPrevButton");
			Assert.Equal(0f, options.fSfxVolume, 3);

			game.Run("click ShowHelpOn");
			// Turning help on shows up as nShowHelpMask 0 in the current profile's MapInfo.
			Assert.Equal(0, GameSingleton.Instance.GetMapInfo().nShowHelpMask);
			game.Run("click WindowedOff");
			Assert.False(options.bFullScreen);
			Assert.Contains("windowed)", game.Show());

			game.Run("click BackButton");
			Assert.Equal("Title", game.Scene);
			// Reading the file back after Back proves that leaving the screen writes the options
			// to disk.
			Assert.False(SaveLoad.Load().m_OptionsInfo.bFullScreen);
		}
	}

	[Fact]
	public void CreditsScrollUpAndComeBackToTheOptionsAtTheirEnd()
	{
		using (Game game = ToOptions())
		{
			game.Run("click CreditsButton", "wait 1");
			// The first second lets the credits start; one second later they must have risen by
			// more than 50 units.
			float fStart = GameObject.Find("CreditsText").transform.position.y;
			game.Run("wait 1");
			Assert.True(GameObject.Find("CreditsText").transform.position.y > fStart + 50f);
			Assert.DoesNotContain("MusicSlider", game.Show());
			// Sixty seconds is enough for the credits to reach their end and hand back to the
			// options.
			game.Run("wait 60");
			Assert.Contains("MusicSlider", game.Show());
			Assert.DoesNotContain("CreditsText", game.Show());
		}
	}

	[Fact]
	public void ProfilesAndOptionsAreKeptForTheNextRun()
	{
		string sFolder;
		using (Game game = new Game())
		{
			// The folder is kept so the second Game reopens the same save files.
			sFolder = game.Folder;
			game.ToTitle();
			game.Run("click PlayButton", "click Profile3Button", "click CloseButton", "click OptionsButton");
			game.Run("click MusicPrevButton", "click WindowedOff", "click BackButton");
		}
		using (Game game = ToOptions(sFolder))
		{
			string screen = game.Show();
			// One music step down gives 0.40, and the earlier WindowedOff click left windowed mode
			// on.
			Assert.Contains("MusicSlider [slider 0.40]", screen);
			Assert.Contains("WindowedOn", screen);
			game.Run("click BackButton", "click PlayButton");
			// Profile 3, chosen in the first run, is still the selected one.
			Assert.Contains("Profile3Button [button, disabled]", game.Show());
		}
	}
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MapTests
{
	static MapInfo War { get { return GameSingleton.Instance.GetMapInfo(); } }

	static ArmyInfo ArmyIn(int nMapId)
	{
		int nId = War.GetArmyId(nMapId);
		return nId == -1 ? null : War.ArmyArray[nId];
	}

	// The line of the screen that holds a text
	static string Line(string screen, string sText)
	{
		return Array.Find(screen.Split('\n'), l => l.Contains(sText)) ?? "";
	}

	// The player's turn, once the map waits for a tap on an army
	static void ToArmySelection(Game game)
	{
		Assert.True(game.WaitFor(", selectable", 25f));
	}

	[Fact]
	public void ANewCampaignStartsFromTheYearSideAndStrengthsChosenInSettings()
	{
		using (Game game = new Game())
		{
			game.ToTitle();
			game.Run("click PlayButton", "click NewGameButton", "click SelectSouthOff", "click LevelNorthNextButton",
				"click AdvancedButton", "click StartDateButton", "click StartDateButton", "click ValidateButton", "click GoButton", "wait 0.2");
			Assert.Equal("Map", game.Scene);
			Assert.Contains("HelpText1 \"Take every state of the map to win the war.\"", game.Show());
			game.Run("click HelpOkButton");
			Assert.Contains("InfoText \"1863. / The war is at its height.", game.Show());
			game.Run("click InfoOkButton", "wait 0.5");
			string screen = game.Show();
			Assert.Contains("Map: January 1863, North's turn (computer)", screen);
			Assert.Contains("State 17 Tennessee at (448, 264): North", screen);
			Assert.Contains("State 22 Mississippi at (448, 144): South", screen);
			// Start gold by strength: a strong North gets none, a normal South one bag
			Assert.Contains("Gold of the North: 0", screen);
			Assert.Contains("Gold of the South: 1", screen);
			Assert.Equal(GameDifficulty.GDiff_Hard, War.NorthDifficulty);
			Assert.Equal(ControllerMode.Ctrl_IA, War.NorthCtrl);
			Assert.Equal(24, War.nStartDate);
		}
	}

	[Fact]
	public void AnArmyMovesToANeighbourAndTakesItOrMergesOnlyWhenAsked()
	{
		using (Game game = new Game())
		{
			// 1861, with a fourth northern army in Ohio
			game.ContinueWar(1861, mi => { mi.bIsTrainMove = true; mi.AddArmy(8, ARMY_SIDE.AS_North); });
			ToArmySelection(game);
			game.Run("tap 448 504", "wait 0.4");
			string screen = game.Show();
			Assert.Contains("StateName \"Indiana\"", screen);
			Assert.Contains("Infantry \"6\"", screen);
			Assert.Contains("Kentucky at (448, 384): neutral, tint (1.00, 1.00, 1.00, 0.", screen);
			// Texas is not a neighbour of Indiana: nothing happens
			game.Run("tap 128 144", "wait 0.4");
			Assert.Contains("Army of the North in Indiana", game.Show());
			game.Run("tap 448 384", "wait 1");
			screen = game.Show();
			Assert.Contains("Army of the North in Kentucky at (448, 384): 6 infantry, 3 cavalry, 2 artillery, has played", screen);
			Assert.Contains("State 12 Kentucky at (448, 384): North, tint (0.16, 0.63, 0.76", screen);
			Assert.Contains("Flag_12 anim North", screen);

			// Into a southern state: taken
			Assert.EndsWith("selectable", Line(game.Show(), "Kansas at"));
			game.Run("tap 128 384", "wait 0.4", "tap 128 264", "wait 1");
			Assert.Contains("State 15 Indian Territory at (128, 264): North", game.Show());

			// Onto an army of one's own: merged only when the player says yes
			game.Run("tap 768 504", "wait 0.4", "tap 608 504", "wait 0.4");
			Assert.Contains("InfoText \"An army of yours is already there. / Merge the two armies?\"", game.Show());
			game.Run("click InfoCancelButton", "wait 0.4");
			Assert.DoesNotContain("InfoText", game.Show());
			Assert.Equal(12, ArmyIn(9).nInf);
			game.Run("tap 608 504", "wait 0.4", "click InfoOkButton", "wait 1");
			Assert.Null(ArmyIn(9));
			Assert.Contains("Army of the North in Ohio at (608, 504): 18 infantry, 9 cavalry, 6 artillery, has played", game.Show());
		}
	}
}

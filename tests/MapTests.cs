using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MapTests
{
	static ArmyInfo ArmyIn(int nMapId)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		int nId = mapInfo.GetArmyId(nMapId);
		return nId == -1 ? null : mapInfo.ArmyArray[nId];
	}

	// The line of the screen that holds a text
	static string Line(string screen, string sText)
	{
		return Array.Find(screen.Split('\n'), l => l.Contains(sText)) ?? "";
	}

	[Fact]
	public void AnArmyMovesToANeighbourAndTakesItOrMergesOnlyWhenAsked()
	{
		using (Game game = new Game())
		{
			// 1861, with a fourth northern army in Ohio
			game.ContinueWar(1861, mi => { mi.bIsTrainMove = true; mi.AddArmy(8, ARMY_SIDE.AS_North); });
			Assert.True(game.WaitFor(", selectable", 8f));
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

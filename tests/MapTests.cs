using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class MapTests
{
	static MapInfo War { get { return GameSingleton.Instance.GetMapInfo(); } }

	static ArmyInfo ArmyIn(int nMapId)
	{
		// -1 means no army stands in that state. It is returned as null.
		int nId = War.GetArmyId(nMapId);
		return nId == -1 ? null : War.ArmyArray[nId];
	}

	// The line of the screen that holds a text
	static string Line(string screen, string sText)
	{
		// A missing line gives an empty string, so Contains and EndsWith fail with a message
		// rather than a null error.
		return Array.Find(screen.Split('\n'), l => l.Contains(sText)) ?? "";
	}

	// Runs frames until the screen shows a text, or fails with the screen
	static void Expect(Game game, string sText, float fSeconds)
	{
		Assert.True(game.WaitFor(sText, fSeconds), "Not shown: " + sText + "\n" + game.Show());
	}

	// The player's turn, once the map waits for a tap on an army
	static void ToArmySelection(Game game)
	{
		// Twenty-five seconds leave room for a computer turn and its transitions before the
		// player's turn.
		Expect(game, ", selectable", 25f);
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
			// The help's box unticked then ticked again: the help still shows next time
			game.Run("click HelpShowToggle", "click HelpShowToggle", "click HelpOkButton");
			Assert.True(War.IsHelpShow(SceneFrom.From_Map));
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
			// The neighbour's tint is only partly opaque while the army is selected.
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
			// Kansas at (128, 384) moves south into Indian Territory at (128, 264).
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
			// Merging adds the armies up: 12 + 6 infantry gives 18.
			Assert.Contains("Army of the North in Ohio at (608, 504): 18 infantry, 9 cavalry, 6 artillery, has played", game.Show());
		}
	}

	[Fact]
	public void ATrainCarriesGoldAlongItsRailwayToTheSideThatHoldsBothEnds()
	{
		using (Game game = new Game())
		{
			// In 1861 the North holds both ends of the Illinois - Pennsylvania railway, and three stations
			game.ContinueWar(1861, null);
			Expect(game, "TransitionText \"A Northern train is on the move!\"", 3f);
			// The pause menu opened and closed again leaves the transition its time and the turn's buttons as they were
			game.Run("wait 0.5", "click MenuButton", "wait 5", "click Continue", "wait 0.1");
			Assert.Contains("TransitionText \"A Northern train is on the move!\"", game.Show());
			Assert.Contains("SkipButton [button, disabled]", game.Show());
			Expect(game, "Train(Clone) at (5", 6f);
			Assert.EndsWith(", 564)", Line(game.Show(), "Train(Clone) at"));
			Expect(game, "TransitionText \"The Northerners collect 3 bags of gold!\"", 6f);
			ToArmySelection(game);
			// The train's scene is gone from the map with its sprites
			Assert.Null(GameObject.Find("Sce_Train(Clone)"));
			// The North's 2 bags plus the train's 3 make 5.
			Assert.Contains("NorthGold \"5\"", game.Show());
			Assert.Contains("SouthGold \"2\"", game.Show());
		}
	}

	[Fact]
	public void AnEnemyArmyOnTheLineStopsTheTrainAndTheAttackIsResolvedOnTheMapInAutomaticMode()
	{
		using (Game game = new Game())
		{
			// Army 3, the South's, is put in Ohio, on the railway, so the train is attacked.
			game.ContinueWar(1861, mi => { mi.ArmyArray[3].nMapId = 8; mi.SetEnvironmentInfo(MapEventInfo.Me_Automatic, true); });
			Expect(game, "Sce_TrainAttackSVsN(Clone)", 12f);
			Expect(game, "TransitionText \"The Southerners attack a Northern train!\"", 3f);
			// Stopped in Ohio
			Assert.Contains("Train(Clone) at (608, 564)", game.Show());
			Expect(game, "bags of gold!", 8f);
			string sBanner = Line(game.Show(), "TransitionText");
			// Either side may win the automatic attack, so both banners are accepted.
			bool bRobbed = sBanner.Contains("The Southerners collect 3 bags");
			Assert.True(bRobbed || sBanner.Contains("The Northerners collect 3 bags"), sBanner);
			ToArmySelection(game);
			Assert.Contains(bRobbed ? "SouthGold \"5\"" : "NorthGold \"5\"", game.Show());
			Assert.Contains(bRobbed ? "NorthGold \"2\"" : "SouthGold \"2\"", game.Show());
		}
	}

	// 1861 with northern armies in Kentucky (next to the southern army of Tennessee) and in Indian Territory
	// (next to Texas, a southern station with no army)
	static void NextToTheSouth(MapInfo mi)
	{
		// Army 0 stands in Kentucky (12) and army 2 in Indian Territory (15). Both states are made
		// northern, since an army stands in a state of its own side.
		mi.bIsTrainMove = true;
		mi.ArmyArray[0].nMapId = 12;
		mi.SetCountrySide(12, ARMY_SIDE.AS_North);
		mi.ArmyArray[2].nMapId = 15;
		mi.SetCountrySide(15, ARMY_SIDE.AS_North);
	}

	[Fact]
	public void AttacksAreResolvedOnTheMapInAutomaticModeWithTheirResultBanner()
	{
		using (Game game = new Game())
		{
			game.ContinueWar(1861, mi => { NextToTheSouth(mi); mi.SetEnvironmentInfo(MapEventInfo.Me_Automatic, true); });
			ToArmySelection(game);
			game.Run("tap 448 384", "wait 0.4", "tap 448 264");
			Expect(game, "TransitionText \"The Northerners attack a Southern army!\"", 3f);
			Expect(game, " the battle!", 6f);
			bool bWon = game.Show().Contains("TransitionText \"The Northerners win the battle!\"");
			// The result banner is centred at (512, 384).
			Expect(game, " the battle!\" at (512, 384)", 1f);
			game.Run("wait 1.5");
			// The banner stays its time, and the loser leaves Tennessee
			Assert.Contains(" the battle!\" at (512, 384)", game.Show());
			Assert.Contains(bWon ? ": North" : ": South", Line(game.Show(), "State 17 Tennessee"));
			ToArmySelection(game);
			Assert.All(Array.FindAll(War.ArmyArray, a => a.nMapId == 17), a => Assert.Equal(bWon ? ARMY_SIDE.AS_North : ARMY_SIDE.AS_South, a.nSide));

			// A southern station with no army: a fort to take
			game.Run("tap 128 264", "wait 0.4", "tap 128 144");
			// The attacked fort flies the South's flag
			Expect(game, "Sce_FortFlag(Clone) anim South", 2f);
			Expect(game, "TransitionText \"The Northerners attack a Southern fort!\"", 5f);
			Expect(game, " the fort!", 6f);
			bool bTaken = game.Show().Contains("TransitionText \"The Northerners take the fort!\"");
			Assert.Contains(bTaken ? "Texas at (128, 144): North" : "Texas at (128, 144): South", game.Show());
			// A failed attack falls back to where it came from
			Expect(game, bTaken ? "Army of the North in Texas" : "Army of the North in Indian Territory", 8f);
		}
	}

	[Fact]
	public void WithTheMiniGamesAnAttackGoesThroughItsTransitionAndSceneToTheFight()
	{
		using (Game game = new Game())
		{
			game.ContinueWar(1861, NextToTheSouth);
			ToArmySelection(game);
			game.Run("tap 128 264", "wait 0.4", "tap 128 144", "wait 1");
			Assert.Contains("Sce_FortFlag(Clone)", game.Show());
			Expect(game, "TransitionText \"The Northerners attack a Southern fort!\"", 5f);
			Expect(game, "Scene: FortCapture", 4f);
			GameContext context = GameSingleton.Instance.gameContext;
			// Texas is state 20.
			Assert.Equal(20, context.m_FortInfo.nMapId);
			Assert.Equal(15, context.m_FortInfo.nMapIdFrom);
			Assert.Equal(ARMY_SIDE.AS_North, context.m_FortInfo.AttackerSide);
		}
		using (Game game = new Game())
		{
			game.ContinueWar(1861, NextToTheSouth);
			ToArmySelection(game);
			game.Run("tap 448 384", "wait 0.4", "tap 448 264");
			Expect(game, "Sce_BattleNVsS(Clone)", 1f);
			Expect(game, "TransitionText \"The Northerners attack a Southern army!\"", 3f);
			Expect(game, "Scene: Battle", 4f);
			GameContext context = GameSingleton.Instance.gameContext;
			Assert.Equal(17, context.m_BattleInfo.nMapId);
			Assert.Equal(12, context.m_BattleInfo.nMapIdFrom);
			Assert.Equal(0, context.m_BattleInfo.nArmyIdAtt);
			// Army 4 is the South's army of Tennessee.
			Assert.Equal(4, context.m_BattleInfo.nArmyIdDef);
		}
	}

	// The map as a fight leaves it: the attacker moved in (1861, NextToTheSouth), the result in the game context
	static Game BackFromAFight(Action<MapInfo> war, Action<GameContext> fight)
	{
		Game game = new Game();
		game.ContinueWar(1861, mi => { NextToTheSouth(mi); war(mi); });
		GameContext context = GameSingleton.Instance.gameContext;
		// The fight's result is written after ContinueWar, which loads the map.
		fight(context);
		// Without the debug flag, the map reloaded below reads the context as a return from a
		// fight.
		context.m_bIsDebugLaunch = false;
		game.Run("load Map");
		return game;
	}

	static void Battle(GameContext context, BattleResult result)
	{
		context.m_FromScene = SceneFrom.From_Battle;
		context.m_BattleInfo.nArmyIdAtt = 0;
		context.m_BattleInfo.nArmyIdDef = 4;
		context.m_BattleInfo.nMapId = 17;
		context.m_BattleInfo.nMapIdFrom = 12;
		context.m_BattleInfo.AttackerSide = ARMY_SIDE.AS_North;
		context.m_BattleInfo.Br = result;
	}

	[Fact]
	public void TheResultOfABattleIsAppliedWhenTheMapComesBack()
	{
		// Kentucky's army attacked Tennessee's
		foreach (BattleResult result in new[] { BattleResult.BR_Def_Defeat, BattleResult.BR_Att_Defeat, BattleResult.BR_Att_Retreat, BattleResult.BR_Def_Retreat })
		{
			using (Game game = BackFromAFight(mi => mi.ArmyArray[0].nMapId = 17, c => Battle(c, result)))
			{
				// When the defender is defeated or retreats, the attacker has won.
				bool bWon = result == BattleResult.BR_Def_Defeat || result == BattleResult.BR_Def_Retreat;
				Expect(game, bWon ? "The Northerners win the battle!" : "The Northerners lose the battle!", 2f);
				Assert.Contains(bWon ? "Tennessee at (448, 264): North" : "Tennessee at (448, 264): South", game.Show());
				ToArmySelection(game);
				string screen = game.Show();
				Assert.Equal(result == BattleResult.BR_Att_Retreat, screen.Contains("Army of the North in Kentucky"));
				Assert.Equal(bWon, screen.Contains("Army of the North in Tennessee"));
				Assert.Equal(!bWon, screen.Contains("Army of the South in Tennessee"));
				// The defender that retreats goes to a state of its own next door
				Assert.Equal(result == BattleResult.BR_Def_Retreat, screen.Contains("Army of the South in Arkansas") || screen.Contains("Army of the South in North Carolina") || screen.Contains("Army of the South in Mississippi"));
				// The North keeps its three armies unless the attacker is defeated, which leaves
				// two.
				Assert.Equal(result == BattleResult.BR_Att_Defeat ? 2 : 3, War.ArmyArray.Length - Array.FindAll(War.ArmyArray, a => a.nSide == ARMY_SIDE.AS_South).Length);
			}
		}
		// A draw: both armies are lost, the others stay
		using (Game game = BackFromAFight(mi => mi.ArmyArray[0].nMapId = 17, c => Battle(c, BattleResult.BR_Draw)))
		{
			ToArmySelection(game);
			Assert.Null(ArmyIn(17));
			Assert.Equal(4, War.ArmyArray.Length);
			Assert.Contains("Army of the South in Louisiana", game.Show());
		}
	}

	[Fact]
	public void TheResultOfAFortOrTrainAttackIsAppliedWhenTheMapComesBack()
	{
		// Indian Territory's army attacked the fort of Texas
		foreach (FortResult result in new[] { FortResult.FR_Att_Complete, FortResult.FR_Att_Defeat })
		{
			using (Game game = BackFromAFight(mi => mi.ArmyArray[2].nMapId = 20, c =>
			{
				c.m_FromScene = SceneFrom.From_Fort;
				c.m_FortInfo.nArmyIdAtt = 2;
				c.m_FortInfo.nMapId = 20;
				c.m_FortInfo.nMapIdFrom = 15;
				c.m_FortInfo.AttackerSide = ARMY_SIDE.AS_North;
				c.m_FortInfo.Fr = result;
			}))
			{
				bool bTaken = result == FortResult.FR_Att_Complete;
				Expect(game, bTaken ? "The Northerners take the fort!" : "The Northerners fail to take the fort!", 2f);
				Assert.Contains(bTaken ? "Texas at (128, 144): North" : "Texas at (128, 144): South", game.Show());
				ToArmySelection(game);
				Assert.Contains(bTaken ? "Army of the North in Texas" : "Army of the North in Indian Territory", game.Show());
			}
		}
		// The South's army of Virginia attacked the North's train at Ohio, on its way to Pennsylvania
		foreach (TrainResult result in new[] { TrainResult.TR_Att_Complete, TrainResult.TR_Att_Defeat })
		{
			using (Game game = BackFromAFight(mi => { mi.bIsTrainMove = false; mi.ArmyArray[3].nMapId = 8; }, c =>
			{
				c.m_FromScene = SceneFrom.From_Train;
				c.m_TrainInfo.AttackerSide = ARMY_SIDE.AS_South;
				c.m_TrainInfo.vAttackPoint = new Vector2(96f, 120f);
				c.m_TrainInfo.nRwId = 0;
				// The attack took place two thirds of the way along the run.
				c.m_TrainInfo.fAttackTime = 0.667f;
				c.m_TrainInfo.fDestTime = 1f;
				c.m_TrainInfo.Tr = result;
			}))
			{
				bool bRobbed = result == TrainResult.TR_Att_Complete;
				// The train carries a bag for each of the North's four stations
				Expect(game, bRobbed ? "The Southerners collect 4 bags of gold!" : "The Northerners collect 4 bags of gold!", 6f);
				ToArmySelection(game);
				// The carried 4 bags go on top of 2 already held: 6.
				Assert.Contains(bRobbed ? "SouthGold \"6\"" : "NorthGold \"6\"", game.Show());
				Assert.Contains(bRobbed ? "NorthGold \"2\"" : "SouthGold \"2\"", game.Show());
			}
		}
	}

	// Buys the shop's item of that row (0 new unit, 1 cannon ammunition, 2 shoot speed, 3 life up, 4 umbrella, 5 Indian protection)
	static void Buy(Game game, int nRow)
	{
		// Rows are 100 apart downward from the top Buy button: row 0 at y 586, row 3 at 286, row 4
		// at 186.
		game.Run("click ShopButton", "wait 0.6", "tap 182 " + (586 - nRow * 100), "wait 0.6");
	}

	[Fact]
	public void TheShopSellsWhatTheSidesGoldPaysForWhileInStock()
	{
		using (Game game = new Game())
		{
			game.ContinueWar(1861, mi => { mi.bIsTrainMove = true; mi.nNorthGold = 14; });
			ToArmySelection(game);
			// The shop slides open
			game.Run("click ShopButton");
			Assert.DoesNotContain("\"Buy\" at (182, 586)", game.Show());
			game.Run("wait 0.6");
			Assert.Contains("BuyButton(Clone) [button] \"Buy\" at (182, 586)", game.Show());
			game.Run("tap 182 586", "wait 0.6");
			Assert.Contains("InfoText \"New unit! / Choose a free state to place it.\"", game.Show());
			// A new unit costs 3: 14 becomes 11.
			Assert.Contains("NorthGold \"11\"", game.Show());
			game.Run("click InfoOkButton", "wait 0.4");
			Assert.EndsWith("selectable", Line(game.Show(), "State 0 Minnesota"));
			game.Run("tap 128 624", "wait 0.4");
			Assert.Contains("Army of the North in Minnesota at (128, 624): 6 infantry, 3 cavalry, 2 artillery", game.Show());

			Buy(game, 1);
			Assert.Contains("InfoText \"Cannon ammunition bought! / You have 1 in stock.\"", game.Show());
			game.Run("click InfoOkButton", "wait 0.4");
			Buy(game, 4);
			game.Run("click InfoOkButton", "wait 0.4");
			Buy(game, 5);
			game.Run("click InfoOkButton", "wait 0.4");
			Assert.Contains("Gold of the North: 2, umbrella, Indian protection", game.Show());
			Assert.Equal(1, War.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_CannonAmmunition));

			// Life up is too dear now, the umbrella out of stock: their buttons don't buy
			game.Run("click ShopButton", "wait 0.6");
			// Row 3 is life up and row 4 the umbrella.
			Assert.Contains("[button, disabled] \"Buy\" at (182, 286)", game.Show());
			Assert.Contains("[button, disabled] \"Buy\" at (182, 186)", game.Show());
			game.Run("tap 182 286", "wait 0.6", "tap 182 186", "wait 0.6");
			Assert.Contains("Gold of the North: 2, umbrella, Indian protection", game.Show());
			Assert.Equal(0, War.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_LiveUp));
			Assert.DoesNotContain("InfoText", game.Show());
		}
		// A map without the windmill sells no umbrella: the Indian protection, in its row, is in stock however many umbrellas
		using (Game game = new Game())
		{
			// Bit 2 of the environment mask is the windmill. Without it, the Indian protection
			// takes row 4, at y 186.
			game.ContinueWar(1861, mi => { mi.bIsTrainMove = true; mi.nNorthGold = 14; mi.nEnvironmentMask &= ~2; mi.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_Umbrella, 1); });
			ToArmySelection(game);
			game.Run("click ShopButton", "wait 0.6");
			Assert.DoesNotContain("BonusName \"Umbrella\"", game.Show());
			Assert.Contains("BonusName \"Indian protection\" at (118, 259)", game.Show());
			Assert.Contains("BuyButton(Clone) [button] \"Buy\" at (182, 186)", game.Show());
		}
	}

	[Fact]
	public void EndingTheTurnLetsTheComputerPlayThenTheDateAdvancesAndTheWarIsSaved()
	{
		string sFolder;
		using (Game game = new Game())
		{
			sFolder = game.Folder;
			game.ContinueWar(1861, mi => { mi.bIsTrainMove = true; mi.SetEnvironmentInfo(MapEventInfo.Me_Automatic, true); });
			ToArmySelection(game);
			game.Run("click SkipButton");
			Expect(game, "Map: April 1861, South's turn (computer)", 12f);
			Expect(game, "TransitionText \"A Southern train is on the move!\"", 5f);
			Expect(game, "TransitionText \"Your opponent is moving an army.\"", 15f);
			Expect(game, "Map: May 1861, North's turn (player)", 90f);
			// The South moved its armies, and the turn's end saved the war
			Assert.NotEqual(3, Array.FindAll(War.ArmyArray, a => a.nSide == ARMY_SIDE.AS_South && (a.nMapId == 13 || a.nMapId == 17 || a.nMapId == 21)).Length);
			// The turn's end saved the war in profile 1, at index 0, with its new date.
			Assert.Equal(4, SaveLoad.Load().m_MapInfoArray[0].nDate);
		}
		using (Game game = new Game(sFolder))
		{
			game.ToTitle();
			game.Run("click PlayButton");
			Assert.Contains("DateLabel \"1 months of war\"", game.Show());
			game.Run("click ContinueButton", "wait 0.2");
			Assert.Contains("Map: May 1861, North's turn (player)", game.Show());
		}
	}

	[Fact]
	public void TheIndiansMexicansAndReinforcementsComeWithTheirSpritesAndTakeEffect()
	{
		using (Game game = new Game())
		{
			// January 1862: the month of every event. The South ends its turn at once; the North is protected from the Indians
			game.ContinueWar(1861, mi =>
			{
				mi.bIsTrainMove = true;
				// Date 12 is January 1862. The South's turn starts with every southern army marked
				// played, so it ends at once.
				mi.nDate = 12;
				mi.nSideTurn = ARMY_SIDE.AS_South;
				foreach (ArmyInfo a in mi.ArmyArray) a.bAlreadyPlay = a.nSide == ARMY_SIDE.AS_South;
				mi.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_IndianProtect, 1);
			});
			Assert.Contains("Gold of the North: 2, Indian protection", game.Show());
			Expect(game, "TransitionText \"The Indians attack!\"", 20f);
			Expect(game, "Tomahawk(Clone)", 5f);
			Expect(game, "TransitionText \"The Northerners were protected from the Indians!\"", 5f);
			// The protected army in state 10 keeps all 6 of its infantry.
			Assert.Equal(6, ArmyIn(10).nInf);
			// The protection is used up and disappears from the North's list.
			Assert.Equal("  Gold of the North: 2", Line(game.Show(), "Gold of the North"));

			Expect(game, "TransitionText \"The Mexicans attack!\"", 8f);
			Expect(game, "Bomb(Clone)", 5f);
			Expect(game, "TransitionText \"The Mexicans attacked a Southern army!\"", 5f);
			Assert.Null(ArmyIn(21));

			int nArmies = War.ArmyArray.Length;
			Expect(game, "TransitionText \"Reinforcements are coming!\"", 8f);
			Expect(game, "Boat(Clone)", 5f);
			Expect(game, "receive reinforcements!", 5f);
			// A new army in a free state of the coast, or a stronger one where an army stood
			Assert.True(War.ArmyArray.Length == nArmies + 1 || ArmyIn(13).nInf == 18, game.Show());
			Expect(game, "Map: February 1862, North's turn (player)", 15f);
		}
	}

	[Fact]
	public void TheUmbrellaKeepsTheStormOffTheArmies()
	{
		using (Game game = new Game())
		{
			// The storm holds back the army of Indiana until the North buys an umbrella
			game.ContinueWar(1861, mi => { mi.bIsTrainMove = true; mi.nMeteoMapId = 7; });
			ToArmySelection(game);
			Assert.DoesNotContain("selectable", Line(game.Show(), "State 7 Indiana"));
			Buy(game, 4);
			game.Run("wait 2");
			ToArmySelection(game);
			Assert.DoesNotContain("Storm over Indiana", game.Show());
			Assert.EndsWith("selectable", Line(game.Show(), "State 7 Indiana"));
			// The umbrella is used up when it lifts the storm.
			Assert.Equal(0, War.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_Umbrella));
		}
		using (Game game = new Game())
		{
			// From Maine, the storm can only go to an army of the North, which holds an umbrella
			game.ContinueWar(1861, mi => { mi.bIsTrainMove = true; mi.AddArmy(3, ARMY_SIDE.AS_North); mi.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_Umbrella, 1); });
			ToArmySelection(game);
			Assert.Contains("Gold of the North: 2, umbrella", game.Show());
			game.Run("click SkipButton");
			Expect(game, "South's turn", 15f);
			Assert.Equal(0, War.GetBonusCount(ARMY_SIDE.AS_North, ShopItemList.SI_Umbrella));
			Assert.Equal("  Gold of the North: 2", Line(game.Show(), "Gold of the North"));
		}
	}

	[Theory]
	[InlineData(GameDifficulty.GDiff_Easy)]
	[InlineData(GameDifficulty.GDiff_Medium)]
	[InlineData(GameDifficulty.GDiff_Hard)]
	public void TheComputerBuysMovesAndAttacksAtEachStrength(GameDifficulty strength)
	{
		using (Game game = new Game())
		{
			// The computer plays the North, with gold for two new units and an army next to Texas, a southern station
			game.ContinueWar(1861, mi =>
			{
				mi.bIsTrainMove = true;
				mi.NorthCtrl = ControllerMode.Ctrl_IA;
				mi.NorthDifficulty = strength;
				// Six gold pays for two units at 3 each, so the computer ends its turn with none.
				mi.nNorthGold = 6;
				mi.ArmyArray[2].nMapId = 15;
				mi.SetCountrySide(15, ARMY_SIDE.AS_North);
				mi.SetEnvironmentInfo(MapEventInfo.Me_Automatic, true);
			});
			Expect(game, "North's turn (computer), SelectArmy", 10f);
			Expect(game, "TransitionText \"The Northerners attack a Southern fort!\"", 60f);
			Expect(game, "South's turn", 60f);
			// Two new units bought, and every army played
			Assert.Equal(0, War.nNorthGold);
			Assert.All(Array.FindAll(War.ArmyArray, a => a.nSide == ARMY_SIDE.AS_North), a => Assert.True(a.bAlreadyPlay));
		}
	}

	[Fact]
	public void TheStrongComputersArmyCutOffFromTheEnemyByItsOwnArmiesStillMovesAndTheTurnEnds()
	{
		using (Game game = new Game())
		{
			// The South holds Texas only, whose two neighbours hold big northern armies; the army of Iowa is left to play
			game.ContinueWar(1861, mi =>
			{
				mi.bIsTrainMove = true;
				mi.NorthCtrl = ControllerMode.Ctrl_IA;
				mi.NorthDifficulty = GameDifficulty.GDiff_Hard;
				// Five northern armies of 36 infantry. Only the army of state 5 has not played
				// yet.
				mi.ArmyArray = Array.ConvertAll(new[] { 17, 21, 5, 18, 15 }, n => new ArmyInfo { nInf = 36, nMapId = n, nSide = ARMY_SIDE.AS_North, bAlreadyPlay = n != 5 });
				// Every state is northern but Texas, state 20.
				for (int n = 0; n < 25; n++) mi.SetCountrySide(n, n == 20 ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North);
				mi.nSouthGold = 21;
			});
			Expect(game, "North's turn (computer), SelectMove", 10f);
			Expect(game, "South's turn", 30f);
			// The turn must end without an exception in the log.
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void ThePauseMenuContinuesOpensTheOptionsAndQuitsToTheTitleMenu()
	{
		using (Game game = new Game())
		{
			game.ContinueWar(1861, mi => mi.bIsTrainMove = true);
			ToArmySelection(game);
			game.Run("click MenuButton");
			string screen = game.Show();
			Assert.Contains("MenuPopupButton(Clone) [button] \"Continue\"", screen);
			Assert.Contains("SkipButton [button, disabled]", screen);
			game.Run("tap 448 504", "wait 0.4");
			Assert.DoesNotContain("StateName", game.Show());
			game.Run("click Continue", "wait 0.4");
			Assert.DoesNotContain("Continue", game.Show());
			game.Run("tap 448 504", "wait 0.4");
			Assert.Contains("StateName \"Indiana\"", game.Show());

			game.Run("click MenuButton", "click Options");
			Assert.Equal("Options", game.Scene);
			game.Run("click BackButton", "wait 1.5");
			Assert.Equal("Map", game.Scene);
			ToArmySelection(game);

			game.Run("click MenuButton", "click Quit");
			Assert.Equal("Title", game.Scene);
		}
	}

	// The South's last army stands in Tennessee; the South holds Tennessee and Alabama only, no railway and no gold.
	// The map comes back from the battle that destroyed that army.
	static Game LastBattle(Action<MapInfo> players)
	{
		return BackFromAFight(mi =>
		{
			// Only army 0 (North) and army 4 (South) are kept. Army 4 becomes index 1, hence
			// nArmyIdDef = 1 in the battle's result.
			mi.ArmyArray = new ArmyInfo[] { mi.ArmyArray[0], mi.ArmyArray[4] };
			mi.ArmyArray[0].nMapId = 17;
			foreach (OccupiedCountry c in mi.OccupiedCountryList)
				if (c.nSide == ARMY_SIDE.AS_South && c.nId != 17 && c.nId != 23) c.nSide = ARMY_SIDE.AS_North;
			mi.nSouthGold = 0;
			players(mi);
		}, c => { Battle(c, BattleResult.BR_Def_Defeat); c.m_BattleInfo.nArmyIdDef = 1; });
	}

	[Fact]
	public void TheWarEndsWhenASideHasNoArmyNoTrainAndNoGoldForOneWithTheEndingOfTheWinnerOrLoser()
	{
		string sFolder;
		using (Game game = LastBattle(mi => { }))
		{
			sFolder = game.Folder;
			Expect(game, "Scene: Ending", 5f);
			string screen = game.Show();
			Assert.Contains("EndTitle \"The North wins the war in 0 months! / Rank: Captain\"", screen);
			// The winner's ending shows four cavalry riding.
			Assert.Equal(4, screen.Split("NorthCavalry(Clone) anim Ride (playing)").Length - 1);
			Assert.Equal(1, GameSingleton.Instance.saveData.m_AchievementInfo.nNorthGameWon);
			game.Run("click SkipButton");
			Assert.Equal("Title", game.Scene);
		}
		// The ended war is over for the next run too, its achievements kept; a new war can start
		using (Game game = new Game(sFolder))
		{
			Assert.Equal(1, GameSingleton.Instance.saveData.m_AchievementInfo.nGameWon);
			game.ToTitle();
			game.Run("click PlayButton");
			Assert.Contains("StatusLabel \"New war\"", game.Show());
			game.Run("click NewGameButton", "click GoButton", "wait 0.2");
			Assert.Contains("Map: April 1861, North's turn (player), Start", game.Show());
		}
		// Playing the South, the same battle loses the war
		using (Game game = LastBattle(mi => { mi.NorthCtrl = ControllerMode.Ctrl_IA; mi.SouthCtrl = ControllerMode.Ctrl_P2; }))
		{
			Expect(game, "Scene: Ending", 5f);
			string screen = game.Show();
			Assert.Contains("EndTitle \"The South loses the war after 0 months.", screen);
			Assert.Contains("SouthLoserBody anim Defeat (playing)", screen);
			Assert.Equal(10, screen.Split("Bird(Clone) anim").Length - 1);
			Assert.Equal(0, GameSingleton.Instance.saveData.m_AchievementInfo.nGameWon);
		}
	}

	[Fact]
	public void TheWarGoesOnWhileTheLoserKeepsATrainOrGoldAndAStateForANewUnit()
	{
		// A full railway left (Louisiana to Georgia)
		using (Game game = LastBattle(mi => { foreach (int nId in new[] { 21, 22, 23, 24 }) mi.SetCountrySide(nId, ARMY_SIDE.AS_South); }))
		{
			Expect(game, "The Northerners win the battle!", 2f);
			game.Run("wait 4");
			Assert.Equal("Map", game.Scene);
		}
		// Gold for a new unit, and a state to put it in
		using (Game game = LastBattle(mi => mi.nSouthGold = 3))
		{
			Expect(game, "The Northerners win the battle!", 2f);
			game.Run("wait 4");
			Assert.Equal("Map", game.Scene);
		}
	}

	[Fact]
	public void ANewWarOnAnEmptyProfileAfterAFightStartsFromItsYearsFile()
	{
		using (Game game = BackFromAFight(mi => mi.ArmyArray[0].nMapId = 17, c => Battle(c, BattleResult.BR_Def_Defeat)))
		{
			ToArmySelection(game);
			// Profile 2 has no saved war, so a new war there starts from the year's file, not from
			// the fight's war.
			game.Run("click MenuButton", "click Quit", "click PlayButton", "click Profile2Button", "click NewGameButton", "click GoButton",
				"wait 0.2", "click HelpOkButton", "click InfoOkButton", "wait 0.5");
			string screen = game.Show();
			Assert.Contains("Tennessee at (448, 264): South", screen);
			Assert.Contains("Army of the South in Tennessee", screen);
		}
	}

	[Fact]
	public void TheMapsStatesAndTheStartFilesOfEveryYearHoldTogether()
	{
		using (Game game = new Game())
		{
			// On a system that writes numbers with a decimal comma, the map's dotted decimals read the same
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			comma.NumberFormat.NumberGroupSeparator = ".";
			CultureInfo.CurrentCulture = comma;
			try
			{
				game.ContinueWar(1861, null);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
			MapSpec map = UnityEngine.Object.FindObjectOfType(typeof(MapSpec)) as MapSpec;
			// 0.333 and 0.5 come out of the file's dotted decimals as written. Under the comma
			// culture they would not read as 0.333 and 0.5 unless parsed culture-independently.
			Assert.Equal(0.333f, map.GetCountry(7).m_Infos.m_fRailWayTime);
			Assert.Equal(0.5f, map.GetCountry(7).m_Infos.m_fPlainPercent);
			Assert.Equal(25, map.m_CountryList.Count);
			// Neighbours go both ways: every state lists back each state that lists it.
			for (int nId = 0; nId < 25; nId++)
				foreach (int nNext in map.GetCountry(nId).m_Infos.m_nNeighbourgArray)
					Assert.Contains(nId, map.GetCountry(nNext).m_Infos.m_nNeighbourgArray);
			string sLastOwners = "";
			for (int nYear = 1861; nYear <= 1864; nYear++)
			{
				MapInfo start = new MapInfo();
				Assert.True(start.LoadFile("Map/MapSave_" + nYear));
				// Each year's start file begins past date 0.
				Assert.True(start.nDate >= 1);
				foreach (ArmyInfo army in start.ArmyArray)
					Assert.Equal(army.nSide, start.GetCountrySide(army.nMapId));
				string sOwners = string.Join(",", start.OccupiedCountryList.ConvertAll(c => c.nId + ":" + c.nSide));
				Assert.True(start.OccupiedCountryList.TrueForAll(c => map.GetCountry(c.nId) != null));
				// Each year's owners differ from the previous year's.
				Assert.NotEqual(sLastOwners, sOwners);
				sLastOwners = sOwners;
			}
		}
	}

	[Theory]
	[InlineData("QuickFortButton", "FortCapture")]
	[InlineData("QuickTrainButton", "TrainAttack")]
	[InlineData("QuickBattleButton", "Battle")]
	public void ThePauseMenusQuickFightsStartThoseFights(string sButton, string sScene)
	{
		using (Game game = new Game())
		{
			game.ContinueWar(1861, mi => mi.bIsTrainMove = true);
			ToArmySelection(game);
			game.Run("click MenuButton", "click " + sButton);
			Expect(game, "Scene: " + sScene, 10f);
			// The side whose turn it is attacks
			GameContext context = GameSingleton.Instance.gameContext;
			// In 1861 the North plays first, so every quick fight has it attacking.
			Assert.Equal(ARMY_SIDE.AS_North, sScene == "FortCapture" ? context.m_FortInfo.AttackerSide : sScene == "Battle" ? context.m_BattleInfo.AttackerSide : context.m_TrainInfo.AttackerSide);
		}
	}
}

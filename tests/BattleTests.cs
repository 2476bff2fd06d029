using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class BattleTests
{
	// The battlefield point of a regiment's first soldier, where the screen shows it ("North Cavalry: 3 soldiers, ... at (x, y)";
	// the camera looks at the middle of the 1024x768 screen)
	static Vector2 At(string screen, string regiment)
	{
		// The regiment name goes into the pattern as is, so it must hold no regex metacharacters.
		// [^(\n]* keeps the match on one line and makes "at (" the line's first parenthesis.
		Match m = Regex.Match(screen, regiment + @": \d+ soldiers[^(\n]*at \((-?\d+), (-?\d+)\)");
		Assert.True(m.Success, regiment + " is not on the battlefield:\n" + screen);
		// The screen gives pixel points, and the battlefield point is taken from the middle: "at
		// (412, 400)" gives (-100, 16).
		return new Vector2(float.Parse(m.Groups[1].Value) - 512f, float.Parse(m.Groups[2].Value) - 384f);
	}

	// What the screen shows of one side's army
	static string Side(string screen, string side)
	{
		// The section is the side's line, indented two spaces, and every following line indented
		// four. It ends at the next line indented less.
		return Regex.Match(screen, "  " + side + @" \(.*\n(    .*\n)*").Value;
	}

	static int Soldiers(string screen, string regiment)
	{
		Match m = Regex.Match(screen, regiment + @": (\d+) soldiers");
		// A regiment missing from the screen counts 0 soldiers, which is how a lost regiment is
		// waited for.
		return m.Success ? int.Parse(m.Groups[1].Value) : 0;
	}

	// A tap at a battlefield point (the camera looks at the middle of the 1024x768 screen)
	static string Tap(Vector2 v)
	{
		// This is the inverse of At. (-100, -100) gives "tap 412 284". The invariant culture keeps
		// the text the same under any locale.
		return string.Format(CultureInfo.InvariantCulture, "tap {0:0} {1:0}", v.x + 512f, v.y + 384f);
	}

	// Runs the battle a quarter of a second at a time until the screen shows what is awaited (at most some seconds)
	static string WaitUntil(Game game, Func<string, bool> awaited, float fSeconds, string what)
	{
		string screen = game.Show();
		// The condition is tested before any wait, so a state already shown costs no game time. 30
		// s allows at most 120 waits.
		for (float t = 0f; t < fSeconds && !awaited(screen); t += 0.25f)
		{
			game.Run("wait 0.25");
			screen = game.Show();
		}
		Assert.True(awaited(screen), what + " not seen in:\n" + screen);
		return screen;
	}

	// Runs the battle a quarter of a second at a time until the screen has shown each pattern (at most some seconds)
	static string WaitFor(Game game, float fSeconds, params string[] patterns)
	{
		bool[] seen = new bool[patterns.Length];
		string screen = game.Show();
		for (float t = 0f; ; t += 0.25f)
		{
			// Each pattern counts once it has been seen on any screen along the way, so a state
			// shown only between two waits still passes. The returned screen is the last one and
			// may no longer show an earlier pattern.
			for (int i = 0; i < patterns.Length; i++) seen[i] |= Regex.IsMatch(screen, patterns[i]);
			// The check runs before the time test, so the screen after the last wait is still
			// inspected: 8 s gives 32 waits and 33 screens.
			if (Array.TrueForAll(seen, b => b) || t >= fSeconds) break;
			game.Run("wait 0.25");
			screen = game.Show();
		}
		for (int i = 0; i < patterns.Length; i++) Assert.True(seen[i], patterns[i] + " not seen, last screen:\n" + screen);
		return screen;
	}

	// The game context as the map leaves it when an army (the North's unless said) attacks the other on a state
	// (MapSpec.LaunchBattle, its battlefield drawn by ComputeBattleMapId), help off
	static void LaunchFromMap(int nBattleMapId, int[] north, int[] south)
	{
		LaunchFromMap(nBattleMapId, north, south, ARMY_SIDE.AS_North);
	}

	static void LaunchFromMap(int nBattleMapId, int[] north, int[] south, ARMY_SIDE attacker)
	{
		GameSingleton gs = GameSingleton.Instance;
		MapInfo map = gs.GetMapInfo();
		map.ArmyArray = new ArmyInfo[0];
		ARMY_SIDE defender = attacker == ARMY_SIDE.AS_North ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		// The defender is added before the attacker, so the attacker is army 1, as nArmyIdAtt
		// says. The counts below are ordered the same way, defender first.
		map.AddArmy(7, defender);
		map.AddArmy(7, attacker);
		map.nShowHelpMask = 0;
		// With North attacking, the South's numbers go to ArmyArray[0].
		int[][] counts = attacker == ARMY_SIDE.AS_North ? new int[][] { south, north } : new int[][] { north, south };
		for (int i = 0; i < 2; i++)
		{
			map.ArmyArray[i].nInf = counts[i][0];
			map.ArmyArray[i].nCav = counts[i][1];
			map.ArmyArray[i].nArt = counts[i][2];
		}
		GameContext ctx = gs.gameContext;
		ctx.BattleMapId = nBattleMapId;
		ctx.m_BattleInfo.nArmyIdAtt = 1;
		ctx.m_BattleInfo.nMapId = 7;
		ctx.m_BattleInfo.nMapIdFrom = 6;
		ctx.m_BattleInfo.nArmyIdDef = map.GetOtherArmyOnMapId(7, 1);
		ctx.m_BattleInfo.AttackerSide = attacker;
		ctx.m_BattleInfo.bIsFortAttackNext = false;
		ctx.m_FromScene = SceneFrom.From_Map;
		ctx.m_bIsDebugLaunch = false;
	}

	static void Army(ArmyInfo army, int nInf, int nCav, int nArt)
	{
		army.nInf = nInf;
		army.nCav = nCav;
		army.nArt = nArt;
	}

	static void Set(ARMY_SIDE side, GameDifficulty difficulty)
	{
		GameSingleton.Instance.GetMapInfo().SetDifficulty(side, difficulty);
	}

	// Job 1, loaded directly: the default armies of Battle.cs on Battle_20, behind the help at first
	[Fact]
	public void LoadedDirectlyTheDefaultArmiesDeployOnThePlainAfterTheHelp()
	{
		using (Game game = new Game())
		{
			game.Run("load Battle", "wait 0.2");
			string screen = game.Show();
			Assert.Contains("HelpText1 \"Destroy the enemy army or make it retreat.\"", screen);
			Assert.Contains("Battlefield BKG_Battle_20\n", screen);
			Assert.Contains("North (player): BattleControllerTouchPad", screen);
			Assert.Contains("South (computer, GDiff_Medium): BattleControllerIA", screen);
			foreach (string side in new string[] { "North ", "South " })
			{
				Assert.Equal(6, Soldiers(screen, side + "Infantry"));
				Assert.Equal(3, Soldiers(screen, side + "Cavalry"));
				Assert.Equal(2, Soldiers(screen, side + "Artillery"));
			}
			game.Run("wait 2");
			// The South cavalry stands still for 2 s, because the help holds the battle until it
			// is closed.
			Assert.Equal(At(screen, "South Cavalry"), At(game.Show(), "South Cavalry"));
			game.Run("click HelpOkButton", "wait 5");
			screen = game.Show();
			Assert.DoesNotContain("HelpText", screen);
			Assert.DoesNotContain("Intro", screen);
			Assert.InRange(At(screen, "North Artillery").x, -410f, -390f);
		}
	}

	// Job 1, launched from the map: the campaign's armies (a regiment a type, the rest in reserve) on the
	// battlefield the map drew, no help when it is off; a regiment lost in the river comes back from the reserve
	[Fact]
	public void FromTheMapTheCampaignArmiesDeployWithTheirReserveOnTheDrawnField()
	{
		using (Game game = new Game())
		{
			// 1861: Kentucky's army attacks Tennessee's, by the Tennessee river; the help is off
			game.ContinueWar(1861, mi =>
			{
				mi.bIsTrainMove = true;
				mi.nShowHelpMask = 0;
				mi.ArmyArray[0].nMapId = 12;
				mi.SetCountrySide(12, ARMY_SIDE.AS_North);
				Army(mi.ArmyArray[0], 8, 5, 0);
				Army(mi.ArmyArray[4], 2, 0, 1);
			});
			Assert.True(game.WaitFor(", selectable", 20f));
			game.Run("tap 448 384", "wait 0.4", "tap 448 264");
			Assert.True(game.WaitFor("Scene: Battle", 10f), game.Show());
			game.Run("wait 0.2");
			string screen = game.Show();
			Assert.DoesNotContain("HelpText", screen);
			Assert.Contains("Battlefield BKG_Battle_40, a river", screen);
			Assert.Contains("Bridge 0 at y 534: standing", screen);
			Assert.Contains("North (player): BattleControllerTouchPad, reserve 2 infantry, 2 cavalry, 0 artillery", screen);
			// Infantry 8 = 6 on the field + 2 in reserve, and cavalry 5 = 3 + 2. The South's 2, 0,
			// 1 all fit on the field.
			Assert.Equal(new int[] { 6, 3, 0, 2, 0, 1 }, new int[] { Soldiers(screen, "North Infantry"), Soldiers(screen, "North Cavalry"),
				Soldiers(screen, "North Artillery"), Soldiers(screen, "South Infantry"), Soldiers(screen, "South Cavalry"), Soldiers(screen, "South Artillery") });

			game.Run("wait 2.5");
			// The first tap lands 15 to the left of the cavalry's first soldier to select it.
			// (-100, -100) is in the water on this field.
			game.Run(Tap(At(game.Show(), "North Cavalry") - new Vector2(15f, 0f)), Tap(new Vector2(-100f, -100f)));
			screen = WaitFor(game, 8f, "North Cavalry: 2 soldiers[^\n]*Intro");
			// The reserve's 2 cavalry come back as the new regiment, leaving 0 in reserve.
			Assert.Contains("reserve 2 infantry, 0 cavalry, 0 artillery", screen);
		}
	}

	// Job 2: the player's side by touch. The infantry (selected first) sent against the enemy's walks up and fires;
	// in a second battle it moves aside, the artillery sent against the enemy charges its gauge and fires (its
	// cannonballs with the campaign's shop bonus), the cavalry is selected, reformed and moved (it charges).
	// Each tap lands where no other regiment stands.
	[Fact]
	public void ThePlayerSelectsReformsMovesAndSendsRegimentsIntoTheFight()
	{
		using (Game game = new Game())
		{
			LaunchFromMap(2, new int[] { 12, 3, 4 }, new int[] { 18, 0, 0 });
			GameSingleton.Instance.AddBonus(ARMY_SIDE.AS_North, ShopItemList.SI_CannonAmmunition, 1);
			game.Run("load Battle", "wait 4.2");
			string screen = game.Show();
			Assert.Matches("North Infantry: 6 soldiers, [^\n]*selected", screen);
			Vector2 inf = At(screen, "North Infantry");
			game.Run(Tap(At(screen, "South Infantry")), "wait 1");
			Assert.True(At(game.Show(), "North Infantry").x > inf.x + 20f);
			WaitFor(game, 15f, "NorthInf\\(Clone\\) anim (Fire|RunFight)");

			game.Run("load Battle", "wait 3.4");
			inf = At(game.Show(), "North Infantry");
			game.Run(Tap(inf + new Vector2(150f, 0f)), "wait 1.4");
			screen = game.Show();
			Assert.True(At(screen, "North Infantry").x > inf.x + 40f);
			Assert.Contains("Cannonballs: 6", Side(screen, "North"));
			game.Run(Tap(At(screen, "North Artillery")), Tap(At(screen, "South Infantry")));
			Assert.Matches("North Artillery: 2 soldiers, [^\n]*selected", game.Show());
			Vector2 cav = At(screen, "North Cavalry") - new Vector2(15f, 0f);
			game.Run(Tap(cav));
			Assert.Matches("North Cavalry: 3 soldiers, formation 0, [^\n]*selected", game.Show());
			// Two more taps on the already selected cavalry change its formation from 0 to 1.
			game.Run(Tap(cav), Tap(cav));
			Assert.Contains("North Cavalry: 3 soldiers, formation 1", game.Show());
			game.Run(Tap(cav + new Vector2(100f, 0f)), "wait 1");
			Assert.Matches("North Cavalry: [^\n]*, Charge, selected", game.Show());
			Assert.True(At(game.Show(), "North Cavalry").x > cav.x + 50f);
			// "\n  South" ties the gauge and cannonball count to the last lines of the North's
			// section. Fewer than 6 cannonballs means one was fired, and a crater means it landed.
			WaitFor(game, 30f, "cannon gauge \\d+%\n    Cannonballs: [0-6]\n  South", "Cannonballs: [0-5]\n  South", "Craters: [1-9]");
		}
	}

	// Job 3: on the river field the enemy crosses by the bridge; the artillery, waiting in the bridge's row, breaks
	// the bridge under him and he is lost; the cavalry ridden into the water away from the bridge is lost too
	[Fact]
	public void TheRiverIsCrossedByItsBridgeWhichCannonballsBreakAndTheWaterDrowns()
	{
		using (Game game = new Game())
		{
			LaunchFromMap(4, new int[] { 0, 0, 2 }, new int[] { 1, 0, 0 });
			// The artillery is sent to y 150, the row of bridge 0 (534 - 384).
			game.Run("load Battle", "wait 0.5", Tap(new Vector2(-400f, 150f)));
			string screen = WaitUntil(game, sc => Soldiers(sc, "South Infantry") == 1 && At(sc, "South Infantry").x > -100f && At(sc, "South Infantry").x < 250f, 30f, "the southern soldier on the bridge");
			// 86 to 214 is 150 ± 64, around the bridge's row.
			Assert.InRange(At(screen, "South Infantry").y, 86f, 214f);
			Assert.Contains("Bridge 0 at y 534: standing", screen);
			game.Run(Tap(At(screen, "South Infantry")));
			Assert.DoesNotContain("South Infantry", WaitFor(game, 10f, "Bridge 0 at y 534: broken", "InfoText \"Victory! / The enemy army is destroyed.\""));

			LaunchFromMap(4, new int[] { 0, 3, 0 }, new int[] { 6, 0, 0 });
			game.Run("load Battle", "wait 2.5");
			Assert.Contains("North Cavalry: 3 soldiers", game.Show());
			game.Run(Tap(new Vector2(-100f, -100f)));
			WaitUntil(game, sc => !sc.Contains("North Cavalry"), 6f, "the cavalry lost in the water");

			// Lost while its kind has reserves, a regiment comes back in its own row (the cavalry, in the upper one)
			LaunchFromMap(4, new int[] { 0, 6, 2 }, new int[] { 6, 0, 0 });
			game.Run("load Battle", "wait 2.5");
			Vector2 cav = At(game.Show(), "North Cavalry");
			game.Run(Tap(cav - new Vector2(15f, 0f)), Tap(new Vector2(-100f, -100f)));
			// The reserve cavalry must come back in the upper row, which starts above y 100.
			Assert.True(cav.y > 100f);
			Assert.True(At(WaitFor(game, 8f, "North Cavalry: 3 soldiers[^\n]*Intro"), "North Cavalry").y > 50f);
		}
	}

	// Job 4: the computer's side fights: at each strength it leads one regiment (easy), two (medium) or all
	// three (hard): they move, charge or fire, and the player's soldiers fall
	[Fact]
	public void TheComputerLeadsOneTwoOrThreeRegimentsByItsStrengthAndFights()
	{
		foreach (GameDifficulty difficulty in new GameDifficulty[] { GameDifficulty.GDiff_Easy, GameDifficulty.GDiff_Medium, GameDifficulty.GDiff_Hard })
		{
			using (Game game = new Game())
			{
				Set(ARMY_SIDE.AS_South, difficulty);
				game.Run("load Battle", "wait 0.2", "click HelpOkButton", "wait 8");
				string south = Side(game.Show(), "South");
				// Acting means an infantry or cavalry regiment in Charge or Intro. The artillery
				// counts as acting if it charges, fills its gauge or has used a cannonball.
				int nActing = Regex.Matches(south, "(Infantry|Cavalry)[^\n]*(Charge|Intro)").Count
					+ (Regex.IsMatch(south, "Artillery[^\n]*Charge|cannon gauge|Cannonballs: [0-4]") ? 1 : 0);
				// The count is the difficulty's value plus one, so easy, medium and hard must be
				// 0, 1 and 2.
				Assert.True((int)difficulty + 1 == nActing, difficulty + ":\n" + south);
				// 11 is the default 6 + 3 + 2 soldiers, so any lower sum means a soldier fell.
				WaitUntil(game, sc => Soldiers(sc, "North Infantry") + Soldiers(sc, "North Cavalry") + Soldiers(sc, "North Artillery") < 11, 20f, "a North soldier down");
			}
		}
	}

	// Job 5: the pause shows the help with its quit button; continue resumes the battle. The retreat button sends
	// the army off the field and the battle ends in its defeat: the result and the survivors are left in the game
	// context, and the map brings the army back to a state of its own.
	[Fact]
	public void PauseThenRetreatEndsTheBattleWithItsResultLeftForTheMap()
	{
		using (Game game = new Game())
		{
			// 1861: the player's only army, in Kentucky, between three of a strong South's, which attacks it on its turn
			game.ContinueWar(1861, mi =>
			{
				mi.bIsTrainMove = true;
				mi.nSideTurn = ARMY_SIDE.AS_South;
				mi.SouthDifficulty = GameDifficulty.GDiff_Hard;
				// Only the player's army and three of the South's remain.
				mi.ArmyArray = new ArmyInfo[] { mi.ArmyArray[0], mi.ArmyArray[3], mi.ArmyArray[4], mi.ArmyArray[5] };
				mi.ArmyArray[0].nMapId = 12;
				mi.SetCountrySide(12, ARMY_SIDE.AS_North);
				foreach (ArmyInfo army in mi.ArmyArray) Army(army, 6, 3, 2);
			});
			Assert.True(game.WaitFor("Scene: Battle", 30f), game.Show());
			game.Run("click HelpOkButton", "wait 5", "click PauseButton", "wait 0.1");
			string screen = game.Show();
			Assert.Contains("HelpText1 \"Destroy the enemy army or make it retreat.\"", screen);
			Assert.Contains("HelpQuitButton [button] \"Quit\"", screen);
			game.Run("wait 1");
			// The South's section is unchanged after 1 s of pause.
			Assert.Equal(Side(screen, "South"), Side(game.Show(), "South"));
			game.Run("click HelpOkButton", "wait 1");
			Assert.DoesNotContain("HelpText", game.Show());
			Assert.NotEqual(Side(screen, "South"), Side(game.Show(), "South"));

			game.Run("click Tact_RetreatButton", "wait 0.5");
			Assert.Contains("BattleTransitionText \"The Northerners retreat!\"", game.Show());
			Assert.Matches("North Infantry: [^\n]*Retire", game.Show());
			screen = WaitFor(game, 15f, "InfoText \"Defeat! / Your army retreats.\"");
			GameContext ctx = GameSingleton.Instance.gameContext;
			// The South attacks on its turn, so the player's North army is the defender.
			ArmyInfo north = GameSingleton.Instance.GetMapInfo().ArmyArray[ctx.m_BattleInfo.nArmyIdDef];
			Assert.Equal(BattleResult.BR_Def_Retreat, ctx.m_BattleInfo.Br);
			Assert.Equal(new int[] { Soldiers(screen, "North Infantry"), Soldiers(screen, "North Cavalry"), Soldiers(screen, "North Artillery") },
				new int[] { north.nInf, north.nCav, north.nArt });
			Assert.True(north.nInf + north.nCav + north.nArt > 0);

			game.Run("click InfoOkButton");
			Assert.Equal("Map", game.Scene);
			Assert.True(game.WaitFor("Army of the North in Indiana", 10f), game.Show());
			Assert.Contains("Kentucky at (448, 384): South", game.Show());
		}
	}

	// Quitting from the pause loses the battle; a battle launched for debugging leaves the campaign's armies alone
	[Fact]
	public void QuitFromThePauseLosesAndADebugLaunchLeavesTheCampaignArmiesAlone()
	{
		using (Game game = new Game())
		{
			LaunchFromMap(2, new int[] { 12, 5, 4 }, new int[] { 12, 5, 4 });
			GameSingleton.Instance.gameContext.m_bIsDebugLaunch = true;
			game.Run("load Battle", "wait 5", "click PauseButton", "wait 0.1", "click HelpQuitButton");
			Assert.Contains("North (player): BattleControllerTouchPad, reserve 0 infantry, 0 cavalry, 0 artillery", WaitFor(game, 3f, "InfoText \"Defeat! / Your army retreats.\""));
			// The North attacked in LaunchFromMap, so quitting counts as the attacker's retreat.
			Assert.Equal(BattleResult.BR_Att_Retreat, GameSingleton.Instance.gameContext.m_BattleInfo.Br);
			foreach (ArmyInfo army in GameSingleton.Instance.GetMapInfo().ArmyArray)
				Assert.Equal(new int[] { 12, 5, 4 }, new int[] { army.nInf, army.nCav, army.nArt });
			game.Run("click InfoOkButton");
			Assert.Equal("Map", game.Scene);
		}
	}

	// A shot of the battle's own kinds, put in flight for the field to resolve
	static BattleShot Shoot(Vector2 at, bool bCannonball, float fSpeed, float fDuration)
	{
		BattleAssetHolder assets = BattleSingleton.Instance.AssetHolder;
		BattleShot shot = new BattleShot(bCannonball ? assets.BattleCannonBall : assets.BattleBullet, at, new Vector3(1f, 0f, 0f), fSpeed, fDuration,
			bCannonball ? ARMY_SIDE.AS_Neutral : ARMY_SIDE.AS_North, bCannonball ? ShotDamageType.Damage_End : ShotDamageType.Damage_Continue, 1f);
		ShotContainer.Instance.AddShot(shot);
		return shot;
	}

	// Where cannonballs land: a prop is hit (no crater), open ground gets a crater, the water and a sturdy
	// bridge none, a wooden bridge is damaged then broken; a prop stops a bullet sooner or later
	[Fact]
	public void CannonballsCraterTheGroundHitPropsAndBreakWoodenBridgesAndPropsStopBullets()
	{
		using (Game game = new Game())
		{
			LaunchFromMap(0, new int[] { 6, 0, 0 }, new int[] { 6, 0, 0 });
			game.Run("load Battle", "wait 0.5");
			Assert.DoesNotContain("Tree(Clone) anim Hit", game.Show());
			// One shot lands on the tree and makes no crater. The other, on open ground, makes the
			// one crater.
			Shoot(new Vector2(-150f, 190f), true, 0f, 0.05f);
			Shoot(new Vector2(0f, -300f), true, 0f, 0.05f);
			game.Run("wait 0.2");
			Assert.Contains("Tree(Clone) anim Hit", game.Show());
			Assert.Contains("Craters: 1\n", game.Show());
			// At speed 0 the bullet never leaves the prop's point, so only the prop can end it
			// within the 15 s of waits, well before its 100 s duration.
			BattleShot bullet = Shoot(new Vector2(170f, -200f), false, 0f, 100f);
			for (int i = 0; i < 30 && !bullet.m_bIsEnded; i++) game.Run("wait 0.5");
			Assert.True(bullet.m_bIsEnded);

			LaunchFromMap(3, new int[] { 6, 0, 0 }, new int[] { 6, 0, 0 });
			game.Run("load Battle", "wait 0.5");
			Assert.Contains("Shots in flight: 0 bullets, 0 cannonballs", game.Show());
			// Bridge 0 at screen y 534 is battlefield y 150 (534 - 384), and bridge 1 at 234 is y
			// -150. So these shots hit the water, bridge 1 and bridge 0, and only bridge 0 is
			// damaged.
			Shoot(new Vector2(0f, 0f), true, 0f, 0.05f);
			Shoot(new Vector2(0f, -150f), true, 0f, 0.05f);
			Shoot(new Vector2(0f, 150f), true, 0f, 0.05f);
			game.Run("wait 0.2");
			string screen = game.Show();
			Assert.Contains("Craters: 0\n  Bridge 0 at y 534: damaged\n  Bridge 1 at y 234: standing", screen);
			// A second cannonball on bridge 0 breaks it.
			Shoot(new Vector2(0f, 150f), true, 0f, 0.05f);
			game.Run("wait 0.2");
			Assert.Contains("Bridge 0 at y 534: broken", game.Show());
		}
	}

	// A pause holds the shots in flight: afterwards a cannonball goes on from where it was
	[Fact]
	public void ACannonballInFlightGoesOnFromWhereThePauseStoppedIt()
	{
		using (Game game = new Game())
		{
			LaunchFromMap(2, new int[] { 6, 0, 0 }, new int[] { 6, 0, 0 });
			game.Run("load Battle", "wait 0.5");
			// Speed 200 for 0.5 s carries the ball from x -300 to -200, and 0.5 s after the pause
			// to -100. The 2 s duration would otherwise have ended it during the 3 s pause. The
			// range leaves room for frame steps.
			BattleShot ball = Shoot(new Vector2(-300f, 0f), true, 200f, 2f);
			game.Run("wait 0.5", "click PauseButton", "wait 3", "click HelpOkButton", "wait 0.5");
			Assert.False(ball.m_bIsEnded);
			Assert.InRange(ball.m_Ps.transform.localPosition.x, -130f, -90f);
		}
	}

	// A regiment sent through a prop walks round it (the rock at (-140, 160) on Battle_10 stops soldiers between
	// y 116 and 188 from x -180 on; soldiers stand 20 above their feet, which go where the tap is)
	[Fact]
	public void ARegimentSentThroughAPropWalksRoundIt()
	{
		using (Game game = new Game())
		{
			LaunchFromMap(1, new int[] { 30, 0, 0 }, new int[] { 0, 0, 2 });
			// A tap at y 132 puts the soldiers at 152 (20 above their feet), inside the rock's
			// band of 116 to 188. The straight path to x 0 meets the rock from x -180 on.
			game.Run("load Battle", "wait 3.5", Tap(new Vector2(-300f, 132f)), "wait 3", Tap(new Vector2(0f, 132f)));
			// x > -120 with y still in the band means the infantry got past the rock.
			WaitUntil(game, sc => Soldiers(sc, "North Infantry") > 0 && At(sc, "North Infantry").x > -120f && At(sc, "North Infantry").y >= 120f && At(sc, "North Infantry").y < 180f, 20f, "the infantry past the rock");
		}
	}
}

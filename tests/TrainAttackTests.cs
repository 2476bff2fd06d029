using System;
using UnityEngine;
using Xunit;

public class TrainAttackTests
{
	// Screen points of the rider's jump and duck buttons, and of the rider himself
	const string JUMP = "952 64", DUCK = "852 64", RIDER = "130 200";

	static ATT_Engine Train() { return (ATT_Engine)UnityEngine.Object.FindObjectOfType(typeof(ATT_Engine)); }
	static ATT_Obstacle Obstacle() { return (ATT_Obstacle)UnityEngine.Object.FindObjectOfType(typeof(ATT_Obstacle)); }
	static string Anim(Component c) { return c.GetComponent<SuperSprite>().GetCurAnim().name; }
	/// <summary>
	/// The x of the wagon at index GetWagonCount() falls as the train runs, so a steady value means
	/// the ride is stopped.
	/// </summary>
	static float LocomotiveX() { return Train().GetWagon(Train().GetWagonCount()).GetX(); }

	// A war of 1861 continued from the title menu: the defender's train leaves on its railway and meets an army of the
	// attacker there; the map stops it and, the mini-games on, loads TrainAttack
	static Game FromMap(ARMY_SIDE attacker, Action<MapInfo> campaign)
	{
		Game game = new Game();
		game.ContinueWar(1861, mi =>
		{
			campaign(mi);
			if (attacker == ARMY_SIDE.AS_South)
				mi.ArmyArray[3].nMapId = 8;	// Virginia's army on the North's railway, in Ohio
			else
			{
				mi.nSideTurn = ARMY_SIDE.AS_South;
				mi.ArmyArray[0].nMapId = 22;	// Indiana's army on the South's railway, in Mississippi
			}
		});
		// The map gets up to 20 seconds to bring the train and the army together; the screen dump
		// is the failure message.
		Assert.True(game.WaitFor("Scene: TrainAttack", 20f), game.Show());
		game.Run("wait 0.1");
		return game;
	}

	// The campaign as the settings make it: the player takes the South, a strong North against a weak South, and one
	// extra life bought at the shop
	static void SouthAgainstStrongNorth(MapInfo mi)
	{
		// Each toggle flips who controls one side, so the pair hands the South to the player and
		// the North to the computer.
		mi.ToogleControl(ARMY_SIDE.AS_North);
		mi.ToogleControl(ARMY_SIDE.AS_South);
		mi.NorthDifficulty = GameDifficulty.GDiff_Hard;
		mi.SouthDifficulty = GameDifficulty.GDiff_Easy;
		mi.AddBonus(ARMY_SIDE.AS_South, ShopItemList.SI_LiveUp, 1);
	}

	// Rides as a careful player would: jumps rocks and cracks, ducks under branches, shoots the defenders as they jump
	static void Ride(Game game, float fSeconds, bool bAvoidObstacles = true, Func<bool> until = null)
	{
		bool bDucking = false;
		float fNextShot = 0f;
		// The loop is only ended by until when not ducking, so the duck button is never left
		// pressed.
		for (float fEnd = Time.time + fSeconds; Time.time < fEnd && (until == null || bDucking || !until()); game.Run("wait 0.03"))
		{
			// 9999 stands for no obstacle and lies outside every window below.
			float x = Obstacle().IsActivated() ? Obstacle().GetX() : 9999f;
			// Act while the obstacle is 470 to 520 px out, ahead of the rider at x 130: trees are
			// ducked and held, and anything else is jumped with a quick press.
			if (bAvoidObstacles && !bDucking && x < 520f && x > 470f)
			{
				bDucking = Obstacle().GetObstacleType().ToString().StartsWith("OT_TREE");
				game.Run("press " + (bDucking ? DUCK : JUMP));
				if (!bDucking) game.Run("release");
			}
			else if (bDucking && x < 170f)
			{
				// The duck is held until the tree passes x 170, just beyond the rider.
				game.Run("release");
				bDucking = false;
			}
			else if (!bDucking && Time.time > fNextShot)
			{
				// Only defenders in their jump, with y above 285 and x between 420 and 1000, are
				// shot, at least 0.65 s apart.
				foreach (ATT_Enemy defender in UnityEngine.Object.FindObjectsOfType(typeof(ATT_Enemy)))
				{
					if ((Anim(defender) == "JumpAttack" || Anim(defender).Contains("Jump") && defender.GetAnimationIndex() == 1)
						&& defender.GetY() > 285f && defender.GetX() > 420f && defender.GetX() < 1000f)
					{
						game.Run("tap " + (int)defender.GetX() + " " + (int)defender.GetY());
						fNextShot = Time.time + 0.65f;
						break;
					}
				}
			}
		}
	}

	// Job 1: the roles and strengths come from the campaign; the help comes first while it is on
	[Fact]
	public void FromTheMapTheRolesAndStrengthsAreTheCampaignsAndTheHelpComesFirst()
	{
		using (Game game = FromMap(ARMY_SIDE.AS_South, SouthAgainstStrongNorth))
		{
			string screen = game.Show();
			Assert.Contains("HelpText1 \"Rob the train, or defend it.\"", screen);
			Assert.DoesNotContain("COMMENCER", screen);
			Assert.Contains("Attacker South (player), defender North (computer)", screen);
			Assert.Contains("SouthRiderBody anim Run", screen);
			Assert.Contains("JumpButton [button]", screen);
			// A weak South rides a hard ride (3 hearts, and the one bought), a strong North defends with 15 men on 6 wagons
			Assert.Contains("hearts 4,", screen);
			Assert.Contains("EnemyCountLabel \"15 / 15\"", screen);
			// Wagons are counted from 0, so "Wagon 5" means six wagons.
			Assert.Contains("Wagon 5 at", screen);
			float x = LocomotiveX();
			game.Run("wait 1");
			// Until the help is closed, the train does not move.
			Assert.Equal(x, LocomotiveX());
			game.Run("click HelpShowToggle", "click HelpOkButton", "wait 1");
			// Once the help is closed, the train runs more than 300 px in a second.
			Assert.True(LocomotiveX() < x - 300f);
		}
		// The South's train: the computer's North attacks it, the player defends it with the arrows; no help now
		using (Game game = FromMap(ARMY_SIDE.AS_North, mi => { SouthAgainstStrongNorth(mi); mi.nShowHelpMask = 0; }))
		{
			string screen = game.Show();
			Assert.DoesNotContain("HelpOkButton", screen);
			Assert.Contains("Attacker North (computer), defender South (player)", screen);
			Assert.Contains("NorthRiderBody anim Run", screen);
			Assert.DoesNotContain("JumpButton", screen);
			Assert.Contains("Arrow(Clone) [button]", screen);
			Assert.Contains("hearts 5,", screen);
		}
	}

	// Job 2: the player's rider, with the buttons and the mouse (the keys: job 5's test); he shoots and clears the obstacles
	[Fact]
	public void TheRiderJumpsDucksAndShootsByButtonsAndMouseAndReachesTheLocomotiveUnhurt()
	{
		using (Game game = new Game())
		{
			// The scene loaded alone opens the debug panel, and Player Vs Player puts a human on
			// both sides.
			game.Run("load TrainAttack", "wait 0.1", "click Player Vs Player", "click COMMENCER");
			Assert.Contains("hearts 5, bullets 10 of 10", game.Show());

			game.Run("press " + JUMP, "wait 0.3");
			// A jump lifts the rider from y 214 to 311 within 0.3 s, and he is back down within a
			// second.
			Assert.Contains("Rider Jump at (130, 311)", game.Show());
			game.Run("release", "wait 1");
			Assert.Contains("Rider Run at (130, 214)", game.Show());
			game.Run("press " + DUCK, "wait 0.5");
			Assert.Contains("Rider Crouch", game.Show());
			game.Run("release");
			Assert.Contains("Rider Run", game.Show());
			// A press on the rider crouches him; a press 60 px above him then makes him jump.
			game.Run("press " + RIDER, "wait 0.2");
			Assert.Contains("Rider Crouch", game.Show());
			game.Run("press 130 260", "release");
			Assert.Contains("Rider Jump", game.Show());
			game.Run("wait 1");

			// A defender looking out of his window is shot
			ATT_Enemy target = null;
			Ride(game, 12f, true, () =>
			{
				foreach (ATT_Enemy defender in UnityEngine.Object.FindObjectsOfType(typeof(ATT_Enemy)))
					if (Anim(defender).EndsWith("Watch") && defender.GetAnimationIndex() == 1 && defender.GetX() > 60f && defender.GetX() < 1000f) target = defender;
				return target != null;
			});
			game.Run("tap " + (int)target.GetX() + " " + (int)target.GetY(), "wait 0.1");
			// One hit uses one of the ten bullets and takes the defender count from 6 to 5.
			Assert.Equal("Hit", Anim(target));
			Assert.Contains("bullets 9 of 10", game.Show());
			Assert.Contains("ShootEffect anim Touched", game.Show());
			game.Run("wait 0.5");
			Assert.Contains("EnemyCountLabel \"5 / 6\"", game.Show());

			// With every obstacle cleared, all 5 hearts reach the locomotive.
			Ride(game, 15f);
			Assert.Contains("GUI Box: CONGRATULATIONS - YOU WIN !!!", game.Show());
			Assert.Contains("hearts 5,", game.Show());
		}
	}

	// Job 2: an empty gun reloads bullet by bullet, then the rider rides on
	[Fact]
	public void AnEmptyGunReloadsBulletByBullet()
	{
		using (Game game = new Game())
		{
			game.Run("load TrainAttack", "wait 0.1", "click Player Vs Player", "click COMMENCER");
			// Up to 16 shots 0.6 s apart empty the 10 bullets whatever the gun's cooldown.
			for (int i = 0; i < 16 && Train().GetBulletCount() > 0; i++) game.Run("wait 0.6", "tap 700 500");
			Assert.Equal(0, Train().GetBulletCount());
			// Reload starts by itself at about 0.2 s a bullet, so 2 s more covers the 8 left.
			for (int i = 0; i < 40 && !game.Show().Contains("Rider Reload"); i++) game.Run("wait 0.03");
			Assert.Equal(1, Train().GetBulletCount());
			game.Run("wait 0.2");
			Assert.Equal(2, Train().GetBulletCount());
			game.Run("wait 2");
			Assert.Contains("bullets 10 of 10", game.Show());
			Assert.DoesNotContain("Rider Reload", game.Show());
		}
	}

	// Job 3: the computer's defenders jump out of windows and off roofs; the player's, where he presses an arrow
	// (with the mouse, or its key when a second player defends); the computer's rider avoids and shoots
	[Fact]
	public void DefendersJumpByTheComputerOrByThePlayersArrowsAndTheComputersRiderAnswers()
	{
		using (Game game = new Game())
		{
			// With no role clicked, the computer defends, so its jumps show up.
			game.Run("load TrainAttack", "wait 0.1", "click COMMENCER");
			bool bWindowJump = false, bRoofJump = false;
			Ride(game, 14f, true, () =>
			{
				foreach (ATT_Enemy defender in UnityEngine.Object.FindObjectsOfType(typeof(ATT_Enemy)))
				{
					bWindowJump |= Anim(defender) == "JumpOut";
					bRoofJump |= Anim(defender) == "RoofJump";
				}
				return bRoofJump;
			});
			// The ride stops at the first roof jump, and a window jump must have been seen by
			// then.
			Assert.True(bWindowJump && bRoofJump);

			// The player defends: an arrow over each window on screen; the one pressed sends a defender from it
			game.Run("load TrainAttack", "wait 0.1", "click Player is Defender", "click COMMENCER", "wait 1");
			Assert.Contains("Attacker North (computer), defender South (player)", game.Show());
			Assert.DoesNotContain("JumpOut", game.Show());
			bool bShot = false, bAvoided = false;
			for (float fEnd = Time.time + 24f; Time.time < fEnd && !(bShot && bAvoided); game.Run("wait 0.1"))
			{
				GameObject arrow = GameObject.Find("Arrow(Clone)");
				// Pressing only while no defender is jumping from a window lets each press be told
				// apart.
				if (arrow != null && !bShot && !game.Show().Contains("Defender at a window: Jump"))
				{
					// Adding 512 and 384 turns a world position centred on the screen into pixels
					// of the 1024x768 screen.
					game.Run("press " + (int)(arrow.transform.position.x + 512f) + " " + (int)(arrow.transform.position.y + 384f));
					Assert.Contains("Defender at a window: JumpOut", game.Show());
					game.Run("release");
				}
				bShot |= game.Show().Contains("ShootEffect anim");
				// The computer's rider counts as answering once he jumps or crouches.
				bAvoided |= game.Show().Contains("Rider Jump") || game.Show().Contains("Rider Crouch");
			}
			Assert.True(bShot && bAvoided, bShot + " " + bAvoided);

			// A second player defends with the keys written on the arrows
			game.Run("load TrainAttack", "wait 0.1", "click Player Vs Player", "click COMMENCER", "wait 1");
			string sKey = GameObject.Find("ArrowKey").GetComponent<SpriteText>().Text;
			Assert.DoesNotContain("JumpOut", game.Show());
			// The arrow shows its own key: "fireN" maps to the key FireN, and a direction such as
			// "up" to UpArrow.
			game.Run("key " + (sKey.StartsWith("fire") ? "Fire" + sKey.Substring(4) : char.ToUpper(sKey[0]) + sKey.Substring(1) + "Arrow"));
			Assert.Contains("Defender at a window: JumpOut", game.Show());
		}
	}

	// The arrow furthest right, with defenders at windows to its left, sends out the defender at its own window
	[Fact]
	public void AnArrowSendsOutTheDefenderAtItsWindow()
	{
		using (Game game = new Game())
		{
			game.Run("load TrainAttack", "wait 0.1", "click Player is Defender", "click COMMENCER", "wait 1");
			float fArrowX = -9999f, fArrowY = 0f;
			foreach (UIActionBtn arrow in UnityEngine.Object.FindObjectsOfType(typeof(UIActionBtn)))
				if (arrow.name == "Arrow(Clone)" && arrow.transform.position.x + 512f > fArrowX)
				{
					fArrowX = arrow.transform.position.x + 512f;
					fArrowY = arrow.transform.position.y + 384f;
				}
			ATT_Enemy nearest = null;
			foreach (ATT_Enemy defender in UnityEngine.Object.FindObjectsOfType(typeof(ATT_Enemy)))
				if (nearest == null || Mathf.Abs(defender.GetX() - fArrowX) < Mathf.Abs(nearest.GetX() - fArrowX))
					nearest = defender;
			// The rightmost arrow must sit well on screen and within 20 px of a defender, or the
			// press below would test nothing.
			Assert.True(fArrowX > 700f && Mathf.Abs(nearest.GetX() - fArrowX) < 20f, fArrowX + " " + nearest.GetX());
			game.Run("press " + (int)fArrowX + " " + (int)fArrowY, "release");
			Assert.Equal("JumpOut", Anim(nearest));
		}
	}

	// Job 4: pause stops the ride; obstacles cost hearts; the rider wins at the locomotive
	[Fact]
	public void PauseStopsTheRideObstaclesCostHeartsAndTheLocomotiveWins()
	{
		using (Game game = new Game())
		{
			game.Run("load TrainAttack", "wait 0.1", "click COMMENCER", "wait 0.5", "click PauseButton");
			Assert.Contains("GUI Button: CONTINUE", game.Show());
			float x = LocomotiveX();
			game.Run("wait 1");
			Assert.Equal(x, LocomotiveX());
			game.Run("click CONTINUE", "wait 0.5");
			Assert.True(LocomotiveX() < x - 100f);

			// He does not avoid the obstacle: it costs one heart, then he rides on to the locomotive
			ATT_Player rider = (ATT_Player)UnityEngine.Object.FindObjectOfType(typeof(ATT_Player));
			// With nothing avoided, ride until the obstacle passes x 500, then one more second
			// lets it hit.
			Ride(game, 12f, false, () => Obstacle().IsActivated() && Obstacle().GetX() < 500f);
			int nHearts = rider.GetHeartLifeCount();
			Ride(game, 1f, false);
			Assert.Equal(nHearts - 1, rider.GetHeartLifeCount());
			// Exactly one heart is lost, and one heart icon shows empty.
			Assert.Contains("HeartLife(Clone) anim Empty", game.Show());
			Ride(game, 15f);
			Assert.Contains("GUI Box: CONGRATULATIONS - YOU WIN !!!", game.Show());
			// TR_Att_Complete means the attacker reached the locomotive, which then stands left of
			// the screen's middle at 512.
			Assert.Equal(TrainResult.TR_Att_Complete, GameSingleton.Instance.gameContext.m_TrainInfo.Tr);
			Assert.True(LocomotiveX() < 512f);
		}
	}

	// The end once reached stays: a rock already on its way when the rider reaches the locomotive does not hurt him
	[Fact]
	public void ARideWonStaysWon()
	{
		using (Game game = new Game())
		{
			game.Run("load TrainAttack", "wait 0.1", "click Player Vs Player", "click COMMENCER");
			// Stop once the locomotive is at x 700, then throw a rock from 1000, too late to
			// matter.
			Ride(game, 25f, true, () => LocomotiveX() < 700f);
			Obstacle().Launch(ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_0, 1000f);
			game.Run("wait 3");
			Assert.Contains("GUI Box: CONGRATULATIONS - YOU WIN !!!", game.Show());
			Assert.Contains("hearts 5,", game.Show());
			Assert.Equal(TrainResult.TR_Att_Complete, GameSingleton.Instance.gameContext.m_TrainInfo.Tr);
		}
	}

	// The computer's rider jumps the cracks on his way, at the train's speed
	[Fact]
	public void TheComputersRiderJumpsTheCracks()
	{
		using (Game game = new Game())
		{
			game.Run("load TrainAttack", "wait 0.1", "click Player is Defender", "click COMMENCER");
			ATT_Player rider = (ATT_Player)UnityEngine.Object.FindObjectOfType(typeof(ATT_Player));
			int nHearts = rider.GetHeartLifeCount(), nJumps = 0;
			for (int i = 0; i < 3; i++)
			{
				// Wait up to 8 s for the last obstacle to clear, then launch a crack from far
				// right at 2048.
				for (float fEnd = Time.time + 8f; Obstacle().IsActivated() && Time.time < fEnd; ) game.Run("wait 0.1");
				Obstacle().Launch(ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0, 2048f);
				// A jump is counted on each switch into Jump; HitFall or the obstacle's end stops
				// the watch.
				for (bool bJumping = false; Obstacle().IsActivated() && Anim(rider) != "HitFall"; game.Run("wait 0.03"))
				{
					if (!bJumping && Anim(rider) == "Jump") nJumps++;
					bJumping = Anim(rider) == "Jump";
				}
			}
			Assert.Equal(3, nJumps);
			Assert.Equal(nHearts, rider.GetHeartLifeCount());
			Assert.DoesNotContain("YOU LOSE", game.Show());
		}
	}

	// Job 4: a crack that the rider does not jump ends the ride: the hearts are gone, he loses
	[Fact]
	public void ACrackNotJumpedEndsTheRide()
	{
		using (Game game = new Game())
		{
			game.Run("load TrainAttack", "wait 0.1", "click COMMENCER");
			Obstacle().Launch(ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0, 300f);
			game.Run("wait 1.5");
			string screen = game.Show();
			Assert.Contains("Rider HitFall", screen);
			Assert.Contains("hearts 4,", screen);
			// The count still reads 4 but no heart icon stays full: one crack ends the ride at
			// once.
			Assert.DoesNotContain("HeartLife(Clone) anim Full", screen);
			Assert.Contains("GUI Box: GAME OVER - YOU LOSE !!!", screen);
		}
	}

	// Job 5 (and the pause of job 4): from the map, pause continues or quits (a defeat); the end popup returns to Map,
	// which hands the train's gold to its owner or to the raiders
	[Fact]
	public void TheEndPopupReturnsToMapWithTheResultLeftInTheGameContext()
	{
		// A strong South against a weak North
		Action<MapInfo> campaign = mi => { SouthAgainstStrongNorth(mi); mi.NorthDifficulty = GameDifficulty.GDiff_Easy; mi.SouthDifficulty = GameDifficulty.GDiff_Hard; };
		// This campaign gives the South 5 hearts where SouthAgainstStrongNorth alone gives 4.
		using (Game game = FromMap(ARMY_SIDE.AS_South, campaign))
		{
			GameContext context = GameSingleton.Instance.gameContext;
			// A pause during a ride from the map shows the help panel's OK and Quit, and its OK
			// resumes the train.
			game.Run("click HelpOkButton", "wait 0.5", "click PauseButton");
			Assert.Contains("HelpQuitButton [button]", game.Show());
			float x = LocomotiveX();
			game.Run("click HelpOkButton", "wait 0.5");
			Assert.True(LocomotiveX() < x - 100f);
			// Quitting as attacker is a defeat: the train gets away and its 3 bags go to the
			// North.
			game.Run("click PauseButton", "click HelpQuitButton", "wait 0.1");
			Assert.Contains("InfoText \"Defeat! / The train got away.\"", game.Show());
			Assert.Equal(TrainResult.TR_Att_Defeat, context.m_TrainInfo.Tr);
			game.Run("click InfoOkButton", "wait 0.1");
			Assert.Equal("Map", game.Scene);
			Assert.Equal(SceneFrom.From_Train, context.m_FromScene);
			Assert.True(game.WaitFor("TransitionText \"The Northerners collect 3 bags of gold!\"", 8f), game.Show());
		}
		using (Game game = FromMap(ARMY_SIDE.AS_South, campaign))
		{
			GameContext context = GameSingleton.Instance.gameContext;
			// The up arrow key jumps as the button does.
			game.Run("click HelpOkButton", "key UpArrow");
			Assert.Contains("Rider Jump", game.Show());
			Ride(game, 20f, true, () => GameObject.Find("InfoText") != null);
			game.Run("wait 0.1");
			Assert.Contains("InfoText \"Victory! / The train and its gold are yours.\"", game.Show());
			game.Run("click InfoOkButton", "wait 0.1");
			Assert.Equal(SceneFrom.From_Train, context.m_FromScene);
			Assert.Equal(TrainResult.TR_Att_Complete, context.m_TrainInfo.Tr);
			Assert.Equal(ARMY_SIDE.AS_South, context.m_TrainInfo.AttackerSide);
			// A won attack adds one to the train attack count.
			Assert.Equal(1, GameSingleton.Instance.saveData.m_AchievementInfo.nTrainAttackCount);
			Assert.True(game.WaitFor("TransitionText \"The Southerners collect 3 bags of gold!\"", 8f), game.Show());
		}
	}

	// Quit is the human's defeat on either side: the defender who quits from the pause loses his train
	[Fact]
	public void TheDefenderWhoQuitsLosesTheTrain()
	{
		using (Game game = FromMap(ARMY_SIDE.AS_North, mi => { SouthAgainstStrongNorth(mi); mi.nShowHelpMask = 0; }))
		{
			game.Run("wait 0.5", "click PauseButton", "click HelpQuitButton", "wait 3.1");
			Assert.Contains("InfoText \"Defeat! / The train has been robbed.\"", game.Show());
			// The human defender quit, so the attacker's complete result stands, and the player's
			// attack count stays 0.
			Assert.Equal(TrainResult.TR_Att_Complete, GameSingleton.Instance.gameContext.m_TrainInfo.Tr);
			Assert.Equal(0, GameSingleton.Instance.saveData.m_AchievementInfo.nTrainAttackCount);
		}
	}

	// The pause pressed while the opening help shows: its OK starts the ride, as the help's own OK does
	[Fact]
	public void ThePausePressedUnderTheOpeningHelpStartsTheRideOnItsOk()
	{
		using (Game game = FromMap(ARMY_SIDE.AS_South, SouthAgainstStrongNorth))
		{
			float x = LocomotiveX();
			game.Run("click PauseButton", "click HelpOkButton", "wait 1");
			Assert.DoesNotContain("HelpOkButton", game.Show());
			Assert.True(LocomotiveX() < x - 300f);
		}
	}

	// Job 6: the scene loaded directly opens the debug panel: start screen, difficulties, roles, tuning, battle mode
	[Fact]
	public void ALoadedSceneOpensTheDebugPanel()
	{
		using (Game game = new Game())
		{
			game.Run("load TrainAttack", "wait 0.1");
			string screen = game.Show();
			Assert.Contains("GUI Box: === ATTAQUE DU TRAIN ===", screen);
			Assert.Contains("GUI Grid: Player is Defender | Player is Attacker (1)", screen);
			Assert.Contains("GUI Grid: Attacker South | Attacker North (1)", screen);
			// Continuing from the pause before the start goes back to the panel, which still
			// offers COMMENCER.
			game.Run("click PauseButton", "click CONTINUE", "wait 0.5");
			Assert.Contains("GUI Button: COMMENCER", game.Show());
			game.Run("click Attacker South");
			Assert.Contains("SouthRiderBody", game.Show());
			Assert.Contains("Attacker South (player), defender North (computer)", game.Show());

			game.Run("click DIFFICULTES ( Player Easy / Enemy Easy )", "click Player Hard", "click Enemy Normal", "click APPLY");
			Assert.Contains("GUI Button: DIFFICULTES ( Player Hard / Enemy Normal )", game.Show());
			// Player Hard gives 3 hearts.
			Assert.Contains("hearts 3,", game.Show());
			game.Run("click DIFFICULTES ( Player Hard / Enemy Normal )", "click PARAMETRES");
			screen = game.Show();
			Assert.Contains("GUI Box: Heart Lifes :\n  GUI Slider: Heart Lifes 3 from", screen);
			Assert.Contains("GUI Box: Wagon Count :\n  GUI Slider: Wagon Count 6 from", screen);
			Assert.Contains("GUI Box: Obstacle Time Min - Max :", screen);
			game.Run("click PLAY WITH DEFAULT VALUES", "wait 0.5", "click PauseButton");
			Assert.Contains("GUI Button: PLAY WITH CUSTOM VALUES", game.Show());
			// Player Vs Player after the defender's role plays the attacker's values
			game.Run("click CANCEL", "click CANCEL", "click Player is Defender", "click Player Vs Player");
			Assert.Contains("Attacker South (player), defender North (player)", game.Show());
			Assert.Contains("hearts 3,", game.Show());
			Assert.Contains("EnemyCountLabel \"10 / 10\"", game.Show());
			game.Run("click COMMENCER", "wait 1", "click PauseButton");
			float x = LocomotiveX();
			game.Run("click RESTART", "wait 0.1");
			// Restart puts the train back at its start, further right than where it was paused.
			Assert.True(LocomotiveX() > x);
			Assert.DoesNotContain("GUI Button: COMMENCER", game.Show());
			// Quit goes back to the debug panel rather than leaving the scene.
			game.Run("click PauseButton", "click QUIT");
			Assert.Contains("GUI Button: COMMENCER", game.Show());
			game.Run("click MODE BATTLE");
			Assert.Equal("Battle", game.Scene);
		}
	}
}

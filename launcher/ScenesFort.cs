// The Fort Capture mini-game (CAP_Engine): the shooter behind his shield at the bottom of the screen,
// the enemies behind the fort's hiding places, the hide button and its gauge, the pause button; its
// templates (prefabs the scene refers to) and its part of `show`. Art is blank placeholders.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	static GameObject s_FortHeart, s_FortBullet, s_FortEnemyCount;
	static GameObject[] s_FortShooters, s_FortSoldiers, s_FortPlaces;

	// The hiding places along the fort, from the screen's centre (their sprite's offset, as CAP_HidingPlace reads it)
	static readonly float[,] FORT_PLACES = { { -380, -60 }, { -250, 40 }, { -130, -120 }, { 0, 60 }, { 130, -120 }, { 250, 40 }, { 380, -60 } };

	static void RegisterFortPrefabs()
	{
		s_FortHeart = Sprite<PackedSprite>("Heart", null, 0f, 0f).gameObject;
		s_FortBullet = Sprite<PackedSprite>("Bullet", null, 470f, -340f).gameObject;
		s_FortEnemyCount = Sprite<PackedSprite>("EnemyCount", null, 330f, 340f).gameObject;
		Text("EnemyCountText", s_FortEnemyCount, 50f, 0f, "");
		string[] shooter = { "Idle", "Attack", "Hide", "Show", "Reload", "ReloadBegin", "ReloadEnd", "Hit", "Win", "Lose" };
		string[] soldier = { "Idle", "Watch", "Attack", "Hide", "Show", "Hit" };
		s_FortShooters = new GameObject[] { Animated("NorthShooter", shooter), Animated("SouthShooter", shooter) };
		s_FortSoldiers = new GameObject[] { Animated("NorthSoldier", soldier), Animated("SouthSoldier", soldier) };
		s_FortPlaces = new GameObject[FORT_PLACES.GetLength(0)];
		for (int i = 0; i < s_FortPlaces.Length; i++)
		{
			PackedSprite place = Sprite<PackedSprite>("HidingPlace" + i, null, 0f, 0f);
			place.offset = new Vector3(FORT_PLACES[i, 0], FORT_PLACES[i, 1], 0f);
			s_FortPlaces[i] = place.gameObject;
			place.gameObject.AddComponent<CAP_HidingPlace>();
		}
	}

	// A SuperSprite whose each animation plays the animation of that name on its one blank sprite
	static GameObject Animated(string name, string[] anims)
	{
		SuperSprite ss = Character(name, 0f, 0f);
		foreach (string sAnim in anims) Anim(ss, sAnim, 1, 4, 10f, 0);
		return ss.gameObject;
	}

	// FortCapture: a direct load opens Engine's debug panel; a launch from the map turns it off
	static void FortCapture()
	{
		Camera cam = MainCamera();
		CAP_Engine engine = Obj("FortEngine", null, 0f, 0f).AddComponent<CAP_Engine>();
		engine.m_bIsInDebug = true;
		engine.m_MainCamera = cam;
		engine.m_heartLifeTemplate = s_FortHeart;
		engine.m_bulletTemplate = s_FortBullet;
		engine.m_enemyCountTemplate = s_FortEnemyCount;
		engine.m_playerTemplates = s_FortShooters;
		engine.m_enemyTemplates = s_FortSoldiers;
		engine.m_hidingPlaceTemplates = s_FortPlaces;
		engine.m_audioArray = Array.ConvertAll(Enum.GetNames(typeof(CAP_Engine.GAME_SOUNDS)), Clip);
		engine.m_audioSrc = engine.gameObject.AddComponent<AudioSource>();
		engine.m_flagSprites = Sprite<PackedSprite>("FortFlag", null, 0f, 250f);
		engine.m_shootSprites = Sprite<PackedSprite>("ShotSprite", null, 0f, 0f);
		engine.m_hideButton = Button<UIButton>("HideButton", null, -420f, -320f, null, null, null);
		engine.m_gaugeSlider = Button<UISlider>("HideGauge", null, -420f, -250f, null, null, null);
		engine.m_gaugeSlider.defaultValue = 1f;
		Button<UIButton>("PauseButton", null, 470f, 340f, engine, "OnPause", null);
		Cursors(engine);
		// The fort's background (its art for the human attacker or defender), the moving clouds, the wall work's sound
		engine.m_bkgSprite = Sprite<Sprite>("FortBackground", null, 0f, 0f);
		engine.m_bkgMaterialArray = new Material[] { new Material(), new Material() };
		Sprite sky = Sprite<Sprite>("FortSky", null, 0f, 300f);
		engine.m_skyAnimateBkg = sky.gameObject.AddComponent<AnimateBkg>();
		engine.m_skyAnimateBkg.m_sprite = sky;
		engine.m_skyAnimateBkg.m_v2OffsetBySecond = new Vector2(-15f, 0f);
		engine.m_loopAudioSrc = Sound(engine, "WallWorkSound");
	}

	// The fort's part of `show`: the sides, the shooter, the enemies by hiding place (points in screen pixels, as `tap` takes them)
	static string ShowFort()
	{
		CAP_Engine engine = (CAP_Engine)UnityEngine.Object.FindObjectOfType(typeof(CAP_Engine));
		CAP_PlayerActions actions = engine != null ? (CAP_PlayerActions)Member(engine, "m_playerActions") : null;
		if (actions == null) return "";
		CultureInfo inv = CultureInfo.InvariantCulture;
		StringBuilder sb = new StringBuilder();
		bool bNorth = (bool)Member(engine, "IsHumanPlayerInNorthArmy");
		sb.AppendFormat("  Fort: {0} attacks; the human is the {1}; Player {2}, Enemy {3}; {4}\n", engine.m_bIsAttackerInNorthArmy ? "North" : "South",
			engine.m_bIsAttackerHumanPlayer ? "attacker" : "defender", Member(engine, "m_nPlayerDifficulty"), Member(engine, "m_nEnemyDifficulty"), Member(engine, "m_nState"));
		CAP_Player player = (CAP_Player)Member(actions, "m_player");
		sb.AppendFormat(inv, "  Shooter ({0}): {1} ({2}), bullets {3}/{4}, gauge {5:0.00}, hearts {6}/{7}, a shot every {8:0.00} s\n", bNorth ? "North" : "South",
			actions.IsHidden() ? "hidden" : "shown", Member(actions, "m_action"), engine.GetBulletCount(), Member(engine, "m_nBulletCountToInstanciate"),
			Member(actions, "m_fHideGaugeValue"), player.GetHeartLifeCount(), Member(engine, "m_nHeartLifeCountToInstanciate"), Member(player, "m_fShootDelay"));
		CAP_EnemyActions[] enemies = (CAP_EnemyActions[])Member(Member(engine, "m_enemyActions"), "m_actionArray") ?? new CAP_EnemyActions[0];
		sb.AppendFormat(inv, "  Enemies: {0}/{1} standing, delays x{2:0.00}\n", Member(engine, "m_nEnemyCount"), enemies.Length, CAP_Engine.s_fEnemyPercentDelay);
		for (int p = 0; p < engine.GetHidingPlaceCount(); p++)
		{
			CAP_HidingPlace place = engine.GetHidingPlace(p);
			string sFront = "empty";
			int nWaiting = 0;
			for (int i = 0; i < enemies.Length; i++)
			{
				CAP_Enemy enemy = enemies[i].m_enemy;
				if (enemy == null || enemy.IsDead() || enemy.GetNumHidingPlace() != p) continue;
				if (enemy.m_nRankInPlace == 0) sFront = "enemy " + i + " " + enemies[i].m_action;
				else nWaiting++;
			}
			sb.AppendFormat(inv, "  Place {0} at ({1:0}, {2:0}): {3}{4}\n", p, place.GetX(), place.GetY(), sFront, nWaiting > 0 ? ", " + nWaiting + " waiting" : "");
		}
		return sb.ToString();
	}
}

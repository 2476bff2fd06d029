// The Train Attack scene, built as its scene file held it: ATT_Engine with its templates (prefabs),
// the scrolling layers, the jump, duck and pause buttons. Art is blank placeholders.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	/// <summary>
	/// Builds the ride directly. The engine starts in debug mode with the North attacking, then
	/// gets its sounds, layers, buttons and cursors. Inside the assets block it gets its templates,
	/// and last it registers ShowTrain for show.
	/// </summary>
	static void TrainAttack()
	{
		Camera cam = MainCamera();
		ATT_Engine engine = Obj("ATT_Engine", null, 0f, 0f).AddComponent<ATT_Engine>();
		engine.m_MainCamera = cam;
		engine.m_bIsInDebug = true;
		engine.m_bIsAttackerInNorthArmy = true;
		// There is one clip per GAME_SOUNDS name, so the array follows the enum's order.
		engine.m_audioArray = Array.ConvertAll(Enum.GetNames(typeof(ATT_Engine.GAME_SOUNDS)), Clip);
		engine.m_audioSrc = engine.gameObject.AddComponent<AudioSource>();

		// Scrolling layers, far to near: the third one moves at the rider's speed
		string[] layers = { "Sky", "Hills", "Ground" };
		// Speeds are in pixels per second: the sky moves at 40, the hills at 250 and the ground at
		// 1000.
		float[] speeds = { 40f, 250f, 1000f };
		engine.m_animateBkgArray = new AnimateBkg[layers.Length];
		for (int i = 0; i < layers.Length; i++)
		{
			// Layers are stacked 220 pixels apart going down: the sky at y 200, the hills at -20
			// and the ground at -240, each 1024 by 260.
			Sprite sprite = Sprite<Sprite>(layers[i], null, 0f, 200f - i * 220f);
			sprite.SetSize(1024f, 260f);
			AnimateBkg layer = sprite.gameObject.AddComponent<AnimateBkg>();
			layer.m_sprite = sprite;
			layer.m_v2OffsetBySecond = new Vector2(speeds[i], 0f);
			engine.m_animateBkgArray[i] = layer;
		}

		engine.m_shootSprites = Sprite<PackedSprite>("ShootEffect", null, 0f, 0f);
		engine.m_jumpBtn = Button<UIButton>("JumpButton", null, 440f, -320f, null, null, null);
		engine.m_bendDownBtn = Button<UIButton>("DuckButton", null, 340f, -320f, null, null, null);
		Button<UIButton>("PauseButton", null, 470f, 340f, engine, "OnPause", null);
		Cursors(engine);

		// The warning before an obstacle, the progress bar's train and rider, the locomotive's smoke, the ride's sounds
		engine.m_warningObj = Obj("Warning", null, 0f, 0f);
		engine.m_warningBkgSprite = Sprite<PackedSprite>("WarningBkg", engine.m_warningObj, 0f, 0f);
		engine.m_warningSprite = Sprite<PackedSprite>("WarningSign", engine.m_warningObj, 0f, 0f);
		engine.m_miniTrainObj = Sprite<PackedSprite>("MiniTrain", null, 200f, 340f).gameObject;
		// The mini rider has the North's image first and the South's second.
		engine.m_miniPlayerSprites = Anims(Sprite<PackedSprite>("MiniRider", null, -150f, 340f), "MiniHero_N", "MiniHero_S");
		engine.m_smokeChimneySprites = Character("SmokeChimney", 0f, 0f);
		engine.m_smokeWheelsSprites = Character("SmokeWheels", 0f, 0f);
		// Each looping sound gets its own object and AudioSource, so these sounds can play at the
		// same time.
		engine.m_runAudioSrc = Sound(engine, "RunSound");
		engine.m_locoAudioSrc = Sound(engine, "LocoSound");
		engine.m_windAudioSrc = Sound(engine, "WindSound");
		engine.m_wheelAudioSrc = Sound(engine, "WheelSound");
		engine.m_hornAudioSrc = Sound(engine, "HornSound");

		// The engine's templates are made inside this block, apart from the scene objects above.
		using (UnityEngine.Engine.BuildingAssets())
		{
			engine.m_wheelTemplates = new GameObject[] { Sprite<PackedSprite>("LocoWheel", null, 0f, 0f).gameObject, Sprite<PackedSprite>("WagonWheel", null, 0f, 0f).gameObject };
			engine.m_machinistPrefab = Animated("Machinist", new string[] { "HandsUp" });
			engine.m_heartLifeTemplate = Sprite<PackedSprite>("HeartLife", null, 0f, 0f).gameObject;
			engine.m_bulletTemplate = Sprite<PackedSprite>("Bullet", null, 480f, 270f).gameObject;
			engine.m_enemyCountTemplate = Sprite<PackedSprite>("EnemyCount", null, -440f, 270f).gameObject;
			Text("EnemyCountLabel", engine.m_enemyCountTemplate, 50f, 0f, "");
			engine.m_playerTemplates = new GameObject[] { Rider("NorthRider"), Rider("SouthRider") };
			engine.m_enemyTemplates = new GameObject[] { Defender("NorthDefender"), Defender("SouthDefender") };
			// The locomotive has no places, a Wagon has four Window children and a RoofWagon has
			// four Roof children.
			engine.m_wagonTemplates = new GameObject[] { Wagon("Locomotive", null), Wagon("Wagon", "Window"), Wagon("RoofWagon", "Roof") };

			SuperSprite obstacle = Character("Obstacle", 0f, 0f);
			// A single obstacle template carries seven obstacle kinds, one animation each.
			foreach (string name in new string[] { "Rock_0", "Rock_1", "Rock_2", "Tree_0", "Tree_1", "Tree_2", "Crack_0" }) Anim(obstacle, name, 1, 4, 10f, -1);
			engine.m_obstaclesTemplate = obstacle.gameObject;
			engine.m_nObstacleCountToInstanciate = 1;

			UIActionBtn arrow = Button<UIActionBtn>("Arrow", null, 0f, 0f, null, null, null);
			Text("ArrowKey", arrow.gameObject, 0f, 40f, "");
			engine.m_arrowTemplate = arrow.gameObject;
			engine.m_nArrowCount = 5;
		}
		// The indexer adds or replaces the entry, so building the scene again does not throw.
		ShowParts["TrainAttack"] = ShowTrain;
	}

	// A looping sound of the scene, on an object of its own
	static AudioSource Sound(MonoBehaviour owner, string name)
	{
		// The child object is named after the clip it loads. Looping is set here, but nothing here
		// starts playback.
		AudioSource source = Obj(name, owner.gameObject, 0f, 0f).AddComponent<AudioSource>();
		source.clip = Clip(name);
		source.loop = true;
		return source;
	}

	// The mini-games' mouse cursors over an enemy and over nothing
	static void Cursors(Engine engine)
	{
		// These are blank 32 by 32 textures, one for each cursor.
		engine.m_cursorHitTexture = new Texture2D(32, 32);
		engine.m_cursorNopTexture = new Texture2D(32, 32);
	}

	static GameObject Rider(string name)
	{
		// The rider stands at (-382, -170). Five of its animations, the hits and the endings, are
		// ten frames long.
		SuperSprite rider = Character(name, -382f, -170f);
		Anim(rider, "Run", 1, 8, 12f, -1);
		Anim(rider, "Shoot", 1, 6, 30f, 0);
		Anim(rider, "Crouch", 1, 4, 10f, 0);
		Anim(rider, "Jump", 1, 7, 10f, 0);
		foreach (string hit in new string[] { "HitRock", "HitTree", "HitFall", "Win", "Lose" }) Anim(rider, hit, 1, 10, 10f, 0);
		Anim(rider, "Reload", 1, 4, 10f, -1);
		return rider.gameObject;
	}

	static GameObject Defender(string name)
	{
		SuperSprite defender = Character(name, 0f, 0f);
		// The loop makes Idle and Watch for a window, then RoofIdle and RoofWatch for a roof.
		foreach (string place in new string[] { "", "Roof" })
		{
			Anim(defender, place + "Idle", 1, 4, 10f, -1);
			Anim(defender, place + "Watch", 3, 4, 10f, 0);
		}
		Anim(defender, "JumpOut", 2, 2, 10f, 0);
		Anim(defender, "RoofJump", 2, 2, 10f, 0);
		Anim(defender, "JumpAttack", 1, 4, 10f, -1);
		Anim(defender, "Ground", 1, 4, 10f, -1);
		Anim(defender, "Hit", 1, 4, 10f, 0);
		return defender.gameObject;
	}

	// A wagon 1020 wide; its defenders' places are children named Window or Roof
	static GameObject Wagon(string name, string place)
	{
		PackedSprite wagon = Sprite<PackedSprite>(name, null, 0f, -50f);
		wagon.SetSize(ATT_Engine.WAGON_SIZE_X, 220f);
		// With a place name, four children named place1 to place4 go at x -330, -110, 110 and 330,
		// at y 110 for a roof and 20 for a window. A null name makes none, since the test runs
		// before each pass.
		for (int i = 0; place != null && i < 4; i++) Obj(place + (i + 1), wagon.gameObject, -330f + i * 220f, place == "Roof" ? 110f : 20f);
		return wagon.gameObject;
	}

	// The ride: who plays which side, the rider, the train with its defenders, the obstacles, the layers
	static string ShowTrain()
	{
		ATT_Engine engine = UnityEngine.Object.FindObjectOfType(typeof(ATT_Engine)) as ATT_Engine;
		ATT_Player rider = UnityEngine.Object.FindObjectOfType(typeof(ATT_Player)) as ATT_Player;
		if (engine == null || rider == null) return "";
		StringBuilder sb = new StringBuilder();
		// Despite their names, north holds the attacker's side and south holds the defender's.
		string north = engine.m_bIsAttackerInNorthArmy ? "North" : "South", south = engine.m_bIsAttackerInNorthArmy ? "South" : "North";
		sb.Append("  Attacker ").Append(north).Append(engine.m_attackerCtrl == ATT_Engine.GAME_CONTROLLER.GC_AI ? " (computer)" : " (player)")
			.Append(", defender ").Append(south).Append(engine.m_defenderCtrl == ATT_Engine.GAME_CONTROLLER.GC_AI ? " (computer)" : " (player)").Append('\n');
		sb.Append("  Rider ").Append(AnimName(rider)).Append(At(rider.gameObject))
			.Append(", hearts ").Append(rider.GetHeartLifeCount()).Append(", bullets ").Append(engine.GetBulletCount()).Append(" of ").Append(engine.Params.m_nBulletCount).Append('\n');
		// Indexes run from GetWagonCount() down to 0, one more than the count, and the top index
		// is printed as the locomotive. With a count of 3, the lines read Locomotive, then Wagons
		// 3, 2 and 1; a null wagon is skipped.
		for (int i = engine.GetWagonCount(); i >= 0; i--)
		{
			ATT_Wagon wagon = engine.GetWagon(i);
			if (wagon == null) continue;
			int nFree = 0;
			for (int j = 0; j < wagon.GetWindowCount(); j++) if (wagon.GetWindow(j).m_bIsFree) nFree++;
			sb.Append(i == engine.GetWagonCount() ? "  Locomotive" : "  Wagon " + (i + 1)).Append(At(wagon.gameObject));
			// Places read as roof places on a wagon without windows and as windows otherwise; the
			// free ones are counted just above.
			if (wagon.GetWindowCount() > 0) sb.Append(", ").Append(wagon.GetWindowCount()).Append(wagon.IsWagonWithoutWindows() ? " roof places, " : " windows, ").Append(nFree).Append(" free");
			sb.Append('\n');
		}
		foreach (ATT_Enemy defender in UnityEngine.Object.FindObjectsOfType(typeof(ATT_Enemy)))
			sb.Append("  Defender ").Append(defender.IsInWagonWithoutWindows() ? "on a roof: " : "at a window: ").Append(AnimName(defender)).Append(At(defender.gameObject)).Append('\n');
		foreach (ATT_Obstacle obstacle in UnityEngine.Object.FindObjectsOfType(typeof(ATT_Obstacle)))
			if (obstacle.IsActivated()) sb.Append("  Obstacle ").Append(obstacle.GetObstacleType()).Append(At(obstacle.gameObject)).Append('\n');
		sb.Append("  Layers");
		foreach (AnimateBkg layer in engine.m_animateBkgArray)
			sb.Append(string.Format(CultureInfo.InvariantCulture, " {0} {1:0} px/s", layer.name, layer.m_v2OffsetBySecond.x));
		return sb.Append('\n').ToString();
	}

	static string AnimName(Component character)
	{
		SuperSpriteAnim anim = character.GetComponent<SuperSprite>().GetCurAnim();
		// This returns an empty string when no animation is current.
		return anim != null ? anim.name : "";
	}

	static string At(GameObject go)
	{
		// The world position is turned into screen pixels and printed rounded to whole pixels.
		Vector2 pos = Host.ScreenPoint(go.transform.position);
		return string.Format(CultureInfo.InvariantCulture, " at ({0:0}, {1:0})", pos.x, pos.y);
	}
}

// The battle: the Battle scene, the BattleAssetHolder prefab it loads by path (its sprites, sounds,
// river, bridges and props, blank placeholders with the plainest masks), GameConfig's unit values,
// and the battle's part of `show`, read from the game's own objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	// Battle: the camera that holds the battlefield, the background, a HUD for each army,
	// the pause button and the tactical pad of the human side
	static void BattleScene()
	{
		Camera cam = MainCamera();
		Battle battle = Obj("Battle", null, 0f, 0f).AddComponent<Battle>();
		battle.m_MainCamera = cam;
		battle.m_BkgSprite = Sprite<Sprite>("Background", cam.gameObject, 0f, 0f);
		battle.m_BkgSprite.SetSize(1024f, 768f);
		battle.m_BkgSprite.transform.localPosition = new Vector3(0f, 0f, 1500f);
		battle.m_HudLeftSide = BattleHud("HudLeft", cam.gameObject, -300f);
		battle.m_HudRightSide = BattleHud("HudRight", cam.gameObject, 300f);
		battle.m_PauseButton = Button("PauseButton", cam.gameObject, 0f, 350f, null, null, null);
		battle.m_TactPad = Obj("TactPad", cam.gameObject, 0f, 0f);
		Button("Tact_RetreatButton", battle.m_TactPad, -460f, -330f, null, null, null);
	}

	// An army's HUD at the top: the selected regiment's icon, the cannon gauge and the cannonballs left
	static HudInfos BattleHud(string name, GameObject parent, float x)
	{
		GameObject hud = Obj(name, parent, x, 350f);
		HudInfos infos = new HudInfos();
		infos.RegIcon = Sprite<PackedSprite>(name + "RegIcon", hud, 0f, 0f);
		Anims(infos.RegIcon, "Infantry", "Cavalry", "Artillery");
		infos.CanonJaugeObject = Obj(name + "CannonGauge", hud, 60f, 0f);
		infos.CanonJaugeSprite = Sprite<PackedSprite>(name + "CannonGaugeBar", infos.CanonJaugeObject, 0f, 0f);
		infos.CanonJaugeSprite.SetSize(233f, 16f);
		infos.CannonAmmunition = Text(name + "Cannonballs", hud, 60f, -30f, "");
		infos.JaugeSize = 233;
		return infos;
	}

	// A soldier: one animation per UNIT_ANIM; standing and walking loop; the cannon's shot
	// leaves at the fifth frame of its fire (Artillery.OnArtAnimEvent)
	static PackedSprite BattleUnitPrefab(string name, float w, float h)
	{
		string[] names = Enum.GetNames(typeof(UNIT_ANIM));
		PackedSprite ps = Prefab(name, w, h, Array.ConvertAll(names, n => n.Replace("Anim_", "")));
		Array.Resize(ref ps.textureAnimations, (int)UNIT_ANIM.Anim_Count);
		foreach (UNIT_ANIM loop in new UNIT_ANIM[] { UNIT_ANIM.Anim_StandLeft, UNIT_ANIM.Anim_RunUp, UNIT_ANIM.Anim_RunLeft,
			UNIT_ANIM.Anim_RunDown, UNIT_ANIM.Anim_RunRight, UNIT_ANIM.Anim_Charge, UNIT_ANIM.Anim_Brake })
			ps.textureAnimations[(int)loop].loopCycles = -1;
		ps.textureAnimations[(int)UNIT_ANIM.Anim_Fire].frameCount = 6;
		return ps;
	}

	// A prop: intact, then hit by a cannonball; its box stops soldiers and bullets
	static PackedSprite BattlePropPrefab(string name, float w, float h, float boxW, float boxH)
	{
		PackedSprite ps = Prefab(name, w, h, "Intact", "Hit");
		BoxCollider box = ps.gameObject.AddComponent<BoxCollider>();
		box.size = new Vector3(boxW, boxH, 1f);
		box.center = new Vector3(0f, (boxH - h) / 2f, 0f);
		return ps;
	}

	// A mask as plain as the code can test: one colour (black: the water, or a bridge's deck)
	static Texture2D BattleMask(int w, int h, Color colour)
	{
		Texture2D mask = new Texture2D(w, h);
		mask.blankColor = colour;
		return mask;
	}

	// A bridge across the river at a height: its deck (black in the masks of the normal and damaged
	// states, none once broken) and its two gates on the banks
	static Bridge BattleBridgePrefab(string name, float y, bool bBreakable)
	{
		PackedSprite ps = Prefab(name, 640f, 128f, "Normal", "Damaged", "Broken");
		ps.transform.localPosition = new Vector3(0f, y, 0f);
		Bridge bridge = ps.gameObject.AddComponent<Bridge>();
		bridge.m_Ps = ps;
		bridge.m_bIsBreakable = bBreakable;
		bridge.m_texture2DArray = new Texture2D[] { BattleMask(640, 128, Color.black), BattleMask(640, 128, Color.black), BattleMask(640, 128, Color.white) };
		foreach (string gate in new string[] { "LeftGate", "RightGate" })
			Obj(gate, ps.gameObject, gate == "LeftGate" ? -300f : 300f, 0f).AddComponent<SphereCollider>().radius = 24f;
		return bridge;
	}

	static PackedSprite BattleRiverPrefab(string name)
	{
		PackedSprite ps = Prefab(name, 512f, 768f, "Flow");
		ps.gameObject.AddComponent<River>().m_Mask = BattleMask(512, 768, Color.black);
		return ps;
	}

	// The prefabs the battle loads by path, and GameConfig's unit values
	static void RegisterBattlePrefabs()
	{
		BattleAssetHolder holder = new GameObject("BattleAssetHolder").AddComponent<BattleAssetHolder>();
		holder.NorthInfPrefab = BattleUnitPrefab("NorthInf", 24f, 40f);
		holder.SouthInfPrefab = BattleUnitPrefab("SouthInf", 24f, 40f);
		holder.NorthCavPrefab = BattleUnitPrefab("NorthCav", 40f, 40f);
		holder.SouthCavPrefab = BattleUnitPrefab("SouthCav", 40f, 40f);
		holder.NorthArtPrefab = BattleUnitPrefab("NorthArt", 48f, 32f);
		holder.SouthArtPrefab = BattleUnitPrefab("SouthArt", 48f, 32f);
		holder.BattleBullet = Prefab("Bullet", 8f, 4f, "Fly");
		holder.BattleCannonBall = Prefab("CannonBall", 16f, 16f, "Fly");
		holder.BattleCannonBallImpact = Prefab("CannonBallImpact", 24f, 24f, "Aim");
		holder.BattleCrater = Prefab("Crater", 48f, 24f, "Crater1", "Crater2", "Crater3");
		holder.BattleExplosion = Prefab("Explosion", 64f, 64f, "Explosion", "Splash");
		holder.BattlePosition = Prefab("Position", 32f, 32f, "Position", "Target");
		holder.BattleSfxArray = Array.ConvertAll(Enum.GetNames(typeof(BattleSound)), Clip);
		holder.BattleAmbArray = Array.ConvertAll(new string[] { "BattleAmbRiver", "BattleAmbCanyon", "BattleAmbHills", "BattleAmbPlain" }, Clip);
		holder.RiverPrefabArray = new PackedSprite[] { BattleRiverPrefab("River"), BattleRiverPrefab("Torrent") };
		holder.BridgePrefabArray = new Bridge[] { BattleBridgePrefab("WoodBridge", 150f, true), BattleBridgePrefab("StoneBridge", -150f, false) };
		holder.BattlePropsArray = new PackedSprite[] { BattlePropPrefab("Tree", 48f, 64f, 24f, 24f), BattlePropPrefab("Rock", 64f, 48f, 56f, 32f), BattlePropPrefab("Farm", 96f, 80f, 88f, 48f) };
		TransitionPopup transition = Obj("BattleTransition", null, 0f, 200f).AddComponent<TransitionPopup>();
		transition.m_InfoText = Text("BattleTransitionText", transition.gameObject, 0f, 0f, "");
		holder.TransitionPopupPrefab = transition;
		Resources.RegisterPrefab("BattleAssetHolder", holder.gameObject);

		// Infantry, cavalry, artillery: fire rate (s), range, speed, damage, shot offsets, shot speed, ammunition
		GameConfig config = (GameConfig)Resources.Load("GameConfig", typeof(GameConfig));
		config.UnitInfoArray[0] = BattleUnitInfo(1.5f, 320f, 60f, new Vector2(12f, 8f), 640f, -1);
		config.UnitInfoArray[1] = BattleUnitInfo(0.8f, 40f, 100f, new Vector2(20f, 0f), 10f, -1);
		config.UnitInfoArray[2] = BattleUnitInfo(1.0f, 800f, 50f, new Vector2(24f, 6f), 400f, 5);
	}

	static UnitInfo BattleUnitInfo(float fRate, float fRange, float fSpeed, Vector2 vOffset, float fShotSpeed, int nAmmunition)
	{
		UnitInfo info = new UnitInfo(fRate, fRange, fSpeed, vOffset, fShotSpeed, nAmmunition);
		info.vFireOffset2 = vOffset;
		info.fFireDamage = 1f;
		return info;
	}

	static readonly string[] BATTLE_UNIT_NAMES = { "Infantry", "Cavalry", "Artillery" };

	// The battle's part of `show`: each army's regiments, the artillery's gauge and cannonballs,
	// the shots in flight, the craters and the bridges
	static string ShowBattle()
	{
		StringBuilder sb = new StringBuilder();
		Battle battle = (Battle)UnityEngine.Object.FindObjectOfType(typeof(Battle));
		Army[] armies = battle != null ? (Army[])Member(battle, "m_ArmyArray") : null;
		if (armies == null) return "";
		BattleField field = (BattleField)Member(battle, "m_BattleField");
		BattlefieldInfo info = (BattlefieldInfo)Member(field, "m_BFInfo");
		sb.Append("  Battlefield ").Append(info.sBkgName).Append(field.IsaRiver() ? ", a river" : "").Append('\n');
		foreach (Army army in armies)
		{
			if (army == null) continue;
			ArmyRegimentInfo reserve = (ArmyRegimentInfo)Member(army, "m_ArmyReserve");
			sb.Append("  ").Append(army.GetArmySide() == ARMY_SIDE.AS_North ? "North" : "South")
				.Append(army.m_bIsIA ? " (computer, " + GameSingleton.Instance.GetMapInfo().GetDifficulty(army.GetArmySide()) + ")" : " (player)")
				.Append(": ").Append(army.m_Controller != null ? army.m_Controller.GetType().Name : "no controller")
				.Append(string.Format(", reserve {0} infantry, {1} cavalry, {2} artillery\n", reserve.nInf, reserve.nCav, reserve.nArt));
			for (int i = 0; army.GetRegimentById(i) != null; i++)
			{
				Regiment reg = army.GetRegimentById(i);
				Units first = null;
				for (int u = 0; u < reg.GetUnitsCount() && first == null; u++) first = reg.GetUnit(u);
				Vector2 at = first != null ? Host.ScreenPoint(new Vector3(first.GetPosX(), first.GetPosY())) : Vector2.zero;
				sb.Append("    ").Append(army.GetArmySide() == ARMY_SIDE.AS_North ? "North " : "South ").Append(BATTLE_UNIT_NAMES[(int)reg.m_UType])
					.Append(": ").Append(reg.GetSurvivorCount()).Append(" soldiers, formation ").Append(Member(reg, "m_nFormationId"))
					.Append(first != null ? string.Format(CultureInfo.InvariantCulture, ", at ({0:0}, {1:0})", at.x, at.y) : "")
					.Append(reg.GetMoveMode() != RegMoveMode.Move_Normal ? ", " + reg.GetMoveMode().ToString().Substring(5) : "")
					.Append(!army.m_bIsIA && i == army.GetActualRegiment() ? ", selected" : "").Append('\n');
			}
			HudInfos hud = (HudInfos)Member(army, "m_Hud");
			if (hud.CanonJaugeObject.activeInHierarchy)
				sb.Append(string.Format(CultureInfo.InvariantCulture, "    cannon gauge {0:0}%\n", hud.CanonJaugeSprite.transform.localScale.x * 100f));
			if (hud.CannonAmmunition.gameObject.activeInHierarchy)
				sb.Append("    ").Append(hud.CannonAmmunition.Text).Append('\n');
		}
		int nBullets = 0, nBalls = 0, nStrokes = 0;
		foreach (BattleShot shot in ShotContainer.Instance.m_BattleShotArray)
		{
			if (shot.m_Ps == null) nStrokes++;
			else if (shot.m_Infos.armySide == ARMY_SIDE.AS_Neutral) nBalls++;
			else nBullets++;
		}
		sb.Append(string.Format("  Shots in flight: {0} bullets, {1} cannonballs, {2} sabre strokes\n", nBullets, nBalls, nStrokes));
		sb.Append("  Craters: ").Append(((List<PackedSprite>)Member(field, "m_CraterList")).Count).Append('\n');
		Bridge[] bridges = (Bridge[])Member(field, "m_BridgeArray");
		for (int i = 0; bridges != null && i < bridges.Length; i++)
			sb.Append(string.Format(CultureInfo.InvariantCulture, "  Bridge {0} at y {1:0}: {2}\n", i, Host.ScreenPoint(bridges[i].transform.position).y,
				bridges[i].GetState() == BRIDGE_State.BRI_BROKEN ? "broken" : (bridges[i].GetState() == BRIDGE_State.BRI_ENDOMAGED ? "damaged" : "standing")));
		return sb.ToString();
	}
}

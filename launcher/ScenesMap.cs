// The campaign map and the ending screen, built as their scene files would hold them, with the
// prefabs they instantiate (built once, as assets). Art is blank placeholders.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	// The railways drawn on the map art, one spline each, through the states of Map/MapSpec's RAILWAY
	// elements (in their order); the states lie on the map's 5 x 5 grid, 160 x 120 pixels a cell
	static readonly int[][] RAILWAYS = { new[] { 6, 7, 8, 9 }, new[] { 21, 22, 23, 24 }, new[] { 10, 15, 20 }, new[] { 12, 17, 18 } };
	/// <summary>
	/// Ids run row by row over the 5 x 5 grid: the column is nId % 5 and the row is nId / 5, with
	/// the top-left cell at (-384, 240). For example, 7 is column 2, row 1, which gives (-64, 120),
	/// and 24 is column 4, row 4, which gives (256, -240). An id above 24 lands below the grid.
	/// </summary>
	static Vector3 StatePos(int nId) { return new Vector3(-384f + nId % 5 * 160f, 240f - nId / 5 * 120f, 0f); }

	/// <summary>
	/// MapPrefabs builds this once and Map clones it, so MapPrefabs has to run before any call to
	/// Map.
	/// </summary>
	static MapSpec s_MapPrefabs;
	/// <summary>
	/// EndPrefabs builds this once and Ending clones it, so it has to exist before Ending runs.
	/// </summary>
	static MNU_End s_EndPrefabs;

	// The map's MapSpec with its prefabs, as the scene holds it (the scene's part is set in Map())
	static void MapPrefabs()
	{
		// The chained assignment keeps the same new object in the static field and in the local
		// that fills it.
		MapSpec map = s_MapPrefabs = new GameObject("Map").AddComponent<MapSpec>();
		map.NorthArmyPrefab = ArmyPrefab("NorthArmy");
		map.SouthArmyPrefab = ArmyPrefab("SouthArmy");
		// The animation names are given in index order, so here the North's comes first and the
		// South's second.
		map.RenfortArmyPrefab = Prefab("RenfortArmy", 64f, 64f, "North", "South");
		map.ArmyflagPrefab = Prefab("State", 150f, 116f, "North", "South");
		map.TrainPrefab = Prefab("Train", 64f, 32f);
		map.GoldPrefab = Prefab("GoldBag", 24f, 24f);
		map.WeatherPrefab = Prefab("StormCloud", 96f, 64f);
		map.IndianPrefab = Prefab("Indian", 48f, 48f, "Dance", "Rest");
		map.TomahawkPrefab = Prefab("Tomahawk", 32f, 32f, "Fly", "Strike");
		map.MexicanPrefab = Prefab("Mexican", 48f, 48f, "Aim", "Rest");
		map.BombPrefab = Prefab("Bomb", 24f, 24f, "Fly", "Blast");
		map.RenfortPrefab = Prefab("Boat", 96f, 48f, "Sail");
		map.SelectionPrefab = Prefab("Selection", 80f, 24f);

		ArmyInfoPopup info = map.InfoPopupPrefab = Obj("ArmyInfoPopup", null, 420f, 20f).AddComponent<ArmyInfoPopup>();
		info.InfantryText = Text("Infantry", info.gameObject, 0f, 20f, "");
		info.CavalryText = Text("Cavalry", info.gameObject, 0f, 0f, "");
		info.ArtilleryText = Text("Artillery", info.gameObject, 0f, -20f, "");
		info.CountryText = Text("StateName", info.gameObject, 0f, 45f, "");

		// Index 0 of these three arrays is built as the North's row and index 1 as the South's.
		// ShowMap reads them back by casting the index to ARMY_SIDE, so both orders have to agree.
		ArmyGoldPopup gold = map.GoldPopupPrefab = Obj("GoldPopup", null, 420f, 160f).AddComponent<ArmyGoldPopup>();
		gold.GoldTextArray = new SpriteText[2];
		gold.UmbrellaIconArray = new PackedSprite[2];
		gold.IndianIconArray = new PackedSprite[2];
		for (int i = 0; i < 2; i++)
		{
			string side = i == 0 ? "North" : "South";
			// Each side's row sits 40 pixels below the one before: the North's at y 20 and the
			// South's at -20, with its two icons to the right at x 40 and 70.
			gold.GoldTextArray[i] = Text(side + "Gold", gold.gameObject, 0f, 20f - i * 40f, "");
			gold.UmbrellaIconArray[i] = Sprite<PackedSprite>(side + "Umbrella", gold.gameObject, 40f, 20f - i * 40f);
			gold.IndianIconArray[i] = Sprite<PackedSprite>(side + "IndianProtection", gold.gameObject, 70f, 20f - i * 40f);
		}
		gold.ShopOpenOffset = new Vector3(0f, 0f, 0f);

		DatePopup date = map.DatePopupPrefab = Obj("DatePopup", null, 420f, 320f).AddComponent<DatePopup>();
		date.m_StMonth = Text("Month", date.gameObject, 0f, 12f, "");
		date.m_StYear = Text("Year", date.gameObject, 0f, -12f, "");
		date.m_PsFlagTurn = Sprite<PackedSprite>("TurnFlag", date.gameObject, -60f, 0f);
		date.m_DateAnim = Sprite<PackedSprite>("MonthTurning", date.gameObject, 0f, 12f);

		map.ShopPopupPrefab = ShopPopupPrefab();

		TransitionPopup trans = map.TransitionPopupPrefab = Obj("TransitionPopup", null, 0f, 0f).AddComponent<TransitionPopup>();
		trans.m_InfoText = Text("TransitionText", trans.gameObject, 0f, 0f, "");
		trans.m_BoxCollider = trans.gameObject.AddComponent<BoxCollider>();
		trans.m_BoxCollider.size = new Vector3(600f, 80f, 1f);

		MenuPopup menu = map.MenuPopupPrefab = Obj("MenuPopup", null, 0f, 0f).AddComponent<MenuPopup>();
		menu.MenuButtonPrefab = Button("MenuPopupButton", null, 0f, 0f, null, null, "");
		// The quick fights that the menu offers beside continue, options and quit
		Button("QuickBattleButton", menu.gameObject, -150f, -220f, menu, "OnBattle", null);
		Button("QuickFortButton", menu.gameObject, 0f, -220f, menu, "OnFort", null);
		Button("QuickTrainButton", menu.gameObject, 150f, -220f, menu, "OnTrain", null);

		// There is one spline and one highlight per railway, both at the railway's index, so both
		// arrays have to stay as long as RAILWAYS.
		map.m_RWSplineArray = new SplineController[RAILWAYS.Length];
		map.HighLightRailArray = new PackedSprite[RAILWAYS.Length];
		for (int i = 0; i < RAILWAYS.Length; i++)
		{
			SplineController spline = Obj("Railway" + i, map.gameObject, 0f, 0f).AddComponent<SplineController>();
			// Each station becomes a child of the spline at its state's grid position, in the
			// listed order.
			foreach (int nId in RAILWAYS[i])
				Obj("Station" + nId, spline.gameObject, StatePos(nId).x, StatePos(nId).y);
			map.m_RWSplineArray[i] = spline;
			// The highlight goes 30 pixels under the midpoint of the first and last stations only.
			// For railway 0, states 6 and 9 sit at (-224, 120) and (256, 120), so its highlight is
			// at (16, 90). For the bent railway 12, 17, 18, the midpoint of 12 and 18 is (16,
			// -60), which is off the corner at 17.
			Vector3 middle = (StatePos(RAILWAYS[i][0]) + StatePos(RAILWAYS[i][RAILWAYS[i].Length - 1])) * 0.5f;
			map.HighLightRailArray[i] = Sprite<PackedSprite>("RailwayOwned" + i, map.gameObject, middle.x, middle.y - 30f);
		}
		map.m_ScenePlayer = Obj("ScenePlayer", map.gameObject, 0f, 0f).AddComponent<ScenePlayer>();
		// There is one scene template per Sce_Ps name, named with Sce_Ps replaced by Sce_. Entries
		// are found by casting an Sce_Ps value to an index, which hits the right one only while
		// the enum's values run 0, 1, 2 and so on without gaps.
		map.m_ScenePlayer.m_SceArray = Array.ConvertAll(Enum.GetNames(typeof(Sce_Ps)), n => Prefab(n.Replace("Sce_Ps", "Sce_"), 400f, 300f));
		// The fort's flag: 0 the North's, 1 the South's
		Anims(map.m_ScenePlayer.m_SceArray[(int)Sce_Ps.Sce_FortFlag], "North", "South");
		// The clips are loaded by Sce_Sound's names and indexed the same way as the scene
		// templates.
		map.m_ScenePlayer.m_SoundArray = Array.ConvertAll(Enum.GetNames(typeof(Sce_Sound)), Clip);
		map.m_SkipButton = Button("SkipButton", map.gameObject, 420f, -250f, null, null, null);
		map.m_MenuButton = Button("MenuButton", map.gameObject, 420f, -320f, null, null, null);
	}

	// An army on the map: animations 0 normal, 1 death, 2 medium, 3 big, 4 attack; the mark of an army that has played
	static PackedSprite ArmyPrefab(string name)
	{
		PackedSprite army = Prefab(name, 64f, 64f, "Normal", "Death", "Medium", "Big", "Attack");
		// A 16 by 16 child sprite at the army's upper right serves as the mark of an army that has
		// played.
		Sprite<PackedSprite>("PlayedArmy", army.gameObject, 24f, 24f).SetSize(16f, 16f);
		return army;
	}

	// The shop: its button, and a list of one item per bonus that GameConfig sells
	static ShopPopup ShopPopupPrefab()
	{
		ShopPopup shop = Obj("ShopPopup", null, 0f, 0f).AddComponent<ShopPopup>();
		// The collider covers the 300 by 640 panel. The shop button is placed at x 182, beyond the
		// panel's right edge at 150.
		shop.gameObject.AddComponent<BoxCollider>().size = new Vector3(300f, 640f, 1f);
		UIActionBtn button = Button("ShopButton", shop.gameObject, 182f, 0f, shop, "OnshopButtonPress", null);
		ShopBtn sign = shop.gameObject.AddComponent<ShopBtn>();
		sign.Btn = button;
		sign.Ps = Sprite<PackedSprite>("ShopSign", button.gameObject, 0f, 0f);
		shop.ShopList = Obj("ShopList", shop.gameObject, 0f, 300f).AddComponent<UIScrollList>();
		shop.ShopList.viewableArea = new Vector2(300f, 600f);

		UIListItem item = Sprite<UIListItem>("ShopItem", null, 0f, 0f);
		item.SetSize(280f, 100f);
		ShopItem shopItem = item.gameObject.AddComponent<ShopItem>();
		shopItem.m_uiListItem = item;
		string[] names = Enum.GetNames(typeof(ShopItemList));
		// Twelve animations are made with empty names, and the loop below names them.
		shopItem.ShopItemSpritePrefab = Prefab("ShopItemPicture", 64f, 64f, Array.ConvertAll(new string[12], s => ""));
		// Entries 0 to 5 take the first six ShopItemList names with North, and entries 6 to 11
		// take the same six with South, each name losing its first three characters; i = 7 gives
		// names[1] cut by three, plus South. The enum needs at least six names of three or more
		// characters, or the index or Substring throws.
		for (int i = 0; i < 12; i++)
			shopItem.ShopItemSpritePrefab.textureAnimations[i].name = names[i % 6].Substring(3) + (i < 6 ? "North" : "South");
		shopItem.ShopBtnPrefab = ItemButton("BuyButton");
		shopItem.ShopHelpPrefab = ItemButton("ShopHelpButton");
		shopItem.m_PriceValueLabel = Text("Price", item.gameObject, 100f, 0f, "");
		shopItem.m_BonusLabel = Label("BonusName", item.gameObject, 0f, 25f, "");
		// The list item itself becomes the template that the shop's list is filled from.
		shop.ShopItemListPrefab = item.gameObject;
		return shop;
	}

	// A shop item's button: its label is set through the TranslationScript on the button
	static UIActionBtn ItemButton(string name)
	{
		UIActionBtn button = Button(name, null, 0f, 0f, null, null, null);
		button.spriteText = Text(name + "Text", button.gameObject, 0f, 0f, "");
		button.gameObject.AddComponent<TranslationScript>();
		return button;
	}

	static void Map()
	{
		Camera cam = MainCamera();
		// The background hangs under the camera at 1024 by 768; the map itself is a clone of the
		// prefab that MapPrefabs built.
		Sprite<Sprite>("BackGround", cam.gameObject, 0f, 0f).SetSize(1024f, 768f);
		MapSpec map = (MapSpec)UnityEngine.Object.Instantiate(s_MapPrefabs);
		// The clone's name is set back to Map, because Instantiate gives a copy a Clone suffix.
		map.name = "Map";
		// Only the clone gets the camera, both on the map and on its scene player; the prefab
		// keeps none.
		map.MainCamera = map.m_ScenePlayer.m_MainCamera = cam;
	}

	// The ending's MNU_End with its prefabs: the troops of a victory, the loser and the birds of a defeat
	static void EndPrefabs()
	{
		MNU_End end = s_EndPrefabs = new GameObject("Ending").AddComponent<MNU_End>();
		end.BirdSprite = Prefab("Bird", 32f, 32f, "Up", "Down");
		end.NorthLoser = LoserPrefab("NorthLoser");
		end.SouthLoser = LoserPrefab("SouthLoser");
		// The troops' heights are -300 for the foreground infantry, -250 for the cavalry and -180
		// for the background infantry.
		end.NorthCav = Troop("NorthCavalry", -250f, "Ride");
		end.NorthInfFg = Troop("NorthInfantry", -300f, "March");
		end.NorthInfBkg = Troop("NorthInfantryBack", -180f, "March");
		end.SouthCav = Troop("SouthCavalry", -250f, "Ride");
		end.SouthInfFg = Troop("SouthInfantry", -300f, "March");
		end.SouthInfBkg = Troop("SouthInfantryBack", -180f, "March");
		end.BkgSprite = Sprite<Sprite>("EndBackground", end.gameObject, 0f, 0f);
		end.BkgSprite.SetSize(1024f, 768f);
		end.FgSprite = Sprite<Sprite>("EndForeground", end.gameObject, 0f, -200f);
		end.ST_Title = Text("EndTitle", end.gameObject, 0f, 300f, "");
		end.SkipButton = Button("SkipButton", end.gameObject, 420f, -320f, null, null, null);
	}

	// A row of marching troops: the ending moves it across the screen at its height
	static PackedSprite Troop(string name, float y, string anim)
	{
		PackedSprite troop = Prefab(name, 64f, 64f, anim);
		// Only the height is set here, and x is left at 0.
		troop.transform.localPosition = new Vector3(0f, y, 0f);
		return troop;
	}

	static SuperSprite LoserPrefab(string name)
	{
		SuperSprite loser = Character(name, 0f, -150f);
		Anim(loser, "Defeat", 1, 4, 10f, -1);
		return loser;
	}

	static void Ending()
	{
		MNU_End end = (MNU_End)UnityEngine.Object.Instantiate(s_EndPrefabs);
		// As in Map, the clone's name drops the Clone suffix, and only the clone gets the camera.
		end.name = "Ending";
		end.MainCamera = MainCamera();
	}

	// The map's part of `show`: the date and whose turn, each side's gold and bonus icons, each state with
	// its owner (flag and tint) and each army with its size, at the screen points that a tap uses
	static string ShowMap()
	{
		MapSpec map = UnityEngine.Object.FindObjectOfType(typeof(MapSpec)) as MapSpec;
		// This returns an empty string until the map exists and its country list has been filled,
		// so a show before then adds nothing.
		if (map == null || map.m_CountryList == null) return "";
		GameSingleton game = GameSingleton.Instance;
		MapInfo info = game.GetMapInfo();
		StringBuilder sb = new StringBuilder();
		string[] date = Tools.GetMonthYearTextOfDate(info.nDate);
		ARMY_SIDE turn = info.nSideTurn;
		// GetTurnStep's name is shown without its first five characters. A side counts as
		// computer-controlled when its controller is Ctrl_IA.
		sb.Append("Map: ").Append(date[0]).Append(' ').Append(date[1]).Append(", ").Append(SideName(turn)).Append("'s turn (")
			.Append(game.GetArmyController(turn) == ControllerMode.Ctrl_IA ? "computer" : "player").Append("), ").Append(map.GetTurnStep().ToString().Substring(5)).Append('\n');
		ArmyGoldPopup gold = UnityEngine.Object.FindObjectOfType(typeof(ArmyGoldPopup)) as ArmyGoldPopup;
		// The gold lines are left out while no gold popup exists; otherwise indexes 0 and 1 are
		// read as the two sides.
		for (int i = 0; gold != null && i < 2; i++)
		{
			sb.Append("  Gold of the ").Append(SideName((ARMY_SIDE)i)).Append(": ").Append(gold.GoldTextArray[i].Text);
			// An icon is reported only while it is active in the hierarchy, so an icon under an
			// inactive parent is not listed.
			if (gold.UmbrellaIconArray[i].gameObject.activeInHierarchy) sb.Append(", umbrella");
			if (gold.IndianIconArray[i].gameObject.activeInHierarchy) sb.Append(", Indian protection");
			sb.Append('\n');
		}
		HighLightCountry selectable = map.GetHighLightCountry();
		foreach (Country country in map.m_CountryList)
		{
			CountryInfos c = country.m_Infos;
			Color tint = country.m_Sprite.color;
			// A state's flag is found by the object name Flag_ followed by its id; a state without
			// one gets no flag part.
			GameObject flag = GameObject.Find("Flag_" + c.m_nId);
			// The state's pivot is turned into screen pixels, the point that a tap takes.
			Vector2 tap = Host.ScreenPoint(c.m_vPivot);
			sb.Append(string.Format(CultureInfo.InvariantCulture, "  State {0} {1} at ({2:0}, {3:0}): {4}, tint ({5:0.00}, {6:0.00}, {7:0.00}, {8:0.00})",
				c.m_nId, c.m_sName, tap.x, tap.y,
				c.m_ArmySide == ARMY_SIDE.AS_Neutral ? "neutral" : SideName(c.m_ArmySide), tint.r, tint.g, tint.b, tint.a));
			if (flag != null) sb.Append(", flag ").Append(flag.GetComponent<PackedSprite>().GetCurAnim().name);
			// A state is marked selectable only while the highlight is enabled and its list holds
			// this country.
			if (selectable.bIsEnable && selectable.CtryList.Contains(country)) sb.Append(", selectable");
			sb.Append('\n');
		}
		foreach (ArmyInfo army in info.ArmyArray)
		{
			// Each army's state comes from its map id, and its tap point is that state's pivot.
			Country country = map.GetCountry(army.nMapId);
			Vector2 tap = Host.ScreenPoint(country.m_Infos.m_vPivot);
			sb.Append("  Army of the ").Append(SideName(army.nSide)).Append(" in ").Append(country.m_Infos.m_sName)
				.Append(string.Format(CultureInfo.InvariantCulture, " at ({0:0}, {1:0}): ", tap.x, tap.y))
				.Append(army.nInf).Append(" infantry, ").Append(army.nCav).Append(" cavalry, ").Append(army.nArt).Append(" artillery")
				.Append(army.bAlreadyPlay ? ", has played" : "").Append('\n');
		}
		// A storm line appears only for a non-negative id that names an existing state.
		if (info.nMeteoMapId >= 0 && map.GetCountry(info.nMeteoMapId) != null)
			sb.Append("  Storm over ").Append(map.GetCountry(info.nMeteoMapId).m_Infos.m_sName).Append('\n');
		return sb.ToString();
	}

	/// <summary>
	/// Any side other than AS_North reads as South, neutral included, which is why the state line
	/// tests AS_Neutral before calling this.
	/// </summary>
	static string SideName(ARMY_SIDE side) { return side == ARMY_SIDE.AS_North ? "North" : "South"; }
}

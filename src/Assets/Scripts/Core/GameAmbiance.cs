// Slots of AssetHolder.GameAmbArray: the ambiance music of each part of the game
public enum GameAmbiance
{
	/// <summary>
	/// Each value is a slot index into AssetHolder.GameAmbArray, so that array needs GA_Count
	/// entries in this order.
	/// </summary>
	GA_Battle = 0,		// BattleField
	GA_Train,			// ATT_Engine (train attack)
	GA_Defeat,			// MNU_End, lost war
	GA_Map,				// MapSpec (campaign map)
	GA_Menu,			// MNU_Title, MNU_Settings, MNU_Options, MNU_End (won war)
	GA_Fort,			// CAP_Engine (fort capture)
	GA_Count,
}

/*
 * Serializable data classes describe an achievement label with an integer, regiment formation
 * grids, unit combat stats and map bonus prices. The GameConfig component holds default battle,
 * economy and achievement values in public fields that the Unity inspector can edit. Bit constants
 * describe arrow input flags and a packed bonus word. OnDestroy drops the array references when
 * the component goes away.
 */
using System; 
using UnityEngine;


[Serializable()]
public class AchInfo
{
	public string Label;
	public int Value;

	public AchInfo(string sLabel, int nValue)
	{
		Label = sLabel;
		Value = nValue;
	}
}

[Serializable()]
public class RegFormation
{
	public int nRows;
	public int nCols;
	public int nRowSpace;
	public int nColSpace;
	
	public RegFormation (int row, int col, int rspace, int cspace)
	{
		nRows = row;
		nCols = col;
		nRowSpace = rspace;
		nColSpace = cspace;
	}
}


[Serializable()]
public class UnitInfo
{
	public float fFireRate;
	public float fFireRange;
	public float fUnitSpeed;
	public float fFireDamage;
	
	public Vector2 vFireOffset;
	public Vector2 vFireOffset2;
	public float fFireSpeed;
	public int nAmmunition;
	
	/// <summary>
	/// fFireDamage and vFireOffset2 are not set here, so they stay at 0 and the zero vector.
	/// </summary>
	public UnitInfo (float fRate, float fRange, float fSpeed, Vector2 vOff, float fFSpeed, int Ammunition)
	{
		fFireRate = fRate;
		fFireRange = fRange;
		fUnitSpeed = fSpeed;
		vFireOffset = vOff;
		fFireSpeed = fFSpeed;
		nAmmunition = Ammunition;
	}
}


[Serializable()]
public class MapBonusInfo
{
	public int nMaskId;
	public int nPrice;
	
	public MapBonusInfo (int nId, int nCost)		
	{
		nMaskId = nId;
		nPrice = nCost;
	}
}


public class GameConfig : MonoBehaviour
{
	/// <summary>
	/// Each arrow mask is a separate single bit, so masks can be combined with OR; for example,
	/// LEFT | FIGHT gives 0x11.
	/// </summary>
	public const int ARROWMASK_LEFT		= 0x00000001;
	public const int ARROWMASK_RIGHT	= 0x00000002;
	public const int ARROWMASK_UP		= 0x00000004;
	public const int ARROWMASK_DOWN		= 0x00000008;
	public const int ARROWMASK_FIGHT	= 0x00000010;
	
	// Bonus masks
	public const int BONUS_ARTAMMNU_MASK = 3;	// Artillery ammunitions
	public const int BONUS_HORSESPEED_MASK = 3;	// Horses fire rate
	public const int BONUS_FORTLIFE_MASK = 3;	// Fort max life
	public const int BONUS_METEO_MASK = 1;		// Elements meteo
	public const int BONUS_MAPATTACK_MASK = 1;	// Map attack
	
	// Bonus shifts
	public const int BONUS_ARTAMMNU_SHIFT = 0;	// Artillery ammunitions
	/// <summary>
	/// Each mask pairs with the shift of the same name: shift right, then AND with the mask. The
	/// 2-bit fields sit at 0, 3 and 6, and single bits at 9 and 10. For example, 529 holds 1 at
	/// shift 0, 2 at shift 3 and 1 at shift 9, and (529 &gt;&gt; 3) &amp; 3 = 2.
	/// </summary>
	public const int BONUS_HORSESPEED_SHIFT = 3;// Horses fire rate
	public const int BONUS_FORTLIFE_SHIFT = 6;	// Fort max life
	public const int BONUS_METEO_SHIFT = 9;		// Elements meteo
	public const int BONUS_MAPATTACK_SHIFT = 10;// Map attack
	
	
	public int BattleCavRegCount;
	public int BattleArtRegCount;
	public int BattleInfRegCount = 1;
	
	public int BattleInfUnitsCount = 6;
	public int BattleCavUnitsCount = 3;
	public int BattleArtUnitsCount = 2;
	
	public float BattleScale = 0.5f;
	
	/// <summary>
	/// Rows times columns match the unit counts above: 2x3 and 3x2 give 6 infantry, 1x3 and 3x1
	/// give 3 cavalry, and each 2x1 artillery layout gives 2.
	/// </summary>
	public RegFormation[] InfantryFormation = 
	{
		new RegFormation ( 2, 3, 10, 10 ),
		new RegFormation ( 3, 2, 10, 10 )
	};
	
	public RegFormation[] CavalryFormation =
	{
		new RegFormation ( 1, 3, 20, 20 ),
		new RegFormation ( 3, 1, 20, 20 )
	};
	
	public RegFormation[] ArtilleryFormation =
	{
		new RegFormation ( 2, 1, 20, 40 ),
		new RegFormation ( 2, 1, 20, 100 )
	};
		
	/// <summary>
	/// The three entries differ only in ammunition: the first two pass -1 and the third passes 5.
	/// </summary>
	public UnitInfo[] UnitInfoArray =
	{
		new UnitInfo ( 1.0f, 1.0f, 2.0f, Vector2.zero, 10, -1),
		new UnitInfo ( 1.0f, 1.0f, 2.0f, Vector2.zero, 10, -1),
		new UnitInfo ( 1.0f, 1.0f, 2.0f, Vector2.zero, 10, 5)
	};

	/// <summary>
	/// The first entry has props list -1, river 0 and bridges 0 and 1; the second has river 1 and a
	/// null bridge array.
	/// </summary>
	public BattlefieldInfo[] BattleFieldArray =
	{
		new BattlefieldInfo( "BKG_Battle_02", -1, 0, new int[] { 0, 1 }),
		new BattlefieldInfo( "BKG_Battle_02", 1, -1, null )
	};

	public int CannonBallAdd = 1;
	public int CannonBallMax = 13;
	public float PropsPercentColisionable = 80;
	public int LifeMax = 10;
	public float AmmunitionSpeedMax = 0.0f;
	
	public MapBonusInfo[] MapBonusInfoArray = new MapBonusInfo[] 
	{
		new MapBonusInfo(0, 3),
		new MapBonusInfo(1, 4),
		new MapBonusInfo(2, 2),
		new MapBonusInfo(3, 5)
	};
	
	public int[] StartGoldArray = new int[]
	{
		3, 1, 0	
	};
	
	public AchInfo Ach_Win_00 = new AchInfo( "Échauffement", 1 );
	public AchInfo Ach_Win_01 = new AchInfo( "Preuves au combat", 10 );
	public AchInfo Ach_Win_02 = new AchInfo( "Pour la Gloire", 25 );

	public AchInfo Ach_HardWin = new AchInfo( "Intraitable !", 10 );
	public AchInfo Ach_NorthWin = new AchInfo( "Fierté de Lincoln", 10 );
	public AchInfo Ach_SouthWin = new AchInfo( "Approuvé par Lee", 10 );
	public AchInfo Ach_AllCharacter = new AchInfo( "Tous les grades", 63 );
	public AchInfo Ach_HardWinRow = new AchInfo( "Pulvériseur", 3 );

	public AchInfo Ach_Conquerer_00 = new AchInfo( "Fin stratège", 25 );
	public AchInfo Ach_Conquerer_01 = new AchInfo( "Général", 100 );
	public AchInfo Ach_Conquerer_02 = new AchInfo( "Héros", 250 );
	
	public AchInfo Ach_Battle_00 = new AchInfo( "Imbattable", 1 );
	public AchInfo Ach_Battle_01 = new AchInfo( "Pas de quartier", 15 );
	public AchInfo Ach_Battle_02 = new AchInfo( "Maître de guerre", 50 );

	public AchInfo Ach_Fort_00 = new AchInfo( "As du colt", 1 );
	public AchInfo Ach_Fort_01 = new AchInfo( "Sulfateuse", 15 );
	public AchInfo Ach_Fort_02 = new AchInfo( "Pacificateur", 50 );
	
	public AchInfo Ach_Train_00 = new AchInfo( "Aspirant bandit", 1 );
	public AchInfo Ach_Train_01 = new AchInfo( "Terreur du rail", 15 );
	public AchInfo Ach_Train_02 = new AchInfo( "Roi du train", 50 );

	/// <summary>
	/// Only the arrays are released; scalar fields and achievement entries are left as they are.
	/// </summary>
	private void OnDestroy()
	{
		InfantryFormation = null;
		CavalryFormation = null;
		ArtilleryFormation = null;
		UnitInfoArray = null;
		BattleFieldArray = null;
		MapBonusInfoArray = null;
	}
}

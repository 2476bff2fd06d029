/*
 * Plays one side of the map by faking player input. The caller polls IsActionPress, which at most
 * once per PRESS_WAIT_TIME either steps a purchase through the shop popup or picks a country for
 * the current turn step. The chosen country's pivot is stored for GetInputPosition. Below hard
 * difficulty, armies are picked at random and moves follow rail-station, coward or random tactics;
 * hard ranks armies by path length and moves through ComputeEvoTactic. SetMapSpec must run before
 * the first poll.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapControllerIA : MapController
{
	public const float PRESS_WAIT_TIME = 1.0f;
	private MapSpec m_MapSpec;
	private float m_fPressTimer = -1;
	private ARMY_SIDE m_As;
	private IA_Tactic m_Tactic = IA_Tactic.IA_Count;
	private Vector2 m_PressPosition;
	private ShopItemList m_WantedItem;
	private int m_nWantedItemPrice;
	private bool m_bIsShoppingOpen;
	private bool m_bIsShoppingDone;
	/// <summary>
	/// These are the pathfinding preference flags passed to MapSpec. Several methods overwrite them
	/// and only some restore the old value, so they carry over between turns.
	/// </summary>
	private int m_nPathFlags;
	private GameDifficulty m_IADiff;
	
	public MapControllerIA()
	{
		m_CtrlMode = ControllerMode.Ctrl_IA;
		ComputeNextShopping();
	}
		
	public override Vector2 GetInputPosition() 
	{
		return m_PressPosition;
	}
	
	public override bool IsActionPress() 
	{	
		float fCurTime = Time.time;
		// The first poll only starts the timer and returns false. A later poll more than
		// PRESS_WAIT_TIME afterwards acts and resets the timer, so actions come about a second
		// apart.
		if ( m_fPressTimer==-1.0f ) 
		{
			m_fPressTimer = fCurTime;	
		} 
		else if ( fCurTime - m_fPressTimer > PRESS_WAIT_TIME )
		{
			m_fPressTimer = -1.0f;
			// Shopping spans three actions. CheckIfShop opens the popup, the next action makes the
			// wanted item blink, and once the blink has stopped the following action buys the item
			// and closes the popup. None of these steps reports a press.
			if ( m_bIsShoppingOpen )
			{
				ShopPopup ShopPop = m_MapSpec.GetShopPopup();
				if ( ShopPop.IsOpen() )
				{
					if ( !ShopPop.IsItemBlinking(m_WantedItem) )
					{			
						if ( m_bIsShoppingDone )
						{
							ShopPop.BuyItem(m_WantedItem);
							ShopPop.ShowHide(false, false);
							m_bIsShoppingOpen = false;
							m_bIsShoppingDone = false;
						}
						else
						{
							ShopPop.SetItemBlinking(m_WantedItem);
							m_bIsShoppingDone = true;
						}
					}
				}
			}
			else
			{
				// CheckIfShop is skipped when MapSpec reports a new unit. When it does open the
				// shop, no position is computed on this action.
				m_bIsShoppingOpen = !m_MapSpec.IsNewUnit() && CheckIfShop();
				if ( !m_bIsShoppingOpen && ComputePressPosition() )
				{			
					return true;
				}
			}
		}
		return false;
	}
	
	public void SetMapSpec( MapSpec ms , ARMY_SIDE As)
	{
		m_MapSpec = ms;
		m_As = As;
		MapInfo MapInf = GameSingleton.Instance.GetMapInfo();
		m_IADiff = MapInf.GetDifficulty(m_As);
	}
	
	private bool ComputePressPosition()
	{
		MapTurnStep ts = m_MapSpec.GetTurnStep();
		switch ( ts )
		{
			case MapTurnStep.Step_SelectArmy:
				return ComputeSelectArmyPos();
			case MapTurnStep.Step_SelectMove:
				return ComputeSelectMove();
		}
		return false;
	}
	
	private bool ComputeSelectArmyPos()
	{
		HighLightCountry HlCountry = m_MapSpec.GetHighLightCountry();
		// With no enabled highlight, the AI presses skip and reports that as handled. An enabled
		// but empty list returns false.
		if ( HlCountry.CtryList!=null && HlCountry.bIsEnable ) 
		{			
			Country[] countryArray = HlCountry.CtryList.ToArray();
			int nRandomCountry = 0;
			if ( countryArray.Length>0 ) 
			{
				if ( m_IADiff != GameDifficulty.GDiff_Hard )
				{
					switch ( m_Tactic )
					{
						case IA_Tactic.IA_Random:
						case IA_Tactic.IA_RailStation:
						case IA_Tactic.IA_Fight:
						case IA_Tactic.IA_Coward:
						default:
							nRandomCountry = Random.Range(0, countryArray.Length);
							m_PressPosition = countryArray[nRandomCountry].m_Infos.m_vPivot;
							return true;
					}
				}
				else
				{
					nRandomCountry = ComputeBestArmyToChoose(countryArray);
					m_PressPosition = countryArray[nRandomCountry].m_Infos.m_vPivot;
					return true;
				}
			}
		}
		else 
		{
			m_MapSpec.OnSkipButtonPress(null);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// When ahead in armies, it takes the country with the shortest path to an opponent and ignores
	/// unreachable ones once a reachable one is found. Otherwise it takes the longest path, and -1
	/// for unreachable loses to any real length. For path lengths -1, 4, 2, being ahead picks index
	/// 2 and being behind picks index 1.
	/// </summary>
	private int ComputeBestArmyToChoose(Country[] countryArray)
	{
		ARMY_SIDE EnemyAs = (m_As == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		int nArmyCount = m_MapSpec.GetArmyCount(m_As);
		int nEnArmyCount = m_MapSpec.GetArmyCount(EnemyAs);
		int[] nTarArray = m_MapSpec.GetOpponentArray(m_As);
		int nNextPath = -1;
		int nSmallestPath = -1;
		int nCountryIndex = -1;
		bool bMySide = nArmyCount > nEnArmyCount;
		// A one-element array lets ComputePath judge each country alone; the caller overwrites its
		// side effect on m_PressPosition.
		Country[] CtrArray = new Country[1];
		int nPath;
		for( int n=0;n<countryArray.Length;n++ )						
		{
			CtrArray[0] = countryArray[n];
			nPath = ComputePath( CtrArray, nTarArray, ref nNextPath );
			if ( bMySide )
			{
				if ( nCountryIndex == -1 || ( nPath != -1 && ( nPath<nSmallestPath || nSmallestPath == -1 ) ) )
				{
					nSmallestPath = nPath;
					nCountryIndex = n;
				}
			}
			else
			{
				if ( nPath>nSmallestPath || nCountryIndex == -1 )
				{
					nSmallestPath = nPath;
					nCountryIndex = n;
				}
			}
		}
		return nCountryIndex;
	}
	
	private bool ComputeSelectMove()
	{
		HighLightCountry HlCountry = m_MapSpec.GetHighLightCountry();
		if ( HlCountry.CtryList!=null && HlCountry.bIsEnable ) 
		{
            Country[] countryArray = HlCountry.CtryList.ToArray();
			int nRandomSelect = 0;
			IA_Tactic tactic = ComputeTactic();
			int nNextRailStation = -1;
			if ( m_IADiff != GameDifficulty.GDiff_Hard )
			{
				// A tactic that finds nothing falls into another case by goto, and the chain ends
				// in a random highlighted country.
				switch ( tactic )
				{	
					case IA_Tactic.IA_Random:
						nRandomSelect = Random.Range(0, countryArray.Length);
						m_PressPosition = countryArray[nRandomSelect].m_Infos.m_vPivot;
						return true;
					case IA_Tactic.IA_RailStation:
						// If no rail station is reachable, control drops into the coward case,
						// which retries with opponent-avoiding flags before looking for a safe
						// country.
						if (ComputeSelectRailStation(countryArray,ref nNextRailStation)!=-1)
						{
							return true;
						}
					goto case IA_Tactic.IA_Coward;
					case IA_Tactic.IA_Fight:
						if (ComputeSelectEnnemy(countryArray,ref nNextRailStation)!=-1)
						{
							return true;
						}
					goto case IA_Tactic.IA_Random;
					case IA_Tactic.IA_Coward:
						m_nPathFlags = MapSpec.PATHPREF_AVOIDOPPONENT | MapSpec.PATHPREF_REFUSEOPPONENT;
						if ( ComputeSelectRailStation(countryArray,ref nNextRailStation)!=-1 )
						{
							return true;
						}
						
						// When no safe country exists, countryArray is replaced by the enemy-free
						// list, so the random fallback picks from that smaller array.
						if ( ComputeSafePassage( ref countryArray, ref nNextRailStation) )
						{
							return true;
						}
					goto case IA_Tactic.IA_Random;
					default:
					break;
				}
			}
			else 
			{
				return ComputeEvoTactic( countryArray );
			}
		}	
		return false;
	}
	
	/// <summary>
	/// Easy heads for rail stations with no path preferences. Medium also heads for rail stations,
	/// turns coward with a single army, and avoids opponents when it has no more armies than the
	/// enemy, for example 2 against 3. Hard changes nothing.
	/// </summary>
	public IA_Tactic ComputeTactic()
	{
		switch ( m_IADiff )
		{
			case GameDifficulty.GDiff_Easy:
				m_nPathFlags = 0;
				m_Tactic = IA_Tactic.IA_RailStation;
			break;
			case GameDifficulty.GDiff_Medium:
				m_Tactic = IA_Tactic.IA_RailStation;
				ARMY_SIDE EnemyAs = (m_As == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
				int nArmyCount = m_MapSpec.GetArmyCount(m_As);
				int nEnArmyCount = m_MapSpec.GetArmyCount(EnemyAs);
				if ( nArmyCount == 1 )
				{
					m_Tactic = IA_Tactic.IA_Coward;
				}
				else
				{
					m_nPathFlags = nArmyCount <= nEnArmyCount ? MapSpec.PATHPREF_AVOIDOPPONENT : 0;
				}
			break;
			case GameDifficulty.GDiff_Hard:
			break;
		}
		return m_Tactic;
	}
	
	public bool ComputeEvoTactic( Country[] countryArray )
	{
		ARMY_SIDE EnemyAs = (m_As == ARMY_SIDE.AS_North) ? ARMY_SIDE.AS_South : ARMY_SIDE.AS_North;
		int nArmyCount = m_MapSpec.GetArmyCount(m_As);
		int nEnArmyCount = m_MapSpec.GetArmyCount(EnemyAs);
		int nRsCount = m_MapSpec.GetRailStationCount(m_As);
		int nRsRes = -1;
		int nNextRailStation = -1;
		int nNextRailStationEnnemy = -1;
		int nNextRailStationEnnemyCountry = -1;
		int nt1 = -1;
		int nt2 = -1;
		// Both searches always run first. Each returns a path length or -1 and sets its ref
		// argument to the starting country's id.
		nRsRes = ComputeSelectRailStation(countryArray,ref nNextRailStation);
		nNextRailStationEnnemy = ComputeSelectEnnemy(countryArray,ref nNextRailStationEnnemyCountry);
		
		switch( m_IADiff )
		{
			case GameDifficulty.GDiff_Medium:
				if ( nRsRes!=1 && nRsRes<nNextRailStationEnnemy && nNextRailStation!=-1 )
				{
					SetPressPosition( nNextRailStation );
				}
				else if ( nNextRailStationEnnemyCountry!=-1 )
				{
					SetPressPosition( nNextRailStationEnnemyCountry );
				}
				else
				{
					int nRandomCountry = Random.Range(0, countryArray.Length);
					m_PressPosition = countryArray[nRandomCountry].m_Infos.m_vPivot;
				}
				return true;
			
			case GameDifficulty.GDiff_Hard:
				
				if ( nArmyCount > nEnArmyCount ) 
				{
					if ( nNextRailStationEnnemy==-1 ) // Chemin uniquement à cause des ennemis	
					{
						nNextRailStationEnnemy = ComputeSelectCountryEnnemy(countryArray,ref nNextRailStationEnnemyCountry);
					}

					// With no path to a rail station or an enemy, it retries enemy armies and then
					// enemy countries with only PATHPREF_BIGARMY set, before falling back to a
					// random country.
					if ( nRsRes==-1 && nNextRailStationEnnemy==-1 ) // Aucun chemin trouvé, etape 1 - On prend en compte l'ennemi
					{
						int EtapeSave = m_nPathFlags;
						m_nPathFlags = MapSpec.PATHPREF_BIGARMY;
						nNextRailStationEnnemy = ComputeSelectEnnemy(countryArray,ref nNextRailStationEnnemyCountry);
						m_nPathFlags = EtapeSave;
						if ( nNextRailStationEnnemy!=-1 ) {
							SetPressPosition( nNextRailStationEnnemyCountry );
						}
						else
						{
							// Etape 2 - Toujours pas de chemin, on va vers l'ennemi
							EtapeSave = m_nPathFlags;
							m_nPathFlags = MapSpec.PATHPREF_BIGARMY;
							nNextRailStationEnnemy = ComputeSelectCountryEnnemy(countryArray,ref nNextRailStationEnnemyCountry);
							m_nPathFlags = EtapeSave;
							if ( nNextRailStationEnnemy!=-1 ) {
								SetPressPosition( nNextRailStationEnnemyCountry );
							}
							else
							{
								int nRandomCountry = Random.Range(0, countryArray.Length);
								m_PressPosition = countryArray[nRandomCountry].m_Infos.m_vPivot;
							}
						}
					}
					else if ( nNextRailStationEnnemy!=-1 && ( nNextRailStationEnnemy<nRsRes || nRsRes==-1 ) ) 
					{
						SetPressPosition( nNextRailStationEnnemyCountry );
					}
					else
					{
						SetPressPosition( nNextRailStation );
					}
				}
				else 
				{
					bool bRsValid = true;
					if ( nArmyCount==1 && nRsCount>=2 ) {	// Avec une unité seulement, il ne faut pas repartir en arriere si deux ressources
						bRsValid = false;
					}
					if ( bRsValid && nRsRes!=-1 )
					{
						SetPressPosition( nNextRailStation );
					}
					else
					{
						m_nPathFlags = MapSpec.PATHPREF_AVOIDOPPONENT | MapSpec.PATHPREF_REFUSEOPPONENT;
						nt1 = ComputeSelectRailStation(countryArray,ref nt2);
						if ( nt1!=-1 )
						{
							SetPressPosition( nt2 );
						}
						else if ( ComputeSafePassage( ref countryArray, ref nt1 ) )
						{
							SetPressPosition( nt1 );
						}
						else
						{
						int nRandomCountry = Random.Range(0, countryArray.Length);
						m_PressPosition = countryArray[nRandomCountry].m_Infos.m_vPivot;
						}											
					}
				}
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// The targets are the rail stations this side does not own.
	/// </summary>
	private int ComputeSelectRailStation( Country[] countryArray, ref int nNextPosId )
	{
		int[] nTarArray = m_MapSpec.GetNotOwnRailStation(m_As);
		return ComputePath( countryArray, nTarArray, ref nNextPosId );
	}
	
	private int ComputeSelectEnnemy( Country[] countryArray, ref int nNextPosId )
	{
		int[] nEnArray = m_MapSpec.GetOpponentArray(m_As);
		int nSave = m_nPathFlags;
		// Only the PATHPREF_BIGARMY bit is kept while searching toward opponents, so
		// opponent-avoiding flags do not apply when opponents are the targets. For example,
		// AVOID|REFUSE becomes 0 for this call, and the saved flags are restored afterwards.
		m_nPathFlags = m_nPathFlags & MapSpec.PATHPREF_BIGARMY; 
		int nRes = ComputePath( countryArray, nEnArray, ref nNextPosId );
		m_nPathFlags = nSave;
		return nRes;
	}
	
	private int ComputeSelectCountryEnnemy( Country[] countryArray, ref int nNextPosId )
	{
		int[] nEnArray = m_MapSpec.GetOpponentCountryArray(m_As);
		int nSave = m_nPathFlags;
		m_nPathFlags = m_nPathFlags & MapSpec.PATHPREF_BIGARMY; 
		int nRes = ComputePath( countryArray, nEnArray, ref nNextPosId );
		m_nPathFlags = nSave;
		return nRes;
	}
	
	/// <summary>
	/// Picks a random country that IsDangerousCountry rejects under the current flags, then sets
	/// its id and press position and returns true. If every country is dangerous, it replaces the
	/// caller's array with MapSpec's enemy-free version and returns false.
	/// </summary>
	private bool ComputeSafePassage( ref Country[] countryArray, ref int nNextPosId )
	{			
		List<int> SafePassageCountry = new List<int>();
		
		// regrouper les pays sans ennemi
		foreach ( Country ctr in countryArray )
		{		
			if ( !m_MapSpec.IsDangerousCountry(ctr.m_Infos.m_nId, m_As, m_nPathFlags) )
			{
				SafePassageCountry.Add(ctr.m_Infos.m_nId);
			}
		}
		
		int[] nSafePassageArray = SafePassageCountry.ToArray();
		if ( nSafePassageArray.Length>0 )
		{
			int nRandomSelected = Random.Range(0, nSafePassageArray.Length);
			nNextPosId = nSafePassageArray[nRandomSelected];
			SetPressPosition(nNextPosId);
			return true;
		}
		else
		{
			countryArray = m_MapSpec.RemoveEnnemyCountry(m_As, countryArray);
		}
		return false;
	}
	
	/// <summary>
	/// Runs pathfinding from every candidate to every target and keeps the shortest path by array
	/// length. An equal-length path replaces the kept one on a coin flip, since Random.Range(0, 2)
	/// yields 0 or 1. On success it writes the start country's id and pivot and returns the length;
	/// otherwise it returns -1 and leaves nNextPosId unchanged.
	/// </summary>
	private int ComputePath( Country[] countryArray, int[] nTargetArray, ref int nNextPosId )
	{
		int nCurPos=-1;
		int[] nPath = null;
		int nPathSmall = -1;
		if ( nTargetArray.Length > 0 ) {
			for( int n=0;n<countryArray.Length;n++ )
			{
				for( int m=0;m<nTargetArray.Length;m++ )
				{
					int[] nNewPath = m_MapSpec.Pathfinding( countryArray[n].m_Infos.m_nId, nTargetArray[m], m_As, m_nPathFlags );
					if ( nNewPath != null ) 
					{
						int nRand = Random.Range(0,2);
						if ( nPathSmall == -1 || nNewPath.Length<nPathSmall || (nNewPath.Length==nPathSmall&&nRand==1) )
						{
							nPath = nNewPath;
							nPathSmall = nNewPath.Length;
							nCurPos = n;
						}
					}
				}
			}
			if ( nCurPos!=-1 ) 
			{
				nNextPosId = countryArray[nCurPos].m_Infos.m_nId;
				m_PressPosition = countryArray[nCurPos].m_Infos.m_vPivot;
				return nPathSmall;
			}
		}
		return -1;
	}
	
	private void SetPressPosition(int nMapId)
	{
		Country ctr = m_MapSpec.GetCountry(nMapId);
		m_PressPosition = ctr.m_Infos.m_vPivot;
	}
	
	private void ComputeNextShopping()
	{	
		// The AI only ever wants a new unit, priced from the config table indexed by the item's
		// enum value.
		GameConfig GCfg = GameSingleton.Instance.gameConfig;
		m_WantedItem = ShopItemList.SI_NewUnit;
		m_nWantedItemPrice = GCfg.MapBonusInfoArray[(int)m_WantedItem].nPrice;
	}
	
	private bool CheckIfShop()
	{
		GameSingleton GSing = GameSingleton.Instance;
		int nMoney = GSing.GetArmyMoney(m_As);
		// A new unit needs a free country on this side; other items use the bonus availability
		// check.
		bool bBonusAvailable = m_WantedItem == ShopItemList.SI_NewUnit ? GSing.IsFreeCountry(m_As) : GSing.IsBonusAvailable(m_As, m_WantedItem);
		if ( m_nWantedItemPrice<=nMoney && bBonusAvailable ) {
			ShopPopup ShopPop = m_MapSpec.GetShopPopup();
			ShopPop.ShowHide(true, false);
			ShopPop.SetBtnAnim();
			return true;
		}
		return false;
	}
}

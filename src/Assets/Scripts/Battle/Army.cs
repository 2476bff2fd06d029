/*
 * Runs one side's regiments during a battle. The constructor picks an input controller.
 * InitRegiment builds at most one regiment per unit type and keeps the surplus as a reserve.
 * Update clears move masks, lets the controller drive the army, then ticks every regiment.
 * Commands such as Fire, Move and Reorganize go to the regiment at m_nSelectedRegiment, so that
 * index must point at a live slot whenever they are called. Resolve and ResolveBridge remove
 * destroyed regiments by moving the last slot into the gap and shrinking the array; Resolve first
 * tries to refill the slot from the reserve.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs the army side with the battle side; Army reads both back through GetArmySide and
/// GetBattleSide.
/// </summary>
public struct TeamInfos
{
	public ARMY_SIDE As;
	public BATTLE_SIDE Bs;

	public TeamInfos( ARMY_SIDE a, BATTLE_SIDE b )
	{
		As = a; Bs = b;
	}
}

public class Army
{ 
	/// <summary>
	/// Holds -1 until InitRegiment sets it to 0, and goes back to -1 when a removal leaves it past
	/// the end of the array.
	/// </summary>
	private int m_nSelectedRegiment = -1;
	/// <summary>
	/// Holds at most one regiment per unit type, so never more than three slots; removals keep it
	/// compact with no gaps.
	/// </summary>
	private Regiment[] m_RegimentArray;

	/// <summary>
	/// Dead units stay here until ClearDeathUnits destroys each one.
	/// </summary>
	private List<Units> m_DeathsUnitList = new List<Units>();

	private TeamInfos m_TInfos;
	public BattleController m_Controller;
	protected HudInfos m_Hud;
	/// <summary>
	/// Once set, Update stops calling the controller and RegenerateRegiment refuses to draw from
	/// the reserve.
	/// </summary>
	protected bool m_bIsRetreat;

	/// <summary>
	/// Units beyond each regiment's cap that have not entered the field yet; RegenerateRegiment
	/// draws on them.
	/// </summary>
	protected ArmyRegimentInfo m_ArmyReserve;
	public int m_nStartUnitCount;
	public bool m_bIsIA;

	private Transform m_CameraTransform;

	public Army( TeamInfos Ti, ControllerMode CMode, HudInfos hud, GameObject TP, ArmyInfo aInfo, BATTLE_SIDE Bs, Transform camT )
	{
		m_CameraTransform = camT;

		m_TInfos = Ti;
		m_Hud = hud;
		m_bIsRetreat = false;

		// The mode picks the controller type; only Ctrl_Touch is also told which battle side it
		// plays.
		switch( CMode )
		{
			case ControllerMode.Ctrl_IA:
				m_bIsIA = true;
				m_Controller = new BattleControllerIA();
			break;

			case ControllerMode.Ctrl_P1:
				m_Controller = new BattleControllerKeyboard( BattleControllerKeyboard.KbConfig.KbP1 );
			break;

			case ControllerMode.Ctrl_P2:
				m_Controller = new BattleControllerKeyboard( BattleControllerKeyboard.KbConfig.KbP2 );
			break;

			case ControllerMode.Ctrl_TP:
				m_Controller = new BattleControllerTouchPadMulti( TP, string.Empty );
			break;

			case ControllerMode.Ctrl_TP_P1:
				m_Controller = new BattleControllerTouchPadMulti( TP, "P1_" );
			break;

			case ControllerMode.Ctrl_TP_P2:
				m_Controller = new BattleControllerTouchPadMulti( TP, "P2_" );
			break;

			case ControllerMode.Ctrl_Touch:
				m_Controller = new BattleControllerTouchPad( TP );
				(m_Controller as BattleControllerTouchPad).SetBattleSide( Bs );
			break;
		}

		// Hides the ammunition label before the regiments are built; Artillery.Initialize shows it
		// again with its own count.
		SetHudCannonAmmunition(-1);
		InitRegiment( aInfo );
		// Runs after InitRegiment because the count adds each regiment's survivors to the reserve
		// of its type.
		m_nStartUnitCount = GetSoldiersCount();
	}

	public Transform GetCamTransform()
	{
		return m_CameraTransform;
	}

	public void Destroy()
	{
		// Tears down regiments, then the controller, then the kept dead units, and drops the
		// references so later null checks skip them.
		m_bIsRetreat = false;

		if( m_RegimentArray != null )
		{
			for( int i=0; i < m_RegimentArray.Length; ++i )
			{
				if( m_RegimentArray[i] != null )
				{
					m_RegimentArray[i].Destroy();
				}
			}
		}

		m_RegimentArray = null;

		if( m_Controller != null )
		{
			m_Controller.Destroy();
		}

		m_Controller = null;
		
		ClearDeathUnits();
	}

	public BATTLE_SIDE GetBattleSide()
	{
		return m_TInfos.Bs;
	}

	public ARMY_SIDE GetArmySide()
	{
		return m_TInfos.As;
	}

	public void InitRegiment( ArmyInfo aInfo )
	{
		// Needs at least one positive count in aInfo, because the selection code at the end
		// indexes slot 0.
		GameConfig cfg = GameSingleton.Instance.gameConfig;

		//Number of artillery regiments
		int nArt = (aInfo.nArt > 0 ) ? 1 : 0;
		//Number of warriors
		int nInf = (aInfo.nInf > 0 ) ? 1 : 0;
		//Number of cavalries
		int nCav = (aInfo.nCav > 0 ) ? 1 : 0;
		//Total number of troops for this army
		int nTTroops = nInf + nArt + nCav;
		//Init unit group count
		m_RegimentArray = new Regiment[nTTroops];
		int nAId = 0;

		int nRegCount = -1;
		int i;

		int[] nRandomArray = new int[] { 0, 1, 2 };
		// The Mix comparer sets the order of the three values, and each regiment takes a different
		// one as its Y slot.
		Array.Sort( nRandomArray, new Mix() );

		for( i=0; i < nTTroops; ++i )
		{
			nRegCount = -1;
			// Builds slots in a fixed order: infantry first, then artillery, then cavalry. For
			// example, with nInf=50 and a cap of 20, the infantry gets 20 units and the reserve
			// keeps 30.
			if( i < nInf )
			{
				m_RegimentArray[nAId] = new Infantry();
				nRegCount = Mathf.Min( aInfo.nInf, cfg.BattleInfUnitsCount );
				m_ArmyReserve.nInf = Mathf.Max( 0, (aInfo.nInf - nRegCount) );
			}
			else if( i < (nInf + nArt) )
			{
				m_RegimentArray[nAId] = new Artillery();
				nRegCount = Mathf.Min( aInfo.nArt, cfg.BattleArtUnitsCount );
				m_ArmyReserve.nArt = Mathf.Max( 0, (aInfo.nArt - nRegCount) );
			}
			else
			{
				m_RegimentArray[nAId] = new Cavalry();
				nRegCount = Mathf.Min( aInfo.nCav, cfg.BattleCavUnitsCount );
				m_ArmyReserve.nCav = Mathf.Max( 0, (aInfo.nCav - nRegCount) );
			}

			m_RegimentArray[nAId].SetArmyInfos( this );
			m_RegimentArray[nAId].Initialize( nRegCount, nRandomArray[i] );
			nAId++;
		}

		nRandomArray = null;

		// Set before SetSelection, because that method first deselects the current index and so
		// needs a valid slot.
		m_nSelectedRegiment = 0;
		SetSelection( m_nSelectedRegiment, false );
		SetHudRegimentType( m_RegimentArray[m_nSelectedRegiment].m_UType );
		SetHudCannonValue(-1);
	}

	public bool Update( BattleField map, Army pOpponent )
	{
		if( m_RegimentArray != null )
		{
			// Clear layer masks
			for( int i=0; i < m_RegimentArray.Length; ++i )
			{
				// Regiments whose type value is 0 keep their move mask.
				if( m_RegimentArray[i].m_UType != 0 )
				{
					m_RegimentArray[i].ClearMoveMask();
				}
			}

			// Update controller
			if( m_Controller != null )
			{
				// While retreating, no player or IA input reaches the regiments, but they are
				// still updated below.
				if( !m_bIsRetreat )
					m_Controller.Update( this, pOpponent, map );
			}

			// Update current units
			bool bStop = false;

			for( int i=0; i < m_RegimentArray.Length; ++i )
			{
				// The |= operator runs every regiment's Update, and the result is true if any
				// regiment asked to stop.
				bStop |= m_RegimentArray[i].Update( map );
			}

			return bStop;
		}

		return false;
	}

	public void ChangeSelection( int nIncr )
	{
		// Wraps around the array; for example, with 3 regiments and slot 2 selected, +1 gives slot
		// 0.
		SetSelection( (m_nSelectedRegiment + nIncr) % m_RegimentArray.Length, true );
	}

	public void SetSelection( int nId, bool bPlaySound )
	{
		// Deselects the current regiment first and stops any cannon charge, so the gauge does not
		// stay open on a regiment that is no longer selected.
		if( m_RegimentArray[ m_nSelectedRegiment ].m_UType == UNIT_TYPE.UType_Artillry )
		{
			m_RegimentArray[ m_nSelectedRegiment ].StopFire();
		}

		m_RegimentArray[ m_nSelectedRegiment ].SetSelected( false, bPlaySound );

		if( m_RegimentArray[ nId ].GetMoveMode() != RegMoveMode.Move_Retire )
		{
			m_nSelectedRegiment = nId;
			SetHudRegimentType( m_RegimentArray[ m_nSelectedRegiment ].m_UType );

			// The regiment is shown as selected only when the controller enables selection
			// display.
			m_RegimentArray[ m_nSelectedRegiment ].SetSelected( true && m_Controller.m_bIsSelectionShow, bPlaySound );
		}
		else if( m_RegimentArray.Length > 1 )
		{
			// When the target is retiring and there is another slot, look for any regiment that is
			// not retiring.
			bool bAllRetreat = true;
			for( int i=0; i < m_RegimentArray.Length; ++i )
			{
				if( m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire )
				{
					bAllRetreat = false;
				}

			}

			if( !bAllRetreat )
			{
				m_nSelectedRegiment = nId;
				// Steps to the next slot and recurses; this ends because at least one regiment is
				// known not to be retiring. With one regiment or all retiring, the selection is
				// left unchanged.
				ChangeSelection(1);
			}
		}
	}

	public int SetSelectionByType( UNIT_TYPE type )
	{
		for( int i=0; i < m_RegimentArray.Length; ++i )
		{
			// Selects the first non-retiring regiment of that type and returns its index, or -1 if
			// there is none.
			if( m_RegimentArray[i].m_UType == type && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire )
			{
				SetSelection( i, true );
				return i;
			}
		}

		return -1;
	}

	public bool IsDeadTroup( UNIT_TYPE type )
	{
		if( m_RegimentArray != null )
		{
			for( int i=0; i < m_RegimentArray.Length; ++i )
			{
				if( m_RegimentArray[i] != null )
				{
					// Counts a type as dead when no regiment of that type is present or all of
					// them are retiring.
					if( m_RegimentArray[i].m_UType == type && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire )
					{
						return false;
					}
				}
			}
		}

		return true;
	}

	public void Retreat()
	{
		bool bPlaySound = false;
		// Set first so the controller and regeneration stop before the regiments turn back.
		m_bIsRetreat = true;

		BattleSingleton.Instance.SetRetreatTransition( GetArmySide() );

		for( int i=0; i < m_RegimentArray.Length; ++i )
		{
			m_RegimentArray[i].Retreat();

			// The retreat sound is tried once, from the first regiment only, not from every
			// regiment.
			if( !bPlaySound )
			{
				bPlaySound = true;

				BattleAssetHolder BAsset = BattleSingleton.Instance.AssetHolder;
				if( BAsset.BattleSfxArray[(int)BattleSound.BSnd_Retreat] != null )
				{
					m_RegimentArray[i].PlaySound( BAsset.BattleSfxArray[(int)BattleSound.BSnd_Retreat] );
				}
			}
		}
	}

	public void Fire()
	{
		if( m_RegimentArray[m_nSelectedRegiment] != null )
		{
			m_RegimentArray[m_nSelectedRegiment].Fire();
		}
	}

	public void EndFire()
	{
		if( m_RegimentArray[m_nSelectedRegiment] != null )
		{
			m_RegimentArray[m_nSelectedRegiment].EndFire();
		}
	}

	public void StopFire()
	{
		if( m_RegimentArray[m_nSelectedRegiment] != null )
		{
			m_RegimentArray[m_nSelectedRegiment].StopFire();
		}
	}

	public void Reorganize()
	{
		if( m_RegimentArray[m_nSelectedRegiment] != null )
		{
			m_RegimentArray[m_nSelectedRegiment].Reorganize( false );
			
			BattleAssetHolder BAsset = BattleSingleton.Instance.AssetHolder;
			// The formation sound plays only for the non-IA army.
			if( !m_bIsIA && BAsset.BattleSfxArray[(int)BattleSound.BSnd_Formation] != null )
			{
				m_RegimentArray[m_nSelectedRegiment].PlaySound( BAsset.BattleSfxArray[(int)BattleSound.BSnd_Formation] );
			}
		}
	}

	public void Reorganize( int nFormationId )
	{
		if( m_RegimentArray[m_nSelectedRegiment] != null )
		{
			m_RegimentArray[m_nSelectedRegiment].Reorganize( nFormationId );
		}
	}

	public void Move( int nMask )
	{
		if( m_RegimentArray[m_nSelectedRegiment] != null )
		{
			m_RegimentArray[m_nSelectedRegiment].Move( nMask );
		}
	}

	public void MoveTo( Vector2 vPos )
	{
		if( m_RegimentArray[m_nSelectedRegiment] != null )
		{
			m_RegimentArray[m_nSelectedRegiment].MoveTo( vPos );
		}
	}

	public void StopMove()
	{
		if( m_RegimentArray[m_nSelectedRegiment] != null )
		{
			m_RegimentArray[m_nSelectedRegiment].StopMove();
		}
	}
	
	public bool Resolve( ref ShotContainer Sc, BattleField map )
	{
		int i = 0;
		// The index moves forward only when a slot survives or is refilled, because a removal
		// moves the last regiment into slot i and that one still has to be resolved.
		while( i < m_RegimentArray.Length )
		{
			if( m_RegimentArray[i].Resolve( ref Sc, map ) )
			{
				UNIT_TYPE uTType = m_RegimentArray[i].m_UType;
				if( uTType == UNIT_TYPE.UType_Artillry )
				{
					SetHudCannonValue( -1 );
				}

				m_RegimentArray[i].DisableTargetPosition( true );
				m_RegimentArray[i].Destroy();

				// When the reserve cannot refill the slot, the regiment is removed for good. For
				// example, with 3 slots and slot 0 lost, slot 2 moves to 0 and the array shrinks
				// to 2.
				if( !RegenerateRegiment( i, uTType ) )
				{
					// Si on supprime un régiment, on intervertie avec le dernier, et on réduit d'1 pour virer le dernier slot
					if( i < (m_RegimentArray.Length - 1) )
					{
						// The old last slot now sits at i. A selection that pointed at i is
						// reapplied to it, and a selection that pointed at the old last index
						// follows it to i.
						m_RegimentArray[i] = m_RegimentArray[m_RegimentArray.Length-1];
						if( i == m_nSelectedRegiment )
						{
							SetSelection( m_nSelectedRegiment, true );
							SetHudRegimentType( m_RegimentArray[m_nSelectedRegiment].m_UType );
						}
						if( m_nSelectedRegiment == m_RegimentArray.Length - 1 )
						{
							m_nSelectedRegiment = i;
							SetSelection( m_nSelectedRegiment, true );
						}
					}
					// Sinon, on retire le dernier
					else if( i == m_nSelectedRegiment && m_nSelectedRegiment != 0 )
					{
						m_nSelectedRegiment = 0;
						SetSelection( m_nSelectedRegiment, true );
						SetHudRegimentType( m_RegimentArray[m_nSelectedRegiment].m_UType );
					}

					// Drops the duplicated last slot. If the selection now lies past the end, it
					// becomes -1, which happens when the last regiment is removed.
					System.Array.Resize<Regiment>( ref m_RegimentArray, m_RegimentArray.Length - 1 );

					if( m_nSelectedRegiment >= m_RegimentArray.Length )
					{
						m_nSelectedRegiment = -1;
					}
				}
				else
				{
					i++;
				}
			}
			else
			{
				i++;
			}
		}

		// Returns true once the army has no regiments left.
		return ( m_RegimentArray.Length == 0 );
	}

	public bool RegenerateRegiment( int nId, UNIT_TYPE uType )
	{
		// No reinforcements are drawn after a retreat, so Resolve removes the slot instead.
		if( m_bIsRetreat ) return false;

		GameConfig cfg = GameSingleton.Instance.gameConfig;
		int nRegCount = -1;
		// Read before the slot is replaced, so the new regiment takes the same Y position as the
		// one it replaces.
		int nYPosition = m_RegimentArray[nId].m_nYPosition;

		switch( uType )
		{
			case UNIT_TYPE.UType_Infantry:
				nRegCount = Mathf.Min( m_ArmyReserve.nInf, cfg.BattleInfUnitsCount );
				m_ArmyReserve.nInf = Mathf.Max( 0, (m_ArmyReserve.nInf - nRegCount) );
				
				if( nRegCount > 0 )
				{
					m_RegimentArray[nId] = new Infantry();
				}
			break;

			case UNIT_TYPE.UType_Cavalry:
				nRegCount = Mathf.Min( m_ArmyReserve.nCav, cfg.BattleCavUnitsCount );
				m_ArmyReserve.nCav = Mathf.Max( 0, (m_ArmyReserve.nCav - nRegCount) );
				
				if( nRegCount > 0 )
				{
					m_RegimentArray[nId] = new Cavalry();
				}
			break;

			case UNIT_TYPE.UType_Artillry:
				nRegCount = Mathf.Min( m_ArmyReserve.nArt, cfg.BattleArtUnitsCount );
				m_ArmyReserve.nArt = Mathf.Max( 0, (m_ArmyReserve.nArt - nRegCount) );
				
				if( nRegCount > 0 )
				{
					m_RegimentArray[nId] = new Artillery();
				}
			break;
		}

		// For example, a reserve of 30 with a cap of 20 gives 20 units now and 10 next time, then
		// false. An unknown type leaves the count at -1 and also returns false.
		if( nRegCount > 0 )
		{
			m_RegimentArray[nId].SetArmyInfos( this );
			m_RegimentArray[nId].Initialize( nRegCount , nYPosition );

			// The new object replaces the old one, so the selection is reapplied to mark it as
			// selected.
			if( nId == m_nSelectedRegiment )
			{
				SetSelection( m_nSelectedRegiment, true );
			}

			return true;
		}

		return false;
	}

	// Bridge
	public void ResolveBridge( BattleField map )
	{
		int i = 0;
		while( i < m_RegimentArray.Length )
		{
			// Uses the same swap-with-last removal as Resolve, but with no reserve refill.
			if( m_RegimentArray[i].ResolveBridge( map ) )
			{
				m_RegimentArray[i].Destroy();
				// Si on supprime un régiment, on intervertie avec le dernier, et on réduit d'1 pour virer le dernier slot
				if( i < (m_RegimentArray.Length - 1) )
				{
					m_RegimentArray[i] = m_RegimentArray[m_RegimentArray.Length-1];
					if( i == m_nSelectedRegiment )
					{
						SetHudRegimentType( m_RegimentArray[m_nSelectedRegiment].m_UType );
					}
					if( m_nSelectedRegiment == (m_RegimentArray.Length - 1) )
					{
						m_nSelectedRegiment = i;
						SetSelection( m_nSelectedRegiment, true );
					}
				}
				// Sinon, on retire le dernier
				else if( i == m_nSelectedRegiment && m_nSelectedRegiment != 0 )
				{
					m_nSelectedRegiment = 0;
					SetSelection( m_nSelectedRegiment, true );
					SetHudRegimentType( m_RegimentArray[m_nSelectedRegiment].m_UType );
				}

				System.Array.Resize<Regiment>( ref m_RegimentArray, (m_RegimentArray.Length - 1) );
			}
			else
			{
				i++;
			}
		}
	}

	public void SetHudCannonValue( float fPercent )
	{
		if( m_Hud != null )
		{
			// The value -1 hides the gauge; any other value shows it.
			m_Hud.CanonJaugeObject.SetActiveRecursively( (fPercent != -1) );

			if( fPercent != -1 && m_Hud.CanonJaugeSprite != null )
			{
				m_Hud.CanonJaugeSprite.gameObject.transform.localScale = new Vector3( fPercent, 1, 1 );
				Rect uvs = m_Hud.CanonJaugeSprite.GetUVs();
				// The UV width grows linearly with fPercent; for example, 0.5 gives 116.5/1024.
				uvs.width = (fPercent * 233) / 1024;
				m_Hud.CanonJaugeSprite.SetUVs( uvs );
			}
		}
	}

	public void SetHudCannonAmmunition( int nAmmu )
	{
		if( m_Hud != null && m_Hud.CannonAmmunition != null )
		{
			// The value -1 hides the label, but the text is still rebuilt.
			m_Hud.CannonAmmunition.gameObject.SetActiveRecursively( (nAmmu != -1) );

			string szStr = LangManager.GetInstance().GetString("str_battle_canonball");
			// Puts the count into the localized template in place of %CANNONBALL%.
			szStr = szStr.Replace( "%CANNONBALL%" , nAmmu.ToString() );
			if( m_Hud.CannonAmmunition != null )
			{
				m_Hud.CannonAmmunition.Text = szStr;
			}
		}
	}

	public void SetHudRegimentType( UNIT_TYPE uType )
	{
		if( m_Hud != null )
		{
			m_Hud.RegIcon.PlayAnim( (int)uType );
		}
	}

	public int GetSelectedRegiment( Vector2 vPos )
	{
		for( int i=0; i < m_RegimentArray.Length; ++i )
		{
			if( m_RegimentArray[i].IsSelected( vPos ) && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire )
			{
				return i;
			}
		}

		return -1;
	}
	public int GetActualRegiment()
	{
		return m_nSelectedRegiment;
	}

	public int GetAliveType()
	{
		int nType = 0;
		if( m_RegimentArray != null )
		{
			for( int i=0; i < m_RegimentArray.Length; ++i )
			{
				if( m_RegimentArray[i] != null && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire )
				{
					// Sets one bit per non-retiring regiment type, masked to 0..31; for example, a
					// type value of 2 sets bit 4.
					nType |= ( 1 << ((int)m_RegimentArray[i].m_UType & 31) );
				}
			}
		}

		return nType;
	}

	public Vector2 GetPointOfFire( UNIT_TYPE uType )
	{
		for( int i=0; i < m_RegimentArray.Length; ++i )
		{
			if( m_RegimentArray[i].m_UType == uType && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire )
			{
				return m_RegimentArray[i].GetPointOfFire();
			}
		}

		Vector2 vPos = Vector2.zero;

		// With no live regiment of that type, the point falls on this army's map edge at y 0.
		vPos.x = GetBattleSide() == BATTLE_SIDE.BS_Left ? Regiment.GetMapMinX() : Regiment.GetMapMaxX();

		return vPos;
	}

	public Rect GetZoneOfFire( UNIT_TYPE uType )
	{
		for( int i=0; i < m_RegimentArray.Length; ++i )
		{
			if( m_RegimentArray[i].m_UType == uType && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire )
			{
				return m_RegimentArray[i].GetZoneOfFire();
			}
		}

		// Fallback when no live regiment of that type exists: a fixed 10 by 10 rect at the origin.
		return new Rect( 0, 0, 10, 10 );
	}

	public float GetRegimentSpeed( UNIT_TYPE uType )
	{
		for( int i=0; i < m_RegimentArray.Length; ++i )
		{
			// Unlike the other lookups, this one also matches retiring regiments.
			if( m_RegimentArray[i].m_UType == uType )
			{
				return m_RegimentArray[i].GetUnitSpeed();
			}
		}

		return 0.0f;
	}

	public Vector2 GetRegimentDistanceTo( UNIT_TYPE uType, Vector2 vPos )
	{
		if( !IsDeadTroup( uType ) )
		{
			Vector2 vPtOfFire = GetPointOfFire( uType );
			// A point of fire exactly at zero is treated like no regiment, and a zero vector is
			// returned.
			if( vPtOfFire != Vector2.zero )
			{
				return vPtOfFire - vPos;
			}
		}

		return new Vector2(0,0);
	}

	public Regiment GetRegiment( UNIT_TYPE uType )
	{
		for( int i=0; i < m_RegimentArray.Length; ++i )
		{
			if( m_RegimentArray[i].m_UType == uType && m_RegimentArray[i].GetMoveMode() != RegMoveMode.Move_Retire )
			{
				return m_RegimentArray[i];
			}
		}

		return null;
	}

	public Regiment GetRegimentById( int nId )
	{
		// Returns null for -1 or for an index past the end.
		if( nId < m_RegimentArray.Length && nId != -1 )
		{
			return m_RegimentArray[nId];
		}

		return null;
	}

	public void RemoveArtillery()
	{
		// Called after the cannon runs out of ammunition and retreats; SetSelection then skips the
		// retiring slot.
		ChangeSelection( 1 );
	}

	public ArmyRegimentInfo GetSurvivor()
	{
		ArmyRegimentInfo aReg = new ArmyRegimentInfo();

		aReg.nArt = 0;
		aReg.nInf = 0;
		aReg.nCav = 0;

		if( m_RegimentArray != null )
		{
			for( int i=0; i < m_RegimentArray.Length; ++i )
			{
				if( m_RegimentArray[i] != null )
				{
					switch( m_RegimentArray[i].m_UType )
					{
						case UNIT_TYPE.UType_Infantry :
							// The reserve of a type is added once for each regiment of that type.
							aReg.nInf += m_RegimentArray[i].GetSurvivorCount() + m_ArmyReserve.nInf;
						break;

						case UNIT_TYPE.UType_Cavalry :
							aReg.nCav += m_RegimentArray[i].GetSurvivorCount() + m_ArmyReserve.nCav;
						break;

						case UNIT_TYPE.UType_Artillry :
							aReg.nArt += m_RegimentArray[i].GetSurvivorCount() + m_ArmyReserve.nArt;
						break;
					}
				}
			}
		}

		return aReg;
	}
	
	public int GetSoldiersCount()
	{
		int nSoldiersCount = 0;

		if( m_RegimentArray != null )
		{
			for( int i=0; i < m_RegimentArray.Length; ++i )
			{
				if( m_RegimentArray[i] != null )
				{
					switch( m_RegimentArray[i].m_UType )
					{
						case UNIT_TYPE.UType_Infantry :
							// Counts field survivors plus reserves across all types; the
							// constructor uses this for m_nStartUnitCount.
							nSoldiersCount += m_RegimentArray[i].GetSurvivorCount() + m_ArmyReserve.nInf;
						break;

						case UNIT_TYPE.UType_Cavalry :
							nSoldiersCount += m_RegimentArray[i].GetSurvivorCount() + m_ArmyReserve.nCav;
						break;

						case UNIT_TYPE.UType_Artillry :
							nSoldiersCount += m_RegimentArray[i].GetSurvivorCount() + m_ArmyReserve.nArt;
						break;
					}
				}
			}
		}

		return nSoldiersCount;
	}

	public void AddDeathUnit( Units unit )
	{
		// The unit is kept until ClearDeathUnits or Destroy is called.
		m_DeathsUnitList.Add( unit );
	}

	public void ClearDeathUnits()
	{
		foreach( Units unit in m_DeathsUnitList )
		{
			unit.Destroy();
		}

		m_DeathsUnitList.Clear();
	}

	public void Halte()
	{
		if( m_RegimentArray != null )
		{
			for( int i=0; i < m_RegimentArray.Length; ++i )
			{
				if( m_RegimentArray[i] != null )
				{
					// Forwards the halt to every regiment present, selected or not.
					m_RegimentArray[i].Halte();
				}
			}
		}
	}
}

/*
 * Drives an army without a player. Each frame it first checks whether the army should retreat.
 * Then, depending on the side's difficulty, it updates one randomly chosen troop type, two
 * distinct types, or every type. Each type's RegStrategieInfo entry in m_RegStratInfos carries its
 * state from frame to frame: current action, chosen target type, current sub-action, and the
 * timestamps that pace decisions, sub-actions and artillery shots. UpdateForType re-decides
 * through TakeDecision and SelectTarget, then UpdateAttack or UpdateWait turn that decision into
 * Move, Fire, Reorganize and EndFire calls on the regiment. The constructor allocates this state
 * and calls Reset, which restores it for a new battle.
 */
using UnityEngine;

public class BattleControllerIA : BattleController {
	// probability to change action
	float m_fTimeToTakeDecision = 1f;
	// the IA not always choose the good troup action: this is the percent to have a natural user action
	float m_fPrecisionPercent = 100.0f;
	// update time in secondes
	float m_fMoveUpdateTime;
	// time beetween two sub actions
	float m_fTimeBeetweenSubAction = 0.2f;
	// time between two artillery shoot (just for artillery)
	float m_fTimeBeforeTwoArtShoot = 1f;
	// percent to finish the fire before start to move
	float m_PercentToFinishFireBeforeMove = 100f;
	
	// Three differents units selected (Easy = 1, Medium = 2 , Hard = 3)
	UNIT_TYPE m_SelectedTroup = UNIT_TYPE.UType_Count;
	/// <summary>
	/// Medium difficulty uses only the first two slots, and m_SelectedTroup above plays the same
	/// role for Easy; UType_Count marks an empty slot, and Reset empties every slot.
	/// </summary>
	UNIT_TYPE[] m_SelectedTroupArray;
	
	/// <summary>
	/// The slot array is allocated before Reset runs so Reset can clear it; the strategy array gets
	/// one entry per unit type, filled by Reset.
	/// </summary>
	public BattleControllerIA () {
		// we take the vars
		m_bIsSelectionShow = false;
		MapInfo t_mapInfo = GameSingleton.Instance.GetMapInfo();

		m_SelectedTroupArray = new UNIT_TYPE[ 3 ];

		m_RegStratInfos = new RegStrategieInfo[ (int)UNIT_TYPE.UType_Count ];
		Reset();
	}
	public override void Destroy() {
		base.Destroy();
		m_SelectedTroupArray = null;
	}
	
	// Reset the vars for a new battle
	public override void Reset() {
		// Existing entries are reused. Each one is marked active and given a completed action, so
		// its first update takes a decision at once. Its sub-action time is set to -1, so the
		// first sub-action is not delayed.
		for ( int n = 0; n < (int)UNIT_TYPE.UType_Count; n++ )
		{
			if ( m_RegStratInfos[n] == null ){
				m_RegStratInfos[n] = new RegStrategieInfo();
			}
			m_RegStratInfos[n].m_bIsActive = true;
			m_RegStratInfos[n].m_ThisTroup = (UNIT_TYPE)n;
			m_RegStratInfos[n].m_LastAction = TroupAction.Act_Complete;
			m_RegStratInfos[n].m_LastSubAction = SubAction.Act_Complete;
			m_RegStratInfos[n].m_fLastTimeDecision = Time.time;
			m_RegStratInfos[n].m_fLastTimeSub = -1.0f;
			m_RegStratInfos[n].m_fLastArtShootTime = -1.0f;
			// Spreads m_fHitPrecision uniformly over 100 ± (100 − m_fPrecisionPercent): at the
			// default 100 every troop gets exactly 100, at 80 a value from 80 to 120.
			float t_fP = 100f - m_fPrecisionPercent;
			m_RegStratInfos[n].m_fHitPrecision = 100f + Random.Range( -t_fP, t_fP );
			m_RegStratInfos[n].m_LastTargetTroup = UNIT_TYPE.UType_Count;
		}
		// Null only after Destroy; emptying the slots makes SelectTroup draw new troops on the
		// next Update.
		if ( m_SelectedTroupArray != null ) {
			for ( int n = 0; n < m_SelectedTroupArray.Length; n++ ) {
				m_SelectedTroupArray[n] = UNIT_TYPE.UType_Count;
			}
		}
	}
	
	// Main method of the controller
	public override void Update(Army pArmy, Army pOpponent, BattleField map) {
		// Retreat has priority: a surrounded army spends the whole frame retreating.
		if ( Surrounded ( pArmy, pOpponent ) )
		{
			pArmy.Retreat();
			return;
		}
		MapInfo t_mapInfo = GameSingleton.Instance.GetMapInfo();
		GameDifficulty t_gameDiff = t_mapInfo.GetDifficulty( pArmy.GetArmySide() );
		// Mask 7 keeps the three lowest type bits, so Easy mode filters nothing beyond those bits.
		int nAllowMask = 7;
		switch ( t_gameDiff )
		{
		case GameDifficulty.GDiff_Easy : 
				// we select one unit
			SelectTroup( ref m_SelectedTroup, pArmy, pOpponent, map, nAllowMask );
			UpdateForType( pArmy, pOpponent, m_SelectedTroup, map );
			break;
		case GameDifficulty.GDiff_Medium :
			{
				for ( int n = 0; n < 2; n++ )
				{
					// Each slot excludes the type held by the other slot, so the two slots keep
					// different troop types; slot 0 is chosen first, and slot 1 then excludes that
					// fresh choice.
					nAllowMask = ~( 1 << (int)m_SelectedTroupArray[1-n] );
					SelectTroup( ref m_SelectedTroupArray[n], pArmy, pOpponent, map, nAllowMask );
					// SelectTroup leaves UType_Count when no allowed type is alive, and that slot
					// is then skipped.
					if ( m_SelectedTroupArray[n] != UNIT_TYPE.UType_Count ) {
						UpdateForType ( pArmy, pOpponent, m_SelectedTroupArray[n], map );
					}
				}
			break;
			}
		case GameDifficulty.GDiff_Hard :
			{
				// Hard mode updates every troop type each frame; dead types are switched off
				// inside UpdateForType.
				for ( int n = 0; n < m_RegStratInfos.Length; n++ )
				{
					UpdateForType ( pArmy, pOpponent, m_RegStratInfos[n].m_ThisTroup, map );
				}
			break;
			}
		default : break;
		}
	}
	
	// We select the troup of the battle for a specific unit
	public void SelectTroup( ref UNIT_TYPE utype, Army pArmy, Army pOpponent, BattleField map, int nAllowMask ) {
		// A slot keeps its troop until that troop dies; only then, or while the slot is unset, is
		// a new one drawn.
		if ( ( utype == UNIT_TYPE.UType_Count ) || ( pArmy.IsDeadTroup( utype ) ) ) {
			int t_aliveType = pArmy.GetAliveType() & nAllowMask; 
			// Counts the allowed, alive types among artillery, infantry and cavalry by shifting
			// each bit down to 0 or 1.
			int t_typeCount = ( ( t_aliveType & ( 1 << ( (int)UNIT_TYPE.UType_Artillry ) ) ) >> (int)UNIT_TYPE.UType_Artillry ) +
							  ( ( t_aliveType & ( 1 << ( (int)UNIT_TYPE.UType_Infantry ) ) ) >> (int)UNIT_TYPE.UType_Infantry ) +
							  ( ( t_aliveType & ( 1 << ( (int)UNIT_TYPE.UType_Cavalry  ) ) ) >> (int)UNIT_TYPE.UType_Cavalry  );
			// When no type qualifies, utype is left as it was, which may still be the dead type.
			if ( t_typeCount > 0 )
			{
				// Random.Range with ints excludes the upper bound, so t_alea indexes the set bits;
				// the loop counts set bits in j. Example: with two bits set and t_alea 1, the
				// first set bit only raises j to 1, and the second one is returned.
				int t_alea = Random.Range( 0, t_typeCount );
				int j = 0;
				for ( int i = 0; i < (int)UNIT_TYPE.UType_Count; i++ )
				{
					if ( ( t_aliveType & (1 << i) ) != 0 )
					{
						if ( t_alea == j ) {
							utype = (UNIT_TYPE)i;
							return;
						}
						j++;
					}
				}
				utype = UNIT_TYPE.UType_Count;
			}
		}
	}
	
	// Update for a specific unit type
	public void UpdateForType( Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map ) {
		// Entries are indexed by type, so uType must be a real type, not UType_Count.
		RegStrategieInfo t_strat = m_RegStratInfos[(int)uType];
		if ( t_strat != null && t_strat.m_bIsActive )
		{
			// A dead troop is switched off for the rest of the battle; only Reset reactivates it.
			if ( pArmy.IsDeadTroup ( uType ) ) {
				t_strat.m_bIsActive = false;
				return;
			}
			float t_time = Time.time;
			
			float t_timeElapsed = t_time - t_strat.m_fLastTimeDecision;
			TroupAction t_act = t_strat.m_LastAction;
			// An attack ends as soon as its target type has no living members, which forces a new
			// decision below in the same frame.
			switch ( t_act )
			{
			case TroupAction.Act_Attack :
				if ( this.IsAttackComplete ( pOpponent, t_strat ) )
				{
					t_strat.m_LastAction = TroupAction.Act_Complete;
				}
				break;
			}
			
			// m_fTimeToTakeDecision is compared with elapsed seconds. A troop re-decides once its
			// last decision is older than that, or as soon as its action is complete. UpdateWait
			// always completes its action, so a waiting troop re-decides every frame.
			if ( ( t_timeElapsed > m_fTimeToTakeDecision ) || ( t_strat.m_LastAction == TroupAction.Act_Complete ) )
			{
				TakeDecision( pArmy, pOpponent, t_strat );
				t_strat.m_fLastTimeDecision = t_time;
			}
			
			switch ( t_strat.m_LastAction )
			{
			case TroupAction.Act_Attack :
				UpdateAttack ( pArmy, pOpponent, uType, map );
				break;
			case TroupAction.Act_Wait :
				UpdateWait( pArmy, pOpponent, uType );
				break;
			}
		}
	}
	
	// We Take a decision for a specific regiment
	public void TakeDecision( Army pArmy, Army pOpponent, RegStrategieInfo Strat ) {
		TakeOffensiveDecision( pArmy, pOpponent, Strat );
	}
	
	// Decision of a unit in offensive
	public void TakeOffensiveDecision( Army pArmy, Army pOpponent, RegStrategieInfo Strat ) {
		// we select the first target we can see
		if ( SelectTarget( pArmy, pOpponent, ref Strat ) ) {
			// A troop attacks whenever SelectTarget reports a target; otherwise it waits.
			Strat.m_LastAction = TroupAction.Act_Attack;
		}
		else {
			Strat.m_LastAction = TroupAction.Act_Wait;
		}
	}
	
	// Select a target for a specific regiment
	public bool SelectTarget( Army pArmy, Army pOpponent, ref RegStrategieInfo Strat ) {
		// Offsets are measured from this troop's point of fire; an opponent type for which
		// GetRegimentDistanceTo returns the zero vector is skipped.
		Vector2 uPos = pArmy.GetPointOfFire( Strat.m_ThisTroup );
		// -1 marks "no candidate yet"; stored distances are absolute values or squares, so they
		// are never negative.
		float fDist = -1f;
		bool bHasFirstTarget = false;
		BATTLE_SIDE t_armySide = pArmy.GetBattleSide();
		for ( int i = 0; i < (int)UNIT_TYPE.UType_Count; i++ )
		{
			Vector2 targPos = pOpponent.GetRegimentDistanceTo( (UNIT_TYPE)i, uPos );
			if ( targPos != Vector2.zero ) {
				// Artillery ranks targets by the absolute y offset alone, ignoring x.
				if ( Strat.m_ThisTroup == UNIT_TYPE.UType_Artillry ) {
					if ( ( Mathf.Abs( targPos.y ) < fDist ) || ( fDist == -1 ) ) {
						Strat.m_TargetTroup = (UNIT_TYPE)i;
						fDist = Mathf.Abs( targPos.y );
					}
				}
				else if ( Strat.m_ThisTroup == UNIT_TYPE.UType_Infantry ) {
					// Infantry picks the smallest squared distance; comparing squares avoids a
					// square root and keeps the same order.
					float tmpDist = targPos.x * targPos.x + targPos.y * targPos.y;
					if ( ( tmpDist < fDist ) || ( fDist == -1 ) ) {
						Strat.m_TargetTroup = (UNIT_TYPE)i;
						fDist = tmpDist;
					}
				}
				else if ( ( ( targPos.x < 0.0f ) && ( t_armySide == BATTLE_SIDE.BS_Right ) ) ||
						  ( ( targPos.x > 0.0f ) && ( t_armySide == BATTLE_SIDE.BS_Left  ) ) ) {
					// Cavalry only considers targets ahead of it, meaning negative x offsets for
					// the right side and positive ones for the left, and picks the nearest of
					// those by squared distance.
					float tmpDist = targPos.x * targPos.x + targPos.y * targPos.y;
					if ( ( tmpDist < fDist ) || ( fDist == -1 ) ) {
						Strat.m_TargetTroup = (UNIT_TYPE)i;
						fDist = tmpDist;
					}
				}
				else
				{
					// A target behind the cavalry is not chosen, but it is remembered so the troop
					// still reports a target.
					bHasFirstTarget = true;
				}
			}
		}
		// With no candidate chosen, the target is cleared to UType_Count; the result is then true
		// only when a cavalry troop skipped a target behind it.
		if ( fDist == -1 ) {
			Strat.m_TargetTroup = UNIT_TYPE.UType_Count;
			return bHasFirstTarget;
		}
		return true;
	}
	
	// Return true if the attack is complete. Mean that the unit has to calle again a decision
	public bool IsAttackComplete( Army pOpponent, RegStrategieInfo Strat ) {
		// GetAliveType is a mask with one bit per type, as in SelectTroup; the attack is complete
		// once the target's bit is clear.
		int t_oppAlive = pOpponent.GetAliveType();
		return ( ( t_oppAlive & ( 1 << (int)Strat.m_TargetTroup ) ) == 0 );
	}
	
	// Update the regiment when it attack a target
	public void UpdateAttack( Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map ) {
		Regiment uReg = pArmy.GetRegiment( uType );
		RegStrategieInfo Strat = m_RegStratInfos[(int)uType];
		float t_time = Time.time;
		if ( uReg != null )
		{
			BATTLE_SIDE uSide = pArmy.GetBattleSide();
			
			// Computed before the cavalry re-targeting below, so only a change made by a decision
			// counts as a target change.
			bool bTargetChange = ( Strat.m_LastTargetTroup != Strat.m_TargetTroup );
			Strat.m_LastTargetTroup = Strat.m_TargetTroup;
			
			Vector2 vTargetPoint = pOpponent.GetPointOfFire( Strat.m_TargetTroup );
			Rect vTargetRect = pOpponent.GetZoneOfFire( Strat.m_TargetTroup );
			
			float t_oppSpeed = pOpponent.GetRegimentSpeed( Strat.m_TargetTroup );
			
			// Cavalry that has passed its target's point of fire (x below it on the right side,
			// above it on the left) picks a new target and reloads the target data.
			// m_LastTargetTroup is updated too, so this switch is not treated as a target change.
			if ( uReg.m_UType == UNIT_TYPE.UType_Cavalry )
			{
				float t_armyX = uReg.GetUnitX();
				if ( ( ( t_armyX < vTargetPoint.x ) && ( pArmy.GetBattleSide() == BATTLE_SIDE.BS_Right ) ) ||
				     ( ( t_armyX > vTargetPoint.x ) && ( pArmy.GetBattleSide() == BATTLE_SIDE.BS_Left ) ) ) {
					SelectTarget( pArmy, pOpponent, ref Strat );
					Strat.m_LastTargetTroup = Strat.m_TargetTroup;
					vTargetPoint = pOpponent.GetPointOfFire( Strat.m_TargetTroup );
					vTargetRect = pOpponent.GetZoneOfFire( Strat.m_TargetTroup );
					t_oppSpeed = pOpponent.GetRegimentSpeed( Strat.m_TargetTroup );
				}
			}
				
			// A mask of 0 means no movement toward the target zone is needed; IsInLineOfFire may
			// adjust vTargetPoint through ref before it is aimed at.
			int nMoveMask = GetMoveMask( uReg, vTargetRect, uSide, map, false );
			bool t_isInLineOfFire = IsInLineOfFire( uReg, pOpponent.GetRegiment( Strat.m_TargetTroup ), uSide, ref vTargetPoint );
			
			// Arrival ends a Move sub-action and stamps the time, so the next sub-action waits
			// m_fTimeBeetweenSubAction.
			if ( ( nMoveMask == 0 ) || ( t_isInLineOfFire ) )
			{
				// we have arrived
				if ( Strat.m_LastSubAction == SubAction.Act_Move )
				{	// we arrived, we have to fire
					Strat.m_LastSubAction = SubAction.Act_Complete;
					Strat.m_fLastTimeSub = t_time;
				}
			}
			
			// The roll is 0 to 99, so with m_PercentToFinishFireBeforeMove at 100 a pending move
			// never cuts fire short; only a target change stops it.
			if ( ( nMoveMask != 0 ) && ( Strat.m_LastSubAction == SubAction.Act_Fire ) ) {
				int alea = Random.Range( 0, 100 );
				if ( ( alea > m_PercentToFinishFireBeforeMove ) || ( bTargetChange ) )
				{
					Strat.m_LastSubAction = SubAction.Act_Complete;
					Debug.Log("#### StopFire");
					uReg.StopFire();
					Strat.m_fLastTimeSub = t_time;
				}
			}
			
			// Cavalry never keeps a sub-action across frames, so it chooses again at every allowed
			// tick.
			if ( uType == UNIT_TYPE.UType_Cavalry ) {
				Strat.m_LastSubAction = SubAction.Act_Complete;
			}
				
			// Sub-actions are paced from m_fLastTimeSub, which is only refreshed on arrival and
			// when fire is stopped.
			if ( t_time - Strat.m_fLastTimeSub > m_fTimeBeetweenSubAction )
			{
				if ( Strat.m_LastSubAction == SubAction.Act_Complete )
				{
					// Moving is chosen only when a move is needed and the target is not yet in
					// line of fire; the MA_Unit_In_Range bit turns it into firing while moving.
					if ( ( nMoveMask != 0 ) && ( !t_isInLineOfFire ) )
					{
						Strat.m_LastSubAction = SubAction.Act_Move;
						if ( ( nMoveMask & (int)MoveActions.MA_Unit_In_Range ) != 0 ) {
							Strat.m_LastSubAction = SubAction.Act_MoveAndFire;
						}
					}
					else
					{
						Strat.m_LastSubAction = SubAction.Act_Fire;
					}
				}
				switch ( Strat.m_LastSubAction )
				{
				// Move stays the sub-action until the arrival check above completes it.
				case SubAction.Act_Move :
					{
						uReg.Move( nMoveMask );
						break;
					}
				case SubAction.Act_Fire :
					{
						// The m_fTimeBeforeTwoArtShoot gate wraps both branches, so every troop
						// type waits on it, but only the artillery branch refreshes
						// m_fLastArtShootTime.
						if ( ( t_time - Strat.m_fLastArtShootTime ) > m_fTimeBeforeTwoArtShoot ) {
							if ( uType == UNIT_TYPE.UType_Artillry ) {
								// On ActR_Fire the artillery keeps firing and the sub-action stays
								// Fire for the next tick. ActR_Endfire ends the fire, starts the
								// delay before the next shot and completes the sub-action.
								RegimentAction t_ruReturn = uReg.ComputeFire( vTargetPoint, Strat.m_fHitPrecision, t_oppSpeed );
								switch ( t_ruReturn )
								{
								case RegimentAction.ActR_Fire :
									uReg.Fire();
									break;
								case RegimentAction.ActR_Endfire :
									uReg.EndFire();
									Strat.m_fLastArtShootTime = t_time;
									Strat.m_LastSubAction = SubAction.Act_Complete;
									break;
								}
							}
							else
							{
								// Other troops reorganize, fire once and complete, so a new
								// sub-action is chosen at the next tick.
								uReg.Reorganize(0);
								uReg.Fire();
								Strat.m_LastSubAction = SubAction.Act_Complete;
							}
						}
						
						break;
					}
				case SubAction.Act_MoveAndFire :
					{
						uReg.Reorganize(0);
						uReg.Fire();
						uReg.Move( nMoveMask );
						Strat.m_LastSubAction = SubAction.Act_Complete;
						break;
					}
				}
			}
		}
	}
	
	// Update the unit when it wait
	public void UpdateWait(Army pArmy, Army pOpponent, UNIT_TYPE uType) {
		Regiment uReg = pArmy.GetRegiment( uType );
		RegStrategieInfo Strat = m_RegStratInfos[(int)uType];
		if ( uReg != null )
		{
			int nMoveMask = 0;
			// Only cavalry moves while waiting, with mask 2 on the left side and 1 on the right;
			// other troops get Move(0).
			if ( uType == UNIT_TYPE.UType_Cavalry ) {
				nMoveMask = ( pArmy.GetBattleSide() == BATTLE_SIDE.BS_Left ) ? 2 : 1;
			}
			uReg.Move( nMoveMask );
			// Completing the action makes UpdateForType take a new decision on the next frame.
			Strat.m_LastAction = TroupAction.Act_Complete;
		}
	}
	
	// Update regiment behavior for artillery defending
	public void UpdateArtilleryDefend( Army pArmy, Army pOpponent) {
		
	}
	
	// Update regiment behavior for infantry defending
	public void UpdateInfantryDefend( Army pArmy, Army pOpponent) {
	}
	
	// Update regiment behavior for cavalry defending
	public void UpdateCavalryDefend( Army pArmy, Army pOpponent) {
	}
	
	// Does the Army send to the Ia is surrounded?
	public bool Surrounded( Army pArmy, Army pOpponent ) {
		// Retreats when the army's share of starting units is more than twice its current share of
		// soldiers. Example: 10 starting units each gives fCount 1; 40 soldiers against 100 gives
		// fSoldier 0.4, and 1 > 0.8 means retreat, while 60 against 100 gives 1.2 and no retreat.
		// An opponent soldier count of zero makes fSoldier infinite or NaN under float division,
		// so the result is false.
		float fCount = (float)pArmy.m_nStartUnitCount / (float)pOpponent.m_nStartUnitCount;
		float fSoldier = (float)pArmy.GetSoldiersCount() / (float)pOpponent.GetSoldiersCount();
		return ( fCount > 2 * fSoldier );
	}
	
}

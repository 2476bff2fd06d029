/*
 * Turns touches on iPhone, or the left mouse button elsewhere, into orders for the army's selected
 * regiment, then carries out those orders every frame for each regiment. A touch on an enemy
 * regiment gives an attack order and a touch on empty ground a move order. A touch on one of the
 * army's own regiments selects it, or reorganizes it when tapped twice. Orders live in
 * m_RegStratInfos as RSMove_Unit or RSMove_Pos, with a target type or position. UpdateForType
 * moves the regiment, fires when the target is in line of fire, and drops the order back to
 * RSMove_None on arrival or when the target type dies.
 */
using UnityEngine;

public class BattleControllerTouchPad : BattleController {
	public enum TPBattleBtnType {
		Btn_Fire = 0,
		Btn_Formation,
		Btn_Retreat,
		Btn_Count
	}
	
	public const float DOUBLE_TOUCH_TIME = 0.3f;			// Time for two after two taps
	
	public bool                 m_bRetreatPress;
    public bool                 m_bFormationPress;
    public bool                 m_bFirePress;
	public bool 				m_bIsMoving;
	public bool 				m_bFireStarted;
	
	public float 				m_LastTouchTime = -1;
	
	public GameObject           m_TouchPadObject;
    public UIActionBtn			m_RetreatButton;
    public UIActionBtn			m_PauseButton;

	/// <summary>
	/// Buttons are looked up first; then one strategy entry per unit type is allocated and
	/// initialized by Reset.
	/// </summary>
	public BattleControllerTouchPad( GameObject Tp ) {
		m_TouchPadObject = Tp;
		
		InitObject();
		
		m_RegStratInfos = new RegStrategieInfo[ (int)UNIT_TYPE.UType_Count ];
		Reset();
	}
	
	override public void Reset() {
		// Clears every order to RSMove_None and sets the pause between shots, 2 seconds for
		// artillery and 0.2 for other types; existing entries are reused.
		for ( int n = 0; n < (int)UNIT_TYPE.UType_Count; n++ )
		{
			if ( m_RegStratInfos[n] == null ){
				m_RegStratInfos[n] = new RegStrategieInfo();
			}
			m_RegStratInfos[n].m_bIsActive = true;
			m_RegStratInfos[n].m_ThisTroup = (UNIT_TYPE)n;
			
			m_RegStratInfos[n].m_StratMove = RegStrategieMove.RSMove_None;

			m_RegStratInfos[n].m_fTimeBeetwentwoShoot = ( n == (int)UNIT_TYPE.UType_Artillry ) ? 2.0f : 0.2f;
		}
	}
	
	public void InitObject() {
		if ( m_TouchPadObject != null )
		{
			// The touch pad hierarchy is activated first because GameObject.Find only returns
			// active objects, and the buttons are found by name.
			m_TouchPadObject.SetActiveRecursively( true );
			m_RetreatButton = GameObject.Find( "Tact_RetreatButton" ).GetComponent<UIActionBtn>();
			m_RetreatButton.SetValueChangedDelegate( OnRetreatPress );
			m_PauseButton   =     GameObject.Find( "PauseButton" ).GetComponent<UIActionBtn>();
			
			m_bRetreatPress = false;
		}
	}
	
	public void SetBattleSide( BATTLE_SIDE Bs ) {
		// On the right side the retreat button is mirrored horizontally within its parent; a
		// second call with BS_Right mirrors it back.
		if ( ( m_RetreatButton != null ) && ( Bs == BATTLE_SIDE.BS_Right ) )
		{
			Vector3 uPos = m_RetreatButton.transform.localPosition;
			uPos.x = -uPos.x;
			m_RetreatButton.transform.localPosition = uPos;
		}
	}
	
	public void OnRetreatPress( IUIObject obj )
	{
		m_bRetreatPress = true;
	}
	
	public void OnFormationPress( IUIObject obj )
	{
		m_bFormationPress = true;
	}
	
	override public void Update(Army pArmy, Army pOpponent, BattleField map) {
		// The flag set by OnRetreatPress is consumed once, and touches are ignored in that frame.
		if ( m_bRetreatPress ) {
			m_bRetreatPress = false;
			pArmy.Retreat();
		}
		else {
			
			ManageAllTouchs( pArmy, pOpponent );
			for ( int n = 0; n < m_RegStratInfos.Length; n++ )
			{
				UpdateForType( pArmy, pOpponent, m_RegStratInfos[n].m_ThisTroup, map );
			}
		}
	}
	
	public void ManageAllTouchs( Army pArmy, Army pOpponent ) {
		// On iPhone every active touch is handled each frame, and counts as a press only in its
		// Began phase. Elsewhere the held left mouse button acts as a single touch, which counts
		// as a press on the frame it goes down. When nothing is touched, an ongoing fire is ended.
		if ( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			if ( Input.touchCount > 0 )
			{
				foreach ( Touch touch in Input.touches )
				{
					ManageTouchAtPosition( Tools.GetTouchPosition( touch.position ), pArmy, pOpponent, ( touch.phase == TouchPhase.Began ) );
				}
			}
			else if ( m_bFireStarted )
			{
				m_bFireStarted = false;
				pArmy.EndFire();
			}
		}
		else
		{
			if ( Input.GetMouseButton( 0 ) )
			{
				ManageTouchAtPosition( Tools.GetTouchPosition( Input.mousePosition ), pArmy, pOpponent, Input.GetMouseButtonDown(0) );
			}
			else  if ( m_bFireStarted )
			{
				m_bFireStarted = false;
				pArmy.EndFire();
			}
		}
	}
	
	public void ManageTouchAtPosition( Vector2 vPos, Army pArmy, Army pOpponent, bool bPress ) {
		// first we test if we touch the buttons
		if ( ButtonTouch( vPos ) ) {
			if ( m_bIsMoving )
			{
				m_bIsMoving = false;
				pArmy.StopMove();
			}
			return;
		}
		
		// we get the different regiments
		int nAUReg = pArmy.GetSelectedRegiment( vPos );
		int oppReg = pOpponent.GetSelectedRegiment( vPos );
		
		// Touching an enemy, or any touch while fire is started, aims the currently selected
		// regiment at the touched enemy's type; this is checked before own regiments, so an
		// overlap favours the enemy.
		if ( ( oppReg != -1 ) || ( m_bFireStarted ) )
		{
			Regiment uReg = pArmy.GetRegimentById( pArmy.GetActualRegiment() );
			UNIT_TYPE uType = uReg.m_UType;
			Regiment oReg = pOpponent.GetRegimentById( oppReg );
			m_RegStratInfos[(int)uType].m_TargetTroup = oReg.m_UType;
			m_RegStratInfos[(int)uType].m_StratMove = RegStrategieMove.RSMove_Unit;
			uReg.SetEnnemyTargetPosition( vPos, oReg );
		}
		else if ( nAUReg != -1 )
		{
			// Only the first frame of a touch counts here, so holding on an own regiment does
			// nothing.
			if ( bPress ) {
				if ( nAUReg != pArmy.GetActualRegiment() )
				{
					if ( m_bIsMoving )
					{
						m_bIsMoving = false;
						pArmy.StopMove();
					}
					pArmy.SetSelection( nAUReg, true );
				}
				else
				{
					// manage the "double tap" to organize the unit
					float t_time = Time.time;
					// Example: presses at 5.0 s and 5.2 s are 0.2 s apart, under
					// DOUBLE_TOUCH_TIME, so the regiment reorganizes; m_LastTouchTime then goes
					// back to -1 so a third quick press starts a new pair.
					if ( t_time - m_LastTouchTime < BattleControllerTouchPad.DOUBLE_TOUCH_TIME )
					{
						pArmy.Reorganize();
						m_LastTouchTime = -1f;
					}
					else {
						m_LastTouchTime = t_time;
					}
				}
			}
		}
		else
		{
			// Empty ground gives the selected regiment a move order to the touched point.
			Regiment uReg = pArmy.GetRegimentById( pArmy.GetActualRegiment() );
			UNIT_TYPE uType = uReg.m_UType;
			m_RegStratInfos[(int)uType].m_TargetPos = vPos;
			m_RegStratInfos[(int)uType].m_StratMove = RegStrategieMove.RSMove_Pos;
			uReg.SetTargetPosition( vPos );
		}
	}
		
	public bool ButtonTouch( Vector2 vPos ) {
		float x1, x2, y1, y2;
		x1 = x2 = y1 = y2 = 0;

		// The retreat button's box is centred on its x and spans from its y minus its height up to
		// its y; the pause button's box is centred on both axes. Edges count as inside.
		x2 = m_RetreatButton.width;
		y2 = m_RetreatButton.height;
		x1 = m_RetreatButton.transform.position.x - x2 / 2f;
		y1 = m_RetreatButton.transform.position.y - y2;
		if ( ( vPos.x >= x1 ) && ( vPos.x <= ( x1 + x2 ) ) &&
			 ( vPos.y >= y1 ) && ( vPos.y <= ( y1 + y2 ) ) ) {
			return true;
		}

		x2 = m_PauseButton.width;
		y2 = m_PauseButton.height;
		x1 = m_PauseButton.transform.position.x - x2 / 2f;
		y1 = m_PauseButton.transform.position.y - y2 / 2f;
		if ( ( vPos.x >= x1 ) && ( vPos.x <= ( x1 + x2 ) ) &&
			 ( vPos.y >= y1 ) && ( vPos.y <= ( y1 + y2 ) ) ) {
			return true;
		}
		
		return false;
	}
	
	public void UpdateForType( Army pArmy, Army pOpponent, UNIT_TYPE uType, BattleField map ) {
		GameConfig gameCfg = GameSingleton.Instance.gameConfig;
		Regiment uReg = pArmy.GetRegiment( uType );
		RegStrategieInfo Strat = m_RegStratInfos[(int)uType];
		
		float t_time = Time.time;
		// Regiments without an order are left alone.
		if ( Strat.m_StratMove == RegStrategieMove.RSMove_None ) {
			return;
		}
		
		if ( uReg != null )
		{
			BATTLE_SIDE uSide = pArmy.GetBattleSide();
			Vector2 vTargetPoint = Vector2.zero;
			
			Rect vTargetRect = new Rect();
			float t_oppSpeed = 0f;
			if ( Strat.m_StratMove == RegStrategieMove.RSMove_Unit ) {
				
				// An attack order ends once the target type is dead.
				if ( pOpponent.IsDeadTroup( Strat.m_TargetTroup) ) {
					Debug.Log("###  opponent dead ");
					Strat.m_StratMove = RegStrategieMove.RSMove_None;
					return;
				}
				
				
				vTargetPoint = pOpponent.GetPointOfFire( Strat.m_TargetTroup );
				vTargetRect = pOpponent.GetZoneOfFire( Strat.m_TargetTroup );
				
				t_oppSpeed = pOpponent.GetRegimentSpeed( Strat.m_TargetTroup );
			}
			else
			{
				vTargetPoint = Strat.m_TargetPos;
				// For a move order, the arrival zone is a square whose side is three frames of
				// movement, centred on the point. Example: speed 2 and deltaTime 0.02 give a
				// square 0.12 wide, reaching 0.06 either side of the point on each axis.
				float speed = (float)( gameCfg.UnitInfoArray[ (int)uType ].fUnitSpeed * Time.deltaTime * 3d );
				vTargetRect.width = speed;
				vTargetRect.height = speed;
				vTargetRect.x = vTargetPoint.x - speed / 2f;
				vTargetRect.y = vTargetPoint.y - speed / 2f;
			}
			
			
			if ( uReg.m_UType == UNIT_TYPE.UType_Cavalry )
			{
				// Cavalry that has passed its target (x below it on the right side, above it on
				// the left) is sent to the map edge instead: minimum x for the right side, maximum
				// for the left, with a zero-width zone 10 high at that point.
				float t_armyX = uReg.GetUnitX();
				if ( ( ( t_armyX < vTargetPoint.x ) && ( pArmy.GetBattleSide() == BATTLE_SIDE.BS_Right ) ) ||
				     ( ( t_armyX > vTargetPoint.x ) && ( pArmy.GetBattleSide() == BATTLE_SIDE.BS_Left ) ) ) {
					vTargetPoint.x = ( pArmy.GetBattleSide() == BATTLE_SIDE.BS_Right ) ? Regiment.GetMapMinX() : Regiment.GetMapMaxX();
					vTargetRect.x = vTargetPoint.x;
					vTargetRect.y = vTargetPoint.y;
					vTargetRect.width = 0f;
					vTargetRect.height = 10f;
				}
			}
			// The last argument tells GetMoveMask whether this is a move order to a position.
			int nMoveMask = GetMoveMask( uReg, vTargetRect, uSide, map, ( Strat.m_StratMove == RegStrategieMove.RSMove_Pos ) );
			
			bool t_isInLineOfFire = false;
			// Line of fire is only tested for attack orders, so a move order never fires.
			if ( Strat.m_StratMove == RegStrategieMove.RSMove_Unit ) {
				t_isInLineOfFire = IsInLineOfFire( uReg, pOpponent.GetRegiment( Strat.m_TargetTroup ), uSide, ref vTargetPoint );
			}
			
			// While in line of fire the regiment stops travelling and fires, paced by
			// m_fTimeBeetwentwoShoot since m_fLastArtShootTime. Only artillery updates that time,
			// when ComputeFire reports ActR_Endfire. The attack order stays active, so firing
			// continues in later frames.
			if ( t_isInLineOfFire )
			{
				uReg.DisableTargetPosition();
				if ( ( t_time - Strat.m_fLastArtShootTime ) > Strat.m_fTimeBeetwentwoShoot ) {
					if ( uType == UNIT_TYPE.UType_Artillry ) {
						RegimentAction t_ruReturn = uReg.ComputeFire( vTargetPoint, Strat.m_fHitPrecision, t_oppSpeed );
						switch ( t_ruReturn )
						{
						case RegimentAction.ActR_Fire :
							uReg.Fire();
							break;
						case RegimentAction.ActR_Endfire :
							Strat.m_fLastArtShootTime = t_time;
							uReg.EndFire();
							break;
						}
					}
					else
					{
						uReg.Fire();
					}
				}
			}
			else if( nMoveMask != 0 )
			{
				uReg.Move( nMoveMask );
			}
			else
			{
				// Neither firing nor moving means the regiment has arrived, so its order is
				// cleared.
				uReg.DisableTargetPosition();
				Strat.m_StratMove = RegStrategieMove.RSMove_None;
			}
				
		}
	}
}

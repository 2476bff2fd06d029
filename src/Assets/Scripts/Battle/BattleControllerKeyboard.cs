/*
 * Turns one player's button and axis input, chosen by m_config, into army commands once per
 * Update. Retreat takes the whole frame. Otherwise, selection change, reorganize, fire, end of
 * fire and movement are each checked, and all of them can happen in the same frame. Fire is sent
 * every frame while its button is held, and EndFire on the frame it is released.
 */
using UnityEngine;

public class BattleControllerKeyboard : BattleController {
	public enum KbConfig {
		KbP1 = 0,
		KbP2,
		KbCount
	}
	/// <summary>
	/// KbP1 reads Unity's default axis and button names, and KbP2 the same names with a Player2_
	/// prefix; any other value makes every check false and movement 0.
	/// </summary>
	public KbConfig m_config;
	
	public BattleControllerKeyboard( KbConfig cfg ) {
		m_config = cfg;
	}
	
	public override void Update(Army pArmy, Army pOpponent, BattleField map) {
		if ( RetreatPress() ) {
			pArmy.Retreat();
		}
		else {
			if ( ChangeSelectionPress() ) {
				pArmy.ChangeSelection( 1 );
			}
			if ( ReorganizePress() ) {
				pArmy.Reorganize();
			}
			if ( FirePress() ) {
				pArmy.Fire();
			}
			if ( FireUp() ) {
				pArmy.EndFire();
			}
			int nMove = ArrowPress();
			if ( nMove != 0 ) {
				pArmy.Move( nMove );
			}
		}
	}
	
	private bool ChangeSelectionPress() {
		switch ( m_config )
		{
		case KbConfig.KbP1 :
			return Input.GetButtonDown( "Fire2" );
		case KbConfig.KbP2 :
			return Input.GetButtonDown( "Player2_Fire2" );
		}
		return false;
	}
	
	private bool ReorganizePress() {
		switch ( m_config )
		{
		case KbConfig.KbP1 :
			return Input.GetButtonDown( "Fire3" );
		case KbConfig.KbP2 :
			return Input.GetButtonDown( "Player2_Fire3" );
		}
		return false;
	}
	
	private bool FirePress() {
		switch ( m_config )
		{
		case KbConfig.KbP1 :
			return Input.GetButton( "Fire1" );
		case KbConfig.KbP2 :
			return Input.GetButton( "Player2_Fire1" );
		}
		return false;
	}
	
	private bool FireUp() {
		switch ( m_config )
		{
		case KbConfig.KbP1 :
			return Input.GetButtonUp( "Fire1" );
		case KbConfig.KbP2 :
			return Input.GetButtonUp( "Player2_Fire1" );
		}
		return false;
	}

	private bool RetreatPress() {
		switch ( m_config )
		{
		case KbConfig.KbP1 :
			return Input.GetButtonDown( "Jump" );
		case KbConfig.KbP2 :
			return Input.GetButtonDown( "Player2_Jump" );
		}
		return false;
	}
	
	/// <summary>
	/// Each axis contributes one direction bit by its sign, so diagonals combine two bits:
	/// Horizontal 0.4 and Vertical -1 give AM_Right | AM_Down. Any nonzero axis value counts,
	/// however small.
	/// </summary>
	private int ArrowPress() {
		int nReturn = 0;
		float fMoveH = 0;
		float fMoveV = 0;
		switch ( m_config )
		{
		case KbConfig.KbP1 :
			fMoveH = Input.GetAxis("Horizontal");
			fMoveV = Input.GetAxis("Vertical");
			break;
		case KbConfig.KbP2 :
			fMoveH = Input.GetAxis("Player2_Horizontal");
			fMoveV = Input.GetAxis("Player2_Vertical");
			break;
		}
		if ( fMoveH > 0f )		  { nReturn |= ARROW_MASK.AM_Right;	}
		if ( fMoveH < 0f )		  { nReturn |= ARROW_MASK.AM_Left;	}
		if ( fMoveV > 0f )		  { nReturn |= ARROW_MASK.AM_Up;	}
		if ( fMoveV < 0f )		  { nReturn |= ARROW_MASK.AM_Down;	}
		return nReturn;
	}
}

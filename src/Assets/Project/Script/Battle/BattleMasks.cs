// Arrow masks of the battle: which way a regiment is asked to go, or may go.
// Bit 1 goes toward +x (the right of the screen), 2 toward -x, 4 up, 8 down
// (Regiment.GetDirVector / MoveTo, the keyboard and touch pads send 1 for right).
public class ARROW_MASK {
	public const int	AM_Nothing	= 0;
	public const int	AM_Right	= 1;
	public const int	AM_Left		= 2;
	public const int	AM_Up		= 4;
	public const int	AM_Down		= 8;
}

// What the controllers ask a regiment (BattleController.GetMoveMask): the arrow bits,
// and the enemy within reach of a charge (GameConfig.ARROWMASK_FIGHT)
public enum MoveActions {
	MA_Right			= ARROW_MASK.AM_Right,
	MA_Left				= ARROW_MASK.AM_Left,
	MA_Up				= ARROW_MASK.AM_Up,
	MA_Down				= ARROW_MASK.AM_Down,
	MA_Unit_In_Range	= GameConfig.ARROWMASK_FIGHT,
}

// The cavalry's arrows, named as GameConfig's ARROWMASK_*: ARROW_LEFT is the charge of the
// left army (toward +x), ARROW_RIGHT the charge of the right army (toward -x)
public enum UNIT_ARROW_MASK {
	ARROW_LEFT		= GameConfig.ARROWMASK_LEFT,
	ARROW_RIGHT		= GameConfig.ARROWMASK_RIGHT,
	ARROW_UP		= GameConfig.ARROWMASK_UP,
	ARROW_DOWN		= GameConfig.ARROWMASK_DOWN,
}

// Where a cavalry regiment may go (Regiment.m_nMoveMask, tested with ARROW_MASK by CanMove):
// up and down, and forward only (the left army's forward is +x); backward it brakes
public enum UNIT_MOVE_CAP {
	/// <summary>
	/// MOVE_LEFT holds the right-arrow bit and MOVE_RIGHT the left-arrow bit: each is the forward
	/// move of the army on that side.
	/// </summary>
	MOVE_LEFT		= ARROW_MASK.AM_Right,
	MOVE_RIGHT		= ARROW_MASK.AM_Left,
	MOVE_UP			= ARROW_MASK.AM_Up,
	MOVE_DOWN		= ARROW_MASK.AM_Down,
	/// <summary>
	/// 4 | 8 = 12, the vertical moves with neither forward bit.
	/// </summary>
	MOVE_CAV		= MOVE_UP | MOVE_DOWN,
}

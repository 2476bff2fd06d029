using UnityEngine;

// Lo "pongo" en una archivo separado porque no se puede
// instanciar directamente una clase de UnityEngine (MonoBehaviour o PackedSprite)
/// <summary>
/// PopupOpenAnim
/// Maneja la animación de abrir y cerrar un popup
/// </summary>
public class PopupOpenAnim
{
	public const float POPUP_OPEN_TIME = 0.5f;
	private Vector3 m_v3OpenPosition;
	private Vector3 m_v3ClosePosition;
	private POPUP_ANIM_STATE m_PopState = POPUP_ANIM_STATE.POPST_COUNT;
	private float m_fPopupTimer = -1.0f;
	
	public void SetOpenPosition(Vector3 v3Pos)
	{
		m_v3OpenPosition = v3Pos;
	}
	public void SetClosePosition(Vector3 v3Pos)
	{
		m_v3ClosePosition = v3Pos;
	}
	public POPUP_ANIM_STATE GetState()
	{
		return m_PopState;
	}
	
	/// <summary>
	/// Sets the state.
	/// </summary>
	/// <returns>
	/// Posición de inicio
	/// </returns>
	/// <param name='state'>
	/// State.
	/// </param>
	public Vector3 SetState(POPUP_ANIM_STATE state)
	{
		Vector3 vPos = Vector3.zero;
		switch (state)
		{
		case POPUP_ANIM_STATE.POPST_CLOSE:		vPos = m_v3ClosePosition;	break;
		case POPUP_ANIM_STATE.POPST_OPENING:	if (m_PopState == POPUP_ANIM_STATE.POPST_OPEN) {state = POPUP_ANIM_STATE.POPST_OPEN; vPos = m_v3OpenPosition;}
												else vPos = m_v3ClosePosition; break;
		case POPUP_ANIM_STATE.POPST_OPEN:		vPos = m_v3OpenPosition;		break;
		case POPUP_ANIM_STATE.POPST_CLOSING:	if (m_PopState == POPUP_ANIM_STATE.POPST_CLOSE) {state = POPUP_ANIM_STATE.POPST_CLOSE; vPos = m_v3ClosePosition;}
												else vPos = m_v3OpenPosition;	break;
		}
		m_PopState = state;
		m_fPopupTimer = Time.time;
		
		return vPos;
	}
	
	/// <summary>
	/// Updates the position.
	/// </summary>
	/// <returns>
	/// False si no ha actualizado la posición
	/// </returns>
	/// <param name='vPos'>
	/// Nueva posición
	/// </param>
	public bool UpdatePosition(ref Vector3 vPos)
	{
		// Clamped to 1. For example, 0.25 s after SetState gives 0.5, halfway.
		float fFraction = Mathf.Min((Time.time - m_fPopupTimer) / POPUP_OPEN_TIME, 1);
		switch(m_PopState)
		{
		case POPUP_ANIM_STATE.POPST_OPENING:	
			vPos = Vector3.Lerp(m_v3ClosePosition, m_v3OpenPosition, fFraction);
			// Returns true on the final frame as well, so the caller applies the end position
			// before the state settles.
			if (fFraction >= 1.0f) m_PopState = POPUP_ANIM_STATE.POPST_OPEN;
			return true;
		case POPUP_ANIM_STATE.POPST_CLOSING:
			vPos = Vector3.Lerp(m_v3OpenPosition, m_v3ClosePosition, fFraction);
			if (fFraction >= 1.0f) m_PopState = POPUP_ANIM_STATE.POPST_CLOSE;
			return true;
		}
		// Settled states return false and the caller keeps its current position.
		return false;
	}
}

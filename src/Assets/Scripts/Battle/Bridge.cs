/*
 * A river bridge whose walkable area is tested against black-and-white mask textures, one per
 * damage state. Start centres the mask rectangle on the sprite, sets a depth from its height and
 * reads the two gate points from child colliders. Hit advances the damage state, which switches
 * both the animation and the mask. The query methods classify a point as on or off the bridge,
 * snap it to the nearest walkable row, or locate it relative to the gates.
 */
using UnityEngine;

[RequireComponent (typeof (PackedSprite))]
public class Bridge : MonoBehaviour {


	/// <summary>
	/// Horizontal margin, in mask pixels, at each end of the bridge within which
	/// GetSafeNearestPoint refuses to search.
	/// </summary>
	public const int SAFE_OFFSETX = 20;

	public PackedSprite m_Ps;
	public PackedSprite m_PsRenfort;
	public bool m_bIsBreakable;
	private BRIDGE_State m_State = BRIDGE_State.BRI_NORMAL;

	private Rect m_TextureRect = new Rect();
	/// <summary>
	/// Indexed by the integer value of the current BRIDGE_State; a null entry or a state past the
	/// array length makes the queries report "not on bridge".
	/// </summary>
	public Texture2D[] m_texture2DArray = new Texture2D[3];
	private BridgeGate m_Gate = null;
	private float m_fYScale = 1;
	
	// Use this for initialization
	void Start () 
	{
		m_State = BRIDGE_State.BRI_NORMAL;
		m_TextureRect = new Rect();

		if (m_texture2DArray [0] != null)
		{
			m_TextureRect.width = m_texture2DArray [0].width;
			m_TextureRect.height = m_texture2DArray [0].height * m_fYScale;
			m_TextureRect.x = m_Ps.transform.localPosition.x - m_TextureRect.width/2;
			m_TextureRect.y = m_Ps.transform.localPosition.y - m_TextureRect.height/2;
		}

		if (m_Ps != null)
		{
			Vector3 vScale = m_Ps.transform.localScale;
			vScale.y = m_fYScale;
			m_Ps.transform.localScale = vScale;
		}

		Vector3 vPos = m_Ps.transform.localPosition;
		// The depth grows with y and sprite height, so bridges lower on screen get a smaller z
		// than higher ones.
		vPos.z = 500.0f + (vPos.y + m_Ps.height)/2.0f;
		m_Ps.transform.localPosition = vPos;

		SetGate ();
	}

	public void Destroy() {	
		if (m_Ps != null) {
			GameObject.Destroy(m_Ps.gameObject);
			m_Ps = null;
		}
		if (m_PsRenfort != null) {
			GameObject.Destroy(m_PsRenfort.gameObject);
			m_PsRenfort = null;
		}
		m_texture2DArray = null;
		m_Gate = null;
	}

	public void Hit()
	{
		if ( m_bIsBreakable )
		{
			// Advances one state per hit and clamps at BRI_BROKEN, so further hits on a broken
			// bridge change nothing; the state value doubles as the animation index.
			BRIDGE_State bsNewState = (BRIDGE_State) Mathf.Min((int)m_State + 1, (int)BRIDGE_State.BRI_BROKEN);
			if( bsNewState != m_State)
			{
				m_State = bsNewState;
				if (m_Ps != null ) {
					m_Ps.PlayAnim((int)m_State);
				}
				if (m_PsRenfort != null ) {
					m_PsRenfort.PlayAnim((int)m_State);
				}
			}
		}
	}
	
	public OnBridgeState IsOnBridge(Vector2 vPos) 
	{
		if (m_TextureRect.Contains (vPos) && m_texture2DArray.Length > (int)m_State) 
		{
			int x = (int)(vPos.x - m_TextureRect.x);
			// The point is converted to mask pixel coordinates relative to the rectangle's corner;
			// black pixels mean walkable.
			int y = (int)((vPos.y - m_TextureRect.y)/m_fYScale);
			if (m_texture2DArray[(int)m_State] != null) 
			{
				return (m_texture2DArray[(int)m_State].GetPixel (x,y) == Color.black) ? OnBridgeState.Bri_OnSafe : OnBridgeState.Bri_OnNoSafe;
			}
		}
		return OnBridgeState.Bri_NotOn;
	}

	/// <summary>
	/// Searches the mask column under the point, in both directions of y, for the closest black
	/// pixel and moves vPos.y onto it. For example, at centery 30, with black found at 25 and 33,
	/// the up distance is 5 and the down distance is 3, so row 33 wins. Ties go downward, and the
	/// method returns false when neither side has a black pixel or x lies within SAFE_OFFSETX of
	/// either end.
	/// </summary>
	public bool GetSafeNearestPoint(ref Vector2 vPos) {
		
		bool bFound = false;
		if (m_TextureRect.Contains (vPos) && m_texture2DArray.Length > (int)m_State) 
		{
			int x = (int)(vPos.x - m_TextureRect.x);
			int centery = (int)((vPos.y - m_TextureRect.y)/m_fYScale);
			
			int y1 = centery;
			int y2 = centery;
			if (x > SAFE_OFFSETX && x <= m_TextureRect.width - SAFE_OFFSETX)
			{
				//Up
				while (y1 >= 0 && m_texture2DArray [(int)m_State].GetPixel (x, y1) != Color.black) {
					y1--;
				}

				//Down
				while (y2 < m_TextureRect.height && m_texture2DArray [(int)m_State].GetPixel (x, y2) != Color.black) {
					y2++;
				}

				// A scan that ran off the texture is marked -1 so it loses to the other direction.
				int iUp = y1 >= 0 ? centery - y1 : -1;
				int iDown = y2 < m_TextureRect.height ? y2 - centery : -1;
				if (iUp != -1 && (iUp < iDown || iDown == -1)) {
					vPos.y = y1 * m_fYScale + m_TextureRect.y;
					bFound = true;
				}else if (iDown != -1) {
					vPos.y = y2 * m_fYScale + m_TextureRect.y;
					bFound = true;
				}
				
			}
			
		}
		return bFound;
	}
	
	public BRIDGE_State GetState() 
	{
		return m_State;
	}

	/// <summary>
	/// Gate points are the collider offsets added to the sprite's own local position, putting them
	/// in the bridge's parent space; fDistance comes from whichever gate collider is read last.
	/// </summary>
	private void SetGate() {
		if (m_Ps != null) 
		{
			m_Gate = new BridgeGate();
			SphereCollider[] sldArr = m_Ps.gameObject.GetComponentsInChildren<SphereCollider>();
			for(int i = 0; i < sldArr.Length; i++) 
			{
				if (sldArr[i].name == "LeftGate") 
				{
					m_Gate.GateLeft = sldArr[i].transform.localPosition + m_Ps.transform.localPosition;
					m_Gate.fDistance = sldArr[i].radius;
				}
				else if  (sldArr[i].name == "RightGate") {
					m_Gate.GateRight = sldArr[i].transform.localPosition + m_Ps.transform.localPosition;
					m_Gate.fDistance = sldArr[i].radius;
				}
			}
		}
	}

	public Vector2 GetGatePos(GATE_TYPE Gt) 
	{
		if (m_Gate != null) {
			switch (Gt) {
			case GATE_TYPE.GateLeft:
					return m_Gate.GateLeft;
			case GATE_TYPE.GateRight:
					return m_Gate.GateRight;
			}
		}
		return Vector2.zero;
	}

	public float GetGateDistance() 
	{
		if (m_Gate != null) {
			return m_Gate.fDistance;
		}
		return -1.0f;
	}

	/// <summary>
	/// Accepts only points within fDistance vertically of the left gate and only while the bridge
	/// is not broken. It then splits x into five bands, for example with gates at x=100 and 300 and
	/// distance 20: below 80 left, below 120 left gate, below 280 on bridge, below 320 right gate,
	/// otherwise right.
	/// </summary>
	public bool IsInBridgeGate(Vector2 vPos, ref RiverSide rSide) 
	{
		if (m_Gate != null
		    			&& GetState() != BRIDGE_State.BRI_BROKEN
		    			&& vPos.y >= m_Gate.GateLeft.y - m_Gate.fDistance 
		    			&& vPos.y <= m_Gate.GateLeft.y + m_Gate.fDistance) 
		{
			if (vPos.x < m_Gate.GateLeft.x - m_Gate.fDistance) {
				rSide = RiverSide.RS_Left;
			} else if (vPos.x < m_Gate.GateLeft.x + m_Gate.fDistance) {
				rSide = RiverSide.RS_GateLeft;
			} else if (vPos.x < m_Gate.GateRight.x - m_Gate.fDistance) {
				rSide = RiverSide.RS_OnBridge;
			} else if (vPos.x < m_Gate.GateRight.x + m_Gate.fDistance) {
				rSide = RiverSide.RS_GateRight;
			} else {
				rSide = RiverSide.RS_Right;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Requires SetGate to have run, because m_Gate is dereferenced without a check.
	/// </summary>
	public bool IsUp(Vector2 vPos) {
		return vPos.y >= m_Gate.GateLeft.y;
	}
}

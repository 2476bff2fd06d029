/*
 * Moves a horse sprite horizontally at constant speed from a start point and destroys it once it
 * reaches the map edge in its direction or the river check reports it dead. Nothing moves until
 * SetInfos supplies the map. Position is derived from elapsed time since SetInfos, not stepped per
 * frame.
 */
using UnityEngine;

public class Horse : MonoBehaviour
{	
	private BattleField m_Map;
	private Vector3 m_vStart;
	private float m_fStartTime;
	private float m_StopX;
	private float m_fSpeed;
	private bool m_bGoToRight;

	public Horse() {
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (m_Map != null)
		{
			float fDelta = Time.time - m_fStartTime;
			float fDist = fDelta * m_fSpeed;

			//Move the Horse
			Vector3 vNewPos = m_vStart;
			vNewPos.x += m_bGoToRight ? fDist : -fDist;
			base.gameObject.transform.localPosition = vNewPos;

			//Test run for resolve	
			Vector2 vPos = vNewPos;
			// The river check runs on a copy of the position, so any adjustment it makes is not
			// applied to the horse.
			bool bKillHorse = m_Map.ResolveTheRiver(ref vPos, false) == MapReactor.MapR_Dead;

			//Destroy Void Horse or Riderless
			if (bKillHorse ||
			    (m_bGoToRight && vNewPos.x > m_StopX) || 
			    (!m_bGoToRight && vNewPos.x < m_StopX))
			{
				GameObject.Destroy(gameObject);
			}
		}
	}

	public void SetInfos (Vector3 vScale, BattleField map, Vector3 vStart, bool bGoToRight, float fSpeed) {

		base.gameObject.transform.localScale = vScale;
		m_Map = map;
		m_vStart = vStart;
		m_fStartTime = Time.time;
		m_bGoToRight = bGoToRight;
		// The stop line is the map edge in the direction of travel.
		m_StopX = m_bGoToRight ? Regiment.GetMapMaxX () : Regiment.GetMapMinX ();
		m_fSpeed = fSpeed;
	}
}

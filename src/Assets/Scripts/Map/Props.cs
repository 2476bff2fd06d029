/*
 * Wraps one map prop sprite: it gives the sprite a depth from its vertical position and, when the
 * sprite has a BoxCollider, tests movement against a collision rectangle. The constructor first
 * calls InitRectInfosByBox, and that call alone decides m_bCollision, so props without a collider
 * never block. MoveTo clamps a movement segment against the rectangle's edges, and RectMoveTo
 * tests a whole rectangle for overlap. Both return MapR_Normal for props that do not collide. Both
 * also rebuild the rectangle through InitRectInfos when its width is zero.
 */
using UnityEngine;

public class Props
{
	public PackedSprite m_Ps;
	public Vector3 m_vPosition;

	public Rect m_RectInfos;

	public const int MINX = -300;
	public const int MAXX = 300;
	public const int MINY = -350;
	public const int MAXY = 350;

	public const float PROPS_Z = 500.0f;
	public bool m_bCollision = false;
	
	public Props(PackedSprite props)
	{
		m_Ps = props;
		Vector3 vBasePos = m_Ps.gameObject.transform.localPosition;
		
		// Depth starts at PROPS_Z plus the sprite's bottom y. For example, y 100 and height 40
		// give 500 + 100 - 20 = 580.
		m_vPosition = new Vector3(vBasePos.x, vBasePos.y, PROPS_Z + vBasePos.y - m_Ps.height / 2.0f);
		m_Ps.gameObject.transform.localPosition = m_vPosition;

		m_bCollision = InitRectInfosByBox();
		if(!m_bCollision)
		{
			// Without a collider the depth moves up to the sprite's top edge, then its offset
			// above PROPS_Z is halved. In the example this gives 620, then (620 - 500) / 2 + 500 =
			// 560.
			m_vPosition.z = m_vPosition.z + m_Ps.height;
	
			m_vPosition.z = (m_vPosition.z - PROPS_Z) / 2.0f + PROPS_Z;
			
			m_Ps.gameObject.transform.localPosition = m_vPosition;
		}
		else
		{
			BoxCollider bc = m_Ps.gameObject.GetComponent<BoxCollider>();
			if(bc != null)
			{
				// With a collider the box's bottom edge, measured from the sprite's bottom, is
				// added instead, and the offset is halved in the same way.
				m_vPosition.z = m_vPosition.z + (m_Ps.height / 2.0f +  bc.center.y - bc.size.y / 2.0f);
	
				m_vPosition.z = (m_vPosition.z - PROPS_Z) / 2.0f + PROPS_Z;
				
				m_Ps.gameObject.transform.localPosition = m_vPosition;
			}

		}
	}
	
	public void InitRectInfos()
	{
		GameConfig cm = GameSingleton.Instance.gameConfig;
		// This is the fallback rectangle: the sprite size scaled by a configured percentage and
		// centred on the sprite's position.
		m_RectInfos.width = m_Ps.width * cm.PropsPercentColisionable / 100.0f;
		m_RectInfos.height = m_Ps.height * cm.PropsPercentColisionable / 100.0f;
		
		m_RectInfos.x = m_Ps.transform.localPosition.x - m_RectInfos.width / 2.0f;
		m_RectInfos.y = m_Ps.transform.localPosition.y - m_RectInfos.height / 2.0f;

	}
	
	public bool InitRectInfosByBox()
	{
		BoxCollider bc = m_Ps.gameObject.GetComponent<BoxCollider>();
		if(bc != null)
		{
			m_RectInfos.width = bc.size.x;
			m_RectInfos.height = bc.size.y;
			
			m_RectInfos.x = m_Ps.transform.localPosition.x + bc.center.x  - m_RectInfos.width / 2.0f;
			m_RectInfos.y = m_Ps.transform.localPosition.y + bc.center.y - m_RectInfos.height / 2.0f;
			return true;
		}
		return false;
	}

	public MapReactor MoveTo(Vector3 vPos, ref Vector3 vTgt)
	{
		if(!m_bCollision)
		{
			return MapReactor.MapR_Normal;
		}
		
		// Only reached when a collider was found, so a zero width here means the box itself has
		// zero width.
		if(m_RectInfos.width == 0.0f)
			this.InitRectInfos();

		Vector2 vEdgeA = new Vector2(m_RectInfos.x, m_RectInfos.y);
		Vector2 vEdgeB = new Vector2(m_RectInfos.x + m_RectInfos.width, m_RectInfos.y);
		Vector2 vEdgeC = new Vector2(m_RectInfos.x + m_RectInfos.width, m_RectInfos.y + m_RectInfos.height);
		Vector2 vEdgeD = new Vector2(m_RectInfos.x, m_RectInfos.y + m_RectInfos.height);

		Vector2 vCross = new Vector2(0.0f, 0.0f);
		// The && chain stops at the first edge for which IsIntersection returns true, checked in
		// the order A-B, B-C, C-D, D-A, so vCross comes from that edge.
		if(!Tools.IsIntersection(vEdgeA, vEdgeB, vPos, vTgt, ref vCross) && 
		   !Tools.IsIntersection(vEdgeB, vEdgeC, vPos, vTgt, ref vCross) &&
		   !Tools.IsIntersection(vEdgeC, vEdgeD, vPos, vTgt, ref vCross) &&
		   !Tools.IsIntersection(vEdgeD, vEdgeA, vPos, vTgt, ref vCross))
		{
			return MapReactor.MapR_Normal;
		}
				
		// The caller's target is pulled back to the crossing point in x and y, and its z is kept.
		vTgt.x = vCross.x;
		vTgt.y = vCross.y;
		return MapReactor.MapR_Block;
	}
	
	public MapReactor RectMoveTo(ref Rect finalPos)
	{
		if(!m_bCollision)
		{
			return MapReactor.MapR_Normal;
		}
		
		if(m_RectInfos.width == 0.0f)
			this.InitRectInfos();
		
		if(Tools.IsRectIntersection(ref finalPos, m_RectInfos, true))
		{
			return MapReactor.MapR_Block;
		}
	
		return MapReactor.MapR_Normal;
	}
	
	
}

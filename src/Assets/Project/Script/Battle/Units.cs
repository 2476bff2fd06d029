using UnityEngine;

// One soldier of a regiment: its sprite under the regiment's root. It walks to its place
// (m_TargetPosition, in the root) through the battlefield's props, river and bridges.
public class Units {

	public const float	STOP_DISTANCE	= 0.5f;

	public static readonly Color	SELECTED_COLOR	= new Color(1.0f, 1.0f, 0.5f);
	public static readonly Color	TARGETTED_COLOR	= new Color(1.0f, 0.5f, 0.5f);

	public PackedSprite	m_unit;
	public Vector2		m_TargetPosition;
	public int			m_AnimAvailableMask = 3;	// UNIT_ANIM the sprite plays by itself as it stands or walks
	public bool			m_bCanMoveWhenFire = true;
	public bool			m_bIsCharge = false;
	public bool			m_bBrake = false;

	protected int		m_nLife = 1;
	protected bool		m_bIsDead = false;
	protected bool		m_bIsSelected = false;
	protected bool		m_bIsTargetted = false;
	protected int		m_nBlockMask = 0;		// The way round the prop that stops the soldier

	public Units(PackedSprite prefab, GameObject root, BATTLE_SIDE Bs) {
		m_unit = GameObject.Instantiate(prefab) as PackedSprite;
		Tools.SetParentCamera(m_unit.gameObject, root);
		m_unit.transform.localPosition = Vector3.zero;
		m_TargetPosition = Vector2.zero;

		// The art faces left: the left army's soldiers turn to the right
		Vector3 vScale = m_unit.transform.localScale;
		vScale.x = (Bs == BATTLE_SIDE.BS_Left) ? -Mathf.Abs(vScale.x) : Mathf.Abs(vScale.x);
		m_unit.transform.localScale = vScale;
		PlayAnim(UNIT_ANIM.Anim_StandLeft);
	}

	// Walks a step of fDelta toward the target; true if it moved.
	// bMapResolved: the battlefield took the soldier (it walked into the river).
	public bool Update(float fDelta, BattleField map, ref bool bMapResolved) {
		bMapResolved = false;
		Vector2 vDir = m_TargetPosition - (Vector2)m_unit.transform.localPosition;
		float fDist = vDir.magnitude;
		if(fDist < STOP_DISTANCE || CanMove() == false) {
			if(IsFiring() == false) {
				PlayAnim(UNIT_ANIM.Anim_StandLeft);
			}
			return false;
		}

		Vector2 vStep = (fDist > fDelta) ? vDir * (fDelta / fDist) : vDir;
		Rect rStart = GetRect(false);
		Rect rect = rStart;
		rect.x += vStep.x;
		rect.y += vStep.y;
		int nPropId = -1;
		MapReactor mapR = map.RectMoveTo(ref rect, ref nPropId);
		if(mapR == MapReactor.MapR_Dead) {
			bMapResolved = true;
			return false;
		}

		Vector2 vMove = new Vector2(rect.x - rStart.x, rect.y - rStart.y);
		if(mapR == MapReactor.MapR_Block && nPropId != -1 && vMove.magnitude < fDelta / 2.0f) {
			// Stopped against a prop: go round it, the way the battlefield tells while blocked
			// (the mask: 1 toward -x, 2 toward +x, 4 up, 8 down)
			if(m_nBlockMask == 0) {
				m_nBlockMask = map.ComputeBlockMask(rect, vStep, nPropId);
			}
			vMove.x += ((m_nBlockMask & 2) != 0 ? fDelta : 0) - ((m_nBlockMask & 1) != 0 ? fDelta : 0);
			vMove.y += ((m_nBlockMask & 4) != 0 ? fDelta : 0) - ((m_nBlockMask & 8) != 0 ? fDelta : 0);
		} else {
			m_nBlockMask = 0;
		}

		bool bMoved = vMove.magnitude > 0.01f;
		if(bMoved) {
			m_unit.transform.localPosition += new Vector3(vMove.x, vMove.y, 0);
		}
		if(IsFiring() == false) {
			PlayAnim(bMoved ? GetMoveAnim(vMove) : UNIT_ANIM.Anim_StandLeft);
		}
		return bMoved;
	}

	// The walk that goes with a move, if the sprite has it; else its plain run
	protected UNIT_ANIM GetMoveAnim(Vector2 vMove) {
		UNIT_ANIM anim;
		if(m_bBrake) {
			anim = UNIT_ANIM.Anim_Brake;
		} else if(m_bIsCharge) {
			anim = UNIT_ANIM.Anim_Charge;
		} else if(Mathf.Abs(vMove.x) >= Mathf.Abs(vMove.y)) {
			anim = (vMove.x < 0) ? UNIT_ANIM.Anim_RunLeft : UNIT_ANIM.Anim_RunRight;
		} else {
			anim = (vMove.y > 0) ? UNIT_ANIM.Anim_RunUp : UNIT_ANIM.Anim_RunDown;
		}
		return ((m_AnimAvailableMask & (1 << (int)anim)) != 0) ? anim : UNIT_ANIM.Anim_RunUp;
	}

	public bool IsFiring() {
		int nAnim = m_unit.CurAnimIndex;
		return m_unit.IsAnimating() && (nAnim == (int)UNIT_ANIM.Anim_Fire || nAnim == (int)UNIT_ANIM.Anim_RunFight);
	}

	public bool CanMove() {
		return m_bCanMoveWhenFire || IsFiring() == false;
	}

	// True when the soldier dies
	public bool Hit(int nDamage) {
		m_nLife -= nDamage;
		return m_nLife <= 0;
	}

	public void SetDeathUnit() {
		m_bIsDead = true;
		m_unit.SetAnimFrameDelegate(null);
		SetTargetted(false);
	}

	public void PlayAnim(UNIT_ANIM anim) {
		if(m_unit.CurAnimIndex != (int)anim || m_unit.IsAnimating() == false) {
			m_unit.PlayAnim((int)anim);
		}
	}

	public void SetSelected(bool bIsSelect) {
		m_bIsSelected = bIsSelect;
		UpdateColor();
	}

	public void SetTargetted(bool bIsTarget) {
		m_bIsTargetted = bIsTarget;
		UpdateColor();
	}

	protected void UpdateColor() {
		if(m_unit != null) {
			m_unit.SetColor(m_bIsTargetted && !m_bIsDead ? TARGETTED_COLOR : (m_bIsSelected ? SELECTED_COLOR : Color.white));
		}
	}

	public bool IsSelected(Vector2 vPos) {
		return GetHitRect().Contains(vPos);
	}

	public Rect GetHitRect() {
		return GetRect(false);
	}

	// The sprite's rectangle on the battlefield (y: the feet), where it stands or at its target
	public Rect GetRect(bool bAtTarget) {
		Vector2 vPos = bAtTarget ? m_TargetPosition : (Vector2)m_unit.transform.localPosition;
		if(m_unit.transform.parent != null) {
			vPos += (Vector2)m_unit.transform.parent.localPosition;
		}
		return new Rect(vPos.x + m_unit.TopLeft.x, vPos.y + m_unit.BottomRight.y, m_unit.width, m_unit.height);
	}

	public float GetPosX() {
		return m_unit.transform.localPosition.x + m_unit.transform.parent.localPosition.x;
	}

	public float GetPosY() {
		return m_unit.transform.localPosition.y + m_unit.transform.parent.localPosition.y;
	}

	public Vector2 GetHitTopLeft() {
		return m_unit.TopLeft;
	}

	public Vector2 GetHitBottomRight() {
		return m_unit.BottomRight;
	}

	public void Destroy() {
		if(m_unit != null) {
			GameObject.Destroy(m_unit.gameObject);
			m_unit = null;
		}
	}

	// After a fall in the river (bFall: BattleField.SetFall's answer): true, a splash shows the fall
	// and the sprite goes; false, the battlefield's fall animation took the sprite over.
	public void Destroy(bool bFall) {
		if(bFall) {
			Destroy();
		}
		m_unit = null;
	}
}

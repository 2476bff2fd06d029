/*
 * Models one projectile or damage area in a battle: the first constructor clones a sprite and
 * flies it in a straight line from a start point, while the second places a sprite-less,
 * motionless hit rectangle. Each frame Update recomputes the position from elapsed time instead of
 * stepping it, and MoveTo refreshes m_Rect from the sprite bounds. Once the duration has passed
 * the shot is flagged as ended. Destroy releases the sprite and any impact clone created by
 * SetCanonImpact.
 */
using System;
using UnityEngine;

public class BattleShot 
{

	public ShotInfos m_Infos;

	public PackedSprite m_Ps;
	public PackedSprite m_ShotImpact;
	public Rect m_Rect = new Rect();
	public bool m_bIsEnded = false;

	public BattleShot(PackedSprite shot, Vector3 vPos, Vector3 vDir, float speed, float time, ARMY_SIDE As, ShotDamageType DamType, float fDamage) 
	{
		// The prefab is cloned, so each shot owns its own sprite, and Destroy must be called to
		// remove it.
		m_Ps = UnityEngine.Object.Instantiate (shot) as PackedSprite;
		m_Infos.vStartPos = vPos;
		m_Infos.vDir = vDir;
		// Normalized so that fSpeed alone sets the distance per second.
		m_Infos.vDir.Normalize ();
		this.MoveTo (m_Infos.vStartPos);
		m_Infos.fDuration = time;
		m_Infos.fSpeed = speed;
		m_Infos.armySide = As;
		m_Infos.fStartTime = Time.time;
		m_Infos.fDamage = fDamage;
		m_Infos.damageType = DamType;
		// Damage_Continue shots start with resistance 1 and every other type starts at 0; Update
		// raises Damage_End shots to 1 only when they expire.
		m_Infos.fResistance = m_Infos.damageType == ShotDamageType.Damage_Continue ? 1.0f : 0.0f;
		m_bIsEnded = false;
		// A shot travelling toward positive x gets its sprite mirrored horizontally.
		if (vDir.x > 0) 
		{
			m_Ps.transform.localScale = new Vector3(-1.0f,1,1);
		}
	}
	/// <summary>
	/// Area shot: there is no sprite, so MoveTo and UpdateRect do nothing and the caller-supplied
	/// rectangle stays fixed for the shot's life.
	/// </summary>
	public BattleShot(Vector3 vPos, Rect uRect, float time, ARMY_SIDE As, ShotDamageType DamType, float fDamage) {
		m_Infos.vStartPos = vPos;
		m_Infos.vDir = Vector3.zero;
		m_Infos.fDuration = time;
		m_Infos.fSpeed = 0;
		m_Infos.armySide = As;
		m_Infos.fStartTime = Time.time;
		m_Infos.fDamage = fDamage;
		m_Infos.damageType = DamType;
		m_Infos.fResistance = m_Infos.damageType == ShotDamageType.Damage_Continue ? 1.0f : 0.0f;
		m_bIsEnded = false;
		m_Rect = uRect;
	}

	public void Destroy() {	
		if (m_Ps != null) {
			GameObject.Destroy(m_Ps.gameObject);
			m_Ps = null;
		}

		if (m_ShotImpact != null) {
			GameObject.Destroy(m_ShotImpact.gameObject);
			m_ShotImpact = null;
		}
	}

	/// <summary>
	/// The impact sprite is placed at the given local position and starts animation 0 at once;
	/// Destroy removes it as well.
	/// </summary>
	public void SetCanonImpact(PackedSprite Impact, Vector3 vPos) {
		m_ShotImpact = UnityEngine.Object.Instantiate (Impact) as PackedSprite;
		m_ShotImpact.transform.localPosition = vPos;
		m_ShotImpact.PlayAnim (0);
	}

	/// <summary>
	/// Keeps the local scale and local position across the reparenting so the sprites keep the same
	/// placement relative to their new parent.
	/// </summary>
	public void SetParent(GameObject go) {

		Vector3 vScale = Vector3.one;
		Vector3 vPos = Vector3.zero;

		if (m_Ps != null) {
			vScale = m_Ps.gameObject.transform.localScale;
			vPos = m_Ps.gameObject.transform.localPosition;
			m_Ps.gameObject.transform.parent = go.transform;
			m_Ps.gameObject.transform.localScale = vScale;
			m_Ps.gameObject.transform.localPosition = vPos;
		}

		if (m_ShotImpact != null) {
			vScale = m_ShotImpact.gameObject.transform.localScale;
			vPos = m_ShotImpact.gameObject.transform.localPosition;
			m_ShotImpact.gameObject.transform.parent = go.transform;
			m_ShotImpact.gameObject.transform.localScale = vScale;
			m_ShotImpact.gameObject.transform.localPosition = vPos;
		}
	}

	public void MoveTo(Vector3 vPos) {

		if (m_Ps != null) {
			m_Ps.transform.localPosition = vPos;
			UpdateRect();
		}
	}

	/// <summary>
	/// Builds a rectangle of sprite size centred on the sprite's local position, for example a 10x4
	/// sprite at (50,20) gives x=45, y=18. This requires m_Ps to be set, and MoveTo checks that
	/// before calling.
	/// </summary>
	public void UpdateRect() {

		m_Rect.width = m_Ps.width;
		m_Rect.height = m_Ps.height;
		m_Rect.x = m_Ps.transform.localPosition.x - m_Ps.width/2;
		m_Rect.y = m_Ps.transform.localPosition.y - m_Ps.height/2;

	}

	public void Update () {

		// Position is a pure function of time: start + elapsed * speed * dir, so shifting
		// fStartTime with UpdateStartTime moves the shot back along its path.
		float fFrom  = Time.time - m_Infos.fStartTime;
		Vector3 vPos = fFrom * m_Infos.fSpeed * m_Infos.vDir + m_Infos.vStartPos;
		this.MoveTo (vPos);

		//Value Check!
		if (fFrom > m_Infos.fDuration) 
		{
			m_bIsEnded = true;

			if (m_Infos.damageType == ShotDamageType.Damage_End) 
			{
				m_Infos.fResistance = 1.0f;
			}
		}
	}

	/// <summary>
	/// Adds fDelta to the start time, which delays the computed position by that many seconds.
	/// </summary>
	public void UpdateStartTime (float fDelta )
	{
		m_Infos.fStartTime = m_Infos.fStartTime + fDelta;
	}
}

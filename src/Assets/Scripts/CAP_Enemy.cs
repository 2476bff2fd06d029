/*
 * Places one enemy in a hiding place and plays its sprite animations. Enemies that share a place
 * are stacked by rank. ChangePlace takes a slot in the new place and releases the old one, then
 * moves and scales the sprite from the place position and the rank. Only rank 0 is spawned; higher
 * ranks are made to disappear. Each animation method returns true only when it actually starts its
 * animation, and Show also needs the enemy to have been spawned for more than 5 seconds.
 */
using UnityEngine;

public class CAP_Enemy : Enemy {
	private CAP_HidingPlace	m_place;
	private float			m_fSpawnTime;

	public	int				m_nRankInPlace = 0;
	/// <summary>
	/// Stays -1 until Init or ChangePlace assigns a place index.
	/// </summary>
	private int				m_nNumHidingPlace = -1;

	public CAP_Enemy() {
	}

	public void	Init(CAP_HidingPlace place, int nNumHidingPlace)	{
		ChangePlace(place, nNumHidingPlace);
	}
	
	public void	Destroy()	{
		m_place = null ;
	}

	public void	ChangePlace(CAP_HidingPlace place, int nNumHidingPlace) {
		// update old place
		if (m_place != null) {
			m_place.m_nEnemyCount--;
		}

		// update attributes
		m_place = place ;
		m_nNumHidingPlace = nNumHidingPlace;

		if (m_place != null) {
			// The rank is the place's count before the increment, so the first enemy in an empty
			// place gets rank 0 and the next one gets rank 1.
			m_nRankInPlace = m_place.m_nEnemyCount++;
		}

		// update sprite position and scale
		m_sprites = GetComponent<SuperSprite>() ;
		if (m_sprites != null) {
			Vector3	v3Pos = Vector3.zero ;
			// Shifts the place coordinates by half the screen size, so the position is relative to
			// the screen centre, then adds the place's own offset.
			v3Pos.x = place.GetX() - SuperCamera.ScreenSize.width * 0.5f + place.m_v3Offset.x ;
			// Each rank sits 5 units higher than the one below it.
			v3Pos.y = place.GetY() - SuperCamera.ScreenSize.height * 0.5f + place.m_v3Offset.y + m_nRankInPlace * 5 ;
			// Depth grows with the place's Y and with the rank, so enemies stacked in one place
			// get distinct z values.
			v3Pos.z = 201 + place.GetY() + m_nRankInPlace ;
			transform.localPosition = v3Pos ;

			Vector3	v3Scale = Vector3.one ;
			// InverseLerp clamps its result, so y = -200 or lower gives scale 1.0, y = -100 gives
			// 0.8, and y = 0 or higher gives 0.6.
			float	fScale = Mathf.Lerp(1.0f, 0.6f, Mathf.InverseLerp(-200, 0, v3Pos.y)) ;
			v3Scale.x = fScale ;
			v3Scale.y = fScale ;
			transform.localScale = v3Scale ;
		}

		// Only the front enemy of a place is visible; the others stay hidden until they are
		// promoted to rank 0.
		if (m_nRankInPlace > 0) {
			Disappear(true) ;
		} else {
			Spawn() ;
		}
	}

	public int	GetNumHidingPlace() {
		return m_nNumHidingPlace ;
	}

	public bool	Idle(bool bForceAnim)	{
		if (m_sprites != null && !m_bIsDead) {
			// Without forcing, a running animation is never interrupted, and the method returns
			// false so the caller keeps its current state.
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) {
					m_sprites.StopAnim();
				}
				m_sprites.PlayAnim("Idle");
				return true ;
			}
		}
		return false ;
	}

	public bool	Watch(bool bForceAnim)	{
		if (m_sprites != null && !m_bIsDead) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) {
					m_sprites.StopAnim();
				}
				m_sprites.PlayAnim("Watch");
				return true ;
			}
		}
		return false ;
	}

	public bool	Shoot(bool bForceAnim)	{
		if (m_sprites != null && !m_bIsDead) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) {
					m_sprites.StopAnim();
				}
				m_sprites.PlayAnim("Attack");
				return true ;
			}
		}
		return false ;
	}

	/// <summary>
	/// Unlike the other animation methods, Hide does not check m_bIsDead.
	/// </summary>
	public bool	Hide(bool bForceAnim)	{
		if (m_sprites != null) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) {
					m_sprites.StopAnim();
				}
				CAP_Engine.Instance.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_E_HIDE);
				m_sprites.PlayAnim("Hide");
				return true ;
			}
		}
		return false ;
	}

	public bool	Show(bool bForceAnim)	{
		if (m_sprites != null && !m_bIsDead && IsSpawnedForSomeTime()) {
			if (bForceAnim || !m_sprites.IsAnimating()) {
				if (bForceAnim) {
					m_sprites.StopAnim();
				}
				CAP_Engine.Instance.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_E_SHOW);
				m_sprites.PlayAnim("Show");
				return true ;
			}
		}
		return false ;
	}

	public bool	Hit()	{
		if (m_sprites != null && !m_bIsDead) {
			m_sprites.StopAnim();
			m_sprites.PlayAnim("Hit");
			// Marks the enemy dead, so a second Hit and the Idle, Watch, Shoot and Show calls all
			// return false from now on.
			m_bIsDead = true;
			return true ;
		}
		return false ;
	}

	public void Spawn() {
		m_fSpawnTime = Time.time;
	}

	public bool	IsSpawnedForSomeTime() {
		float	fDelta = Time.time - m_fSpawnTime;
		// Example: a spawn at t = 10 allows Show only once Time.time is past 15.
		return fDelta > 5.0f;
	}
}

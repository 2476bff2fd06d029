/*
 * Drives the player's sprite through named animation clips and tracks its remaining lives. Init
 * places the sprite relative to the screen centre and reads the player shoot delay from the
 * engine's params. Each action method plays its clip only if no clip is running or the caller
 * forces it, and returns whether the clip started, so a caller's state machine knows whether to
 * switch state. Hit takes one life and passes the new count to a registered callback.
 */
using UnityEngine;

public class CAP_Player : Player
{
	/*class constructor*/
	public CAP_Player()
	{
	}

	/// <summary>
	/// Called from Hit with the lives left after the decrement; while it is null, Hit skips the
	/// notification.
	/// </summary>
	private CAP_Engine.PlayerHitDelegate m_hitCbk;

	public void Init(float fPosX, float fPosY, int nHeartLifeCount)
	{
		m_sprites = GetComponent<SuperSprite>();

		if (m_sprites != null)
		{
			Vector3 v3Pos = Vector3.zero;
			// Subtracting half the screen size moves the origin to the screen centre, e.g. x = 100
			// on an 800-wide screen gives a local x of -300.
			v3Pos.x = fPosX - Tools.GetSuperCameraScreenWidth() * 0.5f;
			v3Pos.y = fPosY - Tools.GetSuperCameraScreenHeight() * 0.5f;
			v3Pos.z = 100.0f;
			m_sprites.transform.localPosition = v3Pos;

			m_sprites.PlayAnim("Idle");
		}

		m_nHeartLifeCount = nHeartLifeCount;
		// Init reads CAP_Engine.Instance.Params, so the engine and its params must exist before it
		// is called.
		UpdateShootDelayWithBonus(CAP_Engine.Instance.Params.m_fPlayerShootDelay);
	}

	public void SetPlayerHitDelegate(CAP_Engine.PlayerHitDelegate cbk)
	{
		m_hitCbk = cbk;
	}

	public bool Idle(bool bForceAnim)
	{
		if (m_sprites != null)
		{
			// An unforced request waits for the current clip to finish; a forced one stops it
			// first. Shoot, Hide, Show and the three Reload methods use the same rule.
			if (bForceAnim || !m_sprites.IsAnimating())
			{
				if (bForceAnim)
				{
					m_sprites.StopAnim();
				}

				m_sprites.PlayAnim("Idle");
				return true;
			}
		}

		return false;
	}

	public bool Shoot(bool bForceAnim)
	{
		// A zero timestamp means no shot yet, so the first shot skips the cooldown; e.g. a last
		// shot at 3.0 with a 0.5 delay blocks until Time.time passes 3.5. The timestamp moves only
		// when the clip actually starts.
		if ((m_fLastShootTime == 0.0f) || (Time.time > m_fLastShootTime + m_fShootDelay))
		{
			if (m_sprites != null)
			{
				if (bForceAnim || !m_sprites.IsAnimating())
				{
					if (bForceAnim)
					{
						m_sprites.StopAnim();
					}

					m_sprites.PlayAnim("Attack");
					m_fLastShootTime = Time.time;
					return true;
				}
			}
		}

		return false;
	}

	public bool Hide(bool bForceAnim)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
				if (bForceAnim)
				{
					m_sprites.StopAnim();
				}

				m_sprites.PlayAnim("Hide");
				CAP_Engine.Instance.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_P_HIDE);
				return true;
			}
		}

		return false;
	}

	public bool Show(bool bForceAnim)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
				if (bForceAnim)
				{
					m_sprites.StopAnim();
				}

				m_sprites.PlayAnim("Show");
				CAP_Engine.Instance.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_P_SHOW);

				return true;
			}
		}

		return false;
	}

	public bool Reload(bool bForceAnim)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
				if (bForceAnim)
				{
					m_sprites.StopAnim();
				}

				m_sprites.PlayAnim("Reload");
				return true;
			}
		}

		return false;
	}

	public bool ReloadBegin(bool bForceAnim)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
				if (bForceAnim)
				{
					m_sprites.StopAnim();
				}

				m_sprites.PlayAnim("ReloadBegin");
				return true;
			}
		}

		return false;
	}

	public bool ReloadEnd(bool bForceAnim)
	{
		if (m_sprites != null)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
				if (bForceAnim)
				{
					m_sprites.StopAnim();
				}

				m_sprites.PlayAnim("ReloadEnd");
				return true;
			}
		}

		return false;
	}

	public void Hit()
	{
		// At zero lives Hit does nothing (no clip, no decrement, no callback), so the count never
		// goes below zero. When it does act, the Hit clip plays without checking IsAnimating.
		if (m_nHeartLifeCount > 0)
		{
			if (m_sprites != null)
			{
				m_sprites.PlayAnim("Hit");
			}

			m_nHeartLifeCount--;

			if (m_hitCbk != null)
			{
				m_hitCbk(m_nHeartLifeCount);
			}
		}
	}

	public void Win()
	{
		if (m_sprites != null)
		{
			m_sprites.PlayAnim("Win");
		}
	}

	public void Lose()
	{
		if (m_sprites != null)
		{
			m_sprites.PlayAnim("Lose");
		}
	}
}

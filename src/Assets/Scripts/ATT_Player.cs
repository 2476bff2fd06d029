/*
 * A sprite-driven runner that the action layer steers: each action method plays a named
 * SuperSprite animation. Each hit method lowers the heart count held by Player and reports the
 * remaining count through the matching engine delegate. Init records the starting position that
 * AddOffsetX and AddOffsetY treat as origin, and it sets the shoot delay. Run, Shoot, BendDown,
 * GetUp and Jump return false without playing while an animation is running, unless forced.
 * Delegates come from the setters, and Destroy clears them.
 */
using UnityEngine;

public class ATT_Player : Player
{
	public enum PLAYER_ANIM
	{
		PA_RUN = 0,
		PA_BEND_DOWN,
		PA_GET_UP,
		PA_JUMP,
	}
	
	private PackedSprite[]	m_spritesArray;
	private int				m_nAnimationCount;
	private float			m_fInitialPosX;
	private float			m_fInitialPosY;
	
	protected ATT_Engine.StumbleDelegate	m_onStumbleCbk;
	protected ATT_Engine.TreeDelegate		m_onTreeCbk;
	protected ATT_Engine.FallDelegate		m_onFallCbk;
	protected ATT_Engine.RunDelegate		m_onRunCbk;
	
	public void Init(int nHeartLifeCount)
	{
		m_sprites = GetComponent<SuperSprite>();

		if (m_sprites != null)
		{
			m_nAnimationCount = m_sprites.animations.Length;
			m_spritesArray = new PackedSprite[m_nAnimationCount];
			
			for (int i = 0; i < m_nAnimationCount; i++)
			{
				// Caches the first sprite of each animation, cast to PackedSprite.
				m_spritesArray[i] = m_sprites.GetAnim(i).spriteAnims[0].sprite as PackedSprite;
			}
			
			Vector3	pos = m_sprites.transform.localPosition;
			m_fInitialPosX = pos.x;
			m_fInitialPosY = pos.y;
			// A depth of 200 lies between the 190 used by rocks and trees and the 210 used by
			// cracks.
			pos.z = 200.0f;
			m_sprites.transform.localPosition = pos;
			m_sprites.PlayAnim("Run");
		}
		
		m_nHeartLifeCount = nHeartLifeCount;
		// The shoot delay comes from engine parameters, so ATT_Engine.Instance must exist before
		// Init.
		UpdateShootDelayWithBonus(ATT_Engine.Instance.Params.m_fPlayerShootDelay);
	}
	
	public void Destroy()
	{
		m_spritesArray = null;
		m_onStumbleCbk = null;
		m_onTreeCbk = null;
		m_onFallCbk = null;
		m_onRunCbk = null;
	}
	
	public void SetOnStumbleDelegate(ATT_Engine.StumbleDelegate cbk)
	{
		m_onStumbleCbk = cbk;
	}
	
	public void SetOnTreeDelegate(ATT_Engine.TreeDelegate cbk)
	{
		m_onTreeCbk = cbk;
	}
	
	public void SetOnFallDelegate(ATT_Engine.FallDelegate cbk)
	{
		m_onFallCbk = cbk;
	}
	
	public void SetOnRunDelegate(ATT_Engine.RunDelegate cbk)
	{
		m_onRunCbk = cbk;
	}
	
	public float GetX()
	{
		return transform.localPosition.x + Tools.GetSuperCameraScreenWidth() * 0.5f;
	}
	
	public float GetY()
	{
		return transform.localPosition.y + Tools.GetSuperCameraScreenHeight() * 0.5f;
	}
	
	public void AddOffsetX(float fOffsetX)
	{
		Vector3 pos = transform.localPosition;
		// Offsets are absolute, not cumulative. AddOffsetX(50) twice leaves x at start + 50, and
		// an offset of 0 restores the start.
		pos.x = m_fInitialPosX + fOffsetX;
		transform.localPosition = pos;
	}
	
	public void AddOffsetY(float fOffsetY)
	{
		Vector3 pos = transform.localPosition;
		pos.y = m_fInitialPosY + fOffsetY;
		transform.localPosition = pos;
	}
	
	public bool Run(bool bForceAnim)
	{
		if (m_sprites != null && (bForceAnim || !m_sprites.IsAnimating()))
		{
			if (bForceAnim)
			{
				m_sprites.StopAnim();
			}

			m_sprites.PlayAnim("Run");

			if (m_onRunCbk != null)
			{
				m_onRunCbk();
			}
			return true;
		}
		return false;
	}
	
	public bool Shoot(bool bForceAnim)
	{
		// A last-shot time of zero means no shot yet. With a delay of 0.5, a shot at 10.0 blocks
		// the next one until after 10.5.
		if (m_fLastShootTime == 0.0f || Time.time > m_fLastShootTime + m_fShootDelay)
		{
			if (m_sprites != null && (bForceAnim || !m_sprites.IsAnimating()))
			{
				// Snaps the player back to the ground line, for example when shooting mid-jump.
				AddOffsetY(0.0f);
				if (bForceAnim)
				{
					m_sprites.StopAnim();
				}
				
				m_sprites.PlayAnim("Shoot");
				// The time is stamped only when the animation actually played, so a refused shot
				// does not restart the delay.
				m_fLastShootTime = Time.time;
				return true;
			}
		}
		return false;
	}
	
	public bool BendDown(bool bForceAnim)
	{
		if (m_sprites != null && (bForceAnim || !m_sprites.IsAnimating()))
		{
			if (bForceAnim)
			{
				m_sprites.StopAnim();
			}
			
			m_sprites.PlayAnim("Crouch");
			ATT_Engine.Instance.PlaySfx((int)ATT_Engine.GAME_SOUNDS.GS_P_CROUCH);
			return true;
		}
		return false;
	}
	
	public bool GetUp(bool bForceAnim)
	{
		if (m_sprites != null && (bForceAnim || !m_sprites.IsAnimating()))
		{
			if (bForceAnim)
			{
				m_sprites.StopAnim();
			}
			
			m_sprites.PlayAnim("Run");
			return true;
		}
		return false;
	}
	
	public bool Jump(bool bForceAnim)
	{
		if (m_sprites != null && (bForceAnim || !m_sprites.IsAnimating()))
		{
			if (bForceAnim)
			{
				m_sprites.StopAnim();
			}
			
			ATT_Engine.Instance.PlaySfx((int)ATT_Engine.GAME_SOUNDS.GS_P_JUMP);
			m_sprites.PlayAnim("Jump");
			return true;
		}
		return false;
	}
	
	public void HitFall()
	{
		AddOffsetY(0.0f);

		if (m_sprites != null)
		{
			m_sprites.StopAnim();
			m_sprites.PlayAnim("HitFall");
		}

		// Callbacks receive the count after the decrement: 3 hearts become 2, and 2 is reported.
		--m_nHeartLifeCount;
		if (m_onFallCbk != null)
		{
			m_onFallCbk(m_nHeartLifeCount);
		}
	}
	
	public void HitRock()
	{
		AddOffsetY(0.0f);

		if (m_sprites != null)
		{
			m_sprites.StopAnim();
			m_sprites.PlayAnim("HitRock");
		}

		--m_nHeartLifeCount;
		if (m_onStumbleCbk != null)
		{
			m_onStumbleCbk(m_nHeartLifeCount);
		}
	}
	
	public void HitTree()
	{
		AddOffsetY(0.0f);

		if (m_sprites != null)
		{
			m_sprites.StopAnim();
			m_sprites.PlayAnim("HitTree");
		}
		
		--m_nHeartLifeCount;
		if (m_onTreeCbk != null)
		{
			m_onTreeCbk(m_nHeartLifeCount);
		}
	}
	
	public void Reload()
	{
		if (m_sprites != null)
		{
			m_sprites.StopAnim();
			m_sprites.PlayAnim("Reload");
		}
	}
	
	public void Win()
	{
		AddOffsetY(0.0f);

		if (m_sprites != null)
		{
			m_sprites.StopAnim();
			m_sprites.PlayAnim("Win");
		}
	}
	
	public void Lose()
	{
		AddOffsetY(0.0f);

		if (m_sprites != null)
		{
			m_sprites.StopAnim();
			// The lose sound plays only when a sprite exists.
			ATT_Engine.Instance.PlaySfx((int)ATT_Engine.GAME_SOUNDS.GS_LOSE);
			m_sprites.PlayAnim("Lose");
		}
	}
}

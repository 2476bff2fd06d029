/*
 * Base enemy component that exposes the state of its SuperSprite animation, reports its position
 * shifted by half the screen size, and toggles its own visibility. Each sprite call is skipped,
 * with a default result, while no sprite is assigned.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{	
	protected SuperSprite m_sprites = null;
	protected bool m_bIsDead = false;

	public bool IsDead()
	{
		return m_bIsDead;
	}

	public bool IsAnimating()
	{
		if (m_sprites != null)
		{
			return m_sprites.IsAnimating();
		}
		return false;
	}
	
	public bool Stop()
	{
		if (m_sprites != null)
		{
			m_sprites.StopAnim();
			return true;
		}
		return false;
	}

	public float GetAnimationRatio()
	{
		if (m_sprites != null  &&  m_sprites.GetCurAnim() != null)
		{
			PackedSprite packed = m_sprites.CurrentSprite as PackedSprite;
			if (packed != null)
			{
				if (packed.IsAnimating())
				{
					// Ratio of current frame to frame count; for example, frame 3 of 12 gives
					// 0.25. A packed sprite that has stopped animating reports 1, and every other
					// case reports 0.
					return ((float)packed.GetCurAnim().GetCurPosition()) / ((float)packed.GetCurAnim().GetFrameCount());
				}
				else
				{
					// finished
					return 1f;
				}
			}
		}
		return 0f;
	}

	public int GetAnimationIndex()
	{
		if (m_sprites != null  &&  m_sprites.GetCurAnim() != null)
		{
			SuperSpriteAnim anim = m_sprites.GetCurAnim();
			if (anim != null)
			{
				return anim.GetCurAnim();
			}
		}
		return -1;
	}

	public virtual float GetX()
	{
		// Shifts by half the screen width, so with a width of 480 a local x of -240 gives 0.
		return transform.localPosition.x + (SuperCamera.ScreenSize.width * 0.5f);
	}

	public virtual float GetY()
	{
		return transform.localPosition.y + (SuperCamera.ScreenSize.height * 0.5f);
	}

	public float GetScale()
	{
		return transform.localScale.x;
	}

	public virtual void Appear(bool bRecursive)
	{
		if (bRecursive)
		{			
			gameObject.SetActiveRecursively(true);
		}
		else
		{
			gameObject.active = true;
		}
	}
	
	public virtual void Disappear(bool bRecursive)
	{
		if (bRecursive)
		{			
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			gameObject.active = false;
		}
	}

	public bool IsVisible()
	{
		return gameObject.active;
	}

	public void OnPause()
	{
		if (m_sprites != null)
		{
			m_sprites.PauseAnim();
		}
	}

	public void OnResume()
	{
		if (m_sprites != null)
		{
			m_sprites.UnpauseAnim();
		}
	}
}

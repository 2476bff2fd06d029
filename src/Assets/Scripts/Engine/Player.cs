/*
 * Base player component that wraps a SuperSprite for animation queries and pause control, and
 * holds heart lives and shot timing. Each query checks m_sprites for null first and falls back to
 * false, 0 or -1. Resuming shifts the last shot time by the pause length so a pause does not count
 * toward the shot delay.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    protected SuperSprite m_sprites;
    protected int m_nHeartLifeCount;
    protected float m_fLastShootTime;
    protected float m_fShootDelay;

    public bool IsAnimating()
    {
        if (m_sprites != null)
        {
            return m_sprites.IsAnimating();
        }
        return false;
    }

    public float GetAnimationRatio()
    {
        if (m_sprites != null && m_sprites.GetCurAnim() != null)
        {
            PackedSprite packedSprite = m_sprites.CurrentSprite as PackedSprite;
            if (packedSprite != null)
            {
                if (packedSprite.IsAnimating())
                {
                    // Fraction of the current clip played: frame position 3 of 12 gives 0.25. A
                    // packed sprite that has stopped reports 1, and a missing or non-packed sprite
                    // reports 0.
                    return packedSprite.GetCurAnim().GetCurPosition() / (float)packedSprite.GetCurAnim().GetFrameCount();
                }
                else
                {
                    return 1.0f;
                }
            }
        }
        return 0.0f;
    }

    public int GetAnimationIndex()
    {
        if (m_sprites != null && m_sprites.GetCurAnim() != null)
        {
            SuperSpriteAnim anim = m_sprites.GetCurAnim();
            if (anim != null)
            {
                return anim.GetCurAnim();
            }
        }
        // -1 means no sprite or no current animation.
        return -1;
    }

    public int GetHeartLifeCount()
    {
        return m_nHeartLifeCount;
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
        float fPauseTime = Engine.Instance.GetPauseTime();
        // Moves the last shot forward by the pause length, so the time spent paused does not count
        // toward m_fShootDelay.
        m_fLastShootTime += fPauseTime;
	}

    public void UpdateShootDelayWithBonus(float fInitialShootDelay)
    {
        m_fShootDelay = fInitialShootDelay;
        // Counts the bonuses of North unless North is controlled by Ctrl_IA; in that case South's
        // bonuses are used.
        ARMY_SIDE side = ARMY_SIDE.AS_North;
        if (GameSingleton.Instance.GetArmyController(ARMY_SIDE.AS_North) == ControllerMode.Ctrl_IA)
        {
            side = ARMY_SIDE.AS_South;
        }
        int nCount = GameSingleton.Instance.GetBonusCount(side, ShopItemList.SI_ShootSpeed);
        // Each shoot-speed bonus takes 0.1 off the delay: an initial 0.6 with two bonuses gives
        // 0.4.
        m_fShootDelay -= 0.1f * nCount;
    }
}

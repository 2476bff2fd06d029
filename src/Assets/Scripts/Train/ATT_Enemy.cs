/*
 * Enemy seated in a train wagon window. It keeps an anchor position (m_fInitialPosX/Y) and moves
 * by offsets from it, and wagon windows act as shared seats through their m_bIsFree flag. Init
 * anchors the sprite to its wagon and tries to claim a window through ChangeInitialPosition.
 * ChangeWagon and SetInitialPosition move the anchor but keep the current X offset. Disappear
 * frees the window and reports through a delegate.
 */
using UnityEngine;
using System;

public class ATT_Enemy : Enemy
{
    private float m_fWagonPosX;
	private float m_fWagonPosY;
	private float m_fInitialPosX;
	private float m_fInitialPosY;
	private float m_fInitialTime;
	private int m_nInitialNumWagon;
	private int m_nInitialIdxInWagon;
    private ATT_Wagon m_wagon;

    protected ATT_Engine.EnemyDisappearDelegate m_onEnemyDisappearCbk;
    protected ATT_Engine.EnemyJumpDelegate m_onEnemyJumpCbk;

    public ATT_Enemy()
    {
    }

	public void Init(float fPosX, int nNumWagon, int nIdxInWagon)
	{
		m_nInitialNumWagon = nNumWagon;
		m_nInitialIdxInWagon = nIdxInWagon;
        m_wagon = ATT_Engine.Instance.GetWagon(nNumWagon);
		m_sprites = GetComponent<SuperSprite>();
		if (m_sprites != null && m_wagon != null)
		{
			// Converts screen coordinates into the centered space of transform.localPosition; GetX
			// and GetY add the half sizes back.
			m_fInitialPosX = m_fWagonPosX = fPosX - Tools.GetSuperCameraScreenWidth() / 2.0f;
			m_fInitialPosY = m_fWagonPosY = m_wagon.GetY() - Tools.GetSuperCameraScreenHeight() / 2.0f;
			Vector3 tmp = Vector3.zero;
			tmp.x = m_fWagonPosX;
			tmp.y = m_fWagonPosY;
            tmp.z = 400.0f;
			m_sprites.transform.localPosition = tmp;
            ChangeInitialPosition();
		}
	}

	public void Destroy()
	{
        m_wagon = null;
        m_onEnemyDisappearCbk = null;
        m_onEnemyJumpCbk = null;
	}

    public void ChangeInitialPosition()
    {
        if (m_wagon != null)
        {
            int nTotalWindowCount = m_wagon.GetWindowCount();
            ATT_Window wd = m_wagon.GetWindow(m_nInitialIdxInWagon);
            ATT_Window wdFinal = null;
            // A free window at the stored index is claimed as it is; otherwise a new free seat is
            // searched.
            if (wd != null && wd.m_bIsFree)
            {
                SetInitialPosition(m_nInitialIdxInWagon);
            }
            else
            {
                if (wd == null)
                {
                    // Calls Enemy.Disappear directly, so the override below (dead flag, window
                    // release, callback) does not run here.
                    base.Disappear(false);
                }
                else
                {
					// Marks the occupied window free, which makes the stored index itself a
					// candidate in the search below.
					wd.m_bIsFree = true;
                }
                int[] final = new int[nTotalWindowCount];
                for (int i = 0; i < nTotalWindowCount; ++i)
                {
                    final[i] = i;
                }
                // Mix returns random comparisons, so the indices end up in an unpredictable order.
                Array.Sort(final, new Mix());
                for (int i = 0; i < nTotalWindowCount; ++i)
                {
                    wdFinal = m_wagon.GetWindow(final[i]);
                    // Only windows at or after the stored index qualify. With 5 windows and index
                    // 2, the candidates are 2, 3 and 4 in scrambled order. If none is free, the
                    // position stays as it was and Appear is not called.
                    if (wdFinal != null && wdFinal.m_bIsFree && final[i] >= m_nInitialIdxInWagon)
                    {
                        SetInitialPosition(final[i]);
                        base.Appear(false);
                        break;
                    }
                }
            }
        }      
    }

    public void WakeUp()
    {
        ChangeInitialPosition();
    }

    public void SetInitialPosition(int nNumPlacement)
    {
        // Taken before the anchor moves. Because GetX adds back the half width, this is the
        // current X offset from the old anchor: local x 130 with anchor 100 gives 30, which is
        // then reapplied to the new anchor.
        float fRelativeX = (GetX() - m_fInitialPosX) - Tools.GetSuperCameraScreenWidth() / 2.0f;
        if (m_wagon != null)
        {
            ATT_Window wd = m_wagon.GetWindow(nNumPlacement);
            if (wd != null)
            {
                // The new anchor is the wagon origin plus the window position, shifted by -8 in X
                // and by 20 or 22 in Y depending on IsInWagonWithoutWindows.
                m_fInitialPosX = m_fWagonPosX + wd.m_v2Position.x - 8.0f;
                m_fInitialPosY = m_fWagonPosY + wd.m_v2Position.y + (IsInWagonWithoutWindows() ? 20.0f : 22.0f);
                wd.m_bIsFree = false;
            }
            else
            {
                // With no window the anchor stays put, but the index and the time below are still
                // updated.
                Debug.Log("Window is null for " + nNumPlacement);
            }
        }
		m_nInitialIdxInWagon = nNumPlacement;
		m_fInitialTime = Time.time;
		SetPosX(fRelativeX);
		SetPosY(0);
    }

    public void SetEnemyDisappearDelegate(ATT_Engine.EnemyDisappearDelegate cbk)
    {
        m_onEnemyDisappearCbk = cbk;
    }

    public void SetEnemyJumpDelegate(ATT_Engine.EnemyJumpDelegate cbk)
    {
        m_onEnemyJumpCbk = cbk;
    }

	public void ChangeWagon(int nNumNewWagon, int nNumEmplacement)
	{
		m_wagon = ATT_Engine.Instance.GetWagon(nNumNewWagon);
		// Uses the old wagon number, so m_nInitialNumWagon must be updated only afterwards: moving
		// from wagon 1 to 3 adds 2 * WAGON_SIZE_X. m_wagon is switched first so that
		// SetInitialPosition reads the window from the new wagon.
		m_fWagonPosX += (nNumNewWagon - m_nInitialNumWagon) * ATT_Engine.WAGON_SIZE_X;
        SetInitialPosition(nNumEmplacement);
		m_fInitialTime = Time.time;
		SetPosX((GetX() - m_fInitialPosX) - Tools.GetSuperCameraScreenWidth() / 2.0f);
		m_nInitialNumWagon = nNumNewWagon;
	}

    public bool IsInWagonWithoutWindows()
    {
        if (m_wagon != null)
        {
            return m_wagon.IsWagonWithoutWindows();
        }
        return false;
    }

	/// <summary>
	/// Every clip method below follows the same pattern. Nothing happens when the sprite is missing
	/// or the enemy is dead. Forcing stops the current clip first, and without forcing the clip
	/// starts only when nothing is playing. The return value tells whether the clip started.
	/// </summary>
	public bool Idle(bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead)
		{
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

	public bool RoofIdle(bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
                if (bForceAnim)
                {
                    m_sprites.StopAnim();
                }
                m_sprites.PlayAnim("RoofIdle");
                return true;
			}
		}
		return false;
	}

	public bool Jump(bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
                if (bForceAnim)
                {
                    m_sprites.StopAnim();
                }
                m_sprites.PlayAnim("JumpOut");
                // The jump callback fires only when the clip actually started.
                if (m_onEnemyJumpCbk != null)
                {
                    m_onEnemyJumpCbk();
                }
                return true;
			}
		}
		return false;
	}

	public bool RoofJump(bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
                if (bForceAnim)
                {
                    m_sprites.StopAnim();
                }
                m_sprites.PlayAnim("RoofJump");
                if (m_onEnemyJumpCbk != null)
                {
                    m_onEnemyJumpCbk();
                }
                return true;
			}
		}
		return false;
	}

	public bool Fall(bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
                if (bForceAnim)
                {
                    m_sprites.StopAnim();
                }
                m_sprites.PlayAnim("JumpAttack");
                return true;
			}
		}
		return false;
	}

	public bool Ground(bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
                if (bForceAnim)
                {
                    m_sprites.StopAnim();
                }
                m_sprites.PlayAnim("Ground");
                return true;
			}
		}
		return false;
	}

	public bool Watch(bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
                if (bForceAnim)
                {
                    m_sprites.StopAnim();
                }
                m_sprites.PlayAnim("Watch");
                return true;
			}
		}
		return false;
	}
	public bool RoofWatch(bool bForceAnim)
	{
		if (m_sprites != null && !m_bIsDead)
		{
			if (bForceAnim || !m_sprites.IsAnimating())
			{
                if (bForceAnim)
                {
                    m_sprites.StopAnim();
                }
                m_sprites.PlayAnim("RoofWatch");
                return true;
			}
		}
		return false;
	}

	public bool Hit()
	{
		if (m_sprites != null && !m_bIsDead)
		{
			// Set before playing the clip, so a second Hit and any later clip request return
			// false.
			m_bIsDead = true;
			m_sprites.StopAnim();
			m_sprites.PlayAnim("Hit");
			return (true);
		}
		return (false);
	}

	public void FixInitialPosX()
	{
		// Rebases the X anchor to the current position and restarts the timer, so later SetPosX
		// offsets count from here.
		m_fInitialPosX = transform.localPosition.x;
		m_fInitialTime = Time.time;
	}

	public void FixInitialPosY()
	{
		m_fInitialPosY = transform.localPosition.y;
	}

	public float GetInitialTime()
	{
		return m_fInitialTime;
	}

	public float GetInitialPosY()
	{
		return m_fInitialPosY;
	}

	public void SetPosX(float fPosX)
	{
		Vector3 tmp = transform.localPosition;
		// Offsets are relative to the anchor; SetPosZ below sets an absolute value instead.
		tmp.x = m_fInitialPosX + fPosX;
		transform.localPosition = tmp;
	}

	public void SetPosY(float fPosY)
	{
		Vector3 tmp = transform.localPosition;
		tmp.y = m_fInitialPosY + fPosY;
		transform.localPosition = tmp;
	}

    public void SetPosZ(float fPosZ)
    {
        Vector3 tmp = transform.localPosition;
        tmp.z = fPosZ;
        transform.localPosition = tmp;
    }

    public void SetScale(float fScale)
    {
        Vector3 tmp = transform.localScale;
        tmp.x = fScale;
        tmp.y = fScale;
        transform.localScale = tmp;
    }

	public override float GetX()
	{
		// Back to screen coordinates, the inverse of the subtraction in Init.
		return transform.localPosition.x + Tools.GetSuperCameraScreenWidth() / 2.0f;
	}

	public override float GetY()
	{
		return transform.localPosition.y + Tools.GetSuperCameraScreenHeight() / 2.0f;
	}

	public void UpdatePos()
	{
		Vector3 tmp = transform.localPosition;
		tmp.x = m_fInitialPosX + GetX();
		tmp.y = m_fInitialPosY + GetY();
		transform.localPosition = tmp;
	}

	public override void Disappear(bool bRecursive)
	{
		base.Disappear(bRecursive);
        // Marked dead after the base call so that the clip methods refuse to run. The window at
        // the current index is then released for other enemies.
        m_bIsDead = true;
        if (m_wagon != null)
        {
            ATT_Window wd = m_wagon.GetWindow(m_nInitialIdxInWagon);
            if (wd != null)
            {
                wd.m_bIsFree = true;
            }
        }
        if (m_onEnemyDisappearCbk != null)
        {
            m_onEnemyDisappearCbk();
        }
	}

}

/*
 * Base for per-player action logic bound to one Player, with UpdateActions as an empty hook.
 * Pausing is forwarded to the player only while it is animating.
 */
using UnityEngine;

public class PlayerActions
{
	protected float m_fNextActionTime;

    protected bool m_bWasAnimating;
    protected Player m_playerBase;

    public PlayerActions(Player player)
    {
        m_playerBase = player;
    }

	public virtual void Destroy()
	{
        m_fNextActionTime = 0;
		m_bWasAnimating = false;
        m_playerBase = null;
	}

	public virtual void UpdateActions()
	{
	}

	public virtual void OnPause()
	{
		if (m_playerBase != null && m_playerBase.IsAnimating())
		{
			// Remembered so that OnResume resumes only a player this call paused;
			// m_fNextActionTime is shifted by the pause length either way.
			m_bWasAnimating = true;
			m_playerBase.OnPause();
		}
	}

	public virtual void OnResume()
	{
		if (m_playerBase != null && m_bWasAnimating)
		{
			m_bWasAnimating = false;
			m_playerBase.OnResume();
		}
        float fPauseTime = Engine.Instance.GetPauseTime();
        m_fNextActionTime += fPauseTime;
	}
}

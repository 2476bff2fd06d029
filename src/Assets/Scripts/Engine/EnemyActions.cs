/*
 * Per-enemy action base that pauses the enemy's animation and later resumes it. On resume it also
 * moves the action start time later by the engine's pause time.
 */
using UnityEngine;

public class EnemyActions
{
	protected float m_fActionStartTime = 0f;
	protected bool m_bWasAnimating = false;
	protected Enemy m_enemyBase = null;

	public EnemyActions(Enemy enemy)
	{
		m_enemyBase = enemy;
	}

	public virtual void Destroy()
	{
		m_fActionStartTime = 0f;
		m_bWasAnimating = false;
		m_enemyBase = null;
	}

	public virtual void UpdateActions()
	{
	}

	public virtual void OnPause()
	{
		if (m_enemyBase != null  &&  m_enemyBase.IsAnimating())
		{
			m_bWasAnimating = true;
			m_enemyBase.OnPause();
		}
	}

	public virtual void OnResume()
	{
		if (m_enemyBase != null  &&  m_bWasAnimating)
		{
			m_bWasAnimating = false;
			m_enemyBase.OnResume();
		}
		
		float fPauseTime = Engine.Instance.GetPauseTime();
		// This keeps the pause out of elapsed action time: a start of 5 s with a 2 s pause becomes
		// 7 s.
		m_fActionStartTime += fPauseTime;
	}
}

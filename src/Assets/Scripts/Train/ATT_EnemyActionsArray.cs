/*
 * Keeps one ATT_EnemyActions per enemy, in the order of the enemies array, and forwards per-update
 * calls, player data, pause and resume to each. It also answers queries across all enemies: which
 * one a shot hits, which one to wake, and which jumped enemy is nearest. With no enemies,
 * m_actionArray stays null and every loop runs zero times.
 */
using UnityEngine;

public class ATT_EnemyActionsArray : EnemyActionsArray
{
    protected ATT_EnemyActions[] m_actionArray;

    public ATT_EnemyActionsArray(ATT_Enemy[] enemies, float fPlayerPosX)
    {
        m_nEnemyCount = enemies.Length;
        if (m_nEnemyCount > 0)
        {
            m_actionArray = new ATT_EnemyActions[m_nEnemyCount];
            for (int i = 0; i < m_nEnemyCount; ++i)
            {
                // Every controller receives the same player X, which stays fixed for its lifetime.
                m_actionArray[i] = new ATT_EnemyActions(enemies[i], fPlayerPosX);
            }
        }
    }

    public override void Destroy()
    {
        for (int i = 0; i < m_nEnemyCount; ++i)
        {
            m_actionArray[i].Destroy();
        }
        m_actionArray = null;

        base.Destroy();
    }

    public override void UpdateActions()
    {
        if (m_actionArray != null)
        {
            for (int i = 0; i < m_nEnemyCount; ++i)
            {
                m_actionArray[i].UpdateActions();
            }
        }
    }

    public void UpdateBasicActions()
    {
        if (m_actionArray != null)
        {
            for (int i = 0; i < m_nEnemyCount; ++i)
            {
                m_actionArray[i].UpdateBasicActions();
            }
        }
    }

    /// <summary>
    /// Wakes only the first sleeping, living enemy in array order.
    /// </summary>
    public void WakeUpAnEnemy()
    {
        if (m_actionArray != null)
        {
            for (int i = 0; i < m_nEnemyCount; ++i)
            {
                if (m_actionArray[i].WakeUp())
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Out-of-range indexes are ignored without error.
    /// </summary>
    public void Action(ATT_EnemyActions.ENEMY_ACTION action, int nNumEnemy)
    {
        if (m_actionArray != null && nNumEnemy >= 0 && nNumEnemy < m_nEnemyCount)
        {
            m_actionArray[nNumEnemy].Action(action);
        }
    }
    
    public void SetObstacleDelegate(ATT_Engine.ObstacleDelegate cbk)
    {
        for (int i = 0; i < m_nEnemyCount; ++i)
        {
            ATT_EnemyActions controller = m_actionArray[i];
            controller.SetObstacleDelegate(cbk);
        }
    }

    public void UpdatePlayerSpeed(float fPlayerSpeed)
    {
        if (m_actionArray != null)
        {
            for (int i = 0; i < m_nEnemyCount; ++i)
            {
                ATT_EnemyActions controller = m_actionArray[i];
                controller.UpdatePlayerSpeed(fPlayerSpeed);
            }
        }
    }

    public void UpdatePlayerPosY(float fPlayerPosY)
    {
        if (m_actionArray != null)
        {
            for (int i = 0; i < m_nEnemyCount; ++i)
            {
                ATT_EnemyActions controller = m_actionArray[i];
                controller.UpdatePlayerPosY(fPlayerPosY);
            }
        }
    }

    /// <summary>
    /// The first enemy in index order whose hit box contains the point is sent EA_HIT. True is
    /// returned even if that enemy refuses the hit animation.
    /// </summary>
    public bool OnPlayerShoot(Vector2 v2ShootPos)
    {
        for (int i = 0; i < m_nEnemyCount; ++i)
        {
            ATT_EnemyActions controller = m_actionArray[i];
            if (controller.Contains(v2ShootPos))
            {
                controller.Action(ATT_EnemyActions.ENEMY_ACTION.EA_HIT);
                return true;
            }
        }
        return false;
    }

    public bool HasJumped(int nNumEnemy)
    {
        if (m_actionArray != null && nNumEnemy >= 0 && nNumEnemy < m_nEnemyCount)
        {
            return m_actionArray[nNumEnemy].HasJumped();
        }
        return false;
    }

    /// <summary>
    /// Among enemies that have jumped, returns the one closest to the origin by squared length; (0,
    /// 0) means none. For example, (3, 4) wins over (6, 8) because 25 is less than 100. An enemy
    /// exactly at (0, 0) is treated as absent.
    /// </summary>
    public Vector2 GetNearEnemyPos()
    {
        Vector2 v2Nearest = Vector2.zero;
        for (int i = 0; i < m_nEnemyCount; ++i)
        {
            Vector2 v2EnemyPos = Vector2.zero;
            if (HasJumped(i))
            {
                v2EnemyPos.x = m_actionArray[i].m_enemy.GetX();
                v2EnemyPos.y = m_actionArray[i].m_enemy.GetY();
            }
            if (v2EnemyPos != Vector2.zero)
            {
                if (v2Nearest == Vector2.zero || v2EnemyPos.sqrMagnitude < v2Nearest.sqrMagnitude)
                {
                    v2Nearest = v2EnemyPos;
                }
            }
        }
        return v2Nearest;
    }

    /// <summary>
    /// Empty here; the human controller overrides this and the next method to set where the arrows
    /// start.
    /// </summary>
    public virtual void SetFirstArrowWagon(int nNumWagon)
    {
    }

    public virtual void SetFirstArrowPlacement(int nNumPlacement)
    {
    }

    public virtual void OnPause()
	{
		if (m_actionArray != null)
		{
			for (int i = 0; i < m_nEnemyCount; ++i)
			{
				m_actionArray[i].OnPause();
			}
		}
	}

	public virtual void OnResume()
	{
		if (m_actionArray != null)
		{
			for (int i = 0; i < m_nEnemyCount; ++i)
			{
				m_actionArray[i].OnResume();
			}
		}
	}
}

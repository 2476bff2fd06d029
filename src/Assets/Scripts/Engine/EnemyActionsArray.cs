/*
 * Base holder for an enemy count, which Destroy sets back to zero.
 */
using UnityEngine;

public class EnemyActionsArray
{
	protected int m_nEnemyCount = 0;

	public EnemyActionsArray()
	{
	}

	public virtual void Destroy()
	{	
		m_nEnemyCount = 0;
	}

	public virtual void UpdateActions()
	{
	}
}

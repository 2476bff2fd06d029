/*
 * Drives enemies without a human player. Each update first runs the per-enemy updates from the
 * base class. It then orders the first visible enemy that is left of its own random threshold to
 * jump, or to roof jump in a wagon without windows, and stops scanning there.
 */
using UnityEngine;

public class ATT_EnemyAIController : ATT_EnemyActionsArray
{
	float[] m_fJumpPosXArray;

	public ATT_EnemyAIController(ATT_Enemy[] enemies, float fPlayerPosX)
		: base(enemies, fPlayerPosX)
	{
		m_fJumpPosXArray = new float[m_nEnemyCount];
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			// Each enemy gets its own threshold of 60 to 70 percent of the screen width, so a
			// 1000-wide screen gives a value between 600 and 700.
			m_fJumpPosXArray[i] = Tools.GetSuperCameraScreenWidth() * Random.Range(0.6f, 0.7f);
		}
	}

	public override void Destroy()
	{
		base.Destroy();
		
		m_fJumpPosXArray = null;
	}

	public override void UpdateActions()
	{
		base.UpdateActions();

		// A custom action : jump to player when visible
		for (int i = 0; i < m_nEnemyCount; ++i)
		{
			ATT_Enemy enemy = m_actionArray[i].m_enemy;
			if (enemy.IsVisible() && enemy.GetX() < m_fJumpPosXArray[i])
			{
				m_actionArray[i].Action(enemy.IsInWagonWithoutWindows() ?
					ATT_EnemyActions.ENEMY_ACTION.EA_ROOF_JUMP :
					ATT_EnemyActions.ENEMY_ACTION.EA_JUMP);
				
				// At most one jump order is sent per update, even if the Action call was refused.
				break;
			}
		}
	}
}

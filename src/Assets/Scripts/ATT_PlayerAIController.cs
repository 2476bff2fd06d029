/*
 * A computer opponent built on ATT_PlayerActions. Each UpdateActions call runs the base update
 * first, then uses the obstacle x and type pushed in through the overrides. When that x comes
 * inside a randomised limit it jumps or crouches, and after a fixed window it gets up and draws a
 * new limit. m_fAvoidObstacleTime also serves as the mode: zero means watching for obstacles,
 * nonzero is the deadline of an avoidance. Separately, while an enemy position is set, it shoots
 * at a jittered point after random delays.
 */
using UnityEngine;

public class ATT_PlayerAIController : ATT_PlayerActions
{
	private float					m_fObstaclePosX;
	private ATT_Obstacle.OBSTACLE_TYPE	m_obstacleType;
	private float					m_fNextShootTime;
	private float					m_fAvoidObstacleTime;
	private float					m_fAvoidObstacleLimitX;
	/// <summary>
	/// A zero vector means no enemy.
	/// </summary>
	private Vector2					m_v2EnemyPos = Vector2.zero;

	public ATT_PlayerAIController(ATT_Player player) : base(player)
	{
		SetAvoidObstacleLimitX();
	}
	
	public override void Destroy()
	{
		base.Destroy();
	}
	
	public override void UpdateActions()
	{
		base.UpdateActions();

		if (m_fAvoidObstacleTime == 0.0f)
		{
			// After reacting, the stored x is cleared to 0. The same report is then ignored until
			// SetObstaclePosX supplies a new one.
			if (m_fObstaclePosX > 0.0f && m_fObstaclePosX < m_fAvoidObstacleLimitX)
			{
				m_fAvoidObstacleTime = Time.time;

				switch (m_obstacleType)
				{
				case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_0:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_1:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_2:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0:
					// The avoidance window lasts 2 s after a jump and 1.5 s after crouching.
					m_fAvoidObstacleTime += 2;
					Action(PLAYER_ACTION.PA_JUMP);
					break;
					
				case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_0:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_1:
				case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_2:
					m_fAvoidObstacleTime += 1.5f;
					Action(PLAYER_ACTION.PA_BEND_DOWN);
					break;
				}
				m_fObstaclePosX = 0.0f;
			}
		}
		else
		{
			if (Time.time > m_fAvoidObstacleTime)
			{
				// Only crouching needs an explicit get-up; a jump returns to running when its
				// animation ends.
				if (IsBendingDown())
				{
					Action(PLAYER_ACTION.PA_GET_UP);
				}
				m_fAvoidObstacleTime = 0.0f;
				SetAvoidObstacleLimitX();
			}
		}
	
		if (m_v2EnemyPos != Vector2.zero)
		{
			if (m_fNextShootTime == 0.0f)
			{
				// The first shot after an enemy appears comes 0.1 s plus a random delay later.
				// With a random value of 0.3 that is 0.1 to 0.4 s.
				float	fDelta = 0.1f + Random.Range(0.0f, ATT_Engine.Instance.Params.m_fAiShootRandom);
				m_fNextShootTime = Time.time + fDelta;
			}
			else if (Time.time > m_fNextShootTime)
			{
				Vector2 v2Rnd = Vector2.zero;
				float	fRange = ATT_Engine.Instance.Params.m_fAiShootRange;
				
				v2Rnd.x = Random.Range(-fRange, fRange);
				v2Rnd.y = Random.Range(-fRange, fRange);
				
				ShootAtPosition(m_v2EnemyPos + v2Rnd);
				Action(PLAYER_ACTION.PA_SHOOT);

				float	fDelay = ATT_Engine.Instance.Params.m_fAiShootDelay + Random.Range(0.0f, ATT_Engine.Instance.Params.m_fAiShootRandom);
				m_fNextShootTime = Time.time + fDelay;
			}
		}
		else
		{
			// Clearing the timer gives a reappearing enemy the initial delay again.
			m_fNextShootTime = 0.0f;
		}
	}
	
	public void SetAvoidObstacleLimitX()
	{
		float	fRange = ATT_Engine.Instance.Params.m_fAiJumpRange;
		float	fOffset = Random.Range(-fRange, fRange);
		// With a width of 1024 and a jump range of 50, the limit falls between 462 and 562.
		m_fAvoidObstacleLimitX = SuperCamera.ScreenSize.width * 0.5f + fOffset;
	}
	
	// ATT_PlayerActions override
	public override void SetObstaclePosX(float fPosX)
	{
		m_fObstaclePosX = fPosX;
	}
	
	public override void SetObstacleType(ATT_Obstacle.OBSTACLE_TYPE type)
	{
		m_obstacleType = type;
	}
	
	public override void SetEnemyPos(Vector2 v2Pos)
	{
		m_v2EnemyPos = v2Pos;
	}
	
	public override void OnResume()
	{
		base.OnResume();
		float fPauseDuration = ATT_Engine.Instance.GetPauseTime();
		// Pushes the avoidance deadline forward by the pause length, so time spent paused does not
		// shorten the window.
		m_fAvoidObstacleTime += fPauseDuration;
	}
}

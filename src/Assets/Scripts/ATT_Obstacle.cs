/*
 * An obstacle that waits off screen, turns into a random rock, tree or crack at a random time,
 * slides left at a given speed and reports to a callback while it overlaps the player's x. Init
 * must run first: it stores the player position, the callback and the sprite, and it schedules the
 * first launch. Each frame the owner calls UpdateObstacle. In the idle state that method picks a
 * type and calls Launch; in the activated state it moves the sprite and tests for overlap. Launch
 * is refused while active, so each instance carries one obstacle at a time.
 */
using UnityEngine;

public class ATT_Obstacle : MonoBehaviour
{
	public enum OBSTACLE_TYPE
	{
		OT_NONE = 0,
		OT_ROCK_0,
		OT_ROCK_1,
		OT_ROCK_2,
		OT_TREE_0,
		OT_TREE_1,
		OT_TREE_2,
		OT_CRACK_0,
		OT_COUNT,
	}
	public enum OBSTACLE_STATE
	{
		OS_NONE = 0,
		OS_ACTIVATED,
	}
	
	private OBSTACLE_TYPE	m_type;
	private OBSTACLE_STATE	m_state;
	private SuperSprite		m_sprites;
	
	private float	m_fNextLaunchTime;
	private float	m_fAccumulatedTime;
	
	private float	m_fPlayerPosX;
	private float	m_fInitialPosX;

	private ATT_Engine.ObstacleDelegate m_onObstacleCbk;

	public void Init(float fPlayerPosX, ATT_Engine.ObstacleDelegate cbk)
	{
		// Player x is stored in the same shifted space as localPosition, which GetX undoes.
		// Example: a player x of 300 on a 1000-wide screen is stored as -200.
		m_fPlayerPosX = fPlayerPosX - Tools.GetSuperCameraScreenWidth() * 0.5f;
		m_onObstacleCbk = cbk;
		m_sprites = GetComponent<SuperSprite>();
		m_type = OBSTACLE_TYPE.OT_NONE;
		ResetNextLaunchTime();
		MoveObstacleInFrontOfPlayer();
	}
	
	public void Launch(OBSTACLE_TYPE type, float fPosX)
	{
		// A launch is ignored while this obstacle is still active or has no sprite.
		if (m_sprites != null && m_state == OBSTACLE_STATE.OS_NONE)
		{
			MoveObstacleInFrontOfPlayer();
			m_sprites.StopAnim();
			Vector3 scale = transform.localScale;
			scale.x = 1.0f;
			Vector3 pos = transform.localPosition;
			pos.x = fPosX;
			// This is the shared ground line. Rocks sit 45 higher, cracks sit 20 lower and trees
			// stay on it.
			pos.y = -315.0f;
			m_fInitialPosX = fPosX;
			
			switch (type)
			{
			case OBSTACLE_TYPE.OT_ROCK_0:
				pos.y += 45.0f;
				pos.z = 190.0f;
				m_sprites.PlayAnim("Rock_0");
				break;
				
			case OBSTACLE_TYPE.OT_ROCK_1:
				pos.y += 45.0f;
				pos.z = 190.0f;
				m_sprites.PlayAnim("Rock_1");
				break;
				
			case OBSTACLE_TYPE.OT_ROCK_2:
				pos.y += 45.0f;
				pos.z = 190.0f;
				m_sprites.PlayAnim("Rock_2");
				break;
				
			case OBSTACLE_TYPE.OT_TREE_0:
				pos.z = 190.0f;
				m_sprites.PlayAnim("Tree_0");
				break;
				
			case OBSTACLE_TYPE.OT_TREE_1:
				pos.z = 190.0f;
				m_sprites.PlayAnim("Tree_1");
				break;
				
			case OBSTACLE_TYPE.OT_TREE_2:
				pos.z = 190.0f;
				m_sprites.PlayAnim("Tree_2");
				break;
				
			case OBSTACLE_TYPE.OT_CRACK_0:
				pos.y -= 20.0f;
				pos.z = 210.0f;
				// The crack is stretched by the horse speed ratio. UpdateObstacle widens its hit
				// window with the same ratio.
				scale.x = ATT_Engine.Instance.Params.m_fHorseSpeedRatio;
				m_sprites.PlayAnim("Crack_0");
				break;
			}
			
			transform.localPosition = pos;
			transform.localScale = scale;
			m_state = OBSTACLE_STATE.OS_ACTIVATED;
			m_type = type;
			ATT_Engine.Instance.ActiveWarning(m_type);
		}
	}
	
	public void UpdateObstacle(bool bCanLaunch, float fSpeedX, bool bIsCrackEnable)
	{
		switch (m_state)
		{
		case OBSTACLE_STATE.OS_NONE:
			if (bCanLaunch && Time.time > m_fNextLaunchTime)
			{
				int	nTypeMin = (int) OBSTACLE_TYPE.OT_ROCK_0;
				// The upper bound of the integer Random.Range is exclusive, hence the +1 below.
				// OT_CRACK_0 can appear only when cracks are enabled, and OT_NONE and OT_COUNT are
				// never picked.
				int	nTypeMax = bIsCrackEnable ? (int) OBSTACLE_TYPE.OT_CRACK_0 : (int) OBSTACLE_TYPE.OT_TREE_2;
				OBSTACLE_TYPE	type = (OBSTACLE_TYPE) Random.Range(nTypeMin, nTypeMax + 1);
				Launch(type, Tools.GetSuperCameraScreenWidth() * 2.0f);
				ResetNextLaunchTime();
			}
			break;
			
		case OBSTACLE_STATE.OS_ACTIVATED:
			m_fAccumulatedTime += Time.deltaTime;
			Vector3 pos = gameObject.transform.localPosition;
			// The position is recomputed from the start x and the total elapsed time rather than
			// stepped. Example: start 2000, speed 400 and 1.5 s elapsed give 1400.
			pos.x = m_fInitialPosX - fSpeedX * m_fAccumulatedTime;
			gameObject.transform.localPosition = pos;

			// This is the half-width of the hit window. For a crack it becomes 50 + 75 - (1 -
			// ratio) * 250: a ratio of 1 gives 125, 0.8 gives 75, and 0.5 gives 0, so nothing can
			// hit. Tree and crack centres are shifted left by 100 and 50.
			float	fDeltaError = 50.0f;
			float	fDeltaPosX = pos.x;
			switch (m_type)
			{
			case OBSTACLE_TYPE.OT_CRACK_0:
				fDeltaError += 75.0f - (1.0f - ATT_Engine.Instance.Params.m_fHorseSpeedRatio) * 250.0f;
				fDeltaPosX -= 50.0f;
				break;
				
			case OBSTACLE_TYPE.OT_TREE_0:
			case OBSTACLE_TYPE.OT_TREE_1:
			case OBSTACLE_TYPE.OT_TREE_2:
				fDeltaPosX -= 100.0f;
				break;
			}
			
			// The callback fires on every frame the obstacle stays inside the window, not once per
			// pass.
			if (m_onObstacleCbk != null && Mathf.Abs(fDeltaPosX - m_fPlayerPosX) < fDeltaError)
			{
				m_onObstacleCbk(m_type);
			}

			// Past one screen width left of centre the obstacle goes idle. The next launch time
			// was set when it launched, so it may already be due.
			if (pos.x < -Tools.GetSuperCameraScreenWidth())
			{
				m_state = OBSTACLE_STATE.OS_NONE;
			}
			break;
		}
	}
	
	public void FixInitialPosX()
	{
		// Rebases the motion on the current position with zero elapsed time, so a new fSpeedX
		// continues from here instead of recomputing the whole path.
		m_fInitialPosX = gameObject.transform.localPosition.x;
		m_fAccumulatedTime = 0;
	}
	
	private void MoveObstacleInFrontOfPlayer()
	{
		// Move the obstacle at the right of the screen.
		Vector3 pos = gameObject.transform.localPosition;
		pos.x = Tools.GetSuperCameraScreenWidth() + 500;
		gameObject.transform.localPosition = pos;
	}
	
	private void ResetNextLaunchTime()
	{
		// Clearing the accumulated time makes the next activation start exactly at its launch x.
		m_fNextLaunchTime = Time.time + Random.Range(ATT_Engine.Instance.Params.m_fObstacleMinTime, ATT_Engine.Instance.Params.m_fObstacleMaxTime);
		m_fAccumulatedTime = 0.0f;
	}
	
	public bool IsActivated()
	{
		return m_state == OBSTACLE_STATE.OS_ACTIVATED;
	}
	
	public float GetX()
	{
		return gameObject.transform.localPosition.x + Tools.GetSuperCameraScreenWidth() * 0.5f;
	}
	
	public OBSTACLE_TYPE GetObstacleType()
	{
		return m_type;
	}
}

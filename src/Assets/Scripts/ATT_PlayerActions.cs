/*
 * A state machine between input or AI and ATT_Player. Action checks a request against the current
 * action, starts the player animation, and records the new action and its start time. Each frame
 * UpdateActions first lets EndOfAnimationActions pick a follow-up once the animation has finished.
 * It then applies the jump arc and fires the shoot callback once per shot. OnObstacleDetected
 * receives obstacle overlap reports and turns missed jumps or crouches into hit actions. The
 * virtual setters are empty here and filled in by subclasses.
 */
using UnityEngine;

public class ATT_PlayerActions : PlayerActions
{
	public enum PLAYER_ACTION
	{
		PA_NONE = 0,
		PA_RUN,
		PA_SHOOT,
		PA_BEND_DOWN,
		PA_GET_UP,
		PA_JUMP,
		PA_HIT_ROCK,
		PA_HIT_TREE,
		PA_HIT_FALL,
		PA_WIN,
		PA_LOSE,
		PA_RELOAD,
	}

	protected PLAYER_ACTION			m_action;
	protected ATT_Player			m_player;
	protected float					m_fActionStartTime;
	protected bool					m_bHasPlayerShot;
	protected Vector2				m_v2ShootPos = Vector2.zero;

	protected ATT_Engine.PlayerShootDelegate	m_onPlayerShootCbk;

	public ATT_PlayerActions(ATT_Player player) : base(player)
	{
		m_player = player;
		// m_player must be set before this call, because Action returns false without a player.
		Action(PLAYER_ACTION.PA_NONE);
	}
	
	public override void Destroy()
	{
		base.Destroy();
		m_action = PLAYER_ACTION.PA_NONE;
		m_v2ShootPos = Vector2.zero;
		m_bHasPlayerShot = false;
	}
	
	public void EndOfAnimationActions()
	{
		if (!m_player.IsAnimating())
		{
			switch (m_action)
			{
			case PLAYER_ACTION.PA_NONE:
				break;
				
			case PLAYER_ACTION.PA_RUN:
				break;
				
			case PLAYER_ACTION.PA_SHOOT:
				// A finished shot moves to reload if the engine reports no bullets, and back to
				// running otherwise.
				if (ATT_Engine.Instance.GetBulletCount() == 0)
				{
					Action(PLAYER_ACTION.PA_RELOAD);
				}
				else
				{
					Action(PLAYER_ACTION.PA_RUN);
				}
				break;

			case PLAYER_ACTION.PA_BEND_DOWN:
				Action(PLAYER_ACTION.PA_BEND_DOWN);
				break;
				
			case PLAYER_ACTION.PA_GET_UP:
				Action(PLAYER_ACTION.PA_RUN);
				break;
				
			case PLAYER_ACTION.PA_JUMP:
				Action(PLAYER_ACTION.PA_RUN);
				// Resets the jump height once the jump animation ends.
				m_player.AddOffsetY(0.0f);
				break;
				
			case PLAYER_ACTION.PA_HIT_FALL:
				break;

			case PLAYER_ACTION.PA_HIT_ROCK:
			case PLAYER_ACTION.PA_HIT_TREE:
				// After a rock or tree hit the player carries on if any hearts remain; otherwise
				// the player loses.
				if (m_player.GetHeartLifeCount() > 0)
				{
					if (ATT_Engine.Instance.GetBulletCount() == 0)
					{
						Action(PLAYER_ACTION.PA_RELOAD);
					}
					else
					{
						Action(PLAYER_ACTION.PA_RUN);
					}
				}
				else
				{
					Action(PLAYER_ACTION.PA_LOSE);
				}
				break;
				
			case PLAYER_ACTION.PA_WIN:
				// WIN and LOSE are accepted unconditionally, so re-issuing them replays the final
				// animation; for LOSE this also replays its sound.
				Action(PLAYER_ACTION.PA_WIN);
				break;
				
			case PLAYER_ACTION.PA_LOSE:
				Action(PLAYER_ACTION.PA_LOSE);
				break;
				
			case PLAYER_ACTION.PA_RELOAD:
				// Reload has no follow-up here. Action(PA_RUN) ends it, because Run is forced when
				// the current action is reload.
				break;
			}
		}
	}
	
	public override void UpdateActions()
	{
		EndOfAnimationActions();
		
		float	fAnimationRatio = m_player.GetAnimationRatio();
		int		nAnimationIndex = m_player.GetAnimationIndex();
		
		if (m_action == PLAYER_ACTION.PA_JUMP)
		{
			if (nAnimationIndex == 0)
			{
				// The arc is sin(ratio * PI) * 100: height 0 at ratio 0 and 1, and 100 at ratio
				// 0.5. It applies only during animation index 0.
				m_player.AddOffsetY(Mathf.Sin(fAnimationRatio * Mathf.PI) * 100.0f);
			}
			else
			{
				m_player.AddOffsetY(0.0f);
			}
		}
		
		if (m_action == PLAYER_ACTION.PA_SHOOT && !m_bHasPlayerShot)
		{
			// The shot is released at 10% of the animation. The flag blocks repeats until the next
			// accepted Shoot clears it.
			if (fAnimationRatio >= 0.1f)
			{
				if (m_onPlayerShootCbk != null)
				{
					m_onPlayerShootCbk(m_v2ShootPos);
				}
				m_bHasPlayerShot = true;
			}
		}
	}
	
	public void UpdateForLastStumble()
	{
		if (m_action == PLAYER_ACTION.PA_HIT_ROCK)
		{
			float	fAnimationRatio = m_player.GetAnimationRatio();
			
			// Pushes the player forward by up to 500 as the rock-hit animation plays.
			m_player.AddOffsetX(500 * fAnimationRatio);
		}
	}
	
	public void UpdateForFall()
	{
		if (m_action == PLAYER_ACTION.PA_HIT_FALL)
		{
			// Player  falls back (like the empty heart animation)
			float	fDelta = Time.time - m_fActionStartTime;
			m_player.AddOffsetY(-200.0f * fDelta * fDelta);
			m_player.AddOffsetX(100 * fDelta);
		}
	}

	public bool Action(PLAYER_ACTION action)
	{
		if (m_player != null)
		{
			float	fAnimationRatio = m_player.GetAnimationRatio();
			int		nAnimationIndex = m_player.GetAnimationIndex();
			// True while the first jump animation is still in progress. It blocks a new jump or
			// crouch, and it makes a shot unforced so it cannot cut the jump short.
			bool bHasJumpedAndNotFurtherThanLock = m_action == PLAYER_ACTION.PA_JUMP && nAnimationIndex == 0 && fAnimationRatio < 1.0f;
			
			switch (action)
			{
			case PLAYER_ACTION.PA_NONE:
				break;
				
			case PLAYER_ACTION.PA_RUN:
				if (!m_player.Run(m_action == PLAYER_ACTION.PA_RELOAD ))
				{
					return false;
				}
				break;
				
			case PLAYER_ACTION.PA_SHOOT:
				// Shooting is refused while hit or reloading.
				if (m_action != PLAYER_ACTION.PA_HIT_ROCK
				    && m_action != PLAYER_ACTION.PA_HIT_TREE
				    && m_action != PLAYER_ACTION.PA_HIT_FALL
				    && m_action != PLAYER_ACTION.PA_RELOAD
				    && m_player.Shoot(!bHasJumpedAndNotFurtherThanLock))
				{
					m_bHasPlayerShot = false;
				}
				else
				{
					return false;
				}
				break;
				
			case PLAYER_ACTION.PA_BEND_DOWN:
				// Crouching is refused when already crouched, in the jump lock, hit, or reloading.
				if (m_action != PLAYER_ACTION.PA_BEND_DOWN
				    && !bHasJumpedAndNotFurtherThanLock
				    && m_action != PLAYER_ACTION.PA_HIT_ROCK
				    && m_action != PLAYER_ACTION.PA_HIT_TREE
				    && m_action != PLAYER_ACTION.PA_HIT_FALL
				    && m_action != PLAYER_ACTION.PA_RELOAD
				    && m_player.BendDown(true))
				{
				}
				else
				{
					return false;
				}
				break;
				
			case PLAYER_ACTION.PA_GET_UP:
				// Getting up forces the animation only when coming from a crouch.
				if (m_player.GetUp(m_action == PLAYER_ACTION.PA_BEND_DOWN))
				{
				}
				else
				{
					return false;
				}
				break;
				
			case PLAYER_ACTION.PA_JUMP:
				if (!bHasJumpedAndNotFurtherThanLock
				    && m_action != PLAYER_ACTION.PA_HIT_ROCK
				    && m_action != PLAYER_ACTION.PA_HIT_TREE
				    && m_action != PLAYER_ACTION.PA_HIT_FALL
				    && m_action != PLAYER_ACTION.PA_RELOAD
				    && m_player.Jump(true))
				{
				}
				else
				{
					return false;
				}
				break;
				
			case PLAYER_ACTION.PA_HIT_FALL:
				if (m_action != PLAYER_ACTION.PA_HIT_FALL)
				{
					m_player.HitFall();
				}
				else
				{
					return false;
				}
				break;

			case PLAYER_ACTION.PA_HIT_ROCK:
				// A new rock or tree hit is ignored while any hit is already playing, so one
				// collision costs one heart even though the obstacle reports on every overlapping
				// frame.
				if (m_action != PLAYER_ACTION.PA_HIT_FALL && m_action != PLAYER_ACTION.PA_HIT_TREE && m_action != PLAYER_ACTION.PA_HIT_ROCK)
				{
					m_player.HitRock();
				}
				else
				{
					return false;
				}
				break;
				
			case PLAYER_ACTION.PA_HIT_TREE:
				if (m_action != PLAYER_ACTION.PA_HIT_FALL && m_action != PLAYER_ACTION.PA_HIT_TREE && m_action != PLAYER_ACTION.PA_HIT_ROCK)
				{
					m_player.HitTree();
				}
				else
				{
					return false;
				}
				break;
				
			case PLAYER_ACTION.PA_WIN:
				m_player.Win();
				break;
				
			case PLAYER_ACTION.PA_LOSE:
				m_player.Lose();
				break;
				
			case PLAYER_ACTION.PA_RELOAD:
				m_player.Reload();
				// Reload is always accepted and starts the engine's reload timer with the
				// configured duration.
				ATT_Engine.Instance.Reload(ATT_Engine.Instance.Params.m_fBulletReloadTime);
				break;
			}
			
			// The action and its start time are recorded only on acceptance. Refusals return
			// earlier and leave the current action unchanged.
			m_action = action;
			m_fActionStartTime = Time.time;
			
			return true;
		}
		return false;
	}

	public void SetPlayerShootDelegate(ATT_Engine.PlayerShootDelegate cbk)
	{
		m_onPlayerShootCbk = cbk;
	}
	
	public void OnObstacleDetected(ATT_Obstacle.OBSTACLE_TYPE type)
	{
		bool	bStumble = false;
		bool	bCrack = false;
		bool	bTree = false;
		bool	bFall = false;
	
		switch (type)
		{
		case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_0:
		case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_1:
		case ATT_Obstacle.OBSTACLE_TYPE.OT_ROCK_2:
			if (!IsGoodJumping())
			{
				bStumble = true;
			}
			break;
			
		case ATT_Obstacle.OBSTACLE_TYPE.OT_CRACK_0:
			if (!IsGoodJumping())
			{
				bCrack = true;
			}
			break;
			
		case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_0:
		case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_1:
		case ATT_Obstacle.OBSTACLE_TYPE.OT_TREE_2:
			if (!IsGoodBendingDown())
			{
				bTree = true;
			}
			break;
			
		// OT_COUNT is handled like a rock: it needs a good jump, and a miss becomes a rock hit. A
		// missed crack becomes a fall.
		case ATT_Obstacle.OBSTACLE_TYPE.OT_COUNT:
			if (!IsGoodJumping())
			{
				bFall = true;
			}
			break;
		}
		
		if (bStumble || bFall)
		{
			Action(PLAYER_ACTION.PA_HIT_ROCK);
		}
		
		if (bCrack)
		{
			Action(PLAYER_ACTION.PA_HIT_FALL);
		}
		
		if (bTree)
		{
			Action(PLAYER_ACTION.PA_HIT_TREE);
		}
	}

	public bool IsJumping()
	{
		return m_action == PLAYER_ACTION.PA_JUMP;
	}
	
	public bool IsGoodJumping()
	{
		float	fAnimationRatio = m_player.GetAnimationRatio();
		int		nAnimationIndex = m_player.GetAnimationIndex();
		
		// A jump only counts during the first animation, with its ratio strictly between 0.1 and
		// 0.9.
		return IsJumping() && nAnimationIndex == 0 && fAnimationRatio > 0.1f && fAnimationRatio < 0.9f;
	}
	
	public bool IsBendingDown()
	{
		return m_action == PLAYER_ACTION.PA_BEND_DOWN;
	}
	
	public bool IsGettingUp()
	{
		return m_action == PLAYER_ACTION.PA_GET_UP;
	}

	public bool IsGoodBendingDown()
	{
		return IsBendingDown();
	}

	public void ShootAtPosition(Vector2 v2ShootPos)
	{
		m_v2ShootPos = v2ShootPos;
	}
	
	// Overridable
	public virtual void SetObstaclePosX(float fPosX)
	{
	}
	
	public virtual void SetObstacleType(ATT_Obstacle.OBSTACLE_TYPE type)
	{
	}
	
	public virtual void SetEnemyPos(Vector2 v2Pos)
	{
	}
}

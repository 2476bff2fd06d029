/*
 * Per-enemy state machine. Action starts the animation for a requested state and records that
 * state and its start time only when the enemy accepts it. UpdateActions waits for the current
 * animation to end before moving on: IDLE goes to WATCH after the idle delay (rank 0 only), WATCH
 * and HIDE return to IDLE, SHOOT goes to HIDE after the hide delay, HIT makes the enemy disappear
 * and go to NONE, and SPAWN goes to IDLE after the spawn time. SHOW to SHOOT and the single shot
 * callback are handled even while an animation runs. Contains gives the hit area for each state.
 */
using UnityEngine;

public class CAP_EnemyActions : EnemyActions {
	public enum ENEMY_ACTION {
		EA_NONE		= 0,
		EA_IDLE		= 1,
		EA_WATCH		= 2,
		EA_SHOW		= 3,
		EA_SHOOT		= 4,
		EA_HIDE		= 5,
		EA_HIT		= 6,
		EA_SPAWN	= 7,
	}

	public	ENEMY_ACTION		m_action;
	public	CAP_Enemy	m_enemy;

	/// <summary>
	/// Each delay is rolled again after it is used; only the idle delay is scaled by
	/// s_fEnemyPercentDelay.
	/// </summary>
	protected float				m_fNextIdleDelay;
	protected float				m_fNextShootDelay;
	protected float				m_fNextHideDelay;
	protected bool				m_bHasEnemyShot = false;

	protected CAP_Engine.EnemyShootDelegate	m_enemyShootCbk;



	public	CAP_EnemyActions(CAP_Enemy enemy) : base (enemy)	{
		m_enemy = enemy;

		m_fNextIdleDelay = Random.Range(CAP_Engine.Instance.Params.m_fEnemyIdleDelayMin, CAP_Engine.Instance.Params.m_fEnemyIdleDelayMax) * CAP_Engine.s_fEnemyPercentDelay;
		m_fNextShootDelay = Random.Range(CAP_Engine.Instance.Params.m_fEnemyShootDelayMin, CAP_Engine.Instance.Params.m_fEnemyShootDelayMax);
		m_fNextHideDelay = Random.Range(CAP_Engine.Instance.Params.m_fEnemyHideDelayMin, CAP_Engine.Instance.Params.m_fEnemyHideDelayMax);

		// A visible enemy starts in IDLE; any other enemy starts in NONE and has no hit area.
		Action(m_enemy.IsVisible() ? ENEMY_ACTION.EA_IDLE : ENEMY_ACTION.EA_NONE) ;
	}

	public override void	Destroy()	{
		m_action = ENEMY_ACTION.EA_NONE;
		if (m_enemy != null) {
			m_enemy.Destroy();
		}
		m_enemy = null;

		m_fNextIdleDelay = 0.0f;
		m_fNextShootDelay = 0.0f;
		m_fNextHideDelay = 0.0f;
		m_bHasEnemyShot = false;
		m_enemyShootCbk = null;
	}

	public override void UpdateActions() {

		// State changes in the switch below wait for the current animation to finish.
		if (!m_enemy.IsAnimating()) {
			switch (m_action) {
			case ENEMY_ACTION.EA_NONE :
				break;
			case ENEMY_ACTION.EA_IDLE :
				if (m_enemy.m_nRankInPlace == 0) {
					if (Time.time > m_fActionStartTime + m_fNextIdleDelay) {
						Action(ENEMY_ACTION.EA_WATCH) ;
						m_fNextIdleDelay = Random.Range(CAP_Engine.Instance.Params.m_fEnemyIdleDelayMin, CAP_Engine.Instance.Params.m_fEnemyIdleDelayMax) * CAP_Engine.s_fEnemyPercentDelay;
					}
				}
				break ;
			case ENEMY_ACTION.EA_WATCH :
				Action(ENEMY_ACTION.EA_IDLE) ;
				break ;
			case ENEMY_ACTION.EA_SHOW :
				break ;
			case ENEMY_ACTION.EA_SHOOT :
				if (Time.time > m_fActionStartTime + m_fNextHideDelay) {
					Action(ENEMY_ACTION.EA_HIDE) ;
					m_fNextHideDelay = Random.Range(CAP_Engine.Instance.Params.m_fEnemyHideDelayMin, CAP_Engine.Instance.Params.m_fEnemyHideDelayMax) ;
				}
				break ;
			case ENEMY_ACTION.EA_HIDE :
				Action(ENEMY_ACTION.EA_IDLE) ;
				break ;
			case ENEMY_ACTION.EA_HIT :
				m_enemy.Disappear(true) ;
				Action(ENEMY_ACTION.EA_NONE) ;
				break ;
			case ENEMY_ACTION.EA_SPAWN :
				if (Time.time > m_fActionStartTime + CAP_Engine.Instance.Params.m_fEnemyTimeToSpawn) {
					Action(ENEMY_ACTION.EA_IDLE) ;
				}
				break ;
			}
		}

		// Checked even while the Show animation is still running; Shoot is forced, so it can cut
		// that animation short.
		if (m_action == ENEMY_ACTION.EA_SHOW) {
			if (m_enemy.m_nRankInPlace == 0) {
				if (Time.time > m_fActionStartTime + m_fNextShootDelay) {
					Action(ENEMY_ACTION.EA_SHOOT) ;
					m_fNextShootDelay = Random.Range(CAP_Engine.Instance.Params.m_fEnemyShootDelayMin, CAP_Engine.Instance.Params.m_fEnemyShootDelayMax) ;
					m_bHasEnemyShot = false;
				}
			}
		} else if (m_action == ENEMY_ACTION.EA_SHOOT) {
			float	fRatio = m_enemy.GetAnimationRatio();
			// m_bHasEnemyShot is cleared when SHOOT starts, so the callback fires once per shot,
			// on the first frame the animation is past 20%.
			if (!m_bHasEnemyShot && fRatio > 0.2f) {
				EnemyShoot();
				m_bHasEnemyShot = true;
			}
		}

		// Every enemy writes this flag in turn, so the value left is the one from the last enemy
		// updated in the frame.
		CAP_Engine.Instance.ShowHitCursor = Contains(UIManager.GetMousePosition()) ;
	}

	public bool	Action(ENEMY_ACTION action) {
		if (m_enemy != null) {
			switch (action) {
			case ENEMY_ACTION.EA_NONE :
				break ;
			case ENEMY_ACTION.EA_IDLE :
				// Coming from NONE or IDLE the animation is forced; from any other state Idle
				// fails while an animation is still playing.
				if (!m_enemy.Idle(m_action == ENEMY_ACTION.EA_NONE || m_action == ENEMY_ACTION.EA_IDLE)) {
					return false ;
				}
				break ;
			case ENEMY_ACTION.EA_WATCH :
				if (!m_enemy.Watch(m_action == ENEMY_ACTION.EA_NONE)) {
					return false ;
				}
				break ;
			case ENEMY_ACTION.EA_SHOW :
				if (!m_enemy.Show(m_action == ENEMY_ACTION.EA_NONE || m_action == ENEMY_ACTION.EA_IDLE)) {
					return false ;
				}
				break ;
			case ENEMY_ACTION.EA_SHOOT :
				// SHOOT is accepted only straight after SHOW.
				if (m_action != ENEMY_ACTION.EA_SHOW || !m_enemy.Shoot(true)) {
					return false ;
				}
				break ;
			case ENEMY_ACTION.EA_HIDE :
				if (!m_enemy.Hide(true)) {
					return false ;
				}
				break ;
			case ENEMY_ACTION.EA_HIT :
				m_enemy.Hit();
				break ;
			case ENEMY_ACTION.EA_SPAWN :
				m_enemy.Spawn();
				break ;
			}
			// Reached only when the request was accepted. NONE, HIT and SPAWN always get here when
			// an enemy is set.
			m_action = action ;
			m_fActionStartTime = Time.time ;
			return true ;
		}
		return false ;
	}

	public bool Contains(Vector2 v2Pos) {
		float		fX = m_enemy.GetX();
		float		fY = m_enemy.GetY();
		float		fScale = m_enemy.GetScale();
		float		fRatio = m_enemy.GetAnimationRatio();
		float		fSpriteScale = 1.0f;

		// NONE, IDLE, HIT and SPAWN have no hit area and fall through to false.
		switch (m_action) {
		case ENEMY_ACTION.EA_NONE :
			break;
		case ENEMY_ACTION.EA_IDLE :
			break ;
		case ENEMY_ACTION.EA_WATCH :
			if (fRatio > 0.2f) {
				return ContainsWithRect(v2Pos, fX + 10.0f, fY, 60.0f * fSpriteScale, 60.0f * fSpriteScale, fScale);
			}
			break ;
		case ENEMY_ACTION.EA_SHOW :
			if (fRatio > 0.2f) {
				// Example: at ratio 0.5 the box moves 5 units left and is 80 wide and 60 high,
				// before the enemy scale is applied.
				return ContainsWithRect(v2Pos, fX - 10.0f * fRatio, fY, 80.0f * fSpriteScale, (40.0f + fRatio * 40.0f) * fSpriteScale, fScale);
			}
			break ;
		case ENEMY_ACTION.EA_SHOOT :
			return ContainsWithRect(v2Pos, fX - 10.0f, fY, 80.0f * fSpriteScale, 80.0f * fSpriteScale, fScale);
		case ENEMY_ACTION.EA_HIDE :
			// A hiding enemy can be hit only during the first 20% of the animation. The ratio is
			// flipped, so for example 0.1 becomes 0.9 and gives a height of 56.
			if (fRatio < 0.2f) {
				fRatio = 1.0f - fRatio;
				return ContainsWithRect(v2Pos, fX - 10.0f * fRatio, fY, 80.0f * fSpriteScale, (20.0f + fRatio * 40.0f) * fSpriteScale, fScale);
			}
			break ;
		}

		return false;
	}

	public bool ContainsWithRect(Vector2 v2Pos, float fX, float fY, float fWidth, float fHeight, float fScale) {
		fWidth *= fScale;
		fHeight *= fScale;
		// The box is centred horizontally on fX and spans from fY to fY + height.
		Rect	rect = new Rect(fX - fWidth * 0.5f, fY, fWidth, fHeight);
		return rect.Contains(v2Pos);
	}



	public	void	SetEnemyShootDelegate(CAP_Engine.EnemyShootDelegate cbk) {
		m_enemyShootCbk = cbk ;
	}

	/// <summary>
	/// Does nothing when no delegate has been set.
	/// </summary>
	public	void	EnemyShoot() {
		if (m_enemyShootCbk != null) {
			m_enemyShootCbk() ;
		}
	}
}

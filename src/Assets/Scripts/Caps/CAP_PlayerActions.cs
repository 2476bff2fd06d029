/*
 * Runs the player's action state machine on top of CAP_Player. Action is the single way to change
 * state: it checks the requested transition against the current action and starts the matching
 * clip. It records the new action and time only if both succeed. UpdateActions, run once per
 * frame, moves to the next state when a clip ends, fires the shoot callback part-way through the
 * shoot clip, and then updates the hide gauge. Subclasses supply input by calling Action and
 * ShootAtPosition.
 */
using UnityEngine;

public class CAP_PlayerActions : PlayerActions
{
	public enum PLAYER_ACTION
	{
		PA_NONE,
		PA_IDLE,
		PA_SHOW,
		PA_SHOOT,
		PA_HIDE,
		PA_HIT,
		PA_RELOAD_BEGIN,
		PA_RELOAD_LOOP,
		PA_RELOAD_END,
		PA_WIN,
		PA_LOSE
	}

	/// <summary>
	/// The current state; only a successful Action call changes it.
	/// </summary>
	protected PLAYER_ACTION m_action;
	protected CAP_Player m_player;
	protected Vector2 m_v2ShootPos = Vector2.zero;
	protected float m_fNextIdleTime;
	protected float m_fLastActionTime;
	protected float m_fHideGaugeValue = 1.0f;
	/// <summary>
	/// These initialisers read the engine's params at construction, so the engine must exist first,
	/// and later changes to the params do not reach controllers that already exist.
	/// </summary>
	protected float m_fHideGaugeEmptySpeed = CAP_Engine.Instance.Params.m_fPlayerHideEmptySpeed;
	protected float m_fHideGaugeFullSpeed = CAP_Engine.Instance.Params.m_fPlayerHideFullSpeed;
	/// <summary>
	/// Makes the shoot callback fire only once per shoot action; Action clears it each time a shoot
	/// starts.
	/// </summary>
	protected bool m_bHasPlayerShot = false;
	protected CAP_Engine.PlayerShootDelegate m_playerShootCbk = null;

	/*class constructor*/
	public CAP_PlayerActions(CAP_Player player) : base(player)
	{
		m_player = player;
		// When a player is given, requesting PA_NONE always succeeds, which also stamps the
		// construction time as the last action time for the idle timer.
		Action(PLAYER_ACTION.PA_NONE);
		m_fNextIdleTime = Random.Range(CAP_Engine.Instance.Params.m_fPlayerIdleDelayMin, CAP_Engine.Instance.Params.m_fPlayerIdleDelayMax);
	}

	public override void Destroy()
	{
		m_action = PLAYER_ACTION.PA_NONE;
		m_player = null;
		m_bHasPlayerShot = false;
		m_v2ShootPos = Vector2.zero;
		m_playerShootCbk = null;
	}

	public override void UpdateActions()
	{
		// States advance only after the current clip has ended. The shoot callback and gauge below
		// still run every frame.
		if (!m_player.IsAnimating())
		{
			switch (m_action)
			{
			case PLAYER_ACTION.PA_NONE:
				{
					// Example: last action at 10 with a 5 delay plays the idle clip after 15. A
					// new random delay is drawn whether or not the idle clip started.
					if (Time.time > m_fLastActionTime + m_fNextIdleTime)
					{
						Action(PLAYER_ACTION.PA_IDLE);
						m_fNextIdleTime = Random.Range(CAP_Engine.Instance.Params.m_fPlayerIdleDelayMin, CAP_Engine.Instance.Params.m_fPlayerIdleDelayMax);
					}
					break;
				}
			case PLAYER_ACTION.PA_IDLE:
				{
					Action(PLAYER_ACTION.PA_NONE);
					break;
				}
			case PLAYER_ACTION.PA_SHOW:
				{
					Action(PLAYER_ACTION.PA_IDLE);
					break;
				}
			case PLAYER_ACTION.PA_SHOOT:
				{
					if (CAP_Engine.Instance.GetBulletCount() == 0)
					{
						Action(PLAYER_ACTION.PA_RELOAD_BEGIN);
					}
					else
					{
						Action(PLAYER_ACTION.PA_IDLE);
					}
					break;
				}
			// Hiding lasts until a show is requested; here it changes only when the magazine is
			// empty, in which case a reload starts.
			case PLAYER_ACTION.PA_HIDE:
				{
					if (CAP_Engine.Instance.GetBulletCount() == 0)
					{
						Action(PLAYER_ACTION.PA_RELOAD_BEGIN);
					}
					break;
				}
			case PLAYER_ACTION.PA_HIT:
				{
					// The outcome after a hit has a priority: with no lives the player loses, with
					// no bullets a reload starts, and otherwise the player goes idle. The gauge is
					// refilled either way.
					if (m_player.GetHeartLifeCount() == 0)
					{
						Action(PLAYER_ACTION.PA_LOSE);
					}
					else if (CAP_Engine.Instance.GetBulletCount() == 0)
					{
						Action(PLAYER_ACTION.PA_RELOAD_BEGIN);
					}
					else
					{
						Action(PLAYER_ACTION.PA_IDLE);
					}
					m_fHideGaugeValue = 1.0f;

					break;
				}
			case PLAYER_ACTION.PA_RELOAD_BEGIN:
				{
					Action(PLAYER_ACTION.PA_RELOAD_LOOP);
					break;
				}
			case PLAYER_ACTION.PA_RELOAD_LOOP:
				{
					// UpdateActions never leaves this state; only a call to Action(PA_RELOAD_END)
					// ends it.
					break;
				}
			case PLAYER_ACTION.PA_RELOAD_END:
				{
					Action(PLAYER_ACTION.PA_SHOW);
					break;
				}
			case PLAYER_ACTION.PA_WIN:
				{
					// Action rejects a repeat of Win or Lose, so these end states hold and their
					// clips are not restarted.
					Action(PLAYER_ACTION.PA_WIN);
					break;
				}
			case PLAYER_ACTION.PA_LOSE:
				{
					Action(PLAYER_ACTION.PA_LOSE);
					break;
				}
			}
		}

		// The callback fires once the shoot clip passes 10% of its length, and m_bHasPlayerShot
		// stops it firing again on later frames of the same shot.
		if (m_action == PLAYER_ACTION.PA_SHOOT && 
			!m_bHasPlayerShot && m_player.GetAnimationRatio() >= 0.1f)
		{
			if (m_playerShootCbk != null)
			{
				m_playerShootCbk(m_v2ShootPos);
			}
			m_bHasPlayerShot = true;
		}

		UpdateGauge();
	}

	/// <summary>
	/// At 60 fps (deltaTime about 0.0167) with the 0.05 default, each hiding frame drains about
	/// 0.00083. The clamps keep the value within 0 to 1.
	/// </summary>
	public void UpdateGauge()
	{
		if (m_action == PLAYER_ACTION.PA_HIDE)
		{
			if (m_fHideGaugeValue > 0.0f)
			{
				m_fHideGaugeValue -= m_fHideGaugeEmptySpeed * Time.deltaTime;
			}
			if (m_fHideGaugeValue < 0.0f)
			{
				m_fHideGaugeValue = 0.0f;
			}
		}
		else
		{
			if (m_fHideGaugeValue < 1.0f)
			{
				m_fHideGaugeValue += m_fHideGaugeFullSpeed * Time.deltaTime;
			}
			if (m_fHideGaugeValue > 1.0f)
			{
				m_fHideGaugeValue = 1.0f;
			}
		}
	}

	/// <summary>
	/// If the transition is not allowed or the player's method declines, Action returns false and
	/// leaves the state and timestamp unchanged. Shoot, Hide and ReloadBegin are forced unless the
	/// current action is PA_HIT, so a running hit clip is never cut short by them.
	/// </summary>
	public bool Action(PLAYER_ACTION action)
	{
		if (m_player != null)
		{
			switch (action)
			{
			case PLAYER_ACTION.PA_NONE:
				{
					break;
				}
			case PLAYER_ACTION.PA_IDLE:
				{
					if (!m_player.Idle(false))
						return false;
					break;
				}
			case PLAYER_ACTION.PA_SHOOT:
				{
					// Shooting is refused while hidden, reloading or lost. CAP_Player.Shoot can
					// still refuse because of its cooldown or a running clip.
					if (m_action == PLAYER_ACTION.PA_HIDE || 
						m_action == PLAYER_ACTION.PA_LOSE || 
						m_action == PLAYER_ACTION.PA_RELOAD_BEGIN ||
						m_action == PLAYER_ACTION.PA_RELOAD_LOOP ||
						m_action == PLAYER_ACTION.PA_RELOAD_END ||
						!m_player.Shoot(m_action != PLAYER_ACTION.PA_HIT))
						return false;
					m_bHasPlayerShot = false;
					break;
				}
			case PLAYER_ACTION.PA_HIDE:
				{
					if (m_action == PLAYER_ACTION.PA_HIDE || 
						m_action == PLAYER_ACTION.PA_SHOOT || 
						m_action == PLAYER_ACTION.PA_LOSE || 
						m_action == PLAYER_ACTION.PA_RELOAD_BEGIN ||
						m_action == PLAYER_ACTION.PA_RELOAD_LOOP || 
						m_action == PLAYER_ACTION.PA_RELOAD_END || 
						!m_player.Hide(m_action != PLAYER_ACTION.PA_HIT))
						return false;
					break;
				}
			case PLAYER_ACTION.PA_SHOW:
				{
					// Show is allowed only from hiding or from the end of a reload, and it always
					// forces its clip.
					if ((m_action != PLAYER_ACTION.PA_HIDE && m_action != PLAYER_ACTION.PA_RELOAD_END) ||
						!m_player.Show(true))
						return false;
					break;
				}
			case PLAYER_ACTION.PA_HIT:
				{
					if (m_action == PLAYER_ACTION.PA_HIT)
						return false;
					// A hit is accepted from any state except PA_HIT itself, hidden states
					// included. The state becomes PA_HIT even when the player has no lives left
					// and CAP_Player.Hit does nothing.
					m_player.Hit();
					break;
				}
			case PLAYER_ACTION.PA_RELOAD_BEGIN:
				{
					if (m_action == PLAYER_ACTION.PA_RELOAD_BEGIN || 
						m_action == PLAYER_ACTION.PA_RELOAD_LOOP || 
						m_action == PLAYER_ACTION.PA_RELOAD_END || 
						!m_player.ReloadBegin(m_action != PLAYER_ACTION.PA_HIT))
						return false;
					/*reload*/
					CAP_Engine.Instance.Reload(CAP_Engine.Instance.Params.m_fBulletReloadTime);
					break;
				}
			case PLAYER_ACTION.PA_RELOAD_LOOP:
				{
					if ((m_action != PLAYER_ACTION.PA_RELOAD_BEGIN && m_action != PLAYER_ACTION.PA_RELOAD_LOOP) ||
						!m_player.Reload(true))
						return false;
					break;
				}
			case PLAYER_ACTION.PA_RELOAD_END:
				{
					if (m_action != PLAYER_ACTION.PA_RELOAD_LOOP ||
						!m_player.ReloadEnd(true))
						return false;
					break;
				}
			case PLAYER_ACTION.PA_WIN:
				{
					if (m_action == PLAYER_ACTION.PA_WIN)
						return false;
					m_player.Win();
					break;
				}
			case PLAYER_ACTION.PA_LOSE:
				{
					if (m_action == PLAYER_ACTION.PA_LOSE)
						return false;
					m_player.Lose();
					break;
				}
			}
			m_action = action;
			m_fLastActionTime = Time.time;

			return true;
		}
		return false;
	}

	public void SetPlayerShootDelegate(CAP_Engine.PlayerShootDelegate cbk)
	{
		m_playerShootCbk = cbk;
	}

	public void SetPlayerHitDelegate(CAP_Engine.PlayerHitDelegate cbk)
	{
		if (m_player != null)
		{
			m_player.SetPlayerHitDelegate(cbk);
		}
	}

	public void ShootAtPosition(Vector2 v2ShootPos)
	{
		m_v2ShootPos = v2ShootPos;
	}

	public bool IsHidden()
	{
		// The whole reload sequence counts as hidden, not just PA_HIDE.
		return (m_action == PLAYER_ACTION.PA_HIDE || 
				m_action == PLAYER_ACTION.PA_RELOAD_BEGIN ||
				m_action == PLAYER_ACTION.PA_RELOAD_LOOP ||
				m_action == PLAYER_ACTION.PA_RELOAD_END);
	}

	public bool IsHit()
	{
		return (m_action == PLAYER_ACTION.PA_HIT);
	}

	public override void OnResume()
	{
		base.OnResume();

		float fPausedTime = CAP_Engine.Instance.GetPauseTime();
		// Adding the pause length pushes the idle deadline (last action time plus this delay)
		// back, so paused time does not count toward the idle clip.
		m_fNextIdleTime += fPausedTime;
	}
}

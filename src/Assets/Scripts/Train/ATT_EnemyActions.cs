/*
 * Runs a per-enemy state machine over the ENEMY_ACTION values. Action asks the enemy to play the
 * matching animation and records the new state only when the enemy accepts it. UpdateBasicActions
 * moves the state on, either by time while an animation plays or to a follow-up state once it
 * ends. It also places falling and grounded enemies from elapsed time and the speeds that
 * UpdatePlayerSpeed and UpdatePlayerPosY push in. Contact with the player and hit testing against
 * a point are done with size-scaled boxes around the enemy's position.
 */
using UnityEngine;

public class ATT_EnemyActions : EnemyActions
{
	/// <summary>
	/// Scale starts at 0.75 and grows by 0.5 per second of falling, capped at 1.25. For example,
	/// 0.6 s of fall gives 0.75 + 0.3 = 1.05, and 1 s or more gives 1.25. Grounded enemies are held
	/// at the end scale.
	/// </summary>
	const float SCALE_AT_START = 0.75f;
	const float SCALE_GROWING_FACTOR = 0.5f;
	const float SCALE_AT_END = 1.25f;

    public ENEMY_ACTION m_action;

    public ATT_Enemy m_enemy;
    /// <summary>
    /// Random wait, between the engine's min and max, before an idle enemy switches to its watch
    /// animation. It is drawn again after each switch.
    /// </summary>
    protected float m_fNextIdleDelay;
    protected float m_fPlayerPosX;
    protected float m_fPlayerPosY;
    /// <summary>
    /// Extra horizontal speed set when a jump ends, so that the fall drifts toward the player. See
    /// the clamp in UpdateBasicActions.
    /// </summary>
    protected float m_fDeltaSpeedX;
    protected float m_fPlayerSpeed;

    public enum ENEMY_ACTION
    {
        EA_NONE,
        EA_IDLE,
        EA_WATCH,
        EA_JUMP,
        EA_FALL,
        EA_GROUND,
        EA_HIT,
        EA_ROOF_IDLE,
        EA_ROOF_WATCH,
        EA_ROOF_JUMP
    };
    
    /// <summary>
    /// Called with OT_COUNT when this enemy reaches the player. It may stay null, in which case
    /// nothing is called.
    /// </summary>
    protected ATT_Engine.ObstacleDelegate m_onObstacleCbk;

    public ATT_EnemyActions(ATT_Enemy enemy, float fPlayerPosX)
        : base(enemy)
    {
        m_enemy = enemy;
        m_fPlayerPosX = fPlayerPosX;

        // A hidden enemy starts in EA_NONE until WakeUp is called. A visible one starts idle,
        // using the roof variant when its wagon has no windows.
        ENEMY_ACTION eaDefault = m_enemy.IsInWagonWithoutWindows() ? ENEMY_ACTION.EA_ROOF_IDLE : ENEMY_ACTION.EA_IDLE;
        Action(enemy.IsVisible() ? eaDefault : ENEMY_ACTION.EA_NONE);
        
        m_fNextIdleDelay = Random.Range(ATT_Engine.m_fEnemyIdleDelayMin, ATT_Engine.m_fEnemyIdleDelayMax);

		m_enemy.SetScale(SCALE_AT_START);
    }

    /// <summary>
    /// Clears this controller's state and drops the enemy reference. After this, Action returns
    /// false because m_enemy is null, and the object must not be updated again.
    /// </summary>
    public override void Destroy()
    {
        m_action = ENEMY_ACTION.EA_NONE;
        m_enemy = null;
        m_fNextIdleDelay = 0.0f;
        m_fPlayerPosX = 0.0f;
        m_fPlayerPosY = 0.0f;
        m_fDeltaSpeedX = 0.0f;
    }

    public void UpdatePlayerSpeed(float fPlayerSpeed)
    {
        m_fPlayerSpeed = fPlayerSpeed;
    }

    public void UpdatePlayerPosY(float fPlayerPosY)
    {
        m_fPlayerPosY = fPlayerPosY;
    }

    public void UpdateBasicActions()
    {
        if (!m_enemy.IsVisible())
        {
            return;
        }

        // Visibility time, measured from the enemy's initial time, drives horizontal position.
        // Falling time is measured from the inherited m_fActionStartTime, which each successful
        // Action resets.
        float fVisibilityTime = Time.time - m_enemy.GetInitialTime();
        // Used to compute accelerated fall (2 * g * h = v_initial_train_speed * v_falling_time )
        float fFallingTime = Time.time - m_fActionStartTime;
        // Horizontal speed of the train relative to the player: the train speed scaled by the
        // level ratio, minus the player's speed.
        float fTrainSpeedX = ATT_Engine.m_fTrainSpeed * ATT_Engine.Instance.Params.m_fTrainSpeedRatio - m_fPlayerSpeed;
        float fPosX = 0.0f;
        float fPosY = 0.0f;

        // While an animation plays, only the timed idle-to-watch change and the falling motion are
        // handled. Once it has ended, the else branch moves the state machine to its follow-up
        // action.
        if (m_enemy.IsAnimating())
        {
            switch(m_action)
            {
                case ENEMY_ACTION.EA_IDLE:
				case ENEMY_ACTION.EA_ROOF_IDLE:
                    // Example: with a delay of 2 s and an idle that started at t = 10, the watch
                    // begins once t exceeds 12.
                    if (Time.time > m_fActionStartTime + m_fNextIdleDelay)
                    {
                        Action(m_action == ENEMY_ACTION.EA_IDLE ? ENEMY_ACTION.EA_WATCH : ENEMY_ACTION.EA_ROOF_WATCH);
                        m_fNextIdleDelay = Random.Range(ATT_Engine.m_fEnemyIdleDelayMin, ATT_Engine.m_fEnemyIdleDelayMax);
                    }
                    break;
                case ENEMY_ACTION.EA_FALL:
                    // Compute course of the enemy with player target
                    fPosX = (fTrainSpeedX + m_fDeltaSpeedX) * fVisibilityTime;
                    fPosY = -200.0f * fFallingTime * fFallingTime;

                    m_enemy.SetPosX(fPosX);
                    m_enemy.SetPosY(fPosY);
					m_enemy.SetScale(Mathf.Min(SCALE_AT_START + fFallingTime * SCALE_GROWING_FACTOR, SCALE_AT_END));

                    // The thresholds below are compared with the position the enemy reports after
                    // the move.
                    fPosY = m_enemy.GetY();

                    // Below 280 a contact test runs. A hit already removes the enemy and sets
                    // EA_NONE inside TestAnyCollisionWithPlayer, so nothing is left to do.
                    // Otherwise, below 220 the fall ends: X is frozen and the enemy is grounded.
                    if (fPosY < 280.0f && TestAnyCollisionWithPlayer())
                    {
                        // If collision, return to visibility without any change
                    }
                    else if (fPosY < 220.0f)
                    {
                        m_enemy.FixInitialPosX();
                        Action(ENEMY_ACTION.EA_GROUND);
                    }
                    break;
            }
        }
        else
        {
            switch(m_action)
            {
                case ENEMY_ACTION.EA_NONE:
                    break;
                case ENEMY_ACTION.EA_IDLE:
                    break;
                case ENEMY_ACTION.EA_WATCH:
                    // Watch animation finished: the enemy takes a new initial position and returns
                    // to idle, which restarts the idle timer.
                    m_enemy.ChangeInitialPosition();
                    Action(ENEMY_ACTION.EA_IDLE);
                    break;
				case ENEMY_ACTION.EA_ROOF_IDLE:
					break;
				case ENEMY_ACTION.EA_ROOF_WATCH:
					m_enemy.ChangeInitialPosition();
					Action(ENEMY_ACTION.EA_ROOF_IDLE);
					break;
                case ENEMY_ACTION.EA_JUMP:
				case ENEMY_ACTION.EA_ROOF_JUMP:
                    // Jump animation finished: X is frozen, the fall starts and the drift is set.
                    // Example: fTrainSpeedX 50, player at 400, enemy at 350 gives 400 - 350 + 100
                    // = 150, clamped to the upper bound -50 + 100 = 50. The fall then moves at 50
                    // + 50 = 100 per second of visibility time.
                    m_enemy.FixInitialPosX();
                    Action(ENEMY_ACTION.EA_FALL);
                    m_fDeltaSpeedX = Mathf.Clamp(m_fPlayerPosX - m_enemy.GetX() + 100.0f, -100.0f, -fTrainSpeedX + 100.0f);
                    break;
                case ENEMY_ACTION.EA_FALL:
                    break;
                case ENEMY_ACTION.EA_GROUND:
                    break;
                case ENEMY_ACTION.EA_HIT:
                    // Hit animation finished: the enemy is removed and goes back to EA_NONE.
                    m_enemy.Disappear(true);
                    Action(ENEMY_ACTION.EA_NONE);
                    break;
            }
        }

        // Make the enemy follow train when running on it
		if (m_action == ENEMY_ACTION.EA_GROUND && !m_enemy.IsDead())
        {
			m_enemy.SetScale(SCALE_AT_END);
            fPosX = -m_fPlayerSpeed * fVisibilityTime;
            m_enemy.SetPosX(fPosX);

            // Check visibility with border
            if (!TestAnyCollisionWithPlayer() && fPosX < -Tools.GetSuperCameraScreenWidth())
            {
                m_enemy.Disappear(true);
                Action(ENEMY_ACTION.EA_NONE);
            }
        }
    }

    public override void UpdateActions()
    {
        // Hidden enemies skip both the state update and the cursor check.
        if (!m_enemy.IsVisible())
        {
            return;
        }
        
        UpdateBasicActions();
        // Unless the attacker uses the player-one mouse, the hit cursor flag is set from whether
        // the mouse lies inside this enemy's hit box.
        if (ATT_Engine.Instance.m_attackerCtrl != Engine.GAME_CONTROLLER.GC_P1_MOUSE)
        {
            ATT_Engine.Instance.ShowHitCursor = Contains(UIManager.GetMousePosition());
        }
    }

    public bool WakeUp()
    {
        // Only a stopped, living enemy can be woken. Returning false lets a caller try the next
        // enemy.
        if (m_action == ENEMY_ACTION.EA_NONE && !m_enemy.IsDead())
        {
            m_enemy.WakeUp();
            Action(m_enemy.IsInWagonWithoutWindows() ? ENEMY_ACTION.EA_ROOF_IDLE : ENEMY_ACTION.EA_IDLE);
            return true;
        }
        return false;
    }

    public bool TestAnyCollisionWithPlayer()
    {
        float fX = m_enemy.GetX();
        float fY = m_enemy.GetY();
        // Both positions are shifted to a screen-center origin and remapped only for the debug
        // line. The contact test itself uses the raw coordinates.
        Vector2 playerPos = SuperCamera.RemapScreenPos(new Vector2(
            m_fPlayerPosX - Tools.GetSuperCameraScreenWidth() * 0.5f,
            m_fPlayerPosY - Tools.GetSuperCameraScreenHeight() * 0.5f));
        Vector2 enemyPos = SuperCamera.RemapScreenPos(new Vector3(
            fX - Tools.GetSuperCameraScreenWidth() * 0.5f,
            fY - Tools.GetSuperCameraScreenHeight() * 0.5f));
        Debug.DrawLine(playerPos, enemyPos, Color.green);
        // Contact means both axes are within 100 units. The delegate is notified, then the enemy
        // is removed and set to EA_NONE.
        if (Mathf.Abs(fX - m_fPlayerPosX) < 100.0f &&
            Mathf.Abs(fY - m_fPlayerPosY) < 100.0f)
        {
            if (m_onObstacleCbk != null)
            {
                m_onObstacleCbk(ATT_Obstacle.OBSTACLE_TYPE.OT_COUNT);
            }
            m_enemy.Disappear(true);
            Action(ENEMY_ACTION.EA_NONE);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false, leaving m_action and the start time unchanged, when the enemy refuses the
    /// animation or m_enemy is null. EA_NONE is always accepted while the enemy exists.
    /// </summary>
    public bool Action(ENEMY_ACTION action)
    {
        if (m_enemy != null)
        {
            switch(action)
            {
                case ENEMY_ACTION.EA_NONE:
                    m_enemy.Stop();
                    break;
                case ENEMY_ACTION.EA_IDLE:
                    if (!m_enemy.Idle(true))
                    {
                        return false;
                    }
                    break;
                case ENEMY_ACTION.EA_ROOF_IDLE:
                    if (!m_enemy.RoofIdle(true))
                    {
                        return false;
                    }
                    break;
                case ENEMY_ACTION.EA_WATCH:
                    // Watch is told whether it follows the matching idle state.
                    if (!m_enemy.Watch(m_action == ENEMY_ACTION.EA_IDLE))
                    {
                        return false;
                    }
                    break;
                case ENEMY_ACTION.EA_ROOF_WATCH:
                    if (!m_enemy.RoofWatch(m_action == ENEMY_ACTION.EA_ROOF_IDLE))
                    {
                        return false;
                    }
                    break;
                case ENEMY_ACTION.EA_JUMP:
                    // A jump is refused while already jumping, falling or grounded, so repeated
                    // orders cannot restart it. The roof jump below uses the same rule.
                    if (m_action == ENEMY_ACTION.EA_JUMP || m_action == ENEMY_ACTION.EA_FALL || m_action == ENEMY_ACTION.EA_GROUND || !m_enemy.Jump(true))
                    {
                        return false;
                    }
                    break;
                case ENEMY_ACTION.EA_ROOF_JUMP:
                    if (m_action == ENEMY_ACTION.EA_ROOF_JUMP || m_action == ENEMY_ACTION.EA_FALL || m_action == ENEMY_ACTION.EA_GROUND || !m_enemy.RoofJump(true))
                    {
                        return false;
                    }
                    break;
                case ENEMY_ACTION.EA_FALL:
                    // Fall is told whether the previous action was EA_JUMP, so a fall after
                    // EA_ROOF_JUMP receives false.
                    if (!m_enemy.Fall(m_action == ENEMY_ACTION.EA_JUMP))
                    {
                        return false;
                    }
                    break;
                case ENEMY_ACTION.EA_GROUND:
                    if (!m_enemy.Ground(m_action == ENEMY_ACTION.EA_FALL))
                    {
                        return false;
                    }
                    break;
                case ENEMY_ACTION.EA_HIT:
                    if (!m_enemy.Hit())
                    {
                        return false;
                    }
                    break;
            }
            m_action = action;
            m_fActionStartTime = Time.time;
            return true;
        }
        return false;
    }

    public void SetObstacleDelegate(ATT_Engine.ObstacleDelegate cbk)
    {
        m_onObstacleCbk = cbk;
    }

    /// <summary>
    /// True only for a visible enemy that is idle or watching, on the roof or not.
    /// </summary>
    public bool CanJump()
    {
        if (m_enemy.IsVisible())
        {
            if (m_action == ENEMY_ACTION.EA_IDLE || m_action == ENEMY_ACTION.EA_ROOF_IDLE || m_action == ENEMY_ACTION.EA_WATCH || m_action == ENEMY_ACTION.EA_ROOF_WATCH)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only for a visible enemy that is falling or grounded.
    /// </summary>
    public bool HasJumped()
    {
        if (m_enemy.IsVisible())
        {
            if (m_action == ENEMY_ACTION.EA_FALL || m_action == ENEMY_ACTION.EA_GROUND)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The hit box depends on the action and the animation frame index. EA_NONE and the idle states
    /// never hit. fControlRatio stays 1, so the sizes are as written.
    /// </summary>
    public bool Contains(Vector2 v2Pos)
    {
        float fX = m_enemy.GetX();
        float fY = m_enemy.GetY();
        float fScale = m_enemy.GetScale();
        float fAnimRatio = m_enemy.GetAnimationRatio();
        int nAnimIndex = m_enemy.GetAnimationIndex();
        float fControlRatio = 1.0f;

        switch (m_action)
        {
            case ENEMY_ACTION.EA_NONE:
                break;
            case ENEMY_ACTION.EA_IDLE:
            case ENEMY_ACTION.EA_ROOF_IDLE:
                break;
            case ENEMY_ACTION.EA_WATCH:
            case ENEMY_ACTION.EA_ROOF_WATCH:
                // Watch box: in frame 0 its height grows with the animation ratio from 0 to 80,
                // frame 1 is full height, and frame 2 shrinks back. A ratio of 0.25 in frame 2
                // gives 0.75 * 80 = 60.
                switch (nAnimIndex)
                {
                    case 0:
                        return ContainsWithRect(v2Pos, fX, fY, 60 * fControlRatio, fAnimRatio * 80 * fControlRatio, fScale);
                    case 1:
                        return ContainsWithRect(v2Pos, fX, fY, 60 * fControlRatio, 80 * fControlRatio, fScale);
                    case 2:
                        fAnimRatio = 1.0f - fAnimRatio;
                        return ContainsWithRect(v2Pos, fX, fY, 60 * fControlRatio, fAnimRatio * 80 * fControlRatio, fScale);
                }
                break;
            case ENEMY_ACTION.EA_JUMP:
            case ENEMY_ACTION.EA_ROOF_JUMP:
                switch (nAnimIndex)
                {
                    case 0:
                        return ContainsWithRect(v2Pos, fX, fY, 60 * fControlRatio, fAnimRatio * 80 * fControlRatio, fScale);
                    case 1:
                        // In the second jump frame the box grows toward 100x150 and its center Y
                        // moves by up to 20. At a ratio of 0.5 it is 80x115 with Y offset 10.
                        return ContainsWithRect(v2Pos, fX, fY + fAnimRatio * 20.0f, 60.0f + fAnimRatio * 40.0f * fControlRatio, 80.0f + fAnimRatio * 70.0f * fControlRatio, fScale);
                }
                break;
            case ENEMY_ACTION.EA_FALL:
            case ENEMY_ACTION.EA_GROUND:
                    // Falling and grounded enemies keep the final jump box size.
                    return ContainsWithRect(v2Pos, fX, fY + 20.0f, 100 * fControlRatio, 150 * fControlRatio, fScale);
        }
        return false;
    }
    
    public bool ContainsWithRect(Vector2 v2Pos, float fX, float fY, float fWidth, float fHeight, float fScale)
    {
        // The box is scaled by the enemy's scale and centered on it. For example, 60x80 at scale
        // 1.25 centered on (300, 200) becomes 75x100 starting at (262.5, 150).
        fWidth *= fScale;
        fHeight *= fScale;

        Rect srcRect = new Rect(fX - fWidth * 0.5f, fY - fHeight * 0.5f, fWidth, fHeight);

        // The remapped rectangle is only drawn for debugging. The test uses the unremapped
        // srcRect, so v2Pos must be in the same space as the enemy's X and Y.
        float xOff = Tools.GetSuperCameraScreenWidth() * 0.5f;
        float yOff = Tools.GetSuperCameraScreenHeight() * 0.5f;
        Vector2 rectTopLeft = SuperCamera.RemapScreenPos(new Vector2(srcRect.xMin - xOff, srcRect.yMin - yOff));
        Vector2 rectBottomRight = SuperCamera.RemapScreenPos(new Vector2(srcRect.xMax - xOff, srcRect.yMax - yOff));
        Rect remapRect = new Rect(rectTopLeft.x, rectTopLeft.y, rectBottomRight.x - rectTopLeft.x, rectBottomRight.y - rectTopLeft.y);
        Debug.DrawLine(new Vector3(remapRect.xMin, remapRect.yMin, 100.0f), new Vector3(remapRect.xMin, remapRect.yMax, 100.0f));
        Debug.DrawLine(new Vector3(remapRect.xMin, remapRect.yMax, 100.0f), new Vector3(remapRect.xMax, remapRect.yMax, 100.0f));
        Debug.DrawLine(new Vector3(remapRect.xMax, remapRect.yMin, 100.0f), new Vector3(remapRect.xMax, remapRect.yMax, 100.0f));
        Debug.DrawLine(new Vector3(remapRect.xMin, remapRect.yMin, 100.0f), new Vector3(remapRect.xMax, remapRect.yMin, 100.0f));

        return srcRect.Contains(v2Pos);
    }
}

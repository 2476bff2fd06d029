/*
 * Turns one human player's input into player actions each frame. The sources are the on-screen
 * jump and bend-down buttons, the vertical axis ("Vertical" for player 1, "Player2_Vertical"
 * otherwise) and the left mouse button. A mouse press away from the player shoots, or reloads when
 * no bullets are left, while a press on the player starts a hold-and-drag jump or bend-down.
 * Buttons act only on the frame they become ACTIVE, found by comparing with state kept from the
 * previous frame, so UpdateActions has to run once per frame. The method also hides ATT_Engine's
 * cursor over the player, over a hovered or pressed button, and within 100 units of the screen's
 * top or bottom.
 */
using UnityEngine;

public class ATT_PlayerHumanController : ATT_PlayerActions
{
	/// <summary>
	/// Time.time when a mouse press began on the player; 0 means no such press is in progress,
	/// which the hold, release and OnResume checks rely on.
	/// </summary>
	private float m_fInputOnPlayerStartTime = 0;
	private float m_fInputOnPlayerStartY = 0;

	private UIButton m_jumpBtn = null;
	private UIButton m_bendDownBtn = null;

	/// <summary>
	/// Previous-frame button states, so a held button fires one action on the frame it becomes
	/// ACTIVE rather than every frame.
	/// </summary>
	private UIButton.CONTROL_STATE m_nLastJumpBtnState = UIButton.CONTROL_STATE.NORMAL;
	private UIButton.CONTROL_STATE m_nLastBendDownBtnState = UIButton.CONTROL_STATE.NORMAL;

	private bool m_bIsPlayer1 = true;

	/// <summary>
	/// Axis latches: each action is sent once per tilt and re-armed only when the axis returns to
	/// zero; m_bHasGotUp starts true so no get-up is sent before any bend.
	/// </summary>
	bool m_bHasJump = false;
	bool m_bHasBentDown = false;
	bool m_bHasGotUp = true;

	public ATT_PlayerHumanController(ATT_Player player, bool bIsPlayer1, UIButton jumpBtn, UIButton bendDownBtn) : base(player)
	{
		m_bIsPlayer1 = bIsPlayer1;
		m_jumpBtn = jumpBtn;
		m_bendDownBtn = bendDownBtn;
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	public override void UpdateActions()
	{
		base.UpdateActions();

		Vector3 v3MousePos = UIManager.GetMousePosition();

		bool bShowCursor = (v3MousePos.y <= (Tools.GetSuperCameraScreenHeight() - 100f) && v3MousePos.y >= 100f);

		float fRatio = m_player.GetAnimationRatio();
		int nAnimationIndex = m_player.GetAnimationIndex();
		float fJumpingHeight = (IsJumping() && nAnimationIndex == 0) ? Mathf.Sin(fRatio * Mathf.PI) : 0f;
		float fBendingDown = IsBendingDown() ? 1f : 0f;

		// The hit box follows the jump: at animation ratio 0.5, sin(π/2) = 1, so the box starts at
		// GetY() - 20 and is 190 high; bending down also trims the height by 10.
		Rect r = new Rect(m_player.GetX() - 80f, m_player.GetY() - 120f + fJumpingHeight * 100f, 220f, 200f - fJumpingHeight * 10f - fBendingDown * 10f);
		Vector2 v2MousePos = new Vector2(v3MousePos.x, v3MousePos.y);

		bool bMouseOnPlayer = r.Contains(v2MousePos);
		bool bSomeButtonClicked = false;

		if (bMouseOnPlayer)
		{
			bShowCursor = false;
		}

		if (m_jumpBtn != null)
		{
			if (m_jumpBtn.controlState == UIButton.CONTROL_STATE.ACTIVE)
			{
				if (m_nLastJumpBtnState != UIButton.CONTROL_STATE.ACTIVE)
				{
					Action(PLAYER_ACTION.PA_JUMP);

					bSomeButtonClicked = true;
				}

				bShowCursor = false;
			}
			else if (m_jumpBtn.controlState == UIButton.CONTROL_STATE.OVER)
			{
				bShowCursor = false;
			}

			m_nLastJumpBtnState = m_jumpBtn.controlState;
		}

		if (m_bendDownBtn != null)
		{
			if (m_bendDownBtn.controlState == UIButton.CONTROL_STATE.ACTIVE)
			{
				if (m_nLastBendDownBtnState != UIButton.CONTROL_STATE.ACTIVE)
				{
					Action(PLAYER_ACTION.PA_BEND_DOWN);

					bSomeButtonClicked = true;
				}

				bShowCursor = false;
			}
			else
			{
				if (m_nLastBendDownBtnState == UIButton.CONTROL_STATE.ACTIVE)
				{
					Action(PLAYER_ACTION.PA_GET_UP);

					bSomeButtonClicked = true;
				}

				if (m_bendDownBtn.controlState == UIButton.CONTROL_STATE.OVER)
				{
					bShowCursor = false;
				}
			}

			m_nLastBendDownBtnState = m_bendDownBtn.controlState;
		}

		float v = Input.GetAxisRaw(m_bIsPlayer1 ? "Vertical" : "Player2_Vertical");

		if (v > 0f)
		{
			if (!m_bHasJump)
			{
				// The latch is set only when Action accepts the jump, so a refused jump is retried
				// each frame while the axis stays up.
				if (Action(PLAYER_ACTION.PA_JUMP))
				{
					m_bHasJump = true;
				}
			}
		}
		else if (v < 0f)
		{
			if (!m_bHasBentDown)
			{
				if (Action(PLAYER_ACTION.PA_BEND_DOWN))
				{
					m_bHasBentDown = true;
				}
			}

			m_bHasGotUp = false;
		}
		else
		{
			if (!m_bHasGotUp)
			{
				if (Action(PLAYER_ACTION.PA_GET_UP))
				{
					m_bHasGotUp = true;
				}
			}

			m_bHasBentDown = false;
			m_bHasJump = false;
		}

		// A button press this frame skips all mouse handling and leaves ShowNopCursor as it was.
		if (bSomeButtonClicked)
		{
			return;
		}

		if (v2MousePos.y <= (Tools.GetSuperCameraScreenHeight() - 100f))
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (bMouseOnPlayer)
				{
					m_fInputOnPlayerStartTime = Time.time;
					m_fInputOnPlayerStartY = v2MousePos.y;
				}
				else
				{
					if (ATT_Engine.Instance.GetBulletCount() == 0)
					{
						Action(PLAYER_ACTION.PA_RELOAD);
					}
					else
					{
						Action(PLAYER_ACTION.PA_SHOOT);
						m_v2ShootPos = v3MousePos;
					}
				}
			}
			else if (Input.GetMouseButton(0))
			{
				// After a hold on the player longer than 0.1 s with the press started at y 300, a
				// pointer below 350 asks for a bend-down and at 350 or above a jump. Only a
				// successful jump ends the gesture, so the bend-down request repeats every frame
				// of the hold.
				if (m_fInputOnPlayerStartTime > 0f && Time.time > (m_fInputOnPlayerStartTime + 0.1f))
				{
					bool bActionSuccess = false;

					if (v2MousePos.y < (m_fInputOnPlayerStartY + 50f))
					{
						Action(PLAYER_ACTION.PA_BEND_DOWN);
					}
					else
					{
						bActionSuccess = Action(PLAYER_ACTION.PA_JUMP);
					}

					if (bActionSuccess)
					{
						m_fInputOnPlayerStartTime = 0;
					}
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				// Release always ends the gesture; if the player is bent down, a pointer below the
				// start height plus 50 gets up, otherwise it jumps.
				if (m_fInputOnPlayerStartTime > 0f && m_action == PLAYER_ACTION.PA_BEND_DOWN)
				{
					if (v2MousePos.y < (m_fInputOnPlayerStartY + 50f))
					{
						Action(PLAYER_ACTION.PA_GET_UP);
					}
					else
					{
						Action(PLAYER_ACTION.PA_JUMP);
					}
				}

				m_fInputOnPlayerStartTime = 0;
			}
		}

		ATT_Engine.Instance.ShowNopCursor = bShowCursor;
	}

	public override void OnResume()
	{
		base.OnResume();

		float fPauseTime = ATT_Engine.Instance.GetPauseTime();

		// Moving the start time forward by the pause length keeps paused time out of the 0.1 s
		// hold check.
		if (m_fInputOnPlayerStartTime > 0)
		{
			m_fInputOnPlayerStartTime += fPauseTime;
		}
	}
}

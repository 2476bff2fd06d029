/*
 * Turns mouse, keyboard and an on-screen hide button into player actions each frame, after the
 * base state machine has run. Holding the button, Fire3 or Fire2 hides the player, and releasing
 * it shows them again. A left click shoots at the cursor, or starts a reload when no bullets are
 * left. The controller also shows the hide gauge on a slider and forces the player out of hiding
 * when the gauge runs dry; a fresh release is then needed before holding hides again.
 */
using UnityEngine;

public class CAP_PlayerHumanController : CAP_PlayerActions
{
	/*class constructor*/
	public CAP_PlayerHumanController(CAP_Player player, UIButton hideButton, UISlider gaugeSlider, bool bIsMouseCtrl) : base (player)
	{
		m_hideButton	= hideButton;
		m_gaugeSlider	= gaugeSlider;
		m_bIsMouseController = bIsMouseCtrl;
	}

	public override void Destroy()
	{
		base.Destroy();

		m_hideButton    = null;
		m_gaugeSlider	= null;
		m_nOldHideButtonState = UIButton.CONTROL_STATE.NORMAL;
	}

	private UIButton m_hideButton;
	private UIButton.CONTROL_STATE m_nOldHideButtonState = UIButton.CONTROL_STATE.NORMAL;
	private UISlider m_gaugeSlider;
	private bool m_bHasReleasedKey = true;
	private bool m_bHasReleasedButton = true;
	private bool m_bIsMouseController = true;

	public override void UpdateActions()
	{
		base.UpdateActions();

		Vector3 v3MousePos = UIManager.GetMousePosition();

		//hide nop when mouse is under 100px from screen top or bottom
		bool bShowNop = (v3MousePos.y <= Tools.GetSuperCameraScreenHeight() - 100.0f && v3MousePos.y >= 100.0f);

		//GUI buttons actions
		if (IsHit())
		{
			// Forgetting the button state during a hit makes a button still held count as a new
			// press on the same frame.
			m_nOldHideButtonState = UIButton.CONTROL_STATE.NORMAL;
		}

		if (m_hideButton != null)
		{
			if (m_hideButton.controlState == UIButton.CONTROL_STATE.ACTIVE)
			{
				// The player hides on the first active frame of the button. After that, the button
				// re-hides only if it has been released since a forced show cleared
				// m_bHasReleasedButton.
				if (m_nOldHideButtonState != UIButton.CONTROL_STATE.ACTIVE || (m_action != PLAYER_ACTION.PA_HIDE && m_bHasReleasedButton))
				{
					/*hide shield*/
					CAP_Engine.Instance.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_BUTTON);
					Action(PLAYER_ACTION.PA_HIDE);
				}

				//hide nop when player is hiding with bouton
				bShowNop = false;
			}
			else
			{
				if (m_nOldHideButtonState == UIButton.CONTROL_STATE.ACTIVE)
				{
					/*show shield*/
					Action(PLAYER_ACTION.PA_SHOW);
					m_bHasReleasedButton = true;
				}

				//hide nop when mouse is over the button
				if (m_hideButton.controlState == UIButton.CONTROL_STATE.OVER)
				{
					bShowNop = false;
				}
			}
			m_nOldHideButtonState = m_hideButton.controlState;
		}

		/*Hide shield keyboard actions*/
		if (Input.GetButtonDown("Fire3"))
		{
			Action(PLAYER_ACTION.PA_HIDE);
		}
		else if (Input.GetButton("Fire3"))
		{
			if (m_action != PLAYER_ACTION.PA_HIDE && m_bHasReleasedKey)
			{
				Action(PLAYER_ACTION.PA_HIDE);
			}
		}
		else if (Input.GetButtonUp("Fire3"))
		{
			Action(PLAYER_ACTION.PA_SHOW);
			m_bHasReleasedKey = true;
		}
		else if (Input.GetButtonDown("Fire2"))
		{
			Action(PLAYER_ACTION.PA_HIDE);
		}   
		else if (Input.GetButton("Fire2"))
		{
			if (m_action != PLAYER_ACTION.PA_HIDE && m_bHasReleasedKey)
			{
				Action(PLAYER_ACTION.PA_HIDE);
			}
		}
		else if (Input.GetButtonUp("Fire2"))
		{
			Action(PLAYER_ACTION.PA_SHOW);
			m_bHasReleasedKey = true;
		}

		/*Shoot mouse actions*/
		if (Input.GetMouseButtonDown(0))
		{
			float fShootHeight = Tools.GetSuperCameraScreenHeight();
			// Clicks within 100 px of the top of the screen do not shoot; e.g. on a 768-high
			// screen, any y above 668 is ignored.
			if (v3MousePos.y <= fShootHeight - 100.0f)
			{
				//if no bullet, reload
				if (CAP_Engine.Instance.GetBulletCount() == 0)
				{
					Action(PLAYER_ACTION.PA_RELOAD_BEGIN);
				}
				else
				{
					Action(PLAYER_ACTION.PA_SHOOT);
					// The position is stored after the shoot request and even if the request was
					// refused. The callback reads it on a later frame, once the clip passes 10%.
					ShootAtPosition(v3MousePos);
				}
			}
		}

		/*update gauge*/
		if (m_gaugeSlider != null)
		{
			bool bShowGauge = (m_fHideGaugeValue < 1.0f);
			// The slider is shown only while the gauge is below full.
			m_gaugeSlider.gameObject.SetActiveRecursively(bShowGauge);
			if (bShowGauge)
			{
				m_gaugeSlider.Value = m_fHideGaugeValue;
			}
		}

		/*force show when gauge is empty*/
		if (m_fHideGaugeValue == 0.0f)
		{
			Action(PLAYER_ACTION.PA_SHOW);
			m_bHasReleasedKey = false;
			m_bHasReleasedButton = false;
			CAP_Engine.Instance.PlaySfx((int)CAP_Engine.GAME_SOUNDS.GS_GAUGE_OVER);
		}

		CAP_Engine.Instance.ShowNopCursor = bShowNop;
	}
}

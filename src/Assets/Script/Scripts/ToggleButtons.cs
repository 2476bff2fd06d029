using UnityEngine;

// Custom button which has 2 states
public class ToggleButtons : MonoBehaviour 
{
	public delegate void OnButtonValidateDelegate(int nState);
	
	// Button states
	public static int STATE_OFF = 0;
	public static int STATE_ON = 1;
	
	private OnButtonValidateDelegate m_onButtonValidateCbk;	
	
	public UIButton m_buttonOff;
	public UIButton m_buttonOn;
	
	/// <summary>
	/// Start never calls SetButtonState, so which button is visible at first comes from the scene.
	/// </summary>
	private int m_nState = STATE_OFF;
	
	// Use this for initialization
	void Start () 
	{
		if(m_buttonOff != null && m_buttonOn != null)
		{
			// Each button carries the state it switches to. Pressing the visible Off button
			// requests ON, and the On button requests OFF.
			m_buttonOff.data = STATE_ON;
			m_buttonOff.SetValueChangedDelegate(OnButtonValidate);

			m_buttonOn.data = STATE_OFF;
			m_buttonOn.SetValueChangedDelegate(OnButtonValidate);
		}		
	}
	
	// OnButtonValidateDelegate setter
	public void SetButtonValidateDelegate(OnButtonValidateDelegate cbk)
	{
		m_onButtonValidateCbk = cbk;
	}
	
	// Button state getter
	public int GetState()
	{
		return m_nState;
	}
	
	// Button state setter
	public void SetButtonState(int nState)
	{
		m_nState = nState;
			
		// Only the button of the current state is active. Any value other than STATE_OFF shows the
		// On button.
		bool bOff = m_nState == STATE_OFF;
            // Both buttons must be assigned before this is called.
            m_buttonOff.gameObject.SetActiveRecursively(bOff);
            m_buttonOn.gameObject.SetActiveRecursively(!bOff);
	}
	
	// Called when the button is validated
	private void OnButtonValidate(IUIObject obj)
	{
		if(m_buttonOff != null && m_buttonOn != null)
		{
			UIButton uiButton = (UIButton) obj;
			
			// Update button state
			SetButtonState( (int) uiButton.data);
			
			// Call delegate
			if(m_onButtonValidateCbk != null)
			{
				// The callback receives the new state after the buttons have already been swapped.
				m_onButtonValidateCbk( this.m_nState );
			}
		}
	}
}

using System.Collections;
using UnityEngine;

/// <summary>
/// Start sets the resolution mode, initialises GameCenterBinding and hooks a button found by object
/// name. Pressing that button hides the press text and clears m_bIsPressText. The blink coroutine
/// toggles the text every 0.7 seconds while m_bIsPressText stays true, so clearing the flag ends
/// it.
/// </summary>
public class LogoScript : MonoBehaviour
{
	private const float		BLINKING_TIME					= 0.7f;
	
	public SpriteText	m_PressText			= null;
	public bool			m_bIsPressText		= false;
	public GameObject	m_TxtPanel			= null;
	
	// Use this for initialization
	void Start ()
	{
		GameSingleton.Instance.ManageResolution(true);
		
		GameCenterBinding.Init();

		// load scene on click
		UIBtnLoadScene LorledorBtn = GameObject.Find("LorledorLogButton").GetComponent<UIBtnLoadScene>(); 
		LorledorBtn.SetValueChangedDelegate(EndLogoBtnChangedDelegate);
	}
	
	void Update ()
	{
	}
	
	void LorledorLogoBtnChangedDelegate(IUIObject obj)
	{
	}
	
	void EndLogoBtnChangedDelegate(IUIObject obj)
	{
		if(m_PressText != null)
		{
			m_PressText.gameObject.SetActiveRecursively(false);
			m_bIsPressText = false;
		}
	}
	
	IEnumerator BlinkPressText()
	{
		bool bIsVisible = true;
		
		while(m_bIsPressText)
		{
			yield return new WaitForSeconds(BLINKING_TIME);
			bIsVisible = !bIsVisible;
			// The text is shown only on visible phases while the text panel is active.
			m_PressText.gameObject.SetActiveRecursively(bIsVisible && m_TxtPanel.active);			
		}
	}
}

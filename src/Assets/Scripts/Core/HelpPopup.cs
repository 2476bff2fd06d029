/*
 * Shows a help panel whose text depends on a SceneFrom value, with SceneFrom.From_Count meaning
 * "hidden". SetHelp fills up to six SpriteText entries with LangManager strings and stacks them
 * from the top down. It then sizes the collider, the PanelSkin and the button row to the total
 * height, and sets a flag so Update reskins on the next frame. Both buttons hide the popup through
 * ShowHide(false) and then fire their delegate. The toggle keeps this scene's bit in
 * MapInfo.nShowHelpMask in step with the checkbox.
 */
using UnityEngine;

public class HelpPopup : MonoBehaviour
{
	/// <summary>
	/// Vertical gap in local units, used between stacked texts, above the first text and around the
	/// button row.
	/// </summary>
	public const float	SPACE_ELEMENT			= 10;

	/// <summary>
	/// SetHelp reads indexes 0 to 5, so this array needs at least six entries before any help is
	/// shown.
	/// </summary>
	public SpriteText[]	m_STArray				= new SpriteText[0];
	public BoxCollider	m_BoxCollider			= null;
	public PanelSkin	m_PanelSkin				= null;
	public GameObject	m_CheckBoxGroup			= null;
	public UIStateToggleBtn m_ShowToggle 		= null;
	public UIActionBtn  m_PopButton 			= null;
	public UIActionBtn  m_QuitPopButton 		= null;
	/// <summary>
	/// Set at the end of SetHelp and cleared by Update after one reskin, so the skin is redrawn
	/// once per layout.
	/// </summary>
	public bool			m_btoReskin				= false;
	/// <summary>
	/// Content height computed by SetHelp, shared by the collider, the panel size and the Update
	/// reskin.
	/// </summary>
	public float		m_fTotalHeight			= 0.0f;
	/// <summary>
	/// From_Count means no scene and hidden; it is also the bit index used when the toggle reads or
	/// writes the help mask.
	/// </summary>
	public SceneFrom 	m_SceneFrom 			= SceneFrom.From_Count;
	public bool			m_bQuitButtonEnable		= true;
	
	public DelegateOnHelpPress	m_OnHelpDlg;
	public DelegateOnHelpPress	m_OnQuitDlg;
	
	void Start()
	{
		if(m_PopButton!=null)
			m_PopButton.SetValueChangedDelegate(OnPress);
		if(m_QuitPopButton!=null)
			m_QuitPopButton.SetValueChangedDelegate(OnQuitPress);
		if(m_ShowToggle != null)
		{
			m_ShowToggle.SetValueChangedDelegate(OnTogglePress);
			UpdateToogle();
		}
		// The popup shows itself on Start only when a scene was set before Start ran.
		ShowHide(m_SceneFrom!=SceneFrom.From_Count, m_SceneFrom);
	}
	
	void Update()
	{
		if (m_btoReskin && m_BoxCollider != null && m_PanelSkin != null)
		{
			// Puts the collider height back to the content height before reskinning, because
			// PanelSkin.Skin rewrites the size of the collider it owns.
			m_BoxCollider.size = new Vector3(m_BoxCollider.size.x, m_fTotalHeight, m_BoxCollider.size.z);
			m_PanelSkin.Skin();
			m_btoReskin = false;
		}
	}
	
	void OnDestroy() 
	{
		m_BoxCollider	= null;
		m_PanelSkin		= null;
		m_CheckBoxGroup = null;
		m_ShowToggle 	= null;
		m_STArray		= null;
		m_PopButton 	= null;
		m_OnHelpDlg 	= null;
		m_OnQuitDlg		= null;

	}
	
	public void ShowHide(bool bIsShow, SceneFrom Sce)
	{
		m_SceneFrom = Sce;
		// Activating recursively also turns the quit button back on, which is why it is hidden
		// again further down when disabled.
		gameObject.SetActiveRecursively(bIsShow);
		if(bIsShow)
		{
			// The popup is attached to the camera found by that object name; if none is found it
			// stays where it is.
			GameObject MainCam = GameObject.Find("Main Camera");
			if(MainCam != null)
				Tools.SetParentCamera(gameObject, MainCam);
			SetHelp(Sce);
			UpdateToogle();
			if(!m_bQuitButtonEnable)
				EnableQuitButton(m_bQuitButtonEnable);
		}
	}
	
	public void EnableQuitButton(bool bEnable)
	{
		m_bQuitButtonEnable = bEnable;
		if(m_QuitPopButton != null)
			m_QuitPopButton.gameObject.SetActiveRecursively(bEnable);
		UpdateBtnPos();
	}
	
	public void SetHelp(SceneFrom Sce)
	{
		LangManager Lg = LangManager.GetInstance();
		// Holds one height per text slot; slots that are not filled stay 0.
		int[] HeightArray = new int[6];
		int nElement = 6;
		// A scene with no case here, such as From_Count, leaves nElement at 6 and every height at
		// 0, so all six texts are stacked one gap apart.
		switch(Sce)
		{
		case SceneFrom.From_Map: 
			
			HeightArray[0] = SetText(m_STArray[0],Lg,"str_help_goal");
			HeightArray[1] = SetText(m_STArray[1],Lg,"str_help_goalRisk");
			HeightArray[2] = SetText(m_STArray[2],Lg,"str_help_desc");
			HeightArray[3] = SetText(m_STArray[3],Lg,"str_help_descRisk");
			DisableText(m_STArray[4]);
			DisableText(m_STArray[5]);
			nElement = 4;
			break;
		case SceneFrom.From_Fort:
			HeightArray[0] = SetText(m_STArray[0],Lg,"str_help_goal");
			HeightArray[1] = SetText(m_STArray[1],Lg,"str_help_goalFort");
			HeightArray[2] = SetText(m_STArray[2],Lg,"str_help_desc");
			HeightArray[3] = SetText(m_STArray[3],Lg,"str_help_descFort");
			DisableText(m_STArray[4]);
			DisableText(m_STArray[5]);
			nElement = 4;
			gameObject.transform.position = new Vector3(0, 0, 50);
			break;
		case SceneFrom.From_Train:
			HeightArray[0] = SetText(m_STArray[0],Lg,"str_help_goal");
			HeightArray[1] = SetText(m_STArray[1],Lg,"str_help_goalTrain");
			HeightArray[2] = SetText(m_STArray[2],Lg,"str_help_descAtt");
			HeightArray[3] = SetText(m_STArray[3],Lg,"str_help_descTrain");
			HeightArray[4] = SetText(m_STArray[4],Lg,"str_help_descDef");
			HeightArray[5] = SetText(m_STArray[5],Lg,"str_help_descTrain2");
			nElement = 6;
			gameObject.transform.position = new Vector3(0, 0, 10);
			break;
		case SceneFrom.From_Battle:
			HeightArray[0] = SetText(m_STArray[0],Lg,"str_help_goal");
			HeightArray[1] = SetText(m_STArray[1],Lg,"str_help_goalBattle");
			HeightArray[2] = SetText(m_STArray[2],Lg,"str_help_desc");
			HeightArray[3] = SetText(m_STArray[3],Lg,"str_help_descBattle");
			DisableText(m_STArray[4]);
			DisableText(m_STArray[5]);
			nElement = 4;
			break;
		}
		
		
		
		// Example: button height 50 and four texts of 20, 40, 20 and 60 give 50 + 7 × 10 + 140 =
		// 260.
		m_fTotalHeight = m_PopButton.height + ((nElement + 3) * SPACE_ELEMENT);
		for(int i = 0; i < nElement; ++i)
			m_fTotalHeight += HeightArray[i];

		// With the 260 total, the texts go to y = 120, 90, 40 and 10, and fPos ends at -60.
		float fPos = (m_fTotalHeight / 2) - SPACE_ELEMENT;
		Vector3 vPos;
		for(int i = 0; i < nElement; ++i)
		{
			vPos = m_STArray[i].transform.localPosition;
			vPos.y = fPos;
			m_STArray[i].transform.localPosition = vPos;
			fPos -= HeightArray[i] + SPACE_ELEMENT;
		}
		
		vPos = m_PopButton.transform.localPosition;
		// Continuing that example, the button centre goes to -60 - 25 - 10 = -95, which leaves one
		// gap under the button inside the -130 bottom edge.
		fPos = fPos - (m_PopButton.height/2) - SPACE_ELEMENT;
		vPos.y = fPos;
		m_PopButton.transform.localPosition = vPos;
		
		// The quit button shares the help button's row height; only their x offsets differ.
		vPos = m_QuitPopButton.transform.localPosition;
		vPos.y = fPos;
		m_QuitPopButton.transform.localPosition = vPos;
		
		if (m_CheckBoxGroup != null)
		{
			vPos = m_CheckBoxGroup.transform.localPosition;
			// Puts the checkbox group 15 units above the panel's bottom edge.
			vPos.y = - ((m_fTotalHeight / 2) - 15);
			m_CheckBoxGroup.transform.localPosition = vPos;
		}
		
		if(m_BoxCollider != null)
			m_BoxCollider.size = new Vector3(m_BoxCollider.size.x, m_fTotalHeight, m_BoxCollider.size.z);
		if(m_PanelSkin != null)
		{
			Vector3 vSize = m_PanelSkin.GetSize();
			vSize.y = m_fTotalHeight;
			m_PanelSkin.SetSize(vSize);
		}
		m_btoReskin = true;
	}
	
	void UpdateBtnPos()
	{
		if(m_PopButton != null)
		{
			Vector3 vPos = m_PopButton.transform.localPosition;
			// When the quit button is shown, the help button moves 160 units left so the two can
			// sit side by side.
			vPos.x = (m_bQuitButtonEnable == true)? -160:0;
			m_PopButton.transform.localPosition = vPos;
		}
	}
	
	public int SetText(SpriteText St, LangManager Lg, string sId)
	{
		if(St != null)
		{
			St.gameObject.SetActiveRecursively(true);
			St.Text = Lg.GetString( sId );
			St.SetCamera();
			// The estimated height is the displayed line count times the character size, rounded;
			// for example 3 lines at size 12 gives 36.
			int nReturn = Mathf.RoundToInt(St.GetDisplayLineCount() * St.characterSize);
			return nReturn;
		}
		return 0;
	}
	
	public void DisableText(SpriteText St)
	{
		if(St != null)
			St.gameObject.SetActiveRecursively(false);
	}
	
	public void OnPress(IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false );
		m_SceneFrom = SceneFrom.From_Count;
		ShowHide(false, m_SceneFrom);
		
		if (m_OnHelpDlg != null)
			m_OnHelpDlg();
	}
	public void OnQuitPress(IUIObject obj)
	{
		MapSpec.PlaySfx(MapAudio.Aud_Btn, false );
		m_SceneFrom = SceneFrom.From_Count;
		ShowHide(false, m_SceneFrom);
		
		if (m_OnQuitDlg != null)
			m_OnQuitDlg();
	}
	
	public void OnTogglePress(IUIObject obj)
	{
		MapInfo Mp = GameSingleton.Instance.GetMapInfo();
		// Tests this scene's bit; for example, with m_SceneFrom = 2 and mask 5 (binary 101), (5 >>
		// 2) & 1 = 1, so the box is checked.
		bool bIsChecked = (((Mp.nShowHelpMask >> (int)m_SceneFrom) & 0x01) != 0);
		
		// UpdateToogle maps a set bit to state 0, so the bit flips only when the new toggle state
		// disagrees with it; repeated presses in a state that already matches do nothing.
		if( (bIsChecked && m_ShowToggle.StateNum == 1) || (!bIsChecked && m_ShowToggle.StateNum == 0) )
		{
			if(bIsChecked == true)
				Mp.nShowHelpMask &= ~ (1 << (int)m_SceneFrom);
			else
				Mp.nShowHelpMask |= (1 << (int)m_SceneFrom);
		}
	}
	
	public void UpdateToogle()
	{
		MapInfo Mp = GameSingleton.Instance.GetMapInfo();
		// A set bit gives state 0 and a clear bit gives state 1; OnTogglePress uses the same
		// inverse mapping.
		int nState = (((Mp.nShowHelpMask >> (int)m_SceneFrom) & 0x01) != 0)? 0:1;

		m_ShowToggle.defaultState = nState;
		m_ShowToggle.SetToggleState(nState);
	}
}

/*
 * A message popup with an OK button and an optional cancel button. SetText and OpenYesNoPopup set
 * the text, size the collider and panel skin to fit it, and place the buttons below. The buttons
 * play a click sound and then call back through OnInfoPopDlg and OnCancelInfoPopDlg. ShowHide
 * attaches the popup to the main camera when shown, and m_PopType decides whether the cancel
 * button stays hidden.
 */
using UnityEngine;

public class InfoPopup : MonoBehaviour
{
	
	public SpriteText m_InfoText;
	public BoxCollider m_BoxCollider;
	public PanelSkin m_PanelSkin;
	public UIActionBtn m_PopupButton;
	public UIActionBtn m_CancelButton;
	public DelegateOnInfoBtnPress OnInfoPopDlg;
	public DelegateOnInfoBtnPress OnCancelInfoPopDlg;
	public PopupType m_PopType = PopupType.Pop_Ok;
	/// <summary>
	/// ShowHide also writes this field, so a call made before Start decides the visibility that
	/// Start applies.
	/// </summary>
	public bool m_bShowAtStart = true;

	void Start () 
	{
		if ( m_PopupButton != null )
		{
			m_PopupButton.SetValueChangedDelegate(OnPress);
        }
		if ( m_CancelButton != null )
		{
			m_CancelButton.SetValueChangedDelegate(OnCancel);
        }
		ShowHide(m_bShowAtStart);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnDestroy()
	{
		m_InfoText = null;
		m_BoxCollider = null;
		m_PanelSkin = null;
		m_PopupButton = null;
		OnInfoPopDlg = null;
		if ( gameObject!=null ) {
			Destroy(gameObject);
		}
	}
	
	public void SetTextAlignement(SpriteText.Alignment_Type Alignment)
	{
		m_InfoText.SetAlignment(Alignment);
	}
	
    public void SetTextId( string sId )
    {
		m_PopType = PopupType.Pop_Ok;
        LangManager LM = LangManager.GetInstance();
        SetText(LM.GetString(sId));
	}

    public void SetText( string sText )
    {
		m_PopType = PopupType.Pop_Ok;
        if (m_InfoText != null)
        {
            m_InfoText.pixelPerfect = true;
            m_InfoText.Text = sText;
            if ( m_BoxCollider != null )
            {
                // Despite its name, nLineNb is a height: displayed lines times character size
                // times vertical scale. With 3 lines, size 20 and scale 1 it is 60. A 30-high
                // button adds 60, giving 120; the button then sits at y = -60 + 30 = -30 and the
                // text is raised to y = 30.
                int nLineNb = Mathf.RoundToInt( m_InfoText.GetDisplayLineCount() * m_InfoText.characterSize * m_InfoText.transform.localScale.y );
                if ( m_PopupButton != null )
                {
                    nLineNb +=(int)(m_PopupButton.height*2.0f);
                    m_PopupButton.transform.localPosition = new Vector3(0, -nLineNb/2 + m_PopupButton.height, -10);
					m_InfoText.transform.localPosition = new Vector3(0, m_PopupButton.height, -10);
                }
                // The width is 1.5 times the text's width, capped at the text's maximum width.
                float fWidth = Mathf.Min(m_InfoText.maxWidth, m_InfoText.TotalWidth*1.5f);
                m_BoxCollider.size = new Vector3( fWidth, nLineNb, m_BoxCollider.size.z);
                if ( m_PanelSkin != null )
                {
                    Vector3 vSize = m_PanelSkin.GetSize();
                    vSize.y = nLineNb;
                    m_PanelSkin.SetSize(vSize);
                    m_PanelSkin.Skin();
                }
            }
        }
		// Plain text popups keep the cancel button hidden.
		ShowCancelButton(false);
	}
	
	public void OpenYesNoPopup( string sText )
    {
		m_PopType = PopupType.Pop_YesNo;
        if (m_InfoText != null)
        {
            m_InfoText.Text = sText;
            if ( m_BoxCollider != null )
            {
                int nLineNb = Mathf.RoundToInt( m_InfoText.GetDisplayLineCount() * m_InfoText.characterSize * m_InfoText.transform.localScale.y );
                if ( m_PopupButton != null )
                {
                    nLineNb +=(int)(m_PopupButton.height*2.0f);
                    // OK goes one button width left of centre and cancel goes one width right,
                    // both on the row SetText uses for its single button.
                    m_PopupButton.transform.localPosition = new Vector3(-m_PopupButton.width, -nLineNb/2 + m_PopupButton.height, -10);
					m_InfoText.transform.localPosition = new Vector3(0, m_PopupButton.height, -10);
                }
				if ( m_CancelButton != null )
                {
                    m_CancelButton.transform.localPosition = new Vector3(m_CancelButton.width, -nLineNb/2 + m_CancelButton.height, -10);
					ShowCancelButton(true);
                }
                float fWidth = Mathf.Min(m_InfoText.maxWidth, m_InfoText.TotalWidth*1.5f);
                m_BoxCollider.size = new Vector3( fWidth, nLineNb, m_BoxCollider.size.z);
                if ( m_PanelSkin != null )
                {
                    Vector3 vSize = m_PanelSkin.GetSize();
                    vSize.y = nLineNb;
                    m_PanelSkin.SetSize(vSize);
                    m_PanelSkin.Skin();
                }
            }
        }
	}
	
	public void ShowHide(bool bShow)
	{
		m_bShowAtStart = bShow;
		if ( bShow ) {
			GameObject GO = GameObject.Find("Main Camera");
			if ( GO!=null)
			{
				Tools.SetParentCamera(gameObject, GO);
			}
		}
        // Recursive activation also turns the cancel button on, so for OK popups it is hidden
        // again right after.
        gameObject.SetActiveRecursively(bShow);
		switch (m_PopType)
		{
			case PopupType.Pop_Ok:
				ShowCancelButton(false);
			break;
		}
	}
	
	void ShowCancelButton(bool bShow)
	{
		if ( m_CancelButton != null )
        {
			m_CancelButton.gameObject.SetActiveRecursively(bShow);
		}
	}
	
	public void OnPress(IUIObject obj)
    {
		// The sound plays even when no delegate is set.
		MapSpec.PlaySfx(MapAudio.Aud_Btn);
        if (OnInfoPopDlg != null)
		{
			OnInfoPopDlg();
		}
    }
	
	public void OnCancel(IUIObject obj)
    {
		MapSpec.PlaySfx(MapAudio.Aud_Btn);
        if (OnCancelInfoPopDlg != null)
		{
			OnCancelInfoPopDlg();
		}
    }

}

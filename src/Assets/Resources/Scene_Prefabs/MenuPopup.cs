using UnityEngine;

public class MenuPopup : MonoBehaviour {

    //------------------------------------------------------
    // Public Variables
    public UIActionBtn MenuButtonPrefab;
    public SpriteText MenuTitle;
    public BoxCollider m_BoxCollider;
    public PanelSkin m_PanelSkin;

    //-------------------------------------------------------
    // Private Variables
    private MapSpec m_MapSpec = null;
    private UIActionBtn[] m_BtnArray = new UIActionBtn[0];

    // Use this for initialization
    void Start ()
    {
        // Add mandatory buttons
        AddButton( "str_battle_popmenu_btn_continue", OnResume );
        AddButton( "str_battle_popmenu_btn_options", OnOptions );
        AddButton( "str_battle_popmenu_btn_quit", OnQuit );

        // Hide us
        ShowHide( false );
	}
	
	// Update is called once per frame
	void Update () {
	}
    
    //-------------------------------------------------------
    // Show this popup menu
    public void ShowHide( bool bIsShow )
    {
        // This also toggles the buttons parented under this object.
        gameObject.SetActiveRecursively( bIsShow );
    }

    //-------------------------------------------------------
    // Add a button
    public void AddButton( string sTxtId, EZValueChangedDelegate del )
    {
        // With no prefab this does nothing, and the menu stays as it was.
        if ( MenuButtonPrefab != null )
        {
            // Get the scale
            Vector3 vScl = MenuButtonPrefab.transform.localScale;

            // Instantiate the new button
            UIActionBtn btn = Instantiate( MenuButtonPrefab ) as UIActionBtn;
            // Assigning the parent keeps the world scale and rewrites localScale, so the prefab's
            // scale is restored afterwards.
            btn.gameObject.transform.parent = gameObject.transform;

            // Adjust the scale back
            btn.transform.localScale = vScl;

            // Reset the click handler
            btn.SetValueChangedDelegate( del );

            // Set the text
            TranslationScript ts = btn.gameObject.GetComponentInChildren<TranslationScript>();
            // Without a TranslationScript the button keeps the prefab's text.
            if ( ts != null )
            {
                ts.m_sTextID = sTxtId;
            }

            // Store it in a list
            int nIdx = m_BtnArray.Length;
            // Buttons are stored in the order they were added, and Resize lays them out top to
            // bottom in that order.
            System.Array.Resize<UIActionBtn>( ref m_BtnArray, nIdx + 1 );
            m_BtnArray[nIdx] = btn;

            // Adjust the sizes
            Resize();
        }
    }

    //-------------------------------------------------------
    // Resize menu to fit everything in
    public void Resize()
    {
        // Fixed Z position for UI
        Vector3 vPos = Vector3.zero;
        // An empty menu leaves all positions and sizes untouched.
        if ( m_BtnArray.Length > 0 )
        {
            // All buttons are the same height
            float fBtnH = m_BtnArray[0].height;
            // Line separation as a multiple of button height
            float fLineSep = 1.3f;

            // Needed line height for everything
            float fItmCnt = m_BtnArray.Length;
            if ( MenuTitle != null )
            {
                // Add a line for the title text
                fItmCnt += 1.0f;
            }

            // Start position for menu items
            vPos.y = ((fItmCnt - 1.0f) / 2.0f) * fBtnH * fLineSep;
            // The start y above centres the stack on zero. With 3 buttons, a title and a button
            // height of 10, it is 1.5 * 10 * 1.3 = 19.5, so rows fall at 19.5, 6.5, -6.5 and
            // -19.5.
            vPos.z = -10;

            // Position the menu title
            if ( MenuTitle != null )
            {
                MenuTitle.transform.localPosition = vPos;
                vPos.y -= (fLineSep * fBtnH);
            }

            // Move from top to bottom position all buttons
            for ( int i = 0; i < m_BtnArray.Length; ++i )
            {
                m_BtnArray[i].gameObject.transform.localPosition = vPos;
                vPos.y -= (fLineSep * fBtnH);
            }

            // Fit the collider to all this
            if ( m_BoxCollider != null )
            {
                // This covers every row, title included. The same example gives 10 * 1.3 * 4 = 52.
                float fFnlHgt = fBtnH * fLineSep * fItmCnt;
                m_BoxCollider.size = new Vector3( m_BoxCollider.size.x, fFnlHgt, m_BoxCollider.size.z );

                // The panel is only resized when a collider is set.
                if ( m_PanelSkin != null )
                {
                    // Resize the panel
                    Vector3 vSz = m_PanelSkin.GetSize();
                    vSz.y = fFnlHgt;
                    m_PanelSkin.SetSize( vSz );

                    // Resize the panel
                    m_PanelSkin.Skin();
                }
            }
        }
    }

    // Receive a parent reference
    public void SetMapSpec(MapSpec map)
    {
        m_MapSpec = map;
    }

    //-------------------------------------------------------
    // Go back to Map
    public void OnResume(IUIObject obj)
    {
        // Play button sound
        MapSpec.PlaySfx(MapAudio.Aud_Btn);

        // Go back to map
        if (m_MapSpec != null)
        {
            m_MapSpec.Resume();
        }
    }

    //-------------------------------------------------------------
    // Go to Options
    public void OnOptions( IUIObject obj )
    {
        // m_MapSpec is used here without a check, so SetMapSpec must run before this or the
        // Battle, Fort and Train handlers fire.
        m_MapSpec.CheckSaveBeforeExit();

        // Play button sound
        MapSpec.PlaySfx( MapAudio.Aud_Btn );

        // Load Options
        GameSingleton gs = GameSingleton.Instance;

        // The context is set before the scene load so it already holds the value when Options
        // starts.
        gs.gameContext.m_FromScene = SceneFrom.From_Map;

        gs.LoadScene( "Options" );
    }

    //-------------------------------------------------------
    // Go back to Title
    public void OnQuit(IUIObject obj)
    {
        m_MapSpec.CheckSaveBeforeExit();

        // Play button sound
        MapSpec.PlaySfx(MapAudio.Aud_Btn);

        // Reload Title
        GameSingleton gs = GameSingleton.Instance;
        gs.LoadScene( "Title" );
    }

	public void OnBattle( IUIObject obj )
	{
        // Play button sound
        MapSpec.PlaySfx( MapAudio.Aud_Btn );
		
		// The int overload of Random.Range excludes the upper bound, giving 0 to 24.
		m_MapSpec.LaunchBattle( -1, Random.Range( 0, 25 ), false, -1 );
		
		ShowHide( false );
	}
	
	public void OnFort( IUIObject obj )
	{
        // Play button sound
        MapSpec.PlaySfx( MapAudio.Aud_Btn );
		
		m_MapSpec.LaunchFortAttack( -1, -1, -1 );
		
		ShowHide( false );
	}
	
	public void OnTrain( IUIObject obj )
	{
        // Play button sound
        MapSpec.PlaySfx( MapAudio.Aud_Btn );
		
		m_MapSpec.LaunchTrainAttack( true );
		
		ShowHide( false );
	}
}

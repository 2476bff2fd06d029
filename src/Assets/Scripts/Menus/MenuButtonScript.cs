/*
 * Colours a button's SpriteText by the button's control state each frame. Normal, over, active and
 * disabled each map to one colour. SetColor is called only when the wanted colour changes. Objects
 * without a UIButton are treated as normal.
 */
using UnityEngine;

public class MenuButtonScript : MonoBehaviour
{
	public Color		NormalFontColor		= new Color(0.9607843f, 0.9607843f, 0.9607843f);
	public Color		OverFontColor		= Color.red;
	public Color		ActiveFontColor		= new Color(0.6784314f, 0f, 0f);
	public Color		DisableFontColor	= new Color(1f, 1f, 1f, 0.39215687f);
	
	private SpriteText	m_spriteText;
	private UIButton	m_button;
	private Color		m_LastColor;


	void Start ()
	{
		// Magenta works as a start value that differs from the default colours, so the first
		// Update applies a real colour.
		m_LastColor = Color.magenta;

		// grab components
		m_button = GetComponent< UIButton >();
		
		if ( m_button )			// some of my buttons aren't UIButtons
			m_spriteText = m_button.spriteText;
		
		// Falls back to the first SpriteText among the children when the button has none or there
		// is no UIButton.
		if ( ! m_spriteText )		
			m_spriteText = GetComponentInChildren<SpriteText>();

		if ( !m_spriteText ) 
			Debug.Log("## MenuButtonScript ## spriteText not set in " + name, this);

	}
	
	void Update ()
	{
		if ( m_spriteText )
		{
			UIButton.CONTROL_STATE state = UIButton.CONTROL_STATE.NORMAL;
			
			if ( m_button )			// some of my buttons aren't UIButtons
				state = m_button.controlState;
			
			// A state not listed below leaves magenta, which then counts as the wanted colour.
			Color idealColor = Color.magenta;
			
			switch (state)
			{
				case UIButton.CONTROL_STATE.NORMAL:
					idealColor = NormalFontColor;
					break;
				case UIButton.CONTROL_STATE.OVER:
					idealColor = OverFontColor;
					break;
				case UIButton.CONTROL_STATE.ACTIVE:
					idealColor = ActiveFontColor;
					break;
				case UIButton.CONTROL_STATE.DISABLED:
					idealColor = DisableFontColor;
					break;
			}
			
			// Comparing with the last applied colour skips repeated SetColor calls while the state
			// stays the same.
			if ( idealColor != m_LastColor )
			{
				m_LastColor = idealColor;
				m_spriteText.SetColor(idealColor);
			}			
		}
	
	}
}

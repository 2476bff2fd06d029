/*
 * Reads the human player's map input: a touch on iPhone, otherwise the mouse, both converted
 * through Tools.GetTouchPosition.
 */
using UnityEngine;

public class MapControllerPlayer : MapController
{	
	public const float PRESS_SECURE_TIME = 0.3f;
	public Sprite m_MapSprite;
		
	public override Vector2 GetInputPosition() 
	{		
		if ( m_MapSprite == null )
		{
			InitMapSprite();
		}
		int nWidth = Screen.width;
		int nHeight = Screen.height;
		Vector2 vPos = Vector2.zero;
		
		if ( Application.platform == RuntimePlatform.IPhonePlayer ) 
		{	
			// With no touch, the position stays Vector2.zero.
			if ( Input.touchCount > 0 )
			{
				vPos = Tools.GetTouchPosition(Input.touches[0].position);
			}
		} 
		else 
		{
			vPos = (Vector2)Input.mousePosition - new Vector2(nWidth/2, nHeight/2);
			ComputePosWithMapSprite(vPos);
			vPos = Tools.GetTouchPosition(Input.mousePosition);
		}
		
		return vPos;
	}
	
	private void InitMapSprite()
	{
		GameObject goBG = GameObject.Find("BackGround");
		if ( goBG!=null ) {
			m_MapSprite = goBG.GetComponent<Sprite>();
		}
		
	}
	
	private bool ComputePosWithMapSprite( Vector2 vPos )
	{
		return false;
	}
	
	public override bool IsActionPress() 
	{
		bool bPress = false;
		if ( Application.platform == RuntimePlatform.IPhonePlayer ) 
		{
			// A held touch counts as a press on every frame, while the mouse counts only on the
			// frame its left button goes down.
			bPress = Input.touchCount>=1 ;
		} 
		else 
		{
			bPress = Input.GetMouseButtonDown(0);
		}
		
		if ( bPress )
		{
			float fPressTime = Time.time;
			// Presses within PRESS_SECURE_TIME of the last accepted one are ignored, so a held
			// touch fires at most about every 0.3 s.
			if ( fPressTime - m_LastInputTime > PRESS_SECURE_TIME )
			{
				m_LastInputTime = fPressTime;
				return true;
			}
		}
		
		return false;
	} 
}

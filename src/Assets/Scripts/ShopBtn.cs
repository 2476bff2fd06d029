/*
 * Swings a sprite about the z axis when its button changes state. Entering OVER gives a
 * half-amplitude swing at speed 5, while entering ACTIVE or calling StartActiveAnim gives a full
 * swing at speed 10. The swing fades linearly to nothing over five seconds and then stops.
 */
using UnityEngine;

public class ShopBtn : MonoBehaviour 
{
	public UIActionBtn Btn;
	public PackedSprite Ps;
	public float AngleLose = 0.2f;
	private float fAngle;
	private float fLimite;
	private bool m_bBalancing;
	private float m_fSpeed = 5.0f;
	private float m_fMaxAngle = 20.0f;
	private float m_fBalancingDuration = 5.0f;
	/// <summary>
	/// A value of -1 means a swing was just requested; Update records the start time on its next
	/// frame.
	/// </summary>
	private float fStartTime = -1;
	private float fTotalTime = 1;
	private UIButton.CONTROL_STATE m_nPrevState;
	private int nSide = 1;
	
	void Start () 
	{
	}
	
	public void StartActiveAnim()
	{
		fLimite = 1;
		m_bBalancing = true;
		m_fSpeed = 10.0f;
		fStartTime = -1;
	}
	
	void Update () 
	{
		if (Btn != null)
		{
			UIButton.CONTROL_STATE Ctrl = Btn.controlState;
			// Reacts only to state changes, so holding a state does not restart the swing.
			if (Ctrl != m_nPrevState)
			{
				switch(Ctrl)
				{
				case UIButton.CONTROL_STATE.OVER:	
					fLimite = 0.5f;
					m_bBalancing = true;
					m_fSpeed = 5.0f;
					fStartTime = -1;
					break;
				case UIButton.CONTROL_STATE.ACTIVE:	
					StartActiveAnim();
					break;
				}
				
			}
			m_nPrevState = Ctrl;
		}
		
		if (Ps != null && m_bBalancing)
		{
			float fBalanceFraction = 0.0f;
			float fCurTime = Time.time;
			if (fStartTime == -1)
			{
				fStartTime = Time.time;
				fBalanceFraction = 1.0f;
			}
			else
			{
				float fTimeLapse = fCurTime - fStartTime;
				fBalanceFraction = 1 - Mathf.Clamp01(fTimeLapse / m_fBalancingDuration);
				if (fBalanceFraction == 0.0f)
				{
					m_bBalancing = false;
				}
			}
			
			float fCos = Mathf.Cos(fCurTime * m_fSpeed );
			// For example, with ACTIVE and 2.5 s elapsed the fraction is 0.5, so the peak angle is
			// 1 * 0.5 * 20 = 10 degrees.
			fAngle = fCos * fLimite * fBalanceFraction * m_fMaxAngle;
			Ps.transform.rotation = Quaternion.AngleAxis(fAngle, Vector3.forward);
		}
	}
}

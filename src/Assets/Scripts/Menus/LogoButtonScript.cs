/*
 * Once the object has been active for over two seconds, this fires its own UIBtnLoadScene or
 * UIBtnChangePanel, depending on bIsLoadScene. A timer of -1 means stopped. Reset runs before the
 * action, so it fires at most once per enable.
 */
using UnityEngine;

public class LogoButtonScript : MonoBehaviour 
{
	public const float TIMEBEFORESKIP = 2.0f;
	private float m_fTimer = -1.0f;
	public bool bIsLoadScene = false;
	
	void Start()
	{
		StartTimer();
	}
	
	void Update()
	{
		if(m_fTimer != -1)
		{
			if(gameObject.active)
			{
				if(Time.time - m_fTimer > TIMEBEFORESKIP)
				{
					// Stops the timer first so later frames do not repeat the scene load or panel
					// change.
					Reset();
					if(bIsLoadScene)
					{
						UIBtnLoadScene Btn = gameObject.GetComponent<UIBtnLoadScene>();
						if(Btn != null)
							Application.LoadLevel(Btn.scene);
					}
					else
					{
						UIBtnChangePanel Btn = gameObject.GetComponent<UIBtnChangePanel>();
						if(Btn != null)
							UIPanelManager.instance.BringIn(Btn.panel, UIPanelManager.MENU_DIRECTION.Forwards);
					}
				}
			}
		}
	}
	
	void Reset()
	{
		m_fTimer = -1;
	}
	
	void StartTimer()
	{
		m_fTimer = Time.time;
	}
	
	void OnEnable()
	{
		StartTimer();
	}
	
	void OnDisable()
	{
		Reset();
	}
}

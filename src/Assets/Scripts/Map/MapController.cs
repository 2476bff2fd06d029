/*
 * Base map input source that reports no position and no press; subclasses override both, and
 * m_CtrlMode marks AI control.
 */
using UnityEngine;

public class MapController
{	
	protected ControllerMode m_CtrlMode = ControllerMode.Ctrl_P1;
	protected float m_LastInputTime = -1;
	
	public virtual Vector2 GetInputPosition()
	{
		return Vector2.zero;
	}
	
	public virtual bool IsActionPress()
	{
		return false;
	}
	
	public void ReSetLastInputTime()
	{
		m_LastInputTime = Time.time;
	}
	
	public bool IsIA()
	{
		return m_CtrlMode == ControllerMode.Ctrl_IA;
	}
}

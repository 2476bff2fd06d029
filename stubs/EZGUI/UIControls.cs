// Stand-in for EZ GUI / SpriteManager 2, written for this project: a plain replacement
// that lets the game's code run without the kit. Own code, written from the game's callers.
// This file: the controls (buttons, toggle, slider, list item). Nothing reads the mouse here:
// a click is made from outside with Press() (see AutoSpriteControlBase.FindActive).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

// A sprite that is also a control: it is pressed, and tells its delegates and its script.
public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	// The script and the name of its method called when the control is pressed
	// (a method with no parameter, or with one that takes the control).
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	public SpriteText spriteText;
	// Tells the input delegates even when the control is disabled (a disabled control is never pressed).
	public bool bCallbackWhenDisable = false;
	public object data;

	protected bool m_bControlIsEnabled = true;
	[NonSerialized] protected EZValueChangedDelegate changeDelegate;
	[NonSerialized] protected EZInputDelegate inputDelegate;

	public virtual bool controlIsEnabled
	{
		get { return m_bControlIsEnabled; }
		set { m_bControlIsEnabled = value; }
	}

	public virtual void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	public virtual void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (inputDelegate != null)
			inputDelegate(ref ptr);
	}

	// What a click does: the input delegates get a tap, then, only while the control is enabled,
	// the value-changed delegate and the script's method are called.
	// Returns false when the control refused the click.
	public bool Press()
	{
		POINTER_INFO ptr = new POINTER_INFO();
		if (!controlIsEnabled)
		{
			if (bCallbackWhenDisable)
				OnInput(ref ptr);
			return false;
		}
		OnInput(ref ptr);
		OnPressed();
		FireValueChanged();
		AfterPressed();
		return true;
	}

	// What the control itself does on a click, before and after telling the others.
	protected virtual void OnPressed()
	{
	}

	protected virtual void AfterPressed()
	{
	}

	protected void FireValueChanged()
	{
		if (changeDelegate != null)
			changeDelegate(this);
		InvokeScriptMethod();
	}

	private void InvokeScriptMethod()
	{
		if (scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke))
			return;
		BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name != methodToInvoke)
					continue;
				ParameterInfo[] pars = m.GetParameters();
				object[] args = null;
				if (pars.Length == 1 && pars[0].ParameterType.IsAssignableFrom(GetType()))
					args = new object[] { this };
				else if (pars.Length != 0)
					continue;
				object result = null;
				try
				{
					result = m.Invoke(scriptWithMethodToInvoke, args);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				if (result is IEnumerator)
					scriptWithMethodToInvoke.StartCoroutine((IEnumerator)result);
				return;
			}
		}
		Debug.Log("EZ GUI: " + name + " found no method " + methodToInvoke + " on " + scriptWithMethodToInvoke.GetType().Name);
	}

	// Every control of an active object.
	public static AutoSpriteControlBase[] FindAllActive()
	{
		List<AutoSpriteControlBase> found = new List<AutoSpriteControlBase>();
		UnityEngine.Object[] all = FindObjectsOfType(typeof(AutoSpriteControlBase));
		for (int i = 0; i < all.Length; i++)
		{
			AutoSpriteControlBase c = all[i] as AutoSpriteControlBase;
			if (c != null && c.gameObject != null && c.gameObject.active)
				found.Add(c);
		}
		return found.ToArray();
	}

	// The control of an active object with that name (null when there is none).
	public static AutoSpriteControlBase FindActive(string objectName)
	{
		AutoSpriteControlBase[] all = FindAllActive();
		for (int i = 0; i < all.Length; i++)
			if (all[i].gameObject.name == objectName)
				return all[i];
		return null;
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		OVER,
		ACTIVE,
		DISABLED
	}

	protected CONTROL_STATE m_ctrlState = CONTROL_STATE.NORMAL;

	public CONTROL_STATE controlState
	{
		get { return m_ctrlState; }
	}

	public override bool controlIsEnabled
	{
		get { return m_bControlIsEnabled; }
		set
		{
			m_bControlIsEnabled = value;
			if (!value)
				m_ctrlState = CONTROL_STATE.DISABLED;
			else if (m_ctrlState == CONTROL_STATE.DISABLED)
				m_ctrlState = CONTROL_STATE.NORMAL;
		}
	}

	// The DISABLED state disables the control; any other state enables it.
	public virtual void SetControlState(CONTROL_STATE s)
	{
		m_ctrlState = s;
		m_bControlIsEnabled = (s != CONTROL_STATE.DISABLED);
	}
}

public class UIActionBtn : UIButton
{
}

// A button that loads a scene when pressed.
public class UIBtnLoadScene : UIButton
{
	public string scene = "";

	protected override void AfterPressed()
	{
		if (!string.IsNullOrEmpty(scene))
			Application.LoadLevel(scene);
	}
}

// A button that brings in a panel of the panel manager when pressed.
public class UIBtnChangePanel : UIButton
{
	public string panel = "";
	public UIPanelManager panelManager;

	protected override void AfterPressed()
	{
		UIPanelManager mgr = panelManager;
		if (mgr == null)
			mgr = UIPanelManager.instance;
		if (mgr != null && !string.IsNullOrEmpty(panel))
			mgr.BringIn(panel, UIPanelManager.MENU_DIRECTION.Forwards);
	}
}

// An item of a UIScrollList.
public class UIListItem : UIButton, IUIListObject
{
	[NonSerialized] private int m_nIndex = -1;
	[NonSerialized] private UIScrollList m_List;
	[NonSerialized] private string m_sText = "";

	public int Index
	{
		get { return m_nIndex; }
		set { m_nIndex = value; }
	}

	public UIScrollList List
	{
		get { return m_List; }
		set { m_List = value; }
	}

	public string Text
	{
		get { return spriteText != null ? spriteText.Text : m_sText; }
		set
		{
			m_sText = (value == null) ? "" : value;
			if (spriteText != null)
				spriteText.Text = m_sText;
		}
	}
}

// A button with several states (0 .. stateCount-1); a press goes to the next one.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	public int stateCount = 2;
	public int defaultState = 0;

	[NonSerialized] private int m_nState = 0;

	public int StateNum
	{
		get { return m_nState; }
	}

	public void SetToggleState(int s)
	{
		m_nState = Math.Max(0, Math.Min(Math.Max(1, stateCount) - 1, s));
	}

	protected override void OnPressed()
	{
		m_nState = (m_nState + 1) % Math.Max(1, stateCount);
	}

	private void Start()
	{
		SetToggleState(defaultState);
	}
}

// A slider from 0 to 1; setting its value tells its delegate and its script.
public class UISlider : AutoSpriteControlBase
{
	public float defaultValue = 0f;

	[NonSerialized] private bool m_bValueSet = false;
	[NonSerialized] private float m_fValue = 0f;

	public float Value
	{
		get { return m_bValueSet ? m_fValue : Math.Max(0f, Math.Min(1f, defaultValue)); }
		set
		{
			m_fValue = Math.Max(0f, Math.Min(1f, value));
			m_bValueSet = true;
			FireValueChanged();
		}
	}
}

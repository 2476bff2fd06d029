// Stand-in for EZ GUI / SpriteManager 2, written for this project: a plain replacement
// that lets the game's code run without the kit. Own code, written from the game's callers.
// This file: panels, the panel manager, the scroll list, the UI manager and the screen placement.
using System;
using System.Collections.Generic;
using UnityEngine;

// A group of controls that comes in (activates) and is dismissed (deactivates) as a whole.
public abstract class UIPanelBase : MonoBehaviour, IUIContainer
{
	// The panel's controls keep the states the scripts gave them
	public virtual void BringIn()
	{
		gameObject.active = true;
	}

	public virtual void Dismiss()
	{
		gameObject.active = false;
	}

	// IUIContainer
	public void AddChild(GameObject go)
	{
		if (go != null)
			go.transform.parent = transform;
	}

	public void RemoveChild(GameObject go)
	{
		if (go != null && go.transform.parent == transform)
			go.transform.parent = null;
	}

	public void AddSubject(GameObject go)
	{
	}

	public void RemoveSubject(GameObject go)
	{
	}
}

public class UIPanel : UIPanelBase
{
}

// Holds panels (its children) and shows one at a time.
public class UIPanelManager : MonoBehaviour
{
	public enum MENU_DIRECTION
	{
		Forwards,
		Backwards,
		Auto
	}

	private static UIPanelManager s_Instance;


	public static UIPanelManager instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = FindObjectOfType(typeof(UIPanelManager)) as UIPanelManager;
			return s_Instance;
		}
	}

	private void Awake()
	{
		if (s_Instance == null)
			s_Instance = this;
	}

	// The panels under the manager, active or not.
	public UIPanelBase[] GetPanels()
	{
		return GetComponentsInChildren<UIPanelBase>(true);
	}

	// Brings in the panel of that name and dismisses the others; false when there is none.
	public bool BringIn(string panelName, MENU_DIRECTION dir)
	{
		UIPanelBase[] panels = GetPanels();
		for (int i = 0; i < panels.Length; i++)
		{
			if (panels[i].gameObject.name == panelName)
			{
				BringIn(panels[i], dir);
				return true;
			}
		}
		Debug.Log("EZ GUI: UIPanelManager " + name + " has no panel " + panelName);
		return false;
	}

	public void BringIn(UIPanelBase panel, MENU_DIRECTION dir)
	{
		UIPanelBase[] panels = GetPanels();
		for (int i = 0; i < panels.Length; i++)
			if (panels[i] != panel && panels[i].gameObject.active)
				panels[i].Dismiss();
		panel.BringIn();
	}
}

// A vertical list of items made from a prefab, scrolled from 0 (top) to 1 (bottom).
public class UIScrollList : MonoBehaviour, IUIObject
{
	public bool touchScroll = true;
	public Vector2 viewableArea = new Vector2(400f, 300f);
	public float itemHeight = 50f;		// height of an item that has none of its own
	public float itemSpacing = 0f;
	public float scrollWheelFactor = 100f;
	[NonSerialized] private List<IUIListObject> m_Items = new List<IUIListObject>();
	[NonSerialized] private float m_fScrollPos = 0f;

	public int Count
	{
		get { return Items.Count; }
	}

	private List<IUIListObject> Items
	{
		get
		{
			if (m_Items == null)
				m_Items = new List<IUIListObject>();
			return m_Items;
		}
	}

	public float ScrollPosition
	{
		get { return m_fScrollPos; }
		set
		{
			m_fScrollPos = Math.Max(0f, Math.Min(1f, value));
			PositionItems();
		}
	}

	// Scroll wheel: a positive amount scrolls up.
	public void ScrollWheel(float amt)
	{
		float extra = ContentHeight() - viewableArea.y;
		if (extra <= 0f)
			return;
		ScrollPosition = m_fScrollPos - amt * scrollWheelFactor / extra;
	}

	// Makes an item from the prefab under the list, at its end.
	public IUIListObject CreateItem(GameObject prefab)
	{
		if (prefab == null)
			return null;
		GameObject go = Instantiate(prefab) as GameObject;
		if (go == null)
			return null;
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		UIListItem item = go.GetComponent<UIListItem>();
		if (item == null)
		{
			Debug.Log("EZ GUI: UIScrollList " + name + ": prefab " + prefab.name + " has no UIListItem");
			return null;
		}
		item.Index = Items.Count;
		item.List = this;
		Items.Add(item);
		PositionItems();
		return item;
	}

	public void ClearList(bool destroy)
	{
		for (int i = 0; i < Items.Count; i++)
			if (destroy && Items[i] != null && Items[i].gameObject != null)
				Destroy(Items[i].gameObject);
		Items.Clear();
		m_fScrollPos = 0f;
	}

	private float ItemHeight(IUIListObject item)
	{
		UIListItem li = item as UIListItem;
		if (li != null && li.height > 0f)
			return li.height;
		return itemHeight;
	}

	private float ContentHeight()
	{
		float h = 0f;
		for (int i = 0; i < Items.Count; i++)
			h += ItemHeight(Items[i]) + (i > 0 ? itemSpacing : 0f);
		return h;
	}

	private void PositionItems()
	{
		float scroll = Math.Max(0f, ContentHeight() - viewableArea.y) * m_fScrollPos;
		float y = 0f;
		for (int i = 0; i < Items.Count; i++)
		{
			IUIListObject item = Items[i];
			if (item == null || item.gameObject == null)
				continue;
			float h = ItemHeight(item);
			Vector3 pos = item.gameObject.transform.localPosition;
			pos.y = -y - h * 0.5f + scroll;
			item.gameObject.transform.localPosition = pos;
			y += h + itemSpacing;
		}
	}
}

// The GUI's manager: its cameras, and the mouse in screen pixels (y up).
public class UIManager : MonoBehaviour
{
	public EZCameraSettings[] uiCameras = new EZCameraSettings[0];

	private static UIManager s_Instance;

	public static UIManager instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = FindObjectOfType(typeof(UIManager)) as UIManager;
			return s_Instance;
		}
	}

	public static bool Exists()
	{
		return instance != null;
	}

	public static Vector3 GetMousePosition()
	{
		return Input.mousePosition;
	}

	private void Awake()
	{
		if (s_Instance == null)
			s_Instance = this;
	}
}

// Places an object on screen; the game keeps its 2D scale factors here.
public class EZScreenPlacement : MonoBehaviour
{
	public static float fScaleX = 1f;
	public static float fScaleY = 1f;
}

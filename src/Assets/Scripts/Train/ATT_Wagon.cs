/*
 * Places one train wagon in a local frame centred on the screen, collects its enemy placements
 * from its child objects, and lets the train slide it sideways from its starting spot. GetX and
 * GetY undo the half-screen shift for callers.
 */
using UnityEngine;
using System.Collections.Generic;

public class ATT_Wagon : MonoBehaviour
{
	private float m_fInitialPosX;
	private ATT_Window[] m_windowArray;
	private bool m_bIsWithoutWindows;

	/// <summary>
	/// Places the wagon in the train and finds its placements: the template's "Window" children,
	/// or its "Roof" children for a wagon without windows. The locomotive (index 0) has none.
	/// </summary>
	public void Init(float fPosX, int nIndex, int nGroup)
	{
		Vector3 pos = transform.localPosition;
		// Callers give x from the screen's left edge. Subtracting half the screen width centres
		// it, so 100 on a 960-wide screen becomes -380.
		m_fInitialPosX = pos.x = fPosX - Tools.GetSuperCameraScreenWidth() * 0.5f;
		transform.localPosition = pos;

		List<ATT_Window> windowList = new List<ATT_Window>();
		foreach (Transform child in transform)
		{
			bool bIsRoof = child.name.StartsWith("Roof");
			if (nIndex != 0 && (bIsRoof || child.name.StartsWith("Window")))
			{
				ATT_Window window = new ATT_Window();
				// Child x is measured from the wagon's centre; adding half of WAGON_SIZE_X
				// measures it from the left edge instead.
				window.m_v2Position = new Vector2(child.localPosition.x + ATT_Engine.WAGON_SIZE_X * 0.5f, child.localPosition.y);
				windowList.Add(window);
				// The last matching child decides this flag.
				m_bIsWithoutWindows = bIsRoof;
			}
		}
		m_windowArray = windowList.ToArray();
	}

	public void Destroy()
	{
		m_windowArray = null;
	}

	public float GetX()
	{
		return transform.localPosition.x + Tools.GetSuperCameraScreenWidth() * 0.5f;
	}

	public float GetY()
	{
		return transform.localPosition.y + Tools.GetSuperCameraScreenHeight() * 0.5f;
	}

	public void SetPosX(float fOffsetX)
	{
		Vector3 pos = transform.localPosition;
		// The offset is not cumulative: calling this twice with 5 leaves the wagon 5 from its Init
		// position.
		pos.x = m_fInitialPosX + fOffsetX;
		transform.localPosition = pos;
	}

	public int GetWindowCount()
	{
		// After Destroy this returns 0, and GetWindow returns null.
		return (m_windowArray != null) ? m_windowArray.Length : 0;
	}

	public ATT_Window GetWindow(int nNumWindow)
	{
		if (m_windowArray != null && nNumWindow >= 0 && nNumWindow < m_windowArray.Length)
		{
			return m_windowArray[nNumWindow];
		}
		return null;
	}

	public bool IsWagonWithoutWindows()
	{
		return m_bIsWithoutWindows;
	}
}

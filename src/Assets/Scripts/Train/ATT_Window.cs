using UnityEngine;

/// <summary>
/// This is plain data, not a MonoBehaviour, so ATT_Wagon.Init creates it with new.
/// </summary>
public class ATT_Window
{
	public bool m_bIsFree = true;					// No enemy stands there
	public Vector2 m_v2Position = Vector2.zero;		// From the wagon's left edge (x) and its middle (y)
}

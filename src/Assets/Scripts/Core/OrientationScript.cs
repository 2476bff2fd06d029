/*
 * Start calls ToggleAutorotate(false) and then AdjustOrientation; both bodies are empty here.
 */
using UnityEngine;

public class OrientationScript : MonoBehaviour
{
	private DeviceOrientation orientation;
	
	void Start()
	{
		ToggleAutorotate(false);
		AdjustOrientation ();
	}
	
	void Update()
	{
	}
	
	public static void ToggleAutorotate(bool bIsEnabled)
	{
	}
	
	private void AdjustOrientation()
	{
	}
}

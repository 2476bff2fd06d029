/*
 * Holds the success screen's one action, a back button that returns to the Title scene.
 */
using UnityEngine;

public class MNU_Success : MonoBehaviour
{
	//-------------------------------------------------------------------------
	// CALLBACKS
	//-------------------------------------------------------------------------
	
	void OnBackButton()
	{
		Application.LoadLevel("Title");
	}
	
}

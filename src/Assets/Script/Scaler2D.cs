using UnityEngine;

// -------------------------------------
// Scale tools for tablet/phone splitted code
// This script help to scale elements
// If some child of a proportionalyScaledObjects only, allow keeping correct localScale to child
// -------------------------------------
public class Scaler2D : MonoBehaviour {

	// Contained elements will be scaled according to desired scale, making resolution-dependent interactions easier
	public Transform[] proportionalyScaledObjects;
	/// <summary>
	/// These keep their aspect ratio: x and y both use the smaller of the two scale factors.
	/// </summary>
	public Transform[] uniformlyScaledObjects;

	// Use this for initialization
	void Start () {
		// Get scale values from context
		Vector3 scaleValues = Context2D.GetInstance().v3Scale;
		EZScreenPlacement.fScaleX = scaleValues.x;
		EZScreenPlacement.fScaleY = scaleValues.y;
		
		Camera uiCamera = null;
		if(UIManager.Exists() && UIManager.instance.uiCameras.Length > 0)
		{
			uiCamera = UIManager.instance.uiCameras[0].camera;
		}
		else
		{
			uiCamera = Camera.mainCamera; //just to be sure... we will finally affect this textmesh to mainCamera.
		}
		
		// Scale camera
		if(uiCamera.isOrthoGraphic)
		{
			// Half the screen height as orthographic size makes one world unit one pixel, e.g. 768
			// px high gives size 384.
			uiCamera.orthographicSize = (float) (Screen.height) / 2.0f;
		}
		
		//for every objects to scale
		if(proportionalyScaledObjects != null)
		{
			foreach(Transform t in proportionalyScaledObjects)
			{
				// Scale object's localScale
				t.localScale = Vector3.Scale( t.localScale, scaleValues );
				
				// Send message to all children to be aware of their parent's proportionalyScaled
				t.BroadcastMessage( "SetCamera", uiCamera, SendMessageOptions.DontRequireReceiver );
			}
		}
		
		if(uniformlyScaledObjects != null)
		{
			foreach(Transform t in uniformlyScaledObjects)
			{
				float fMinimum = Mathf.Min(scaleValues.x,scaleValues.y);
				
				// Children of a proportionaly scaled object must compensate their parent's scale
				Vector3 v3ScaleModifier = Vector3.one;
	
				bool bShouldMixUp = false;
				// proportionalyScaledObjects must be non-null here whenever uniformlyScaledObjects
				// is set.
				foreach(Transform tOther in proportionalyScaledObjects)
				{
					if(t.IsChildOf(tOther) == true)
					{
						bShouldMixUp = true;
						break;
					}
				}
				
				if(bShouldMixUp == true)
				{
					// The parent already applies scaleValues, so dividing leaves a net fMinimum on
					// both axes. E.g. scale (2,1): modifier (0.5,1), net (1,1).
					v3ScaleModifier = new Vector3(fMinimum/scaleValues.x, fMinimum/scaleValues.y , 1 );
				}
				else
				{
					v3ScaleModifier = scaleValues;
					// z keeps scaleValues.z while x and y take the minimum, e.g. (2,1,3) becomes
					// (1,1,3).
					v3ScaleModifier.x = v3ScaleModifier.y = fMinimum;
				}
				
				// Scale object's localScale
				t.localScale = Vector3.Scale( t.localScale, v3ScaleModifier );
				
				// Send message to all children to be aware of their parent's proportionalyScaled
				t.BroadcastMessage( "SetCamera", uiCamera, SendMessageOptions.DontRequireReceiver );
			}
		}
	}
}

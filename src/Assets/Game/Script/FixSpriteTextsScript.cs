using UnityEngine;
	
public class FixSpriteTextsScript : MonoBehaviour
{
	private bool m_bIsFixed = false;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Runs on the first Update only. SpriteTexts created later are not passed through
		// SetCamera here.
		if(!m_bIsFixed)
		{
			Camera.mainCamera.orthographicSize = SuperCamera.ScreenSize.height * 0.5f;
			
			/// Fix the problem of incomplete letters.
			Vector3 vCamScale = Camera.mainCamera.transform.localScale;
			
			vCamScale.x += 0.001f;
			vCamScale.y += 0.001f;
			
			Camera.mainCamera.transform.localScale = vCamScale;
	
		    foreach (SpriteText st in GameObject.FindObjectsOfType(typeof(SpriteText)))
		    {
		        st.SetCamera();
		    }			
			
			m_bIsFixed = true;
			
		}
	}
}

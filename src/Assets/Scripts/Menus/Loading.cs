/*
 * On start, this fixes the resolution and writes a memory diff against the previous snapshot. It
 * then takes a new snapshot and loads GameSingleton.Instance.sNextScene after 0.05 seconds with
 * the activity indicator shown. In debug mode the load waits for a mouse click instead. When the
 * next scene differs from sStartScene, debug mode also logs all materials.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
			public bool m_bIsDebug = false;
			public string sStartScene = "Map";
			public bool bFirstTime = true;

	void Start()
	{
		GameSingleton.Instance.ManageResolution(false);
		// The compare has to run before the new snapshot, so the file lists what appeared since
		// the previous Loading start.
		MemoryTracker.CompareMemoryStateToSnapshot();
		MemoryTracker.SnapshotReferenceMemoryState();
		if( !m_bIsDebug )
			Invoke( "Launch", 0.05f );
		
		if(m_bIsDebug && sStartScene != GameSingleton.Instance.sNextScene)
		{
			Material[] mats = FindObjectsOfType(typeof(Material)) as Material[];
			
			Debug.Log( "################################################### " + mats.Length );
			foreach( Object mat in mats )
				Debug.Log( "#### mat : " + mat.name );
			Debug.Log( "###################################################" );
		}
	}
	
	void Update()
	{
		if( m_bIsDebug && (Input.GetMouseButtonDown( 0 ) ))
			Launch();
	}
	
	void Launch()
	{
		iOSTools.ShowActivityIndicator(true);
		Application.LoadLevel( GameSingleton.Instance.sNextScene );
	}
}

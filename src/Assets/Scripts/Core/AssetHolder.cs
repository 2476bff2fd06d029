/*
 * Scene component that holds prefab, audio and font references for other code; GameContext picks
 * its ambience clips from GameAmbArray. The LoadMusic coroutine fetches a clip from a path through
 * WWW and stores it in a given slot of GameAmbArray.
 */
using System.Collections;
using UnityEngine;

public class AssetHolder : MonoBehaviour
{
	public HelpPopup HelpPopupPrefab;
	public InfoPopup InfoPopupPrefab;

	// Audio
	public AudioClip[] BattleAmbArray=new AudioClip[0];
	public AudioClip[] GameAmbArray=new AudioClip[0];
	public AudioClip[] MapSfxArray=new AudioClip[0];
	
	public TextAsset Font3GS;
	public Material Font3GSMat;
	public InAppPopup InAppPopupPrefab;
	
	
	// Use this for initialization
	public void Start ()
	{
	}
	
	
	public void OnDestroy()
	{
		HelpPopupPrefab=null;
		InfoPopupPrefab=null;
		// Audio
		BattleAmbArray=null;
		GameAmbArray=null;
		MapSfxArray=null;
	}
	
	/// <summary>
	/// The array is never resized here, so nId must be within GameAmbArray's current length.
	/// </summary>
	public IEnumerator LoadMusic (int nId, string sName) {
		WWW www = new WWW (sName);
		yield return www;
		// Passing false requests a clip without 3D positioning.
		GameAmbArray[nId] = www.GetAudioClip(false);
		www.Dispose();
	}
}

/*
 * A confirm and cancel popup. Confirm calls GameSingleton.SetFremiumVersion(false) and then
 * closes; cancel only closes. Open moves the popup in front of the main camera and can hide the
 * cancel button.
 */
using UnityEngine;

public class InAppPopup : MonoBehaviour
{
	public UIActionBtn ConfirmBtn 			= null;
	public UIActionBtn CancelBtn 			= null;
	
	void Start()
	{
		if(CancelBtn != null)
			CancelBtn.SetValueChangedDelegate(OnCancel);
		if(ConfirmBtn != null)
			ConfirmBtn.SetValueChangedDelegate(OnConfirm);
	}
	
	void Update()
	{
	}

	public void OnCancel(IUIObject obj)
	{
		Close();
	}

	public void OnConfirm(IUIObject obj)
	{
		GameSingleton.SetFremiumVersion(false);
		Close();
	}
	
	public void Close()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	public void Open(bool bCancelAccept)
	{
		gameObject.SetActiveRecursively(true);
		Vector3 vPos = gameObject.transform.position;
		// Places the popup 5 units along z from the main camera so it is drawn in front of the
		// scene.
		vPos.z = Camera.main.transform.position.z + 5;
		gameObject.transform.position = vPos;
		// Cancel is hidden only when bCancelAccept is false; Open never reactivates it beyond the
		// recursive activation above.
		if(!bCancelAccept && CancelBtn!=null)
			CancelBtn.gameObject.SetActiveRecursively(false);
	}
}

/*
 * Lazily builds a single battle helper object holding the battle asset holder and an optional
 * transition popup. The first access to Instance creates the GameObject, loads the asset holder
 * from Resources, and creates the popup hidden and disabled under the main camera. OnDestroy
 * clears the static reference, so the next access builds a fresh one. It also records pause
 * timing.
 */
using UnityEngine;

public class BattleSingleton : MonoBehaviour
{
	public BattleAssetHolder AssetHolder = null;
	public TransitionPopup transitionPopup = null;
	public bool m_bPause = false;
	public float m_fTimer = 0;

	private	BattleSingleton () {}

	private static BattleSingleton _instance = null;
	void OnDestroy()
	{
		this.AssetHolder = null;
		transitionPopup = null;
		// Clearing the static field lets Instance recreate the object after this one is destroyed.
		_instance = null;
	}
	public static BattleSingleton Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject ();
				_instance = go.AddComponent(typeof(BattleSingleton)) as BattleSingleton;
				go.name = "BattleSingleton";
				// Resources.Load must find a BattleAssetHolder asset with this name, or the cast
				// and the following property access fail.
				_instance.AssetHolder = (BattleAssetHolder)Instantiate(Resources.Load("BattleAssetHolder",typeof(BattleAssetHolder)));//look for inherited components
				//Instiante the Opening
				if (_instance.AssetHolder.TransitionPopupPrefab != null)
				{
					_instance.transitionPopup = GameObject.Instantiate (_instance.AssetHolder.TransitionPopupPrefab) as TransitionPopup;
					// The popup is attached to the camera only when an object named "Main Camera"
					// exists; otherwise it stays unparented.
					GameObject camObj = GameObject.Find ("Main Camera");
					if (camObj != null)
					{
						Tools.SetParentCamera(_instance.transitionPopup.gameObject, camObj);
					}
					_instance.transitionPopup.ShowHide (false);
					_instance.transitionPopup.SetEnable (false);
				}
			}
			return _instance;
		}
	}

	public void Update () {
		//Update the opening
		if (_instance.transitionPopup != null)
		{
			_instance.transitionPopup.UpdateInTime();
		}
	}

	public void SetRetreatTransition(ARMY_SIDE As)
	{
		// Does nothing while the popup is already showing, so a second retreat cannot restart the
		// animation.
		if (_instance.transitionPopup != null && !_instance.transitionPopup.IsEnable())
		{
			//Put the name of retreating Army
			LangManager lng = LangManager.GetInstance();
			string strRetreat = lng.GetString("str_trans_16");
			string strArmy = As == ARMY_SIDE.AS_North ? lng.GetString("str_nordistes") : lng.GetString("str_sudistes");
			// The localized template carries a %CAMP% placeholder, which is replaced with the
			// localized name of the retreating side.
			strRetreat = strRetreat.Replace("%CAMP%",strArmy);
			//set the text
			_instance.transitionPopup.SetText(strRetreat);
			_instance.transitionPopup.StartAnim();//Show the text
		}
	}

	public bool IsTransitionVisible()
	{
		return _instance.transitionPopup != null ? _instance.transitionPopup.IsEnable() : false;
	}

	/// <summary>
	/// While paused m_fTimer holds the time the pause began; on resume it is replaced by the pause
	/// length, for example pausing at 10 s and resuming at 13 s leaves 3.
	/// </summary>
	public void SetPause (bool IsPause ) {
		
		m_bPause = IsPause;
		if (m_bPause) 
		{
			m_fTimer = Time.time;
		} 
		else 
		{
			m_fTimer = Time.time - m_fTimer;
		}
	}
}

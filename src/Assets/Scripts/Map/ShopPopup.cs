/*
 * Drives the sliding shop panel. Start builds one ShopItem row per configured bonus that the map
 * allows. Opening and closing animate through PopupOpenAnim, and an attached gold popup follows.
 * Each time the panel opens, every row is re-checked against the current army's money and stock.
 * Rows are stored at the index of their item type, so BuyItem, IsItemBlinking and SetItemBlinking
 * look them up directly by enum value. Items filtered out for this map leave null slots.
 */
using UnityEngine;

public class ShopPopup : MonoBehaviour 
{
	public const float ITEM_SHOP_HEIGHT = 130.0f;

	public ShopItem 		ShopItemPrefab;
	public GameObject 		ShopItemListPrefab;
	public UIScrollList 	ShopList;

	private BoxCollider 		m_Box = null;
	private bool				m_bIsShow = false;
	/// <summary>
	/// Last seen collider width. Update compares against it and recomputes the open and closed
	/// positions when the width changes.
	/// </summary>
	private float				m_BoxX = 0.0f;
	private ShopItem[]			m_ShopItemArray = null;
	private DelegateOnShopDone 	m_onShopDoneCbk = null;

	private UIActionBtn			m_ShopBtn = null;
    private ArmyGoldPopup       m_GoldPopup = null;

    private PopupOpenAnim       m_PopupAnim = new PopupOpenAnim();

    /// <summary>
    /// Order matters: the collider must be fetched before ShowHide computes positions. The panel is
    /// then placed closed without animation. The rows are built, and finally the shop button is
    /// disabled.
    /// </summary>
    void Start () 
	{
		// set right camera
		GameObject MainCam = GameObject.Find("Main Camera");
		if (MainCam != null)
		{
			Tools.SetParentCamera(gameObject, MainCam);
		}

		m_Box = gameObject.GetComponent<BoxCollider>();
		m_ShopBtn = gameObject.GetComponentInChildren<UIActionBtn>();
		m_BoxX = m_Box.size.x;
		ShowHide(false, true);
		InitShopItem();
		EnableShop(false);

        // enable touch scroll for iphone
        if (Application.platform == RuntimePlatform.IPhonePlayer && ShopList != null)
        {
            ShopList.touchScroll = true;
        }
	}
	void Update () 
	{
		// A change in collider width re-runs the positioning as an init for the current shown
		// state, snapping without animation.
		if (m_BoxX != m_Box.size.x)
		{
			m_BoxX = m_Box.size.x;
			ShowHide(m_bIsShow, true);
		}

        Vector3 targetPos = new Vector3();
        // UpdatePosition provides a position only while the animation moves; otherwise the
        // transform is left alone.
        if (m_PopupAnim.UpdatePosition(ref targetPos))
        {
            gameObject.transform.localPosition = targetPos;
        }
    }
	/// <summary>
	/// Requests are ignored while an open or close animation is running, unless bIsInit is set.
	/// Init snaps to the open or closed position. Otherwise an animation starts, with the sound
	/// played only when the state actually changes.
	/// </summary>
	public void ShowHide(bool bIsShow, bool bIsInit)
	{
        POPUP_ANIM_STATE state = m_PopupAnim.GetState();
        if (!bIsInit)
        {
            if (state == POPUP_ANIM_STATE.POPST_CLOSING || state == POPUP_ANIM_STATE.POPST_OPENING)
            {
                return;
            }
        }
		bool bHasChangeState = !(m_bIsShow == bIsShow);
		m_bIsShow = bIsShow;
		if (m_Box != null)
		{
            POPUP_ANIM_STATE newState = POPUP_ANIM_STATE.POPST_COUNT;
			if (bIsInit)
			{
				float fStartX = Tools.ConvertWidthToIPhoneResolution(-512.0f);
                Vector3 NewPos = gameObject.transform.localPosition;
                // The open position leaves the panel's right half minus 32 units past the start
                // edge; the closed position hides it fully. With fStartX = -512 and width 400,
                // open x is -344 and closed x is -712.
                NewPos.x = fStartX + (((m_Box.size.x / 2.0f) - 32.0f));
                m_PopupAnim.SetOpenPosition(NewPos);
                NewPos = gameObject.transform.localPosition;
                NewPos.x = fStartX + (-(m_Box.size.x / 2.0f));
                m_PopupAnim.SetClosePosition(NewPos);

                newState = (bIsShow ? POPUP_ANIM_STATE.POPST_OPEN : POPUP_ANIM_STATE.POPST_CLOSE);
			}
			else
			{
                newState = (bIsShow ? POPUP_ANIM_STATE.POPST_OPENING : POPUP_ANIM_STATE.POPST_CLOSING);
                if (bHasChangeState)
				{
					MapSpec.PlaySfx(MapAudio.Aud_Shop);
				}
			}
            gameObject.transform.localPosition = m_PopupAnim.SetState(newState);
            // Each show resets the scroll and refreshes every row's enabled state for the current
            // army.
            if (m_bIsShow)
			{
				SetScrollPosition(0.0f);
				UpdateItemList();
			}
                        
		}
		// The gold popup animates only on a real, non-init change, so an initial placement never
		// moves it.
		if (m_GoldPopup != null && bHasChangeState && !bIsInit)
		{
            m_GoldPopup.SetState(m_bIsShow ? POPUP_ANIM_STATE.POPST_OPENING : POPUP_ANIM_STATE.POPST_CLOSING);
		}
	}
	public void SetBtnAnim()
	{
		if (m_ShopBtn != null)
		{
			// The ShopBtn component is looked up on this panel, not on m_ShopBtn.
			ShopBtn btnsprite = gameObject.GetComponent<ShopBtn>(); 
			if (btnsprite != null)
			{
				btnsprite.StartActiveAnim();
			}
		}
	}
	/// <summary>
	/// Disabling also closes the panel with an animation; enabling leaves it as it is.
	/// </summary>
	public void EnableShop(bool bIsEnable)
	{
		if (m_ShopBtn != null)
		{
			m_ShopBtn.SetControlState((bIsEnable)?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
			if (!bIsEnable)
			{
				ShowHide(false, false);
			}
		}
	}
	public void OnshopButtonPress()
	{
		ShowHide (!m_bIsShow, false);
	}
	public bool IsOpen()
	{
		return m_bIsShow;
	}
	/// <summary>
	/// The array has one slot per config entry and is indexed by nMaskId, so each nMaskId must be
	/// below that count. The umbrella needs environment bit 2 and the Indian protection needs bit
	/// 1; otherwise they get no row. The callback is copied onto rows only if it was set before
	/// this call.
	/// </summary>
	public void InitShopItem()
	{
		GameConfig Cfg = GameSingleton.Instance.gameConfig;

		if (ShopItemListPrefab != null && ShopList != null)
		{
			m_ShopItemArray = new ShopItem[Cfg.MapBonusInfoArray.Length];

			// get environment
			MapInfo Info = GameSingleton.Instance.GetMapInfo();
			bool bIsBridge = ((Info.nEnvironmentMask & 1) != 0);
			bool bIsWindMill = ((Info.nEnvironmentMask & 2) != 0);

			for (int nIndx = 0; nIndx < Cfg.MapBonusInfoArray.Length; nIndx++)
			{
				// WindMill specific
				if (Cfg.MapBonusInfoArray[nIndx].nMaskId == (int)ShopItemList.SI_Umbrella && !bIsWindMill)
				{
					continue;
				}
				// Bridge specific
				if (Cfg.MapBonusInfoArray[nIndx].nMaskId == (int)ShopItemList.SI_IndianProtect && !bIsBridge)
				{
					continue;
				}

				UIListItem NewItem = (UIListItem)ShopList.CreateItem(ShopItemListPrefab);
				int nIndexItem = Cfg.MapBonusInfoArray[nIndx].nMaskId;
				m_ShopItemArray[nIndexItem] = NewItem.gameObject.GetComponent<ShopItem>();
				m_ShopItemArray[nIndexItem].Setinformation(Cfg.MapBonusInfoArray[nIndx].nMaskId, Cfg.MapBonusInfoArray[nIndx].nPrice);

				m_ShopItemArray[nIndexItem].SetScrollList(ShopList);

				if (m_onShopDoneCbk != null)
				{
					m_ShopItemArray[nIndexItem].SetShopDoneCbk(m_onShopDoneCbk);
				}
			}
		}
	}
	/// <summary>
	/// Runs only while shown. The new-unit item counts as in stock when the army has a free
	/// country. Every other item asks IsBonusAvailable for its own type, which equals its index
	/// here.
	/// </summary>
	public void UpdateItemList()
	{
		if (m_bIsShow)
		{
			GameSingleton Game = GameSingleton.Instance;
			ARMY_SIDE Army = Game.GetSideTurn();
			int nMoney = Game.GetArmyMoney(Army);

			if (m_ShopItemArray != null)
			{
				for (int nIndx = 0; nIndx < m_ShopItemArray.Length; nIndx++)
				{
					if (m_ShopItemArray[nIndx] != null)
					{
						bool bIsInStock = (nIndx == (int)ShopItemList.SI_NewUnit)? Game.IsFreeCountry(Army) : Game.IsBonusAvailable(Army, (ShopItemList)nIndx);
						m_ShopItemArray[nIndx].CheckEnable(nMoney, bIsInStock);
						m_ShopItemArray[nIndx].UpdateForArmy (Army);
					}
				}
			}
		}
	}
	/// <summary>
	/// Stored for rows created later and pushed to every existing row.
	/// </summary>
	public void SetShopDoneCbk(DelegateOnShopDone fCbk)
	{
		m_onShopDoneCbk = fCbk;
		if (m_ShopItemArray != null)
		{
			for (int nIndx = 0; nIndx < m_ShopItemArray.Length; nIndx++)
			{
				if (m_ShopItemArray[nIndx] != null)
				{
					m_ShopItemArray[nIndx].SetShopDoneCbk(fCbk);
				}
			}
		}
	}
	/// <summary>
	/// Goes through the row's own BuyItem, so the money check and the shop-done callback still
	/// apply.
	/// </summary>
	public void BuyItem(ShopItemList Si)
	{
		int Indx = (int)Si;
		if (Indx < m_ShopItemArray.Length)
		{
			m_ShopItemArray[Indx].BuyItem();
		}
	}
    public bool IsItemBlinking(ShopItemList Si)
    {
        int Indx = (int)Si;
        if (Indx < m_ShopItemArray.Length)
        {
            return m_ShopItemArray[Indx].IsBlinking();
        }
        return false;
    }
    public void SetItemBlinking(ShopItemList Si)
    {
        int Indx = (int)Si;
        if (Indx < m_ShopItemArray.Length)
        {
            m_ShopItemArray[Indx].SetBlinking();
        }
    }
    public void SetArmyGoldPopup(ArmyGoldPopup pop)
    {
        m_GoldPopup = pop;
    }

    /// <summary>
    /// Builds a rectangle centred on the button's world position, with its width and height, and
    /// tests the point against it.
    /// </summary>
    public bool IsOnShopButton(Vector2 vPos)
    {
        Rect rect = new Rect(m_ShopBtn.transform.position.x - m_ShopBtn.width/2, 
                             m_ShopBtn.transform.position.y - m_ShopBtn.height/2,
                             m_ShopBtn.width,
                             m_ShopBtn.height);
        return rect.Contains(vPos);
    }

	public void SetScrollPosition(float fValue)
	{
		ShopList.ScrollPosition = 0.0f;
	}
}//-- class ----

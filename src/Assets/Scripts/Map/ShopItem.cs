/*
 * Builds and drives one row of the shop list. Start creates the item sprite, the purchase button
 * and the help button from prefabs as children of this row. The setters Setinformation,
 * CheckEnable and UpdateForArmy can run before Start has made those children. In that case they
 * store a pending animation or control state, and Update applies it later. Update also runs the
 * blink effect and copies the list item's clipping onto every child. A purchase charges the army
 * whose turn it is and then reports the item type through the shop-done callback.
 */
using UnityEngine;

//---------------------------------------------------------
public class ShopItem : MonoBehaviour 
{
	public PackedSprite ShopItemSpritePrefab;
    public UIActionBtn ShopBtnPrefab;
    public UIActionBtn ShopHelpPrefab;

    public UIActionBtn m_BtnShop = null;
    public UIActionBtn m_BtnHelp = null;

    public SpriteText m_PriceValueLabel = null;

    public UIListItem m_uiListItem;

    public PackedSprite m_GoldSprite;
    public PackedSprite m_BlinkSprite;

    public SpriteText m_PriceLabel;
    public SpriteText m_ButtonLabel;
    public SpriteText m_BonusLabel;
    public SpriteText m_HelpLabel;

    /// <summary>
    /// Blink timing in seconds. The sprite toggles within each 0.2 s period for a total of 1.0 s,
    /// after which it stays hidden.
    /// </summary>
    public const float BLINK_TOTAL_TIME = 1.0f;
    public const float BLINK_TIME = 0.2f;

    private PackedSprite 		m_Shopsprite = null;
	private int					m_nPrice = 0;
	private DelegateOnShopDone 	m_onShopDoneCbk = null;
	private ShopItemList		m_ItemType;

	/// <summary>
	/// Animation index that Update plays once the item sprite exists; -1 means nothing is pending.
	/// </summary>
	private int					m_nWaitingAnim = -1;
	/// <summary>
	/// Button state stored by CheckEnable while m_BtnShop is still null; Update applies it when
	/// m_bIsControlWait is set.
	/// </summary>
	private UIButton.CONTROL_STATE m_WaitingControlState;
	private bool				m_bIsControlWait = false;
    private UIScrollList        m_ScrollList = null;

    private bool m_bIsBlinking = false;
    private float m_fBlinkTimer = 0.0f;
    void Start () {
		Vector3 scale = Vector3.one;

        if (ShopItemSpritePrefab != null)
		{
			m_Shopsprite = Instantiate(ShopItemSpritePrefab) as PackedSprite;
			// The scale is read before reparenting and written back afterwards. Reparenting alone
			// would leave the local scale adjusted to the new parent instead of the prefab's own
			// scale.
			scale = m_Shopsprite.transform.localScale;
			m_Shopsprite.transform.parent = gameObject.transform;
			m_Shopsprite.transform.localScale = scale;
			Vector3 pos = Vector3.zero;
			pos.x = -100.0f;
            pos.z = -1;
			m_Shopsprite.transform.localPosition = pos;
		}

		if (ShopBtnPrefab != null)
		{
			m_BtnShop = Instantiate(ShopBtnPrefab) as UIActionBtn;
			scale = m_BtnShop.transform.localScale;
			m_BtnShop.transform.parent = gameObject.transform;
			m_BtnShop.transform.localScale = scale;
			// Purchase presses go to OnPurchasePress. Pointer input goes to OnBtnInput so that the
			// scroll wheel still moves the list while the pointer is over the button.
			m_BtnShop.SetValueChangedDelegate(OnPurchasePress);
            m_BtnShop.AddInputDelegate(OnBtnInput);
            m_BtnShop.bCallbackWhenDisable = true;

            TranslationScript translate = m_BtnShop.GetComponent<TranslationScript>();
			if (translate != null)
			{
				translate.m_sTextID = "str_battle_bonus_purchase";
			}

			Vector3 pos2 = Vector3.zero;
			pos2.x = 64.0f;
			pos2.y = -48.0f;
            pos2.z = -5;
			m_BtnShop.transform.localPosition = pos2;

			// Kept so that UpdateRectClip can clip the button's text together with the rest of the
			// row.
			m_ButtonLabel = m_BtnShop.GetComponentInChildren<SpriteText>();
		}

        if (ShopHelpPrefab != null)
        {
            m_BtnHelp = Instantiate(ShopHelpPrefab) as UIActionBtn;
            scale = m_BtnHelp.transform.localScale;
            m_BtnHelp.transform.parent = gameObject.transform;
            m_BtnHelp.transform.localScale = scale;
            m_BtnHelp.SetValueChangedDelegate(OnHelpPress);
            m_BtnHelp.AddInputDelegate(OnBtnInput);
            m_BtnHelp.bCallbackWhenDisable = true;
            m_BtnHelp.autoResize = false;
            m_BtnHelp.width = 48.0f;

            TranslationScript translate = m_BtnHelp.GetComponent<TranslationScript>();
            if (translate != null)
            {
                translate.m_sTextID = "str_game_shophelp";
            }

            Vector3 pos2 = Vector3.zero;
            pos2.x = -64.0f;
            pos2.y = -48.0f;
            pos2.z = -5;
            m_BtnHelp.transform.localPosition = pos2;

            // Kept so that UpdateRectClip also clips the help button's text.
            m_HelpLabel = m_BtnHelp.GetComponentInChildren<SpriteText>();
        }
	}

    public void SetScrollList(UIScrollList scroll)
    {
        m_ScrollList = scroll;
    }

    /// <summary>
    /// Forwards the wheel delta (inputDelta.z) to the owning scroll list. Does nothing until
    /// SetScrollList has been called.
    /// </summary>
    void OnBtnInput(ref POINTER_INFO ptr)
    {
        if (m_ScrollList != null)
        {
            m_ScrollList.ScrollWheel(ptr.inputDelta.z);
        }
    }

	/// <summary>
	/// Order per frame: blink visibility first, then any animation or button state deferred from
	/// before Start, then clipping.
	/// </summary>
	void Update () 
	{
        // UPDATE BLINKING
        UpdateBlink();
        //

		if (m_nWaitingAnim != -1 && m_Shopsprite != null)
		{
			m_Shopsprite.PlayAnim(m_nWaitingAnim);
			m_nWaitingAnim = -1;
		}

		if (m_bIsControlWait && m_BtnShop != null)
		{
			m_BtnShop.SetControlState(m_WaitingControlState);
			m_bIsControlWait = false;
		}

        UpdateRectClip();
    }

    /// <summary>
    /// Copies the list item's clipping rectangle to every child, widened by 512 units on each side
    /// so that only the vertical edges cut anything. Example: a clip spanning x 0..300 becomes
    /// -512..812 with the same top and bottom. Nothing is changed while the clip has zero width or
    /// height.
    /// </summary>
    public void UpdateRectClip()
    {
        if (m_uiListItem != null)
        {
            // update clipping
            Rect3D tabClip = m_uiListItem.ClippingRect;

            Vector3 vTopLeft = tabClip.topLeft;
            Vector3 vTopRight = tabClip.topRight;
            Vector3 vBottomLeft = tabClip.bottomLeft;
            vTopLeft.x -= 512;      // enlarge
            vBottomLeft.x -= 512;
            vTopRight.x += 512;


            Rect3D tabClipEnlaged = new Rect3D(vTopLeft, vTopRight, vBottomLeft);
            if (tabClip.height != 0.0f && tabClip.width != 0.0f)
            {
                if (m_Shopsprite != null)
                {
                    m_Shopsprite.ClippingRect = tabClipEnlaged;
                }
                if (m_BtnShop != null)
                {
                    m_BtnShop.ClippingRect = tabClipEnlaged;
                }
                if (m_PriceValueLabel != null)
                {
                    m_PriceValueLabel.ClippingRect = tabClipEnlaged;
                }
                if (m_GoldSprite != null)
                {
                    m_GoldSprite.ClippingRect = tabClipEnlaged;
                }
                if (m_PriceLabel != null)
                {
                    m_PriceLabel.ClippingRect = tabClipEnlaged;
                }
                if (m_ButtonLabel != null)
                {
                    m_ButtonLabel.ClippingRect = tabClipEnlaged;
                }
                if (m_BonusLabel != null)
                {
                    m_BonusLabel.ClippingRect = tabClipEnlaged;
                }
                if (m_BtnHelp != null)
                {
                    m_BtnHelp.ClippingRect = tabClipEnlaged;
                }
                if (m_HelpLabel != null)
                {
                    m_HelpLabel.ClippingRect = tabClipEnlaged;
                }
                if (m_BlinkSprite != null)
                {
                    m_BlinkSprite.ClippingRect = tabClipEnlaged;
                }
            }
        }
    }

    /// <summary>
    /// Without a blink sprite nothing happens. When not blinking, the sprite is forced hidden every
    /// frame. While blinking, the sprite is shown in the second half of each BLINK_TIME period
    /// until BLINK_TOTAL_TIME has passed.
    /// </summary>
    public void UpdateBlink()
    {
        if (m_BlinkSprite == null)
        {
            return;
        }
        if (m_bIsBlinking)
        {
            float elapsedTime = Time.time - m_fBlinkTimer;
            if (elapsedTime > BLINK_TOTAL_TIME)
            {
                m_BlinkSprite.gameObject.SetActiveRecursively(false);
                m_bIsBlinking = false;
            }
            else
            {
                // Example: 0.35 s elapsed gives 0.35 % 0.2 = 0.15, which is above 0.1, so the
                // sprite is shown. At 0.05 s it is hidden.
                bool bState = (elapsedTime % BLINK_TIME > (BLINK_TIME * 0.5f));
                m_BlinkSprite.gameObject.SetActiveRecursively(bState);
            }
        }
        else
        {
            m_BlinkSprite.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// Restarts the blink from now, even if a blink is already running.
    /// </summary>
    public void SetBlinking()
    {
        m_bIsBlinking = true;
        m_fBlinkTimer = Time.time;
    }
    /// <summary>
    /// Reports false when there is no blink sprite, even right after SetBlinking.
    /// </summary>
    public bool IsBlinking()
    {
        return ((m_BlinkSprite != null) && m_bIsBlinking);
    }

    public void OnPurchasePress(IUIObject obj)
	{
        MapSpec.PlaySfx(MapAudio.Aud_Btn);
		BuyItem ();
	}
    public void OnHelpPress(IUIObject obj)
    {
        GameConfig Cfg = GameSingleton.Instance.gameConfig;

        MapSpec.PlaySfx(MapAudio.Aud_Btn);

        // The text key comes from the item type plus one, as two digits. Item type 0 gives
        // "str_battle_bonus_01_info".
        string sIdKey = "str_battle_bonus_" + string.Format("{0:00}", (int)(m_ItemType + 1)) + "_info";
        string sInfoText = LangManager.GetInstance().GetString(sIdKey);

        // Only these three item types have placeholders; these are filled from the game config.
        // Other types show the text unchanged.
        switch (m_ItemType)
        {
            case ShopItemList.SI_CannonAmmunition:
                sInfoText = sInfoText.Replace("%CANONBALLBONUS%", Cfg.CannonBallAdd.ToString());
                sInfoText = sInfoText.Replace("%CANONBALLMAX%", Cfg.CannonBallMax.ToString());
                break;
            case ShopItemList.SI_ShootSpeed:
                sInfoText = sInfoText.Replace("%AMMUNITIONSPEEDMAX%", Cfg.AmmunitionSpeedMax.ToString());
                break;
            case ShopItemList.SI_LiveUp:
                sInfoText = sInfoText.Replace("%LIFEMAX%", Cfg.LifeMax.ToString());
                break;
        }

        // The popup stays open until OnHelpBack, which is passed here as its close callback, hides
        // it.
        GameSingleton.Instance.ShowInfoText(true, OnHelpBack, sInfoText, false);

        // set left align
        GameSingleton.Instance.infoPopup.SetTextAlignement(SpriteText.Alignment_Type.Left);
    }
    public void OnHelpBack()
    {
        GameSingleton.Instance.ShowInfoText(false, null, string.Empty, false);
    }

	/// <summary>
	/// The price is charged to the side whose turn it is. The callback fires only when
	/// SpendArmyMoney reports success, so a failed payment changes nothing here.
	/// </summary>
	public void BuyItem()
	{
		GameSingleton Instance = GameSingleton.Instance;
		ARMY_SIDE side = Instance.GetSideTurn();

		if (Instance.SpendArmyMoney(side, m_nPrice))
		{
			if (m_onShopDoneCbk != null)
			{
				m_onShopDoneCbk(m_ItemType);
			}
		}
	}
	/// <summary>
	/// The sprite id serves as the item type, as the animation index and as the base of the name
	/// key. Id 3 gives "str_battle_bonus_04_name". The animation is deferred to Update when the
	/// sprite doesn't exist yet.
	/// </summary>
	public void Setinformation (int nSpriteId, int nPrice)
	{
		m_nPrice = nPrice;
		m_ItemType = (ShopItemList)nSpriteId;
		if(m_Shopsprite != null)
		{
			m_Shopsprite.PlayAnim(nSpriteId);
		}
		else
		{
			m_nWaitingAnim = nSpriteId;
		}

		if (m_PriceValueLabel != null)
		{
			m_PriceValueLabel.Text = nPrice.ToString();
		}

		if (m_BonusLabel != null)
		{
			TranslationScript translate = m_BonusLabel.GetComponent<TranslationScript>();
			if (translate != null)
			{
				string sItem = string.Format("{0:00}", nSpriteId+1);
				translate.m_sTextID = "str_battle_bonus_" + sItem + "_name";
			}
		}
	}
	public int GetPrice()
	{
		return m_nPrice;
	}
	/// <summary>
	/// The button is enabled only when the money covers the price and the item is in stock. Money
	/// 90 against price 100 disables it even when the item is in stock. Before Start, the state is
	/// stored for Update.
	/// </summary>
	public void CheckEnable(int nMoney, bool bIsInStock)
	{
		if (m_BtnShop != null)
		{
			m_BtnShop.SetControlState(((nMoney >= m_nPrice)&&(bIsInStock))?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED);
		}
		else
		{
			m_WaitingControlState = ((nMoney >= m_nPrice)&&(bIsInStock))?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED;
			m_bIsControlWait = true;
		}
	}

	public void SetShopDoneCbk(DelegateOnShopDone fCbk)
	{
		m_onShopDoneCbk = fCbk;
	}
	/// <summary>
	/// Only item types below SI_LiveUp have per-army art. North uses the type's own animation; the
	/// other side uses the type plus SI_Count. So type 2 plays animation 2 for North and 2 +
	/// SI_Count otherwise.
	/// </summary>
	public void UpdateForArmy (ARMY_SIDE As)
	{
		if (m_ItemType < ShopItemList.SI_LiveUp)
		{
			int nAnim = (int)m_ItemType + ((As == ARMY_SIDE.AS_North)?0:((int)ShopItemList.SI_Count));
			if(m_Shopsprite != null)
			{
				m_Shopsprite.PlayAnim(nAnim);
			}
			else
			{
				m_nWaitingAnim = nAnim;
			}
		}
	}
}//-- class ----

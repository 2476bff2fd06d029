using UnityEngine;

///
/// Popup of the campaign map showing each side's gold and its bonus icons
/// (umbrella: SI_Umbrella, Indian protection: SI_IndianProtect).
/// Prefab: an ArmyGoldPopup; arrays indexed by side (0 North, 1 South):
///  GoldTextArray (SpriteText; left empty: the SpriteText children in order),
///  UmbrellaIconArray and IndianIconArray (shown while the side holds the bonus).
/// While the shop is open the popup slides by ShopOpenOffset (PopupOpenAnim).
///
public class ArmyGoldPopup : MonoBehaviour
{
	public SpriteText[] GoldTextArray;
	public PackedSprite[] UmbrellaIconArray;
	public PackedSprite[] IndianIconArray;
	public Vector3 ShopOpenOffset = Vector3.zero;

	private PopupOpenAnim m_PopupAnim = new PopupOpenAnim();
	private bool m_bIsPosInit = false;

	void Awake()
	{
		if (GoldTextArray == null || GoldTextArray.Length == 0)
		{
			GoldTextArray = gameObject.GetComponentsInChildren<SpriteText>();
		}
	}

	void Start()
	{
		InitPositions();
	}

	void Update()
	{
		Vector3 vPos = Vector3.zero;
		if (m_PopupAnim.UpdatePosition(ref vPos))
		{
			gameObject.transform.localPosition = vPos;
		}
	}

	public void SetInfos(int nSide, int nGold)
	{
		if (GoldTextArray != null && nSide >= 0 && nSide < GoldTextArray.Length && GoldTextArray[nSide] != null)
		{
			GoldTextArray[nSide].Text = nGold.ToString();
		}
		// The icons follow the bonuses held (a saved game may hold some)
		GameSingleton gameInst = GameSingleton.Instance;
		ShowIcon(UmbrellaIconArray, nSide, gameInst.GetBonusCount((ARMY_SIDE)nSide, ShopItemList.SI_Umbrella) > 0);
		ShowIcon(IndianIconArray, nSide, gameInst.GetBonusCount((ARMY_SIDE)nSide, ShopItemList.SI_IndianProtect) > 0);
	}

	public void AddBonus(int nSide, ShopItemList item)
	{
		ShowIcon(GetIconArray(item), nSide, true);
	}

	public void UseBonus(int nSide, ShopItemList item)
	{
		ShowIcon(GetIconArray(item), nSide, false);
	}

	// POPST_OPENING: the shop opens, the popup slides out of its way; POPST_CLOSING: back
	public void SetState(POPUP_ANIM_STATE st)
	{
		InitPositions();
		gameObject.transform.localPosition = m_PopupAnim.SetState(st);
	}

	private void InitPositions()
	{
		if (m_bIsPosInit)
		{
			return;
		}
		m_bIsPosInit = true;
		Vector3 vPos = gameObject.transform.localPosition;
		m_PopupAnim.SetClosePosition(vPos);
		m_PopupAnim.SetOpenPosition(vPos + ShopOpenOffset);
	}

	private PackedSprite[] GetIconArray(ShopItemList item)
	{
		switch (item)
		{
		case ShopItemList.SI_Umbrella:
			return UmbrellaIconArray;
		case ShopItemList.SI_IndianProtect:
			return IndianIconArray;
		}
		return null;
	}

	private void ShowIcon(PackedSprite[] iconArray, int nSide, bool bShow)
	{
		if (iconArray != null && nSide >= 0 && nSide < iconArray.Length && iconArray[nSide] != null)
		{
			iconArray[nSide].gameObject.SetActiveRecursively(bShow);
		}
	}
}

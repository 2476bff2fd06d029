using UnityEngine;

///
/// Popup of the campaign map showing the army under the cursor: its units and its country.
/// Prefab: an ArmyInfoPopup with SpriteText parts InfantryText, CavalryText, ArtilleryText,
/// CountryText; parts left empty are taken from the SpriteText children in that order.
///
public class ArmyInfoPopup : MonoBehaviour
{
	public SpriteText InfantryText;
	public SpriteText CavalryText;
	public SpriteText ArtilleryText;
	public SpriteText CountryText;

	void Awake()
	{
		FindTexts();
	}

	public void ShowHide(bool bShow)
	{
		gameObject.SetActiveRecursively(bShow);
	}

	public void SetInfo(ArmyInfo info, Country country)
	{
		FindTexts();
		if (info != null)
		{
			SetText(InfantryText, info.nInf.ToString());
			SetText(CavalryText, info.nCav.ToString());
			SetText(ArtilleryText, info.nArt.ToString());
		}
		if (country != null && country.m_Infos != null)
		{
			SetText(CountryText, country.m_Infos.m_sName);
		}
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(gameObject);
	}

	private void SetText(SpriteText st, string sText)
	{
		if (st != null)
		{
			st.Text = sText;
		}
	}

	// Parts the prefab leaves empty: its SpriteText children, in order
	private void FindTexts()
	{
		if (InfantryText != null && CavalryText != null && ArtilleryText != null && CountryText != null)
		{
			return;
		}
		SpriteText[] textArray = gameObject.GetComponentsInChildren<SpriteText>();
		if (InfantryText == null && textArray.Length > 0)
			InfantryText = textArray[0];
		if (CavalryText == null && textArray.Length > 1)
			CavalryText = textArray[1];
		if (ArtilleryText == null && textArray.Length > 2)
			ArtilleryText = textArray[2];
		if (CountryText == null && textArray.Length > 3)
			CountryText = textArray[3];
	}
}

using System.Collections.Generic;
using UnityEngine;

///
/// A country (state) of the campaign map: its data (m_Infos, read from Map/MapSpec) and its
/// picture on the map, tinted with the colour of the side that owns it.
///
/// The prefab (MapSpec.ArmyflagPrefab) is instantiated twice per country:
///  - m_Sprite, the country's picture at m_Infos.m_vPosition: it plays the animation named
///    m_Infos.m_sTexName (the picture, when the prefab holds it) and is tinted by side.
///    Its width / height are the clickable area (a prefab without a size gets
///    DEFAULT_WIDTH x DEFAULT_HEIGHT);
///  - the flag at m_Infos.m_vFlagPos: animation 0 the North's flag, 1 the South's,
///    shown while a side owns the country.
///
public class Country
{
	public const float DEFAULT_WIDTH = 128.0f;
	public const float DEFAULT_HEIGHT = 128.0f;

	public static Color COLORNORTH = new Color(40.0f / 255.0f, 160.0f / 255.0f, 195.0f / 255.0f, 0.8f);
	public static Color COLORSOUTH = new Color(200.0f / 255.0f, 60.0f / 255.0f, 45.0f / 255.0f, 0.5f);
	public static Color COLORNEUTRAL = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	public const float OWNED_ALPHA = 0.8f;

	public CountryInfos m_Infos;
	public PackedSprite m_Sprite;

	private PackedSprite m_FlagSprite;
	private bool m_bVisible;

	// The countries alive, to share out the points where pictures overlap
	private static List<Country> m_CountryList = new List<Country>();

	public Country(CountryInfos info, PackedSprite flagPrefab, Transform parent)
	{
		m_Infos = info;
		m_bVisible = true;
		if (flagPrefab != null)
		{
			m_Sprite = (PackedSprite)Object.Instantiate(flagPrefab);
			m_Sprite.name = "Country_" + m_Infos.m_nId;
			PlaceSprite(m_Sprite, parent, m_Infos.m_vPosition);
			if (m_Sprite.width <= 0.0f || m_Sprite.height <= 0.0f)
			{
				m_Sprite.SetSize(DEFAULT_WIDTH, DEFAULT_HEIGHT);
			}
			if (m_Infos.m_sTexName != null && m_Infos.m_sTexName != string.Empty)
			{
				m_Sprite.PlayAnim(m_Infos.m_sTexName);
			}

			m_FlagSprite = (PackedSprite)Object.Instantiate(flagPrefab);
			m_FlagSprite.name = "Flag_" + m_Infos.m_nId;
			PlaceSprite(m_FlagSprite, parent, m_Infos.m_vFlagPos);
		}

		m_CountryList.RemoveAll(IsDestroyed);
		m_CountryList.Add(this);
		UpdateCountrySide();
	}

	// Shows or hides the country's picture (and its flag, if a side owns it)
	public void ShowHide(bool bShow)
	{
		m_bVisible = bShow;
		if (m_Sprite != null)
		{
			m_Sprite.gameObject.SetActiveRecursively(bShow);
		}
		UpdateFlag();
	}

	// Tints the picture with the owner's colour and shows the owner's flag
	public void UpdateCountrySide()
	{
		if (m_Sprite != null)
		{
			switch (m_Infos.m_ArmySide)
			{
			case ARMY_SIDE.AS_North:
				m_Sprite.SetColor(new Color(COLORNORTH.r, COLORNORTH.g, COLORNORTH.b, OWNED_ALPHA));
				break;
			case ARMY_SIDE.AS_South:
				m_Sprite.SetColor(new Color(COLORSOUTH.r, COLORSOUTH.g, COLORSOUTH.b, OWNED_ALPHA));
				break;
			default:
				m_Sprite.SetColor(COLORNEUTRAL);
				break;
			}
		}
		UpdateFlag();
	}

	// vPos: a point from the lower left corner of the rectangle of width x height centred
	// on the sprite (MapSpec.GetCountryByPos). True if it lies in the picture, and no other
	// country whose picture holds it has its pivot (m_vPivot) nearer.
	public bool IsInTexture(Vector2 vPos)
	{
		if (m_Sprite == null)
		{
			return false;
		}
		Vector3 vCenter = m_Sprite.transform.localPosition;
		Vector2 vMapPos = new Vector2(vCenter.x - m_Sprite.width / 2 + vPos.x, vCenter.y - m_Sprite.height / 2 + vPos.y);
		if (!IsInPicture(vMapPos))
		{
			return false;
		}
		float fDist = (vMapPos - (Vector2)m_Infos.m_vPivot).sqrMagnitude;
		foreach (Country other in m_CountryList)
		{
			if (other == this || IsDestroyed(other))
			{
				continue;
			}
			if (other.IsInPicture(vMapPos) && (vMapPos - (Vector2)other.m_Infos.m_vPivot).sqrMagnitude < fDist)
			{
				return false;
			}
		}
		return true;
	}

	// A map position (the sprite's parent's space) inside the picture's rectangle, as the anchor places it
	private bool IsInPicture(Vector2 vMapPos)
	{
		Vector3 vOrigin = m_Sprite.transform.localPosition;
		Vector3 vBottomRight = m_Sprite.BottomRight;
		float fRight = vOrigin.x + vBottomRight.x;
		float fBottom = vOrigin.y + vBottomRight.y;
		return vMapPos.x >= fRight - m_Sprite.width && vMapPos.x <= fRight
			&& vMapPos.y >= fBottom && vMapPos.y <= fBottom + m_Sprite.height;
	}

	private void UpdateFlag()
	{
		if (m_FlagSprite == null)
		{
			return;
		}
		bool bOwned = m_Infos.m_ArmySide == ARMY_SIDE.AS_North || m_Infos.m_ArmySide == ARMY_SIDE.AS_South;
		m_FlagSprite.gameObject.SetActiveRecursively(bOwned && m_bVisible);
		if (bOwned && m_FlagSprite.CurAnimIndex != (int)m_Infos.m_ArmySide)
		{
			m_FlagSprite.PlayAnim((int)m_Infos.m_ArmySide);
		}
	}

	private static void PlaceSprite(PackedSprite sprite, Transform parent, Vector3 vPos)
	{
		Vector3 vScale = sprite.transform.localScale;
		if (parent != null)
		{
			sprite.transform.parent = parent;
		}
		sprite.transform.localScale = vScale;
		sprite.transform.localPosition = vPos;
	}

	private static bool IsDestroyed(Country country)
	{
		return country.m_Sprite == null;
	}
}

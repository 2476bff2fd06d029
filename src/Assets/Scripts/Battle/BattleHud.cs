/*
 * References to HUD objects for the cannon gauge, ammunition label and regiment icon.
 */
using System;
using UnityEngine;

[ Serializable ]
public class HudInfos
{
	public GameObject CanonJaugeObject;
	public PackedSprite CanonJaugeSprite;
	public PackedSprite RegIcon;
	public SpriteText CannonAmmunition;
	public int JaugeSize;
}

/*
 * Holds the prefabs and audio clips that the battle uses for units, horses, projectiles, effects,
 * rivers, bridges, props and the transition popup. All of them are set in the inspector.
 */
using UnityEngine;

public class BattleAssetHolder : MonoBehaviour
{
    public PackedSprite NorthInfPrefab;
    public PackedSprite SouthInfPrefab;
    public PackedSprite NorthArtPrefab;
    public PackedSprite SouthArtPrefab;
    public PackedSprite NorthCavPrefab;
    public PackedSprite SouthCavPrefab;
    public PackedSprite NorthHorsePrefab;
    public PackedSprite SouthHorsePrefab;

    //Other
    public PackedSprite BattleBullet;
    public PackedSprite BattleCannonBall;
    public PackedSprite BattleCannonBallImpact;
    public PackedSprite BattleCrater;
    public PackedSprite BattlePosition;
    public PackedSprite BattleExplosion;
    public PackedSprite LifeSquare;

    public TransitionPopup TransitionPopupPrefab;

    /// <summary>
    /// Starts as empty arrays, so an unassigned list has length zero rather than being null.
    /// </summary>
    public PackedSprite[] RiverPrefabArray = new PackedSprite[0];
    public Bridge[] BridgePrefabArray = new Bridge[0];
    public PackedSprite[] BattlePropsArray = new PackedSprite[0];

    public AudioClip[] BattleSfxArray = new AudioClip[0];
    public AudioClip[] BattleAmbArray = new AudioClip[0];

    /// <summary>
    /// Only the array references are cleared; the single prefab fields are left as they are.
    /// </summary>
    void OnDestroy()
    {
        RiverPrefabArray = null;
        BridgePrefabArray = null;
        BattlePropsArray = null;

        BattleSfxArray = null;
        BattleAmbArray = null;
    }
}

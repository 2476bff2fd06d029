using UnityEngine;

// The river of a battlefield, on the river prefab: its mask tells the water (black) from the banks.
// The battlefield places m_TextureRect, the mask's rectangle on the battlefield.
[RequireComponent (typeof (PackedSprite))]
public class River : MonoBehaviour
{
    public Rect m_TextureRect = new Rect();
    public Texture2D m_Mask;

    public bool IsInRiver(Vector2 vPos)
    {
        // Pixels are offsets from the rect's corner, one per unit with no y scaling. Without a
        // mask, or outside the rect, a point is never in the river.
        if (m_Mask != null && m_TextureRect.Contains(vPos))
        {
            int x = (int)(vPos.x - m_TextureRect.x);
            int y = (int)(vPos.y - m_TextureRect.y);
            return m_Mask.GetPixel(x, y) == Color.black;
        }
        return false;
    }

    public void Destroy()
    {
        // Only the reference is dropped. The texture itself is not destroyed here.
        m_Mask = null;
    }
}

/*
 * Marks a hiding place sprite. Init sets the sprite's depth to 200 plus its screen Y, and GetX and
 * GetY convert the centre-relative sprite offset into screen coordinates, returning 0 when there
 * is no sprite.
 */
using UnityEngine;

public class CAP_HidingPlace : MonoBehaviour
{
	private PackedSprite m_sprite;

	public int m_nEnemyCount;
	public Vector3 m_v3Offset = Vector3.zero;

	void OnDestroy()
	{
		m_sprite = null;
	}

	/// <summary>
	/// Init this hiding place
	/// </summary>
	public void Init(float fPosX, float fPosY)
	{
		m_sprite = GetComponent<PackedSprite>();
		if(m_sprite!= null)
		{
			m_sprite.offset.z = 200 + GetY();
		}
	}
	
	public float GetX()
	{
		if(m_sprite != null)
			return m_sprite.offset.x + SuperCamera.ScreenSize.width * 0.5f;
		return 0f;
	}

	public float GetY()
	{
		if(m_sprite != null)
			return m_sprite.offset.y + SuperCamera.ScreenSize.height * 0.5f;
		return 0f;
	}
}

/*
 * Builds a nine-slice frame from nine copies of a PackedSprite prefab, each frozen on frame i of
 * animation 0. Skin lays the pieces around a rectangle of m_vSize centred at m_vCenter, both read
 * from the BoxCollider in Start. It stretches the edge pieces and the centre to the rectangle,
 * then grows the collider by the corner size. SetSize stores a new size and reskins at once.
 */
using UnityEngine;
using System.Collections;


[RequireComponent(typeof(BoxCollider))]
public class PanelSkin : MonoBehaviour
{
    private ArrayList m_Sprites;
	public Camera RenderCamera = null;
	public PackedSprite spritePrefab = null;
	private Vector3 m_vSize;
	private Vector3 m_vCenter;
     
	void Start()
	{
		m_Sprites = new ArrayList(9);

		BoxCollider col = GetComponent<BoxCollider>();
		if (col == null)
		{
			Debug.LogWarning("PanelSkin : Need a Box Collider to size the skin !");
			m_vSize = new Vector3(100, 100, 1);
			m_vCenter = Vector3.zero;
		}
		else
		{
			m_vSize = col.size;
			m_vCenter = col.center;
		}

		for (int i = 0; i < 9 ; ++i)
		{
			PackedSprite sprite = Instantiate(spritePrefab) as PackedSprite;
			
			sprite.transform.parent = transform;
			sprite.transform.localPosition = Vector3.zero;
			sprite.transform.localScale = Vector3.one;
			// Plays animation 0 from frame i and pauses, so each sprite keeps the i-th piece of
			// the frame.
			sprite.PlayAnim(0,i);
			sprite.PauseAnim();
			sprite.renderCamera = RenderCamera;
			sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
			sprite.SetBleedCompensation(0.5f,0.5f);
			// Pieces stay hidden until Skin has positioned them.
			sprite.Hide(true);
			
			m_Sprites.Add(sprite);
		}

		// The first layout runs after a short delay instead of inside Start.
		Invoke("Skin", 0.01f);
	}

	private void SetSpritePos(PackedSprite sprite, Vector3 vPos)
	{
		sprite.transform.localPosition = vPos;
	}

	//not sure why we need the center offset
	public void Skin()
	{
		// Returns quietly when called before Start has created the pieces.
		if(m_Sprites==null)
			return;

		int nWidth = (int)m_vSize.x;
		// Clearing the low bit rounds the size down to an even number; for example 101 becomes
		// 100, with a half-width of 50.
		nWidth &= ~1;
		int nHeight = (int)m_vSize.y;
		nHeight &= ~1;

		float nHH = nHeight * 0.5f;
		float nHW = nWidth * 0.5f;

		//0-bottom right
		PackedSprite sprite;
		// This is the rectangle's upper-left point; for a 200 by 100 size centred at zero it is
		// (-100, 50).
		Vector3 vStartPos = new Vector3(-nHW,nHH,0) + m_vCenter;
		Vector3 vPos = vStartPos;
		sprite = m_Sprites[0] as PackedSprite;
		// Anchoring this corner at its bottom right makes it sit outside the rectangle, up and to
		// the left of the start point.
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT);
		SetSpritePos(sprite,vPos);

		//save the corner dimensions
		float nCornerSizeX = sprite.width;
		float nCornerSizeY = sprite.height;
		
		//1-bottom
		vPos.z = 1;
		sprite = m_Sprites[1] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT);
		SetSpritePos(sprite,vPos);
		sprite.SetSize(nWidth,sprite.height);

		//2-bottom-left
		sprite = m_Sprites[2] as PackedSprite;
		// x of the rectangle's right side, used by the pieces on the right column.
		float nHWPos = nHW+m_vCenter.x;
		vPos = vStartPos;
		vPos.x = nHWPos;
		vPos.z = 0;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT);
		SetSpritePos(sprite,vPos);

		//3-right
		vPos = vStartPos;
		vPos.z = 1;
		sprite = m_Sprites[3] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT);
		sprite.SetSize(sprite.width,nHeight);
		SetSpritePos(sprite,vPos);

		//4-center
		vPos.z = 2;
		sprite = m_Sprites[4] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
		sprite.SetSize(nWidth,nHeight);
		SetSpritePos(sprite,vPos);

		//5-left
		vPos = vStartPos;
		vPos.x = nHWPos;
		vPos.z = 1;
		sprite = m_Sprites[5] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
		sprite.SetSize(sprite.width,nHeight);
		SetSpritePos(sprite,vPos);

		//6-top right
		sprite = m_Sprites[6] as PackedSprite;
		// Moves the start row to the rectangle's bottom edge for the last three pieces.
		vStartPos.y = - nHH + m_vCenter.y;
		vPos = vStartPos;
		vPos.z = 0;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT);
		SetSpritePos(sprite,vPos);

		//7-top
		vPos.z = 1;
		sprite = m_Sprites[7] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
		sprite.SetSize(nWidth,sprite.height);
		SetSpritePos(sprite,vPos);

		//8-top left
		sprite = m_Sprites[8] as PackedSprite;
		vPos.x = nHWPos;
		vPos.z = 0;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
		SetSpritePos(sprite,vPos);

		foreach(PackedSprite it in m_Sprites)
			it.Hide(false);
		
		BoxCollider col = GetComponent<BoxCollider>();
		if (col != null)
		{
			// Growing from m_vSize rather than the current collider keeps repeated calls from
			// compounding; for example 200 by 100 with 16 by 16 corners gives 232 by 132.
			Vector3 vSize = m_vSize;
			vSize.x += 2 * nCornerSizeX;
			vSize.y += 2 * nCornerSizeY;
			col.size = vSize;
		}
	}

	public void Delete()
	{
		foreach(PackedSprite it in m_Sprites)
			it.Delete();
	}
	
	void OnDrawGizmos()
	{
		BoxCollider col = GetComponent<BoxCollider>();
		if (col != null)
			Gizmos.DrawWireCube (col.transform.position + col.center, col.size);
	}
	
	public void SetSize(Vector3 vSize)
	{
		m_vSize = vSize;
		Skin();
	}
	
	public Vector3 GetSize()
	{
		return m_vSize;
	}
	public Vector2 GetCornerSize()
	{
		Vector2 vSize = Vector2.zero;
		if(m_Sprites==null)
		{
			Debug.Log("#### corner null");
			return vSize;
		}
		// Corner size is read from piece 0, which Skin also uses for the collider padding.
		PackedSprite sprite = m_Sprites[0] as PackedSprite;
		vSize.x = sprite.width;
		vSize.y = sprite.height;
		Debug.Log("#### corner size "+vSize.y);
		return vSize;
	}
}

/*
 * Scrolls a sprite by moving either its lower-left pixel or the start of one UV clip in its first
 * animation. ResetAccumulatedTime, called from Start, records the starting position and zeroes the
 * timer. Each Update then sets position to start plus rate times elapsed time.
 */
using UnityEngine;

public class AnimateBkg : MonoBehaviour
{
	public Sprite m_sprite = null;	//	for bkg animation, it assumes only 1 animation
	/// <summary>
	/// Pixels per second on each axis; an axis left at zero keeps its current value, and both at
	/// zero stop all scrolling.
	/// </summary>
	public Vector2 m_v2OffsetBySecond = Vector2.zero;

	float m_fInitialOffsetX = 0f;
	float m_fInitialOffsetY = 0f;
	float m_fAccumulatedTime = 0f;

	public int m_nNumClipToAnim = -1;	// if -1, all clips; else, only 1 clip to animate

	// Use this for initialization
	void Start ()
	{
		ResetAccumulatedTime();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_sprite != null  &&  m_v2OffsetBySecond != Vector2.zero)
		{
			float fDeltaTime = Time.deltaTime;
			m_fAccumulatedTime += fDeltaTime;

			// An index that is out of range moves nothing and does not fall back to the main
			// sprite.
			if (m_nNumClipToAnim >= 0  &&  m_sprite.animations.Length > 0)
			{
				if (m_nNumClipToAnim < m_sprite.animations[0].clips.Length)
				{
					// edit the clip we need
					UVAnimation_Auto clip = m_sprite.animations[0].clips[m_nNumClipToAnim];
					if (clip != null)
					{
						float fX = m_sprite.lowerLeftPixel.x;
						float fY = m_sprite.lowerLeftPixel.y;

						if (m_v2OffsetBySecond.x != 0f)
						{
							fX = m_fInitialOffsetX + m_v2OffsetBySecond.x * m_fAccumulatedTime;
						}
						if (m_v2OffsetBySecond.y != 0f)
						{
							fY = m_fInitialOffsetY + m_v2OffsetBySecond.y * m_fAccumulatedTime;
						}
						clip.start.x = fX;
						clip.start.y = fY;
						m_sprite.animations[0].BuildUVAnim(m_sprite);
					}
				}
			}
			else
			{
				// just edit the main sprite
				float fX = m_sprite.lowerLeftPixel.x;
				float fY = m_sprite.lowerLeftPixel.y;
				
				if (m_v2OffsetBySecond.x != 0f)
				{
					fX = m_fInitialOffsetX + m_v2OffsetBySecond.x * m_fAccumulatedTime;
				}
				if (m_v2OffsetBySecond.y != 0f)
				{
					fY = m_fInitialOffsetY + m_v2OffsetBySecond.y * m_fAccumulatedTime;
				}
				
				// Positions are floored: a start x of 100 at 20 per second gives 130 after 1.5 s
				// and 131 after 1.55 s.
				m_sprite.SetLowerLeftPixel(Mathf.FloorToInt(fX), Mathf.FloorToInt(fY));
			}
		}
	}

	public void ResetAccumulatedTime()
	{
		if (m_sprite != null)
		{
			m_fInitialOffsetX = m_sprite.lowerLeftPixel.x;
			m_fInitialOffsetY = m_sprite.lowerLeftPixel.y;
		}
		m_fAccumulatedTime = 0f;
	}
}

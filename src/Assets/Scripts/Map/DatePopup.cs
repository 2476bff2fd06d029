/*
 * Shows the month and year of a game date and which side's turn it is. SetDateAnim swaps the month
 * text for a one-shot animation. Update then polls each frame and, once the animation stops, hides
 * it and shows the month again.
 */
using UnityEngine;

public class DatePopup : MonoBehaviour
{
	public SpriteText m_StMonth;
	public SpriteText m_StYear;
	public PackedSprite m_PsFlagTurn;
	public PackedSprite m_DateAnim;
	bool m_bDateAnimPlay = false;
	
	void Start ()
	{
		if (m_DateAnim != null)
		{
        	m_DateAnim.gameObject.SetActiveRecursively(false);
		}
    }
	
	void Update()
	{		
		if ( m_bDateAnimPlay && !m_DateAnim.IsAnimating() )
		{
			m_DateAnim.gameObject.SetActiveRecursively(false);
			m_StMonth.gameObject.SetActiveRecursively(true);
			m_bDateAnimPlay = false;
		}
	}
	
    void OnDestroy()
    {
        m_StMonth = null;
        m_StYear = null;
        m_PsFlagTurn = null;
    }
    
    public void SetDate(int nDate)
    {
		// Index 0 holds the month text and index 1 holds the year.
		string[] sDate = Tools.GetMonthYearTextOfDate(nDate);
        if (m_StMonth != null)
        {
            m_StMonth.Text = sDate[0];
        }
        if (m_StYear != null)
        {
            m_StYear.Text = sDate[1];
        }
    }
    
    public void SetDateAnim()
    {
		m_DateAnim.gameObject.SetActiveRecursively(true);
		m_StMonth.gameObject.SetActiveRecursively(false);
		m_DateAnim.PlayAnim(0);
		m_bDateAnimPlay = true;
	}
    
    public void SetTurn(ARMY_SIDE As)
    {
        if (m_PsFlagTurn != null)
        {
            if ( As == ARMY_SIDE.AS_North ) {
                // North plays the flag animation backwards; any other side plays it forwards.
                m_PsFlagTurn.PlayAnimInReverse(0);
            } else {
                m_PsFlagTurn.PlayAnim(0);
            }
        }
    }
}

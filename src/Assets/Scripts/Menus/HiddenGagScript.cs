/*
 * Makes a clickable hotspot. Each frame while active, it rebuilds a screen rectangle from the box
 * collider. A left click inside the rectangle plays the named animation and calls the trigger
 * callback, unless an animation is already playing.
 */
using UnityEngine;

public class HiddenGagScript : MonoBehaviour
{
    public delegate void TriggerHiddenGag();

    private BoxCollider m_box = null;
    private PackedSprite m_sprites = null;
    private bool m_bIsActive = true;
    private string m_sAnimName = "Gag";
    private TriggerHiddenGag m_triggerCbk = null;

    // Use this for initialization
    void Start()
    {
        m_box = GetComponent<BoxCollider>();
        m_sprites = GetComponent<PackedSprite>();
    }

    public void SetTriggerHiddenGag(TriggerHiddenGag cbk)
    {
        m_triggerCbk = cbk;
    }

    public bool Active
    {
        get { return m_bIsActive; }
        set { m_bIsActive = value; }
    }
    public string AnimName
    {
        get { return m_sAnimName; }
        set { m_sAnimName = value; }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_bIsActive && m_sprites != null && m_box != null)
        {
            // Converts the local position to screen coordinates by adding half the screen size.
            // Example: screen width 960, local x 100 and collider centre 0 give 580.
            float fLeft = (SuperCamera.ScreenSize.width * 0.5f) + (transform.localPosition.x + m_box.center.x);
            float fTop = (SuperCamera.ScreenSize.height * 0.5f) + (transform.localPosition.y + m_box.center.y);
            Rect BoxRect = new Rect(fLeft - (m_box.size.x * 0.5f), fTop - (m_box.size.y * 0.5f), m_box.size.x, m_box.size.y);
            if (Input.GetMouseButtonDown(0) && BoxRect.Contains(UIManager.GetMousePosition()) && !m_sprites.IsAnimating())
            {
                m_sprites.PlayAnim(m_sAnimName);
                if (m_triggerCbk != null)
                {
                    m_triggerCbk();
                }
            }
        }
    }
}//-- class --

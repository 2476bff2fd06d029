/*
 * Plays a banner transition. The banner slides in from the right, holds at the centre, then slides
 * out to the left, following the phase times in TRANSITION_TIME_ARRAY. Update does nothing, so the
 * caller drives the motion by calling UpdateInTime each frame after StartAnim. When the last phase
 * ends, the banner disables itself and IsEnable turns false. SetText resizes the collider and the
 * panel skin to the text height.
 */
using UnityEngine;

public class TransitionPopup : MonoBehaviour 
{
    /// <summary>
    /// Phase durations for slide-in, hold and slide-out. They sum to 3.0, the same as
    /// TRANSITION_TIME.
    /// </summary>
    public float[] TRANSITION_TIME_ARRAY = { 0.5f, 2.0f, 0.5f };
	public const float TRANSITION_TIME = 3.0f;

    public SpriteText m_InfoText;
    public BoxCollider m_BoxCollider;
    public PanelSkin m_PanelSkin;

    private float m_fStartTime;
    private float m_fStartX;
    private float m_fEndX;
    private bool m_bEnable = true;

    void Start()
    {
        m_fStartX = Tools.ConvertWidthToIPhoneResolution(2000.0f);
        m_fEndX = -m_fStartX;
        if (m_BoxCollider != null)
        {
            // Pushes both ends further off-screen by the collider width / 1.5. A width of 600 adds
            // 400 on each side.
            float fDelta = ((m_BoxCollider.size.x) / 1.5f);
            m_fStartX += fDelta;
            m_fEndX -= fDelta;
        }

        GameObject goucam = GameObject.Find("Main Camera");
        if (goucam != null && m_PanelSkin != null)
        {
            m_PanelSkin.RenderCamera = goucam.GetComponent<Camera>();
        }

        Vector3 pos = gameObject.transform.localPosition;
        pos.x = m_fStartX;
        gameObject.transform.localPosition = pos;
    }

    void Update()
    {
    }
    public void UpdateInTime()
    {
        if (m_bEnable)
        {
            int nPhase = 0;
            float fTimer = Time.time - m_fStartTime;
            // Subtracts whole phase durations to find the current phase. At 1.2 s: 1.2 - 0.5 =
            // 0.7, which is below 2.0, so the phase is 1 (hold) and x is 0. At 2.75 s the phase is
            // 2, a quarter in, so x = 0.25 * m_fEndX.
            while (nPhase < TRANSITION_TIME_ARRAY.Length && fTimer > TRANSITION_TIME_ARRAY[nPhase])
            {
                fTimer -= TRANSITION_TIME_ARRAY[nPhase];
                nPhase++;
            }

            if (nPhase < TRANSITION_TIME_ARRAY.Length)
            {
                float elapsedTime = fTimer / TRANSITION_TIME_ARRAY[nPhase];
                Vector3 pos = gameObject.transform.localPosition;
                switch (nPhase)
                {
                    case 0:
                        pos.x = (1 - elapsedTime) * m_fStartX;
                        break;
                    case 1:
                        pos.x = 0;
                        break;
                    case 2:
                        pos.x = elapsedTime * m_fEndX;
                        break;
                }
                gameObject.transform.localPosition = pos;

            }
            else
            {
                m_bEnable = false;
            }
        }
    }
    public bool IsEnable()
    {
        return m_bEnable;
    }
    public void SetEnable(bool bEnable)
    {
        m_bEnable = bEnable;
    }
    public void SetText(string sTxt)
    {
        if (m_InfoText != null)
        {
            m_InfoText.Text = sTxt;
            if (m_BoxCollider != null)
            {
                // Text height in units (lines × character size × vertical scale), rounded. It
                // becomes the height of both the collider and the panel.
                int nLine = Mathf.RoundToInt(m_InfoText.GetDisplayLineCount() * m_InfoText.characterSize * m_InfoText.transform.localScale.y);
                m_BoxCollider.size = new Vector3(m_BoxCollider.size.x, nLine, m_BoxCollider.size.z);
                if (m_PanelSkin != null)
                {
                    Vector3 vsize = m_PanelSkin.GetSize();
                    vsize.y = nLine;
                    m_PanelSkin.SetSize(vsize);
                    m_PanelSkin.Skin();
                }
            }
        }
    }
    public void ShowHide(bool bShow)
    {
        gameObject.SetActiveRecursively(bShow);
    }
    public void StartAnim()
    {
        m_fStartTime = Time.time;
        Vector3 pos = gameObject.transform.localPosition;
        pos.x = m_fStartX;
        gameObject.transform.localPosition = pos;
        m_bEnable = true;
        ShowHide(true);
    }
}//-- class ----

/*
 * Shows the credits roll. Start loads the Credits_UK text from Resources and colours marked lines.
 * StartScrolling then moves the text upward at PIXEL_BY_SECOND from START_Y. After it has
 * travelled SIZE_Y, scrolling stops and the end callback runs. ParseFile replaces the static
 * START_Y and SIZE_Y with values from the screen and text height.
 */
using UnityEngine;

public class CreditsScript : MonoBehaviour 
{
	public SpriteText creditsText;

	/// <summary>
	/// Static, so the values computed by ParseFile are shared by every instance.
	/// </summary>
	private static float START_Y = -400.0f;
	private static float SIZE_Y = 10000.0f;
	private static float PIXEL_BY_SECOND = 60.0f;


	private bool m_bIsScrolling = false;
	private float m_fTimer = 0.0f;
	private float m_y = 0.0f;
	private DelegateOnCreditFinished m_EndCbk = null;

	// Use this for initialization
	void Start () 
	{
		ParseFile("Credits_UK");
		StopScrolling();
	}	
	// Update is called once per frame
	void Update () 
	{
		if (m_bIsScrolling)
		{
			// The position comes from the time since StartScrolling, not from per-frame steps.
			// After 10 s the text has moved 600 units.
			float fPasseTime = (Time.time - m_fTimer);
			float posMoved = fPasseTime * PIXEL_BY_SECOND;
			float newy = START_Y + posMoved;
			if (newy != m_y)
			{
				m_y = newy;
				Vector3 pos = creditsText.gameObject.transform.position;
				pos.y = m_y;
				creditsText.gameObject.transform.position = pos;
				if (m_y >= (START_Y + SIZE_Y))
				{
					StopScrolling();
					if (m_EndCbk != null)
					{
						m_EndCbk();
					}
				}
			}
		}
	}
	void OnDestroy ()
	{
		m_EndCbk = null;
	}

	private void ParseFile (string sName)
	{
		System.String FileName = "Texts/" + sName;
		System.String pText = null;

		TextAsset txtAsset = Resources.Load(FileName) as TextAsset;
		if (txtAsset != null)
		{
			pText = txtAsset.ToString();
		}
		if (pText != null && pText != string.Empty)
		{
			// handle unicode header
			char FirstChar = pText[0];
			// Drops a leading byte-order mark so that it doesn't appear as the first character.
			if (FirstChar == 0xFEFF )
			{
				pText = pText.Substring(1);
			}
			string[] lines = pText.Split ('\n');
			string newText = string.Empty;
			// The first line and the last element of the split are never shown.
			for (int i = 1; i < lines.Length -1; ++i)
			{
				// Lines starting with '#' get the orange colour and lines starting with '%' get
				// cyan. The marker character is removed, and white is restored after the line.
				if (lines[i].Length > 0 && lines[i][0] == '#')
				{
					newText += new Color(1.0f, 0.4f, 0.1f) + lines[i].Substring(1) + Color.white + '\n';
				}
				else if (lines[i].Length > 0 && lines[i][0] == '%')
				{
					newText += new Color(0.0f, 1.0f, 1.0f) + lines[i].Substring(1) + Color.white + '\n';
				}
				else
				{
					newText += lines[i] + '\n';
				}
			}
			creditsText.Text = newText;
            // Starts the text 16 units below the bottom of the screen. SIZE_Y adds a screen height
            // to the text height so that the last line scrolls fully off the top. A 640-high
            // screen gives START_Y = -336.
            START_Y = (-(SuperCamera.ScreenSize.height  * 0.5f) - 16.0f);
			SIZE_Y = (creditsText.GetDisplayLineCount() * creditsText.characterSize * 
				creditsText.lineSpacing * creditsText.transform.localScale.y) + SuperCamera.ScreenSize.height;
			txtAsset = null;
		}
		else
		{
			Debug.LogError(FileName + " is missing !");
		}
	}
	public void StartScrolling()
	{
		m_bIsScrolling = true;
		m_fTimer = Time.time;
		ResetY();
	}
	private void ResetY()
	{
		m_y = START_Y;
	}
	public void StopScrolling()
	{
		m_bIsScrolling = false;
		ResetY();
	}
	public void SetEndDelegate(DelegateOnCreditFinished Cbk)
	{
		m_EndCbk = Cbk;
	}
}//-- class ----

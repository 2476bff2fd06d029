using UnityEngine;

public class TranslationScript : MonoBehaviour
{
	public string m_sTextID;
	
	SpriteText m_spriteText;
	
	public string TextID
	{
		get
		{
			return m_sTextID;
		}
		set
		{
			// Null or empty ids, and the id already set, are ignored and cause no refresh.
			if(string.IsNullOrEmpty(value) == false && m_sTextID != value)
			{
				m_sTextID = value;
				// Before Start has run, m_spriteText is null, so the new id only shows once Start
				// calls UpdateText.
				UpdateText();
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Retrieve Sprite text component
		m_spriteText  = this.GetComponentInChildren<SpriteText>();
		if(m_spriteText == null)
		{
			Debug.Log("## TranslationScript ## spriteText not set in " + this.name, this);
		}
		
		// Register to language changed event
		LangManager.GetInstance().AddLanguageChangedDelegate(LanguageChangeDelegate);
		
		if(string.IsNullOrEmpty(m_sTextID))
		{
			// textID is empty. It's the normal way if developper wants to set a specific text individually
		}
		else
		{
			// Check if string exists
			string sText = LangManager.GetInstance().GetString(m_sTextID); //just check if it's null - get very quickly the text
			// An empty result is treated as an unknown id. It is only logged, and the text is
			// still applied.
			if(sText == string.Empty)
			{
				Debug.Log("## TranslationScript ## Wrong textId in " + this.name, this);	
			}
		}

		// Update text content according to textId
		UpdateText();
	}
	
	// Delegate called when application language change
	void LanguageChangeDelegate()
	{
		// Update text content according to textId
		UpdateText();
	}
	
	// Update text content according to textId
	private void UpdateText()
	{
		// Get entry text
		string sText = LangManager.GetInstance().GetString(m_sTextID); 
		// A null text keeps the current content, while an empty string is still written.
		if(sText != null && m_spriteText != null)
		{
			m_spriteText.Text = sText;
			m_spriteText.pixelPerfect = true;
			m_spriteText.SetCamera();
		}
		//else text wasn't find => no update
	}	
}

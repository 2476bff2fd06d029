using UnityEngine;
using System.Collections.Generic;

// -------------------------------------
// LangManager
// Holds the string tables of the game (Resources/Lang/<CODE>.txt) and the current language.
// Table format: one "id=text" by line, "\n" in a text is a line break,
// empty lines and lines starting with '#' are skipped.
// Use: LangManager.GetInstance().GetString("str_...");
// -------------------------------------
public class LangManager
{
	// Languages shipped with the game (the first one is the default language)
	private static readonly string[] LANGUAGE_ARRAY = { "EN", "FR" };
	private const string LANG_PATH = "Lang/";

	private static LangManager s_Instance = null;

	private List<string> m_sLanguageList = new List<string>();
	private List<Dictionary<string, string>> m_TableList = new List<Dictionary<string, string>>();
	private int m_nCurrentLang = 0;
	private string m_sCurrentLang = string.Empty;
	private LanguageChangedDelegate m_LanguageChangedDlg = null;

	// -------------------------------------------
	// Singleton
	// -------------------------------------------
	public static LangManager GetInstance()
	{
		if(s_Instance == null)
		{
			s_Instance = new LangManager();
		}
		return s_Instance;
	}

	private LangManager()
	{
		for(int i = 0; i < LANGUAGE_ARRAY.Length; ++i)
		{
			Dictionary<string, string> table = LoadTable(LANGUAGE_ARRAY[i]);
			if(table != null)
			{
				m_sLanguageList.Add(LANGUAGE_ARRAY[i]);
				m_TableList.Add(table);
			}
		}

		// Default language: English (first language found)
		m_nCurrentLang = 0;
		m_sCurrentLang = (m_sLanguageList.Count > 0) ? m_sLanguageList[0] : LANGUAGE_ARRAY[0];
	}

	// -------------------------------------------
	// Number of languages available
	// -------------------------------------------
	public static int GetLanguageCount()
	{
		return GetInstance().m_sLanguageList.Count;
	}

	// -------------------------------------------
	// Index of a language ("EN", "FR"...), -1 when absent
	// -------------------------------------------
	public static int GetLanguageIndex(string sLang)
	{
		if(string.IsNullOrEmpty(sLang))
		{
			return -1;
		}
		return GetInstance().m_sLanguageList.IndexOf(sLang.ToUpper());
	}

	// -------------------------------------------
	// Current language code ("EN", "FR")
	// -------------------------------------------
	public string GetCurrentLanguageName()
	{
		return m_sCurrentLang;
	}

	// -------------------------------------------
	// Change the current language and warn the listeners
	// -------------------------------------------
	public void ChangeCurrentLanguage(string sLang)
	{
		int nIndex = GetLanguageIndex(sLang);
		if(nIndex == -1)
		{
			Debug.Log("## LangManager ## Unknown language " + sLang);
			return;
		}
		if(nIndex == m_nCurrentLang)
		{
			return;
		}

		m_nCurrentLang = nIndex;
		m_sCurrentLang = m_sLanguageList[nIndex];

		if(m_LanguageChangedDlg != null)
		{
			m_LanguageChangedDlg();
		}
	}

	public void AddLanguageChangedDelegate(LanguageChangedDelegate del)
	{
		if(del != null)
		{
			m_LanguageChangedDlg += del;
		}
	}

	// -------------------------------------------
	// Text of an id in the current language
	// null for an empty id, the id itself when the id is unknown
	// -------------------------------------------
	public string GetString(string sKey)
	{
		if(string.IsNullOrEmpty(sKey))
		{
			return null;
		}

		string sText;
		if(m_nCurrentLang < m_TableList.Count && m_TableList[m_nCurrentLang].TryGetValue(sKey, out sText))
		{
			return sText;
		}

		// Missing in the current language: use the default language
		if(m_TableList.Count > 0 && m_TableList[0].TryGetValue(sKey, out sText))
		{
			return sText;
		}

		Debug.Log("## LangManager ## Unknown text id " + sKey);
		return sKey;
	}

	// -------------------------------------------
	// Read a table from Resources/Lang/<sLang>
	// -------------------------------------------
	private static Dictionary<string, string> LoadTable(string sLang)
	{
		TextAsset txtAsset = Resources.Load(LANG_PATH + sLang) as TextAsset;
		if(txtAsset == null)
		{
			Debug.LogError("## LangManager ## Can't open Resource " + LANG_PATH + sLang + " !");
			return null;
		}

		string sFile = txtAsset.text;
		if(sFile == null)
		{
			return null;
		}
		// Unicode header
		if(sFile.Length > 0 && sFile[0] == '\uFEFF')
		{
			sFile = sFile.Substring(1);
		}

		Dictionary<string, string> table = new Dictionary<string, string>();
		string[] lines = sFile.Split('\n');
		for(int i = 0; i < lines.Length; ++i)
		{
			string sLine = lines[i].TrimEnd('\r');
			if(sLine.Trim().Length == 0 || sLine.TrimStart()[0] == '#')
			{
				continue;
			}

			int nSep = sLine.IndexOf('=');
			if(nSep <= 0)
			{
				continue;
			}

			string sId = sLine.Substring(0, nSep).Trim();
			string sText = sLine.Substring(nSep + 1).Replace("\\n", "\n");
			table[sId] = sText;
		}
		return table;
	}
}

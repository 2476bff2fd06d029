// Runs the game from its boot scene through the start program's scene building, in a folder of its own
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine and the game's singletons are shared, so tests run one at a time (parallel runs are
/// disabled above) and each Game resets the engine.
/// </summary>
public sealed class Game : IDisposable
{
	readonly StringWriter m_Log = new StringWriter();
	public readonly string Folder;

	// A save folder of its own, or the one of an earlier game (a second run of the program)
	public Game(string sFolder = null)
	{
		// Each game gets a new, unique folder unless one is passed in. Two runs share a save only
		// by passing the same folder.
		Folder = sFolder ?? Path.Combine(Path.GetTempPath(), "nvs-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Folder);
		// Both paths are set before the engine resets and boots, so the boot reads and writes this
		// folder's files.
		SaveLoad.currentFilePath = Path.Combine(Folder, "SavedData.cjc");
		PlayerPrefs.FilePath = Path.Combine(Folder, "PlayerPrefs.txt");
		UnityEngine.Engine.Reset();
		// The same random draws in every test, so no draw changes what a test's taps hit
		UnityEngine.Random.seed = 1;
		// Debug output is captured, so a test can look for exceptions in Log.
		Debug.Output = m_Log;
		Host.Start();
		// The screen texts asserted on are the English ones.
		LangManager.GetInstance().ChangeCurrentLanguage("EN");
	}

	// Runs commands, one a line; returns what they print
	public string Run(params string[] commands)
	{
		StringBuilder sb = new StringBuilder();
		// Commands run in the given order. Their printed output is joined without separators.
		foreach (string command in commands) sb.Append(Host.Run(command));
		return sb.ToString();
	}

	public string Show() { return Host.Show(); }
	public string Scene { get { return Application.loadedLevelName; } }
	public string Log { get { return m_Log.ToString(); } }

	// A folder whose save file holds a war in progress in profile 2 (index 1)
	public static string FolderWithSavedWar()
	{
		string sFolder = Path.Combine(Path.GetTempPath(), "nvs-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(sFolder);
		SaveData data = new SaveData();
		// Profile 2 sits at index 1 of the save's war array.
		data.m_MapInfoArray[1].nStartDate = 2;
		data.m_MapInfoArray[1].nDate = 9;
		data.m_MapInfoArray[1].SouthDifficulty = GameDifficulty.GDiff_Hard;
		SaveLoad.Save(data, Path.Combine(sFolder, "SavedData.cjc"));
		return sFolder;
	}

	// Through the splash, the video and the logos to the title menu, as a player goes
	public void ToTitle()
	{
		Run("wait 6", "tap 500 400", "wait 3");
		Assert.Equal("Title", Scene);
	}

	// A war in progress in the first profile: a year's start file as the test changes it, continued from the title menu
	public void ContinueWar(int nYear, Action<MapInfo> setup)
	{
		MapInfo mapInfo = GameSingleton.Instance.GetMapInfo();
		// The year's file is loaded into the current war before the setup changes it. All this
		// happens before the title menu, so Continue plays the changed war.
		mapInfo.LoadFile("Map/MapSave_" + nYear);
		// The storm over Maine, where it holds no army back
		mapInfo.nMeteoMapId = 4;
		if (setup != null) setup(mapInfo);
		ToTitle();
		Run("click PlayButton", "click ContinueButton");
		// Continue must lead straight to the map.
		Assert.Equal("Map", Scene);
	}

	// Runs frames until the screen shows a text (false when it doesn't within the time)
	public bool WaitFor(string sText, float fSeconds)
	{
		// The screen is checked every 0.25 s. For a 1 s limit it is checked at 0, 0.25, 0.5, 0.75
		// and 1 s, each check followed by a wait.
		for (float t = 0f; t <= fSeconds; t += 0.25f)
		{
			if (Show().Contains(sText)) return true;
			Run("wait 0.25");
		}
		return false;
	}

	public void Dispose()
	{
		// Output goes back to the console, so nothing logs into this game's writer once it is
		// gone.
		UnityEngine.Engine.Reset();
		Debug.Output = Console.Out;
	}
}

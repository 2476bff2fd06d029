using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class RuleTests
{
	// Only the game's save data types may come out of a save file
	[Fact]
	public void ASaveFileHoldingAnotherTypeIsRefused()
	{
		string sPath = Path.Combine(Path.GetTempPath(), "nvs-tests-" + System.Guid.NewGuid().ToString("N") + ".cjc");
		using (FileStream stream = File.Create(sPath))
		{
			// An ArrayList is a valid serialized graph, so only a type check in the loader can
			// refuse it.
			new BinaryFormatter().Serialize(stream, new ArrayList { "not a save" });
		}
		Assert.Throws<SerializationException>(() => SaveLoad.Load(sPath));
	}

	[Fact]
	public void LanguagesSwitchOnlyToTheShippedOnesAndTellTheirListeners()
	{
		using (Game game = new Game())
		{
			LangManager lang = LangManager.GetInstance();
			Assert.Null(lang.GetString(""));
			Assert.Equal("Quit", lang.GetString("str_title_btn_quit"));
			// GE is not shipped, so its index is -1. Switching to it keeps EN and tells no
			// listener; only the switch to FR counts.
			Assert.Equal(-1, LangManager.GetLanguageIndex("GE"));
			int nCalls = 0;
			lang.AddLanguageChangedDelegate(() => nCalls++);
			lang.ChangeCurrentLanguage("GE");
			Assert.Equal("EN", lang.GetCurrentLanguageName());
			lang.ChangeCurrentLanguage("FR");
			Assert.Equal("Quitter", lang.GetString("str_title_btn_quit"));
			Assert.Equal(1, nCalls);
		}
	}

	// Where two segments cross, a vertical one too, and the middle of a segment's part inside a rectangle
	[Fact]
	public void SegmentsMeetWhereTheyCrossAndARectangleWhereTheSegmentRunsThroughIt()
	{
		Vector2 inter = Vector2.zero;
		Assert.True(Tools.IsIntersection(new Vector2(0f, 0f), new Vector2(10f, 10f), new Vector2(4f, -5f), new Vector2(4f, 5f), ref inter));
		// (0,0)-(10,10) meets x = 4 at (4,4). The part of x = 5 inside the 0..10 square runs from
		// y 0 to 10, and its middle is (5,5).
		Assert.Equal(new Vector2(4f, 4f), inter);
		Assert.Equal(new Vector2(5f, 5f), Tools.ComputeCollsionPoint(new Rect(0f, 0f, 10f, 10f), new Vector2(5f, -5f), new Vector2(5f, 15f)));
	}

	// Below 1024x768 the boot scene only says so and offers to quit
	[Fact]
	public void ATooSmallScreenStopsAtTheBootWithAQuitButton()
	{
		// The screen size is shared by every test, so the finally puts 1024 back for the ones that
		// follow.
		Screen.width = 800;
		try
		{
			using (Game game = new Game())
			{
				game.Run("wait 6");
				Assert.Equal("Boot", game.Scene);
				Assert.Contains("GUI Label: Your screen is too small", game.Show());
				game.Run("click Quit");
				Assert.True(UnityEngine.Engine.QuitRequested);
			}
		}
		finally
		{
			Screen.width = 1024;
		}
	}
}

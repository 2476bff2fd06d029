/*
 * Round-trips a SaveData through SaveLoad.Save and Load in a fresh temporary folder. It sets
 * options and the third profile's map fields, checks that each comes back unchanged, and checks
 * that the untouched first profile still has nDate 0.
 */
using System.IO;
using Xunit;

public class SaveLoadTests
{
	// A profile's options and map state go to the save file and come back as they were
	[Fact]
	public void ProfileOptionsAndMapStateComeBackFromTheSaveFile()
	{
		// A new GUID folder per run keeps runs from sharing one save file; the folder is created
		// before Save writes into it.
		string sPath = Path.Combine(Path.GetTempPath(), "nvs-tests-" + System.Guid.NewGuid().ToString("N"), "SavedData.cjc");
		Directory.CreateDirectory(Path.GetDirectoryName(sPath));
		SaveData data = new SaveData();
		data.m_OptionsInfo.nSelectedProfile = 2;
		data.m_OptionsInfo.fMusicVolume = 0.25f;
		data.m_OptionsInfo.bFullScreen = false;
		MapInfo mapInfo = data.m_MapInfoArray[2];
		mapInfo.nDate = 7;
		mapInfo.nSouthGold = 1234;
		mapInfo.NorthCtrl = ControllerMode.Ctrl_IA;
		mapInfo.SetCountrySide(3, ARMY_SIDE.AS_North);

		SaveLoad.Save(data, sPath);
		SaveData loaded = SaveLoad.Load(sPath);

		Assert.Equal(2, loaded.m_OptionsInfo.nSelectedProfile);
		Assert.Equal(0.25f, loaded.m_OptionsInfo.fMusicVolume);
		Assert.False(loaded.m_OptionsInfo.bFullScreen);
		MapInfo loadedMap = loaded.m_MapInfoArray[2];
		Assert.Equal(7, loadedMap.nDate);
		Assert.Equal(1234, loadedMap.nSouthGold);
		Assert.Equal(ControllerMode.Ctrl_IA, loadedMap.NorthCtrl);
		Assert.Equal(ARMY_SIDE.AS_North, loadedMap.GetCountrySide(3));
		Assert.Equal(0, loaded.m_MapInfoArray[0].nDate);
	}
}

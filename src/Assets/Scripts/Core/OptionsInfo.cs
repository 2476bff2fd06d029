using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

[Serializable()]
public class OptionsInfo
{
	[XmlAttribute]
	public float fMusicVolume;
	[XmlAttribute]
	public float fSfxVolume;
	[XmlAttribute]
	public int nSelectedProfile;
	[XmlAttribute]
	public bool bFullScreen; // osx only
	
	// Constructor to create our objects
	public OptionsInfo()
	{
		// Defaults for fresh settings; XmlSerializer needs this parameterless constructor, and
		// attributes missing from a file keep these values.
		fMusicVolume 	= 0.5f;
		fSfxVolume		= 1.0f;
		nSelectedProfile 	= 0;
		bFullScreen		= true;
	}
	
	public OptionsInfo(SerializationInfo info, StreamingContext ctxt)
	{
		// Get the values from info and assign them to the appropriate properties
		fMusicVolume 		= (float)info.GetValue("MusicVolume",typeof(float));
		fSfxVolume 			= (float)info.GetValue("SfxVolume",typeof(float));
		// Each key must match its AddValue key exactly, including "SelectedProfil", or previously
		// saved data no longer reads back.
		nSelectedProfile 	= (int)info.GetValue("SelectedProfil",typeof(int));
		bFullScreen 		= (bool)info.GetValue("FullScreen",typeof(bool));
	}
	
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		// Add our data to the info system.	
		info.AddValue("MusicVolume", fMusicVolume);
		info.AddValue("SfxVolume", fSfxVolume);
		info.AddValue("SelectedProfil", nSelectedProfile);
		info.AddValue("FullScreen", bFullScreen);
	}
}

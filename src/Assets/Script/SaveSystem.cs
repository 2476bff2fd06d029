using UnityEngine;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

// --------------------------------------
// Class holding the save data
// --------------------------------------
[System.Serializable]
public class SaveData : ISerializable
{
	// Save data members
	public const int PROFIL_COUNT = 3;
	public MapInfo[] m_MapInfoArray;
	public AchievementInfo m_AchievementInfo;
	public OptionsInfo m_OptionsInfo;
	
	// Default constructor
	public SaveData()
	{
		// Init with default parameters
		InitData();
	}
	
	// Deserializable constructor
    public SaveData(SerializationInfo info, StreamingContext ctxt)
    {
		// If any key is missing, GetValue throws and InitData resets all three fields, so values
		// already read are discarded too.
		try 
		{
	        // Get the values from info and assign them to the appropriate properties
			m_MapInfoArray = (MapInfo[])info.GetValue("MapInfos", typeof(MapInfo[]));
			m_AchievementInfo = (AchievementInfo)info.GetValue("AchInfos", typeof(AchievementInfo));
			m_OptionsInfo = (OptionsInfo)info.GetValue("OptionInfos", typeof(OptionsInfo));
		}
		catch(SerializationException)
		{
			// A value is missing => Save file corrupt => Init with default parameters			
			InitData();
		}
    }
	
	// Init save data
	public void InitData()
	{
		// There are always exactly PROFIL_COUNT profiles, and nSelectedProfile indexes this array,
		// so it must stay below PROFIL_COUNT.
		m_MapInfoArray = new MapInfo[PROFIL_COUNT];
		for(int i = 0; i < m_MapInfoArray.Length; i++)
		{
			m_MapInfoArray[i] = new MapInfo();
		}
		
		m_AchievementInfo = new AchievementInfo();		
		m_OptionsInfo = new OptionsInfo();
	}
	
	// Serializable settings
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		// Describe values to save and assign them an id (used by deserializable constructor)
		info.AddValue("MapInfos", m_MapInfoArray);
		// These keys must match the ones read in the deserialization constructor. If one is
		// renamed, existing save files fall back to defaults.
		info.AddValue("AchInfos", m_AchievementInfo);
		info.AddValue("OptionInfos", m_OptionsInfo);
    }
	
	// Move the army of the selected profile to the given map tile and mark it as played
	// If merging is requested and another army already stands on that tile, both are merged
	// Returns the id of the other army on the tile, or -1
	public int UpdateMapArmy(ref int nArmyId, int nMapId, bool bIsMerge)
	{
		int nOtherArmyId = -1;
		int nProfile = m_OptionsInfo.nSelectedProfile;
		
		// The selected profile and nArmyId must be valid indexes. Out-of-range values throw
		// instead of returning -1.
		ArmyInfo currentArmyInfo = m_MapInfoArray[nProfile].ArmyArray[nArmyId];
		
		// A null slot skips the map update, but the merge below still runs.
		if (currentArmyInfo != null)
		{		
			//Map update
			currentArmyInfo.nMapId = nMapId;
			currentArmyInfo.bAlreadyPlay = true;
		}

		if(bIsMerge == true)
		{
			//Manage Merge
			nOtherArmyId = m_MapInfoArray[nProfile].GetOtherArmyOnMapId(nMapId, nArmyId);
			if(nOtherArmyId != -1) //There are already another army on the map
			{
				// nArmyId is passed by ref, so the caller gets whatever id MergeArmy leaves in it.
				m_MapInfoArray[nProfile].MergeArmy(ref nArmyId, nOtherArmyId);
				
				return nOtherArmyId;
			}
		}
		
		// Here the value is -1, either because no merge was asked for or because no other army is
		// on the tile.
		return nOtherArmyId;		
	}
	
	// Set the side whose turn it is and reset the played flag of its armies
	public void SetTurnSide(ARMY_SIDE As)
	{
		int nProfileId = m_OptionsInfo.nSelectedProfile;
		m_MapInfoArray[nProfileId].nSideTurn = As;
		
		for(int nArmyId = 0; nArmyId < m_MapInfoArray[nProfileId].ArmyArray.Length; nArmyId++)
		{
			// Every ArmyArray slot of the selected profile must be non-null here.
			if(m_MapInfoArray[nProfileId].ArmyArray[nArmyId].nSide == As)
			{
				m_MapInfoArray[nProfileId].ArmyArray[nArmyId].bAlreadyPlay = false;
			}
		}
	}
}

// --------------------------------------
// Load/Save utility
// --------------------------------------
public class SaveLoad
{
	// Save file name
	public static string currentFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Tallaria/NorthVsSouth" + "/SavedData.cjc";
	// --------------------------------------
	// Save current data to current file
	// --------------------------------------
	public static void Save(SaveData data)
	{
		Save(data, currentFilePath);
	}
	
	// --------------------------------------
	// Save current data to specified file
	// --------------------------------------
	public static void Save(SaveData data, string filePath)
	{
		// CreateFolder always creates the default save folder. A filePath in any other directory
		// needs that directory to exist already.
		if(File.Exists(filePath) == false)
		{
			CreateFolder();
		}
		
		// Open a stream to create a FileStream to hold serialized data
		Stream stream = File.Open(filePath, FileMode.Create);
		
		// Create a BinaryFormatter and serialize the PayerData into that FileStream
		BinaryFormatter bf = new BinaryFormatter();		
		bf.Binder = new VersionDeserializationBinder();
		bf.Serialize(stream, data);
		stream.Close();
	}
	
	
	// --------------------------------------
	// Load data from current file
	// --------------------------------------
	public static SaveData Load()
	{
		return Load(currentFilePath);
	}

	// --------------------------------------
	// Load data from specified file
	// --------------------------------------
	public static SaveData Load(string filePath)
	{
		// A missing file returns defaults. Deserialization exceptions are not caught here and
		// reach the caller.
		SaveData saveData = new SaveData();
		
		if(File.Exists(filePath) == true)
		{
			// Open a stream to use for deserialize the saved data
			Stream stream = File.Open(filePath, FileMode.Open);
			// The finally block closes the file even when Deserialize throws, so a failed load
			// does not keep it open.
			try
			{
				// Deserialize from the FileStrean as a PayerData object
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new VersionDeserializationBinder();
				saveData = (SaveData)bf.Deserialize(stream);
			}
			finally
			{
				stream.Close();
			}
		}
		
		return saveData;
	}
	
	// Create the save folder in the user's application data
	private static void CreateFolder()
	{
		string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		// These folder names must match the ones in currentFilePath.
		dataPath +=  "/Tallaria";
		
		if(Directory.Exists(dataPath) == false)
		{
			Directory.CreateDirectory(dataPath);
		}
		
		dataPath += "/NorthVsSouth";
		if(Directory.Exists(dataPath) == false)
		{
			Directory.CreateDirectory(dataPath);
		}
	}
	
	/// <summary>
	/// The default UTF8Encoding replaces invalid byte sequences with replacement characters instead
	/// of throwing.
	/// </summary>
	public static string UTF8ByteArrayToString(byte[] characters)
    {      
        UTF8Encoding encoding = new UTF8Encoding();      
        string constructedString = encoding.GetString(characters);      
        return (constructedString);  
    } 
	
	/// <summary>
	/// A null string makes GetBytes throw ArgumentNullException.
	/// </summary>
	public static byte[] StringToUTF8ByteArray(string pXmlString)      
    {      
        UTF8Encoding encoding = new UTF8Encoding();      
        byte[] byteArray = encoding.GetBytes(pXmlString);      
        return byteArray;  
    }
}
/// <summary>
/// Resolves saved type names against the running assembly and rejects any type outside
/// IsAllowedType, which aborts the whole deserialization.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder 
{ 
    public VersionDeserializationBinder()
    {
    }
    
    public override Type BindToType( string assemblyName, string typeName )
    { 
        if (!String.IsNullOrEmpty(assemblyName) && !String.IsNullOrEmpty(typeName)) 
        { 
            Type typeToDeserialize = null; 
            string sOriginalAssemblyName = assemblyName;

            // The assembly name stored in the file is replaced, so game types resolve even when it
            // differs from the current assembly's full name.
            assemblyName = Assembly.GetExecutingAssembly().FullName; 
            
            // The following line of code returns the type. 
            typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName)); 

            // Types of other assemblies (collections, primitives...) keep their own assembly
            if (typeToDeserialize == null)
            {
                // Types not found in the game assembly, such as framework collections, are looked
                // up in the assembly recorded in the file.
                typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, sOriginalAssemblyName));
            }

            // Only save data types may be read back from the file
            if (typeToDeserialize == null || !IsAllowedType(typeToDeserialize))
            {
                // Load does not catch this, so the exception propagates to Load's caller.
                throw new SerializationException("Unexpected type in save data: " + typeName);
            }

            return typeToDeserialize; 
        } 

        // Returning null makes the formatter fall back to its own type lookup.
        return null; 
    }

    // Game data types, Unity value types, primitives and generic collections of those
    private static bool IsAllowedType(Type type)
    {
        if (type.IsArray)
        {
            // Arrays are judged by their element type, so MapInfo[] passes when MapInfo does, and
            // nested arrays recurse.
            return IsAllowedType(type.GetElementType());
        }

        if (type.IsGenericType)
        {
            Type definition = type.GetGenericTypeDefinition();
            // Only generic definitions from the game assembly or System.Collections.Generic in the
            // core library pass, e.g. List<int>. Every type argument must pass as well.
            bool bKnownDefinition = definition.Assembly == Assembly.GetExecutingAssembly()
                || (definition.Assembly == typeof(object).Assembly && definition.Namespace == "System.Collections.Generic");
            if (!bKnownDefinition)
            {
                return false;
            }

            foreach (Type argument in type.GetGenericArguments())
            {
                if (!IsAllowedType(argument))
                {
                    return false;
                }
            }
            return true;
        }

        // Every type in the game assembly and in the UnityEngine assembly that holds Vector3 is
        // accepted.
        if (type.Assembly == Assembly.GetExecutingAssembly() || type.Assembly == typeof(Vector3).Assembly)
        {
            return true;
        }

        // Other framework types pass only if they are primitives, enums or one of these listed
        // types.
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
            || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid);
    }
}

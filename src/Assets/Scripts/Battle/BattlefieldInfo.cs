/*
 * Describes one battlefield: its background name, props list and river ids, bridge ids and placed
 * props. It can also fill itself from an XML file. loadFromFile gets the text through
 * Tools.LoadTextFile, then scans the elements: SCENE sets the background and river, BRIDGE appends
 * its ID entries, and PROPS_LIST appends PROP entries with an id and a position.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class BattlefieldInfo
{
	public string		sBkgName;
	public int			nPropsListId;
	public int			nRiverId;
	public int[]		nBridgeArrayId;
	public PropsMap[]	PropsArray;
	
	static private Dictionary<string, int> m_UnitSpriteDic=null;

	/// <summary>
	/// loadFromFile reads the current length of PropsArray and nBridgeArrayId, so both must be
	/// non-null before loading. This constructor leaves PropsArray unset and stores whatever bridge
	/// array it is given; the parameterless constructor starts both as empty arrays.
	/// </summary>
	public BattlefieldInfo(string sBkg, int pList, int river, int[] bridgeArray)
	{
		sBkgName = sBkg;
		nPropsListId = pList;
		nRiverId = river;
		nBridgeArrayId = bridgeArray;
	}
	
	public BattlefieldInfo()
	{
		sBkgName = String.Empty;
		nPropsListId = -1;
		nRiverId = -1;	
		nBridgeArrayId = new int[0];
		PropsArray = new PropsMap[0];
	}
	
	
	public void Destroy()
	{
		PropsArray = null;
		nBridgeArrayId = null;
	}
	
	public bool loadFromFile(string sFileName)
	{
		bool bIsResourcePath = true;
		string sFileData = Tools.LoadTextFile(sFileName, ".xml", ref bIsResourcePath);
		
		if (sFileData != String.Empty)
		{
			StringReader reader = new StringReader(sFileData);
			// When the text came from a resource path, its first character is consumed before the
			// XML reader starts.
			if (bIsResourcePath)
				reader.Read();
			System.Xml.XmlReader xmlr = XmlReader.Create(reader);
			while (xmlr.Read())
			{
				if (xmlr.NodeType == XmlNodeType.Element) // Element
				{
					switch (xmlr.Name.ToUpper())
					{		
					// Scene properties
					case "SCENE":
						sBkgName = xmlr.GetAttribute("sBkgName");
						// Int32.Parse throws on a missing or non-numeric attribute, and nothing
						// here catches it, so the exception leaves loadFromFile.
						nRiverId = Int32.Parse(xmlr.GetAttribute("nRiverId"));
						break;	
						
					// Bridge positions
					case "BRIDGE":
						// The scan stops at any end element, not only the closing BRIDGE tag, so
						// ID entries must be self-closing or the block ends early.
						while (xmlr.Read() && xmlr.NodeType != XmlNodeType.EndElement && xmlr.Name.ToUpper() != "BRIDGE")
						{
							if ((xmlr.NodeType == XmlNodeType.Element) && (xmlr.Name.ToUpper() == "ID"))
							{
								int nId = Int32.Parse(xmlr.GetAttribute("nId"));
								
								int nBridgeItem = nBridgeArrayId.Length;
								// Each ID grows the array by one, so two IDs take the length from
								// 0 to 1 to 2 after any ids already present.
								Array.Resize(ref nBridgeArrayId, nBridgeItem+1);
								nBridgeArrayId[nBridgeItem] = nId;
							}
						}
						break;	
					
						
					// Buildings and props
					case "PROPS_LIST":
						while (xmlr.Read () && xmlr.NodeType != XmlNodeType.EndElement && xmlr.Name.ToUpper() != "PROPS_LIST")
						{
							if ((xmlr.NodeType == XmlNodeType.Element) && (xmlr.Name.ToUpper() == "PROP"))
							{
								PropsMap prop = new PropsMap();
								prop.nPropId = Int32.Parse (xmlr.GetAttribute("nId"));
								// nX and nY are parsed as integers and stored in the float
								// position fields.
								prop.vPos.x = Int32.Parse (xmlr.GetAttribute("nX"));
								prop.vPos.y = Int32.Parse (xmlr.GetAttribute("nY"));
								
								int nPropSize = PropsArray.Length;
								Array.Resize(ref PropsArray, nPropSize+1);
								PropsArray[nPropSize] = prop;
							}
						}
						break;
					}
				}
			}
			reader = null;
			return true;
		}
		// False is returned only when the loaded text is empty. A successful load appends to the
		// existing arrays, so loading twice duplicates the bridges and props.
		return false;
	}


}

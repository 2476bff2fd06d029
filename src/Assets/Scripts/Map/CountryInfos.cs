/*
 * Holds one map country's data loaded from XML: name, id, texture, terrain percentages, rail data,
 * screen positions and neighbour ids. ReadFromXml fills it from a reader positioned on the
 * country's element and leaves the reader on that element's closing tag, so countries can be read
 * one after another. PrintDebug only logs what was read.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;

public class CountryInfos
{
	public string m_sName;
	public int m_nId;
	public int[] m_nNeighbourgArray;
	public float m_fRailWayTime;
	public float m_fPlainPercent;
	public float m_fCanyonPercent;
	public float m_fRiverPercent;
	public string m_sTexName;
	public Vector3 m_vPosition;
	public Vector3 m_vPivot;
	public Vector3 m_vFlagPos;
	public Vector2 m_vRailStation;
	public ARMY_SIDE m_ArmySide = ARMY_SIDE.AS_Neutral;
	
	public CountryInfos()
	{	
	}
	
	/// <summary>
	/// Attributes are read before any child search because they belong to the element the reader is
	/// on. nId, fRailWayTime and nghCount are parsed directly and must be present; the other
	/// attributes default to 0.
	/// </summary>
	public void ReadFromXml(ref XmlReader xr)
	{	
		m_sName = xr.GetAttribute( "sName" );
		m_sTexName = xr.GetAttribute( "sTexName" );
		m_nId = int.Parse( xr.GetAttribute( "nId" ) );
		m_fRailWayTime = float.Parse(  xr.GetAttribute( "fRailWayTime" ), System.Globalization.CultureInfo.InvariantCulture  );
		m_fPlainPercent = Tools.GetXmlFloatAttribute( ref xr, "fPlainPercent", 0);
		m_fCanyonPercent = Tools.GetXmlFloatAttribute( ref xr, "fCanyonPercent", 0);
		m_fRiverPercent = Tools.GetXmlFloatAttribute( ref xr, "fRiverPercent", 0);
		m_vRailStation.x = Tools.GetXmlIntAttribute( ref xr, "RailStationX", 0);
		m_vRailStation.y = Tools.GetXmlIntAttribute( ref xr, "RailStationY", 0);
		int nNghCount = int.Parse( xr.GetAttribute( "nghCount" ) );	
		
		if ( Tools.FindStartElement("M_VPOSITION",ref xr) ) {
			m_vPosition = Tools.ReadVector3FromXml(ref xr);
		}
		if ( Tools.FindStartElement("M_VPIVOT",ref xr) ) {			
			m_vPivot = Tools.ReadVector3FromXml(ref xr);
		}
		if ( Tools.FindStartElement("M_VFLAG",ref xr) ) {		
			m_vFlagPos = Tools.ReadVector3FromXml(ref xr);
		}
		// The conversion runs even when an element was not found, in which case it converts the
		// default zero vector.
		m_vPosition = Tools.ConvertToIPhoneResolution(m_vPosition);
		m_vPivot = Tools.ConvertToIPhoneResolution(m_vPivot);
		m_vFlagPos = Tools.ConvertToIPhoneResolution(m_vFlagPos);
		
		if ( Tools.FindStartElement( "NEIGHBOURG_ARRAY", ref xr ) ) 
		{
			// The array is sized from nghCount. If fewer NGH elements follow, the loop logs an
			// error and stops, and the remaining entries stay 0.
			m_nNeighbourgArray = new int[nNghCount];
			for ( int n=0;n<nNghCount;n++ ) 
			{
				if ( !Tools.FindStartElement( "NGH", ref xr ) ) {
					Debug.LogError("Error in XML File, can't find expected NGH");
					break;
				}
				m_nNeighbourgArray[n] = int.Parse( xr.GetAttribute( "nId" ) );
			}
		}
		// Skips forward to the COUNTRY end tag, matched case-insensitively, so the next read
		// starts after this country.
		while ( xr.Read() ) {
			if ( xr.Name.ToUpper()=="COUNTRY" && xr.NodeType==XmlNodeType.EndElement) {
				break;
			}
		}
	}
	
	public void PrintDebug()
	{
		Debug.Log("##################### Country : " +  m_sName + " ####################");
		Debug.Log("### nId : " + m_nId + " fRailwayTime : " + m_fRailWayTime);
		Debug.Log("### nNeighbourgArray : " + m_nNeighbourgArray.Length );
		for ( int n=0;n<m_nNeighbourgArray.Length;n++ ) 
		{
			Debug.Log("### nNeighbourgArray " + n + " : " + m_nNeighbourgArray[n]);
		}
	}
}

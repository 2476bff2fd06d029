/*
 * Records the instance IDs of every loaded Unity object as a snapshot. A later comparison writes a
 * numbered text file listing each loaded object whose ID is not in that snapshot. The snapshot
 * must be taken first, or every object is listed as new.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class MemoryTracker
{
	public static List<int> m_IDlist = new List<int>();
	/// <summary>
	/// Counts the files written, giving names MemStats_00.txt, MemStats_01.txt and so on.
	/// </summary>
	private static int FileNumber = 0;
	
	public static void SnapshotReferenceMemoryState()
	{
		Object[]	SpriteObj = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
		
		m_IDlist.Clear();
		foreach (UnityEngine.Object o in SpriteObj)
            m_IDlist.Add(o.GetInstanceID());
	}
	
	public static void CompareMemoryStateToSnapshot()
	{
		StreamWriter data = File.CreateText("MemStats_" + string.Format("{0:00}", FileNumber) + ".txt");
		FileNumber++;
		data.WriteLine("##################################################################");
		// This header line prints the size of the stored snapshot, not the number of new objects.
		data.WriteLine("Added " + m_IDlist.Count + " objects InstanceID");
		data.WriteLine("##################################################################");
		
		data.WriteLine("MemoryDump :");

		UnityEngine.Object[] SpriteObj = Resources.FindObjectsOfTypeAll(typeof(Object));
		
		data.WriteLine("New objects in memory :");
		foreach (UnityEngine.Object o in SpriteObj)
			if	(m_IDlist.Contains(o.GetInstanceID()) == false)
			data.WriteLine(" - " + o.GetType().ToString() + " [" + o.GetInstanceID() + "] --> " + o.name);
		data.Close();
	}
}

// Stand-in for the spline controller (a Unity-wiki style spline follower), written for this
// project: a plain replacement that lets the game's code run. Own code, written from the callers.
// The spline passes through its nodes: the transforms in `nodes` when set, otherwise the
// children of SplineRoot (or of this object) in child order. Time 0 is the first node, 1 the
// last, every segment taking the same share of time; Catmull-Rom between the nodes.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SplineController : MonoBehaviour
{
	public GameObject SplineRoot;
	public Transform[] nodes = new Transform[0];

	[NonSerialized] private Vector3[] m_Points;

	// Reads the nodes' positions.
	public void Init()
	{
		List<Vector3> points = new List<Vector3>();
		if (nodes != null && nodes.Length > 0)
		{
			for (int i = 0; i < nodes.Length; i++)
				if (nodes[i] != null)
					points.Add(nodes[i].position);
		}
		else
		{
			Transform root = (SplineRoot != null) ? SplineRoot.transform : transform;
			for (int i = 0; i < root.childCount; i++)
				points.Add(root.GetChild(i).position);
		}
		m_Points = points.ToArray();
	}

	public int NodeCount
	{
		get
		{
			if (m_Points == null)
				Init();
			return m_Points.Length;
		}
	}

	public Vector3 GetPositionAtTime(float t)
	{
		if (m_Points == null)
			Init();
		int count = m_Points.Length;
		if (count == 0)
			return transform.position;
		if (count == 1)
			return m_Points[0];
		t = Math.Max(0f, Math.Min(1f, t));
		float f = t * (count - 1);
		int seg = Math.Min(count - 2, (int)Math.Floor(f));
		float u = f - seg;
		Vector3 p0 = m_Points[Math.Max(0, seg - 1)];
		Vector3 p1 = m_Points[seg];
		Vector3 p2 = m_Points[seg + 1];
		Vector3 p3 = m_Points[Math.Min(count - 1, seg + 2)];
		return CatmullRom(p0, p1, p2, p3, u);
	}

	private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
	{
		float u2 = u * u;
		float u3 = u2 * u;
		return 0.5f * ((2f * p1)
			+ (p2 - p0) * u
			+ (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2
			+ (3f * p1 - p0 - 3f * p2 + p3) * u3);
	}
}

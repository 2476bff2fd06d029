/*
 * Singleton component that compares the current screen size with a 1024x768 reference to get a
 * per-axis scale, then applies that scale to the objects it instantiates. GetInstance creates a
 * new GameObject carrying the component on first use. Awake keeps that object alive across scene
 * loads and computes the scale, and OnLevelWasLoaded recomputes it after each load. Instantiate2D
 * clones an object and multiplies its local scale by the stored factor.
 */
using System;
using UnityEngine;

public class Context2D : MonoBehaviour
{
	public Vector2 v2Reference = new Vector2(1024, 768);
	public Vector3 v3Scale = Vector3.one;

	/// <summary>
	/// Assigned only in GetInstance; Awake does not set it.
	/// </summary>
	private static Context2D instance = null;

	public static Context2D GetInstance()
	{
		if (instance == null) 
		{
			GameObject go = new GameObject("Context2D");
			instance = go.AddComponent<Context2D>();
		}

		return instance;
	}

	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		// Both operands are floats, so this is not integer division: a 2048x1536 screen gives (2,
		// 2, 1), and z stays 1 so depth is never scaled.
		v3Scale.x = Screen.width / v2Reference.x;
		v3Scale.y = Screen.height / v2Reference.y;
		v3Scale.z = 1;
	}

	private void OnLevelWasLoaded(int nLevel)
	{
		v3Scale.x = Screen.width / v2Reference.x;
		v3Scale.y = Screen.height / v2Reference.y;
		v3Scale.z = 1;
	}

	public UnityEngine.Object Instantiate2D(UnityEngine.Object original)
	{
		UnityEngine.Object obj = Instantiate(original);

		// Only a cloned GameObject or Component has a transform to scale; any other Object is
		// returned unchanged.
		if (obj is GameObject) 
		{
			Transform t = (obj as GameObject).transform;
			// Vector3.Scale multiplies each axis separately, so a prefab with localScale (0.5,
			// 0.5, 1) on a 2048x1536 screen ends up at (1, 1, 1).
			t.localScale = Vector3.Scale(t.localScale, v3Scale);
		} else if (obj is Component) 
		{
			Transform t = (obj as Component).transform;
			t.localScale = Vector3.Scale(t.localScale, v3Scale);
		}

		return obj;
	}

	public UnityEngine.Object Instantiate2D(UnityEngine.Object original, Vector3 position, Quaternion rotation)
	{
		UnityEngine.Object obj = Instantiate(original, position, rotation);
		
		if (obj is GameObject) 
		{
			Transform t = (obj as GameObject).transform;
			t.localScale = Vector3.Scale(t.localScale, v3Scale);
		} else if (obj is Component) 
		{
			Transform t = (obj as Component).transform;
			t.localScale = Vector3.Scale(t.localScale, v3Scale);
		}

		return obj;
	}
}

// Stand-in for the Unity engine (UnityEngine): the player loop that Unity runs, and the host's hooks.
// A plain replacement written for this project so the scripts run outside Unity; not Unity's code.
// The start program uses the public members of Engine: scene builders, prefab building, frame steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static List<GameObject> s_Objects = new List<GameObject>();
		static List<Object> s_ToDestroy = new List<Object>();
		static Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
		static string s_PendingLevel;
		internal static int s_nAssetMode, s_nLoading;
		static List<MonoBehaviour> s_AwakeLater = new List<MonoBehaviour>();

		// Name of the scene loaded last
		public static string LoadedLevelName { get; private set; }
		public static int LoadedLevel { get; private set; }
		// How many scenes were loaded since the start
		public static int LevelLoads { get; private set; }
		// Set by Application.Quit
		public static bool QuitRequested { get; internal set; }
		// Time a frame lasts when the host steps frames
		public const float FRAME_TIME = 1f / 30f;

		// The host registers how each scene's objects are built, as the scene file would hold them
		public static void RegisterScene(string name, Action builder) { s_SceneBuilders[name] = builder; }
		public static bool HasScene(string name) { return s_SceneBuilders.ContainsKey(name); }

		// Objects created inside this scope are assets (prefabs): not in the scene, no messages
		public static IDisposable BuildingAssets() { s_nAssetMode++; return new Scope(() => s_nAssetMode--); }

		class Scope : IDisposable
		{
			Action m_End;
			public Scope(Action end) { m_End = end; }
			public void Dispose() { if (m_End != null) m_End(); m_End = null; }
		}

		// Loads a scene now (the engine's first scene, or a level asked for by LoadLevel)
		public static void LoadLevelNow(string name)
		{
			Action builder;
			if (!s_SceneBuilders.TryGetValue(name, out builder))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: the start program has no such scene");
				return;
			}
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_bIsAsset && !go.transform.root.gameObject.m_bKeepOnLoad) Destroy(go);
			FlushDestroy();
			LoadedLevelName = name;
			LevelLoads++;
			LoadedLevel = new List<string>(s_SceneBuilders.Keys).IndexOf(name);
			s_nLoading++;
			try { builder(); }
			finally { s_nLoading--; }
			// As Unity does after a scene's objects are read: Awake, then OnLevelWasLoaded
			AwakePending();
			foreach (GameObject go in s_Objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components.ToArray())
						if (c is MonoBehaviour && !c.m_bDestroyed) Call((MonoBehaviour)c, "OnLevelWasLoaded", LoadedLevel);
		}

		internal static void RequestLevel(string name) { s_PendingLevel = name; }

		// Runs one frame: Update (with Start first), coroutines, Invoke, OnGUI, then pending destroys and level loads
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			AwakePending();
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_bDestroyed || go.m_bIsAsset || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_bDestroyed && go.activeInHierarchy) c.EngineUpdate();
			}
			// As Unity's GUI events: a pressed GUI button acts in the input pass, then the repaint pass draws what follows
			for (int nPass = GUI.PressPending ? 2 : 1; nPass > 0; nPass--)
			{
				GUI.BeginFrame();
				foreach (GameObject go in s_Objects.ToArray())
				{
					if (go.m_bDestroyed || go.m_bIsAsset || !go.activeInHierarchy) continue;
					foreach (Component c in go.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.m_bDestroyed && mb.enabled && mb.m_bStarted) Call(mb, "OnGUI");
					}
				}
				GUI.EndFrame();
			}
			FlushDestroy();
			Input.EndFrame();
			if (s_PendingLevel != null)
			{
				string sLevel = s_PendingLevel;
				s_PendingLevel = null;
				LoadLevelNow(sLevel);
			}
		}

		// Every live object of the scene (the ones kept on load included), in creation order
		public static List<GameObject> SceneObjects()
		{
			return s_Objects.FindAll(go => !go.m_bDestroyed && !go.m_bIsAsset);
		}

		// Forgets every object and the time (tests start from nothing)
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray()) Destroy(go);
			FlushDestroy();
			s_Objects.Clear();
			s_AwakeLater.Clear();
			s_PendingLevel = null;
			QuitRequested = false;
			LoadedLevelName = null;
			Time.Reset();
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static Type FindType(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			foreach (object attr in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type req = ((RequireComponent)attr).m_Type;
				if (go.GetComponent(req) == null) AddComponent(go, req);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !go.m_bIsAsset) WakeOrDefer(mb);
			return c;
		}

		static void WakeOrDefer(MonoBehaviour mb)
		{
			if (s_nLoading > 0 || !mb.gameObject.activeInHierarchy) s_AwakeLater.Add(mb);
			else Awake(mb);
		}

		static void Awake(MonoBehaviour mb)
		{
			if (mb.m_bAwoken || mb.m_bDestroyed) return;
			mb.m_bAwoken = true;
			Call(mb, "Awake");
			if (!mb.m_bDestroyed && mb.gameObject.activeInHierarchy && mb.enabled)
			{
				mb.m_bEnabledCalled = true;
				Call(mb, "OnEnable");
			}
		}

		static void AwakePending()
		{
			foreach (MonoBehaviour mb in s_AwakeLater.ToArray())
			{
				if (mb.m_bDestroyed || mb.gameObject.activeInHierarchy)
				{
					s_AwakeLater.Remove(mb);
					Awake(mb);
				}
			}
		}

		// After a change of active state: Awake the ones not yet awake, OnEnable / OnDisable
		internal static void NotifyActive(GameObject go, bool bWasActive)
		{
			bool bNow = go.activeInHierarchy;
			if (bNow == bWasActive || go.m_bIsAsset) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_bDestroyed) continue;
				if (bNow && !mb.m_bAwoken && s_nLoading == 0)
				{
					s_AwakeLater.Remove(mb);
					Awake(mb);
				}
				else if (bNow && mb.m_bAwoken && !mb.m_bEnabledCalled && mb.enabled)
				{
					mb.m_bEnabledCalled = true;
					Call(mb, "OnEnable");
				}
				else if (!bNow && mb.m_bEnabledCalled)
				{
					mb.m_bEnabledCalled = false;
					Call(mb, "OnDisable");
				}
			}
		}

		internal static void CollectHierarchy(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.m_Children) CollectHierarchy(t.gameObject, list);
		}
		internal static List<GameObject> Hierarchy(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			CollectHierarchy(go, list);
			return list;
		}

		internal static List<Object> FindObjects(Type type, bool bActiveOnly)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_bDestroyed || go.m_bIsAsset || (bActiveOnly && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_Components)
					if (!c.m_bDestroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list;
		}

		// Calls a script's message method by name, whatever its access; returns what it returned
		internal static object Call(MonoBehaviour mb, string method, params object[] args)
		{
			MethodInfo mi = FindMethod(mb.GetType(), method, args.Length);
			if (mi == null && args.Length > 0) { mi = FindMethod(mb.GetType(), method, 0); args = new object[0]; }
			if (mi == null) return null;
			try
			{
				return mi.Invoke(mb, mi.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
				return null;
			}
		}

		static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static MethodInfo FindMethod(Type type, string name, int nArgs)
		{
			string key = type.FullName + ":" + name + ":" + nArgs;
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == nArgs) { found = mi; break; }
			s_Methods[key] = found;
			return found;
		}

		internal static bool SendMessage(GameObject go, string method, object value)
		{
			bool bFound = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_bDestroyed) continue;
				if (FindMethod(mb.GetType(), method, 1) != null || FindMethod(mb.GetType(), method, 0) != null)
				{
					bFound = true;
					Call(mb, method, value);
				}
			}
			return bFound;
		}

		// Destroy is done at the end of the frame, as Unity does
		internal static void Destroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_bDestroyed) return;
			if (!s_ToDestroy.Contains(obj)) s_ToDestroy.Add(obj);
		}

		public static void FlushDestroy()
		{
			while (s_ToDestroy.Count > 0)
			{
				Object obj = s_ToDestroy[0];
				s_ToDestroy.RemoveAt(0);
				if (obj is GameObject) DestroyGameObject((GameObject)obj);
				else if (obj is Component) DestroyComponent((Component)obj);
				else obj.m_bDestroyed = true;
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_bDestroyed) return;
			foreach (Transform child in go.transform.m_Children.ToArray()) DestroyGameObject(child.gameObject);
			foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
			go.m_bDestroyed = true;
			go.transform.SetParentKeepLocal(null);
			s_Objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_bDestroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.m_bAwoken)
			{
				if (mb.m_bEnabledCalled) Call(mb, "OnDisable");
				Call(mb, "OnDestroy");
			}
			c.m_bDestroyed = true;
			if (mb != null) mb.m_Coroutines.Clear();
			c.gameObject.m_Components.Remove(c);
		}

		// Instantiate: clones the hierarchy; each component is made anew and gets the original's serialised
		// fields (public or [SerializeField], not [NonSerialized]), deep-copied; references to objects of the
		// cloned hierarchy point at the clones, as Unity does
		internal static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<MonoBehaviour> created = new List<MonoBehaviour>();
			GameObject root = CloneObject(srcRoot, null, map, created);
			root.name = srcRoot.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Value is Component && !(pair.Value is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			foreach (MonoBehaviour mb in created) if (!root.m_bIsAsset) WakeOrDefer(mb);
			return map[original];
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<MonoBehaviour> created)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.m_bActive = src.m_bActive;
			go.transform.SetParentKeepLocal(parent);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.localRotation = src.transform.localRotation;
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.m_Components)
			{
				if (c.m_bDestroyed || c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				map[c] = copy;
				if (copy is MonoBehaviour) created.Add((MonoBehaviour)copy);
			}
			foreach (Transform child in src.transform.m_Children.ToArray()) CloneObject(child.gameObject, go.transform, map, created);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
					object value;
					if (CopyValue(f.GetValue(src), f.FieldType, map, depth, out value)) f.SetValue(dst, value);
				}
		}

		// False for what Unity doesn't serialise (the new object keeps its own value)
		static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = v;
			if (typeof(Delegate).IsAssignableFrom(type) || depth > 7) return false;
			if (v == null || type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
			if (v is Object)
			{
				Object o;
				if (map.TryGetValue((Object)v, out o)) copy = o;
				return true;
			}
			Type element = type.IsArray ? type.GetElementType()
				: (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null);
			if (element != null)
			{
				IList source = (IList)v;
				IList list = type.IsArray ? (IList)Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < source.Count; i++)
				{
					object item;
					if (!CopyValue(source[i], element, map, depth + 1, out item)) return false;
					if (type.IsArray) list[i] = item; else list.Add(item);
				}
				copy = list;
				return true;
			}
			if (type.IsValueType) return true;
			if (!type.IsDefined(typeof(SerializableAttribute), false) || v.GetType().Assembly == typeof(object).Assembly) return false;
			bool bHasDefault = v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
			copy = bHasDefault ? Activator.CreateInstance(v.GetType(), true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
			CopyFields(v, copy, map, depth + 1);
			return true;
		}
	}
}

// Helpers with which the start program builds scene objects as a scene file would hold them.
using System;
using System.Reflection;
using UnityEngine;

public static class SceneKit
{
	public static GameObject Obj(string name, GameObject parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	public static SpriteText Text(string name, GameObject parent, float x, float y, string text)
	{
		SpriteText st = Obj(name, parent, x, y).AddComponent<SpriteText>();
		st.characterSize = 20f;
		st.Text = text;
		return st;
	}

	// A label whose text comes from the string tables, as the scenes' TranslationScript labels
	public static SpriteText Label(string name, GameObject parent, float x, float y, string textId)
	{
		SpriteText st = Text(name, parent, x, y, "");
		st.gameObject.AddComponent<TranslationScript>().m_sTextID = textId;
		return st;
	}

	public static T Sprite<T>(string name, GameObject parent, float x, float y) where T : SpriteRoot
	{
		GameObject go = Obj(name, parent, x, y);
		go.AddComponent<Renderer>().material = new Material();
		T sprite = go.AddComponent<T>();
		sprite.SetSize(64f, 64f);
		return sprite;
	}

	// A button that calls its script's method by name; its label comes from the string tables
	public static T Button<T>(string name, GameObject parent, float x, float y, MonoBehaviour script, string method, string textId) where T : AutoSpriteControlBase
	{
		T button = Sprite<T>(name, parent, x, y);
		button.scriptWithMethodToInvoke = script;
		button.methodToInvoke = method ?? "";
		if (textId != null) button.spriteText = Label(name + "Text", button.gameObject, 0f, 0f, textId);
		return button;
	}

	public static UIActionBtn Button(string name, GameObject parent, float x, float y, MonoBehaviour script, string method, string textId)
	{
		return Button<UIActionBtn>(name, parent, x, y, script, method, textId);
	}

	// The game's two-state button: two buttons named NAMEOff and NAMEOn, one shown at a time
	public static ToggleButtons Toggle(string name, GameObject parent, float x, float y)
	{
		ToggleButtons toggle = Obj(name, parent, x, y).AddComponent<ToggleButtons>();
		toggle.m_buttonOff = Button<UIButton>(name + "Off", toggle.gameObject, 0f, 0f, null, null, null);
		toggle.m_buttonOn = Button<UIButton>(name + "On", toggle.gameObject, 0f, 0f, null, null, null);
		return toggle;
	}

	public static UIPanel Panel(string name, GameObject parent, bool bShown)
	{
		UIPanel panel = Obj(name, parent, 0f, 0f).AddComponent<UIPanel>();
		if (!bShown) panel.gameObject.active = false;
		return panel;
	}

	public static AudioClip Clip(string name)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}

	// A menu's sounds (MNU_Common): one blank clip per value of the menu's SOUNDS enum
	public static void MenuSounds(MNU_Common menu, Type soundsEnum)
	{
		string[] names = Enum.GetNames(soundsEnum);
		menu.m_audioArray = Array.ConvertAll(names, Clip);
		menu.m_audioSrc = menu.gameObject.AddComponent<AudioSource>();
	}

	public static Camera MainCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.transform.localPosition = new Vector3(0f, 0f, -100f);
		go.AddComponent<AudioListener>();
		return go.AddComponent<Camera>();
	}

	// A placeholder sprite whose animations have these names (played by index)
	public static T Anims<T>(T sprite, params string[] names) where T : AutoSpriteBase
	{
		sprite.textureAnimations = Array.ConvertAll(names, n => new TextureAnim(n, 4, 10f, 0));
		return sprite;
	}

	// A placeholder sprite of that size, made as a prefab
	public static PackedSprite Prefab(string name, float w, float h, params string[] anims)
	{
		PackedSprite ps = Anims(Sprite<PackedSprite>(name, null, 0f, 0f), anims);
		ps.SetSize(w, h);
		return ps;
	}

	// A character or obstacle: a SuperSprite whose animations play the animations of one blank sprite, its body
	public static SuperSprite Character(string name, float x, float y)
	{
		SuperSprite character = Obj(name, null, x, y).AddComponent<SuperSprite>();
		Sprite<PackedSprite>(name + "Body", character.gameObject, 0f, 0f);
		return character;
	}

	// An animation of some steps (one plays NAME, several NAME1, NAME2...), each of frames at fps, looping or not
	public static void Anim(SuperSprite character, string name, int nSteps, int nFrames, float fps, int nLoops)
	{
		PackedSprite body = character.GetComponentInChildren<PackedSprite>();
		SuperSpriteAnim anim = new SuperSpriteAnim();
		anim.name = name;
		anim.spriteAnims = new SuperSpriteAnimElement[nSteps];
		for (int i = 0; i < nSteps; i++)
		{
			anim.spriteAnims[i] = new SuperSpriteAnimElement();
			anim.spriteAnims[i].sprite = body;
			anim.spriteAnims[i].animName = nSteps == 1 ? name : name + (i + 1);
			Array.Resize(ref body.textureAnimations, body.textureAnimations.Length + 1);
			body.textureAnimations[body.textureAnimations.Length - 1] = new TextureAnim(anim.spriteAnims[i].animName, nFrames, fps, nLoops);
		}
		Array.Resize(ref character.animations, character.animations.Length + 1);
		character.animations[character.animations.Length - 1] = anim;
	}

	// A field, or the result of a method without parameters, of the game's object or of its base classes
	public static object Member(object o, string name)
	{
		for (Type t = o != null ? o.GetType() : null; t != null; t = t.BaseType)
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			FieldInfo f = t.GetField(name, flags);
			if (f != null) return f.GetValue(o);
			MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
			if (m != null) return m.Invoke(o, null);
		}
		return null;
	}
}

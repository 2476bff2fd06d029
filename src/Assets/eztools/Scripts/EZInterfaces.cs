/*
 * Declares the interfaces and drag-and-drop event kinds that UI controls and sprite tools
 * implement, covering list links, radio buttons, sprite packing and meshes, child containers and
 * camera assignment. They carry no implementation; classes take on these roles by implementing
 * them.
 */
using UnityEngine;

public enum EZDragDropEvent
{
	Begin = 0,
	Update,
	DragEnter,
	DragExit,
	Cancelled,
	CancelDone,
	Dropped,
}

/// <summary>
/// Generic form of the prev and next links, letting items of type T be chained forward and
/// backward.
/// </summary>
public interface IEZLinkedListItem<T>
{
	T prev { get; set; }
	T next { get; set; }
}

public interface IGUIScriptSelector
{
	MonoBehaviour DrawScriptSelection(MonoBehaviour script, ref string method);
}

public interface IRadioButton
{
	bool Value { get; set; }
	string name { get; set; }
}

public interface ISpriteAggregator
{
	void Aggregate(PathFromGUIDDelegate guid2Path, LoadAssetDelegate load, GUIDFromPathDelegate path2Guid);
	Texture2D[] SourceTextures { get; }
	CSpriteFrame[] SpriteFrames { get; }
	Material GetPackedMaterial(out string errString);
	CSpriteFrame DefaultFrame { get; }
	void SetUVs(Rect uvs);
	GameObject gameObject { get; }
	bool DoNotTrimImages { get; }
}

public interface ISpriteMesh
{
	SpriteRoot sprite { get; set; }
	Texture texture { get; }
	Material material { get; }
	Vector3[] vertices { get; }
	Vector2[] uvs { get; }
	Vector2[] uvs2 { get; }
	bool UseUV2 { get; set; }
	void Init();
	void UpdateVerts();
	void UpdateUVs();
	void UpdateColors(Color color);
	void Hide(bool tf);
	bool IsHidden();
}

public interface ISpritePackable
{
	GameObject gameObject { get; }
	TextureAnim[] States { get; set; }
	SpriteRoot.ANCHOR_METHOD Anchor { get; }
	Color Color { get; set; }
	bool SupportsArbitraryAnimations { get; }
}

/// <summary>
/// Every container is also a drag-drop target and a UI object, so implementers must satisfy both
/// inherited interfaces as well.
/// </summary>
public interface IUIContainer : IEZDragDrop, IUIObject
{
	void AddChild(GameObject go);
	void RemoveChild(GameObject go);
	void AddSubject(GameObject go);
	void RemoveSubject(GameObject go);
}

public interface IUseCamera
{
	void SetCamera();
	void SetCamera(Camera c);
	Camera RenderCamera { get; set; }
}

using UnityEngine;

/**
 * AutoRescale is a class which will load and modify all the scene's UI element to rescale it.
 * Important note : This script is not Multi-Resolution Ready ex : do not intend to rescale to a bigger size that the original file (ex : IDPI -> IPHONES)
 */
public class AutoRescale : MonoBehaviour
{
    public bool bIsOnlyBkg; // If only the background has to be resized
    public bool bIsReplacePoint; // If PointPosition516 - 640 Sprites have to be should replaced (Only in Tuto II Map)
    public string[] ResizeSpriteArray=new string[0]; // Width will resized too if necessary

	private void Awake()
	{
		// The whole pass is skipped when no resize is needed, so the authored sizes stay
		// untouched.
		if(!Tools.IsResizeNeeded())
			return;
		
		// Only active children are collected, because GetComponentsInChildren is called without
		// includeInactive.
		UIActionBtn[] _UIActionBtnArray = GetComponentsInChildren<UIActionBtn> ();
		SpriteText[] _SpriteTextArray = GetComponentsInChildren<SpriteText> ();
		PackedSprite[] _PackedSpriteArray = GetComponentsInChildren<PackedSprite> ();
					
		// Background Replacement
		if (bIsOnlyBkg)
		{
            resizeSprite();
		}
		
        // UIActionBtn : sizes and position rescale
		foreach (UIActionBtn _UIActionBtn in _UIActionBtnArray)
		{
			_UIActionBtn.pixelPerfect = false;
			
			// Height uses the vertical ratio (true) and width the horizontal one (false).
			_UIActionBtn.height = Tools.GetRatioSize(_UIActionBtn.height, true);
			_UIActionBtn.width = Tools.GetRatioSize(_UIActionBtn.width, false);
		}

        // SpriteText : sizes and position rescale
		foreach (SpriteText _SpriteText in _SpriteTextArray)
		{
			// The new size is applied through SetCharacterSize and also stored in the field, so
			// later reads see the rescaled value.
			float newCharSize = Tools.GetRatioSize(_SpriteText.characterSize, true);
			
			_SpriteText.pixelPerfect = false;
			_SpriteText.SetCharacterSize(newCharSize);	
			_SpriteText.characterSize = newCharSize;
		}

        // PackedSprite : sizes and position rescale
		foreach (PackedSprite _PackedSprite in _PackedSpriteArray)
		{
			_PackedSprite.pixelPerfect = false;

			_PackedSprite.height = Tools.GetRatioSize(_PackedSprite.height, true);
			_PackedSprite.width = Tools.GetRatioSize(_PackedSprite.width, false);
			
			// Background Replacement
			if(bIsOnlyBkg)
			{
				// Only in background mode are positions moved. Widths of sprites whose GameObject
				// name exactly matches an entry in ResizeSpriteArray are converted again after the
				// ratio resize, so both scalings compound.
				_PackedSprite.transform.position = Tools.ConvertToIPhoneResolution(_PackedSprite.transform.position);
				
				foreach(string spriteName in ResizeSpriteArray)
				{
					if(spriteName == _PackedSprite.name)
					{
						_PackedSprite.width = Tools.ConvertWidthToIPhoneResolution(_PackedSprite.width);
					}
				}
			}
		}
		
        // Point positions resize
		if(this.bIsReplacePoint)
		{
			// The tag search covers the whole scene, not just the children of this object.
			GameObject[] pointPosArray=GameObject.FindGameObjectsWithTag("PointPosition");
			
			foreach(GameObject pointObj in pointPosArray)
			{
				pointObj.transform.position = Tools.ConvertToIPhoneResolution(pointObj.transform.position);
			}
		}
	}
	
	// Use this for initialization
	private void Start ()
	{

	}
	
	// Update is called once per frame
	private void Update ()
	{
		
	}

    /**
     * Rescale background sprite to iPhone resolution if necessary
     */
	private void resizeSprite()
	{
		Sprite _background = GetComponentInChildren<Sprite> ();
		if (_background != null)
		{
			_background.width = Tools.ConvertWidthToIPhoneResolution(_background.width);
		}
	}
}

/*
 * Static helpers shared by several scripts: 2D segment and rectangle geometry, forward-only XML
 * reading, localized labels for dates and difficulty, screen and transform helpers, and file or
 * texture loading. ComputeCollsionPoint builds on IsIntersection and computeYwithX to find a point
 * where a segment crosses a rectangle. Every XML reader advances the caller's XmlReader, so the
 * calls must follow the order of the elements in the document. LoadTextureFromExternal is a
 * coroutine; run it with StartCoroutine and it fills a sprite once the file has been read.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.IO;
using System;

// -------------------------------------
// Tools utility class
// This class contains static functions used in several classes in order to avoid recreating same code several time
// Use: Tools.MyFunction();
// -------------------------------------
public class Tools {

    // Check if 2 segments are intersecting and get back the intersection point
    public static bool IsIntersection(Vector2 v1a, Vector2 v1b, Vector2 v2a, Vector2 v2b, ref Vector2 inter)
    {
        // intersection of segments 
        if (v1a.x == v1b.x)//v1/vertical 
        {
            // If both segments are vertical the result is false, even when they overlap on the
            // same x.
            if (v2a.x == v2b.x) return false; //// same as v1
            // The endpoints of v2 must lie strictly on opposite sides of v1's x; an endpoint
            // exactly on that x gives false.
            if ((v2a.x < v1a.x && v2b.x > v1a.x) || (v2a.x > v1a.x && v2b.x < v1a.x))
            {
                float yinter = 0f;
                if (v2a.y == v2b.y)//v2 horizontal 
                {
                    yinter = v2a.y;
                }
                else//the intersection should be 
                {
                    // Slope and intercept of v2's line, y = w1*x + w0. The vertical guard never
                    // applies here, because a vertical v2 already returned above.
                    float w1 = (v2b.x != v2a.x) ? (v2b.y - v2a.y) / (v2b.x - v2a.x) : 0f;
                    float w0 = (v2a.y - w1 * v2a.x);
                    yinter = (w1 * v1a.x + w0);
                }
                // The crossing must lie strictly between v1's endpoints. Example: v1 (0,0)-(0,10)
                // and v2 (-5,5)-(5,5) give yinter 5, so inter becomes (0,5).
                if ((yinter < v1a.y && yinter > v1b.y) || (yinter > v1a.y && yinter < v1b.y))
                {
                    Debug.Log("##### intersection ! ");
                    inter.x = v1a.x;
                    inter.y = yinter;
                    return true;
                }
            }
        }
        else if (v1a.y == v1b.y)//V1 horizontal 
        {
            if (v2a.y == v2b.y) return false; // same as v1
            if ((v2a.y < v1a.y && v2b.y > v1a.y) || (v2a.y > v1a.y && v2b.y < v1a.y))
            {
                float xinter = 0f;
                if (v2a.x == v2b.x)//v2 vertical 
                {
                    xinter = v2a.x;
                }
                else//the intersection should be 
                {
                    float w1 = (v2b.x != v2a.x) ? (v2b.y - v2a.y) / (v2b.x - v2a.x) : 0f;
                    float w0 = (v2a.y - w1 * v2a.x);
                    // Solves w1*x + w0 = v1a.y for x. w1 is non-zero here because v2 is neither
                    // horizontal nor vertical.
                    xinter = (v1a.y - w0) / w1;
                }
                if ((xinter < v1a.x && xinter > v1b.x) || (xinter > v1a.x && xinter < v1b.x))
                {
                    Debug.Log("##### intersection ! ");
                    inter.x = xinter;
                    inter.y = v1a.y;
                    return true;
                }
            }
        }
        else
        {
            // v1 is neither vertical nor horizontal in this branch, so w11 is a real slope. w12
            // falls back to 0 for a vertical v2, and x then comes from v2a.x instead.
            float w11 = (v1b.x != v1a.x) ? (v1b.y - v1a.y) / (v1b.x - v1a.x) : 0f;
            float w01 = v1a.y - w11 * v1a.x;

            float w12 = (v2b.x != v2a.x) ? (v2b.y - v2a.y) / (v2b.x - v2a.x) : 0f;
            float w02 = v2a.y - w12 * v2a.x;
            // Non-vertical lines with equal slopes are parallel and give false, whether they
            // overlap or not.
            if (w11 != w12 || v2a.x == v2b.x)
            {
                // inter is written before the range test, so it holds the crossing of the infinite
                // lines even when false is returned.
                float xinverse = (v2a.x == v2b.x) ? v2a.x : (w02 - w01) / (w11 - w12);
                float yinverse = (w11 * xinverse + w01);
                inter.x = xinverse;
                inter.y = yinverse;
                Debug.Log("#################################################################");
                Debug.Log("inter : " + inter + " ## " + v1a + "," + v1b + " ## " + v2a + "," + v2b);

                // This range test is inclusive, unlike the axis-aligned branches, so endpoints
                // that touch count as an intersection.
                return ((((inter.x >= v1a.x && inter.x <= v1b.x) || (inter.x <= v1a.x && inter.x >= v1b.x))
                  && ((inter.x >= v2a.x && inter.x <= v2b.x) || (inter.x <= v2a.x && inter.x >= v2b.x)))
                    && (((inter.y >= v1a.y && inter.y <= v1b.y) || (inter.y <= v1a.y && inter.y >= v1b.y))
                  && ((inter.y >= v2a.y && inter.y <= v2b.y) || (inter.y <= v2a.y && inter.y >= v2b.y))));
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true only when the rectangles overlap with positive area; edges that merely touch
    /// return false. When bComputeIntersect is set, r1 is also moved out of r2 along the side that
    /// needs the smallest shift.
    /// </summary>
    public static bool IsRectIntersection(ref Rect r1, Rect r2, bool bComputeIntersect)
    {
        if (r1.x >= r2.x + r2.width) { return false; }
        // r1 is to the right of r2

        if (r1.x + r1.width <= r2.x) { return false; }
        // r1 is to the left of r2

        if (r1.y >= r2.y + r2.height) { return false; }
        // r1 is below r2

        if (r1.y + r1.height <= r2.y) { return false; }
        // r1 is above r2

        if (bComputeIntersect == true)
        {
            // Side codes: 1 moves r1 toward +x, 2 toward -x, 3 toward +y, 4 toward -y. An fDist of
            // -1 means no candidate has been found yet.
            int nCollisionSide = 0;
            float fDist = -1.0f;

            // Left
            if (r1.x > r2.x)
            {
                // Shift needed to move r1 past r2's far x edge. Example: r1 at x 8 with width 4
                // and r2 at x 0 with width 10 give 2.
                float fCurDist = Mathf.Abs(r2.x + r2.width - r1.x);
                fDist = fCurDist;
                nCollisionSide = 1;
            }

            // Right
            if (r1.x + r1.width < r2.x + r2.width)
            {
                float fCurDist = Mathf.Abs((r1.x + r1.width) - r2.x);
                // The strict < keeps the earlier side on a tie, so ties go to left, then right,
                // then down, then up.
                if (fCurDist < fDist || fDist == -1.0f)
                {
                    fDist = fCurDist;
                    nCollisionSide = 2;
                }
            }

            // Down
            if (r1.y > r2.y)
            {
                float fCurDist = Mathf.Abs(r2.y + r2.height - r1.y);
                if (fCurDist < fDist || fDist == -1.0f)
                {
                    fDist = fCurDist;
                    nCollisionSide = 3;
                }
            }

            // Up
            if (r1.y + r1.height < r2.y + r2.height)
            {
                float fCurDist = Mathf.Abs((r1.y + r1.height) - r2.y);
                if (fCurDist < fDist || fDist == -1.0f)
                {
                    fDist = fCurDist;
                    nCollisionSide = 4;
                }
            }

            // With the example above and equal y ranges, only side 1 qualifies, so r1.x becomes
            // 10. If r1 spans r2 on both axes, no side qualifies and r1 stays where it is.
            switch (nCollisionSide)
            {
                case 1:
                    {
                        r1.x = r2.x + r2.width;
                    } break;
                case 2:
                    {
                        r1.x = r2.x - r1.width;
                    } break;

                case 3:
                    {
                        r1.y = r2.y + r2.height;
                    } break;

                case 4:
                    {
                        r1.y = r2.y - r1.height;
                    } break;
            }
        }
        return true;
    }

    //Given rect and two point
    public static Vector2 ComputeCollsionPoint(UnityEngine.Rect uRect, UnityEngine.Vector2 v1, UnityEngine.Vector2 v2)
    {
        // Stays zero when the segment crosses no edge.
        Vector2 vRet = Vector2.zero;

        Debug.Log(" ComputeCollsionPoint : " + uRect + " ## " + v1 + " ## " + v2);
        // The corners are listed in order with the first one repeated, so points[i] to points[i+1]
        // walks all four edges.
        Vector2[] points = new Vector2[] { new Vector2(uRect.x, uRect.y), new Vector2(uRect.x + uRect.width, uRect.y),
                                              new Vector2(uRect.x + uRect.width, uRect.y + uRect.height), new Vector2(uRect.x, uRect.y + uRect.height), new Vector2(uRect.x, uRect.y) };
        Vector2[] inter = new Vector2[] { new Vector2(0, 0), new Vector2(0, 0) };

        int nInterCnt = 0;
        for (int i = 0; nInterCnt < 2 && i < 4; i++)
        {
            // The rectangle edges are passed as the first segment, so IsIntersection always takes
            // an axis-aligned branch here. The segment must strictly straddle the edge's line and
            // cross strictly inside the edge.
            if (Tools.IsIntersection(points[i], points[i + 1], v1, v2, ref inter[nInterCnt]))
            {
                nInterCnt++;
            }
        }

        // With two crossings, x is halfway between them and y is the height of line v1-v2 at that
        // x. When that line is vertical, y is the mean of the two crossings.
        if (nInterCnt == 2)
        {
            Debug.Log(" ComputeCollsionPoint : " + uRect + " ## " + v1 + " ## " + v2);
            Debug.Log(" Intersect Points : " + inter[0] + " ## " + inter[1]);
           
            // Compute average col
            vRet.x = (inter[0].x + inter[1].x) / 2;

            // Compute matched Y
            if (!Tools.computeYwithX(v1, v2, vRet.x, ref vRet.y))
                vRet.y = (inter[0].y + inter[1].y) / 2;
        }
        else if (nInterCnt == 1)
        {
            Debug.Log(" Intersect Points : " + inter[0]);
            // With one crossing, the crossing is paired with the endpoint inside the rectangle. v2
            // is taken whenever v1 is not inside, without checking v2.
            if(uRect.Contains(v1))
            {
                inter[1] = v1;
            }
            else
            {
                inter[1] = v2;
            }
         
            // Compute average col
            vRet.x = (inter[0].x + inter[1].x) / 2;

            // Compute matched Y
            if (!Tools.computeYwithX(v1, v2, vRet.x, ref vRet.y))
                vRet.y = (inter[0].y + inter[1].y) / 2;
        }
        return vRet;
    }

    /// <summary>
    /// Evaluates the line through v1 and v2 at x and writes the result into y. For a vertical line
    /// it returns false and leaves y untouched. Example: v1 (0,0), v2 (2,4) and x 1 give a 2, b 0
    /// and y 2.
    /// </summary>
    public static bool computeYwithX(UnityEngine.Vector2 v1, UnityEngine.Vector2 v2, float x, ref float y)
    {
        if (v1.x == v2.x)
        {
            return false;
        }

        if (v1.y == v2.y)
        {
            y = v1.y;
            return true;
        }

        float a = (v2.y - v1.y) / (v2.x - v1.x);
        float b = v1.y - a * v1.x;

        y = a * x + b;
        return true;
    }

    // Load text file
    // sFileName : fileName wit no extension
    // extension : extension file (starting with '.')
    // bFromResource : Get back information to know if the file was loaded from a Unity resource
    //                  In that case, the file cannot be modified easily in real time
    public static string LoadTextFile(string sFileName, string extension, ref bool bFromResource)
    {
        // The file is first looked for one folder above Application.dataPath, with the extension
        // appended. Only when it is absent there is a Resources asset of the bare name tried. The
        // result is an empty string when neither exists or the file is empty.
        bFromResource = false;
        string sText = string.Empty;

        string sPath = Application.dataPath + "/../" + sFileName + extension;
        FileInfo fileInfo = new FileInfo(sPath);
        if (fileInfo.Exists)
        {
            // Load the file as text by opening a stream reader
            StreamReader reader = null;
            reader = File.OpenText(sPath);

            if (reader != null && reader.EndOfStream == false)
            {
                sText = reader.ReadToEnd();
            }
            reader.Close();

            Debug.Log("Text File loaded from : " + sPath);
        }
        else
        {
            //Second tentative
            //Maybe a Unity Resource
            TextAsset txtAsset = Resources.Load(sFileName) as TextAsset;

            if (txtAsset != null)
            {
                sText = txtAsset.ToString();
                // Tells the caller that the text came from built-in resources rather than a loose
                // file.
                bFromResource = true;
            }
            else
            {
                Debug.LogError("Can't open Resource " + sFileName + " !");
            }
        }

        return sText;
    }

	// --------------------------------------
	// Find start element with specified name
	// --------------------------------------
	public static bool FindStartElement(string sName, ref XmlReader xr)
	{
		// Both sides are upper-cased, so the name match ignores case. The reader moves forward
		// until it rests on the matching start element; if none follows, it reads to the end and
		// false is returned. An element before the current position can never be found.
		sName = sName.ToUpper();
		
		// Read level data until we have find sName element (or until xml end is reached)
		while (xr.Read() && (xr.NodeType != XmlNodeType.Element || xr.Name.ToUpper() != sName));
		
		// Is xml finished ?
		if (xr.NodeType != XmlNodeType.Element || xr.Name.ToUpper() != sName)
		{
			return false;
		}
		
		return true;
	}
	
	// ------------------------------
	// Read single float from xml
	// ------------------------------
	public static float ReadFloatFromXml(ref XmlReader xr)
	{		
		// Reads the next node, expected to be the element's text, and parses it with the invariant
		// culture, so '.' is the decimal mark. Text that is not a number throws from float.Parse.
		// The result is 0 only when the reader has no nodes left.
		if(xr.Read())
		{
			return float.Parse(xr.Value, System.Globalization.CultureInfo.InvariantCulture);
		}
		
		return 0.0f;		
	}

    // ------------------------------
    // Read bool from string + default value
    // ------------------------------
    public static bool ReadBool(string sValue, bool bDefault)
    {

        if (sValue != null && sValue != string.Empty)
        {
            // The match ignores case, and "-1" also counts as true. Null, empty or any other text
            // returns bDefault.
            switch (sValue.ToUpper())
            {
                case "FALSE":
                case "OFF":
                case "NO":
                case "0":
                    {
                        return false; ;
                    }

                case "TRUE":
                case "ON":
                case "YES":
                case "1":
                case "-1":
                    {
                        return true;
                    }
            }
        }

        //Can't read default value => return default
        return bDefault;
    }

	// ------------------------------
	// Read Vector3 from xml
	// ------------------------------
	public static Vector3 ReadVector3FromXml(ref XmlReader xr)
	{
		// X, Y and Z are searched in that order by a forward-only reader, so they must appear in
		// that order. If X is absent, its search reads to the end of the document, so Y and Z also
		// stay 0.
		Vector3 v3Vector = Vector3.zero;

		// Find X
		if(FindStartElement("X", ref xr) == true)
		{
			v3Vector.x = ReadFloatFromXml(ref xr);
		}
		
		// Find Y
		if(FindStartElement("Y", ref xr) == true)
		{
			v3Vector.y = ReadFloatFromXml(ref xr);
		}
		
		// Find Z
		if(FindStartElement("Z", ref xr) == true)
		{
			v3Vector.z = ReadFloatFromXml(ref xr);
		}		
		
		return v3Vector;
	}
	
	// ------------------------------
	// Read Vector2 from xml
	// ------------------------------
	public static Vector2 ReadVector2FromXml(ref XmlReader xr)
	{
		// Uses the same ordered search as ReadVector3FromXml, for X and then Y.
		Vector2 v2Vector = Vector2.zero;

		// Find X
		if(FindStartElement("X", ref xr) == true)
		{
			v2Vector.x = ReadFloatFromXml(ref xr);
		}
		
		// Find Y
		if(FindStartElement("Y", ref xr) == true)
		{
			v2Vector.y = ReadFloatFromXml(ref xr);
		}		
		
		return v2Vector;
	}
	
	// -------------------------------------------
	// Read xml int value with default assignment
	// -------------------------------------------
	public static int GetXmlIntAttribute(ref XmlReader xr, string sName, int nDefaultValue)
	{
		/// If attribute is not set, return the default value
		try
		{
			// GetAttribute gives null for a missing attribute, and int.Parse(null) throws
			// ArgumentNullException, which turns into the default. A value that is present but not
			// numeric throws FormatException, which is not caught here. int.Parse uses the current
			// culture.
			int nValue = int.Parse(xr.GetAttribute(sName));
			return nValue;
		}
		catch(ArgumentNullException)
		{
			return nDefaultValue;
		}
	}
	
	// -------------------------------------------
	// Read xml float value with default assignment
	// -------------------------------------------
	public static float GetXmlFloatAttribute(ref XmlReader xr, string sName, float fDefaultValue)
	{
		/// If attribute is not set, return the default value
		try
		{
			// Handles a missing attribute the same way as GetXmlIntAttribute, but parses with the
			// invariant culture.
			float fValue = float.Parse(xr.GetAttribute(sName), System.Globalization.CultureInfo.InvariantCulture);
			return fValue;
		}
		catch(ArgumentNullException)
		{
			return fDefaultValue;
		}
	}

    // Get Month/Year text string
    public static string[] GetMonthYearTextOfDate(int nDate)
    {
        LangManager LgMgr = LangManager.GetInstance();

        string[] sRetStrings = new string[2];
        // nDate counts months: the month index is nDate mod 12 and the year offset is nDate / 12.
        // Example: nDate 14 gives the key "str_battle_month_03" and the year "1862". The result is
        // [month text, year text].
        int MonthId = nDate % 12;
        int nYear = (nDate / 12);
        string sMonth = string.Format("{0:00}", MonthId + 1);

        sRetStrings[0] = LgMgr.GetString("str_battle_month_" + sMonth);

        sRetStrings[1] = (1861 + nYear).ToString();

        return sRetStrings; //format[Month, Year]
    }
	
	// Get difficulty text string
    public static string GetDifficultyText(GameDifficulty nDifficulty)
    {
        LangManager LgMgr = LangManager.GetInstance();

        string sRetString = string.Empty;
        // Any value other than the three listed returns an empty string.
        switch(nDifficulty)
		{
			case GameDifficulty.GDiff_Easy :
			{
				sRetString = LgMgr.GetString("str_set_easy");		
			}
			break;
			
			case GameDifficulty.GDiff_Medium :
			{
				sRetString = LgMgr.GetString("str_set_normal");		
			}
			break;

			case GameDifficulty.GDiff_Hard :
			{
				sRetString = LgMgr.GetString("str_set_hard");		
			}
			break;
		}
		
        return sRetString;
    }
	
	public static GameDifficulty GetInverseDifficulty(GameDifficulty nDifficulty)
	{
		// Easy and Hard swap; every other value, Medium included, maps to Medium.
		switch(nDifficulty)
		{
			case GameDifficulty.GDiff_Easy:
			{
				return GameDifficulty.GDiff_Hard;
			}
			
			case GameDifficulty.GDiff_Hard:
			{
				return GameDifficulty.GDiff_Easy;
			}
		}
		
		return GameDifficulty.GDiff_Medium;
	}
	
	public static string GetForceTextFromDifficulty(GameDifficulty nDifficulty)
    {
        LangManager LgMgr = LangManager.GetInstance();

        string sRetString = string.Empty;
        // Follows the same mapping as GetDifficultyText but uses strength labels. Values that
        // match no case return an empty string.
        switch(nDifficulty)
		{
			case GameDifficulty.GDiff_Easy:
			{
				sRetString = LgMgr.GetString("str_set_weak");		
			}
			break;
			
			case GameDifficulty.GDiff_Medium:
			{
				sRetString = LgMgr.GetString("str_set_normal");		
			}
			break;

			case GameDifficulty.GDiff_Hard:
			{
				sRetString = LgMgr.GetString("str_set_strong");		
			}
			break;
		}
		
        return sRetString;
    }
	
	// ------------------------------
	// Get fan ratio
	// ------------------------------
	public static float GetRatioSize(float fEntrySize, bool bIsVertical)
	{
		// Returns the size unchanged; bIsVertical is not read.
		return fEntrySize;
	}
    
	
	// ------------------------------
	// Get Ratio Coefficent
	// ------------------------------
	public static float GetRatioCoeff()
	{
		return 1.0f;
	}
	
	/////////////// iPhone Dev part /////////////
	public static bool IsResizeNeeded()
	{
		return false;
	}
	
	public static Vector3 ConvertToIPhoneResolution(Vector3 vPoint)
	{
		return vPoint;
	}
	
	public static float ConvertWidthToIPhoneResolution(float fWidth)
	{
		return fWidth;
	}
	
	public static void SetSpriteLoadedTexture(Sprite Sp, string sFileName)
	{
		// Loads by name with no extension. If no Texture is found, the sprite is left as it was;
		// on success its UVs cover the whole texture.
		Texture Tx = Resources.Load(sFileName) as Texture;
		if(Tx != null)
		{
			Sp.gameObject.renderer.material.mainTexture = Tx;
			Sp.SetUVs (new Rect(0, 0,1,1));
		}
	}
	
	// Convert a screen touch position to a centered 1024x768 reference position
	public static Vector2 GetTouchPosition(Vector2 vPoint)
	{
		// Moves the origin to the screen centre and scales y so the screen height maps to 768. x
		// is scaled by the width a 4:3 screen of that height would have, which keeps the aspect.
		// Example: on 2048x1536, (2048,1536) becomes (1024,768), then y 384; fOptimalWidth is
		// 2048, so x is 512.
		int nWidth = Screen.width;
		int nHeight = Screen.height;
		
		// nWidth/2 and nHeight/2 are integer divisions, so an odd size rounds the centre down.
		Vector2 vRealPosition = new Vector2(vPoint.x - (nWidth/2), vPoint.y - (nHeight/2));
		
		vRealPosition.y = (vRealPosition.y / (float)nHeight) * 768;
		
		float fOptimalWidth = (float)(nHeight) / 768.0f * 1024.0f;
		
		vRealPosition.x = (vRealPosition.x / fOptimalWidth) * 1024.0f;
		
		return vRealPosition;
	}

	public static Vector3 GetIphoneMousePosition(Vector2 vPoint)
	{
		Vector3 v3Mpos = new Vector3( vPoint.x , vPoint.y, 0);
		
		return v3Mpos;
	}
    ////////////////////////////////////////////////////

	public static void DeletePackedSprite(ref PackedSprite Ps)
	{
		// Destroys only the PackedSprite component, not its GameObject, and clears the caller's
		// reference through ref.
		if(Ps != null)
		{
			MonoBehaviour.Destroy(Ps); 
			Ps = null;
		}
	}
	
	public static void SetParentCamera(GameObject obj, GameObject Cam)
	{
		if(obj != null)
		{
			// Local position and scale are captured before reparenting and restored afterwards, so
			// the object keeps the same offset and scale relative to the camera instead of its
			// world placement. Cam must be non-null whenever obj is.
			Vector3 local_pos = obj.transform.localPosition;
			Vector3 local_scale = obj.transform.localScale;
			
			obj.transform.parent = Cam.transform;
			obj.transform.localScale = local_scale;
			
			obj.transform.localPosition = local_pos;
		}
	}
	
	public static void SetIphoneCamera()
	{
		Camera MainCamera = Camera.mainCamera;
		
		float fWidth = (float)Screen.width;
		float fHeight = (float)Screen.height;
		
		float fRatioWidth = (float)(fWidth)/(float)1024;
		float fRatioHeight = (float)(fHeight)/(float)768;
	}
	
	// Translate a transform in local coordinates
	public static void TranslateInLocal(Transform Tr, Vector3 vTrans)
	{
		Tr.localPosition += vTrans;
	}
	
	public static float GetSuperCameraScreenWidth()
	{
		return SuperCamera.ScreenSize.width;
	}
	
	public static float GetSuperCameraScreenHeight()
	{
		return SuperCamera.ScreenSize.height;
	}
	
	public static float GetIphoneWidth()
	{
		// Returns 1024 whatever the screen width.
		if(Screen.width <= 1024)
		{		
			return 1024;
		}
		else
		{
			return 1024;
		}
	}
	
	public static bool Is3GsResolution()
	{
		return (Screen.width <= 480);
	}
	
	public static IEnumerator LoadTextureFromExternal(Sprite pSprite, string sFileName)
	{
        // Default overload: a ".jpg" file loaded into a 1024x768 texture.
        return LoadTextureFromExternal(pSprite, sFileName, ".jpg", 1024, 768);
	}

    public static IEnumerator LoadTextureFromExternal(Sprite pSprite, string sFileName, string sExtension, int nWidth, int nHeight)
    {
		// Url of our file (no need to open the stream)
		string sPath = sFileName;
		Texture2D pTexture = null;
		// On iPhone the file sits next to the data folder, ".jpg" is always appended and
		// sExtension is ignored, and the texture uses 16-bit RGB565. Elsewhere the file is read
		// from an External folder with sExtension into an RGB24 texture.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
            pTexture = new Texture2D(nWidth, nHeight, TextureFormat.RGB565, false);
            sPath = "file://" + Application.dataPath + "/../" + sPath + ".jpg";
		}
		else
		{
            pTexture = new Texture2D(nWidth, nHeight, TextureFormat.RGB24, false);
            sPath = "file://" + Application.dataPath + "/../External/" + sPath + sExtension;
		}
	
        // Bilinear filtering is used below a 1024-wide screen, point filtering otherwise.
        pTexture.filterMode = (SuperCamera.ScreenSize.width < 1024 ? FilterMode.Bilinear : FilterMode.Point);
	        
		Debug.Log("Loading image at location : " + sPath);
		WWW download = new WWW(sPath);
		// Yielding the WWW suspends the coroutine until the file read completes.
		yield return download;
		
		// On success the texture replaces the sprite's material texture, the UVs span all of it,
		// and the colour goes back to white, so a sprite first set to black becomes visible. On
		// error only a warning is logged and the sprite keeps its previous look.
		if(download.error == null)
		{
			download.LoadImageIntoTexture(pTexture);
            pSprite.gameObject.renderer.material.mainTexture = pTexture;
            
			pSprite.SetUVs (new Rect(0,0,1,1));
			pSprite.SetColor(Color.white);
			
			// The download is disposed of and a collection is forced so the memory it held can be
			// reclaimed.
			download.Dispose();
			download = null;
			
			System.GC.Collect();
		}
		else
		{
			Debug.LogWarning("Texture " + sPath + " not found !");
		}
	}
}

/*
 * A fixed-capacity list of named float tuning values, with IMGUI sliders to edit them at run time.
 * Variables are appended in order and read back by index. DrawGUI draws one row per variable, or
 * one shared row for a group variable and the one after it, and writes slider moves straight into
 * the stored values. VT_INT values are floored after each move.
 */
using UnityEngine;

/// <summary>
/// fOrigin is shown in brackets beside the current value as a reference. bGroup marks a variable
/// that shares its row with the next variable.
/// </summary>
public class TuningVariable{
	public enum VAR_TYPE{
		VT_INT,
		VT_FLOAT
	}

	public string	sName = string.Empty;
	public float	fOrigin;
	public float	fValue;
	public float	fMin;
	public float	fMax;

	public VAR_TYPE	type = VAR_TYPE.VT_FLOAT;
	public bool		bGroup;

	public TuningVariable(string _sName, float _fOrigin, float _fValue, float _fMin, float _fMax, VAR_TYPE _type, bool _bGroup){
		sName	= _sName;
		fOrigin = _fOrigin;
		fValue	= _fValue;
		fMin	= _fMin;
		fMax	= _fMax;
		type	= _type;
		bGroup	= _bGroup;
	}
}

public class GameTuning {
	private static float MIN_SIZE_BETWEEN_LINE		= 30;
	private static float MIN_SIZE_BETWEEN_ELEMENTS	= 5;

	private TuningVariable[] m_variables;
	private int m_nMaxVariableCount = 0;
	private int	m_nVariableCount	= 0;
	/// <summary>
	/// Capacity is fixed here. A capacity of zero or less leaves m_variables null, and then every
	/// method does nothing or returns 0.
	/// </summary>
	public GameTuning(int nMaxVariableCount){
		if(nMaxVariableCount>0){
			m_nMaxVariableCount = nMaxVariableCount;
			m_variables			= new TuningVariable[nMaxVariableCount];
			m_nVariableCount	= 0;
		}
	}

	public void Destroy(){
		m_variables = null;
	}

	/// <summary>
	/// Variables beyond the capacity are dropped without notice.
	/// </summary>
	public void AddVariable(TuningVariable tv){
		if(m_variables!=null && m_nVariableCount<m_nMaxVariableCount){
			m_variables[m_nVariableCount++] = tv;
		}
	}
	public void AddVariable(string sName, float fOrigin, float fValue, float fMin, float fMax, TuningVariable.VAR_TYPE type = TuningVariable.VAR_TYPE.VT_FLOAT, bool bGroup = false){
		AddVariable(new TuningVariable(sName, fOrigin, fValue, fMin, fMax, type, bGroup));
	}
	/// <summary>
	/// Returns 0 after Destroy or when capacity was not positive.
	/// </summary>
	public float GetValue(int nVariableIdx){
		if(m_variables!=null && nVariableIdx<m_nMaxVariableCount){
			return m_variables[nVariableIdx].fValue;
		}
		return 0;
	}
	public void SetValue(int nVariableIdx, float fOrigin, float fValue){
		if(m_variables!=null && nVariableIdx<m_nMaxVariableCount){
			m_variables[nVariableIdx].fOrigin = fOrigin;
			m_variables[nVariableIdx].fValue  = fValue;
		}
	}

	/// <summary>
	/// Rounds toward negative infinity: 2.7 gives 2 and -0.5 gives -1.
	/// </summary>
	public int GetValueInt(int nVariableIdx){
		if(m_variables!=null && nVariableIdx<m_nMaxVariableCount){
			return Mathf.FloorToInt(m_variables[nVariableIdx].fValue);
		}
		return 0;
	}
	
	public void DrawGUI( float fStartX, float fStartY, float fWidth, float fHeight){
		// The background box is padded by MIN_SIZE_BETWEEN_ELEMENTS on each side.
		Rect Rec = new Rect(fStartX-MIN_SIZE_BETWEEN_ELEMENTS, fStartY-MIN_SIZE_BETWEEN_ELEMENTS, fWidth+2*MIN_SIZE_BETWEEN_ELEMENTS, fHeight+2*MIN_SIZE_BETWEEN_ELEMENTS);
		
		GUI.Box(Rec, string.Empty, GUI.skin.textArea);
		
		int nLoopMax = m_nVariableCount;
		int nMaxPos  = nLoopMax;
		int i				= 0;
		//We suppose, there is no double groups!
		for (i = 0; i<nLoopMax; i++) {
			// Each group flag removes one row, because its pair shares a line. For example, five
			// variables with one group give four rows.
			if( m_variables[i].bGroup)
			{
				nMaxPos --;
			}
		}
		
		float fPosW		= fWidth*0.35f;
		float fSliderW	= fWidth*0.35f;
		float fValueW	= fWidth*0.3f;
		float fPosH		= fHeight/nMaxPos;
		// When rows would be shorter than 30 pixels, the row count becomes the number of 30-pixel
		// lines that fit. A height of 100 gives 3, and variables past that are not drawn. Rows are
		// always spaced by MIN_SIZE_BETWEEN_LINE, not by fPosH.
		if(fPosH<MIN_SIZE_BETWEEN_LINE){
			fPosH  = MIN_SIZE_BETWEEN_LINE;
			nMaxPos= Mathf.FloorToInt(fHeight/MIN_SIZE_BETWEEN_LINE);
		}
		// Centres an 18-pixel slider in a 30-pixel line: (30 - 18) / 2 = 6.
		float fDecal = (MIN_SIZE_BETWEEN_LINE-18)*0.5f;
		
		int nCpt= 0;
		// nCpt walks the variables apart from the row index i and advances twice on a group row.
		for (i = 0; i<nMaxPos; i++) {
			TuningVariable tv1 = m_variables[nCpt];
			nCpt++;
			
			if(tv1.bGroup)
			{
				if(i+1<nLoopMax){
					TuningVariable tv2 = m_variables[nCpt];
					nCpt++;
					Rec.x = fStartX;
					Rec.y = fStartY+i*MIN_SIZE_BETWEEN_LINE;
					Rec.width = fPosW-MIN_SIZE_BETWEEN_ELEMENTS;
					Rec.height= MIN_SIZE_BETWEEN_LINE-MIN_SIZE_BETWEEN_ELEMENTS;
					
					GUI.Box(Rec,tv1.sName+" - "+tv2.sName+" : ");
					
					// Halved so both sliders fit in the slider column; it is doubled back at the
					// end of the row.
					fSliderW	= fSliderW*0.5f;
					Rec.x	 += fPosW;
					Rec.y	 += fDecal;
					Rec.width = fSliderW-MIN_SIZE_BETWEEN_ELEMENTS;
					tv1.fValue = GUI.HorizontalSlider(Rec, tv1.fValue, tv1.fMin, tv1.fMax);
					if(tv1.type == TuningVariable.VAR_TYPE.VT_INT)
						tv1.fValue = Mathf.Floor(tv1.fValue);
					
					Rec.x += fSliderW;					
					tv2.fValue= GUI.HorizontalSlider(Rec, tv2.fValue, tv2.fMin, tv2.fMax);
					if(tv2.type == TuningVariable.VAR_TYPE.VT_INT)
						tv2.fValue = Mathf.Floor(tv2.fValue);
					
					Rec.x  += fSliderW;
					Rec.y  -= fDecal;
					Rec.width = fValueW;
					// Floats show two decimals; VT_INT values use the default format.
					string s1 = (tv1.type==TuningVariable.VAR_TYPE.VT_INT)?string.Empty:"F2";
					string s2 = (tv2.type==TuningVariable.VAR_TYPE.VT_INT)?string.Empty:"F2";
					string sLabel = tv1.fValue.ToString(s1)+" - "+
									tv2.fValue.ToString(s2);
					sLabel += " ( "+tv1.fOrigin.ToString(s1)+" - "+tv2.fOrigin.ToString(s2)+" )";
					GUI.Box(Rec, sLabel);
					fSliderW *=2.0f;
				}
			}
			else
			{
				Rec.x = fStartX;
				Rec.y = fStartY+i*MIN_SIZE_BETWEEN_LINE;
				Rec.width = fPosW-MIN_SIZE_BETWEEN_ELEMENTS;
				Rec.height= MIN_SIZE_BETWEEN_LINE-MIN_SIZE_BETWEEN_ELEMENTS;
				
				GUI.Box(Rec,tv1.sName+" : ");
				
				Rec.x	 += fPosW;
				Rec.y	 += fDecal;
				Rec.width = fSliderW-MIN_SIZE_BETWEEN_ELEMENTS;
				tv1.fValue = GUI.HorizontalSlider(Rec, tv1.fValue, tv1.fMin, tv1.fMax);
				if(tv1.type == TuningVariable.VAR_TYPE.VT_INT)
					tv1.fValue = Mathf.Floor(tv1.fValue);

				Rec.x  += fSliderW;
				Rec.y  -= fDecal;
				Rec.width = fValueW;
				string s = (tv1.type==TuningVariable.VAR_TYPE.VT_INT)?string.Empty:"F2";
				string sLabel = tv1.fValue.ToString(s);
				sLabel += " ( "+tv1.fOrigin.ToString(s)+" )";
				GUI.Box(Rec, sLabel);
			}
			
		}
	}
}

/*
 * Groups a regiment's Units under one root GameObject and drives them each frame. Update advances
 * every unit toward its target position, removes units the map resolves, and reports when a
 * retreating regiment has stopped moving. Move and MoveTo shift the root and counter-shift each
 * unit, so the units walk to the new place; CanMove clamps this using the unit bounds and the
 * screen limits. Resolve and ResolveBridge remove units that are hit or that the river check
 * kills. The target marker, m_pTargetReg and m_fEnnemyTargetTime tie selection to another
 * Regiment's highlighting. m_UnitArray is not created here, so it must be filled before Update,
 * Move or the other array loops run.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class Regiment {

	/// <summary>
	/// Number of AudioSources created per regiment, so PlaySound can play at most this many clips
	/// at once.
	/// </summary>
	public const int	SOUNDSOURCEBYREGIMENT = 2;
	/// <summary>
	/// Horizontal map bounds in unconverted width units; GetMapMinX and GetMapMaxX pass them
	/// through Tools.ConvertWidthToIPhoneResolution before Retreat and SetIntroMode use them.
	/// </summary>
	public const int	MAP_MIN_X		= -580;
	public const int	MAP_MAX_X		= 580;

	/// <summary>
	/// Vertical movement limits that CanMove checks through GetUnitMinY and GetUnitMaxY, without
	/// width conversion.
	/// </summary>
	public const int	UNIT_MIN_Y		= -384;
	public const int	UNIT_MAX_Y		= 330;
	
	public int	UNIT_Z;
	/// <summary>
	/// Per-instance horizontal movement limits that CanMove checks after width conversion; cavalry
	/// ignores them.
	/// </summary>
	public int	UNIT_MIN_X = -500;
	public int	UNIT_MAX_X = 500;
	/// <summary>
	/// SetIntroMode uses the converted right value to size the offset units start from.
	/// </summary>
	protected int	UNIT_XLeft = -400;
	protected int	UNIT_XRight = 400;
	/// <summary>
	/// Band boundaries for GetYPos: band n lies between entry n and entry n+1, so bands 0 to 2
	/// exist.
	/// </summary>
	protected int[]	UNIT_Y_ARRAY = new int[]{ -300,-100, 100, 300 };
	
	
	
	/// <summary>
	/// Slots become null as units die or fall, so every loop skips nulls; RecomputeUnitArray
	/// compacts the array.
	/// </summary>
	protected Units[]      m_UnitArray;
	protected Vector3		m_vPosition;
	protected int			m_nFormationId;
	protected GameObject    m_Root;
	protected int			m_nAmmunition = -1;
	protected PackedSprite  m_PsTarget = null;
	public UnitInfo			m_UnitInfo;
	protected Army			m_Army;
	protected RegMoveMode	m_MoveMode = RegMoveMode.Move_Normal;
	protected float			m_fLastFireTime = -1;
	/// <summary>
	/// Arrow mask of the last requested move; Update clears it for infantry when no unit moved.
	/// </summary>
	public int				m_nLastMoveMask =0;
	protected AudioSource[]	m_AudioSource;
	/// <summary>
	/// CanMove ANDs each direction with this mask, so clearing a bit forbids that direction
	/// whatever the bounds are.
	/// </summary>
	public int				m_nMoveMask = 15;
	public int				m_nForceUnitCount = -1;
	/// <summary>
	/// True while the marker shows a ground position; SetSelected only reactivates the marker when
	/// this is set.
	/// </summary>
	protected bool			m_bIsTargetPosition;
	public UNIT_TYPE		m_UType;
	/// <summary>
	/// Enemy regiment this one is attacking; its units stay highlighted through SetTargeted while
	/// this regiment is selected.
	/// </summary>
	public Regiment			m_pTargetReg;

	public const float		TARGETENNEMY_SHOWTIME = 0.4f;
	/// <summary>
	/// Time.time when the enemy marker was shown, or -1 when it is not showing; Update hides the
	/// marker after TARGETENNEMY_SHOWTIME seconds.
	/// </summary>
	public float			m_fEnnemyTargetTime = -1;
	/// <summary>
	/// Band index that the parameterless Initialize passes on.
	/// </summary>
	public int				m_nYPosition = 1;

	public Regiment() {
	}

	// called by Army
	public virtual bool Update(BattleField map) {

		// The timer is reset to -1 before the call because the non-forced DisableTargetPosition
		// only hides the marker when no timer is running.
		if(m_fEnnemyTargetTime != -1 && Time.time - m_fEnnemyTargetTime > TARGETENNEMY_SHOWTIME) {

			m_fEnnemyTargetTime = -1;
			DisableTargetPosition();
		}

		// A regiment without UnitInfo skips all movement and always reports itself alive.
		if(m_UnitInfo != null) {

			bool bMoved = false;
			bool bCannotMove = false;
			// Units.Update sets bMapResolved through ref when the map resolves the unit. That unit
			// is then destroyed, using the fall result from SetFall, and its slot is nulled.
			bool bMapResolved = false;
			
			for(int i = 0; i < m_UnitArray.Length; i++) {
				if(	m_UnitArray[i] != null) {
					// Unit speed times deltaTime gives the distance for this frame; Units.Update
					// returns true when the unit moved.
					if(m_UnitArray[i].Update(Time.deltaTime * m_UnitInfo.fUnitSpeed, map, ref bMapResolved) == true)
						bMoved = true;
					else if(m_UType == UNIT_TYPE.UType_Infantry)
						bCannotMove |= !m_UnitArray[i].CanMove();
					
					if(bMapResolved) {
						bool bFall = map.SetFall(m_UnitArray[i].m_unit);
						m_UnitArray[i].Destroy(bFall);
						m_UnitArray[i] = null;
					}
				}
			}

			// Infantry with no moving unit forget the last requested direction.
			if(bMoved == false && m_UType == UNIT_TYPE.UType_Infantry) {
				m_nLastMoveMask = 0;
			}
			// The intro ends on the first frame where no unit moves, which is when the units have
			// reached the targets stored by SetIntroMode.
			if(m_MoveMode == RegMoveMode.Move_Intro) {
				if(bMoved == false) {
					m_MoveMode = RegMoveMode.Move_Normal;	// Back on movemode
				}
			}
			// A retreating regiment finishes once nothing moves and, for infantry, nothing is
			// blocked.
			if(m_MoveMode == RegMoveMode.Move_Retire) {
				if(bMoved == false && bCannotMove == false) {
					return false;							// Army need to kill it.
				}
			}
		}
		return true;
	}

	// called by Army
	public void Destroy() {
		// Destroys every unit, the root and the marker. After this m_UnitArray is null;
		// SetTargeted tolerates that, but the other array loops index it directly.
		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(	m_UnitArray[i] != null) {
				m_UnitArray[i].Destroy();
				m_UnitArray[i] = null;
			}
		}

		m_UnitArray = null;

		if(m_Root != null) {
			GameObject.Destroy(m_Root);
			m_Root = null;
		}
		if(m_PsTarget != null) {
			GameObject.Destroy(m_PsTarget.gameObject);
			m_PsTarget = null;
		}

		m_AudioSource = null;
		// Clears the enemy's highlight before the reference is dropped, so the enemy does not stay
		// marked.
		SelectTargetReg(false);
		m_pTargetReg = null;
	}

	public void Initialize() {
		// Unit count -1 is passed through to the Initialize overload together with the stored
		// band.
		Initialize(-1, m_nYPosition);
	}
	
	// Init UnitArray in Regiment
	public virtual void Initialize(int nUnitCount, int nYPos) {
		m_nYPosition = nYPos;
	}

	/// <summary>
	/// Returns a random y inside band nYPos; for band 1 this is Random.Range(-100, 100), where the
	/// int overload excludes 100. Bands 3 and above return 0.
	/// </summary>
	public int GetYPos(int nYPos) {

		if(nYPos < UNIT_Y_ARRAY.Length - 1) {
			return UnityEngine.Random.Range(UNIT_Y_ARRAY[nYPos], UNIT_Y_ARRAY[nYPos + 1]);
		}
		return 0;
	}

	public void InitTargetPs() {

		BattleAssetHolder AssetHolder = BattleSingleton.Instance.AssetHolder;

		if(AssetHolder.BattlePosition != null) {
			// The scale is saved and restored around the reparent because assigning
			// transform.parent keeps world scale and so changes localScale. The marker is named by
			// type and side, for example "UType_Cavalry_N", and starts inactive.
			m_PsTarget = (GameObject.Instantiate(AssetHolder.BattlePosition) as PackedSprite);
			Vector3 ps_scale = m_PsTarget.transform.localScale;
			m_PsTarget.transform.parent = m_Army.GetCamTransform();
			m_PsTarget.name = m_UType.ToString() + ((m_Army.GetArmySide() == ARMY_SIDE.AS_North) ? "_N" : "_S") ;
			m_PsTarget.transform.localScale = ps_scale;
			m_PsTarget.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// With no root, nothing is created and m_AudioSource stays null.
	/// </summary>
	public void InitializeSoundSource() {
		if(m_Root != null) {		
			m_AudioSource = new AudioSource[SOUNDSOURCEBYREGIMENT];
			for(int i=0; i<SOUNDSOURCEBYREGIMENT; i++) {
				m_AudioSource[i] = m_Root.gameObject.AddComponent<AudioSource>();
			}
		}
	}

	/// <summary>
	/// If the same clip is already playing on any source, the call does nothing, so repeated hits
	/// do not stack. Otherwise the first idle source plays the clip at the options SFX volume, and
	/// the clip is dropped if both sources are busy.
	/// </summary>
	public void PlaySound(AudioClip clip) {

		if(m_AudioSource == null) {
			InitializeSoundSource();
		}
		bool bIsPlaying = false;
		// we don't want to have several instance playing !
		for(int i = 0; i < SOUNDSOURCEBYREGIMENT; i++) {
			if(m_AudioSource[i] != null && m_AudioSource[i].isPlaying == true
			   && m_AudioSource[i].clip == clip) {
				return;
			}
		}

		// bIsPlaying stops the loop after the first idle source starts, so one call uses only one
		// source.
		for(int i=0; i<SOUNDSOURCEBYREGIMENT && bIsPlaying == false; i++) {
			if(m_AudioSource[i] != null && m_AudioSource[i].isPlaying == false) {
				m_AudioSource[i].volume = GameSingleton.Instance.saveData.m_OptionsInfo.fSfxVolume;
				m_AudioSource[i].clip = clip;
				m_AudioSource[i].Play();
				bIsPlaying = true;
			}
		}
	}

	/// <summary>
	/// Each unit keeps its current spot as its target and is pushed outward by the converted map
	/// edge minus the right limit. With unconverted widths 580 and 400 that is 180 toward negative
	/// x for the left side. Update then walks the units back in Move_Intro.
	/// </summary>
	public void SetIntroMode() {
		int	dir = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? -1 : 1;
		Vector3 dpos = new Vector3((Regiment.GetMapMaxX() - GetUnitXRight()) * dir, 0, 0);
		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				m_UnitArray[i].m_TargetPosition = m_UnitArray[i].m_unit.gameObject.transform.localPosition;
				Tools.TranslateInLocal(m_UnitArray[i].m_unit.gameObject.transform, dpos);
			}
		}
		m_MoveMode = RegMoveMode.Move_Intro;
	}

	/// <summary>
	/// Sends every unit to the map edge on its army's side while keeping its y. pos.x minus the
	/// parent's x gives the target in the unit's local space; for example, edge 580 and parent x
	/// 100 give local target 480. fCurrentX restores the edge value for the next unit.
	/// </summary>
	public virtual void Retreat() {

		float fCurrentX;
		
		int	dir = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left) ? -1 : 1;
		Vector3 pos;
		pos = new Vector3(GetMapMaxX() * dir, 0, 0);
		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				
				fCurrentX = pos.x;
				float retreatingUnitPosX = m_UnitArray[i].m_unit.gameObject.transform.localPosition.x + m_UnitArray[i].m_unit.gameObject.transform.parent.localPosition.x;
				pos.x -= (retreatingUnitPosX - m_UnitArray[i].m_unit.gameObject.transform.localPosition.x);
				pos.y = m_UnitArray[i].m_unit.gameObject.transform.localPosition.y;
				m_UnitArray[i].m_TargetPosition = pos;
				pos.x = fCurrentX;
			}
		}
		m_MoveMode = RegMoveMode.Move_Retire;
	}
	
	/// <summary>
	/// Both Reorganize overloads do nothing here.
	/// </summary>
	public virtual void Reorganize(bool bInit) {

	}
	public virtual void Reorganize(int nFormationId) {

	}

	/* Tactical Position */
	public void Move(int nArrowMask) {

		m_nLastMoveMask = nArrowMask;

		if(m_MoveMode == RegMoveMode.Move_Intro
			|| m_MoveMode == RegMoveMode.Move_Retire) {
			return;
		}
		
		int moveMask = CanMove();
		if(moveMask == 0 && m_MoveMode != RegMoveMode.Move_Charge) {
			return;
		}
		
		if(m_UnitInfo != null) {
			Vector3 vDir = GetDirVector(nArrowMask);
			bool bIsCharge = false;
			// With the base GetDirVector any non-zero direction has length 1, so every cavalry
			// move counts as a charge.
			if(m_UType == UNIT_TYPE.UType_Cavalry && vDir.magnitude >= 0.9f) {
				bIsCharge = true;
			}

			// Any actual move, by any unit type, switches the mode to Move_Charge, which StopMove
			// treats as stoppable.
			if(vDir != Vector3.zero) {
				m_MoveMode = RegMoveMode.Move_Charge;

				float speed = Time.deltaTime * m_UnitInfo.fUnitSpeed;
				vDir *= speed;

				// The root moves by the frame's step and each unit moves back by the same step, so
				// units stay put in the world and then walk toward their targets through Update.
				Tools.TranslateInLocal(m_Root.transform, vDir);

				for(int i = 0; i < m_UnitArray.Length; i++) {
					if(m_UnitArray[i] != null) {
						Vector2 reldir = m_UnitArray[i].m_TargetPosition - (Vector2)m_UnitArray[i].m_unit.gameObject.transform.localPosition;
						m_UnitArray[i].m_TargetPosition = (Vector2)m_UnitArray[i].m_unit.gameObject.transform.localPosition + reldir;
						Tools.TranslateInLocal(m_UnitArray[i].m_unit.gameObject.transform, -vDir);
						m_UnitArray[i].m_bIsCharge = bIsCharge;
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves the root straight to vTgt, dropping each axis the regiment cannot move along. For
	/// example, root (0,0), target (50,-20) and Down blocked give dpos (50,0) and last mask
	/// Right|Down, because requested directions are recorded even when blocked.
	/// </summary>
	public void MoveTo(Vector2 vTgt) {

		if(m_UnitInfo != null) {
			Vector3 rootPos = m_Root.transform.localPosition;
			Vector3 dpos = new Vector3(vTgt.x, vTgt.y, rootPos.z);

			dpos -= rootPos;

			int moveMask = CanMove();
			int nLastMask = 0;

			if(dpos.y > 0) {
				nLastMask |= ARROW_MASK.AM_Up;
				if(( moveMask & ARROW_MASK.AM_Up ) == 0) {
					dpos.y = 0;
				}
			}
			if(dpos.y < 0) {
				nLastMask |= ARROW_MASK.AM_Down;
				if(( moveMask & ARROW_MASK.AM_Down ) == 0) {
					dpos.y = 0;
				}
			}
			if(dpos.x > 0) {
				nLastMask |= ARROW_MASK.AM_Right;
				if(( moveMask & ARROW_MASK.AM_Right ) == 0){
					dpos.x = 0;
				}
			}
			if(dpos.x < 0) {
				nLastMask |= ARROW_MASK.AM_Left;
				if(( moveMask & ARROW_MASK.AM_Left ) == 0) {
					dpos.x = 0;
				}
			}
			
			m_nLastMoveMask = nLastMask;

			// As in Move, the root jumps by the whole delta and the units are counter-shifted so
			// they walk there over the following frames.
			if(dpos != Vector3.zero) {
				m_MoveMode = RegMoveMode.Move_Charge;

				Tools.TranslateInLocal(m_Root.transform, dpos);
				for(int i = 0; i < m_UnitArray.Length; i++) {
					if(m_UnitArray[i]!=null)
					{
						Vector2 reldir = m_UnitArray[i].m_TargetPosition - (Vector2)m_UnitArray[i].m_unit.gameObject.transform.localPosition;
						m_UnitArray[i].m_TargetPosition = (Vector2)m_UnitArray[i].m_unit.gameObject.transform.localPosition + reldir;
						Tools.TranslateInLocal(m_UnitArray[i].m_unit.gameObject.transform, -dpos);
					}
				}
			}
		}
	}

	/// <summary>
	/// Setting targets to the current positions halts the units, and then the root is recentred on
	/// them. Intro and retreat moves cannot be stopped.
	/// </summary>
	public void StopMove() {
		if(m_MoveMode == RegMoveMode.Move_Normal || m_MoveMode == RegMoveMode.Move_Charge) {
			for(int i=0; i<m_UnitArray.Length; i++) {
				if(m_UnitArray[i] != null) {
					m_UnitArray[i].m_TargetPosition = m_UnitArray[i].m_unit.gameObject.transform.localPosition;
				}
			}
			RecomputeRoot();
		}
	}

	public RegMoveMode GetMoveMode() {
		return m_MoveMode;
	}

	/// <summary>
	/// Each arrow bit counts only if CanMove allows it. When opposite arrows are both pressed, Left
	/// beats Right and Down beats Up. The result is normalised, so Right+Up gives about (0.707,
	/// 0.707).
	/// </summary>
	public virtual Vector3 GetDirVector(int nArrowMask) {
		int moveMask = CanMove();
		
		Vector3 vDir = Vector3.zero;

		if((nArrowMask & ARROW_MASK.AM_Right) != 0
			&& (moveMask & ARROW_MASK.AM_Right) != 0) {
			vDir.x = 1;
		}
		if((nArrowMask & ARROW_MASK.AM_Left) != 0
			&& (moveMask & ARROW_MASK.AM_Left) != 0) {
			vDir.x = -1;
		}
		if((nArrowMask & ARROW_MASK.AM_Up) != 0
			&& (moveMask & ARROW_MASK.AM_Up) != 0    ) {
			vDir.y = 1;
		}
		if((nArrowMask & ARROW_MASK.AM_Down) != 0
			&& (moveMask & ARROW_MASK.AM_Down) != 0) {
			vDir.y = -1;
		}
		
		if(vDir != Vector3.zero) {
			vDir.Normalize();
		}

		return vDir;
	}

	public virtual void Fire() {

	}

	public virtual void EndFire() {

	}

	public virtual void StopFire() {

	}

	/// <summary>
	/// Moves the root to the centre of the units' world bounding box, truncated to an integer;
	/// units at x 10 and 31 give 20. Units are then shifted by the old-minus-new root offset, and
	/// their targets are reset to where they stand.
	/// </summary>
	public void RecomputeRoot() {
		
		int		i = 0;
		int		nCount = 0;

		float	fPosX;
		float	fPosY;

		float	fMinX = 0;
		float	fMaxX = 0;
		float	fMinY = 0;
		float	fMaxY = 0;
		bool	bFirst = false;

		for(i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				fPosX = m_UnitArray[i].m_unit.gameObject.transform.position.x;
				fPosY = m_UnitArray[i].m_unit.gameObject.transform.position.y;

				if(!bFirst) {
					bFirst = true;
					fMinX = fMaxX = fPosX;
					fMinY = fMaxY = fPosY;
				} else {
					if(fPosX < fMinX) {
						fMinX = fPosX;
					}

					if(fPosX > fMaxX) {
						fMaxX = fPosX;
					}

					if(fPosY < fMinY) {
						fMinY = fPosY;
					}

					if(fPosY > fMaxY) {
						fMaxY = fPosY;
					}
				}

				nCount++;
			}
		}

		// With no surviving units the root is left where it is.
		if(nCount != 0) {

			fPosX = (int) ((fMaxX + fMinX) / 2);
			fPosY = (int) ((fMaxY + fMinY) / 2);

			Vector3 newVec = new Vector3(fPosX, fPosY, m_Root.transform.position.z);
			Vector3 diff = m_Root.transform.position - newVec;
			m_Root.transform.position = newVec;

			for(i = 0; i < m_UnitArray.Length; i++) {
				if(m_UnitArray[i] != null) {
					Tools.TranslateInLocal(m_UnitArray[i].m_unit.gameObject.transform, diff);
					m_UnitArray[i].m_TargetPosition = m_UnitArray[i].m_unit.gameObject.transform.localPosition;
				}
			}
		}
	}

	/// <summary>
	/// Returns 0 as soon as any unit reports it cannot move. Otherwise bounds are built from each
	/// unit's local position plus its parent's local position.
	/// </summary>
	public int CanMove() {

		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				if(m_UnitArray[i].CanMove() == false) {
					return 0;
				}
			}
		}

		float fMinX = 0;
		float fMaxX = 0;
		float fMinY = 0;
		float fMaxY = 0;
		
		for(int i=0; i<m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				float fPosX = m_UnitArray[i].m_unit.gameObject.transform.localPosition.x + m_UnitArray[i].m_unit.gameObject.transform.parent.localPosition.x;
				float fPosY = m_UnitArray[i].m_unit.gameObject.transform.localPosition.y + m_UnitArray[i].m_unit.gameObject.transform.parent.localPosition.y;

				if(fPosX < fMinX) {
					fMinX = fPosX;
				}
				if(fPosX > fMaxX) {
					fMaxX = fPosX;
				}
				
				if(fPosY < fMinY) {
					fMinY = fPosY;
				}
				if(fPosY > fMaxY) {
					fMaxY = fPosY;
				}
			}
		}
		
		// A direction is allowed when m_nMoveMask has it and the bound on that side is inside the
		// limit. For example, fMaxX 300 against a converted max of 500 allows Right. Cavalry may
		// always move horizontally.
		int nMoveMask = 0;
		
		if((m_nMoveMask & ARROW_MASK.AM_Right) != 0) {
			if(fMaxX < GetUnitMaxX() || m_UType == UNIT_TYPE.UType_Cavalry) {
				nMoveMask |= ARROW_MASK.AM_Right;
			}
		}
		if((m_nMoveMask & ARROW_MASK.AM_Left) != 0) {
			if(fMinX > GetUnitMinX() || m_UType == UNIT_TYPE.UType_Cavalry) {
				nMoveMask |= ARROW_MASK.AM_Left;
			}
		}
		
		if((m_nMoveMask & ARROW_MASK.AM_Up) != 0) {
			if(fMaxY < GetUnitMaxY()) {
				nMoveMask |= ARROW_MASK.AM_Up;
			}
		}
		if((m_nMoveMask & ARROW_MASK.AM_Down) != 0) {
			if(fMinY > GetUnitMinY()) {
				nMoveMask |= ARROW_MASK.AM_Down;
			}
		}
		
		return nMoveMask;
	}
	
	public void SetArmyInfos(Army Ar) {
		m_Army = Ar;
	}

	public void ReorganizeByFormation(RegFormation reg, bool bInit) {

		// Compaction first removes nulls, so grid slots follow array indices with no gaps.
		RecomputeUnitArray();

		// The grid is centred on the root. For example, 7 units with formation 3 columns, 4 rows,
		// spacing 40 and 30 give 3 columns and ceil(7/3)=3 rows, start (-40,-30), and unit 4 lands
		// at (0,0).
		int nCols = System.Math.Min(m_UnitArray.Length, reg.nCols);
		int nRows = System.Math.Min(m_UnitArray.Length / nCols + ((m_UnitArray.Length % nCols) == 0 ? 0 : 1), reg.nRows);

		int initialXPos = -((reg.nColSpace * (nCols - 1))/2);
		int initialYPos = -((reg.nRowSpace * (nRows - 1))/2);

		for(int i=0; i<m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {

				float posX = initialXPos + (i % nCols) * (reg.nColSpace);
				float posY = initialYPos + (i / nCols) * (reg.nRowSpace);
				Vector3 vPos = new Vector3(posX, posY, 0);

				// On init, units snap into place; otherwise only targets change and units walk
				// there.
				if(bInit == true) {
					m_UnitArray[i].m_unit.gameObject.transform.localPosition = vPos;
				}
				m_UnitArray[i].m_TargetPosition = vPos;

			}
		}
	}

	/// <summary>
	/// Compacts by moving the last entry into each null slot, so order is not kept. For example,
	/// [A,null,B,C] becomes [A,C,B].
	/// </summary>
	public void RecomputeUnitArray() {

		int nCount = m_UnitArray.Length;
		for(int i=0; i<nCount; ) {
			if(m_UnitArray[i] == null) {
				if(i < nCount - 1) {
					m_UnitArray[i] = m_UnitArray[nCount-1];
					m_UnitArray[nCount-1] = null;
				}
				nCount--;
			}
			else {
				i++;
			}
		}
		Array.Resize(ref m_UnitArray, nCount);
	}

	/// <summary>
	/// Each shot from another side with non-zero resistance is tested against every unit's hit
	/// rect. A hit ends the shot, and Hit returns true when the unit dies. Returns true when no
	/// unit remains.
	/// </summary>
	public bool Resolve(ref ShotContainer Sc, BattleField map) {

		/* Check collision between shots and us */
		for(int i = 0; i < Sc.m_BattleShotArray.Length; i++) {

			if( Sc.m_BattleShotArray[i].m_Infos.armySide != m_Army.GetArmySide() 
				&& Sc.m_BattleShotArray[i].m_Infos.fResistance != 0 ) {

				for(int j = 0; j < m_UnitArray.Length; j++) {
					if(m_UnitArray[j] != null) {

						Rect UnitRect = m_UnitArray[j].GetHitRect();
						if(Tools.IsRectIntersection(ref Sc.m_BattleShotArray[i].m_Rect, UnitRect, false)) {
							Sc.m_BattleShotArray[i].m_bIsEnded = true;
							if(m_UnitArray[j].Hit((int) Sc.m_BattleShotArray[i].m_Infos.fDamage)) {

								if(m_UType == UNIT_TYPE.UType_Cavalry) {
									// A dying cavalry unit leaves a loose horse at its position in
									// the regiment's parent space.
									FreeHorse(m_UnitArray[j].m_unit.transform.localPosition + m_UnitArray[j].m_unit.transform.parent.localPosition, map);
								}

								m_UnitArray[j].SetDeathUnit();
								// Detaching from the root stops later regiment moves from dragging
								// the body. The unit is raised by its height in z, plays its death
								// animation, is handed to the Army's dead list, and its slot is
								// nulled.
								m_UnitArray[j].m_unit.transform.parent = null;
								Tools.TranslateInLocal(m_UnitArray[j].m_unit.transform, new Vector3(0, 0, m_UnitArray[j].m_unit.height));
								m_UnitArray[j].PlayAnim(UNIT_ANIM.Anim_Death);
								m_UnitArray[j].SetSelected(false);
								m_Army.AddDeathUnit(m_UnitArray[j]);
								m_UnitArray[j] = null;

							}
							// The hit sound plays for every hit, fatal or not; PlaySound
							// suppresses duplicates.
							BattleAssetHolder AssetHolder = BattleSingleton.Instance.AssetHolder;
							switch(m_UType) {
							case UNIT_TYPE.UType_Infantry:	if(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_InfHitten] != null) {
																PlaySound(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_InfHitten]);
															}
															break;
							case UNIT_TYPE.UType_Cavalry:	if(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_CavHitten] != null) {
																PlaySound(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_CavHitten]);
															}
															break;
							case UNIT_TYPE.UType_Artillry:	if(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_ArtHitten] != null) {
																PlaySound(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_ArtHitten]);
															}
															break;
							}
							// A shot from a non-neutral side loses its resistance and stops at its
							// first unit; a neutral shot keeps going through the rest of this
							// regiment.
							if(Sc.m_BattleShotArray[i].m_Infos.armySide != ARMY_SIDE.AS_Neutral) {
								Sc.m_BattleShotArray[i].m_Infos.fResistance = 0;
								break;
							}
						}
					}
				}
			}
		}
		
		bool bDestroyed = true;
		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				bDestroyed = false;
			}
		}

		return bDestroyed;
	}

	/// <summary>
	/// Spawns the side's horse prefab under the camera transform at vPos. The horse faces right for
	/// the left-side army and otherwise gets x scale -1, and it moves at the configured cavalry
	/// speed.
	/// </summary>
	public void FreeHorse(Vector3 vPos, BattleField map) {
		BattleAssetHolder	AssetHolder = BattleSingleton.Instance.AssetHolder;
		GameConfig			gameConfig = GameSingleton.Instance.gameConfig;
		ARMY_SIDE			armySide = m_Army.GetArmySide();
		
		PackedSprite dhorse = null;
		if(armySide == ARMY_SIDE.AS_North && AssetHolder.NorthHorsePrefab != null) {
			dhorse = (GameObject.Instantiate(AssetHolder.NorthHorsePrefab) as PackedSprite);
			dhorse.transform.parent = m_Army.GetCamTransform();
			dhorse.transform.localPosition = vPos;
		}
		if(armySide == ARMY_SIDE.AS_South && AssetHolder.SouthHorsePrefab != null) {
			dhorse = (GameObject.Instantiate(AssetHolder.SouthHorsePrefab) as PackedSprite);
			dhorse.transform.parent = m_Army.GetCamTransform();
			dhorse.transform.localPosition = vPos;
		}
		if(dhorse != null) {
			Horse horseScript = dhorse.gameObject.GetComponent<Horse>();
			if(horseScript != null) {
				bool bDirection = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left);
				Vector3 vScale = Vector3.one;
				if(bDirection == false) {
					vScale.x = -1;
				}
				horseScript.SetInfos(vScale, map, vPos, bDirection, gameConfig.UnitInfoArray[(int) UNIT_TYPE.UType_Cavalry].fUnitSpeed);
			}
		}
	}

	/// <summary>
	/// Tests each unit's bottom-centre point against the river. Units with result MapR_Dead are
	/// destroyed without a death animation. Returns true when none remain.
	/// </summary>
	public bool ResolveBridge(BattleField map) {

		for(int i=0; i<m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				Rect rect = m_UnitArray[i].GetRect(false);
				Vector2 centerBottom = new Vector2(rect.x + rect.width / 2, rect.y);
				if(map.ResolveTheRiver(ref centerBottom, false) == MapReactor.MapR_Dead) {
					m_UnitArray[i].Destroy();
					m_UnitArray[i] = null;
				}
			}
		}
		
		bool bDestroyed = true;
		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				bDestroyed = false;
			}
		}
		
		return bDestroyed;
	}

	public virtual void ClearMoveMask() {
		m_nLastMoveMask = ARROW_MASK.AM_Nothing;
	}

	/// <summary>
	/// True as soon as any surviving unit accepts the point.
	/// </summary>
	public bool IsSelected(Vector2 vPos) {
		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				if(m_UnitArray[i].IsSelected(vPos) == true) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the virtual GetUnitX and GetUnitY, which by default read the first surviving unit.
	/// </summary>
	public Vector2 GetPointOfFire() {
		return new Vector2(GetUnitX(), GetUnitY());
	}

	/// <summary>
	/// Builds the bounds of unit positions and widens them by the hit-box extents of the last unit
	/// visited. The y origin uses the bottom-right y, and the height adds top-left y minus
	/// bottom-right y. With no units the result is (10000, 10000, 0, 0).
	/// </summary>
	public Rect GetZoneOfFire() {
		float fMinX = 10000, fMinY = 10000;
		float fMaxX = -10000, fMaxY = -10000;
		Vector2 vTopLeft = Vector2.zero;
		Vector2 vBottomRight = Vector2.zero;

		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				float fPosX = m_UnitArray[i].GetPosX();
				float fPosY = m_UnitArray[i].GetPosY();
				vTopLeft = m_UnitArray[i].GetHitTopLeft();
				vBottomRight = m_UnitArray[i].GetHitBottomRight();

				if(fPosX < fMinX) {
					fMinX = fPosX;
				}
				if(fPosX > fMaxX) {
					fMaxX = fPosX;
				}
				if(fPosY < fMinY) {
					fMinY = fPosY;
				}
				if(fPosY > fMaxY) {
					fMaxY = fPosY;
				}

			}
		}
		
		return new Rect(fMinX + vTopLeft.x, fMinY + vBottomRight.y, Mathf.Max(0, fMaxX - fMinX) + (vBottomRight.x - vTopLeft.x), Mathf.Max(0, fMaxY - fMinY) + (vTopLeft.y - vBottomRight.y));
	}

	/// <summary>
	/// Y of the first surviving unit, or 0 when none remain.
	/// </summary>
	public virtual float GetUnitY() {
		for(int i=0; i<m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				return m_UnitArray[i].GetPosY();
			}
		}
		return 0;
	}

	/// <summary>
	/// Foot height is unit y plus root y plus the sprite's BottomRight.y; GetUnitYFromLegY removes
	/// that same sprite offset.
	/// </summary>
	public float GetUnitLegY() {
		for(int i=0; i<m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				return m_UnitArray[i].m_unit.gameObject.transform.localPosition.y + m_Root.transform.localPosition.y
					+ m_UnitArray[i].m_unit.BottomRight.y;
			}
		}
		return 0;
	}

	public float GetUnitYFromLegY(float fLegY) {
		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				Debug.Log("#### fLegY: " + fLegY + " m_UnitArray[i].m_unit.BottomRight.y : " + m_UnitArray[i].m_unit.BottomRight.y);
				return fLegY - m_UnitArray[i].m_unit.BottomRight.y;
			}
		}
		return 0;
	}

	/// <summary>
	/// Height of the first surviving unit, or 0.
	/// </summary>
	public float GetUnitHeight() {
		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				return m_UnitArray[i].m_unit.height;
			}
		}
		return 0;
	}

	public virtual float GetUnitX() {
		for(int i=0; i<m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				return m_UnitArray[i].m_unit.gameObject.transform.localPosition.x + m_Root.transform.localPosition.x;
			}
		}
		return 0;
	}

	/// <summary>
	/// Counts slots, including null ones; GetSurvivorCount counts only living units.
	/// </summary>
	public int GetUnitsCount() {
		return m_UnitArray.Length;
	}
	/// <summary>
	/// An index past the end gives null, as does an emptied slot.
	/// </summary>
	public Units GetUnit(int nId) {
		if(nId < m_UnitArray.Length) {
			return m_UnitArray[nId];
		}
		return null;
	}
	public virtual float GetUnitSpeed() {
		return 0;
	}

	public void SetSelected(bool bIsSelect) {
		SetSelected(bIsSelect, true);
	}
	/// <summary>
	/// The marker shows only while selected and while a ground target is active. The enemy
	/// highlight follows selection, and the selection sound plays only for the player's army when
	/// bPlaySound is set.
	/// </summary>
	public void SetSelected(bool bIsSelect, bool bPlaySound) {
		for(int i=0; i<m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				m_UnitArray[i].SetSelected(bIsSelect);
			}
		}
		if(m_PsTarget != null) {
			m_PsTarget.gameObject.SetActiveRecursively(bIsSelect && m_bIsTargetPosition);
		}

		SelectTargetReg(bIsSelect);

		BattleAssetHolder	AssetHolder = BattleSingleton.Instance.AssetHolder;

		if(bPlaySound == true && bIsSelect == true && m_Army.m_bIsIA == false) {
			switch(m_UType) {
			case UNIT_TYPE.UType_Infantry:		if(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_SelInf] != null) {
													PlaySound(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_SelInf]);
												}
												break;
			case UNIT_TYPE.UType_Cavalry:		if(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_SelCav] != null) {
													PlaySound(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_SelCav]);
												}
												break;
			case UNIT_TYPE.UType_Artillry:		if(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_SelArt] != null) {
													PlaySound(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_SelArt]);
												}
												break;
			}
		}
	}

	/// <summary>
	/// Replaces any enemy target with a ground position: marker at z 200, animation 0. Setting the
	/// timer to -1 stops Update from auto-hiding the marker. This needs a marker and at least one
	/// slot.
	/// </summary>
	public void SetTargetPosition(Vector2 vPos) {
		if(m_PsTarget != null && m_UnitArray.Length > 0) {
			SelectTargetReg(false);
			m_pTargetReg = null;
			m_PsTarget.transform.localPosition = new Vector3(vPos.x, vPos.y, 200);
			m_PsTarget.gameObject.SetActiveRecursively(true);
			m_bIsTargetPosition = true;
			m_PsTarget.PlayAnim(0);
			m_fEnnemyTargetTime = -1;
		}
	}

	/// <summary>
	/// Moves the highlight from the old enemy to reg and shows animation 1 at z 100. The timestamp
	/// makes Update hide the marker after TARGETENNEMY_SHOWTIME; m_bIsTargetPosition is left
	/// unchanged.
	/// </summary>
	public void SetEnnemyTargetPosition(Vector2 vPos, Regiment reg) {
		if(m_PsTarget != null && m_UnitArray.Length > 0) {

			SelectTargetReg(false);
			m_pTargetReg = reg;
			SelectTargetReg(true);
			
			m_PsTarget.transform.localPosition = new Vector3(vPos.x, vPos.y, 100);
			m_PsTarget.gameObject.SetActiveRecursively(true);
			m_PsTarget.PlayAnim(1);
			m_fEnnemyTargetTime = Time.time;

			BattleAssetHolder AssetHolder = BattleSingleton.Instance.AssetHolder;
			if(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_Attack] != null) {
				PlaySound(AssetHolder.BattleSfxArray[(int)BattleSound.BSnd_Attack]);
			}
		}
	}

	public void SelectTargetReg(bool bSelect) {
		if(m_pTargetReg != null) {
			m_pTargetReg.SetTargeted(bSelect);
		}
	}

	public void SetTargeted(bool bTarget) {
		if(m_UnitArray != null) {
			for(int i=0; i<m_UnitArray.Length; i++) {
				if(m_UnitArray[i] != null) {
					m_UnitArray[i].SetTargetted(bTarget);
				}
			}
		}
	}

	/// <summary>
	/// The non-forced form leaves the marker up while the enemy-target timer is running.
	/// </summary>
	public void DisableTargetPosition(bool bForce) {
		if(m_PsTarget != null) {
			if(bForce == true || m_fEnnemyTargetTime == -1) {
				m_PsTarget.gameObject.SetActiveRecursively(false);
				m_bIsTargetPosition = false;
			}
		}
	}

	public void DisableTargetPosition() {
		DisableTargetPosition(false);
	}

	/// <summary>
	/// The base version computes nothing and returns ActR_Count.
	/// </summary>
	public virtual RegimentAction ComputeFire(Vector2 vTgt, float fHitPrecision, float fSpeed) {
		return RegimentAction.ActR_Count;
	}

	public int GetSurvivorCount() {

		int nTotal = 0;

		for(int i=0; i<m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				nTotal++;
			}
		}
		return nTotal;
	}

	/// <summary>
	/// Plays the standing animation on every unit that still has a sprite.
	/// </summary>
	public void Halte() {

		for(int i = 0; i < m_UnitArray.Length; i++) {
			if(m_UnitArray[i] != null) {
				if(m_UnitArray[i].m_unit != null)
					m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_StandLeft);
			}
		}
	}

	/// <summary>
	/// Fire offsets come from UnitInfo; the per-unit overloads fall back to the regiment-wide
	/// value.
	/// </summary>
	public virtual float GetfireOffsetY() {
		return m_UnitInfo.vFireOffset.y;
	}

	public virtual float GetfireOffsetY(int nUnit) {
		return GetfireOffsetY();
	}

	public virtual float GetfireOffsetX() {
		return m_UnitInfo.vFireOffset.x;
	}

	public virtual float GetfireOffsetX(int nUnit) {
		return GetfireOffsetX();
	}

	/// <summary>
	/// Horizontal limits go through width conversion, while the vertical limits are returned
	/// unconverted.
	/// </summary>
	public float GetUnitMinX() {
		return Tools.ConvertWidthToIPhoneResolution(UNIT_MIN_X);
	}

	public float GetUnitMaxX() {
		return Tools.ConvertWidthToIPhoneResolution(UNIT_MAX_X);
	}
	
	public static float GetMapMinX() {
		return Tools.ConvertWidthToIPhoneResolution(MAP_MIN_X);
	}

	public static float GetMapMaxX() {
		return Tools.ConvertWidthToIPhoneResolution(MAP_MAX_X);
	}

	public static float GetUnitMinY() {
		return UNIT_MIN_Y;
	}
	
	public static float GetUnitMaxY() {
		return UNIT_MAX_Y;
	}

	public float GetUnitXLeft() {
		return Tools.ConvertWidthToIPhoneResolution(UNIT_XLeft);
	}
	
	public float GetUnitXRight() {
		return Tools.ConvertWidthToIPhoneResolution(UNIT_XRight);
	}

}

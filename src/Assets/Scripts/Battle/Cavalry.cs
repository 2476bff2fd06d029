/*
 * Mounted regiment that rides across the whole map width. Initialize builds a camera-parented root
 * holding a configurable number of unit sprites and hooks their animation frames. Firing plays the
 * fire animation on each unit, and frame 1 of that animation spawns a zero-duration rectangular
 * damage area ahead of each rider. Update checks whether the whole group has ridden past the far
 * bound and, if so, resets the formation and returns the group to its starting edge in intro mode.
 * Movement input is translated into a direction, with a forward drift while charging.
 */
using UnityEngine;

public class Cavalry : Regiment {

	public Cavalry ()
	{
		m_UType = UNIT_TYPE.UType_Cavalry;
		// Cavalry bounds are the full map limits rather than the narrower per-unit range.
		UNIT_MIN_X = MAP_MIN_X;
		UNIT_MAX_X = MAP_MAX_X;
	}

	public override void Initialize(int nUnitCount, int nYPos) {	
		base.Initialize(nUnitCount, nYPos);
		GameConfig gConfig = GameSingleton.Instance.gameConfig;
		BattleAssetHolder assetHolder = BattleSingleton.Instance.AssetHolder;

		BATTLE_SIDE Bs = m_Army.GetBattleSide ();
		ARMY_SIDE As = m_Army.GetArmySide ();

		m_UnitInfo = gConfig.UnitInfoArray [(int)UNIT_TYPE.UType_Cavalry];
	 
		// Combines the cavalry capability bit with a direction bit chosen by which side of the
		// battle the army holds.
		m_nMoveMask = (int)UNIT_MOVE_CAP.MOVE_CAV | ((Bs == BATTLE_SIDE.BS_Left) ? ((int)UNIT_MOVE_CAP.MOVE_LEFT) : ((int)UNIT_MOVE_CAP.MOVE_RIGHT));
		//Generate the root
		m_Root = new GameObject ();
		Tools.SetParentCamera (m_Root, m_Army.GetCamTransform ().gameObject);
		m_Root.name = "Cav_Root_" + As;

		//Add the Target PS
		InitTargetPs ();

		//Reset the X * Y position
		ResetPosition (Bs, nYPos);

		//Reset the Formation Id
		m_nFormationId = 0;

		//Create the collection of units
		PackedSprite cavPrefab;
		if (As == ARMY_SIDE.AS_North) {
			cavPrefab = assetHolder.NorthCavPrefab;
		} else {
			cavPrefab = assetHolder.SouthCavPrefab;
		}
		m_nForceUnitCount = nUnitCount;
		// A forced count of -1 means the configured default count is used.
		int nCount = m_nForceUnitCount == -1 ? gConfig.BattleCavUnitsCount : m_nForceUnitCount;
		m_UnitArray = new Units[nCount];
		for (int i=0; i<nCount; ++i) {	
			m_UnitArray [i] = new Units (cavPrefab, m_Root, Bs);
			// Enables only animations 0 and 1 for each rider.
			m_UnitArray [i].m_AnimAvailableMask = 1 | (1 << 1);
			m_UnitArray [i].m_unit.SetAnimFrameDelegate (OnCavAnimEvent);
		}

		//Update the force
		Reorganize (true);//Init Case
		SetIntroMode ();
	}

	public void ResetPosition(BATTLE_SIDE Bs, int nYPos) {

		float fXPos = (Bs == BATTLE_SIDE.BS_Left) ? GetUnitXLeft () : GetUnitXRight ();
		float fYPos = GetYPos (nYPos);
		

		m_vPosition = new Vector3 (fXPos, fYPos, UNIT_Z);
		m_Root.transform.localPosition = m_vPosition;
		
	}
	
	public override bool Update(BattleField map)
	{
		bool bAlive = base.Update (map);
		if (!bAlive)
			return false;

		//Test to see if the cavalry you must restate in the cavalry again
		float fUnitMaxX = 0;
		float fUnitMinX = 0;
		bool bFirst = false;

		for (int i=0; i<m_UnitArray.Length; ++i) {	
			if (m_UnitArray[i] != null)
			{
				// Adds the root's local x so positions are compared in the root's parent space.
				float fUnitPosX = m_UnitArray[i].m_unit.transform.localPosition.x + m_UnitArray[i].m_unit.transform.parent.localPosition.x;
				// The bFirst flag makes the first live unit seed both extremes, so the zero start
				// values do not affect the result.
				if (fUnitPosX > fUnitMaxX || !bFirst)
				{
					fUnitMaxX = fUnitPosX; 
				}

				if (fUnitPosX < fUnitMinX || !bFirst)
				{
					fUnitMinX = fUnitPosX; 
				}
				bFirst = true;
			}
		}

		// A charge ends when no movement arrows were held last time.
		if (m_nLastMoveMask == 0 && m_MoveMode == RegMoveMode.Move_Charge ) 
		{
			Move(0);//Stop Operation 
		}

		BATTLE_SIDE Bs = m_Army.GetBattleSide ();
		// Triggers only once every rider has passed the far bound, with the least advanced rider
		// past max for the left side and the most advanced one below min for the right side. The
		// group is then reset to formation 0 at its starting x, keeping the current y.
		if ((Bs == BATTLE_SIDE.BS_Left && fUnitMinX >= GetUnitMaxX()) ||  (Bs == BATTLE_SIDE.BS_Right&& fUnitMaxX <= GetUnitMinX())) 
		{

			//Resume the Intro mode
			RecomputeRoot ();
			m_nFormationId = 0;
			Reorganize (true);//Init Case

			float fXPos = (Bs == BATTLE_SIDE.BS_Left) ? GetUnitXLeft () : GetUnitXRight ();
			m_vPosition = new Vector3 (fXPos, m_Root.transform.localPosition.y, UNIT_Z);
			m_Root.transform.localPosition = m_vPosition;

			SetIntroMode ();
		}
			
		return true;

	}

	public override void Reorganize(bool bInit) 
	{
		GameConfig gConfig = GameSingleton.Instance.gameConfig;

		//shift the formation
		if (!bInit)
		{
			// Cycles to the next formation, wrapping around, for example from index 2 to 0 when
			// there are three formations; the initial call keeps the current index.
			m_nFormationId = ++m_nFormationId % gConfig.CavalryFormation.Length;
			RecomputeRoot();
		}
		//Reorganize
		if (m_nFormationId < gConfig.CavalryFormation.Length) 
		{
			RegFormation rfFormation = gConfig.CavalryFormation [m_nFormationId];
			ReorganizeByFormation (rfFormation, bInit);
		}
	}

	public override void Reorganize(int nFormationId) 
	{
		GameConfig gConfig = GameSingleton.Instance.gameConfig;
		
		//Reorganize
		if (nFormationId < gConfig.CavalryFormation.Length && m_nFormationId != nFormationId )
		{
			m_nFormationId = nFormationId;
			RecomputeRoot ();
			RegFormation rfFormation = gConfig.CavalryFormation [m_nFormationId];
			ReorganizeByFormation (rfFormation, false);
		}
	}
	
	public override void Fire()
	{
		float fCurTime = Time.time;
		// Rate limit: a new volley is allowed only when more than fFireRate seconds have passed
		// since the last one.
		if ((fCurTime - m_fLastFireTime) > m_UnitInfo.fFireRate)
		{
			m_fLastFireTime = fCurTime;
			for (int i=0; i<m_UnitArray.Length; ++i) {	
				if (m_UnitArray[i] != null)
				{
					m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_Fire); 
				}
			}
			BattleAssetHolder bah = BattleSingleton.Instance.AssetHolder;
			if (bah.BattleSfxArray [(int)BattleSound.BSnd_CavHit] != null) {
				this.PlaySound (bah.BattleSfxArray [(int)BattleSound.BSnd_CavHit]);
			}
		}
	}
	
	/// <summary>
	/// On frame 1 of each rider's fire animation, a square hit area fFireRange wide is placed in
	/// front of the rider. For example, with range 40 at (100,50) on the left side, the rectangle
	/// is x 100, y 30, 40x40; on the right side x becomes 60.
	/// </summary>
	public void OnCavAnimEvent ( SpriteBase sprt , int a_frame ) 
	{
		if (sprt.CurAnimIndex == (int)UNIT_ANIM.Anim_Fire && a_frame == 1)
		{
			BATTLE_SIDE Bs = m_Army.GetBattleSide ();
			ARMY_SIDE As = m_Army.GetArmySide ();
			float fTime = 0;
			Vector3 vPos = sprt.gameObject.transform.localPosition + sprt.transform.parent.localPosition;
			vPos.y += GetfireOffsetY();
			vPos.x += (Bs == BATTLE_SIDE.BS_Left) ? GetfireOffsetX() : - GetfireOffsetX();

			Rect rShotRect = new Rect();
			rShotRect.y = vPos.y - m_UnitInfo.fFireRange /2;
			rShotRect.width = m_UnitInfo.fFireRange;
			rShotRect.height = m_UnitInfo.fFireRange;
			rShotRect.x = (Bs == BATTLE_SIDE.BS_Left) ? vPos.x : vPos.x - rShotRect.width; 

			// Duration 0 means the shot is flagged as ended the first time its Update sees any
			// elapsed time.
			BattleShot bSht = new BattleShot (vPos, rShotRect, fTime, As, ShotDamageType.Damage_Continue, m_UnitInfo.fFireDamage);//Time
			ShotContainer.Instance.AddShot (bSht);
		}
	}
	
	/// <summary>
	/// The left arrow gives +x and the right arrow gives -x, each only when the matching move
	/// capability is present; a blocked horizontal arrow sets the brake instead. If both arrows are
	/// allowed, right wins, and down overrides up. For example, left plus up normalizes to about
	/// (0.707, 0.707).
	/// </summary>
	public override Vector3 GetDirVector(int nArrowMask)
	{	
		Vector3 vDir = Vector3.zero;
		bool bBrake = false;
		int moveMask = CanMove ();
		if ((nArrowMask & (int)UNIT_ARROW_MASK.ARROW_LEFT) > 0) 
		{
			if ((moveMask & (int)UNIT_MOVE_CAP.MOVE_LEFT) > 0)
			{
				vDir.x = 1;
			}
			else
			{
				bBrake = true;
			}
		}
		if ((nArrowMask & (int)UNIT_ARROW_MASK.ARROW_RIGHT) > 0) 
		{
			if ((moveMask & (int)UNIT_MOVE_CAP.MOVE_RIGHT) > 0)
			{
				vDir.x = -1;
			}
			else
			{
				bBrake = true;
			}
		}
		
		if ( (nArrowMask & (int)UNIT_ARROW_MASK.ARROW_UP) > 0 && (moveMask & (int)UNIT_MOVE_CAP.MOVE_UP) > 0) 
		{
			vDir.y = 1;
		}
		
		if ((nArrowMask & (int)UNIT_ARROW_MASK.ARROW_DOWN) > 0 && (moveMask & (int)UNIT_MOVE_CAP.MOVE_DOWN) > 0) 
		{
			vDir.y = -1;
		}	

		if (vDir != Vector3.zero) 
		{
			vDir.Normalize ();
		}

		// While charging with no horizontal input and no brake, the group keeps drifting at half
		// strength toward the opposite side; this value is set after normalization.
		if (vDir.x == 0 && m_MoveMode
				== RegMoveMode.Move_Charge && bBrake == false) {	
			vDir.x = m_Army.GetBattleSide () == BATTLE_SIDE.BS_Left ? 0.5f : -0.5f;
		}

		//Update the brake of sub units
		for (int i=0; i<m_UnitArray.Length; ++i) {	
			if (m_UnitArray[i] != null)
			{
				m_UnitArray[i].m_bBrake = bBrake;
			}
		}
		return vDir;
	}


	/// <summary>
	/// Uses the first live rider only, offset by the root; 0 when none remain.
	/// </summary>
	public override float GetUnitY() 
	{
		for (int i=0; i<m_UnitArray.Length; ++i) {	
			if (m_UnitArray [i] != null) {
				return m_UnitArray [i].m_unit.gameObject.transform.localPosition.y + m_Root.transform.localPosition.y;
			}
		}
		return 0;
	}

	public override float GetUnitX() 
	{
		float fUnitX = base.GetUnitX ();
		if (m_MoveMode == RegMoveMode.Move_Charge)
		{
			// While charging, predicts one frame ahead along the charge direction.
			fUnitX += ((m_Army.GetBattleSide () == BATTLE_SIDE.BS_Left) ? 1 : -1) * Time.deltaTime * m_UnitInfo.fUnitSpeed;
		}
		return fUnitX; 
	}

	public override float GetUnitSpeed()  
	{
		if (m_MoveMode == RegMoveMode.Move_Charge)
		{
			return m_UnitInfo.fUnitSpeed;
		}
		else
		{
			return base.GetUnitSpeed(); 
		}
	}

	public override void Retreat() 
	{
		base.Retreat ();
		
		//Mirror the animation
		int dir = (m_Army.GetBattleSide () == BATTLE_SIDE.BS_Left) ? -1 : 1;
		for (int i=0; i<m_UnitArray.Length; ++i) {	
			if (m_UnitArray[i] != null)
			{
				Vector3 vScale1 = m_UnitArray [i].m_unit.transform.localScale;
				vScale1.x = Mathf.Abs (vScale1.x) * dir;
				m_UnitArray [i].m_unit.transform.localScale = vScale1;
			}
		}
	}
	
}

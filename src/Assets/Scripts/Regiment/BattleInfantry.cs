/*
 * Infantry regiment: Initialize builds a root object under the army's camera and fills it with
 * units from a side-specific prefab. Each unit's animation frames are routed to OnInfAnimEvent,
 * and then the first configured formation is applied. Fire, limited by the fire rate, plays
 * Anim_Fire in the front column and Anim_RunFight elsewhere. The bullet is created later, in the
 * frame callback, when either animation reaches frame 1. The front column is the last column for
 * the left side and column 0 for the right side. The fire-offset getters use the same rule to
 * choose vFireOffset or vFireOffset2.
 */
using UnityEngine;

public class Infantry : Regiment
{
	public Infantry()
	{
		m_UType = UNIT_TYPE.UType_Infantry;
	}
	
	public override void Initialize(int nUnitCount, int nYPos)
	{
		base.Initialize(nUnitCount, nYPos);
		GameConfig cm = GameSingleton.Instance.gameConfig;
		BattleAssetHolder bah = BattleSingleton.Instance.AssetHolder;
		
		BATTLE_SIDE battleSide = m_Army.GetBattleSide();
		ARMY_SIDE armySide = m_Army.GetArmySide();
		
		m_UnitInfo = cm.UnitInfoArray[(int)UNIT_TYPE.UType_Infantry];
		
		float xPos = (battleSide == BATTLE_SIDE.BS_Left)? this.GetUnitXLeft() : this.GetUnitXRight();
		float yPos = this.GetYPos(nYPos);
		m_vPosition = new Vector3(xPos, yPos, 0);
		
        m_Root = new GameObject();
		m_Root.name = "Inf_Root_" + armySide;
		Tools.SetParentCamera(m_Root, m_Army.GetCamTransform().gameObject);
		
		m_Root.transform.localPosition = m_vPosition;

        m_nFormationId = 0;
		InitTargetPs();

        PackedSprite unitPsPrefab;
		if(armySide == ARMY_SIDE.AS_North)
		{
            unitPsPrefab = bah.NorthInfPrefab;
		}
		else
		{
            unitPsPrefab = bah.SouthInfPrefab;
		}
		m_nForceUnitCount = nUnitCount;
		// A forced count of -1 means the configured BattleInfUnitsCount is used.
		int nAllUnitsCount = (m_nForceUnitCount == -1)?cm.BattleInfUnitsCount:m_nForceUnitCount;
		m_UnitArray = new Units[nAllUnitsCount];
		
		for(int i = 0; i < nAllUnitsCount; i++)
		{
			m_UnitArray[i] = new Units(unitPsPrefab, m_Root, battleSide);
            m_UnitArray[i].m_unit.SetAnimFrameDelegate(this.OnInfAnimEvent);
			m_UnitArray[i].m_bCanMoveWhenFire = false;
			m_UnitArray[i].m_AnimAvailableMask = 3;

		}
		
		this.Reorganize(true);
		this.SetIntroMode();
	}
	
	public override void Reorganize(bool bInit)
	{
        //increase the Regiment formation ID
		GameConfig cm = GameSingleton.Instance.gameConfig;
        if (!bInit)
        {
            // Each call after init moves to the next formation and wraps around; with 3
            // formations, id 2 becomes 0.
            m_nFormationId = (m_nFormationId + 1) % cm.InfantryFormation.Length;
			this.RecomputeRoot();
        }
		
		// Guards the lookup, for example when the formation array is empty at init.
		if(m_nFormationId < cm.InfantryFormation.Length)
		{
			RegFormation reg = cm.InfantryFormation[m_nFormationId];
			this.ReorganizeByFormation(reg, bInit);
		}
	}
	
	public override void Reorganize(int nFormationId)
	{
		GameConfig cm = GameSingleton.Instance.gameConfig;
		// Nothing happens for an out-of-range id or for the formation already in use.
		if(nFormationId < cm.InfantryFormation.Length && m_nFormationId != nFormationId)
		{
			m_nFormationId = nFormationId;
			this.RecomputeRoot();
			RegFormation reg = cm.InfantryFormation[m_nFormationId];
			this.ReorganizeByFormation(reg, false);
		}
	}
	
	public override void ClearMoveMask()
	{
		m_nLastMoveMask = ARROW_MASK.AM_Nothing;
	}
	
	public override void Fire()
	{
		float curTime = Time.time;
		GameConfig cm = GameSingleton.Instance.gameConfig;
		RegFormation reg = cm.InfantryFormation[m_nFormationId];
		
		// A shot is only allowed once more than fFireRate seconds have passed since the last
		// accepted call.
		if((curTime - m_fLastFireTime) > m_UnitInfo.fFireRate)
		{
			m_fLastFireTime = curTime;
			// With 4 columns on the left side, units 3, 7 and 11 (i % 4 == 3) play Anim_Fire and
			// the rest run-fight.
			int nCol = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left)? (reg.nCols - 1) : (0);
			for(int i = 0; i < m_UnitArray.Length; i ++)
			{
				int j = i % reg.nCols;
				if(m_UnitArray[i] != null)
				{
					if(j == nCol)
					{
						m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_Fire);
					}
					else
					{
						m_UnitArray[i].PlayAnim(UNIT_ANIM.Anim_RunFight);	
					}
				}
			}
			
			BattleAssetHolder bah = BattleSingleton.Instance.AssetHolder;
			
			if(bah.BattleSfxArray[(int)BattleSound.BSnd_InfHit] != null)
			{
	            this.PlaySound(bah.BattleSfxArray[(int)BattleSound.BSnd_InfHit]);
			}
			
		}
	}
	
	public void OnInfAnimEvent(SpriteBase sprt, int a_frame)
	{
		int nAnim = sprt.CurAnimIndex;		
		if(nAnim == (int)UNIT_ANIM.Anim_Fire || nAnim == (int)UNIT_ANIM.Anim_RunFight)
		{
			// Shots are made only on frame 1, so each animation cycle produces one bullet per
			// unit.
			if(a_frame == 1)
			{
				BATTLE_SIDE bSide = m_Army.GetBattleSide();
				
				ARMY_SIDE aSide = m_Army.GetArmySide();
				BattleAssetHolder bah = BattleSingleton.Instance.AssetHolder;
				// This value is range divided by speed; for example, range 300 and speed 150 give
				// 2.
				float flySpeed = m_UnitInfo.fFireRange / m_UnitInfo.fFireSpeed;
				
				// The sprite's local position plus its parent's local position gives the start
				// point in the parent's frame.
				Vector3 _vPosition = sprt.gameObject.transform.localPosition + sprt.transform.parent.localPosition;
				
				Vector3 _vDirector = new Vector3(1.0f, 0.0f, 0.0f);
				if(bSide == BATTLE_SIDE.BS_Right)
				{
					// The right side fires toward negative x, so the x offsets below are also
					// mirrored.
					_vDirector.x= -1.0f;
				}
				if(nAnim == (int)UNIT_ANIM.Anim_Fire)
				{
					_vPosition.y = _vPosition.y + m_UnitInfo.vFireOffset.y;
					
					_vPosition.x = ( bSide == BATTLE_SIDE.BS_Left )? 
					(_vPosition.x + m_UnitInfo.vFireOffset.x) : (_vPosition.x - m_UnitInfo.vFireOffset.x);
				}
				else
				{
					_vPosition.y = _vPosition.y + m_UnitInfo.vFireOffset2.y;
					
					_vPosition.x = ( bSide == BATTLE_SIDE.BS_Left )? 
					(_vPosition.x + m_UnitInfo.vFireOffset2.x) : (_vPosition.x - m_UnitInfo.vFireOffset2.x);
				}
				BattleShot shot = new BattleShot(bah.BattleBullet, _vPosition, _vDirector, 
					m_UnitInfo.fFireSpeed, flySpeed, aSide, ShotDamageType.Damage_Continue, m_UnitInfo.fFireDamage);	
				
				ShotContainer.Instance.AddShot(shot);
			}
		}
	}
	
	public override float GetUnitSpeed()
	{
		// AM_Right is checked first, so when both bits are set the speed is negative.
		if((m_nLastMoveMask & ARROW_MASK.AM_Right) != 0)
		{
			return -m_UnitInfo.fUnitSpeed;
		}
		else if((m_nLastMoveMask & ARROW_MASK.AM_Left) != 0)
		{
			return m_UnitInfo.fUnitSpeed;
		}
		return 0;
	}
	
	public override float GetfireOffsetY()
	{
		GameConfig cm = GameSingleton.Instance.gameConfig;
		RegFormation reg = cm.InfantryFormation[m_nFormationId];
		int nCol = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left)? (reg.nCols - 1) : (0);
		// Returns the front offset as soon as any front-column slot holds a unit, and vFireOffset2
		// only when none does.
		for(int i = 0; i < m_UnitArray.Length; i ++)
		{
			int j = i % reg.nCols;
			if(m_UnitArray[i] != null && j == nCol)
			{
				return m_UnitInfo.vFireOffset.y;
			}
		}
		return m_UnitInfo.vFireOffset2.y;
	}
	
	public virtual float GetfireOffsetY(int nUnit)
	{
		GameConfig cm = GameSingleton.Instance.gameConfig;
		RegFormation reg = cm.InfantryFormation[m_nFormationId];
		int nCol = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left)? (reg.nCols - 1) : (0);
		int j = nUnit % reg.nCols;
		// An empty slot returns 0 rather than either offset.
		if(m_UnitArray[nUnit] != null)
		{
			if(j == nCol)
			{
				return m_UnitInfo.vFireOffset.y;
			}
			return  m_UnitInfo.vFireOffset2.y;
		}
		return 0;
	}
	
	public override float GetfireOffsetX()
	{
		GameConfig cm = GameSingleton.Instance.gameConfig;
		RegFormation reg = cm.InfantryFormation[m_nFormationId];
		int nCol = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left)? (reg.nCols - 1) : (0);
		for(int i = 0; i < m_UnitArray.Length; i ++)
		{
			int j = i % reg.nCols;
			if(m_UnitArray[i] != null && j == nCol)
			{
				return m_UnitInfo.vFireOffset.x;
			}
		}
		return m_UnitInfo.vFireOffset2.x;
	}
	
	public virtual float GetfireOffsetX(int nUnit)
	{
		GameConfig cm = GameSingleton.Instance.gameConfig;
		RegFormation reg = cm.InfantryFormation[m_nFormationId];
		int nCol = (m_Army.GetBattleSide() == BATTLE_SIDE.BS_Left)? (reg.nCols - 1) : (0);
		int j = nUnit % reg.nCols;
		if(m_UnitArray[nUnit] != null)
		{
			if(j == nCol)
			{
				return m_UnitInfo.vFireOffset.x;
			}
			return  m_UnitInfo.vFireOffset2.x;
		}
		return 0;
	}
	
}

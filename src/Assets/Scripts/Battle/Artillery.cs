/*
 * Runs a charge-and-release cannon regiment. While fire is held, Fire is called repeatedly and
 * raises a gauge from 0 to 1 that wraps every CANON_JAUGE_TIME seconds. EndFire turns the current
 * gauge into a range, starts the fire animation and uses one ammunition. OnArtAnimEvent then
 * launches the ball on frame 4 toward that stored range. ComputeFire lets a controller judge when
 * the gauge is high enough for a target. At zero ammunition the regiment retreats and the army
 * moves its selection.
 */
using UnityEngine;

public class Artillery:Regiment
{
	public float CANON_JAUGE_TIME = 2.0f;
	public float CANON_ANIM_FIRE_TIME = 0.33f;

	private float m_fStartFireTime = -1.0f;
	private float m_fCannonValue = -1.0f;
	private float m_fLastFireRange = -1.0f;

	public Artillery()
	{
		m_UType = UNIT_TYPE.UType_Artillry;
	}

	public override void Initialize( int nUnitCount, int nYPos )
	{
		base.Initialize( nUnitCount, nYPos );
		GameConfig cfg = GameSingleton.Instance.gameConfig;
		BattleAssetHolder BAsset = BattleSingleton.Instance.AssetHolder;
		BATTLE_SIDE Bs = m_Army.GetBattleSide();
		ARMY_SIDE As = m_Army.GetArmySide();

		m_UnitInfo = cfg.UnitInfoArray[ (int)UNIT_TYPE.UType_Artillry ];
		// The cannon may only move up and down.
		m_nMoveMask = ARROW_MASK.AM_Up | ARROW_MASK.AM_Down;

		// Placed at this side's unit X, with Y taken from the slot index InitRegiment gave it.
		float fPos = Bs == BATTLE_SIDE.BS_Left ? GetUnitXLeft() : GetUnitXRight();
		float fYPos = GetYPos( nYPos );
		m_vPosition = new Vector3( fPos, fYPos, UNIT_Z );
		
		m_Root = new GameObject();
		Tools.SetParentCamera( m_Root, m_Army.GetCamTransform().gameObject );

		m_Root.name = "Art_Root_" + As;
		m_Root.transform.localPosition = m_vPosition;

		InitTargetPs();

		m_nFormationId = 0;
		
		// Units generations
		PackedSprite prefab;
		if( As == ARMY_SIDE.AS_North )
		{
			prefab = BAsset.NorthArtPrefab;
		}
		else
		{
			prefab = BAsset.SouthArtPrefab;
		}

		m_nForceUnitCount = nUnitCount;
		// A count of -1 means the configured artillery count.
		int nCount = (m_nForceUnitCount == -1 ) ? cfg.BattleArtUnitsCount : m_nForceUnitCount;
		m_UnitArray = new Units[ nCount ];

		for( int i=0; i < nCount; ++i )
		{
			m_UnitArray[i] = new Units( prefab, m_Root, Bs );
			m_UnitArray[i].m_AnimAvailableMask = (1 << (int)UNIT_ANIM.Anim_RunUp)|(1 << (int)UNIT_ANIM.Anim_StandLeft)|(1 << (int)UNIT_ANIM.Anim_Death)|(1 << (int)UNIT_ANIM.Anim_Fire);
			// Anim
			m_UnitArray[i].m_unit.SetAnimFrameDelegate( OnArtAnimEvent );
		}

		int nCannonAmmu = GameSingleton.Instance.GetBonusCount( As, ShopItemList.SI_CannonAmmunition );
		// Ammunition is the unit's base value plus any bought bonus for this army side.
		m_nAmmunition = m_UnitInfo.nAmmunition + nCannonAmmu;
		m_Army.SetHudCannonAmmunition( m_nAmmunition );

		Reorganize(true);
		SetIntroMode();
	}

	public override void Reorganize( bool bInit )
	{
		GameConfig cfg = GameSingleton.Instance.gameConfig;

		if(!bInit)
		{
			// Cycles through formations; for example, with 3 formations id 2 goes back to 0.
			// During init, formation 0 is kept.
			m_nFormationId = ( m_nFormationId + 1 ) % cfg.ArtilleryFormation.Length;
			RecomputeRoot();
		}

		if( m_nFormationId < cfg.ArtilleryFormation.Length )
		{
			RegFormation RF = cfg.ArtilleryFormation[ m_nFormationId ];
			ReorganizeByFormation( RF, bInit );
		}
	}

	public override void Fire()
	{
		if( m_MoveMode != RegMoveMode.Move_Retire )
		{
			// The first call only records the start time and shows an empty gauge; it leaves
			// m_fCannonValue at -1, so releasing right away fires nothing.
			if( m_fStartFireTime == -1.0f )
			{
				m_fStartFireTime = Time.time;

				m_Army.SetHudCannonValue( 0.0f );
			}
			else
			{
				// For example, 2.5 s after the start with a 2.0 s cycle gives 0.5 s, so the gauge
				// is 0.25.
				float fDelay = (Time.time - m_fStartFireTime) % CANON_JAUGE_TIME;
				m_fCannonValue = fDelay / CANON_JAUGE_TIME;
				m_Army.SetHudCannonValue( m_fCannonValue );
			}
		}
	}
	
	public override void EndFire()
	{
		if( m_fStartFireTime != -1.0f )
		{
			CannonFire();
			StopFire();
		}
	}

	public override void StopFire()
	{
		m_fStartFireTime = -1.0f;
		m_Army.SetHudCannonValue( -1 );
		m_fCannonValue = -1.0f;
	}

	public void CannonFire()
	{
		if( m_fCannonValue != -1.0f )
		{
			BattleAssetHolder BAsset = BattleSingleton.Instance.AssetHolder;
			// The range is stored for the animation event; for example, a fire range of 10 with
			// the gauge at 0.6 gives 6.
			m_fLastFireRange = ( m_UnitInfo.fFireRange * m_fCannonValue );

			for( int i=0; i < m_UnitArray.Length; ++i )
			{
				if( m_UnitArray[i] != null )
				{
					m_UnitArray[i].PlayAnim( UNIT_ANIM.Anim_Fire );
				}

				//Sound
				if( BAsset.BattleSfxArray[(int)BattleSound.BSnd_ArtFire] != null )
				{
					PlaySound( BAsset.BattleSfxArray[(int)BattleSound.BSnd_ArtFire] );
				}
			}

			m_fCannonValue = -1.0f;

			// At zero the regiment retreats and the army steps its selection away from it.
			m_nAmmunition--;
			m_Army.SetHudCannonAmmunition( m_nAmmunition );
			if( m_nAmmunition <= 0 )
			{
				Retreat();
				m_Army.RemoveArtillery();
			}
		}
	}

	public override RegimentAction ComputeFire( Vector2 vTgt, float fHitPrecision, float fSpeed )
	{
		BATTLE_SIDE B_side = m_Army.GetBattleSide();

		// Offsets the target X by the distance it covers in the time the shot needs.
		float dist = fSpeed * ( m_UnitInfo.fFireRange * m_fCannonValue ) / m_UnitInfo.fFireSpeed;
		float fP = ( (B_side == BATTLE_SIDE.BS_Left ) ? -1 : -1 ) * dist + vTgt.x;
		float fU = GetUnitX() + (B_side == BATTLE_SIDE.BS_Left ? GetfireOffsetX() : -GetfireOffsetX());
		float fDiffX = Mathf.Abs( fP - fU );
		// Turns the gap between the cannon muzzle and the target point into a gauge fraction; for
		// example, a gap of 5 with range 10 gives 0.5, so a gauge of 0.6 returns ActR_Endfire.
		float fMaxDist = fDiffX / m_UnitInfo.fFireRange;

		if( m_fCannonValue > fMaxDist )
		{
			return RegimentAction.ActR_Endfire;
		}

		return RegimentAction.ActR_Fire;
	}

	public void OnArtAnimEvent( SpriteBase sprt, int a_frame )
	{
		// Only frame 4 of the fire animation launches the ball, once per unit that plays it.
		if( sprt.CurAnimIndex == (int)UNIT_ANIM.Anim_Fire && a_frame == 4 )
		{
			BattleAssetHolder BAsset = BattleSingleton.Instance.AssetHolder;
			BATTLE_SIDE B_side = m_Army.GetBattleSide();
			
			float fSpeed = m_fLastFireRange / m_UnitInfo.fFireSpeed;
			// The spawn point adds the sprite's local position to its parent's, then the muzzle
			// offsets, mirrored for the right side.
			Vector3 vLocalPos = sprt.gameObject.transform.localPosition + sprt.transform.parent.localPosition;
			Vector3 vDir = new Vector3( 1, 0, 0 );
			if( B_side == BATTLE_SIDE.BS_Right )
			{
				vDir.x = -1;
			}

			vLocalPos.y += GetfireOffsetY();
			vLocalPos.x += (B_side == BATTLE_SIDE.BS_Left ? GetfireOffsetX() : -GetfireOffsetX());

			Vector3 vTarget = vLocalPos;
			// The impact point lies m_fLastFireRange ahead in the firing direction.
			vTarget.x += (B_side == BATTLE_SIDE.BS_Left ? m_fLastFireRange : -m_fLastFireRange);

			BattleShot bshot = new BattleShot( BAsset.BattleCannonBall, vLocalPos, vDir,
										m_UnitInfo.fFireSpeed, fSpeed, 
										ARMY_SIDE.AS_Neutral, ShotDamageType.Damage_End, m_UnitInfo.fFireDamage );

			bshot.SetCanonImpact( BAsset.BattleCannonBallImpact, vTarget );

			ShotContainer.Instance.AddShot( bshot );
		}
	}
}

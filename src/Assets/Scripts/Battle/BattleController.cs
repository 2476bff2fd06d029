using UnityEngine;

/// <summary>
/// Regiment strategie info.
/// </summary>
public class RegStrategieInfo
{
    public bool m_bIsActive; // Marker for flee strategie => we keep regiment in memory but it's not active in later resolution.
    public UNIT_TYPE m_ThisTroup; // Which troup i am : UType_FrontLine or UType_Secondary
    public UNIT_TYPE m_TargetTroup; // Which enemy troup i target : UType_FrontLine or UType_Secondary
    public UNIT_TYPE m_LastTargetTroup; // Last target troup use in limit strategie mode.
    public Vector2 m_TargetPos; // Move target
    public TroupAction m_LastAction; // Last resolved action for regiment - Move or Fire for example
    public SubAction m_LastSubAction; // The why of the last action :  NearestEnemy or TargetDied for example
    public float m_fLastTimeDecision; // Last decision time (Shoot and Move)
    public float m_fLastTimeSub; // Last troup switches decision time.
    public float m_fLastArtShootTime; // Hack artillery decrees accuracy error when distance frmo target increase.
    public float m_fTimeBeetwentwoShoot; // 2 tirs cannon ou mousquet jamais tirés au même moment.
    public float m_fHitPrecision; // For artillery only.
    public RegStrategieMove m_StratMove; // If represent a player input and we need to move the bridge => we need to lock move resolution for army.
};
/// <summary>
/// Base class regiment commiters.
/// </summary>
public class BattleController
{
    /// <summary>
    /// Default half-height of the bridge target box in GetMoveMask, kept when the map reports no
    /// bridge delta (-1).
    /// </summary>
    private const int CANNONBALL_SIZE = 8;
    #region Data members
    protected RegStrategieInfo[] m_RegStratInfos; // 2 strategies, one per regiment.
    public bool m_bIsSelectionShow = true;
    #endregion

    public virtual void Reset()
    {
        return;
    }

    public virtual void Destroy()
    {
        m_RegStratInfos = null;  
    }

    public virtual void Update(Army pArmy, Army pOpponent, BattleField map)
    {
        return;
    }

    /// <summary>
    /// Runs UpdateMove for every strategy slot; slots whose m_StratMove is RSMove_None return at
    /// once.
    /// </summary>
    public void UpdateRetreat(Army pArmy, BattleField map)
    {
        for (int nIndex = 0; nIndex < m_RegStratInfos.Length; ++nIndex)
            UpdateMove(pArmy, m_RegStratInfos[nIndex].m_ThisTroup, map);
    }

    /// <summary>
    /// Steps the regiment toward m_TargetPos and resets m_StratMove to RSMove_None once no move bit
    /// is left, so later calls return early. uType must index m_RegStratInfos.
    /// </summary>
    public void UpdateMove(Army pArmy, UNIT_TYPE uType, BattleField map)
    {
        GameConfig gameConfig = GameSingleton.Instance.gameConfig;
        Regiment reg = pArmy.GetRegiment(uType);
        RegStrategieInfo info = m_RegStratInfos[(int)uType];
        if (info.m_StratMove == RegStrategieMove.RSMove_None)
            return;
        if (reg != null)
        {
            BATTLE_SIDE Bs = pArmy.GetBattleSide();
            Vector2 vTgt = Vector2.zero;
            Rect rTgt = new Rect();
            vTgt = info.m_TargetPos;
            // The target box side is speed * deltaTime * 1.5. With speed 40 and deltaTime 0.02
            // that gives 1.2, so the box spans target -0.6 to target +0.6.
            float fMoveValue = (float)(gameConfig.UnitInfoArray[(int)uType].fUnitSpeed * Time.deltaTime * 1.5);
			rTgt.width = fMoveValue;
			rTgt.height = fMoveValue;
            rTgt.x = vTgt.x - fMoveValue / 2.0f;
            rTgt.y = vTgt.y - fMoveValue / 2.0f;

            // Passing true makes GetMoveMask use exact mode: leg Y and the plain box edges, with
            // no fire-range slack.
            int nMoveMask = GetMoveMask(reg, rTgt, Bs, map, true /* Force move at bridge end first.*/);
            if (nMoveMask != 0)
                reg.Move(nMoveMask);
            else
                info.m_StratMove = RegStrategieMove.RSMove_None;
            return;
        }
    }
    
    /// <summary>
    /// Returns the MoveActions bits that bring Reg toward rTgt, filtered by Reg.CanMove(). A result
    /// of 0 means arrived or blocked. rTgt is a copy, so a bridge redirect never reaches the
    /// caller.
    /// </summary>
    public int GetMoveMask(Regiment Reg, Rect rTgt, BATTLE_SIDE Bs, BattleField map, bool bForceTgt)
    {
        // Compute current target.
        Vector2 vCurTarget = new Vector2(rTgt.x + rTgt.width / 2.0f, rTgt.y + rTgt.height / 2.0f);
        // Kept apart from vCurTarget so a bridge redirect by ComputeBridgeTarget can be detected.
        Vector2 vCurTargetFix = vCurTarget;
        // Approach mode (true) aims to bring the target within fire range. Exact mode (false) aims
        // to put the units inside rTgt.
        bool bFirstMove = !bForceTgt;

        int nMoveMask = 0;
        // Compute units left/mean/right (X or Y).
        float fUnitsYMean = Reg.GetUnitY() + Reg.GetfireOffsetY();
        float fUnitsYLeg = Reg.GetUnitLegY();
        float fUnitsX = Reg.GetUnitX();
        // The fire offset is applied toward the enemy: added on the left side, subtracted on the
        // right.
        float fUnitsXEffective = fUnitsX + ((Bs == BATTLE_SIDE.BS_Left) ? 1 : -1) * Reg.GetfireOffsetX();

        // Prepare compute 2 borders delta, Y for X axis limits  and X for Y axis limits.
        // Block only units outside the border.
        float fBorderDeltaY = CANNONBALL_SIZE;
        float fBorderDeltaX = CANNONBALL_SIZE;

        // Artillery never takes the river or bridge path.
        bool bIsRiver = map.IsaRiver() && Reg.m_UType != UNIT_TYPE.UType_Artillry;
        if (bIsRiver)
        {
            Vector2 vUnits = new Vector2(fUnitsX, fUnitsYLeg);
            // Check if first move to bridge or first move to destination.
            SideInfo srcSideInfo = map.GetRiverSide(vUnits);
            // Called on every evaluation while the units stand on a gate side.
            if ((srcSideInfo.RSide == RiverSide.RS_GateLeft || srcSideInfo.RSide == RiverSide.RS_GateRight))
                Reg.Reorganize(1);
            // Compute target move.
            SideInfo dstSideInfo = map.GetRiverSide(vCurTarget);
            map.ComputeBridgeTarget(ref srcSideInfo, dstSideInfo, vUnits, ref vCurTargetFix);
            // Move target.
            if (vCurTargetFix != vCurTarget)
            {
                // Redirected to a bridge: this forces exact mode. The box has zero width, so the X
                // test aims at vCurTargetFix.x alone. Its height is 2 * delta, for example 16 with
                // the default 8.
                bFirstMove = false;
                float fDeltaY = map.GetBridgeDelta(srcSideInfo.nBridgeId);
                fBorderDeltaX = 0;
                if (fDeltaY != -1)
                    fBorderDeltaY = fDeltaY;
                rTgt.width = 2 * fBorderDeltaX;
                rTgt.height = 2 * fBorderDeltaY;
                rTgt.x = vCurTargetFix.x - fBorderDeltaX;
                rTgt.y = vCurTargetFix.y - fBorderDeltaY;
            }
        }
        // Compute Y axis.
        if (bFirstMove)
        {
            // Up is requested when Y is at or below the box bottom, so Y grows upward here. Both
            // bounds are inclusive.
            if (fUnitsYMean <= rTgt.y)
                nMoveMask |= (int)MoveActions.MA_Up;
            if (fUnitsYMean >= rTgt.y + rTgt.height)
                nMoveMask |= (int)MoveActions.MA_Down;
        }
        else
        {
            if (fUnitsYLeg <= rTgt.y)
                nMoveMask |= (int)MoveActions.MA_Up;
            if (fUnitsYLeg >= rTgt.y + rTgt.height)
                nMoveMask |= (int)MoveActions.MA_Down;
        }

        // Compute X axis : we dont need the squad to be perfectly centered, it's hard for future move resolutions, and don't look good.
        if (Reg.m_UType == UNIT_TYPE.UType_Infantry)
        {
            if (bFirstMove)
            {
                // With range 50 and a box at x 100, width 30, a left-side unit moves Right while X
                // < 70 (X + 50 < 120) and Left while X > 100. It holds still between the two.
                if ((fUnitsXEffective > rTgt.x && Bs == BATTLE_SIDE.BS_Left)
                    || (fUnitsXEffective - Reg.m_UnitInfo.fFireRange > rTgt.x - (rTgt.width * 2.0f / 3.0f) && Bs == BATTLE_SIDE.BS_Right))
                    nMoveMask |= (int)MoveActions.MA_Left;
                if ((fUnitsXEffective + Reg.m_UnitInfo.fFireRange < rTgt.x + (rTgt.width * 2.0f / 3.0f) && Bs == BATTLE_SIDE.BS_Left)
                    || (fUnitsXEffective < rTgt.x   && Bs == BATTLE_SIDE.BS_Right))
                    nMoveMask |= (int)MoveActions.MA_Right;
            }
            else
            {
                if (fUnitsX > rTgt.x + rTgt.width)
                    nMoveMask |= (int)MoveActions.MA_Left;
                if (fUnitsX < rTgt.x)
                    nMoveMask |= (int)MoveActions.MA_Right;
            }
        }
        if (Reg.m_UType == UNIT_TYPE.UType_Cavalry)
        {
            if (bFirstMove) // First check, if is possible to fire, the cavalry dont care border wich line is walked.
            {
                if ((fUnitsXEffective > rTgt.x && Bs == BATTLE_SIDE.BS_Right)
                    || (fUnitsXEffective < rTgt.x && fUnitsXEffective + Reg.m_UnitInfo.fFireRange > rTgt.x && Bs == BATTLE_SIDE.BS_Left))
                    nMoveMask |= (int)MoveActions.MA_Left;
                if ((fUnitsXEffective < rTgt.x && Bs == BATTLE_SIDE.BS_Left)
                    || (fUnitsXEffective > rTgt.x && fUnitsXEffective - Reg.m_UnitInfo.fFireRange < rTgt.x && Bs == BATTLE_SIDE.BS_Right))
                    nMoveMask |= (int)MoveActions.MA_Right;
                // If we are totally out.
                if ((nMoveMask & ((int)MoveActions.MA_Up | (int)MoveActions.MA_Down)) == 0)
                {
                    if (Bs == BATTLE_SIDE.BS_Left && fUnitsXEffective >= rTgt.x - 4.0f * Reg.m_UnitInfo.fFireRange
                        && fUnitsXEffective <= rTgt.x + 4.0f * Reg.m_UnitInfo.fFireRange)
                        nMoveMask |= (int)MoveActions.MA_Unit_In_Range;
                    if (Bs == BATTLE_SIDE.BS_Right && fUnitsXEffective >= rTgt.x - 4.0f * Reg.m_UnitInfo.fFireRange
                        && fUnitsXEffective <= rTgt.x + 4.0f * Reg.m_UnitInfo.fFireRange)
                        nMoveMask |= (int)MoveActions.MA_Unit_In_Range;
                }
            }
            else
            {
                if (fUnitsX > rTgt.x + rTgt.width)
                    nMoveMask |= (int)MoveActions.MA_Left;
                if (fUnitsX < rTgt.x)
                    nMoveMask |= (int)MoveActions.MA_Right;
            }

            // Can be out of table X in some situation : if cavalry is outside enemy infs and row distance is less than column distance.
            if (((nMoveMask & ((int)MoveActions.MA_Up | (int)MoveActions.MA_Down)) != 0) && Mathf.Abs(fUnitsYMean - rTgt.y) > Mathf.Abs(fUnitsXEffective - rTgt.x))
            {
                // Vertical distance dominates, so the horizontal bits are replaced by one fixed
                // per side: Left for BS_Left, Right for BS_Right.
                nMoveMask &= ~((int)MoveActions.MA_Left | (int)MoveActions.MA_Right);
                nMoveMask |= (Bs == BATTLE_SIDE.BS_Left) ? (int)MoveActions.MA_Left : (int)MoveActions.MA_Right;
            }
        }

        // MA_Unit_In_Range is always accepted, so the flag survives even when CanMove blocks every
        // direction.
        int nAcceptMask = Reg.CanMove() | (int)MoveActions.MA_Unit_In_Range;
        return nMoveMask & nAcceptMask;
    }

    /// <summary>
    /// True when any of my units' fire segment crosses any enemy hit rect. Null regiments give
    /// false and null units are skipped. The first hit in index order wins. Only vTgt.x is written
    /// (the rect's centre X); vTgt.y is left as passed.
    /// </summary>
    public bool IsInLineOfFire(Regiment RMe, Regiment ROther, BATTLE_SIDE Bs, ref Vector2 vTgt)
    {
        if (RMe == null || ROther == null)
            return false;
        float fDelta = ((Bs == BATTLE_SIDE.BS_Left) ? 1 : -1) * RMe.m_UnitInfo.fFireRange;
        int nIIndex, nJIndex;
        Units uMe;
        Units uThem;
        int nNbMe = RMe.GetUnitsCount();
        int nNbThem = ROther.GetUnitsCount();
        for (nIIndex = 0; nIIndex < nNbMe; ++nIIndex)
        {
            uMe = RMe.GetUnit(nIIndex);
            if (uMe != null)
            {
                float fPosX = uMe.GetPosX() + ((Bs == BATTLE_SIDE.BS_Left) ? 1 : -1) * RMe.GetfireOffsetX();
                float fPosY = uMe.GetPosY() + RMe.GetfireOffsetY(nIIndex);
                // Ordered so that fStart <= fEnd on both sides. A right-side unit at x 200 with
                // range 50 covers 150..200.
                float fStart = fDelta > 0 ? fPosX : fPosX + fDelta;
                float fEnd = fDelta > 0 ? fPosX + fDelta : fPosX;
                for (nJIndex = 0; nJIndex < nNbThem; ++nJIndex)
                {
                    uThem = ROther.GetUnit(nJIndex);
                    if (uThem != null)
                    {
                        Rect rThem = uThem.GetHitRect();
                        // All four edges are inclusive. The unit's fire Y must fall inside the
                        // rect's height.
                        if (fPosY >= rThem.y && fPosY <= rThem.y + rThem.height && fStart <= rThem.x + rThem.width && fEnd >= rThem.x)
                        {
                            vTgt.x = rThem.x + rThem.width / 2.0f;
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
}

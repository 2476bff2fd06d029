/*
 * Builds every tuning table for this mode: 18 origin presets, 18 editable custom slots, and one
 * minimum and one maximum set. Init first creates a CAP_Params with a distinct prefix in every
 * slot. It then writes nine literal presets into the attacker half, copies them into the defender
 * half, and finally copies all origin slots into the custom slots. Each Copy reads a slot that
 * must already be filled, so neither copy loop can move above the presets. Lookups use the base
 * Settings index formula: attacker presets sit at 0 to 8 and defender ones at 9 to 17.
 */
using UnityEngine;

public class CAP_Settings : Settings
{
    public CAP_Settings() : base()
    {
    }

	public override void Init()
	{
        // PT_COUNT gives 9 pairings of player and enemy difficulty, so each array gets 9 ×
        // PS_COUNT (2) = 18 slots: index i for the attacker side and i + 9 for the defender side.
        m_nDifficultyCount = (int)PARAMS_TYPE.PT_COUNT;
        m_originParams = new CAP_Params[m_nDifficultyCount * (int)PARAMS_SIDE.PS_COUNT];
        m_customParams = new CAP_Params[m_nDifficultyCount * (int)PARAMS_SIDE.PS_COUNT];
        // Each pass creates the attacker and defender slot of one pairing in both arrays. The
        // prefix carries the side letter and the pairing number: i = 4 gives "CAP_ORIGIN_A_4-" and
        // "CAP_CUSTOM_D_4-", so all 38 instances, min and max included, get distinct prefixes.
        for (int i = 0; i < m_nDifficultyCount; ++i)
        {
            m_originParams[i] = new CAP_Params();
            m_originParams[i].m_sPrefix = "CAP_ORIGIN_A_" + i + "-";
            m_customParams[i] = new CAP_Params();
            m_customParams[i].m_sPrefix = "CAP_CUSTOM_A_" + i+ "-";
            m_originParams[i + m_nDifficultyCount] = new CAP_Params();
            m_originParams[i + m_nDifficultyCount].m_sPrefix = "CAP_ORIGIN_D_" + i + "-";
            m_customParams[i + m_nDifficultyCount] = new CAP_Params();
            m_customParams[i + m_nDifficultyCount].m_sPrefix = "CAP_CUSTOM_D_" + i + "-";
        }
        // The bounds sets live outside both arrays, so the copy loops below never touch them and
        // they keep only the values written at the end of Init.
        m_minParams = new CAP_Params();
        m_minParams.m_sPrefix = "CAP_MIN-";
        m_maxParams = new CAP_Params();
        m_maxParams.m_sPrefix = "CAP_MAX-";

        // The casts below succeed only because the loop above put a CAP_Params in every slot; a
        // plain Params there would throw InvalidCastException.
        CAP_Params curParams;

        // EASY VS EASY
        curParams = (CAP_Params)m_originParams[(int)PARAMS_TYPE.PT_E_E];
        // Across the nine presets, the enemy values follow the second difficulty of the pairing:
        // enemy count 10/13/16, all enemy delays, enemies at the same time 1/2/3 and hiding places
        // used 4/5/7. Heart lives (5/4/3) and the empty hide speed (0.25/0.3/0.35) follow the
        // first difficulty. Every other field has the same value in all nine.
        curParams.m_nEnemyCount = 10;
        curParams.m_fEnemyIdleDelayMin = 3.0f;
        curParams.m_fEnemyIdleDelayMax = 6.0f;
        curParams.m_fEnemyShootDelayMin = 1.0f;
        curParams.m_fEnemyShootDelayMax = 2.0f;
        curParams.m_fEnemyHideDelayMin = 1.5f;
        curParams.m_fEnemyHideDelayMax = 2.0f;
        curParams.m_fEnemyShowDelayMin = 3.0f;
        curParams.m_fEnemyShowDelayMax = 6.0f;
        curParams.m_nEnemyAtSameTime = 1;
        curParams.m_fEnemyTimeToSpawn = 2.0f;
        curParams.m_fEnemyEndPercentDelay = 50.0f;
        curParams.m_nHeartLifeCount = 5;
        curParams.m_fPlayerIdleDelayMin = 4.0f;
        curParams.m_fPlayerIdleDelayMax = 6.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.25f;
        curParams.m_fPlayerHideFullSpeed = 0.3f;
        curParams.m_fPlayerShootDelay = 0.6f;
        // No preset uses more hiding places than the 7 it has; the pairings against a hard enemy
        // use all seven.
        curParams.m_nHidingPlaceCount = 7;
        curParams.m_nHidingPlaceUsed = 4;
        curParams.m_nBulletCount = 10;
        curParams.m_fBulletReloadTime = 0.2f;

        // EASY VS NORMAL
        curParams = (CAP_Params)m_originParams[(int)PARAMS_TYPE.PT_E_N];
        curParams.m_nEnemyCount = 13;
        curParams.m_fEnemyIdleDelayMin = 2.5f;
        curParams.m_fEnemyIdleDelayMax = 5.5f;
        curParams.m_fEnemyShootDelayMin = 0.75f;
        curParams.m_fEnemyShootDelayMax = 1.75f;
        curParams.m_fEnemyHideDelayMin = 1.0f;
        curParams.m_fEnemyHideDelayMax = 1.75f;
        curParams.m_fEnemyShowDelayMin = 2.5f;
        curParams.m_fEnemyShowDelayMax = 6.0f;
        curParams.m_nEnemyAtSameTime = 2;
        curParams.m_fEnemyTimeToSpawn = 2.0f;
        curParams.m_fEnemyEndPercentDelay = 50.0f;
        curParams.m_nHeartLifeCount = 5;
        curParams.m_fPlayerIdleDelayMin = 4.0f;
        curParams.m_fPlayerIdleDelayMax = 6.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.25f;
        curParams.m_fPlayerHideFullSpeed = 0.3f;
        curParams.m_fPlayerShootDelay = 0.6f;
        curParams.m_nHidingPlaceCount = 7;
        curParams.m_nHidingPlaceUsed = 5;
        curParams.m_nBulletCount = 10;
        curParams.m_fBulletReloadTime = 0.2f;

        // EASY VS HARD
        curParams = (CAP_Params)m_originParams[(int)PARAMS_TYPE.PT_E_H];
        curParams.m_nEnemyCount = 16;
        curParams.m_fEnemyIdleDelayMin = 2.25f;
        curParams.m_fEnemyIdleDelayMax = 5.0f;
        curParams.m_fEnemyShootDelayMin = 0.5f;
        curParams.m_fEnemyShootDelayMax = 1.25f;
        curParams.m_fEnemyHideDelayMin = 0.75f;
        curParams.m_fEnemyHideDelayMax = 1.5f;
        curParams.m_fEnemyShowDelayMin = 2.25f;
        curParams.m_fEnemyShowDelayMax = 6.0f;
        curParams.m_nEnemyAtSameTime = 3;
        curParams.m_fEnemyTimeToSpawn = 2.0f;
        curParams.m_fEnemyEndPercentDelay = 50.0f;
        curParams.m_nHeartLifeCount = 5;
        curParams.m_fPlayerIdleDelayMin = 4.0f;
        curParams.m_fPlayerIdleDelayMax = 6.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.25f;
        curParams.m_fPlayerHideFullSpeed = 0.3f;
        curParams.m_fPlayerShootDelay = 0.6f;
        curParams.m_nHidingPlaceCount = 7;
        curParams.m_nHidingPlaceUsed = 7;
        curParams.m_nBulletCount = 10;
        curParams.m_fBulletReloadTime = 0.2f;

        // NORMAL VS EASY
        curParams = (CAP_Params)m_originParams[(int)PARAMS_TYPE.PT_N_E];
        // Pairings that start with Normal repeat the enemy values of the matching Easy row and
        // change only heart lives to 4 and the empty hide speed to 0.3.
        curParams.m_nEnemyCount = 10;
        curParams.m_fEnemyIdleDelayMin = 3.0f;
        curParams.m_fEnemyIdleDelayMax = 6.0f;
        curParams.m_fEnemyShootDelayMin = 1.0f;
        curParams.m_fEnemyShootDelayMax = 2.0f;
        curParams.m_fEnemyHideDelayMin = 1.5f;
        curParams.m_fEnemyHideDelayMax = 2.0f;
        curParams.m_fEnemyShowDelayMin = 3.0f;
        curParams.m_fEnemyShowDelayMax = 6.0f;
        curParams.m_nEnemyAtSameTime = 1;
        curParams.m_fEnemyTimeToSpawn = 2.0f;
        curParams.m_fEnemyEndPercentDelay = 50.0f;
        curParams.m_nHeartLifeCount = 4;
        curParams.m_fPlayerIdleDelayMin = 4.0f;
        curParams.m_fPlayerIdleDelayMax = 6.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.3f;
        curParams.m_fPlayerHideFullSpeed = 0.3f;
        curParams.m_fPlayerShootDelay = 0.6f;
        curParams.m_nHidingPlaceCount = 7;
        curParams.m_nHidingPlaceUsed = 4;
        curParams.m_nBulletCount = 10;
        curParams.m_fBulletReloadTime = 0.2f;

        // NORMAL VS NORMAL
        curParams = (CAP_Params)m_originParams[(int)PARAMS_TYPE.PT_N_N];
        curParams.m_nEnemyCount = 13;
        curParams.m_fEnemyIdleDelayMin = 2.5f;
        curParams.m_fEnemyIdleDelayMax = 5.5f;
        curParams.m_fEnemyShootDelayMin = 0.75f;
        curParams.m_fEnemyShootDelayMax = 1.75f;
        curParams.m_fEnemyHideDelayMin = 1.0f;
        curParams.m_fEnemyHideDelayMax = 1.75f;
        curParams.m_fEnemyShowDelayMin = 2.5f;
        curParams.m_fEnemyShowDelayMax = 6.0f;
        curParams.m_nEnemyAtSameTime = 2;
        curParams.m_fEnemyTimeToSpawn = 2.0f;
        curParams.m_fEnemyEndPercentDelay = 50.0f;
        curParams.m_nHeartLifeCount = 4;
        curParams.m_fPlayerIdleDelayMin = 4.0f;
        curParams.m_fPlayerIdleDelayMax = 6.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.3f;
        curParams.m_fPlayerHideFullSpeed = 0.3f;
        curParams.m_fPlayerShootDelay = 0.6f;
        curParams.m_nHidingPlaceCount = 7;
        curParams.m_nHidingPlaceUsed = 5;
        curParams.m_nBulletCount = 10;
        curParams.m_fBulletReloadTime = 0.2f;

        // NORMAL VS HARD
        curParams = (CAP_Params)m_originParams[(int)PARAMS_TYPE.PT_N_H];
        curParams.m_nEnemyCount = 16;
        curParams.m_fEnemyIdleDelayMin = 2.25f;
        curParams.m_fEnemyIdleDelayMax = 5.0f;
        curParams.m_fEnemyShootDelayMin = 0.5f;
        curParams.m_fEnemyShootDelayMax = 1.25f;
        curParams.m_fEnemyHideDelayMin = 0.75f;
        curParams.m_fEnemyHideDelayMax = 1.5f;
        curParams.m_fEnemyShowDelayMin = 2.25f;
        curParams.m_fEnemyShowDelayMax = 6.0f;
        curParams.m_nEnemyAtSameTime = 3;
        curParams.m_fEnemyTimeToSpawn = 2.0f;
        curParams.m_fEnemyEndPercentDelay = 50.0f;
        curParams.m_nHeartLifeCount = 4;
        curParams.m_fPlayerIdleDelayMin = 4.0f;
        curParams.m_fPlayerIdleDelayMax = 6.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.3f;
        curParams.m_fPlayerHideFullSpeed = 0.3f;
        curParams.m_fPlayerShootDelay = 0.6f;
        curParams.m_nHidingPlaceCount = 7;
        curParams.m_nHidingPlaceUsed = 7;
        curParams.m_nBulletCount = 10;
        curParams.m_fBulletReloadTime = 0.2f;

        // HARD VS EASY
        curParams = (CAP_Params)m_originParams[(int)PARAMS_TYPE.PT_H_E];
        // Pairings that start with Hard lower heart lives to 3 and raise the empty hide speed to
        // 0.35; the rest matches the Easy row with the same enemy difficulty.
        curParams.m_nEnemyCount = 10;
        curParams.m_fEnemyIdleDelayMin = 3.0f;
        curParams.m_fEnemyIdleDelayMax = 6.0f;
        curParams.m_fEnemyShootDelayMin = 1.0f;
        curParams.m_fEnemyShootDelayMax = 2.0f;
        curParams.m_fEnemyHideDelayMin = 1.5f;
        curParams.m_fEnemyHideDelayMax = 2.0f;
        curParams.m_fEnemyShowDelayMin = 3.0f;
        curParams.m_fEnemyShowDelayMax = 6.0f;
        curParams.m_nEnemyAtSameTime = 1;
        curParams.m_fEnemyTimeToSpawn = 2.0f;
        curParams.m_fEnemyEndPercentDelay = 50.0f;
        curParams.m_nHeartLifeCount = 3;
        curParams.m_fPlayerIdleDelayMin = 4.0f;
        curParams.m_fPlayerIdleDelayMax = 6.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.35f;
        curParams.m_fPlayerHideFullSpeed = 0.3f;
        curParams.m_fPlayerShootDelay = 0.6f;
        curParams.m_nHidingPlaceCount = 7;
        curParams.m_nHidingPlaceUsed = 4;
        curParams.m_nBulletCount = 10;
        curParams.m_fBulletReloadTime = 0.2f;

        // HARD VS NORMAL
        curParams = (CAP_Params)m_originParams[(int)PARAMS_TYPE.PT_H_N];
        curParams.m_nEnemyCount = 13;
        curParams.m_fEnemyIdleDelayMin = 2.5f;
        curParams.m_fEnemyIdleDelayMax = 5.5f;
        curParams.m_fEnemyShootDelayMin = 0.75f;
        curParams.m_fEnemyShootDelayMax = 1.75f;
        curParams.m_fEnemyHideDelayMin = 1.0f;
        curParams.m_fEnemyHideDelayMax = 1.75f;
        curParams.m_fEnemyShowDelayMin = 2.5f;
        curParams.m_fEnemyShowDelayMax = 6.0f;
        curParams.m_nEnemyAtSameTime = 2;
        curParams.m_fEnemyTimeToSpawn = 2.0f;
        curParams.m_fEnemyEndPercentDelay = 50.0f;
        curParams.m_nHeartLifeCount = 3;
        curParams.m_fPlayerIdleDelayMin = 4.0f;
        curParams.m_fPlayerIdleDelayMax = 6.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.35f;
        curParams.m_fPlayerHideFullSpeed = 0.3f;
        curParams.m_fPlayerShootDelay = 0.6f;
        curParams.m_nHidingPlaceCount = 7;
        curParams.m_nHidingPlaceUsed = 5;
        curParams.m_nBulletCount = 10;
        curParams.m_fBulletReloadTime = 0.2f;

        // HARD VS HARD
        curParams = (CAP_Params)m_originParams[(int)PARAMS_TYPE.PT_H_H];
        curParams.m_nEnemyCount = 16;
        curParams.m_fEnemyIdleDelayMin = 2.25f;
        curParams.m_fEnemyIdleDelayMax = 5.0f;
        curParams.m_fEnemyShootDelayMin = 0.5f;
        curParams.m_fEnemyShootDelayMax = 1.25f;
        curParams.m_fEnemyHideDelayMin = 0.75f;
        curParams.m_fEnemyHideDelayMax = 1.5f;
        curParams.m_fEnemyShowDelayMin = 2.25f;
        curParams.m_fEnemyShowDelayMax = 6.0f;
        curParams.m_nEnemyAtSameTime = 3;
        curParams.m_fEnemyTimeToSpawn = 2.0f;
        curParams.m_fEnemyEndPercentDelay = 50.0f;
        curParams.m_nHeartLifeCount = 3;
        curParams.m_fPlayerIdleDelayMin = 4.0f;
        curParams.m_fPlayerIdleDelayMax = 6.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.35f;
        curParams.m_fPlayerHideFullSpeed = 0.3f;
        curParams.m_fPlayerShootDelay = 0.6f;
        curParams.m_nHidingPlaceCount = 7;
        curParams.m_nHidingPlaceUsed = 7;
        curParams.m_nBulletCount = 10;
        curParams.m_fBulletReloadTime = 0.2f;

        // Runs only after all nine presets are written. Slot i + 9 takes whatever CAP_Params.Copy
        // transfers from attacker preset i, so each pairing's defender entry starts from its
        // attacker entry. Running this loop before the presets would copy unset fields.
        for (int i = 0; i < m_nDifficultyCount; ++i)
        {
            m_originParams[i + m_nDifficultyCount].Copy(m_originParams[i]);
        }

        // Covers all 18 slots, including the defender ones just filled, so it has to stay after
        // the loop above. The base class's LoadCustomParams and SaveCustomParams act only on this
        // custom array.
        for (int i = 0; i < m_nDifficultyCount * (int)PARAMS_SIDE.PS_COUNT; ++i)
        {
            m_customParams[i].Copy(m_originParams[i]);
        }

        // Lower bounds, written after the copy loops and stored by Init without being applied to
        // any preset. Each field here is at or below the value of every preset: enemy count 1
        // against 10 to 16, heart lives 1 against 3 to 5, bullets 5 against 10.
        curParams = (CAP_Params)m_minParams;
        curParams.m_nEnemyCount = 1;
        curParams.m_fEnemyIdleDelayMin = 1.0f;
        curParams.m_fEnemyIdleDelayMax = 3.0f;
        curParams.m_fEnemyShootDelayMin = 0.1f;
        curParams.m_fEnemyShootDelayMax = 1.0f;
        curParams.m_fEnemyHideDelayMin = 0.1f;
        curParams.m_fEnemyHideDelayMax = 1.0f;
        curParams.m_fEnemyShowDelayMin = 2.0f;
        curParams.m_fEnemyShowDelayMax = 4.0f;
        curParams.m_nEnemyAtSameTime = 1;
        curParams.m_fEnemyTimeToSpawn = 0.1f;
        curParams.m_fEnemyEndPercentDelay = 0.0f;
        curParams.m_nHeartLifeCount = 1;
        curParams.m_fPlayerIdleDelayMin = 1.0f;
        curParams.m_fPlayerIdleDelayMax = 4.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.01f;
        curParams.m_fPlayerHideFullSpeed = 0.01f;
        curParams.m_fPlayerShootDelay = 0.1f;
        curParams.m_nHidingPlaceCount = 1;
        curParams.m_nHidingPlaceUsed = 1;
        curParams.m_nBulletCount = 5;
        curParams.m_fBulletReloadTime = 0.05f;


        // Upper bounds. Enemy count, hiding places and hiding places used equal the largest preset
        // values (16, 7 and 7), while enemies at the same time may go up to 5 against a preset
        // maximum of 3.
        curParams = (CAP_Params)m_maxParams;
        curParams.m_nEnemyCount = 16;
        curParams.m_fEnemyIdleDelayMin = 6.0f;
        curParams.m_fEnemyIdleDelayMax = 9.0f;
        curParams.m_fEnemyShootDelayMin = 1.5f;
        curParams.m_fEnemyShootDelayMax = 3.0f;
        curParams.m_fEnemyHideDelayMin = 1.5f;
        curParams.m_fEnemyHideDelayMax = 3.0f;
        curParams.m_fEnemyShowDelayMin = 4.0f;
        curParams.m_fEnemyShowDelayMax = 9.0f;
        curParams.m_nEnemyAtSameTime = 5;
        curParams.m_fEnemyTimeToSpawn = 5.0f;
        curParams.m_fEnemyEndPercentDelay = 100.0f;
        curParams.m_nHeartLifeCount = 9;
        curParams.m_fPlayerIdleDelayMin = 2.0f;
        curParams.m_fPlayerIdleDelayMax = 8.0f;
        curParams.m_fPlayerHideEmptySpeed = 0.5f;
        curParams.m_fPlayerHideFullSpeed = 0.5f;
        curParams.m_fPlayerShootDelay = 2.5f;
        curParams.m_nHidingPlaceCount = 7;
        curParams.m_nHidingPlaceUsed = 7;
        curParams.m_nBulletCount = 12;
        curParams.m_fBulletReloadTime = 1.0f;
    }

}

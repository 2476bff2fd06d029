/*
 * Builds the train mode's parameter tables: for every difficulty, an origin and a custom
 * ATT_Params in each of two halves, tagged A and D in their PlayerPrefs prefixes, plus one set of
 * lower and one of upper values. Init first creates all entries. It then writes literal values
 * into the A half, fills the D half by copying the A half in reversed order and overriding some
 * fields, and finally copies every origin into its custom. The order matters because each Copy
 * overwrites all fields of its target. Nothing here loads or saves; the prefixes only decide which
 * keys later Load and Save calls use.
 */
using UnityEngine;

public class ATT_Settings : Settings
{
	public ATT_Settings()
	{
		
	}
	
	public override void Init()
	{
		m_nDifficultyCount = (int)PARAMS_TYPE.PT_COUNT;
		
		// Slot i holds the A entry and slot i + m_nDifficultyCount the D entry. The loop fills
		// exactly these two halves, so the final copy loop finds every slot filled only while
		// PS_COUNT is 2.
		m_originParams = new ATT_Params[m_nDifficultyCount * (int)PARAMS_SIDE.PS_COUNT];
		m_customParams = new ATT_Params[m_nDifficultyCount * (int)PARAMS_SIDE.PS_COUNT];
		
		for (int i = 0; i < m_nDifficultyCount; i++)
		{
			m_originParams[i] = new ATT_Params();
			// For i = 3 the prefix is "ATT_ORIGIN_A_3-", giving each entry its own PlayerPrefs key
			// space.
			m_originParams[i].m_sPrefix = "ATT_ORIGIN_A_" + i + "-";
			
			m_customParams[i] = new ATT_Params();
			m_customParams[i].m_sPrefix = "ATT_CUSTOM_A_" + i + "-";
			
			
			m_originParams[i + m_nDifficultyCount] = new ATT_Params();
			m_originParams[i + m_nDifficultyCount].m_sPrefix = "ATT_ORIGIN_D_" + i + "-";
			
			m_customParams[i + m_nDifficultyCount] = new ATT_Params();
			m_customParams[i + m_nDifficultyCount].m_sPrefix = "ATT_CUSTOM_D_" + i + "-";
		}
		
		// Lower and upper values per field, for example enemy count 1 to 16 and wagon count 3 to
		// 15; both sets carry their own prefixes like the table entries.
		m_minParams = new ATT_Params();
		m_minParams.m_sPrefix = "ATT_MIN-";
		
		m_maxParams = new ATT_Params();
		m_maxParams.m_sPrefix = "ATT_MAX-";
		

		ATT_Params minParam;
		minParam = (ATT_Params)m_minParams;

		minParam.m_nEnemyCount = 1;
		minParam.m_nEnemyByWagonMax = 1;
		minParam.m_fEnemyIdleDelayMin = 1f;
		minParam.m_fEnemyIdleDelayMax = 2f;

		minParam.m_nHeartLifeCount = 1;
		minParam.m_fPlayerShootDelay = 0.1f;

		minParam.m_fAiShootRange = 20f;
		minParam.m_fAiShootDelay = 0.1f;
		minParam.m_fAiShootRandom = 0.1f;
		minParam.m_fAiJumpRange = 50f;
		
		minParam.m_nBulletCount = 5;
		minParam.m_fBulletReloadTime = 0.05f;
		
		minParam.m_nWagonCount = 3;
		minParam.m_fObstacleMinTime = 3f;
		minParam.m_fObstacleMaxTime = 4f;
		minParam.m_fTrainSpeedRatio = 0.5f;
		minParam.m_fHorseSpeedRatio = 0.5f;


		ATT_Params maxParam;
		maxParam = (ATT_Params)m_maxParams;
		
		maxParam.m_nEnemyCount = 16;
		maxParam.m_nEnemyByWagonMax = 6;
		maxParam.m_fEnemyIdleDelayMin = 5f;
		maxParam.m_fEnemyIdleDelayMax = 9f;

		maxParam.m_nHeartLifeCount = 9;
		maxParam.m_fPlayerShootDelay = 2.5f;

		maxParam.m_fAiShootRange = 500f;
		maxParam.m_fAiShootDelay = 5f;
		maxParam.m_fAiShootRandom = 2f;
		maxParam.m_fAiJumpRange = 500f;

		maxParam.m_nBulletCount = 12;
		maxParam.m_fBulletReloadTime = 1f;
		
		maxParam.m_nWagonCount = 15;
		maxParam.m_fObstacleMinTime = 6f;
		maxParam.m_fObstacleMaxTime = 12f;
		maxParam.m_fTrainSpeedRatio = 1.5f;
		maxParam.m_fHorseSpeedRatio = 1.5f;


		ATT_Params param;
		
		// The A-half blocks index by PARAMS_TYPE value directly, so those values must lie below
		// m_nDifficultyCount. They never set the four AI fields, which keep ATT_Params'
		// initializers. The first letter of each name fixes hearts and speed ratios (E 5 and 0.8,
		// N 4 and 0.9, H 3 and 1). The second letter fixes enemy count and wagons (E 6 and 4, N 10
		// and 6, H 15 and 6).
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_E_E];
		param.m_nEnemyCount = 6;
		param.m_nEnemyByWagonMax = 2;
		param.m_fEnemyIdleDelayMin = 3f;
		param.m_fEnemyIdleDelayMax = 5f;

		param.m_nHeartLifeCount = 5;
		param.m_fPlayerShootDelay = 0.6f;
		
		param.m_nBulletCount = 10;
		param.m_fBulletReloadTime = 0.2f;

		param.m_nWagonCount = 4;
		param.m_fObstacleMinTime = 5f;
		param.m_fObstacleMaxTime = 8f;
		param.m_fTrainSpeedRatio = 0.8f;
		param.m_fHorseSpeedRatio = 0.8f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_E_N];
		param.m_nEnemyCount = 10;
		param.m_nEnemyByWagonMax = 2;
		param.m_fEnemyIdleDelayMin = 2f;
		param.m_fEnemyIdleDelayMax = 4f;
		
		param.m_nHeartLifeCount = 5;
		param.m_fPlayerShootDelay = 0.6f;
		
		param.m_nBulletCount = 10;
		param.m_fBulletReloadTime = 0.2f;
		
		param.m_nWagonCount = 6;
		param.m_fObstacleMinTime = 4f;
		param.m_fObstacleMaxTime = 7f;
		param.m_fTrainSpeedRatio = 0.8f;
		param.m_fHorseSpeedRatio = 0.8f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_E_H];
		param.m_nEnemyCount = 15;
		param.m_nEnemyByWagonMax = 3;
		param.m_fEnemyIdleDelayMin = 1.5f;
		param.m_fEnemyIdleDelayMax = 3f;
		
		param.m_nHeartLifeCount = 5;
		param.m_fPlayerShootDelay = 0.6f;
		
		param.m_nBulletCount = 10;
		param.m_fBulletReloadTime = 0.2f;
		
		param.m_nWagonCount = 6;
		param.m_fObstacleMinTime = 3f;
		param.m_fObstacleMaxTime = 6.5f;
		param.m_fTrainSpeedRatio = 0.8f;
		param.m_fHorseSpeedRatio = 0.8f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_N_E];
		param.m_nEnemyCount = 6;
		param.m_nEnemyByWagonMax = 2;
		param.m_fEnemyIdleDelayMin = 5f;
		param.m_fEnemyIdleDelayMax = 8f;

		param.m_nHeartLifeCount = 4;
		param.m_fPlayerShootDelay = 0.6f;
		
		param.m_nBulletCount = 10;
		param.m_fBulletReloadTime = 0.2f;

		param.m_nWagonCount = 4;
		param.m_fObstacleMinTime = 5f;
		param.m_fObstacleMaxTime = 8f;
		param.m_fTrainSpeedRatio = 0.9f;
		param.m_fHorseSpeedRatio = 0.9f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_N_N];
		param.m_nEnemyCount = 10;
		param.m_nEnemyByWagonMax = 2;
		param.m_fEnemyIdleDelayMin = 1f;
		param.m_fEnemyIdleDelayMax = 3f;
		
		param.m_nHeartLifeCount = 4;
		param.m_fPlayerShootDelay = 0.6f;
		
		param.m_nBulletCount = 10;
		param.m_fBulletReloadTime = 0.2f;
		
		param.m_nWagonCount = 6;
		param.m_fObstacleMinTime = 4f;
		param.m_fObstacleMaxTime = 7f;
		param.m_fTrainSpeedRatio = 0.9f;
		param.m_fHorseSpeedRatio = 0.9f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_N_H];
		param.m_nEnemyCount = 15;
		param.m_nEnemyByWagonMax = 3;
		param.m_fEnemyIdleDelayMin = 1f;
		param.m_fEnemyIdleDelayMax = 3f;
		
		param.m_nHeartLifeCount = 4;
		param.m_fPlayerShootDelay = 0.6f;
		
		param.m_nBulletCount = 10;
		param.m_fBulletReloadTime = 0.2f;
		
		param.m_nWagonCount = 6;
		param.m_fObstacleMinTime = 3f;
		param.m_fObstacleMaxTime = 6.5f;
		param.m_fTrainSpeedRatio = 0.9f;
		param.m_fHorseSpeedRatio = 0.9f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_H_E];
		param.m_nEnemyCount = 6;
		param.m_nEnemyByWagonMax = 2;
		param.m_fEnemyIdleDelayMin = 3f;
		param.m_fEnemyIdleDelayMax = 5f;

		param.m_nHeartLifeCount = 3;
		param.m_fPlayerShootDelay = 0.6f;
		
		param.m_nBulletCount = 10;
		param.m_fBulletReloadTime = 0.2f;

		param.m_nWagonCount = 4;
		param.m_fObstacleMinTime = 5f;
		param.m_fObstacleMaxTime = 8f;
		param.m_fTrainSpeedRatio = 1f;
		param.m_fHorseSpeedRatio = 1f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_H_N];
		param.m_nEnemyCount = 10;
		param.m_nEnemyByWagonMax = 2;
		param.m_fEnemyIdleDelayMin = 2f;
		param.m_fEnemyIdleDelayMax = 4f;
		
		param.m_nHeartLifeCount = 3;
		param.m_fPlayerShootDelay = 0.6f;
		
		param.m_nBulletCount = 10;
		param.m_fBulletReloadTime = 0.2f;
		
		param.m_nWagonCount = 6;
		param.m_fObstacleMinTime = 4f;
		param.m_fObstacleMaxTime = 7f;
		param.m_fTrainSpeedRatio = 1f;
		param.m_fHorseSpeedRatio = 1f;

		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_H_H];
		param.m_nEnemyCount = 15;
		param.m_nEnemyByWagonMax = 3;
		param.m_fEnemyIdleDelayMin = 1.5f;
		param.m_fEnemyIdleDelayMax = 3f;
		
		param.m_nHeartLifeCount = 3;
		param.m_fPlayerShootDelay = 0.6f;
		
		param.m_nBulletCount = 10;
		param.m_fBulletReloadTime = 0.2f;
		
		param.m_nWagonCount = 6;
		param.m_fObstacleMinTime = 3f;
		param.m_fObstacleMaxTime = 6.5f;
		param.m_fTrainSpeedRatio = 1f;
		param.m_fHorseSpeedRatio = 1f;

		for (int i = 0; i < m_nDifficultyCount; i++)
		{
			// Fills the D half as a mirror of the A half: with m_nDifficultyCount 9, slot 9 copies
			// A slot 8 and slot 17 copies A slot 0. This must run before the overrides below,
			// since Copy replaces every field.
			m_originParams[i + m_nDifficultyCount].Copy(m_originParams[m_nDifficultyCount - i - 1]);
		}
		

		// Overrides touch only enemy count, the AI fields and the speed ratios; hearts, bullets,
		// wagons, obstacle times and idle delays stay as copied from the mirrored A slot. In the D
		// half the first letter fixes AI shoot and jump range (E 130, N 80, H 50). The second
		// letter fixes enemy count and speed ratios (E 16 and 0.8, N 12 and 0.9, H 8 and 1). Shoot
		// delay 0.6 and randomness 0.5 are the same in all nine.
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_E_E + m_nDifficultyCount];
		param.m_nEnemyCount = 16;
		param.m_fAiShootRange = 130f;
		param.m_fAiShootDelay = 0.6f;
		param.m_fAiShootRandom = 0.5f;
		param.m_fAiJumpRange = 130f;
		param.m_fTrainSpeedRatio = 0.8f;
		param.m_fHorseSpeedRatio = 0.8f;

		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_E_N + m_nDifficultyCount];
		param.m_nEnemyCount = 12;
		param.m_fAiShootRange = 130f;
		param.m_fAiShootDelay = 0.6f;
		param.m_fAiShootRandom = 0.5f;
		param.m_fAiJumpRange = 130f;
		param.m_fTrainSpeedRatio = 0.9f;
		param.m_fHorseSpeedRatio = 0.9f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_E_H + m_nDifficultyCount];
		param.m_nEnemyCount = 8;
		param.m_fAiShootRange = 130f;
		param.m_fAiShootDelay = 0.6f;
		param.m_fAiShootRandom = 0.5f;
		param.m_fAiJumpRange = 130f;
		param.m_fTrainSpeedRatio = 1f;
		param.m_fHorseSpeedRatio = 1f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_N_E + m_nDifficultyCount];
		param.m_nEnemyCount = 16;
		param.m_fAiShootRange = 80f;
		param.m_fAiShootDelay = 0.6f;
		param.m_fAiShootRandom = 0.5f;
		param.m_fAiJumpRange = 80f;
		param.m_fTrainSpeedRatio = 0.8f;
		param.m_fHorseSpeedRatio = 0.8f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_N_N + m_nDifficultyCount];
		param.m_nEnemyCount = 12;
		param.m_fAiShootRange = 80f;
		param.m_fAiShootDelay = 0.6f;
		param.m_fAiShootRandom = 0.5f;
		param.m_fAiJumpRange = 80f;
		param.m_fTrainSpeedRatio = 0.9f;
		param.m_fHorseSpeedRatio = 0.9f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_N_H + m_nDifficultyCount];
		param.m_nEnemyCount = 8;
		param.m_fAiShootRange = 80f;
		param.m_fAiShootDelay = 0.6f;
		param.m_fAiShootRandom = 0.5f;
		param.m_fAiJumpRange = 80f;
		param.m_fTrainSpeedRatio = 1f;
		param.m_fHorseSpeedRatio = 1f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_H_E + m_nDifficultyCount];
		param.m_nEnemyCount = 16;
		param.m_fAiShootRange = 50f;
		param.m_fAiShootDelay = 0.6f;
		param.m_fAiShootRandom = 0.5f;
		param.m_fAiJumpRange = 50f;
		param.m_fTrainSpeedRatio = 0.8f;
		param.m_fHorseSpeedRatio = 0.8f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_H_N + m_nDifficultyCount];
		param.m_nEnemyCount = 12;
		param.m_fAiShootRange = 50f;
		param.m_fAiShootDelay = 0.6f;
		param.m_fAiShootRandom = 0.5f;
		param.m_fAiJumpRange = 50f;
		param.m_fTrainSpeedRatio = 0.9f;
		param.m_fHorseSpeedRatio = 0.9f;
		
		param = (ATT_Params)m_originParams[(int)PARAMS_TYPE.PT_H_H + m_nDifficultyCount];
		param.m_nEnemyCount = 8;
		param.m_fAiShootRange = 50f;
		param.m_fAiShootDelay = 0.6f;
		param.m_fAiShootRandom = 0.5f;
		param.m_fAiJumpRange = 50f;
		param.m_fTrainSpeedRatio = 1f;
		param.m_fHorseSpeedRatio = 1f;

		// copy origin to custom
		for (int i = 0; i < m_nDifficultyCount * (int)PARAMS_SIDE.PS_COUNT; i++)
		{
			// Customs start equal to origins; since Copy assigns plain int and float fields, later
			// edits to a custom entry leave its origin untouched.
			m_customParams[i].Copy(m_originParams[i]);
		}
	}
}

/*
 * Holds the seventeen tunable values of the train mode (enemies, player lives and shooting, AI
 * ranges and timing, bullets, wagons, obstacle timing and speed ratios) and persists them through
 * Unity's PlayerPrefs. Copy, Load and Save each handle the same seventeen fields. Load and Save
 * build every key by prepending m_sPrefix, so instances with different prefixes keep separate
 * stored values. Load falls back to whatever a field holds at call time, so the initializers
 * below, or values set before Load, survive when nothing was saved.
 */
using UnityEngine;

[System.Serializable]
public class ATT_Params : Params
{
	public int m_nEnemyCount = 8;
	public int m_nEnemyByWagonMax = 4;
	public float m_fEnemyIdleDelayMin = 1f;
	public float m_fEnemyIdleDelayMax = 3f;

	public int m_nHeartLifeCount = 5;
	public float m_fPlayerShootDelay = 0.5f;

	/// <summary>
	/// ATT_Settings.Init assigns these four AI fields only in the second half of its tables, so
	/// entries in the first half keep these initial values of 100, 1, 0.5 and 200.
	/// </summary>
	public float m_fAiShootRange = 100f;
	public float m_fAiShootDelay = 1f;
	public float m_fAiShootRandom = 0.5f;
	public float m_fAiJumpRange = 200f;

	public int m_nBulletCount = 10;
	public float m_fBulletReloadTime = 0.2f;

	public int m_nWagonCount = 9;
	public float m_fObstacleMinTime = 5f;
	public float m_fObstacleMaxTime = 8f;
	public float m_fTrainSpeedRatio = 1f;
	public float m_fHorseSpeedRatio = 1f;

	public ATT_Params()
	{

	}

	/// <summary>
	/// The cast throws InvalidCastException when p is some other Params subclass. All fields are
	/// ints and floats, so the result shares no state with p. A field added to the class takes part
	/// only once it is also added here, in Load and in Save.
	/// </summary>
	public override void Copy(Params p)
	{
		ATT_Params param = (ATT_Params)p;

		m_nEnemyCount = param.m_nEnemyCount;
		m_nEnemyByWagonMax = param.m_nEnemyByWagonMax;
		m_fEnemyIdleDelayMin = param.m_fEnemyIdleDelayMin;
		m_fEnemyIdleDelayMax = param.m_fEnemyIdleDelayMax;

		m_nHeartLifeCount = param.m_nHeartLifeCount;
		m_fPlayerShootDelay = param.m_fPlayerShootDelay;

		m_fAiShootRange = param.m_fAiShootRange;
		m_fAiShootDelay = param.m_fAiShootDelay;
		m_fAiShootRandom = param.m_fAiShootRandom;
		m_fAiJumpRange = param.m_fAiJumpRange;

		m_nBulletCount = param.m_nBulletCount;
		m_fBulletReloadTime = param.m_fBulletReloadTime;

		m_nWagonCount = param.m_nWagonCount;
		m_fObstacleMinTime = param.m_fObstacleMinTime;
		m_fObstacleMaxTime = param.m_fObstacleMaxTime;
		m_fTrainSpeedRatio = param.m_fTrainSpeedRatio;
		m_fHorseSpeedRatio = param.m_fHorseSpeedRatio;
	}

	/// <summary>
	/// Keys are m_sPrefix plus the field name: with prefix "ATT_CUSTOM_A_0-" the first read uses
	/// "ATT_CUSTOM_A_0-EnemyCount". Each field's current value is passed as the default, so a key
	/// never saved leaves that field unchanged.
	/// </summary>
	public override void Load()
	{
		m_nEnemyCount = PlayerPrefs.GetInt(m_sPrefix + "EnemyCount", m_nEnemyCount);
		m_nEnemyByWagonMax = PlayerPrefs.GetInt(m_sPrefix + "EnemyByWagonMax", m_nEnemyByWagonMax);
		m_fEnemyIdleDelayMin = PlayerPrefs.GetFloat(m_sPrefix + "EnemyIdleDelayMin", m_fEnemyIdleDelayMin);
		m_fEnemyIdleDelayMax = PlayerPrefs.GetFloat(m_sPrefix + "EnemyIdleDelayMax", m_fEnemyIdleDelayMax);
		
		m_nHeartLifeCount = PlayerPrefs.GetInt(m_sPrefix + "HeartLifeCount", m_nHeartLifeCount);
		m_fPlayerShootDelay = PlayerPrefs.GetFloat(m_sPrefix + "PlayerShootDelay", m_fPlayerShootDelay);

		m_fAiShootRange = PlayerPrefs.GetFloat(m_sPrefix + "AiShootRange", m_fAiShootRange);
		m_fAiShootDelay = PlayerPrefs.GetFloat(m_sPrefix + "AiShootDelay", m_fAiShootDelay);
		m_fAiShootRandom = PlayerPrefs.GetFloat(m_sPrefix + "AiShootRandom", m_fAiShootRandom);
		m_fAiJumpRange = PlayerPrefs.GetFloat(m_sPrefix + "AiJumpRange", m_fAiJumpRange);
		
		m_nBulletCount = PlayerPrefs.GetInt(m_sPrefix + "BulletCount", m_nBulletCount);
		m_fBulletReloadTime = PlayerPrefs.GetFloat(m_sPrefix + "BulletReloadTime", m_fBulletReloadTime);
		
		m_nWagonCount = PlayerPrefs.GetInt(m_sPrefix + "WagonCount", m_nWagonCount);
		m_fObstacleMinTime = PlayerPrefs.GetFloat(m_sPrefix + "ObstacleMinTime", m_fObstacleMinTime);
		m_fObstacleMaxTime = PlayerPrefs.GetFloat(m_sPrefix + "ObstacleMaxTime", m_fObstacleMaxTime);
		m_fTrainSpeedRatio = PlayerPrefs.GetFloat(m_sPrefix + "TrainSpeedRatio", m_fTrainSpeedRatio);
		m_fHorseSpeedRatio = PlayerPrefs.GetFloat(m_sPrefix + "HorseSpeedRatio", m_fHorseSpeedRatio);
	}

	/// <summary>
	/// The key strings here must match Load's exactly, or a value is written under one key and read
	/// back from another.
	/// </summary>
	public override void Save()
	{
		PlayerPrefs.SetInt(m_sPrefix + "EnemyCount", m_nEnemyCount);
		PlayerPrefs.SetInt(m_sPrefix + "EnemyByWagonMax", m_nEnemyByWagonMax);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyIdleDelayMin", m_fEnemyIdleDelayMin);
		PlayerPrefs.SetFloat(m_sPrefix + "EnemyIdleDelayMax", m_fEnemyIdleDelayMax);
		
		PlayerPrefs.SetInt(m_sPrefix + "HeartLifeCount", m_nHeartLifeCount);
		PlayerPrefs.SetFloat(m_sPrefix + "PlayerShootDelay", m_fPlayerShootDelay);

		PlayerPrefs.SetFloat(m_sPrefix + "AiShootRange", m_fAiShootRange);
		PlayerPrefs.SetFloat(m_sPrefix + "AiShootDelay", m_fAiShootDelay);
		PlayerPrefs.SetFloat(m_sPrefix + "AiShootRandom", m_fAiShootRandom);
		PlayerPrefs.SetFloat(m_sPrefix + "AiJumpRange", m_fAiJumpRange);
		
		PlayerPrefs.SetInt(m_sPrefix + "BulletCount", m_nBulletCount);
		PlayerPrefs.SetFloat(m_sPrefix + "BulletReloadTime", m_fBulletReloadTime);

		PlayerPrefs.SetInt(m_sPrefix + "WagonCount", m_nWagonCount);
		PlayerPrefs.SetFloat(m_sPrefix + "ObstacleMinTime", m_fObstacleMinTime);
		PlayerPrefs.SetFloat(m_sPrefix + "ObstacleMaxTime", m_fObstacleMaxTime);
		PlayerPrefs.SetFloat(m_sPrefix + "TrainSpeedRatio", m_fTrainSpeedRatio);
		PlayerPrefs.SetFloat(m_sPrefix + "HorseSpeedRatio", m_fHorseSpeedRatio);

		// Flushes the preferences to disk immediately instead of leaving it to application exit.
		PlayerPrefs.Save();
	}
}

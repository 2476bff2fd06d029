/*
 * Holds tunable gameplay values for enemies, the player, hiding places and bullets, with defaults
 * in the field initialisers. Copy overwrites them from another instance. Load reads each one from
 * PlayerPrefs under a key built from m_sPrefix and keeps the current value when the key is absent.
 * Save writes them back and flushes. After reading, Load caps two counts by the hiding-place
 * count.
 */
using UnityEngine;

[System.Serializable]
public class CAP_Params: Params
{
	/// <summary>
	/// These four counts have no initialiser, so they stay 0 until Copy or Load provides them.
	/// </summary>
	public int		m_nEnemyCount;
	public int		m_nHeartLifeCount;
	public int		m_nHidingPlaceCount;
	public int		m_nHidingPlaceUsed;

	/// <summary>
	/// Enemy delays are stored as Min/Max pairs, and each bound has its own PlayerPrefs key.
	/// </summary>
	public float	m_fEnemyIdleDelayMin  = 4.0f;
	public float	m_fEnemyIdleDelayMax  = 7.0f;
	public float	m_fEnemyShootDelayMin = 0.5f;
	public float	m_fEnemyShootDelayMax = 1.0f;
	public float	m_fEnemyHideDelayMin  = 1.0f;
	public float	m_fEnemyHideDelayMax  = 2.0f;
	public float	m_fEnemyShowDelayMin  = 5.0f;
	public float	m_fEnemyShowDelayMax  = 8.0f;
	public int		m_nEnemyAtSameTime = 1;
	public float	m_fEnemyTimeToSpawn = 2.0f;
	public float	m_fEnemyEndPercentDelay = 50.0f;

	/// <summary>
	/// The player idle bounds feed Random.Range in CAP_PlayerActions. Copy includes them, but Load
	/// and Save do not, so they keep whatever value they already have across persistence.
	/// </summary>
	public float	m_fPlayerIdleDelayMin = 4.0f;
	public float	m_fPlayerIdleDelayMax = 6.0f;
	/// <summary>
	/// These are per-second rates for the hide gauge, scaled by Time.deltaTime in
	/// CAP_PlayerActions. With the defaults, a full gauge empties after 1 / 0.05 = 20 seconds of
	/// hiding and refills from empty in 1 / 0.5 = 2 seconds.
	/// </summary>
	public float	m_fPlayerHideEmptySpeed = 0.05f;
	public float	m_fPlayerHideFullSpeed = 0.5f;
	public float    m_fPlayerShootDelay = 0.5f;

	public int		m_nBulletCount = 10;
	/// <summary>
	/// Passed to CAP_Engine.Reload when the player enters the start of a reload.
	/// </summary>
	public float	m_fBulletReloadTime = 0.2f;

	/*class constructor*/
	public CAP_Params()
	{
	}

	public override void Copy(Params p)
	{
		// The explicit cast throws InvalidCastException for any other Params subclass; a null p
		// passes the cast and then throws on the first field read.
		CAP_Params pVal = (CAP_Params)p;
		m_nEnemyCount			= pVal.m_nEnemyCount;
		m_fEnemyIdleDelayMin	= pVal.m_fEnemyIdleDelayMin;
		m_fEnemyIdleDelayMax	= pVal.m_fEnemyIdleDelayMax;
		m_fEnemyShootDelayMin	= pVal.m_fEnemyShootDelayMin;
		m_fEnemyShootDelayMax	= pVal.m_fEnemyShootDelayMax;
		m_fEnemyHideDelayMin	= pVal.m_fEnemyHideDelayMin;
		m_fEnemyHideDelayMax	= pVal.m_fEnemyHideDelayMax;
		m_fEnemyShowDelayMin	= pVal.m_fEnemyShowDelayMin;
		m_fEnemyShowDelayMax	= pVal.m_fEnemyShowDelayMax;
		m_nEnemyAtSameTime		= pVal.m_nEnemyAtSameTime;
		m_fEnemyTimeToSpawn		= pVal.m_fEnemyTimeToSpawn;
		m_fEnemyEndPercentDelay	= pVal.m_fEnemyEndPercentDelay;

		m_nHeartLifeCount			= pVal.m_nHeartLifeCount;
		m_fPlayerIdleDelayMin		= pVal.m_fPlayerIdleDelayMin;
		m_fPlayerIdleDelayMax		= pVal.m_fPlayerIdleDelayMax;
		m_fPlayerHideEmptySpeed		= pVal.m_fPlayerHideEmptySpeed;
		m_fPlayerHideFullSpeed		= pVal.m_fPlayerHideFullSpeed;
		m_fPlayerShootDelay			= pVal.m_fPlayerShootDelay;
		m_nHidingPlaceCount			= pVal.m_nHidingPlaceCount;
		m_nHidingPlaceUsed			= pVal.m_nHidingPlaceUsed;

		m_nBulletCount = pVal.m_nBulletCount;
		m_fBulletReloadTime = pVal.m_fBulletReloadTime;
	}

	public override void Load()
	{
		// Each getter's default argument is the field's current value, so a missing key leaves the
		// field as it was instead of zeroing it.
		m_nEnemyCount			= PlayerPrefs.GetInt(m_sPrefix		+ "EnemyCount", m_nEnemyCount);
		m_fEnemyShowDelayMin	= PlayerPrefs.GetFloat(m_sPrefix	+ "EnemyShowDelayMin", m_fEnemyShowDelayMin);
		m_fEnemyShowDelayMax	= PlayerPrefs.GetFloat(m_sPrefix	+ "EnemyShowDelayMax", m_fEnemyShowDelayMax);
		m_fEnemyShootDelayMin	= PlayerPrefs.GetFloat(m_sPrefix	+ "EnemyShootDelayMin", m_fEnemyShootDelayMin);
		m_fEnemyShootDelayMax	= PlayerPrefs.GetFloat(m_sPrefix	+ "EnemyShootDelayMax", m_fEnemyShootDelayMax);
		m_fEnemyHideDelayMin	= PlayerPrefs.GetFloat(m_sPrefix	+ "EnemyHideDelayMin", m_fEnemyHideDelayMin);
		m_fEnemyHideDelayMax	= PlayerPrefs.GetFloat(m_sPrefix	+ "EnemyHideDelayMax", m_fEnemyHideDelayMax);
		m_fEnemyIdleDelayMin	= PlayerPrefs.GetFloat(m_sPrefix	+ "EnemyIdleDelayMin", m_fEnemyIdleDelayMin);
		m_fEnemyIdleDelayMax	= PlayerPrefs.GetFloat(m_sPrefix	+ "EnemyIdleDelayMax", m_fEnemyIdleDelayMax);
		m_nEnemyAtSameTime		= PlayerPrefs.GetInt(m_sPrefix		+ "EnemyAtSameTime", m_nEnemyAtSameTime);
		m_fEnemyTimeToSpawn		= PlayerPrefs.GetFloat(m_sPrefix	+ "EnemyTimeToSpawn", m_fEnemyTimeToSpawn);
		m_fEnemyEndPercentDelay	= PlayerPrefs.GetFloat(m_sPrefix	+ "EnemyEndPercentDelay", m_fEnemyEndPercentDelay);

		m_nHeartLifeCount		= PlayerPrefs.GetInt(m_sPrefix		+ "HeartLifeCount", m_nHeartLifeCount);
		// The hide speeds use Gauge-named keys, and Save must write the same strings or saved
		// values will never load back.
		m_fPlayerHideEmptySpeed	= PlayerPrefs.GetFloat(m_sPrefix	+ "GaugeEmptySpeed", m_fPlayerHideEmptySpeed);
		m_fPlayerHideFullSpeed	= PlayerPrefs.GetFloat(m_sPrefix	+ "GaugeFullSpeed", m_fPlayerHideFullSpeed);
		m_fPlayerShootDelay		= PlayerPrefs.GetFloat(m_sPrefix	+ "PlayerShootDelay", m_fPlayerShootDelay);
		m_nHidingPlaceCount		= PlayerPrefs.GetInt(m_sPrefix		+ "HidingPlaceCount", m_nHidingPlaceCount);
		m_nHidingPlaceUsed		= PlayerPrefs.GetInt(m_sPrefix		+ "HidingPlaceUsed", m_nHidingPlaceUsed);

		m_nBulletCount = PlayerPrefs.GetInt(m_sPrefix + "BulletCount", m_nBulletCount);
		m_fBulletReloadTime = PlayerPrefs.GetFloat(m_sPrefix + "BulletReloadTime", m_fBulletReloadTime);

		// The clamp runs after every read, so loaded values are capped too; e.g. a loaded
		// HidingPlaceCount of 3, HidingPlaceUsed of 5 and EnemyAtSameTime of 4 leaves both at 3.
		// Copy and Save apply no such cap.
		m_nHidingPlaceUsed = Mathf.Min(m_nHidingPlaceUsed, m_nHidingPlaceCount);
		m_nEnemyAtSameTime = Mathf.Min(m_nEnemyAtSameTime, m_nHidingPlaceCount);
	}

	public override void Save()
	{
		PlayerPrefs.SetInt(m_sPrefix	+ "EnemyCount", m_nEnemyCount);
		PlayerPrefs.SetFloat(m_sPrefix	+ "EnemyShowDelayMin", m_fEnemyShowDelayMin);
		PlayerPrefs.SetFloat(m_sPrefix	+ "EnemyShowDelayMax", m_fEnemyShowDelayMax);
		PlayerPrefs.SetFloat(m_sPrefix	+ "EnemyShootDelayMin", m_fEnemyShootDelayMin);
		PlayerPrefs.SetFloat(m_sPrefix	+ "EnemyShootDelayMax", m_fEnemyShootDelayMax);
		PlayerPrefs.SetFloat(m_sPrefix	+ "EnemyHideDelayMin", m_fEnemyHideDelayMin);
		PlayerPrefs.SetFloat(m_sPrefix	+ "EnemyHideDelayMax", m_fEnemyHideDelayMax);
		PlayerPrefs.SetFloat(m_sPrefix	+ "EnemyIdleDelayMin", m_fEnemyIdleDelayMin);
		PlayerPrefs.SetFloat(m_sPrefix	+ "EnemyIdleDelayMax", m_fEnemyIdleDelayMax);
		PlayerPrefs.SetInt(m_sPrefix	+ "EnemyAtSameTime", m_nEnemyAtSameTime);
		PlayerPrefs.SetFloat(m_sPrefix	+ "EnemyTimeToSpawn", m_fEnemyTimeToSpawn);
		PlayerPrefs.SetFloat(m_sPrefix	+ "EnemyEndPercentDelay", m_fEnemyEndPercentDelay);

		PlayerPrefs.SetInt(m_sPrefix	+ "HeartLifeCount", m_nHeartLifeCount);
		PlayerPrefs.SetFloat(m_sPrefix	+ "GaugeEmptySpeed", m_fPlayerHideEmptySpeed);
		PlayerPrefs.SetFloat(m_sPrefix	+ "GaugeFullSpeed", m_fPlayerHideFullSpeed);
		PlayerPrefs.SetFloat(m_sPrefix	+ "PlayerShootDelay", m_fPlayerShootDelay);
		PlayerPrefs.SetInt(m_sPrefix	+ "HidingPlaceCount", m_nHidingPlaceCount);
		PlayerPrefs.SetInt(m_sPrefix	+ "HidingPlaceUsed", m_nHidingPlaceUsed);

		PlayerPrefs.SetInt(m_sPrefix	+ "BulletCount", m_nBulletCount);
		PlayerPrefs.SetFloat(m_sPrefix + "BulletReloadTime", m_fBulletReloadTime);

		// Flushes the values set above to storage right away rather than leaving them pending.
		PlayerPrefs.Save();
	}
}

/*
 * Base types for per-mode tuning. Params is a serializable value set with empty Copy, Load and
 * Save hooks. Settings holds the origin, custom, min and max Params that a subclass builds in
 * Init. Lookups map a player difficulty, an enemy difficulty and a side onto one array index.
 * OnDestroy drops every reference, so a lookup after it throws NullReferenceException.
 */
using UnityEngine;

[System.Serializable]
public class Params
{
    public string m_sPrefix = string.Empty;

    public Params()
    {
    }

    public virtual void Copy(Params p)
    {
    }

    public virtual void Load()
    {
    }

    public virtual void Save()
    {
    }
}

public class Settings : MonoBehaviour
{
    public Settings() : base()
    {
    }

    public void OnDestroy()
    {
        Destroy();
    }

    public virtual void Init()
    {
    }

    public void Destroy()
    {
        m_originParams = null;
        m_customParams = null;
        m_minParams = null;
        m_maxParams = null;
    }

    public int m_nDifficultyCount;

    public enum PARAMS_SIDE
    {
        PS_ATTACKER = 0,
        PS_DEFENSER = 1,
        PS_COUNT,
    }

    public enum PARAMS_TYPE
    {
        PT_E_E = 0,	// Easy vs Easy
        PT_E_N,		// Easy vs Normal
        PT_E_H,		// Easy vs Hard
        PT_N_E,		// Normal vs Easy
        PT_N_N,		// Normal vs Normal
        PT_N_H,		// Normal vs Hard
        PT_H_E,		// Hard vs Easy
        PT_H_N,		// Hard vs Normal
        PT_H_H,		// Hard vs Hard
        PT_COUNT
    }

    int GetParamsIdx(Engine.GAME_DIFFICULTY nPlayerDif, Engine.GAME_DIFFICULTY nEnemyDif, bool bIsHumanAttacker)
    {
        // Attacker entries sit at 0 to 8 and defender ones at 9 to 17. For example, player
        // difficulty value 1 and enemy value 2 on the defender side give 1*3 + 2 + 9 = 14. The
        // factor 3 matches the three difficulties per axis in PARAMS_TYPE.
        return (int)nPlayerDif * 3 + (int)nEnemyDif + (bIsHumanAttacker ? 0 : (int)PARAMS_TYPE.PT_COUNT);
    }

    public Params[] m_originParams;
    public Params[] m_customParams;
    public Params m_minParams;
    public Params m_maxParams;

    public Params GetOriginalParams(Engine.GAME_DIFFICULTY nPlayerDif, Engine.GAME_DIFFICULTY nEnemyDif, bool bIsHumanAttacker)
    {
        int nPos = GetParamsIdx(nPlayerDif, nEnemyDif, bIsHumanAttacker);
        return m_originParams[nPos];
    }

    public Params GetCustomParams(Engine.GAME_DIFFICULTY nPlayerDif, Engine.GAME_DIFFICULTY nEnemyDif, bool bIsHumanAttacker)
    {
        int nPos = GetParamsIdx(nPlayerDif, nEnemyDif, bIsHumanAttacker);
        return m_customParams[nPos];
    }

    public void LoadCustomParams()
    {
        // Needs Init to have filled m_customParams; a null array or a null element throws
        // NullReferenceException.
        for (int i = 0; i < m_customParams.Length; ++i)
        {
            m_customParams[i].Load();
        }
    }

    public void SaveCustomParams()
    {
        for (int i = 0; i < m_customParams.Length; ++i)
        {
            m_customParams[i].Save();
        }   
    }

}

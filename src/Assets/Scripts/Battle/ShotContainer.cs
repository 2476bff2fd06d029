using System;
using UnityEngine;

// The shots in flight of a battle: bullets, sabre strokes and cannonballs.
// One container a battle: the shots are shown under the battle's camera, and a new battle
// (a new camera) starts with none.
public class ShotContainer
{
	public BattleShot[] m_BattleShotArray = new BattleShot[0];

	private GameObject m_Camera;

	private static ShotContainer _instance = null;

	public static ShotContainer Instance
	{
		get
		{
			// A destroyed camera compares equal to null in Unity, so a container from an earlier
			// scene is replaced here.
			if (_instance == null || _instance.m_Camera == null)
			{
				_instance = new ShotContainer();
				_instance.m_Camera = GameObject.Find("Main Camera");
			}
			return _instance;
		}
	}

	public void AddShot(BattleShot shot)
	{
		if (m_Camera != null)
		{
			shot.SetParent(m_Camera);
		}
		// The array grows by one per shot, keeping the order in which shots were added.
		Array.Resize(ref m_BattleShotArray, m_BattleShotArray.Length + 1);
		m_BattleShotArray[m_BattleShotArray.Length - 1] = shot;
	}

	public void Update()
	{
		// After a pause the shots go on from where they stopped
		BattleSingleton battle = BattleSingleton.Instance;
		// The pause length is added to each shot's start time once, then cleared. While paused,
		// m_fTimer holds a start time and must not be applied.
		if (!battle.m_bPause && battle.m_fTimer != 0)
		{
			for (int i = 0; i < m_BattleShotArray.Length; i++)
			{
				m_BattleShotArray[i].UpdateStartTime(battle.m_fTimer);
			}
			battle.m_fTimer = 0;
		}

		for (int i = 0; i < m_BattleShotArray.Length; i++)
		{
			m_BattleShotArray[i].Update();
		}
	}

	// Destroys and removes the shots that ended
	public void Clean()
	{
		int nCount = 0;
		// Kept shots are packed to the front in their order. nCount never passes i, so no unread
		// shot is overwritten: with ended shots at 0 and 2 of 4, shots 1 and 3 become 0 and 1.
		for (int i = 0; i < m_BattleShotArray.Length; i++)
		{
			if (m_BattleShotArray[i].m_bIsEnded)
			{
				m_BattleShotArray[i].Destroy();
			}
			else
			{
				m_BattleShotArray[nCount++] = m_BattleShotArray[i];
			}
		}
		Array.Resize(ref m_BattleShotArray, nCount);
	}
}

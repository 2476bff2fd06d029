/*
 * Drives a fixed number of independent "show" timers. When a timer expires, it picks a random
 * active enemy that no other timer holds, orders it to show, and rolls a new delay. The number of
 * timers starts at the smaller of m_nEnemyAtSameTime and the active-enemy count. Recomputing the
 * active enemies can lower that number but never raise it. UpdateActions runs the per-enemy state
 * machines first and then advances every timer.
 */
using UnityEngine;



/// <summary>
/// One show timer; nNumEnemy stays -1 until the first enemy is chosen.
/// </summary>
public class EnemyActionInfo {
	public	int		nNumEnemy;
	public	float	fAccumulatedTime;
	public	float	fNextTime;

	public	EnemyActionInfo() {
		nNumEnemy = -1;
		fAccumulatedTime = 0.0f;
		fNextTime = 0.0f;
	}
}

public class CAP_EnemyAIController : CAP_EnemyActionsArray {

	EnemyActionInfo[]	m_enemyActionInfoArray;
	int					m_enemyActionInfoCount;

	public CAP_EnemyAIController(CAP_Enemy[] enemies) : base (enemies) {
		m_enemyActionInfoCount = CAP_Engine.Instance.Params.m_nEnemyAtSameTime;
		// Keeps the timer count from exceeding the number of active enemies, which the retry loop
		// in ChooseEnemyToShoot depends on to find a distinct enemy.
		if (m_nActiveEnemyCount < m_enemyActionInfoCount) {
			m_enemyActionInfoCount = m_nActiveEnemyCount;
		}

		m_enemyActionInfoArray = new EnemyActionInfo [m_enemyActionInfoCount];
		for (int i = 0 ; i < m_enemyActionInfoCount ; ++i) {
			m_enemyActionInfoArray[i] = new EnemyActionInfo();
			InitNextTime(i, true);
		}
	}

	public override void	Destroy()	{
		base.Destroy() ;
		m_enemyActionInfoArray = null;
	}

	public override void UpdateActions() {
		base.UpdateActions();
		for (int i = 0 ; i < m_enemyActionInfoCount ; ++i) {
			ManageEnemyActionInfo(i);
		}
	}

	private void ManageEnemyActionInfo(int nNumEnemyActionInfo) {
		if (nNumEnemyActionInfo >= 0 && nNumEnemyActionInfo < m_enemyActionInfoCount) {
			EnemyActionInfo	info = m_enemyActionInfoArray[nNumEnemyActionInfo];
			info.fAccumulatedTime += Time.deltaTime ;
			// Example: with fNextTime = 2.5, an enemy is chosen on the first frame where the
			// summed deltaTime goes past 2.5, and then the timer restarts from 0.
			if (info.fAccumulatedTime > info.fNextTime) {
				ChooseEnemyToShoot(nNumEnemyActionInfo) ;
				InitNextTime(nNumEnemyActionInfo, false) ;
			}
		}
	}

	private void InitNextTime(int nNumEnemyActionInfo, bool bFirstInit) {
		if (nNumEnemyActionInfo >= 0 && nNumEnemyActionInfo < m_enemyActionInfoCount) {
			EnemyActionInfo	info = m_enemyActionInfoArray[nNumEnemyActionInfo];
			// Example: a range of 2 to 4 with s_fEnemyPercentDelay = 0.5 gives a delay between 1
			// and 2 seconds; the first roll adds 3 more seconds.
			info.fNextTime = Random.Range(CAP_Engine.Instance.Params.m_fEnemyShowDelayMin, CAP_Engine.Instance.Params.m_fEnemyShowDelayMax) * CAP_Engine.s_fEnemyPercentDelay;
			if (bFirstInit) {
				info.fNextTime += 3.0f;
			}
			info.fAccumulatedTime = 0.0f;
		}
	}

	private void ChooseEnemyToShoot(int nNumEnemyActionInfo) {
		if (nNumEnemyActionInfo >= 0 && nNumEnemyActionInfo < m_enemyActionInfoCount) {
			EnemyActionInfo	info = m_enemyActionInfoArray[nNumEnemyActionInfo];

			bool	bAlreadyChoosen = false;
			// Picks again until the chosen index is not held by any other timer, so two timers
			// never show the same enemy at once.
			do {
				bAlreadyChoosen = false;
				info.nNumEnemy = ChooseAnActiveEnemy() ;
				for (int i = 0 ; i < m_enemyActionInfoCount ; ++i) {
					if (i != nNumEnemyActionInfo && info.nNumEnemy == m_enemyActionInfoArray[i].nNumEnemy) {
						bAlreadyChoosen = true ;
					}
				}
			} while (bAlreadyChoosen) ;

			Action(CAP_EnemyActions.ENEMY_ACTION.EA_SHOW, info.nNumEnemy) ;
		}
	}

	public override void ComputeActiveEnemies() {
		base.ComputeActiveEnemies() ;
		// Only shrinks the count. The array keeps its size, and the timers above the new count are
		// simply no longer updated.
		if (m_nActiveEnemyCount < m_enemyActionInfoCount) {
			m_enemyActionInfoCount = m_nActiveEnemyCount ;
		}
	}

	public override void OnResume() {
		base.OnResume() ;

		// update delay
		float	fPauseTime = CAP_Engine.Instance.GetPauseTime() ;
		for (int i = 0 ; i < m_enemyActionInfoCount ; ++i) {
			EnemyActionInfo	info = m_enemyActionInfoArray[i] ;
			// Both values shift by the pause length, so the time left before this timer fires is
			// unchanged by the pause.
			info.fAccumulatedTime += fPauseTime ;
			info.fNextTime += fPauseTime ;
		}
	}
}

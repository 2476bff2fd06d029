/*
 * Owns one CAP_EnemyActions per enemy and keeps a list of active enemy indices (alive and rank 0)
 * together with the count of living enemies. It forwards updates, pause and resume to every enemy.
 * It also resolves a player shot: the first enemy whose hit area contains the point is hit and
 * released from its place. The enemies waiting behind it are then moved to an empty place or
 * promoted in place. Finally the counts are recomputed and the hit callback receives the number
 * still alive.
 */
using UnityEngine;

public class CAP_EnemyActionsArray : EnemyActionsArray {

	protected CAP_EnemyActions[]	m_actionArray;
	protected	int[]				m_nActiveEnemyIndexArray;
	protected	int				m_nActiveEnemyCount;
	protected	int				m_nEnemyInLifeCount;

	protected CAP_Engine.EnemyHitDelegate		m_enemyHitCbk;

	public CAP_EnemyActionsArray(CAP_Enemy[] enemies) {
		m_nEnemyCount = enemies.Length ;
		// With no enemies the arrays stay null; m_nEnemyCount is 0, so the loops never touch them.
		if (m_nEnemyCount > 0) {
			m_actionArray = new CAP_EnemyActions[m_nEnemyCount];
			m_nActiveEnemyIndexArray = new int [m_nEnemyCount];
			for (int i = 0 ; i < m_nEnemyCount ; ++i) {
				m_actionArray[i] = new CAP_EnemyActions(enemies[i]);
			}
			ComputeActiveEnemies();
		}
	}

	public override void Destroy() {
		for (int i = 0 ; i < m_nEnemyCount ; ++i) {
			m_actionArray[i].Destroy();
		}
		m_actionArray = null;
		
		m_nActiveEnemyIndexArray = null;
		m_nActiveEnemyCount = 0;
		m_nEnemyInLifeCount = 0;

		m_enemyHitCbk = null;

		base.Destroy();
	}

	public	void	SetEnemyHitDelegate(CAP_Engine.EnemyHitDelegate cbk) {
		m_enemyHitCbk = cbk ;
	}

	public void	SetEnemyShootDelegate(CAP_Engine.EnemyShootDelegate cbk) {
		if (m_actionArray != null) {
			for (int i = 0 ; i < m_nEnemyCount ; ++i) {
				if (m_actionArray[i] != null) {
					m_actionArray[i].SetEnemyShootDelegate(cbk) ;
				}
			}
		}
	}
	
	public virtual void ComputeActiveEnemies() {
		m_nActiveEnemyCount = 0;
		m_nEnemyInLifeCount = 0;
		for (int i = 0 ; i < m_nEnemyCount ; ++i) {
			CAP_Enemy		enemy = m_actionArray[i].m_enemy ;
			if (!enemy.IsDead()) {
				++m_nEnemyInLifeCount;
				if (enemy.m_nRankInPlace == 0) {
					// Example: enemy 0 alive at rank 0, enemy 1 alive at rank 1, enemy 2 dead and
					// enemy 3 alive at rank 0 give the list [0, 3, -1, -1], 2 active enemies and 3
					// alive.
					m_nActiveEnemyIndexArray[m_nActiveEnemyCount++] = i ;
				}
			}
		}
		for (int i = m_nActiveEnemyCount ; i < m_nEnemyCount ; ++i) {
			m_nActiveEnemyIndexArray[i] = -1 ;
		}
	}

	public int ChooseAnActiveEnemy() {
		// The integer Random.Range excludes its upper bound, so the index falls within the filled
		// part of the list.
		int		nIdx = Random.Range(0, m_nActiveEnemyCount) ;
		return m_nActiveEnemyIndexArray[nIdx] ;
	}

	public override void UpdateActions() {
		for (int i = 0 ; i < m_nEnemyCount ; ++i) {
			m_actionArray[i].UpdateActions();
		}
	}

	public void Action(CAP_EnemyActions.ENEMY_ACTION action, int nNumEnemy) {
		if (m_actionArray != null && nNumEnemy >= 0 && nNumEnemy < m_nEnemyCount) {
			m_actionArray[nNumEnemy].Action(action);
		}
	}

	public bool	OnPlayerShoot(Vector2 v2ShootPos) {
		for (int i = 0 ; i < m_nEnemyCount ; ++i) {
			// Only the first enemy containing the shot is hit, because the method returns inside
			// the loop.
			if (m_actionArray[i].Contains(v2ShootPos)) {
				m_actionArray[i].Action(CAP_EnemyActions.ENEMY_ACTION.EA_HIT) ;

				int					nNumHidingPlace = m_actionArray[i].m_enemy.GetNumHidingPlace() ;
				CAP_HidingPlace		newHidingPlace = null ;
				int					nNumNewHidingPlace = -1;
				int					nHidingPlaceCount = CAP_Engine.Instance.GetHidingPlaceCount() ;

				// Frees the hit enemy's slot in its old place.
				CAP_Engine.Instance.GetHidingPlace(nNumHidingPlace).m_nEnemyCount-- ;

				// destroyed => rank is invalid
				// search for a new place for the enemies
				m_actionArray[i].m_enemy.m_nRankInPlace = -1 ;
				// The search starts at a random place and wraps around. Example: with 4 places and
				// nRand = 2 it checks 2, 3, 0, 1, skips the old place and takes the first empty
				// one.
				int		nRand = Random.Range(0, nHidingPlaceCount) ;
				for (int j = 0 ; j < nHidingPlaceCount ; ++j) {
					int						nNumPlace = (nRand + j) % nHidingPlaceCount ;
					if (nNumPlace != nNumHidingPlace) {
						CAP_HidingPlace		place = CAP_Engine.Instance.GetHidingPlace(nNumPlace) ;
						if (place.m_nEnemyCount == 0) {
							newHidingPlace = place ;
							nNumNewHidingPlace = nNumPlace ;
							break ;
						}
					}
				}

				// change position of enemies if new hiding place has been found
				if (newHidingPlace != null) {
					// Moves the waiting enemies (rank above 0) to the empty place. ChangePlace
					// re-ranks them in loop order, so the first one moved becomes rank 0 and is
					// spawned.
					for (int j = 0 ; j < m_nEnemyCount ; ++j) {
						CAP_Enemy	enemy = m_actionArray[j].m_enemy;
						if (i != j && enemy.m_nRankInPlace > 0 && enemy.GetNumHidingPlace() == nNumHidingPlace) {
							enemy.ChangePlace(newHidingPlace, nNumNewHidingPlace);
						}
					}
				} else {
					// With no empty place, the waiting enemies stay and are promoted in the loop
					// below.
					nNumNewHidingPlace = nNumHidingPlace;
				}

				// update enemies with new hiding place
				for (int j = 0 ; j < m_nEnemyCount ; ++j) {
					CAP_Enemy	enemy = m_actionArray[j].m_enemy;
					// When they stay in place, every enemy at that place drops one rank, so for
					// example rank 1 becomes the new front enemy at rank 0.
					if (enemy.GetNumHidingPlace() == nNumNewHidingPlace) {
						if (newHidingPlace == null) {
							enemy.m_nRankInPlace--;
						}
						// A newly front enemy reappears and enters SPAWN, then turns IDLE after
						// m_fEnemyTimeToSpawn.
						if (i != j && enemy.m_nRankInPlace == 0) {
							enemy.Appear(false);
							m_actionArray[j].Action(CAP_EnemyActions.ENEMY_ACTION.EA_SPAWN) ;
						}
					}
				}

				// Recomputing drops the hit enemy from the active list and adds any newly promoted
				// one before the callback reports the count of living enemies.
				ComputeActiveEnemies();

				if (m_enemyHitCbk != null) {
					m_enemyHitCbk(m_nEnemyInLifeCount) ;
				}
				return true ;
			}
		}
		return false ;
	}


	public virtual void OnPause() {
		if (m_actionArray != null) {
			for (int i = 0 ; i < m_nEnemyCount ; ++i) {
				m_actionArray[i].OnPause();
			}
		}
	}
	
	public virtual void OnResume() {
		if (m_actionArray != null) {
			for (int i = 0 ; i < m_nEnemyCount ; ++i) {
				m_actionArray[i].OnResume();
			}
		}
	}
}

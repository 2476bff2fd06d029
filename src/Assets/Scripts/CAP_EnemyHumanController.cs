/*
 * Enemy controller that adds no behaviour of its own to CAP_EnemyActionsArray. It stores a
 * mouse-control flag, and its Destroy and UpdateActions only call the base class.
 */
using UnityEngine;

public class CAP_EnemyHumanController : CAP_EnemyActionsArray {
	bool	m_bIsMouseController = true;

	public CAP_EnemyHumanController(CAP_Enemy[] enemies, bool bIsMouseCtrl) : base (enemies) {
		m_bIsMouseController = bIsMouseCtrl;
	}

	public override void Destroy() {
		base.Destroy() ;
	}

	public override void UpdateActions() {
		base.UpdateActions() ;
	}
}

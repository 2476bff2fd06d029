/*
 * Player controller with no behaviour of its own: both overrides only forward to the shared base
 * state machine.
 */
using UnityEngine;

public class CAP_PlayerAIController : CAP_PlayerActions
{
	/*class constructor*/
	public CAP_PlayerAIController(CAP_Player player) : base (player)
	{
	}

	public override void Destroy()
	{
		base.Destroy();
	}

	public override void UpdateActions()
	{
		base.UpdateActions();
	}
}

/*
 * Holds a gate's left and right points plus a distance.
 */
using UnityEngine;

public class BridgeGate
{
	public Vector2 GateLeft;
	public Vector2 GateRight;
	
	public float fDistance;
}

/*
 * Defines ATT_Train with only an empty constructor and no state.
 */
using UnityEngine;

public class ATT_Train
{
	public ATT_Train()
	{

	}
}

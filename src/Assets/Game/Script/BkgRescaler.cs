/*
 * Component with a bAdaptTo1024 flag and two public scale methods; Start clears the private init
 * flag.
 */
using UnityEngine;

public class BkgRescaler : MonoBehaviour
{
	public bool bAdaptTo1024;
	private bool m_bIsInit;

	private void Start ()
	{
		m_bIsInit = false;
	}

	public void UpdateScale ()
	{
	}

	public void UpdateTo1024 ()
	{
	}
}

/*
 * Shows or hides the native activity indicator through an imported native function; on any
 * platform other than iPhone it does nothing.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class iOSTools : MonoBehaviour
{
	[ DllImport( "__Internal" , EntryPoint="iosShowActivityIndicator")]
	private static extern void iosShowActivityIndicator( bool bShow );

	public static void ShowActivityIndicator( bool bShow )
	{
		if( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			if( bShow )
			{
				iosShowActivityIndicator( bShow );
			}
			else
			{
				iosShowActivityIndicator( bShow );
			}
		}
	}
}

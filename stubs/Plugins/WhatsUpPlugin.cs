// Stand-in for the WhatsUpPlugin app-launcher component: no other app is installed here, so none is
// found and none is started; launch requests are recorded.
using System.Collections.Generic;
using UnityEngine;

public class WhatsUpPlugin : MonoBehaviour
{
	/// <summary>The app identifiers LaunchApp was asked for, in order.</summary>
	public static readonly List<string> LaunchRequests = new List<string>();

	/// <summary>Always false: no other app is installed on this machine.</summary>
	public bool IsAppInstalled(string identifier)
	{
		return false;
	}

	public void LaunchApp(string identifier)
	{
		LaunchRequests.Add(identifier);
	}
}

// Stand-in for the Steamworks store overlay; not the real store client: it only prints the page it would open, nothing is bought.
using UnityEngine;

public static class SteamworksManager
{
	public static void ActivateGameOverlayToStore (int appId)
	{
		Debug.Log("Store page: " + appId);
	}
}

/// <summary>
/// Which content the player may use: the base game always, a DLC campaign only with its record.
/// </summary>
public static class DLCManager {
	public static bool IsOwned(DLC_Campaign campaign) {
		switch (campaign) {
		case DLC_Campaign.Any:
		case DLC_Campaign.BaseGame:
			return true;
		case DLC_Campaign.Halloween:
			return SaveManager.Instance.IsDlcCampaignOwned(Campaign.HalloweenID);
		default:
			return false;
		}
	}
}

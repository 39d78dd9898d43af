/*
 * Runs the gold and DLC purchase panel, which opens on the loading view. Only the instance named
 * Panel-GetDlcCampaign switches straight to its buttons. Each enabling instantiates a background
 * from the prefab as a child, and OnDisable destroys it, so one exists per opening. BuyDlcCampaign
 * opens the Steam overlay store page for the halloween campaign name and closes the panel; any
 * other name does nothing.
 */
using UnityEngine;



public class GetGoldScreen : MonoBehaviour {
	
	public GameObject buttons;
	public GameObject loading;
	
	public GameObject backgroundPrefab;
	GameObject background;
	
	bool productsReceived;
	
	float timer;

	string productBeingPurchased;
	
	string userCurrency;
	
	void ShowButtons()
	{
		productBeingPurchased = string.Empty;
		buttons.SetActiveRecursively(true);
		loading.SetActiveRecursively(false);
	}

	void ShowLoading()
	{
		buttons.SetActiveRecursively(false);
		loading.SetActiveRecursively(true);
	}
	
	void OnEnable()
	{
		productsReceived = false;
		timer = 0;
		
		ShowLoading();
		
		if(backgroundPrefab != null)
		{
			background = Instantiate(backgroundPrefab) as GameObject;
			background.transform.parent = transform;
			background.transform.localPosition = new Vector3(0,55,10);
			background.transform.localScale = new Vector3(1.15f,1.15f,0);
		}
		
		if(name == "Panel-GetDlcCampaign")
			ShowButtons();	}
	
	void OnDisable()
	{
		Destroy(background);
		background = null;
	}
	
	void Close()
	{
		timer = 0;
		productBeingPurchased = string.Empty;
		gameObject.SetActiveRecursively(false);
	}
	
	public void BuyDlcCampaign(string campaignName)	{

        if (campaignName == "kopp.dlc.halloween")
        {
            SteamworksManager.ActivateGameOverlayToStore(Campaign.halloweenDlcId);
            Close();
        }
    }
	
	public void RestorePurchases()	{		
		
	}
}

using UnityEngine;
using Billing;

/// <summary>
/// Buys the chip packs of the buy-more window through the store.
/// </summary>
public class unibillpoker : MonoBehaviour
{
	public static unibillpoker instance;

	void Awake()
	{
		instance = this;
	}

	public void Buy(int index)
	{
		Store.Purchase(index, Paid, PurchaseOver);
	}

	// The purchase is over either way: the overlay goes and a pause halts the game again.
	void PurchaseOver()
	{
		GUIManager.instance.isBuyInPressed = false;
		ConnectionJob.instance.RemoveJob(ConnectionJob.buyMoreJob);
	}

	void Paid(long chips)
	{
		PurchaseOver();
		GameData.user_balance += chips;
		if (GameData.isLogedinWithFB)
			App42Manager.instance.UpdateUserInfo();
		else
			SecurePlayerPrefs.SetString("guestbalance", GameData.user_balance.ToString(), "YOUR_PREFS_PASSWORD");
		GUIManager.instance.UpdateMainMenu();
		GUIManager.instance.ShowGotChipsMsg();
	}
}

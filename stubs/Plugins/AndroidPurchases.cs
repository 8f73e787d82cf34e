// Plain stand-in for the Android in-app billing plugin (AndroidPurchases + PurchaseInfo). The billing
// service always answers unpaid: PurchaseItem sends OnRequestPurchaseResponse("RESULT_USER_CANCELED") on a
// later frame to the GameObject named MyUnityGameObjectReceiver, as the plugin's UnitySendMessage does.
// Only a test's own code can make it answer "RESULT_OK" (AnswerPaid is internal, visible to Game.Tests only);
// no setting, start option or public member passes it.
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

public static class AndroidPurchases
{
	const string Receiver = "MyUnityGameObjectReceiver";

	/// <summary>Set only by a test: the purchases that follow answer "RESULT_OK" instead of "RESULT_USER_CANCELED".</summary>
	internal static bool AnswerPaid;

	/// <summary>Connects to the billing service; the stand-in's service is always there.</summary>
	public static void Load() { }

	public static void StopInAppBilling() { }

	public static void PurchaseItem(string itemID)
	{
		string answer = AnswerPaid ? "RESULT_OK" : "RESULT_USER_CANCELED";
		Engine.Say("[billing] purchase dialog for " + itemID);
		Engine.Later(1, () =>
		{
			GameObject receiver = GameObject.Find(Receiver);
			if (receiver != null) receiver.SendMessage("OnRequestPurchaseResponse", answer);
		});
	}

	/// <summary>The plugin records the purchase's new state with the store; nothing is kept here.</summary>
	public static void UpdatePurchase(PurchaseInfo info) { }
}

/// <summary>One purchase as the billing plugin reports it in JSON (mapped by LitJson).</summary>
public class PurchaseInfo
{
	public string orderId;
	public string packageName;
	public string productId;
	public long purchaseTime;
	public int purchaseState;
	public string developerPayload;
	public string purchaseToken;
}

/*
 * Receives billing callbacks, each as a single string message, and logs every one to Unity's
 * console and to an in-memory log. It also turns purchase results into game actions. A purchase
 * response is matched against the product id IABConnection last recorded and passed to GameEngine
 * as a short item code, while raw purchase JSON is parsed and handed back to AndroidPurchases.
 */
using UnityEngine;

public class MyUnityGameObjectReceiver : MonoBehaviour {
    string _log;
    /// <summary>
    /// Lists the newest entry first, because BillingLog puts each new line in front of the earlier
    /// text.
    /// </summary>
    public string logInfo { get { return _log; } }
        
    public void OnBillingSupported(string message) {
        BillingLog("OnBillingSupported: " + message);    
        Debug.Log("OnBillingSupported  enter  message=" + message);
    }

    public void OnPurchaseStateChange(string message) {
        BillingLog("OnPurchaseStateChange: " + message);    
        Debug.Log("OnPurchaseStateChange  enter  message=" + message);
    }
    
    public void OnRequestPurchaseResponse(string message) {
        BillingLog("OnRequestPurchaseResponse: " + message);
		Debug.Log("OnRequestPurchaseResponse  enter  message=" + message);

		// Only the exact, case-sensitive text "RESULT_OK" counts as success; any other message
		// goes to PurchaseCorns as "FAIL" together with the raw message. On success PurchaseID
		// must not be null, which holds once a Buy method has run on IABConnection. An id that
		// matches none of the known products only shows a warning and grants nothing.
		if (message.Equals("RESULT_OK")) {
			if (IABConnection.GetInstance().PurchaseID.Equals("gq_140coins")) {
				GameEngine.GetInstance().PurchaseCorns("140C", string.Empty);			
			} else if (IABConnection.GetInstance().PurchaseID.Equals("gq_760coins")) {
				GameEngine.GetInstance().PurchaseCorns("760C", string.Empty);
			} else if (IABConnection.GetInstance().PurchaseID.Equals("gq_1720coins")) {
				GameEngine.GetInstance().PurchaseCorns("1720C", string.Empty);
			} else if (IABConnection.GetInstance().PurchaseID.Equals("gq_4600coins")) {
				GameEngine.GetInstance().PurchaseCorns("4600C", string.Empty);
			} else if (IABConnection.GetInstance().PurchaseID.Equals("gq_9600coins")) {
				GameEngine.GetInstance().PurchaseCorns("9600C", string.Empty);
			} else if (IABConnection.GetInstance().PurchaseID.Equals("gq_extlifepack")) {
				GameEngine.GetInstance().PurchaseCorns("EXTLIFE", string.Empty);
			} else if (IABConnection.GetInstance().PurchaseID.Equals("gq_disablead")) {
				GameEngine.GetInstance().PurchaseCorns("REMOVEAD", string.Empty);
			} else {
				MessageWindow.GetInstance().ShowWarning("Purchased item: [" + IABConnection.GetInstance().PurchaseID + "]");
			}
		} else {
			GameEngine.GetInstance().PurchaseCorns("FAIL", message);
		}
    }

    public void OnRestoreTransactionsResponse(string message) {
        BillingLog("OnRestoreTransactionsResponse: " + message);
		Debug.Log("OnRestoreTransactionsResponse  enter  message=" + message);
    }
    
    public void OnPurchaseResponse(string message) {
        BillingLog("OnPurchaseResponse: " + message);
		Debug.Log("OnPurchaseResponse  enter  message=" + message);
		
		// A null result from the JSON mapper is ignored; any parsed object goes to
		// AndroidPurchases.UpdatePurchase unchanged.
		PurchaseInfo obj = LitJson.JsonMapper.ToObject<PurchaseInfo>(message);
		
		if(null == obj)
			return;
		
		AndroidPurchases.UpdatePurchase(obj);
    }

    public void OnError(string message) {
        BillingLog("OnError: " + message);    
    }
    
    void BillingLog(string logInfo) {
        _log = logInfo + System.Environment.NewLine + _log;
    }
}

// Stand-in for the Prime31 Google In-App Billing plugin (GoogleIAB, GoogleIABManager,
// GooglePurchase, GoogleSkuInfo, Prime31.Utils). There is no store here: nothing is ever paid.
// A purchase ends in purchaseFailedEvent and an inventory query lists no purchases.
using System.Collections;

public class GooglePurchase {
}

public class GoogleSkuInfo {
}

public static class GoogleIABManager {
	public static Action billingSupportedEvent;
	public static Action<string> billingNotSupportedEvent;
	public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static Action<string> queryInventoryFailedEvent;
	public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static Action<GooglePurchase> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
	public static Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static Action<string> consumePurchaseFailedEvent;
}

public static class GoogleIAB {
	public static void init(string publicKey) {
		Console.WriteLine("Billing: init");
		GoogleIABManager.billingSupportedEvent?.Invoke();
	}

	public static void queryInventory(string[] skus) {
		Console.WriteLine("Billing: inventory asked for " + string.Join(", ", skus));
		GoogleIABManager.queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
	}

	public static void purchaseProduct(string sku) {
		Console.WriteLine("Billing: purchase of " + sku + " not paid");
		GoogleIABManager.purchaseFailedEvent?.Invoke("not paid");
	}
}

namespace Prime31 {
	public static class Utils {
		public static void logObject(object obj) {
			Console.WriteLine(obj is IEnumerable items ? "[" + string.Join(", ", items.Cast<object>()) + "]" : obj);
		}
	}
}

// Stand-in for the Google in-app billing v3 helper classes (GoogleV3_Purchasing) that
// BillingManager uses: the purchase record it fills from the store's purchase JSON, and the
// signature verifier it hands the store's public key to.
namespace GoogleV3_Purchasing
{
	public class BillingResponse_Purchase
	{
		public string orderId;
		public string packageName;
		public string productId;
		public string purchaseTime;
		public string purchaseState;
		public string developerPayload;
		public string purchaseToken;
		public string originalJson;
		public string message;
	}

	public class GoogleSignatureVerify
	{
		public void Init(string publicKey) { }
	}
}

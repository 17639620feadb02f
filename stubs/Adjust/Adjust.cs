// Stand-in for the Adjust SDK (com.adjust.sdk): events are built as the game sets them, and
// trackEvent takes them and drops them (no analytics here).
namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public string eventToken;
		public double revenue;
		public string currency;
		public string transactionId;

		public AdjustEvent(string strEventToken) { eventToken = strEventToken; }

		public void setRevenue(double dRevenue, string strCurrency) { revenue = dRevenue; currency = strCurrency; }
		public void setTransactionId(string strTransactionId) { transactionId = strTransactionId; }
	}

	public static class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent) { }
	}
}

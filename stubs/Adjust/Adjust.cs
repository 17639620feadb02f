// Stand-in for the Adjust SDK (com.adjust.sdk): events are built as the game sets them, and
// trackEvent takes them and drops them (no analytics here).
namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public AdjustEvent(string strEventToken) { }

		public void setRevenue(double dRevenue, string strCurrency) { }
		public void setTransactionId(string strTransactionId) { }
	}

	public static class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent) { }
	}
}

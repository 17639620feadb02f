// Stand-in for the Naver in-app purchase plugin (NIAPNativeExtension, NIAPPurchase, NIAPResult,
// NIAPResultError) as BillingManager calls it. The store here has no products and nothing bought:
// initialize reports success to BillingManager.InitializeCallback_Naver (as the plugin's message
// does), product details and purchases answer an empty list "[]", and every payment is cancelled.
using System;
using System.Collections.Generic;
using System.Text.Json;

public class NIAPResult
{
	private readonly string m_strResult;

	public NIAPResult(string strResult) { m_strResult = strResult; }

	public string getResult() { return m_strResult; }
}

public class NIAPResultError
{
	private readonly string m_strCode;
	private readonly string m_strMessage;

	public NIAPResultError(string strCode, string strMessage) { m_strCode = strCode; m_strMessage = strMessage; }

	public string getCode() { return m_strCode; }
	public string getMessage() { return m_strMessage; }
}

/// <summary>One purchase, read from its JSON text (a flat object of the getters' names).</summary>
public class NIAPPurchase
{
	private readonly string m_strJson;
	private readonly Dictionary<string, string> m_dicValue = new Dictionary<string, string>();

	private NIAPPurchase(string strJson)
	{
		m_strJson = strJson;
		using (JsonDocument doc = JsonDocument.Parse(strJson))
		{
			foreach (JsonProperty prop in doc.RootElement.EnumerateObject())
				m_dicValue[prop.Name] = prop.Value.ValueKind == JsonValueKind.String ? prop.Value.GetString() : prop.Value.GetRawText();
		}
	}

	public static NIAPPurchase Build2(string strJson) { return new NIAPPurchase(strJson); }

	private string Get(string strKey)
	{
		string strValue;
		return m_dicValue.TryGetValue(strKey, out strValue) ? strValue : null;
	}

	public string getPaymentSeq() { return Get("paymentSeq"); }
	public string getPurchaseToken() { return Get("purchaseToken"); }
	public string getPurchaseType() { return Get("purchaseType"); }
	public string getEnvironment() { return Get("environment"); }
	public string getPackageName() { return Get("packageName"); }
	public string getAppName() { return Get("appName"); }
	public string getProductCode() { return Get("productCode"); }
	public string getPaymentTime() { return Get("paymentTime"); }
	public string getNonce() { return Get("nonce"); }
	public string getDeveloperPayload() { return Get("developerPayload"); }
	public string getSignature() { return Get("signature"); }
	public string getOriginalPurchaseAsJsonText() { return m_strJson; }
}

public class NIAPNativeExtension
{
	public static readonly NIAPNativeExtension Instance = new NIAPNativeExtension();

	/// <summary>
	/// The public key is ignored here, so no purchase signature is checked; the plugin keeps it to
	/// verify purchases.
	/// </summary>
	public void initialize(string publicKey)
	{
		AndroidPlatform.Activity.Send("BillingManager", "InitializeCallback_Naver", "onSuccess");
	}

	public void getProductDetails(List<string> lstProductCode, Action<NIAPResult> onSuccess, Action<NIAPResultError> onError)
	{
		onSuccess(new NIAPResult("[]"));
	}

	public void requestPayment(string productCode, int quantity, string payLoad, Action<NIAPPurchase> onSuccess, Action<NIAPResult> onCancel, Action<NIAPResultError> onError)
	{
		// Cancel runs at once, before requestPayment returns; the plugin opens the store's payment
		// screen and answers only after the player leaves it.
		onCancel(new NIAPResult(string.Empty));
	}

	public void requestConsume(string strPurchaseJson, string strSignature, Action<NIAPResult> onSuccess, Action<NIAPResultError> onError)
	{
		onSuccess(new NIAPResult(strPurchaseJson));
	}

	public void getPurchases(Action<NIAPResult> onSuccess, Action<NIAPResultError> onError)
	{
		onSuccess(new NIAPResult("[]"));
	}
}

/*
 * Connects the game's shop to several in-app payment back ends on Android and iOS. Product codes
 * go to native code through AndroidManager, NIAPNativeExtension or IapResponse commands, and
 * prices and purchase results come back as string callbacks. Results are posted to the account
 * server through CWebManager, and onPaymentCompleted then tells the UI. Purchase, CheckPurchase,
 * requestPayment and GetPurchase start a flow and store the product code, transaction id, check
 * flag or payment mode that the later callbacks read, so each flow has to be started through them.
 * Most callbacks first clear the empty popup shown when the request began, then end with an OK
 * popup, a completion call or a new empty popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

using GoogleV3_Purchasing;

using LitJson;

/// <summary>
/// One MonoBehaviour holds all billing state. It updates the shop-price table in CShopControl and
/// builds every server form command used in billing: billing_culture, billing_google, billing_ios,
/// billing_one and billing_info_*.
/// </summary>
public class BillingManager : MonoBehaviour
{
    public bool bGoogleTestPay = false;

    private static BillingManager _instance;
    /// <summary>
    /// Product code of the purchase started by the last Purchase call. cultureCheck sends it as
    /// inappCode and passes it as the product id to onPaymentCompleted, and PurchaseCallback_iOS
    /// compares it with the returned product id.
    /// </summary>
    private string m_strCode = string.Empty;

    /// <summary>
    /// Set by Purchase, CheckPurchase and GetPurchase. cultureCheck posts it to the server, and
    /// CommandResponse passes it on when it issues a deferred Purchase after a purchase-history
    /// check.
    /// </summary>
    private Guid transaction_id;

    /// <summary>
    /// True while a purchase-history check runs. CheckPurchase and the getPurchase branch of
    /// InitializeCallback_Naver set it, and Purchase clears it. While it is true, a callback result
    /// of "empty" shows text 10007029 instead of going on to parsing.
    /// </summary>
    private bool m_bCheckPurchase = false;
    /// <summary>
    /// Item id and product code of a purchase held back until a purchase-history check replies.
    /// While the code is non-empty, CommandResponse runs in one-item check mode and calls Purchase
    /// with these values if no unconsumed copy turns up. Both values are reset after that reply and
    /// at the start of Purchase.
    /// </summary>
    private int m_iNoneConsumeCheckPurchaseID = 0;
    private string m_strNoneConsumeCheckPurchaseCode = string.Empty;

    /// <summary>
    /// Chooses the final branch of PurchaseCallback_iOS. False, the initial value, stores the raw
    /// result in the user info; true posts billing_ios to the server.
    /// </summary>
    private bool m_bUserProcessiOS = false;

    /// <summary>
    /// Shop index and developer payload stored by requestPayment. InitializeCallback_Naver finds
    /// the product by this index and accepts a payment result only when its payload equals the
    /// stored GUID string.
    /// </summary>
    private int m_iRequestPaymentNaverIndex = 0;
    private string m_strRequestPaymentNaverGUID = string.Empty;

    /// <summary>
    /// Product codes already sent to getProductDetails. The list is never cleared, so each
    /// payment-mode initialization asks only for codes that were not requested before.
    /// </summary>
    private List<string> m_lstproductCodeList = new List<string>();
    /// <summary>
    /// Mode chosen by requestPayment or GetPurchase before NIAPNativeExtension is initialized;
    /// InitializeCallback_Naver branches on it.
    /// </summary>
    private enum e_NaverInitalizeType
    {
        payment,
        getPurchase,
    }
    private e_NaverInitalizeType m_eNaverInitalizeType;

    /// <summary>
    /// Number shown in the ERA005 popup of onError_Naver. Each ERA005 lowers it by one, it stops at
    /// 0, and nothing in this class raises it again.
    /// </summary>
    private int m_iNaverERA005Count = 5;

    /// <summary>
    /// Lazy accessor. It returns the cached instance if there is one, otherwise the first
    /// BillingManager found in the scene, otherwise a new GameObject named BillingManager with the
    /// component added. Unity's overloaded null test makes a destroyed instance count as null, so
    /// the next access searches or creates again.
    /// </summary>
    public static BillingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(BillingManager)) as BillingManager;
                if (_instance == null)
                {
                    _instance = new GameObject("BillingManager").AddComponent<BillingManager>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Reports whether the current flow is a purchase-history check rather than a new purchase.
    /// </summary>
    public bool GetCheckPurChase()
    {
        return m_bCheckPurchase;
    }

    void Awake()
    {
        // Keeps the component's GameObject across scene loads, so the stored flow state survives
        // scene changes between a request and its callback.
        DontDestroyOnLoad(this);
    }

    void Destroy()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Starts billing setup. It initializes AdMobManager, builds two '|' separated SKU lists from
    /// the shop table, and hands them with the RSA key to the native InitBilling method. It then
    /// gives the same key to GoogleSignatureVerify and marks the initPaymentSystem device check as
    /// done.
    /// </summary>
    public void Initialize()
    {
        CSingletonMono<AdMobManager>.newInstance.Init();

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		string strObjectSkuCode = string.Empty;
		string strOneItem = string.Empty;

		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

		// Only entries with a SKU code and bSellItem set are listed, and those also flagged
		// bOneItem go into the second list too. Example: sellable SKUs a and b, with b one-item,
		// give "a|b|" and "b|" before the trailing separators are trimmed.
		foreach (int iKey in pShopControl.dicShopCash.Keys)
		{
			stShopPrice sShopPrice = pShopControl.dicShopCash[iKey];
			if(!string.IsNullOrEmpty(sShopPrice.strSkuCode) && sShopPrice.bSellItem)
			{
				strObjectSkuCode += sShopPrice.strSkuCode + "|";

				if(sShopPrice.bOneItem)
				{
					strOneItem += sShopPrice.strSkuCode + "|";
				}
			}
		}

		// Drops the trailing '|' left by the loop; an empty list stays an empty string.
		if(strObjectSkuCode.Length > 0)
		{
			strObjectSkuCode = strObjectSkuCode.Remove(strObjectSkuCode.Length - 1, 1);
		}

		if(strOneItem.Length > 0)
		{
			strOneItem = strOneItem.Remove(strOneItem.Length - 1, 1);
		}

        // The native method gets the full SKU list and the one-item subset as separate arguments,
        // in that order, after the key.
        AndroidManager.Instance.activity.Call("InitBilling", CDefine.RSA_KEY, strObjectSkuCode, strOneItem);

		CSingleton<GoogleSignatureVerify>.Instance.Init(CDefine.RSA_KEY);

        // The initPaymentSystem check is set here straight away. It does not wait for
        // InitializeCallback, which sets it again after parsing prices.
        CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.initPaymentSystem, true, pLangControl.pUI);
    }

    public void Exit()
    {

    }

    // 구글 인앱을 위한 함수.--------------------------------------
    private void InitializeCallback(string result_string)
    {
        // Parses the '|' separated product-detail JSON objects and copies productId, title, price,
        // description and price_currency_code into the shop table. An empty input returns before
        // anything is changed, including the device check at the end.
        if (string.IsNullOrEmpty(result_string))
        {
            return;
        }

        // Removes the last character whatever it is. Example: "{...}|{...}|" becomes
        // "{...}|{...}", which Split turns into two JSON strings.
        result_string = result_string.Remove(result_string.Length - 1, 1);

        string[] split = result_string.Split('|');
        if (split == null)
        {
            return;
        }

        if (split.Length < 1)
        {
            return;
        }

        string strColumn = string.Empty;
        string strTitle = string.Empty;

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        // An exception in any entry is logged and ends the whole method. Later entries then keep
        // their old prices, and the initPaymentSystem check at the end is not set.
        for (int i = 0; i < split.Length; ++i)
        {
            try
            {
                JsonData jsondata = JsonMapper.ToObject(split[i]);

                stShopPrice sShopPrice = new stShopPrice();

                strColumn = "productId";
                // A missing key leaves the field at its default. strTitle is declared outside the
                // loop, so an entry without a title reuses the previous entry's title.
                if (jsondata[strColumn] != null)
                {
                    sShopPrice.strSkuCode = jsondata[strColumn].ToString();
                }

                strColumn = "title";
                if (jsondata[strColumn] != null)
                {
                    strTitle = jsondata[strColumn].ToString();
                }

                // Keeps the text before the first '(' and also drops the one character just before
                // it. Example: "Gems (Game)" becomes "Gems". With no '(' IndexOf gives -1,
                // Substring throws, and the catch ends the callback.
                strTitle = strTitle.Substring(0, strTitle.IndexOf('(') - 1);
                sShopPrice.strName = strTitle;

                strColumn = "price";
                if (jsondata[strColumn] != null)
                {
                    sShopPrice.strPriceMoney = jsondata[strColumn].ToString();
                }

                strColumn = "description";
                if (jsondata[strColumn] != null)
                {
                    sShopPrice.strCaption = jsondata[strColumn].ToString();
                }

                strColumn = "price_currency_code";
                if (jsondata[strColumn] != null)
                {
                    sShopPrice.strPriceCode = jsondata[strColumn].ToString();
                }

                // The SKU code is passed as the key that picks which shop entry receives the
                // parsed values.
                pShopControl.ChangeShopPrice(sShopPrice, sShopPrice.strSkuCode);
            }
            catch (Exception e)
            {
                CDefine.DebugLog(e.Message);

                return;
            }
        }

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.initPaymentSystem, true, pLangControl.pUI);
    }

    // iOS 인앱을 위한 함수.--------------------------------------
    public void InitializeCallback_iOS(string result_string)
    {
        // Parses the iOS product list, a flat '|' sequence with five fields per product: SKU,
        // name, caption, price, and a key=value token whose value is the currency code. If the
        // field count is not a multiple of five, the last group reads past the array end, and the
        // catch logs and returns before the device check.
        if (string.IsNullOrEmpty(result_string))
        {
            return;
        }

        // As in the Google path, the last character is removed before splitting.
        result_string = result_string.Remove(result_string.Length - 1, 1);

        string[] split = result_string.Split('|');
        if (split == null)
        {
            return;
        }

        if (split.Length < 1)
        {
            return;
        }

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        for (int i = 0; i < split.Length; i += 5)
        {
            try
            {
                stShopPrice sShopPrice = new stShopPrice();

                sShopPrice.strSkuCode = split[i + 0];
                sShopPrice.strName = split[i + 1];
                sShopPrice.strCaption = split[i + 2];
                // The price is parsed as a float and printed back, so "1200.00" is stored as
                // "1200". A non-numeric price throws and ends the callback.
                sShopPrice.strPriceMoney = float.Parse(split[i + 3]).ToString();
                // Keeps everything after the first '='. "code=KRW" gives "KRW". A token without
                // '=' is kept whole, because IndexOf returns -1 and the start index becomes 0.
                sShopPrice.strPriceCode = split[i + 4].Substring(split[i + 4].IndexOf('=') + 1, split[i + 4].Length - (split[i + 4].IndexOf('=') + 1));

                pShopControl.ChangeShopPrice(sShopPrice, sShopPrice.strSkuCode);
            }
            catch (Exception e)
            {
                CDefine.DebugLog(e.Message);

                return;
            }
        }

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CState>.Instance.SetReceiveDeviceCheck(CState.e_deviceCheck.initPaymentSystem, true, pLangControl.pUI);
    }

    // 컬쳐 인앱 -------------------------------------------
    private void PurchaseCallback_Culture(string result_string)
    {
        // Handles the result of a Culture payment. An empty result or "failed" shows the generic
        // error popup, and so does a JSON read failure. A retCode of "0000" starts cultureCheck;
        // any other code shows the returned errorMessage. "empty" is special only while
        // m_bCheckPurchase is true; otherwise it goes on to parsing like any other string.
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        if (string.IsNullOrEmpty(result_string))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        if (m_bCheckPurchase && result_string == "empty")
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10007029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        if (result_string == "failed")
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(result_string);

        string strRetCode = string.Empty;
        string strRetMessage = string.Empty;
        string strData = string.Empty;
        string strControlCode = string.Empty;
        string strCashAmount = string.Empty;
        string strSafeAmount = string.Empty;

        string strColumn = string.Empty;

        try
        {
            // 최상위
            strColumn = "retCode";
            if (jsonData[strColumn] != null)
            {
                // The explicit string conversions read each value's text; a field missing from the
                // JSON keeps its empty-string default.
                strRetCode = (string)jsonData[strColumn];
            }

            strColumn = "errorMessage";
            if (jsonData[strColumn] != null)
            {
                strRetMessage = (string)jsonData[strColumn];
            }

            strColumn = "data";
            if (jsonData[strColumn] != null)
            {
                strData = jsonData[strColumn].ToString();
            }

            // The data member is turned back into text with ToString and parsed again, and
            // controlCode, cashAmount and safeAmount are read from that second parse.
            SimpleJSON.JSONNode jsonData_Data = SimpleJSON.JSON.Parse(strData);

            // 1번째
            strColumn = "controlCode";
            if (jsonData_Data[strColumn] != null)
            {
                strControlCode = (string)jsonData_Data[strColumn];
            }

            // 2번째
            strColumn = "cashAmount";
            if (jsonData_Data[strColumn] != null)
            {
                strCashAmount = (string)jsonData_Data[strColumn];
            }

            // 3번째
            strColumn = "safeAmount";
            if (jsonData_Data[strColumn] != null)
            {
                strSafeAmount = (string)jsonData_Data[strColumn];
            }
        }
        catch (Exception e)
        {
            CDefine.DebugLog(e.Message);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        // 4번째 -> inAppCode도 있으나 해당 리턴의 경우 m_strCode를 사용해야 한다.

        // appCode도 있으나 사용하지 않는다.

        // cultureCheck를 해준다.
        if (strRetCode == "0000")
        {
            // Only a success code moves on to the confirmation coroutine. The control code is what
            // cultureCheck queries with, and later it reports that value as the order id.
            StartCoroutine(cultureCheck(strControlCode, strCashAmount, strSafeAmount));
        }
        else
        {
            // 결제거부 등
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(strRetMessage, 0, "RemovePopupUI", pLangControl.pUI);
        }
    }

    /// <summary>
    /// Confirms a Culture charge. It queries the check URL with the control code, reads retCode and
    /// retMessage, and reports every value to the account server as billing_culture along with
    /// transaction_id and m_strCode. When retCode is "0000" it then completes the payment in the
    /// UI. A network error or an empty body ends the coroutine with yield break, which skips the
    /// report, the popup clearing and the completion.
    /// </summary>
    IEnumerator cultureCheck(string controlCode, string cashAmount, string safeAmount)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);

        // 처음부터 테스트를 진행하는 경우 Appcode가 사용 되어서는 안된다.
        string strAddress = "https://store-m.cultureland.co.kr/inAppPayment/inAppChargeCheckForCP.do";
        string strMode = "REAL";

        string retCode = string.Empty;
        string retMessage = string.Empty;

        using (WWW www = new WWW(strAddress + "?appCode=YOUR_CULTURELAND_APP_CODE" + "&controlCode=" + controlCode + "&type=" + strMode))
        {
            // Waits one frame at a time until the request finishes. The using block disposes the
            // WWW when the coroutine leaves it, including through yield break.
            while (!www.isDone)
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }

            // Stops when the finished request has no text or zero bytes of body.
            if (www == null || (www != null && www.text == null) || (www != null && www.bytes.Length == 0))
            {
                yield break;
            }

            SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(www.text);

            string strColumn = string.Empty;

            // A read failure is only logged. retCode then stays empty, so the flow still posts the
            // report and ends in the failure popup with whatever retMessage holds.
            try
            {
                strColumn = "retCode";
                if (jsonData[strColumn] != null)
                {
                    retCode = (string)jsonData[strColumn];
                }

                strColumn = "retMessage";
                if (jsonData[strColumn] != null)
                {
                    retMessage = (string)jsonData[strColumn];
                }
            }
            catch (Exception e)
            {
                CDefine.DebugLog(e.Message);
            }
        }

        pLangControl.pUI.EH_btn_popup_empty();

        // The report is sent whatever retCode is, so failed checks reach the server as well.
        // Request id 20201 and a null callback mean no reply is handled here.
        WWWForm form = new WWWForm();
        form.AddField("cmd", "billing_culture");
        form.AddField("retCode", retCode);
        form.AddField("retMessage", retMessage);
        form.AddField("controlCode", controlCode);
        form.AddField("cashAmount", cashAmount);
        form.AddField("safeAmount", safeAmount);
        form.AddField("appCode", "YOUR_CULTURELAND_APP_CODE");
        form.AddField("type", "REAL");
        // transaction_id and m_strCode come from the last Purchase call, so this report is tied to
        // that purchase only if no other flow replaced them in the meantime.
        form.AddField("transaction_id", transaction_id.ToString());
        form.AddField("inappCode", m_strCode);
        form.AddField("userid", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        form.AddField("usernick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
        form.AddField("version", ResourceSwitcher.GetCurrentVersionCode());

        // 나머지에서의 응답은 처리하지 않는다. -> Response도 String.Empty 와 null로 체크한다.
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, null, false, 20201, 0f));

        // On success the control code becomes the order id and the product code stored by Purchase
        // becomes the product id. Any other code shows the check service's retMessage.
        if (retCode == "0000")
        {
            pLangControl.pUI.onPaymentCompleted(controlCode, m_strCode, true);
        }
        else
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(retMessage, 0, "RemovePopupUI", pLangControl.pUI);
        }
    }

    // 영수증 정보 전송 Method.
    private void SendReceiptInfo(string strReceipt)
    {
        // Posts a raw receipt string to the account server under a command chosen by
        // CDefine.STORETYPE; store types other than google, appstore and onestore post nothing.
        // All three callers run it before their own checks, so strings such as "failed" are posted
        // too.
        WWWForm wf = new WWWForm();

        if (CDefine.STORETYPE == CDefine.ESTORE.google)
        {
            wf.AddField("cmd", "billing_info_google");
        }
        else if (CDefine.STORETYPE == CDefine.ESTORE.appstore)
        {
            wf.AddField("cmd", "billing_info_ios");
        }
        else if (CDefine.STORETYPE == CDefine.ESTORE.onestore)
        {
            wf.AddField("cmd", "billing_info_one");
        }
        else
        {
            return;
        }

        wf.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        wf.AddField("usernick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
        wf.AddField("strReceipt", strReceipt);

        // Request id 0 with a null callback, so no reply is read.
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wf.data, null, false, 0, 0f));
    }

    // 구글 인앱을 위한 함수.---------------------
    private void PurchaseCallback_Google(string result_string)
    {
        // Handles a Google purchase result of the form "purchaseJson|signature". After the
        // special-string checks it reads the purchase JSON and posts billing_google with the JSON
        // and signature. It then shows an empty popup until ResponseBillingGoogle replies.
        SendReceiptInfo(result_string);

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        if (string.IsNullOrEmpty(result_string))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        // "empty" counts as a "nothing to restore" answer only during a purchase-history check;
        // otherwise it goes on to the split below.
        if (m_bCheckPurchase && result_string == "empty")
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10007029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        if (result_string == "failed")
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        string[] data_split = result_string.Split('|');

        string purchase_data = string.Empty;
        string signature = string.Empty;
        // A result without '|' splits into one element, so reading index 1 throws and the catch
        // shows the error popup.
        try
        {
            purchase_data = data_split[0];
            signature = data_split[1];
        }
        catch (Exception e)
        {
            CDefine.DebugLog(e.Message);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        string strColumn = string.Empty;

        BillingResponse_Purchase googleResponse = new BillingResponse_Purchase();
        // The unparsed purchase JSON is kept as originalJson, so the server gets the exact text
        // the signature was made over, not a re-serialized copy.
        googleResponse.originalJson = purchase_data;
        try
        {
            SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(purchase_data);

            // Each key is copied only when the parsed object contains it, so absent fields stay
            // null. The lambdas read strColumn when Exists runs, which is right away, so assigning
            // strColumn just before each test picks the intended key.
            List<string> lstKeys = jsonData.Keys();

            strColumn = "orderId";
            if (lstKeys.Exists((string value) => { return strColumn == value; }))
            {
                googleResponse.orderId = jsonData[strColumn];
            }

            strColumn = "packageName";
            if (lstKeys.Exists((string value) => { return strColumn == value; }))
            {
                googleResponse.packageName = jsonData[strColumn];
            }

            strColumn = "productId";
            if (lstKeys.Exists((string value) => { return strColumn == value; }))
            {
                googleResponse.productId = jsonData[strColumn];
            }

            strColumn = "purchaseTime";
            if (lstKeys.Exists((string value) => { return strColumn == value; }))
            {
                googleResponse.purchaseTime = jsonData[strColumn];
            }

            strColumn = "purchaseState";
            if (lstKeys.Exists((string value) => { return strColumn == value; }))
            {
                googleResponse.purchaseState = jsonData[strColumn];
            }

            strColumn = "developerPayload";
            if (lstKeys.Exists((string value) => { return strColumn == value; }))
            {
                googleResponse.developerPayload = jsonData[strColumn];
            }

            strColumn = "purchaseToken";
            if (lstKeys.Exists((string value) => { return strColumn == value; }))
            {
                googleResponse.purchaseToken = jsonData[strColumn];
            }
        }
        catch (Exception e)
        {
            CDefine.DebugLog(e.Message);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }


        // purchaseState, developerPayload and purchaseToken are parsed but not added as fields;
        // the server still gets them inside originalJson.
        WWWForm form = new WWWForm();
        form.AddField("cmd", "billing_google");
        form.AddField("orderId", googleResponse.orderId);
        form.AddField("productId", googleResponse.productId);
        form.AddField("purchaseTime", googleResponse.purchaseTime);
        form.AddField("packageName", googleResponse.packageName);
        form.AddField("originalJson", googleResponse.originalJson);
        form.AddField("signature", signature);
        form.AddField("userid", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        form.AddField("usernick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
        form.AddField("version", ResourceSwitcher.GetCurrentVersionCode());

        // Request id 20202. The reply goes to ResponseBillingGoogle, which clears the empty popup
        // shown on the next line.
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data,
            new Action<string>(ResponseBillingGoogle), false, 20202, 0f));

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
    }

    /// <summary>
    /// Reads the server reply to billing_google. It walks the reply as a two-level array, and each
    /// inner record overwrites the four values, so only the last record decides the outcome.
    /// Success needs iResultCode and bReceipt both equal to 1. A missing or non-numeric field makes
    /// int.Parse throw.
    /// </summary>
    private void ResponseBillingGoogle(string data)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        int iResultCode = 0;
        int bReceipt = 0;
        string strOrderId = string.Empty;
        string strProductId = string.Empty;

        SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(data);
        // m_resultCode 는 ReceiveInfo에서 RET_INFO count 가 0 이 아닌 경우 1이 됨.
        // 따라서, 여기서는 m_resultCode 가 0인 경우는 체크 하지 않음.
        for (int i = 0; i < jsonData.Count; ++i)
        {
            for (int j = 0; j < jsonData[i].Count; ++j)
            {
                iResultCode = int.Parse((string)jsonData[i][j]["iResultCode"]);
                bReceipt = int.Parse((string)jsonData[i][j]["bReceipt"]);
                strOrderId = (string)jsonData[i][j]["strOrderId"];
                strProductId = (string)jsonData[i][j]["strProductId"];
            }
        }

        if (iResultCode == 1 && bReceipt == 1)
        {
            // 우편 때문에 구분을 지어준다. -> 구글은 광고를 OneItem이 아니라서 Request 전송을 한다.
            if (string.IsNullOrEmpty(strOrderId))
            {
                // An empty order id is replaced with a new GUID, so onPaymentCompleted always gets
                // a non-empty id.
                strOrderId = Guid.NewGuid().ToString();
            }

            pLangControl.pUI.onPaymentCompleted(strOrderId, strProductId, true);
        }
        else
        {
            // Any other outcome shows text 10010878. That includes a reply with no records, where
            // both values stay 0.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10010878), null, "RemovePopupUI", pLangControl.pUI);
        }
    }

    /// <summary>
    /// Checks that a NIAPPurchase has every field filled in and a package name equal to
    /// CDefine.APP_PACKAGE_NAME. If so, it shows an empty popup and asks AndroidManager to verify
    /// the original purchase JSON and signature with the public key, passing paymentSeq and
    /// productCode along. Every check runs before the decision, and one failed check is enough to
    /// show the generic error popup and send nothing.
    /// </summary>
    private void completePayment_Naver(NIAPPurchase result)
    {
        bool bSuccess = true;

        string paymentSeq = result.getPaymentSeq();
        string purchaseToken = result.getPurchaseToken();
        string purchaseType = result.getPurchaseType();
        string environment = result.getEnvironment();
        string packageName = result.getPackageName();
        string appName = result.getAppName();
        string productCode = result.getProductCode();
        string paymentTime = result.getPaymentTime();
        string nonce = result.getNonce();
        string developerPayload = result.getDeveloperPayload();
        string signature = result.getSignature();

        if (string.IsNullOrEmpty(paymentSeq))
        {
            bSuccess = false;
        }

        if (string.IsNullOrEmpty(purchaseToken))
        {
            bSuccess = false;
        }

        if (string.IsNullOrEmpty(purchaseType))
        {
            bSuccess = false;
        }

        if (string.IsNullOrEmpty(environment))
        {
            bSuccess = false;
        }

        // Besides being non-empty, the package name has to match the app's own package name
        // exactly.
        if (string.IsNullOrEmpty(packageName) || packageName != CDefine.APP_PACKAGE_NAME)
        {
            bSuccess = false;
        }

        if (string.IsNullOrEmpty(appName))
        {
            bSuccess = false;
        }

        if (string.IsNullOrEmpty(productCode))
        {
            bSuccess = false;
        }

        if (string.IsNullOrEmpty(paymentTime))
        {
            bSuccess = false;
        }

        if (string.IsNullOrEmpty(nonce))
        {
            bSuccess = false;
        }

        if (string.IsNullOrEmpty(developerPayload))
        {
            bSuccess = false;
        }

        if (string.IsNullOrEmpty(signature))
        {
            bSuccess = false;
        }

        if (!bSuccess)
        {
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI",
                pLangControl.pUI);
        }
        else
        {
            CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);

            string publicKey = "YOUR_NAVER_IAP_PUBLIC_KEY";

            // The original JSON and the signature are read from the result again here, not taken
            // from the local copies checked above.
            AndroidManager.Instance.requestCheckVerify_Naver(publicKey, result.getOriginalPurchaseAsJsonText(), result.getSignature(),
                paymentSeq, productCode);
        }
    }

    /// <summary>
    /// Handles a verification result of the form "orderId|productId" and completes the payment with
    /// those two values. An empty input, "failed" or a string without '|' shows the error popup
    /// instead.
    /// </summary>
    public void PurchaseCallback_Naver(string result_string)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        if (string.IsNullOrEmpty(result_string))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        if (result_string == "failed")
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        string[] data_split = result_string.Split('|');

        string strOrderId = string.Empty;
        string strProductId = string.Empty;
        try
        {
            strOrderId = data_split[0];
            strProductId = data_split[1];
        }
        catch (Exception e)
        {
            CDefine.DebugLog(e.Message);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        // This path has no one-item test; every well-formed result is reported with true.
        pLangControl.pUI.onPaymentCompleted(strOrderId, strProductId, true);
    }

    // iOS 인앱을 위한 함수.---------------------
    public void PurchaseCallback_iOS(string result_string)
    {
        // Handles an iOS purchase result split on '|': orderId at 0, purchaseTime at 1, productId
        // at 2, key = value; text at 4 and the receipt at 5. Field 4 is turned into JSON so that
        // signature, purchase-info, environment, pod and signing-status can be read. A parse error
        // is swallowed, which keeps the values read so far, leaves the rest empty, and lets the
        // flow go on.
        SendReceiptInfo(result_string);

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        if (string.IsNullOrEmpty(result_string))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        if (m_bCheckPurchase && result_string == "empty")
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10007029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        if (result_string == "failed")
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        string[] split = result_string.Split('|');
        string strColumn = string.Empty;

        // The Google response type is reused to carry the iOS values; packageName, purchaseState,
        // developerPayload and purchaseToken stay empty.
        BillingResponse_Purchase googleResponse = new BillingResponse_Purchase();

        // orderId, purchaseTime, productId, responseStatus, @|Unified_Localized_Title = "결제 검증";Message_id = "success";message = "success";Unified_Localized_Description = "테스트입니다.";Some_Message_id = "success";|, strReceipt

        string strSignature = string.Empty;
        string purchase_info = string.Empty;
        string environment = string.Empty;
        string pod = string.Empty;
        string signing_status = string.Empty;
        string strReceipt = string.Empty;
        try
        {
            googleResponse.orderId = split[0];
            googleResponse.packageName = string.Empty;
            googleResponse.productId = split[2];
            googleResponse.purchaseTime = split[1];
            googleResponse.purchaseState = string.Empty;
            googleResponse.developerPayload = string.Empty;
            googleResponse.purchaseToken = string.Empty;
            // Rewrites the key-value text as JSON. Each " = " between quotes becomes ":" and each
            // ';' becomes ','. Example: {"a" = "1";"b" = "2";} becomes {"a":"1","b":"2",}, and the
            // next line removes the last comma to give {"a":"1","b":"2"}.
            googleResponse.originalJson = split[4].Replace("\" = \"", "\":\"").Replace(';', ',');
            // With no comma, LastIndexOf returns -1 and Remove throws; the empty catch absorbs it,
            // and strReceipt stays empty.
            googleResponse.originalJson = googleResponse.originalJson.Remove(googleResponse.originalJson.LastIndexOf(','), 1);

			strReceipt = split[5];

            // LitJson is used here. A key missing from the converted text can throw on lookup, and
            // that skips the remaining keys through the empty catch.
            JsonData jsondata = JsonMapper.ToObject(googleResponse.originalJson);

            strColumn = "signature";
            if (jsondata[strColumn] != null)
            {
                strSignature = jsondata[strColumn].ToString();
            }

            strColumn = "purchase-info";
            if (jsondata[strColumn] != null)
            {
                purchase_info = jsondata[strColumn].ToString();
            }

            strColumn = "environment";
            if (jsondata[strColumn] != null)
            {
                environment = jsondata[strColumn].ToString();
            }

            strColumn = "pod";
            if (jsondata[strColumn] != null)
            {
                pod = jsondata[strColumn].ToString();
            }

            strColumn = "signing-status";
            if (jsondata[strColumn] != null)
            {
                signing_status = jsondata[strColumn].ToString();
            }
        }
        catch (Exception)
        {

        }

        // message is always "success" at this point, so the branch below depends only on
        // m_bUserProcessiOS.
        googleResponse.message = "success"; // 전부 success로 온다.

        // 주문ID가 비정상적이거나 일치하지 않음 0, 16
        // 상품ID가 비정상적이거나 일치하지 않음 0, ? 
        // 구매승인일자가 비정상적이거나 일치하지 않음 0 이건... 굳이 체크할 필요가 있나..?
        // 서명값이 비정상적이거나 일치하지 않음 0
        // 구매응답 정보가 비정상적이거나 일치하지 않음 0
        // 앱스토어ID가 비정상적이거나 일치하지 않음 0 _com_android_vending -> androidvending
        // 클라우드ID가 비정상적이거나 일치하지 않음 0 -> pod: 100
        // 서명상태가 비정상적이거나 일치하지 않음 0 ->  "signing-status":"3"

        // 그래서 전부 체크 하지 않는다. 
        if (!string.IsNullOrEmpty(googleResponse.orderId) && googleResponse.orderId.Length < 16)
        {

        }

        // Consume에서 처리하도록 변경함.
        if (m_bUserProcessiOS && !m_bCheckPurchase && !string.IsNullOrEmpty(m_strCode) && !string.IsNullOrEmpty(googleResponse.productId))
        {
            if (m_strCode != googleResponse.productId)
            {
            }
        }

        if (string.IsNullOrEmpty(googleResponse.purchaseTime))
        {

        }

        if (string.IsNullOrEmpty(strSignature))
        {

        }

        if (string.IsNullOrEmpty(purchase_info))
        {

        }

        if (string.IsNullOrEmpty(environment))
        {

        }

        if (string.IsNullOrEmpty(pod))
        {

        }

        if (string.IsNullOrEmpty(signing_status))
        {

        }

        // 단일 상품
        if (googleResponse.message == "success" && !(m_bUserProcessiOS))
        {
            // Stores the whole raw result string in the user info instead of posting it to the
            // server here.
            CSingleton<CClient>.Instance.pUser.pUserInfo.AddiOSPurchaseInfo(result_string);
        }
        // Vold에서 Dialog처리 문제로 인해 단일상품은 클라에서 끝내야 한다.
        else if (googleResponse.message == "success")
        {
            // Posts billing_ios with request id 20203, and ResponseBillingIOS handles the reply.
            // Unlike the Google path, userid carries the device id from CGlobalUI and userseq
            // carries the user sequence.
            WWWForm form = new WWWForm();
            form.AddField("cmd", "billing_ios");
            form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            form.AddField("orderId", googleResponse.orderId);
            form.AddField("productId", googleResponse.productId);
            form.AddField("purchaseTime", googleResponse.purchaseTime);
            form.AddField("originalJson", googleResponse.originalJson);
            form.AddField("strReceipt", strReceipt);
            form.AddField("signature", strSignature);
            form.AddField("purchase_info", purchase_info);
            form.AddField("environment", environment);
            form.AddField("pod", pod);
            form.AddField("signing_status", signing_status);
            form.AddField("userid", CSingleton<CGlobalUI>.Instance.m_strDeviceID);
            form.AddField("usernick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
            form.AddField("version", ResourceSwitcher.GetCurrentVersionCode());

            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data,
                new Action<string>(ResponseBillingIOS), false, 20203, 0f));

            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
        }
        else
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
        }
    }

    /// <summary>
    /// Reads the billing_ios reply the same way ResponseBillingGoogle does: the last record wins.
    /// Success needs iResultCode and iIOSReturn both equal to 1, and the server's transaction id is
    /// then used as the order id.
    /// </summary>
    private void ResponseBillingIOS(string data)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        int iResultCode = 0;
        int iIOSReturn = 0;
        string strTransactionId = string.Empty;
        string strProductId = string.Empty;

        SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(data);
        // m_resultCode 는 ReceiveInfo에서 RET_INFO count 가 0 이 아닌 경우 1이 됨.
        // 따라서, 여기서는 m_resultCode 가 0인 경우는 체크 하지 않음.
        for (int i = 0; i < jsonData.Count; ++i)
        {
            for (int j = 0; j < jsonData[i].Count; ++j)
            {
                iResultCode = int.Parse((string)jsonData[i][j]["iResultCode"]);
                strTransactionId = (string)jsonData[i][j]["strTransactionId"];
                strProductId = (string)jsonData[i][j]["strProductId"];
                iIOSReturn = int.Parse((string)jsonData[i][j]["iIOSReturn"]);
            }
        }

        // No records, or any other values, leave the condition false and show text 10010878.
        if (iResultCode == 1 && iIOSReturn == 1)
        {
            pLangControl.pUI.onPaymentCompleted(strTransactionId, strProductId, true);
        }
        else
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10010878), null, "RemovePopupUI", pLangControl.pUI);
        }
    }

    // Android 인앱의 Purchasing 전용 콜백.---------------------------------
    public void CommandResponse(string response)
    {
        // Handles replies to IapResponse commands. After a shared failure test it branches on the
        // method name. request_product_info updates shop prices. request_purchase_history settles
        // unconsumed purchases and may start a deferred Purchase. change_product_properties
        // completes every product it lists. An unknown method name only clears the popup.
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        // A failure is an empty response, either failure marker in the raw text, or a result code
        // other than "0000".
        IapResponse.Response receive_response = LitJson.JsonMapper.ToObject<IapResponse.Response>(response);

        // 2가지는 코드로 검증 (request_purchase_history는 팝업 UI 처리가 달라서, 내부에서 팝업 처리를 진행한다.)
        if (string.IsNullOrEmpty(response) || response.Contains("onError() identifier") || response.Contains("Query request was failure.") ||
            receive_response.result.code != "0000")
        {
			// In the patch and title scenes a failure is dropped without any popup.
			if (pLangControl.pUI.strThisScene == CDefine.strScenePatch || pLangControl.pUI.strThisScene == CDefine.strSceneTitle)
			{
				return;
			}

            // During a one-item check a failure shows text 10007029; otherwise it shows the
            // generic text 10006029.
            if (!string.IsNullOrEmpty(m_strNoneConsumeCheckPurchaseCode))
            {
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10007029), 0, "RemovePopupUI", pLangControl.pUI);
            }
            else
            {
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            }

            return;
        }

        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

        // 상품 정보 요청
        if (receive_response.method == "request_product_info")
        {
            // The count gates the loop, but the loop itself runs over the product list's own
            // length.
            if (receive_response.result.count > 0)
            {
                for (int i = 0; i < receive_response.result.product.Count; ++i)
                {
                    IapResponse.Product product = receive_response.result.product[i];

                    if (!string.IsNullOrEmpty(product.id))
                    {
                        stShopPrice sShopPrice = new stShopPrice();
                        sShopPrice.strSkuCode = product.id;
                        sShopPrice.strName = product.name;
                        sShopPrice.strCaption = product.name;

                        // Each price is shown as one backslash character followed by InsertComma's
                        // output, and the currency is fixed to KRW for every product.
                        sShopPrice.strPriceMoney = "\\" + pLangControl.pUI.InsertComma(product.price.ToString());
                        sShopPrice.strPriceCode = "KRW";

                        pShopControl.ChangeShopPrice(sShopPrice, sShopPrice.strSkuCode);
                    }
                }
            }
        }
        // 소진되지 않은 구매 내역 확인
        // 게임 최초 실행 시 체크
        // 소진되지 않은 아이템을 소진 처리하는 초기 메시지 처리
        // BP Service에 소진이 필요한 구매 내역이 남아 있을 경우, 소진/복구 처리를 통해 처리한다.
        else if (receive_response.method == "request_purchase_history")
        {
            // bOneItem records whether any product was settled or is pending. After the loop it
            // decides between the deferred Purchase, the "nothing found" popup, or neither. Only
            // products whose status code is PH00 are looked at.
            bool bOneItem = false;

            if (receive_response.result.count > 0)
            {
                for (int i = 0; i < receive_response.result.product.Count; ++i)
                {
                    IapResponse.Product product = receive_response.result.product[i];

                    if (product.status.code != "PH00")
                    {
                        continue;
                    }

                    // ONEITEM 소진 체크로 진입한 경우.
                    if (!string.IsNullOrEmpty(m_strNoneConsumeCheckPurchaseCode))
                    {
                        // 구입이 필요한 미소진 상품.
                        if (product.id == m_strNoneConsumeCheckPurchaseCode &&
                            product.validity > 0)
                        {
                            // One-item check mode: the first PH00 product whose id matches the
                            // held code and whose validity is above 0 is consumed through
                            // onPaymentCompleted, with a new GUID and false. The deferred Purchase
                            // is then skipped.
                            bOneItem = true;

                            // 소진.
                            pLangControl.pUI.onPaymentCompleted(Guid.NewGuid().ToString(), product.id, false);

                            break;  // 여기서 break 걸어준다.
                        }
                    }
                    // 외부에서 CheckPurchase에 진입한 경우는 보유 아이템에서 ONEITEM 판매 아이템만 체크한다.
                    else
                    {
                        // Outside that mode, a shop entry flagged bOneItem is settled unless it
                        // appears in the user's unconsumed list with validity above 0. If
                        // GetShopInfo returns iIndex 0, the product is not in the shop table and
                        // counts as not one-item.
                        bool bIsNoneConsumeGood = false;

                        stShopPrice sShopCash = pShopControl.GetShopInfo(product.id);

                        if (sShopCash.iIndex != 0)
                        {
                            if (sShopCash.bOneItem)
                            {
                                bIsNoneConsumeGood = true;
                            }
                        }

                        // 일회성 판매 제품인 경우.
                        if (bIsNoneConsumeGood)
                        {
                            // Example: product x is one-item. If lstNoneConsumePurchaseInfo
                            // contains x and its validity is 3, x is left for later and the loop
                            // goes on. If its validity is 0, or x is not in the list, it is
                            // consumed now and the loop stops.
                            bool bNoneConsumeGood = false;
                            // 로그인 시 미소진 결제를 체크해서 레드닷 처리를 한다. -> 사라지면 문제가 생기게 된다.(분실 됨.)
                            foreach (string strPurchaseCode in CSingleton<CClient>.Instance.pUser.pUserInfo.lstNoneConsumePurchaseInfo)
                            {
                                // 구입이 필요한 미소진 상품.
                                if (product.id == strPurchaseCode && product.validity > 0)
                                {
                                    bNoneConsumeGood = true;
                                    break;
                                }
                            }

                            if (!bNoneConsumeGood)
                            {
                                bOneItem = true;

                                // 소진.
                                pLangControl.pUI.onPaymentCompleted(Guid.NewGuid().ToString(), product.id, false);

                                break;  // 여기서 break 걸어준다.
                            }
                        }
                        else
                        {
                            // 아직 결제 내용이 서버에 반영되지 않음: BP Service에 승인 대기 중인 구입 건이 있으면 "정상"으로 응답
                            if (product.validity == 0)
                            {
                                // Non-one-item products with validity 0 are skipped. The first one
                                // with validity above 0 stops the loop; it shows an empty popup
                                // when it has an id and text 10007029 when it does not.
                                continue;
                            }

                            // 결제 승인 대기중...
                            bOneItem = true;

                            if (!string.IsNullOrEmpty(product.id))
                            {
                                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
                            }
                            else
                            {
                                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10007029), 0, "RemovePopupUI", pLangControl.pUI);
                            }

                            break;  // 여기서 break 걸어준다.
                        }
                    }
                }
            }

            // In one-item check mode, the held purchase goes ahead with bForce true only when no
            // matching unconsumed copy was found. The held values are cleared either way, so the
            // mode lasts for one history reply.
            if (!string.IsNullOrEmpty(m_strNoneConsumeCheckPurchaseCode))
            {
                if (!bOneItem)
                {
                    Purchase(m_iNoneConsumeCheckPurchaseID, m_strNoneConsumeCheckPurchaseCode, transaction_id, true);
                }

                m_iNoneConsumeCheckPurchaseID = 0;
                m_strNoneConsumeCheckPurchaseCode = string.Empty;
            }
            else
            {
                // Outside that mode, a history with nothing settled or pending shows text
                // 10007029.
                if (!bOneItem)
                {
                    CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10007029), 0, "RemovePopupUI", pLangControl.pUI);
                }
            }
        }
        // 월 정기 결제 구독 상품 속성 변경
        else if (receive_response.method == "change_product_properties")
        {
            // Each listed product is completed with a new GUID and true, one onPaymentCompleted
            // call per product.
            if (receive_response.result.count > 0)
            {
                for (int i = 0; i < receive_response.result.product.Count; ++i)
                {
                    IapResponse.Product product = receive_response.result.product[i];
                    pLangControl.pUI.onPaymentCompleted(Guid.NewGuid().ToString(), product.id, true);
                }
            }
        }
    }

    /// <summary>
    /// In the patch and title scenes it returns before even clearing the popup. Otherwise it shows
    /// the generic error text, a blank line, and the errorMessage read from the IapError JSON.
    /// </summary>
    public void CommandError(string message)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		if (pLangControl.pUI.strThisScene == CDefine.strScenePatch || pLangControl.pUI.strThisScene == CDefine.strSceneTitle)
		{
			return;
		}

        pLangControl.pUI.EH_btn_popup_empty();

        IapError.Error receive_error = LitJson.JsonMapper.ToObject<IapError.Error>(message);

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029) + "\n\n" + receive_error.errorMessage, 0, "RemovePopupUI", pLangControl.pUI);
    }

    /// <summary>
    /// Handles the reply to a payment request. The raw response is first posted as a receipt. Any
    /// listed failure marker, or a result code other than "0000", then shows the generic error
    /// popup. On success this method only clears the popup.
    /// </summary>
    public void PaymentResponse(string response)
    {
        SendReceiptInfo(response);

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        IapResponse.Response receive_response = LitJson.JsonMapper.ToObject<IapResponse.Response>(response);

        if (string.IsNullOrEmpty(response))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        // Each marker is a plain substring test on the raw text. All of them lead to the same
        // popup, so the order only decides which test returns first.
        if (response.Contains("Payment request was failure."))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("response data is null"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("invalid response data"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("Failed to request to purchase a item"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("Purchase fail"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("onError() identifier"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("E-receipt verification fail"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("E-receipt verification error"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        // The result code is checked last, after every text marker has passed.
        if (receive_response.result.code != "0000")
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
    }

    // 결제 실패 핸들링
    // 결제			| Failed to request to purchase a item																이후 java에서 json데이터를 static 클래스에 저장하고 call 메소드를 통해서 넘겨줌
    // 어떠한 이유로, 자동결제가 비활성화 됐을때
    // 결제가 취소되거나, 취소 됐을때
    // 이미 구매했던 아이템을 중복 요청 했을때
    public void PaymentError(string message)
    {
        // Handles payment failures the same way CommandError does: nothing in the patch and title
        // scenes, otherwise the generic text plus the store's errorMessage.
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		if (pLangControl.pUI.strThisScene == CDefine.strScenePatch || pLangControl.pUI.strThisScene == CDefine.strSceneTitle)
		{
			return;
		}

        pLangControl.pUI.EH_btn_popup_empty();

        IapError.Error receive_error = LitJson.JsonMapper.ToObject<IapError.Error>(message);

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029) + "\n\n" + receive_error.errorMessage, 0, "RemovePopupUI", pLangControl.pUI);
    }

    // 결제 검증 핸들링
    public void ReceiptVerificationResponse(string response)
    {
        // Handles a receipt verification reply. It runs the same failure-marker tests as
        // PaymentResponse, then posts the first product record to the account server as
        // billing_one. The purchase is completed in the UI only for shop entries flagged bOneItem.
        // An empty product list shows the error popup.
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        IapVerifyReceipt.VerifyReceipt receive_appsec = LitJson.JsonMapper.ToObject<IapVerifyReceipt.VerifyReceipt>(response);

        // 응답
        if (string.IsNullOrEmpty(response))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("Payment request was failure."))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("response data is null"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("invalid response data"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("Failed to request to purchase a item"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("Purchase fail"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("onError() identifier"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("E-receipt verification fail"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }
        if (response.Contains("E-receipt verification error"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        // 영수증 정보(product) 처리
        if (receive_appsec.product.Count == 0)
        {
            // Only product[0] is used below, so extra product records in one reply are ignored.
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        IapVerifyReceipt.Product product = receive_appsec.product[0];

        // Client 에서 보내준 검증용 정보
        string message = receive_appsec.message != null ? receive_appsec.message : string.Empty;    // 결제 결과 메시지
        // Null strings are replaced with empty strings before they go into the form, and numeric
        // fields are sent through ToString.
        string count = receive_appsec.count.ToString();                                            // 결제 가능 여부 확인 카운트
        string log_time = product.log_time != null ? product.log_time : string.Empty;              // BP 생성시간
        string appid = product.appid != null ? product.appid : string.Empty;                        // 앱 패키지 네임
        string product_id = product.product_id != null ? product.product_id : string.Empty;        // 상품 코드
        string charge_amount = product.charge_amount.ToString();                                   // 상품 가격
        string tid = product.tid != null ? product.tid : string.Empty;                              // 주문 고유 ID
        string detail_pname = product.detail_pname != null ? product.detail_pname : string.Empty;  // BP상품명 (콘텐츠이름)
        string bp_info = product.bp_info != null ? product.bp_info : string.Empty;                  // 구매 채널 정보 (NUDGE = BP)
        string tcash_flag = product.tcash_flag != null ? product.tcash_flag : string.Empty;        // 인앱 Type (consumeable(y) / non-consumable(n))


        WWWForm form = new WWWForm();
        form.AddField("cmd", "billing_one");
        form.AddField("message", message);
        form.AddField("count", count);
        form.AddField("log_time", log_time);
        form.AddField("appid", appid);
        form.AddField("product_id", product_id);
        form.AddField("charge_amount", charge_amount);
        form.AddField("tid", tid);
        form.AddField("detail_pname", detail_pname);
        form.AddField("bp_info", bp_info);
        form.AddField("tcash_flag", tcash_flag);
        form.AddField("userid", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
        form.AddField("usernick", CSingleton<CClient>.Instance.pUser.pUserInfo.strName);
        form.AddField("version", ResourceSwitcher.GetCurrentVersionCode());

        // Request id 20204 with no reply handler; the UI step below runs without waiting for the
        // server.
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, null, false, 20204, 0f));

        // 결제 성공에 대한 내부 처리
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

        bool bOneItem = false;

        // iIndex 0 means the product is not in the shop table, and it then counts as not one-item.
        stShopPrice sShopCash = pShopControl.GetShopInfo(product.product_id);

        if (sShopCash.iIndex != 0)
        {
            if (sShopCash.bOneItem)
            {
                bOneItem = true;
            }
        }

        // 소진시킬 제품의 경우만 (프리미빔의 경우도 Non-Consumable이므로 소진시키지는 않는다.)
        if (bOneItem)
        {
            // One-item entries are completed with a new GUID and true. Other products only get the
            // empty popup.
            pLangControl.pUI.onPaymentCompleted(Guid.NewGuid().ToString(), product.product_id, true);
        }
        else
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);
        }
    }

    // 결제 검증 실패
    public void ReceiptVerificationError(string message)
    {
        // Shows the generic error text plus the errorMessage from the IapError JSON. Unlike
        // CommandError there is no scene check, so the popup appears in every scene.
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        IapError.Error receive_error = LitJson.JsonMapper.ToObject<IapError.Error>(message);

        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029) + "\n\n" + receive_error.errorMessage, 0, "RemovePopupUI", pLangControl.pUI);
    }

    // UI(Shop.cs)에서 넘어옴.
    public void Purchase(int ItemID, string strCode, Guid trans_id, bool bForce = false)
    {
        // Starts a purchase from the shop UI. It cancels any held one-item check, shows the empty
        // popup and clears the check flag. It stores the code and transaction id before the native
        // doPurchase call, because the callbacks read them. CommandResponse also calls this with
        // bForce true, which changes nothing in this method.
        m_iNoneConsumeCheckPurchaseID = 0;
        m_strNoneConsumeCheckPurchaseCode = string.Empty;

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);

        // Clearing the flag makes a later "empty" result in the Culture, Google and iOS callbacks
        // go on to parsing instead of the "nothing to restore" popup.
        m_bCheckPurchase = false;

        transaction_id = trans_id;
        m_strCode = strCode;

        AndroidManager.Instance.activity.Call("doPurchase", ItemID, strCode, trans_id.ToString());
    }

    public void culturePayment()
    {
    }

    // UI(Client::TCP_ACK_SHOP_PURCHASE_WRITE)에서 넘어옴.
    public void CheckPurchase(Guid trans_id)
    {
        // Starts a purchase-history check. It joins the user's unconsumed purchase codes with '|'
        // and passes the result to native doCheckPurchase. Example: codes a and b give "a|b", and
        // an empty list passes an empty string.
        string purchase_Code = string.Empty;

        foreach (string purchaseCode in CSingleton<CClient>.Instance.pUser.pUserInfo.lstNoneConsumePurchaseInfo)
        {
            purchase_Code += purchaseCode + "|";
        }

        if (purchase_Code.Length > 0)
        {
            purchase_Code = purchase_Code.Remove(purchase_Code.Length - 1, 1);
        }

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);

        // With the flag set, an "empty" result in the callbacks shows text 10007029. m_strCode is
        // left unchanged here.
        m_bCheckPurchase = true;

        transaction_id = trans_id;

        AndroidManager.Instance.activity.Call("doCheckPurchase", purchase_Code);
    }

    // -------------------------------------------------------------
    public void InitializeCallback_Naver(string strResult)
    {
        // Runs after NIAPNativeExtension initialization and branches on m_eNaverInitalizeType,
        // which requestPayment or GetPurchase sets. The payment branch refreshes prices for one
        // batch of products and then requests the payment. The other branch lists past purchases
        // and settles the first one that needs it.
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        if (string.IsNullOrEmpty(strResult))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        // 네이버페이 사용 불가
        if (strResult.Contains("NEED_INSTALL_OR_UPDATE_APPSTORE"))
        {
            // NEED_INSTALL_OR_UPDATE_APPSTORE returns with no popup; the popup cleared above is
            // not replaced.
            return;
        }

        // Fail
        if (strResult.Contains("onFail"))
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
            return;
        }

        if (m_eNaverInitalizeType == e_NaverInitalizeType.payment)
        {
            CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

            List<string> productCodeList = new List<string>();
            foreach (int iKey in pShopControl.dicShopCash.Keys)
            {
                stShopPrice sShopPrice = pShopControl.dicShopCash[iKey];
                // Picks sellable SKUs not yet in m_lstproductCodeList, at most 10 per call, and
                // records them as requested. Example: with 25 sellable SKUs, the first three
                // initializations request 10, 10 and 5, and later ones request none.
                if (!string.IsNullOrEmpty(sShopPrice.strSkuCode) && sShopPrice.bSellItem
                    && !m_lstproductCodeList.Exists((string value) => { return sShopPrice.strSkuCode == value; })
                    && productCodeList.Count < 10)
                {
                    m_lstproductCodeList.Add(sShopPrice.strSkuCode);
                    productCodeList.Add(sShopPrice.strSkuCode);
                }
            }

            // 상품 정보 조회
            if (0 < productCodeList.Count)
            {
                // The detail request is asynchronous; the payment request below goes out right
                // away without waiting for the prices.
                NIAPNativeExtension.Instance.getProductDetails(productCodeList,
                        (NIAPResult result) => {
                            showMessage("product infos result : " + result);
                            if (string.IsNullOrEmpty(result.getResult()))
                            {
                                return;
                            }

                            // The result is read as a JSON array with one object per product; a
                            // null or empty array changes nothing.
                            JSONNode jsonData = JSON.Parse(result.getResult());

                            if (jsonData != null && 0 < jsonData.Count)
                            {
                                string strColumn = string.Empty;

                                for (int i = 0; i < jsonData.Count; ++i)
                                {
                                    stShopPrice sShopPrice = new stShopPrice();

                                    strColumn = "productCode";
                                    if (jsonData[i][strColumn] != null)
                                    {
                                        sShopPrice.strSkuCode = jsonData[i][strColumn].ToString();
                                    }

                                    strColumn = "productName";
                                    if (jsonData[i][strColumn] != null)
                                    {
                                        sShopPrice.strName = sShopPrice.strCaption = jsonData[i][strColumn].ToString();
                                    }

                                    strColumn = "sellPrice";
                                    if (jsonData[i][strColumn] != null)
                                    {
                                        sShopPrice.strPriceMoney = jsonData[i][strColumn].ToString();
                                    }

                                    // JSONNode.ToString keeps the quotes around string values, so
                                    // they are stripped from each field here.
                                    sShopPrice.strSkuCode = sShopPrice.strSkuCode.Replace("\"", string.Empty);
                                    sShopPrice.strName = sShopPrice.strName.Replace("\"", string.Empty);
                                    sShopPrice.strCaption = sShopPrice.strCaption.Replace("\"", string.Empty);
                                    // The price gets the same backslash prefix and InsertComma
                                    // formatting as request_product_info, with KRW as the
                                    // currency.
                                    sShopPrice.strPriceMoney = "\\" + pLangControl.pUI.InsertComma(sShopPrice.strPriceMoney.Replace("\"", string.Empty));
                                    sShopPrice.strPriceCode = "KRW";

                                    pShopControl.ChangeShopPrice(sShopPrice, sShopPrice.strSkuCode);
                                }
                            }
                        },
                        (NIAPResultError error) => {
                            showMessage("getProductDetails error code : " + error.getCode() + ", error message : " + error.getMessage());
                        }
                );
            }

            // 구입
            stShopPrice sCash = pShopControl.GetShopCash(m_iRequestPaymentNaverIndex);

            // GetShopCash with the stored index returns iIndex 0 when no entry matches, and the
            // flow then ends with the error popup.
            if (sCash.iIndex == 0)
            {
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
                return;
            }

            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);

            string productCode = sCash.strSkuCode;
            string payLoad = m_strRequestPaymentNaverGUID;
            int quantity = 100;

            // requestPayment takes three handlers: success, cancel and error. Only a result whose
            // developer payload equals the stored GUID is processed. A mismatched payload shows
            // the error popup, and a null result only clears the popup.
            NIAPNativeExtension.Instance.requestPayment(productCode, quantity, payLoad,
                    (NIAPPurchase result) => {

                        pLangControl.pUI.EH_btn_popup_empty();

                        if (result != null)
                        {
                            if (result.getDeveloperPayload() == payLoad)
                            {
                                bool bOneItem = false;

                                // The lookup here uses the product code from the result, not the
                                // stored index; iIndex 0 counts as not one-item.
                                stShopPrice sShopCash = pShopControl.GetShopCash(result.getProductCode());

                                if (sShopCash.iIndex != 0)
                                {
                                    if (sShopCash.bOneItem)
                                    {
                                        bOneItem = true;
                                    }
                                }

                                // 일회성 판매 제품인 경우 (구매했던 것을 다시 구매해서 터지는 것을 컨트롤하지 못함.)
                                // 이 경우 오류가 걸리면, 수동으로 처리해주는 수밖에 없을 것 같다.
                                if (bOneItem)
                                {
                                    // One-item products go straight to completePayment_Naver.
                                    // Other products are consumed first, and completion runs from
                                    // the consume success handler. A non-one-item result without
                                    // its JSON or signature stops here, with the popup already
                                    // cleared.
                                    completePayment_Naver(result);
                                }
                                else if (result.getOriginalPurchaseAsJsonText() != null && result.getSignature() != null)
                                {
                                    NIAPNativeExtension.Instance.requestConsume(
                                            result.getOriginalPurchaseAsJsonText(),
                                            result.getSignature(),
                                            (NIAPResult niapResult) => {
                                                showMessage("requestConsume niapResult : " + niapResult);

                                                completePayment_Naver(result);
                                            },
                                            (NIAPResultError error) => {
                                                showMessage("requestConsume error code : " + error.getCode() + ", error message : " + error.getMessage());
                                                // A consume failure goes through onError_Naver, so
                                                // the user sees the mapped error text and the
                                                // purchase is not completed.
                                                onError_Naver(error.getCode());
                                            }
                                    );
                                }
                            }
                            else
                            {
                                showMessage("requestPayment result : " + result);

                                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
                            }
                        }
                    },
                    (NIAPResult result) => {
                        // 결제 취소
                        showMessage("requestPayment canceled");

                        // A cancel is reported with the same generic error popup as a failure.
                        pLangControl.pUI.EH_btn_popup_empty();
                        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
                    },
                    (NIAPResultError error) => {
                        showMessage("requestPayment error code : " + error.getCode() + ", error message : " + error.getMessage());

                        pLangControl.pUI.EH_btn_popup_empty();
                        onError_Naver(error.getCode());
                    }
            );
        }
        // 소진되지 않은 구입 내역을 체크한다.
        else
        {
            // Purchase-history branch: sets the check flag and lists purchases, and each entry is
            // rebuilt as a NIAPPurchase with Build2.
            m_bCheckPurchase = true;

            // 구입 내역 조회

            NIAPNativeExtension.Instance.getPurchases(
                    (NIAPResult result) => {
                        pLangControl.pUI.EH_btn_popup_empty();

                        showMessage("getPurchases result : " + result);

                        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

                        bool bOneItem = false;

                        JSONNode jsonData = JSON.Parse(result.getResult());

                        if (jsonData != null && 0 < jsonData.Count)
                        {
                            for (int i = 0; i < jsonData.Count; ++i)
                            {
                                NIAPPurchase purchase = NIAPPurchase.Build2(jsonData[i].ToString());

                                bool bIsNoneConsumeGood = false;

                                // GetShopCash by product code decides one-item status, as in
                                // CommandResponse; iIndex 0 counts as not one-item.
                                stShopPrice sShopCash = pShopControl.GetShopCash(purchase.getProductCode());

                                if (sShopCash.iIndex != 0)
                                {
                                    if (sShopCash.bOneItem)
                                    {
                                        bIsNoneConsumeGood = true;
                                    }
                                }

                                // 일회성 판매 제품인 경우.
                                if (bIsNoneConsumeGood)
                                {
                                    // A one-item purchase found in the user's unconsumed codes is
                                    // left alone and the loop goes on, while one not found is
                                    // completed and the loop stops. Unlike CommandResponse, no
                                    // validity value is checked here.
                                    bool bNoneConsumeGood = false;
                                    // 로그인 시 미소진 결제를 체크해서 레드닷 처리를 한다. -> 사라지면 문제가 생기게 된다.(분실 됨.)
                                    foreach (string strPurchaseCode in CSingleton<CClient>.Instance.pUser.pUserInfo.lstNoneConsumePurchaseInfo)
                                    {
                                        // 구입이 필요한 미소진 상품.
                                        if (purchase.getProductCode() == strPurchaseCode)
                                        {
                                            bNoneConsumeGood = true;
                                            break;
                                        }
                                    }

                                    if (!bNoneConsumeGood)
                                    {
                                        bOneItem = true;

                                        completePayment_Naver(purchase);

                                        break;
                                    }
                                }
                                // 결제 승인 대기중...
                                else
                                {
                                    // The first non-one-item purchase stops the loop. It is
                                    // consumed and then completed, or it gets text 10007029 when
                                    // its JSON or signature is missing.
                                    bOneItem = true;

                                    if (!string.IsNullOrEmpty(purchase.getOriginalPurchaseAsJsonText()) && !string.IsNullOrEmpty(purchase.getSignature()))
                                    {
                                        NIAPNativeExtension.Instance.requestConsume(
                                                purchase.getOriginalPurchaseAsJsonText(),
                                                purchase.getSignature(),
                                                (NIAPResult niapResult) => {
                                                    showMessage("requestConsume niapResult : " + niapResult);

                                                    completePayment_Naver(purchase);
                                                },
                                                (NIAPResultError error) => {
                                                    showMessage("requestConsume error code : " + error.getCode() + ", error message : " + error.getMessage());
                                                    onError_Naver(error.getCode());
                                                }
                                        );
                                    }
                                    else
                                    {
                                        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10007029), 0, "RemovePopupUI", pLangControl.pUI);
                                    }

                                    break;
                                }
                            }
                        }

                        // If nothing was settled, which covers an empty or null list and a list of
                        // only known one-item purchases, text 10007029 is shown.
                        if (!bOneItem)
                        {
                            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10007029), 0, "RemovePopupUI", pLangControl.pUI);
                        }
                    },
                    (NIAPResultError error) => {

                        pLangControl.pUI.EH_btn_popup_empty();

                        showMessage("getPurchases error code : " + error.getCode() + ", error message : " + error.getMessage());
                        onError_Naver(error.getCode());
                    }
            );
        }
    }

    /// <summary>
    /// Stores the payment mode, shop index and payload GUID, shows the empty popup and initializes
    /// NIAPNativeExtension. InitializeCallback_Naver reads these values to request the payment.
    /// </summary>
    public void requestPayment(int iIndex, string strGUID)
    {
        m_eNaverInitalizeType = e_NaverInitalizeType.payment;

        m_iRequestPaymentNaverIndex = iIndex;
        m_strRequestPaymentNaverGUID = strGUID;

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);



        string publicKey = "YOUR_NAVER_IAP_PUBLIC_KEY";

        NIAPNativeExtension.Instance.initialize(publicKey);
    }

    /// <summary>
    /// Sets the purchase-history mode and the transaction id, then initializes NIAPNativeExtension,
    /// so InitializeCallback_Naver takes the getPurchases branch.
    /// </summary>
    public void GetPurchase(Guid trans_id)
    {
        m_eNaverInitalizeType = e_NaverInitalizeType.getPurchase;

        transaction_id = trans_id;

        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, pLangControl.pUI);

        string publicKey = "YOUR_NAVER_IAP_PUBLIC_KEY";

        NIAPNativeExtension.Instance.initialize(publicKey);
    }

    /// <summary>
    /// Maps an NIAP error code to a fixed popup text. Several codes show an empty message, and
    /// codes not listed show the localized text 10006029.
    /// </summary>
    public void onError_Naver(string strError)
    {
        CLanguageControl pLangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        pLangControl.pUI.EH_btn_popup_empty();

        switch (strError)
        {
            case "ERV010":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("존재하지 않는 상품입니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERV020":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERV030":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("존재하지 않는 몰입니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERV040":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("주문자의 몰인 동의가 필요합니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERV050":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("유형 값으로 지원하지 않습니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERV070":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERV090":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("사용자 정보 조회 후 필요합니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERV099":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("알 수 없는 오류가 발생 하였습니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERS001":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("결재 준비 되어 있지 않습니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERS002":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("파라미터 값들이 유효하지 않습니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERS003":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("가격값이 유효하지 않습니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERS008":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("송신몰코드 송값 검증 중 오류가 발생 하였습니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERS009":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("결제가 진행 중입니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERS999":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("알 수 없는 오류가 발생 하였습니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERA001":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("존재하지 않는 API 입니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERA002":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERA005":
                // Each ERA005 lowers the shared counter by one until it reaches 0, and the current
                // value is put into the message. From the initial 5, the first ERA005 shows 4 and
                // the fifth and later ones show 0.
                if (0 < m_iNaverERA005Count)
                {
                    m_iNaverERA005Count--;
                }
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("월" + m_iNaverERA005Count + "호출).", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERA006":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERA008":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("사용자가 로그인을 취소 하였습니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            case "ERA999":
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk("알 수 없는 오류가 발생 하였습니다.", null, "RemovePopupUI", pLangControl.pUI);
                break;
            default:
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLangControl.GetText(10006029), 0, "RemovePopupUI", pLangControl.pUI);
                break;
        }
    }

    /// <summary>
    /// The body is empty, so every diagnostic string passed in by the NIAP handlers is thrown away.
    /// </summary>
    private void showMessage(string message)
    {
    }
}

/*
 * Loads the shop table from an encrypted XML file, serves lookups over it, and drives the shop
 * banner and store SKU refresh. LoadFromFile decrypts the file and parses it with LoadShopTable
 * into five dictionaries: priced products, coupons, shop items, gacha pools and banners. Update
 * runs every tick. It rotates the banner from the banner dictionary and, once an hour, asks the
 * account server for SKU data that ResponseSkuInfo writes into the products. The getters, the
 * event-time setters and ChangeShopPrice all work on the product dictionary filled during loading,
 * so they return only fallback entries until LoadFromFile has completed.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

public class CShopControl : CControl
{
    // 빠른 구매 버튼의 상점 상품 번호
    public enum E_SHOP_ITEM
    {
        GET_GOLD_1M = 601,
        GET_GOLD_10M = 602,
        WIND_WEAVING_SCROLL_NORMAL = 603,
    }

    /// <summary>
    /// Language whose banner list is in use. UpdateShopBanner sets it, and GetShopBanner reads it,
    /// so it must be set before any banner lookup.
    /// </summary>
    private COptionControl.E_LANG m_eLang;
    /// <summary>
    /// Seconds of unscaled time since the last banner change. UpdateShopBanner resets it to zero
    /// when it passes 7 or a change is forced.
    /// </summary>
    private float m_fShopBannerTime;
    /// <summary>
    /// Banner counter. It is matched against each banner's iIndex value, not used as a list
    /// position, and wraps to 0 when it reaches the list count.
    /// </summary>
    private int m_iShopBannerIndex;
    /// <summary>
    /// Returned by GetShopBanner when no banner's iIndex matches the counter. Nothing in this class
    /// assigns it.
    /// </summary>
    private stShopBanner m_sTempShopBanner;
    /// <summary>
    /// Unscaled time after which the next SKU request is sent. It starts at zero, so the first
    /// Update that runs after time has advanced sends a request.
    /// </summary>
    private float m_fUpdateSkuTime;
    /// <summary>
    /// Set during loading when any price row has diamonditem=1, including rows later dropped for
    /// having index 0. It is never cleared.
    /// </summary>
    private bool m_bActiveDiamond;
    /// <summary>
    /// Fallback returned by the product getters on a miss. Every miss returns this same instance.
    /// </summary>
    private stShopPrice m_sShopPriceNull = new stShopPrice();
    private stShopItem sShopItemNull = new stShopItem();
    private stGachaItem sNullGachaItem = new stGachaItem();
    /// <summary>
    /// Products from the oblivion, diamond, cash, hero, pet, package and skin sections, keyed by
    /// index. When an index repeats, the first row wins.
    /// </summary>
    private Dictionary<int, stShopPrice> m_dicShopCash = new Dictionary<int, stShopPrice>();
    /// <summary>
    /// Coupons keyed by their index. GetIgaworksCouponAtQuantity looks them up at ten times the
    /// quantity.
    /// </summary>
    private Dictionary<int, stIgaworksCoupon> m_dicIgaworksCoupon = new Dictionary<int, stIgaworksCoupon>();
    private Dictionary<int, stShopItem> m_dicShopItem = new Dictionary<int, stShopItem>();
    /// <summary>
    /// Gacha rows grouped by gachatype, kept in file order. GetGachaItem walks them by cumulative
    /// percent.
    /// </summary>
    private Dictionary<int, List<stGachaItem>> m_dicGachaItem = new Dictionary<int, List<stGachaItem>>();
    /// <summary>
    /// Banner rows grouped by their language attribute. UpdateShopBanner falls back to LANG_ENG
    /// when the current language has no list.
    /// </summary>
    private Dictionary<COptionControl.E_LANG, List<stShopBanner>> m_dicShopBanner = new Dictionary<COptionControl.E_LANG, List<stShopBanner>>();

    public CShopControl(CControl.EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Init()
    {
    }

    /// <summary>
    /// Coroutine that loads the table once. The early exit makes a repeat call do nothing after
    /// base.LoadFromFileComplete has been called.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        if (base.GetLoadFromFileComplete())
        {
            yield break;
        }
        this.TryLoadFromFile();
        // The decrypt key is a fixed prefix plus strFile. strFile already has its extension
        // stripped, so Path.GetFileName leaves "demong_shop_table" unchanged.
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_shop_table.lkt";
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);
        XElement Xmldoc = null;
        // On Android with LOAD_FROM_WWW, and on the three WSA players, the file is fetched through
        // WWW and decrypted from memory. Every other platform decrypts it straight from the file
        // path.
        if ((UnityEngine.Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.E_XML_RESOURCE_MODE.LOAD_FROM_WWW) || UnityEngine.Application.platform == RuntimePlatform.WSAPlayerX86 || UnityEngine.Application.platform == RuntimePlatform.WSAPlayerX64 || UnityEngine.Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                // Yielding the WWW suspends the coroutine until the download finishes, so bytes is
                // read only after the request is done.
                yield return wwwUrl;
                // A download error is only logged. Execution goes on to decrypt whatever bytes the
                // request returned.
                if (wwwUrl.error != null)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }
                Stream stream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "KEY_PREFIX_PLACEHOLDER" + Path.GetFileName(strFile)));
                XmlReader reader = XmlReader.Create(stream);
                Xmldoc = XElement.Load(reader);
            }
        }
        else
        {
            Stream stream2 = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "KEY_PREFIX_PLACEHOLDER" + Path.GetFileName(strFile)));
            XmlReader reader2 = XmlReader.Create(stream2);
            Xmldoc = XElement.Load(reader2);
        }
        // The table is parsed only when an XML tree was produced. Completion is reported in either
        // case, so callers waiting on the load are never left blocked.
        if (Xmldoc != null)
        {
            this.LoadShopTable(Xmldoc);
        }
        base.LoadFromFileComplete();
        yield break;
    }

    /// <summary>
    /// Walks the top-level sections by element name and fills the dictionaries. Section names it
    /// does not list are ignored. In every section, attributes with empty values are skipped, so
    /// those fields keep their defaults. A non-numeric value in a numeric attribute makes Parse
    /// throw and stops the load.
    /// </summary>
    private void LoadShopTable(XElement Xmldoc)
    {
        string strProductName = string.Empty;
        // Sections are handled in document order. Rows of the same kind may appear in several
        // sections and all go into one dictionary.
        foreach (XElement xSection in Xmldoc.Elements())
        {
            switch (xSection.Name.ToString())
            {
                case "metadata":
                    foreach (XElement xRow in xSection.Elements())
                    {
                        foreach (XAttribute xAttr in xRow.Attributes())
                        {
                            if (string.IsNullOrEmpty(xAttr.Value))
                            {
                                continue;
                            }
                            switch (xAttr.Name.ToString())
                            {
                                case "productName":
                                    strProductName = xAttr.Value;
                                    break;
                            }
                        }
                    }
                    break;
                // All seven section names build the same stShopPrice row and share m_dicShopCash.
                // The row's "기타타입" attribute, not the section name, is what the getters later
                // filter on.
                case "oblivion":
                case "diamond":
                case "cash":
                case "hero":
                case "pet":
                case "package":
                case "skin":
                    foreach (XElement xRow in xSection.Elements())
                    {
                        stShopPrice sShopPrice = new stShopPrice();
                        foreach (XAttribute xAttr in xRow.Attributes())
                        {
                            if (string.IsNullOrEmpty(xAttr.Value))
                            {
                                continue;
                            }
                            switch (xAttr.Name.ToString())
                            {
                                case "index":
                                    sShopPrice.iIndex = int.Parse(xAttr.Value);
                                    break;
                                // The byte is cast straight to the enum, so a value with no
                                // matching member is stored unchecked.
                                case "기타타입":
                                    sShopPrice.eEtcType = (stShopPrice.e_EtcType)byte.Parse(xAttr.Value);
                                    break;
                                case "name":
                                    sShopPrice.strName = xAttr.Value;
                                    break;
                                case "caption":
                                    sShopPrice.strCaption = xAttr.Value;
                                    break;
                                case "itempack_sprite":
                                    sShopPrice.strItemPackSprite = xAttr.Value;
                                    break;
                                case "bonus":
                                    sShopPrice.iBonus = int.Parse(xAttr.Value);
                                    break;
                                case "display":
                                    sShopPrice.bDisplay = (byte.Parse(xAttr.Value) == 1);
                                    break;
                                case "bonusNaver":
                                    sShopPrice.iBonusNaver = int.Parse(xAttr.Value);
                                    break;
                                case "presentpoint":
                                    sShopPrice.iPresentPoint = int.Parse(xAttr.Value);
                                    break;
                                case "pricepoint":
                                    sShopPrice.iPricePoint = int.Parse(xAttr.Value);
                                    break;
                                case "pricegold":
                                    sShopPrice.iPriceGold = int.Parse(xAttr.Value);
                                    break;
                                case "pricecash":
                                    sShopPrice.iPriceCash = int.Parse(xAttr.Value);
                                    break;
                                case "이벤트구분":
                                    sShopPrice.eItemEvent = (e_EventType)byte.Parse(xAttr.Value);
                                    break;
                                case "salepricepoint":
                                    sShopPrice.iSalePoint = int.Parse(xAttr.Value);
                                    break;
                                case "salepricegold":
                                    sShopPrice.iSaleGold = int.Parse(xAttr.Value);
                                    break;
                                case "salepricecash":
                                    sShopPrice.iSaleCash = int.Parse(xAttr.Value);
                                    break;
                                case "IconFile":
                                    sShopPrice.strIcon = xAttr.Value;
                                    break;
                                case "option":
                                    sShopPrice.strOption = xAttr.Value;
                                    break;
                                case "maxlevel":
                                    sShopPrice.sMaxLevel = short.Parse(xAttr.Value);
                                    break;
                                case "name_code":
                                    sShopPrice.iCodeName = int.Parse(xAttr.Value);
                                    break;
                                case "caption_code":
                                    sShopPrice.iCodeCaption = int.Parse(xAttr.Value);
                                    break;
                                case "option_code":
                                    sShopPrice.iCodeOption = int.Parse(xAttr.Value);
                                    break;
                                case "skuGoogle":
                                    sShopPrice.strSkuCode = xAttr.Value;
                                    break;
                                case "codePayRaiz":
                                    sShopPrice.strPriceCodePayRaiz = xAttr.Value;
                                    break;
                                case "pricePayRaiz":
                                    sShopPrice.strPriceMoneyPayRaiz = xAttr.Value;
                                    break;
                                case "skuPayRaiz":
                                    sShopPrice.strSkuCodePayRaiz = xAttr.Value;
                                    break;
                                case "codeGoogle":
                                    sShopPrice.strPriceCode = xAttr.Value;
                                    break;
                                case "priceGoogle":
                                    sShopPrice.strPriceMoney = xAttr.Value;
                                    break;
                                case "codeMoney":
                                    sShopPrice.strPriceCodeKor = xAttr.Value;
                                    break;
                                case "priceMoney":
                                    sShopPrice.strPriceMoneyKor = xAttr.Value;
                                    break;
                                case "pricekcoin":
                                    sShopPrice.iPriceKCoin = int.Parse(xAttr.Value);
                                    break;
                                case "itemsell":
                                    sShopPrice.bSellItem = (byte.Parse(xAttr.Value) == 1);
                                    break;
                                case "active_retail":
                                    sShopPrice.bActiveItem = (byte.Parse(xAttr.Value) == 1);
                                    break;
                                case "diamonditem":
                                    sShopPrice.bDiamondItem = (byte.Parse(xAttr.Value) == 1);
                                    break;
                                case "order":
                                    sShopPrice.btOrder = byte.Parse(xAttr.Value);
                                    break;
                                case "start_time":
                                    sShopPrice.lStartTime = long.Parse(xAttr.Value);
                                    break;
                                case "end_time":
                                    sShopPrice.lEndTime = long.Parse(xAttr.Value);
                                    break;
                                case "coupon_no":
                                    sShopPrice.bCouponNo = (byte.Parse(xAttr.Value) == 1);
                                    break;
                                case "event_no":
                                    sShopPrice.iEventNo = int.Parse(xAttr.Value);
                                    break;
                            }
                        }
                        // The diamond flag is set before the index-0 check below, so a dropped row
                        // can still turn it on.
                        if (sShopPrice.bDiamondItem)
                        {
                            this.m_bActiveDiamond = true;
                        }
                        // Reward pairs are read as item1/count1, item2/count2 and so on. Reading
                        // stops at the first number where either attribute is missing. With item1,
                        // count1, item2 and no count2, only one reward is added.
                        byte btItemNo = 1;
                        string strItemName = "item" + btItemNo;
                        string strCountName = "count" + btItemNo;
                        while (xRow.Attribute(strItemName) != null && xRow.Attribute(strCountName) != null)
                        {
                            cGachaRewardItem rewardItem = new cGachaRewardItem();
                            rewardItem.iItemIndex = int.Parse(xRow.Attribute(strItemName).Value);
                            // The count is parsed as an int and then converted to BigInteger, so
                            // file values are limited to the int range.
                            rewardItem.iItemCount = (ScottGarland.BigInteger)int.Parse(xRow.Attribute(strCountName).Value);
                            sShopPrice.lstItem.Add(rewardItem);
                            btItemNo++;
                            strItemName = "item" + btItemNo;
                            strCountName = "count" + btItemNo;
                        }
                        // Rows with index 0, or with no index, are parsed but not stored.
                        // GetShopInfo(string) relies on this, because no stored product has index
                        // 0.
                        if (sShopPrice.iIndex == 0)
                        {
                            continue;
                        }
                        // When an index repeats, the later row is silently dropped, so the first
                        // row in the file wins.
                        if (!this.m_dicShopCash.ContainsKey(sShopPrice.iIndex))
                        {
                            this.m_dicShopCash.Add(sShopPrice.iIndex, sShopPrice);
                        }
                    }
                    break;
                case "coupon":
                    foreach (XElement xRow in xSection.Elements())
                    {
                        // Both lists are created here so the item and count loops below can add to
                        // them directly.
                        stIgaworksCoupon sCoupon = new stIgaworksCoupon();
                        sCoupon.lstItem = new List<int>();
                        sCoupon.lstCount = new List<int>();
                        foreach (XAttribute xAttr in xRow.Attributes())
                        {
                            if (string.IsNullOrEmpty(xAttr.Value))
                            {
                                continue;
                            }
                            switch (xAttr.Name.ToString())
                            {
                                case "index":
                                    sCoupon.iIndex = int.Parse(xAttr.Value);
                                    break;
                                case "type":
                                    sCoupon.btType = byte.Parse(xAttr.Value);
                                    break;
                                case "name":
                                    sCoupon.strName = xAttr.Value;
                                    break;
                                case "name_code":
                                    sCoupon.iNameCode = int.Parse(xAttr.Value);
                                    break;
                            }
                        }
                        // Items and counts are collected as two separate runs, each ending at its
                        // first gap. A row with item1..item3 but only count1..count2 gives lists
                        // of different lengths.
                        byte btNo = 1;
                        string strAttrName = "item" + btNo;
                        if (xRow.Attribute(strAttrName) != null)
                        {
                            while (xRow.Attribute(strAttrName) != null)
                            {
                                sCoupon.lstItem.Add(int.Parse(xRow.Attribute(strAttrName).Value));
                                strAttrName = "item" + ++btNo;
                            }
                        }
                        btNo = 1;
                        strAttrName = "count" + btNo;
                        if (xRow.Attribute(strAttrName) != null)
                        {
                            while (xRow.Attribute(strAttrName) != null)
                            {
                                sCoupon.lstCount.Add(int.Parse(xRow.Attribute(strAttrName).Value));
                                strAttrName = "count" + ++btNo;
                            }
                        }
                        // Dictionary.Add throws on a repeated coupon index, which aborts the rest
                        // of the load.
                        this.m_dicIgaworksCoupon.Add(sCoupon.iIndex, sCoupon);
                    }
                    break;
                case "special":
                case "shopitem":
                case "equip":
                case "guild_shop":
                    foreach (XElement xRow in xSection.Elements())
                    {
                        stShopItem sShopItem = new stShopItem();
                        foreach (XAttribute xAttr in xRow.Attributes())
                        {
                            if (string.IsNullOrEmpty(xAttr.Value))
                            {
                                continue;
                            }
                            switch (xAttr.Name.ToString())
                            {
                                case "index":
                                    sShopItem.iIndex = int.Parse(xAttr.Value);
                                    break;
                                case "타입":
                                    sShopItem.eType = (stShopItem.e_Type)byte.Parse(xAttr.Value);
                                    break;
                                case "name":
                                    sShopItem.strName = xAttr.Value;
                                    break;
                                case "name_code":
                                    sShopItem.iNameCode = int.Parse(xAttr.Value);
                                    break;
                                case "explain":
                                    sShopItem.strExplain = xAttr.Value;
                                    break;
                                case "explain_code":
                                    sShopItem.iExplainCode = int.Parse(xAttr.Value);
                                    break;
                                case "option_code":
                                    sShopItem.iOptionCode = int.Parse(xAttr.Value);
                                    break;
                                case "priceruby":
                                    sShopItem.iPriceCash = int.Parse(xAttr.Value);
                                    break;
                                case "priceup":
                                    sShopItem.iPriceUp = int.Parse(xAttr.Value);
                                    break;
                                case "pricegold":
                                    sShopItem.iPriceGold = int.Parse(xAttr.Value);
                                    break;
                                case "itemindex":
                                    sShopItem.iItemIndex = int.Parse(xAttr.Value);
                                    break;
                                case "itemcount":
                                    sShopItem.iItemCount = int.Parse(xAttr.Value);
                                    break;
                                case "dailylimit":
                                    sShopItem.btDailyLimit = byte.Parse(xAttr.Value);
                                    break;
                                case "value":
                                    sShopItem.iValue = int.Parse(xAttr.Value);
                                    break;
                                case "display":
                                    sShopItem.bDisplay = (byte.Parse(xAttr.Value) == 1);
                                    break;
                                case "bServer":
                                    sShopItem.bServer = (byte.Parse(xAttr.Value) == 1);
                                    break;
                                case "itemtext":
                                    sShopItem.strItemText = xAttr.Value;
                                    break;
                            }
                        }
                        // Any positive priceruby makes the item cash-priced. Otherwise it is
                        // gold-priced, even when pricegold is zero.
                        if (sShopItem.iPriceCash > 0)
                        {
                            sShopItem.ePriceType = e_PriceType.cash;
                        }
                        else
                        {
                            sShopItem.ePriceType = e_PriceType.gold;
                        }
                        // For guild shop rows, the sub-kind comes from the last two digits of the
                        // index. An index of 1203 gives 1203 % 100 = 3.
                        if (sShopItem.eType == stShopItem.e_Type.guild_shop)
                        {
                            sShopItem.eGuildShop = (stShopItem.e_GuildShop)(sShopItem.iIndex % 100);
                        }
                        // Add throws on a repeated index across the special, shopitem, equip and
                        // guild_shop sections.
                        this.m_dicShopItem.Add(sShopItem.iIndex, sShopItem);
                    }
                    break;
                case "gachaitem":
                    {
                        // Running total of iPercent for each gacha type, kept across the whole
                        // section. Rows of one type with percents 2000 and 3000 get iPercentSum
                        // values of 2000 and 5000.
                        Dictionary<int, int> dicPercentSum = new Dictionary<int, int>();
                        foreach (XElement xRow in xSection.Elements())
                        {
                            stGachaItem sGachaItem = new stGachaItem();
                            foreach (XAttribute xAttr in xRow.Attributes())
                            {
                                if (string.IsNullOrEmpty(xAttr.Value))
                                {
                                    continue;
                                }
                                switch (xAttr.Name.ToString())
                                {
                                    case "gachatype":
                                        sGachaItem.iType = int.Parse(xAttr.Value);
                                        break;
                                    case "iItemIndex":
                                        sGachaItem.iItemIndex = int.Parse(xAttr.Value);
                                        break;
                                    case "iItemCount":
                                        sGachaItem.iItemCount = int.Parse(xAttr.Value);
                                        break;
                                    case "iPercent":
                                        sGachaItem.iPercent = int.Parse(xAttr.Value);
                                        break;
                                    case "mileage":
                                        sGachaItem.iMileage = int.Parse(xAttr.Value);
                                        break;
                                }
                            }
                            if (!dicPercentSum.ContainsKey(sGachaItem.iType))
                            {
                                dicPercentSum.Add(sGachaItem.iType, 0);
                            }
                            dicPercentSum[sGachaItem.iType] += sGachaItem.iPercent;
                            sGachaItem.iPercentSum = dicPercentSum[sGachaItem.iType];
                            if (!this.m_dicGachaItem.ContainsKey(sGachaItem.iType))
                            {
                                this.m_dicGachaItem.Add(sGachaItem.iType, new List<stGachaItem>());
                            }
                            this.m_dicGachaItem[sGachaItem.iType].Add(sGachaItem);
                        }
                        break;
                    }
                case "banner":
                    foreach (XElement xRow in xSection.Elements())
                    {
                        stShopBanner sShopBanner = new stShopBanner();
                        foreach (XAttribute xAttr in xRow.Attributes())
                        {
                            if (string.IsNullOrEmpty(xAttr.Value))
                            {
                                continue;
                            }
                            switch (xAttr.Name.ToString())
                            {
                                case "index":
                                    sShopBanner.iIndex = int.Parse(xAttr.Value);
                                    break;
                                case "name":
                                    sShopBanner.strUI = xAttr.Value;
                                    break;
                                case "function":
                                    sShopBanner.strFuntion = xAttr.Value;
                                    break;
                                case "language":
                                    sShopBanner.eLang = (COptionControl.E_LANG)byte.Parse(xAttr.Value);
                                    break;
                            }
                        }
                        // A row without a language attribute is filed under the enum's default
                        // value.
                        if (!this.m_dicShopBanner.ContainsKey(sShopBanner.eLang))
                        {
                            this.m_dicShopBanner.Add(sShopBanner.eLang, new List<stShopBanner>());
                        }
                        this.m_dicShopBanner[sShopBanner.eLang].Add(sShopBanner);
                    }
                    break;
            }
        }
        // The parsed tree is emptied once every section has been copied into the dictionaries.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    /// <summary>
    /// Rotates the banner first and then checks whether the hourly SKU request is due.
    /// </summary>
    public override void Update()
    {
        this.UpdateShopBanner(false);
        this.UpdateSkuInfo();
    }

    /// <summary>
    /// Advances the banner every 7 seconds of unscaled time, so pausing the game does not stop it.
    /// With bForce the same banner is redrawn at once and the timer restarts. The counter moves by
    /// one before the lookup. For example, when index 2 was showing, sprite_back_banner_0 gets
    /// banner 3 and sprite_back_banner_1 gets banner 2.
    /// </summary>
    public void UpdateShopBanner(bool bForce = false)
    {
        this.m_fShopBannerTime += Time.unscaledDeltaTime;
        if (7f < this.m_fShopBannerTime || bForce)
        {
            this.m_fShopBannerTime = 0f;
            // The previous index is saved before incrementing so the outgoing banner can be drawn
            // on the second sprite.
            int iShopBannerIndex = this.m_iShopBannerIndex;
            if (!bForce)
            {
                this.m_iShopBannerIndex++;
            }
            // The language is re-read from the option control on every change, so a language
            // switch takes effect at the next rotation.
            COptionControl cOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
            this.m_eLang = cOptionControl.eLang;
            if (!this.m_dicShopBanner.ContainsKey(this.m_eLang))
            {
                this.m_eLang = COptionControl.E_LANG.LANG_ENG;
            }
            // The wrap compares against the list count. This assumes banner iIndex values run
            // 0..Count-1. With three banners, the counter goes 0, 1, 2, 0.
            if (this.m_dicShopBanner[this.m_eLang].Count <= this.m_iShopBannerIndex)
            {
                this.m_iShopBannerIndex = 0;
            }
            stShopBanner shopBanner = this.GetShopBanner(this.m_iShopBannerIndex);
            // The UI is touched only when a panel is attached. The counter and timer still advance
            // without one.
            if (this.pUI != null)
            {
                this.pUI.EditButtonLinkScript("Btt_top_banner", this.pUI, UIButtonMessage.Trigger.OnClick);
                this.pUI.EditButtonLinkFunction("Btt_top_banner", shopBanner.strFuntion, UIButtonMessage.Trigger.OnClick);
                this.pUI.EditUISprite("sprite_back_banner_0", shopBanner.strUI, null);
                // A forced refresh shows the same banner on both sprites and skips the tween, so
                // nothing animates.
                if (bForce)
                {
                    this.pUI.EditUISprite("sprite_back_banner_1", shopBanner.strUI, null);
                    return;
                }
                stShopBanner shopBanner2 = this.GetShopBanner(iShopBannerIndex);
                this.pUI.EditUISprite("sprite_back_banner_1", shopBanner2.strUI, null);
                // Only the back sprite, which holds the previous banner, gets its tweener enabled.
                this.pUI.SetTweenerEnable("sprite_back_banner_1", true, false, null);
            }
        }
    }

    /// <summary>
    /// Linear search of the current language's list by the banner's iIndex field. When nothing
    /// matches, m_sTempShopBanner is returned.
    /// </summary>
    public stShopBanner GetShopBanner(int iIndex)
    {
        for (int i = 0; i < this.m_dicShopBanner[this.m_eLang].Count; i++)
        {
            if (this.m_dicShopBanner[this.m_eLang][i].iIndex == iIndex)
            {
                return this.m_dicShopBanner[this.m_eLang][i];
            }
        }
        return this.m_sTempShopBanner;
    }

    private void UpdateSkuInfo()
    {
        // Sends at most one request an hour: each send pushes the next allowed time 3600 seconds
        // ahead.
        if (this.m_fUpdateSkuTime < Time.unscaledTime)
        {
            this.m_fUpdateSkuTime = Time.unscaledTime + 3600f;
            this.RequestSkuInfo();
        }
    }

    /// <summary>
    /// Posts cmd=skuinfo with this build's store type to the account URL. The reply goes to
    /// ResponseSkuInfo through the web manager's coroutine.
    /// </summary>
    public void RequestSkuInfo()
    {
        WWWForm wWWForm = new WWWForm();
        wWWForm.AddField("cmd", "skuinfo");
        wWWForm.AddField("storetype", (int)CDefine.STORETYPE);
        CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, wWWForm.data, new Action<string>(this.ResponseSkuInfo), false, 12000, 0f));
    }

    /// <summary>
    /// Expects an array of arrays of objects. Only objects whose strSection is "SKUINFO" are used,
    /// and their iIndex, strSkuCode and bSellItem values arrive as strings. bSellItem is true only
    /// when it parses to 1.
    /// </summary>
    private void ResponseSkuInfo(string data)
    {
        JSONNode jSONNode = JSON.Parse(data);
        // The product lookup goes through the shop control registered with the client, not through
        // this instance directly.
        CShopControl cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        for (int i = 0; i < jSONNode.Count; i++)
        {
            for (int j = 0; j < jSONNode[i].Count; j++)
            {
                string strSection = (string)jSONNode[i][j]["strSection"];
                if (strSection == "SKUINFO")
                {
                    // An iIndex that is not in the table resolves to the shared fallback entry
                    // from GetShopCash.
                    stShopPrice shopCash = cShopControl.GetShopCash(int.Parse((string)jSONNode[i][j]["iIndex"]));
                    shopCash.strSkuCode = (string)jSONNode[i][j]["strSkuCode"];
                    shopCash.bSellItem = (byte.Parse((string)jSONNode[i][j]["bSellItem"]) == 1);
                }
            }
        }
    }

    /// <summary>
    /// Direct key lookup. A miss returns m_sShopPriceNull.
    /// </summary>
    public stShopPrice GetShopCash(int iIndex)
    {
        if (this.m_dicShopCash.ContainsKey(iIndex))
        {
            return this.m_dicShopCash[iIndex];
        }
        return this.m_sShopPriceNull;
    }

    /// <summary>
    /// Linear search by store SKU code. It returns the first match in dictionary enumeration order,
    /// which the Dictionary type does not define.
    /// </summary>
    public stShopPrice GetShopCash(string strIndex)
    {
        foreach (int current in this.m_dicShopCash.Keys)
        {
            if (this.m_dicShopCash.ContainsKey(current) && this.m_dicShopCash[current].strSkuCode == strIndex)
            {
                return this.m_dicShopCash[current];
            }
        }
        return this.m_sShopPriceNull;
    }

    /// <summary>
    /// Finds a pet-type product whose iBonus equals the given product's iBonus. This pairs entries
    /// of different types that share one bonus value.
    /// </summary>
    public stShopPrice GetShopPetSet(stShopPrice sShopPrice)
    {
        foreach (int current in this.m_dicShopCash.Keys)
        {
            if (this.m_dicShopCash.ContainsKey(current) && this.m_dicShopCash[current].eEtcType == stShopPrice.e_EtcType.pet && this.m_dicShopCash[current].iBonus == sShopPrice.iBonus)
            {
                return this.m_dicShopCash[current];
            }
        }
        return this.m_sShopPriceNull;
    }

    /// <summary>
    /// Same pairing as GetShopPetSet, but matching limited-type products by iBonus.
    /// </summary>
    public stShopPrice GetShopHunterSet(stShopPrice sShopPrice)
    {
        foreach (int current in this.m_dicShopCash.Keys)
        {
            if (this.m_dicShopCash.ContainsKey(current) && this.m_dicShopCash[current].eEtcType == stShopPrice.e_EtcType.limited && this.m_dicShopCash[current].iBonus == sShopPrice.iBonus)
            {
                return this.m_dicShopCash[current];
            }
        }
        return this.m_sShopPriceNull;
    }

    /// <summary>
    /// Linear search by the alternate skuPayRaiz code. A miss returns the shared fallback entry.
    /// </summary>
    public stShopPrice GetShopCashPayRaiz(string strIndex)
    {
        foreach (int current in this.m_dicShopCash.Keys)
        {
            if (this.m_dicShopCash.ContainsKey(current) && this.m_dicShopCash[current].strSkuCodePayRaiz == strIndex)
            {
                return this.m_dicShopCash[current];
            }
        }
        return this.m_sShopPriceNull;
    }

    /// <summary>
    /// Updates every product whose store SKU equals strIndex with the non-empty name, caption,
    /// price and price-code fields of sShopPrice. Empty fields in the source leave the old values
    /// in place. Each updated product gets bProductInfo set to true.
    /// </summary>
    public void ChangeShopPrice(stShopPrice sShopPrice, string strIndex)
    {
        // Matches are collected first because removing or adding keys while enumerating the
        // dictionary's Keys throws InvalidOperationException.
        List<stShopPrice> lstChanged = new List<stShopPrice>();
        foreach (int current in this.m_dicShopCash.Keys)
        {
            if (this.m_dicShopCash.ContainsKey(current) && this.m_dicShopCash[current].strSkuCode == strIndex)
            {
                lstChanged.Add(this.m_dicShopCash[current]);
            }
        }
        if (lstChanged.Count > 0)
        {
            for (int i = 0; i < lstChanged.Count; i++)
            {
                stShopPrice sChanged = lstChanged[i];
                // Each match is removed and then re-added under the same index, so the updated
                // entry replaces the stored one.
                if (this.m_dicShopCash.ContainsKey(sChanged.iIndex))
                {
                    this.m_dicShopCash.Remove(sChanged.iIndex);
                }
                if (!string.IsNullOrEmpty(sShopPrice.strName))
                {
                    sChanged.strName = sShopPrice.strName;
                }
                if (!string.IsNullOrEmpty(sShopPrice.strCaption))
                {
                    sChanged.strCaption = sShopPrice.strCaption;
                }
                if (!string.IsNullOrEmpty(sShopPrice.strPriceMoney))
                {
                    sChanged.strPriceMoney = sShopPrice.strPriceMoney;
                }
                if (!string.IsNullOrEmpty(sShopPrice.strPriceCode))
                {
                    sChanged.strPriceCode = sShopPrice.strPriceCode;
                }
                sChanged.bProductInfo = true;
                this.m_dicShopCash.Add(sChanged.iIndex, sChanged);
            }
        }
    }

    public stShopPrice GetShopInfo(int iIndex)
    {
        if (this.m_dicShopCash.ContainsKey(iIndex))
        {
            return this.m_dicShopCash[iIndex];
        }
        return this.m_sShopPriceNull;
    }

    /// <summary>
    /// Tries the store SKU first and then the skuPayRaiz code. An iIndex of 0 means a miss, because
    /// loading never stores a row with index 0.
    /// </summary>
    public stShopPrice GetShopInfo(string strIndex)
    {
        stShopPrice result = this.GetShopCash(strIndex);
        if (result.iIndex == 0)
        {
            result = this.GetShopCashPayRaiz(strIndex);
        }
        return result;
    }

    /// <summary>
    /// Coupon keys are ten times the quantity, so a quantity of 3 looks up key 30. A miss returns a
    /// default coupon whose lists are not created.
    /// </summary>
    public stIgaworksCoupon GetIgaworksCouponAtQuantity(int iQuantity)
    {
        int iCouponKey = iQuantity * 10;
        if (this.m_dicIgaworksCoupon.ContainsKey(iCouponKey))
        {
            return this.m_dicIgaworksCoupon[iCouponKey];
        }
        return default(stIgaworksCoupon);
    }

    /// <summary>
    /// Applies one event number and time window to every cash-type product, whatever event number
    /// it had before.
    /// </summary>
    public void SetCashEvent(int iEventIndex, long lEventStartTime, long lEventEndTime)
    {
        // Only fields of the fetched entry change, never the dictionary's keys, so enumerating
        // Keys is not disturbed.
        foreach (int current in this.dicShopCash.Keys)
        {
            stShopPrice sShopPrice = this.m_dicShopCash[current];
            if (sShopPrice.eEtcType == stShopPrice.e_EtcType.cash)
            {
                sShopPrice.iEventNo = iEventIndex;
                sShopPrice.lStartTime = lEventStartTime;
                sShopPrice.lEndTime = lEventEndTime;
            }
        }
    }

    /// <summary>
    /// Changes only the time window of skin products already tagged with iEventIndex. Their event
    /// number is left alone.
    /// </summary>
    public void SetEventSkinTime(int iEventIndex, long lEventStartTime, long lEventEndTime)
    {
        foreach (int current in this.dicShopCash.Keys)
        {
            stShopPrice sShopPrice = this.m_dicShopCash[current];
            if (sShopPrice.eEtcType == stShopPrice.e_EtcType.skin && sShopPrice.iEventNo == iEventIndex)
            {
                sShopPrice.lStartTime = lEventStartTime;
                sShopPrice.lEndTime = lEventEndTime;
            }
        }
    }

    /// <summary>
    /// Like SetCashEvent, but limited to cash products already tagged with iEventIndex, and it
    /// leaves their event number unchanged.
    /// </summary>
    public void SetEventCashTime(int iEventIndex, long lEventStartTime, long lEventEndTime)
    {
        foreach (int current in this.dicShopCash.Keys)
        {
            stShopPrice sShopPrice = this.m_dicShopCash[current];
            if (sShopPrice.eEtcType == stShopPrice.e_EtcType.cash && sShopPrice.iEventNo == iEventIndex)
            {
                sShopPrice.lStartTime = lEventStartTime;
                sShopPrice.lEndTime = lEventEndTime;
            }
        }
    }

    /// <summary>
    /// Returns the sellable products of one type, sorted by btOrder. For character and limited
    /// types, iBonus is used as a character index, and a product is kept only when that character
    /// is active.
    /// </summary>
    public List<stShopPrice> GetShopPriceList(stShopPrice.e_EtcType eEtcType)
    {
        CCharacterControl cCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        List<stShopPrice> lstShopPrice = new List<stShopPrice>();
        foreach (int current in this.m_dicShopCash.Keys)
        {
            stShopPrice sShopPrice = this.m_dicShopCash[current];
            bool bActive = true;
            // When either of those two types is requested, the character lookup runs for every
            // product before the type filter is applied.
            if (eEtcType == stShopPrice.e_EtcType.character || eEtcType == stShopPrice.e_EtcType.limited)
            {
                stCharacterInfo characterInfo = cCharacterControl.GetCharacterInfo(sShopPrice.iBonus);
                bActive = characterInfo.bActive;
            }
            if (sShopPrice.eEtcType == eEtcType && sShopPrice.bSellItem && bActive)
            {
                lstShopPrice.Add(sShopPrice);
            }
        }
        // List.Sort is not stable, so products with equal btOrder can come back in any relative
        // order.
        lstShopPrice.Sort(new Comparison<stShopPrice>(CShopControl.SortByOrder));
        return lstShopPrice;
    }

    /// <summary>
    /// Collects every shop item of one type in dictionary enumeration order, unsorted.
    /// </summary>
    public List<stShopItem> GetShopItemList(stShopItem.e_Type eType)
    {
        List<stShopItem> lstShopItem = new List<stShopItem>();
        foreach (int current in this.m_dicShopItem.Keys)
        {
            stShopItem sShopItem = this.m_dicShopItem[current];
            if (sShopItem.eType == eType)
            {
                lstShopItem.Add(sShopItem);
            }
        }
        return lstShopItem;
    }

    /// <summary>
    /// Both bytes are promoted to int before subtracting, so the result lies in -255..255 with no
    /// overflow. Lower order values sort first.
    /// </summary>
    public static int SortByOrder(stShopPrice a, stShopPrice b)
    {
        return (int)(a.btOrder - b.btOrder);
    }

    /// <summary>
    /// Direct key lookup. A miss returns the shared empty shop item.
    /// </summary>
    public stShopItem GetShopItemInfo(int iIndex)
    {
        if (this.m_dicShopItem.ContainsKey(iIndex))
        {
            return this.m_dicShopItem[iIndex];
        }
        return this.sShopItemNull;
    }

    /// <summary>
    /// Draws a weighted item of one gacha type, keyed by iKey so the same key yields the same draw.
    /// The table value is scaled by 3.33333325, passed through CDefine.ToHalfAdjust, and taken
    /// modulo 10000 to give a roll of 0..9999. The first row whose running percent total reaches
    /// the roll is returned. With percents 5000, 3000 and 2000 and a roll of 6500, the totals are
    /// 5000 and then 8000, so the second row wins.
    /// </summary>
    public stGachaItem GetGachaItem(int iType, int iKey)
    {
        if (this.m_dicGachaItem.ContainsKey(iType))
        {
            int iRandom = (int)CDefine.ToHalfAdjust((float)CSingleton<CRandomTable>.Instance.GetRandomNumber(iKey) * 3.33333325f, 0.0);
            int iRoll = iRandom % 10000;
            int iPercentSum = 0;
            // The outer loop keeps re-walking the list while the running sum stays below 10000. If
            // every iPercent in the type is zero, iPercentSum never grows and this loop never exits.
            while (iPercentSum < 10000)
            {
                for (int j = 0; j < this.m_dicGachaItem[iType].Count; j++)
                {
                    iPercentSum += this.m_dicGachaItem[iType][j].iPercent;
                    // The test uses >=, so a roll of 0 always returns the first row.
                    if (iPercentSum >= iRoll)
                    {
                        return this.m_dicGachaItem[iType][j];
                    }
                }
            }
        }
        return this.sNullGachaItem;
    }

    /// <summary>
    /// Builds a key that changes every three server hours. The server date written as yyyyMMdd is
    /// multiplied by 100, and the hour slot 0, 3, ..., 21 is added. At 14:xx the slot is 14 / 3 * 3
    /// = 12, so the key ends in 12.
    /// </summary>
    public long GetShopTabKey()
    {
        DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        long lDateKey = long.Parse(serverTime.ToString("yyyyMMdd")) * 100L;
        // Hour / 3 is integer division and is done before the cast to float, so FloorToInt does
        // not change the result.
        int iHourSlot = Mathf.FloorToInt((float)(serverTime.Hour / 3)) * 3;
        return lDateKey + (long)iHourSlot;
    }

    /// <summary>
    /// True when any loaded price row was marked as a diamond item.
    /// </summary>
    public bool GetActiveDiamond()
    {
        return this.m_bActiveDiamond;
    }

    /// <summary>
    /// Exposes the live product dictionary, not a copy, so changes made by callers affect every
    /// lookup in this class.
    /// </summary>
    public Dictionary<int, stShopPrice> dicShopCash
    {
        get
        {
            return this.m_dicShopCash;
        }
    }

    /// <summary>
    /// Exposes the live shop item dictionary read by GetShopItemList and GetShopItemInfo.
    /// </summary>
    public Dictionary<int, stShopItem> dicShopItem
    {
        get
        {
            return this.m_dicShopItem;
        }
    }
}

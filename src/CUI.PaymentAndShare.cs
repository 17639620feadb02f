/*
 * Delivers purchased shop goods and runs the screenshot, share, quit and gacha-effect popups. A
 * store payment enters through onPaymentCompleted, which rejects a repeated payment sequence,
 * resolves the product code to a shop entry and hands it to BuySuccessProcess. BuyAfterProcess
 * grants each item by mail, straight to the inventory or as a timed daily package through
 * GetDailyItem. It then records purchase time keys, refreshes the open shop child UI and fills the
 * three parallel gacha lists that GachaEffectInvoke reads. Daily and package expiries are kept in
 * the user info as longs written in yyyyMMddHHmmss form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class CUI : MonoBehaviour
{
    /// <summary>
    /// Walks the item list of a purchased shop entry and delivers each item. It then records
    /// purchase timestamps by entry type, handles the extra steps for entry 773, saves, refreshes
    /// one open shop-type child UI and starts the gacha effect when any item was queued. bUseMoney
    /// matters only for daily entries, where it is passed on to GetDailyItem.
    /// </summary>
    public void BuyAfterProcess(stShopPrice sShopPrice, string strOrderNo, bool bUseMoney = false)
    {
        // Reset on every call and set true below when a character item arrives through any order
        // other than the character buy button.
        this.m_bBuyCharacterSkip = false;
        var _cItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        var _cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        for (int i = 0; i < sShopPrice.lstItem.Count; i++)
        {
            // For the character, skin and pet buy buttons only the first item is delivered,
            // because the loop stops at index 1. For example, a three-item list bought through
            // "EH_btn_BuySkinOK" delivers item 0 only.
            if ((strOrderNo == "EH_btn_BuyCharacterOK" || strOrderNo == "EH_btn_BuySkinOK" || strOrderNo == "EH_btn_BuyPetOK") && i == 1)
            {
                break;
            }
            CItem.e_Type _eItemType = _cItemControl.GetItemType(sShopPrice.lstItem[i].iItemIndex);
            // Stays 0 when the item is added directly or the entry is daily, and becomes 1 when
            // the item goes out by mail. It is stored with the item in m_lstGachaType.
            int _iBuyType = 0;
            // Daily entries grant nothing item by item here. They are handled once after the loop
            // through GetDailyItem.
            if (sShopPrice.eEtcType != stShopPrice.e_EtcType.daily)
            {
                // Mail delivery applies only when all of these hold: the item is not 470007, the
                // entry is neither an ultra package nor 773, the item is not a character, skin or
                // pet, and the entry type is one of the listed package or cash types. Every other
                // non-daily item is added straight to the inventory in the else branch.
                if (sShopPrice.lstItem[i].iItemIndex != 470007 && !CDefine.IsUltraPackage(sShopPrice.iIndex) && (sShopPrice.iIndex != 773 && _eItemType != CItem.e_Type.character && _eItemType != CItem.e_Type.skin && _eItemType != CItem.e_Type.pet)
                    && (sShopPrice.eEtcType == stShopPrice.e_EtcType.oblivion || sShopPrice.eEtcType == stShopPrice.e_EtcType.cash || sShopPrice.eEtcType == stShopPrice.e_EtcType.special || sShopPrice.eEtcType == stShopPrice.e_EtcType.limited || sShopPrice.eEtcType == stShopPrice.e_EtcType.skin || sShopPrice.eEtcType == stShopPrice.e_EtcType.onlyone || sShopPrice.eEtcType == stShopPrice.e_EtcType.eventOnlyone || sShopPrice.eEtcType == stShopPrice.e_EtcType.notlimitpackage))
                {
                    // Entry 700 sends no mail. It grants every daily package listed in
                    // CDefine.dicPackageItemDay with bUseMoney true, so active expiries are
                    // extended rather than restarted. _iBuyType stays 0 for these items.
                    if (sShopPrice.iIndex == 700)
                    {
                        foreach (int key in CDefine.dicPackageItemDay.Keys)
                        {
                            this.GetDailyItem(key, CDefine.dicPackageItemDay[key], true);
                        }
                    }
                    else
                    {
                        _iBuyType = 1;
                        // Mail expiry is counted from real server time: 30 days by default and 180
                        // days for item 470005.
                        DateTime _dKeepTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
                        DateTime dExpireTime = _dKeepTime.AddDays(30.0);
                        if (sShopPrice.lstItem[i].iItemIndex == 470005)
                        {
                            dExpireTime = _dKeepTime.AddDays(180.0);
                        }

                        // Item 410001 is mailed as iItemCount separate mails of count 1, so a
                        // count of 3 gives three mails. Every other item goes out as one mail
                        // carrying the whole count.
                        if (sShopPrice.lstItem[i].iItemIndex == 410001)
                        {
                            for (int j = 0; j < sShopPrice.lstItem[i].iItemCount; j++)
                            {
                                _cUserInfo.SendMail(0L, string.Empty, sShopPrice.lstItem[i].iItemIndex, 1, dExpireTime, 0, 0, false, 0, 0);
                            }
                        }
                        else
                        {
                            _cUserInfo.SendMail(0L, string.Empty, sShopPrice.lstItem[i].iItemIndex, sShopPrice.lstItem[i].iItemCount, dExpireTime, 0, 0, false, 0, 0);
                            // A cash entry with a start time can grant a one-time bonus: a second
                            // mail with the same item and count, sent when server time lies inside
                            // the entry's start and end times and the event entry count is still
                            // zero.
                            if (sShopPrice.eEtcType == stShopPrice.e_EtcType.cash && sShopPrice.lStartTime > 0L)
                            {
                                // All three values start at the current server time. If a stored
                                // time fails to parse, the empty catch below leaves that default
                                // in place.
                                DateTime _dServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                                DateTime _dServerEventTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                                DateTime _dShopTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                                string _strStartTime = sShopPrice.lStartTime.ToString();
                                string _strEndTime = sShopPrice.lEndTime.ToString();
                                try
                                {
                                    _dServerEventTime = DateTime.ParseExact(_strStartTime, "yyyyMMddHHmmss", null);
                                    _dShopTime = DateTime.ParseExact(_strEndTime, "yyyyMMddHHmmss", null);
                                }
                                catch
                                {
                                }

                                // The window bounds are inclusive. The entry count is checked and
                                // then set through SetEntryCount with the same event number and
                                // shop index.
                                if (_dServerEventTime <= _dServerTime && _dServerTime <= _dShopTime && _cUserInfo.GetEntryCount(sShopPrice.iEventNo, sShopPrice.iIndex) == 0)
                                {
                                    _cUserInfo.SendMail(0L, string.Empty, sShopPrice.lstItem[i].iItemIndex, sShopPrice.lstItem[i].iItemCount, dExpireTime, 0, 0, false, 0, 0);
                                    // The bonus item is queued for the gacha effect here as well
                                    // as in the normal queueing after the if, so it appears twice
                                    // in the lists.
                                    this.m_lstGachaIndex.Add(sShopPrice.lstItem[i].iItemIndex);
                                    this.m_lstGachaCount.Add(sShopPrice.lstItem[i].iItemCount);
                                    this.m_lstGachaType.Add(_iBuyType);
                                    _cUserInfo.SetEntryCount(sShopPrice.iEventNo, sShopPrice.iIndex);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Items that are not mailed are added to the inventory at once with their full
                    // count.
                    _cUserInfo.AddItem(sShopPrice.lstItem[i].iItemIndex, sShopPrice.lstItem[i].iItemCount);
                }
            }
            // Character items are never queued for the gacha effect. If one arrives through any
            // order other than the character buy button, m_bBuyCharacterSkip records it.
            if (_eItemType == CItem.e_Type.character)
            {
                if (strOrderNo != "EH_btn_BuyCharacterOK")
                {
                    this.m_bBuyCharacterSkip = true;
                }
            }
            else
            {
                // The three gacha lists are parallel, so the same position in each refers to one
                // delivered item. GachaEffectInvoke consumes them after the loop.
                this.m_lstGachaIndex.Add(sShopPrice.lstItem[i].iItemIndex);
                this.m_lstGachaCount.Add(sShopPrice.lstItem[i].iItemCount);
                this.m_lstGachaType.Add(_iBuyType);
            }
        }
        var _cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        _cSoundControl.Play("fx_Get_item");
        // Special entries record the purchase moment as a yyyyMMddHHmmss long keyed by shop index.
        // A repeat purchase overwrites the earlier time.
        if (sShopPrice.eEtcType == stShopPrice.e_EtcType.special)
        {
            var _dNowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            var _lTimeKey = long.Parse(_dNowTime.ToString("yyyyMMddHHmmss"));
            if (!_cUserInfo.dicBuyPackageSpecialItem.ContainsKey(sShopPrice.iIndex))
            {
                _cUserInfo.dicBuyPackageSpecialItem.Add(sShopPrice.iIndex, 0L);
            }
            _cUserInfo.dicBuyPackageSpecialItem[sShopPrice.iIndex] = _lTimeKey;
        }
        else if (sShopPrice.eEtcType == stShopPrice.e_EtcType.daily)
        {
            // The daily duration in days is read from the first item's etc info, so lstItem must
            // hold at least one item.
            var _stEtcInfo = _cItemControl.GetEtcInfo(sShopPrice.lstItem[0].iItemIndex);
            GetDailyItem(sShopPrice.iIndex, _stEtcInfo.iEtcTime, bUseMoney);
        }
        else if (sShopPrice.eEtcType == stShopPrice.e_EtcType.onlyone || sShopPrice.eEtcType == stShopPrice.e_EtcType.eventOnlyone || sShopPrice.eEtcType == stShopPrice.e_EtcType.notlimitpackage)
        {
            // Same time-key recording as for special entries, but stored in
            // dicBuyPackageOnlyOneItem for the only-one and not-limit package types.
            var _dNowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            var _lTimeKey = long.Parse(_dNowTime.ToString("yyyyMMddHHmmss"));
            if (!_cUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(sShopPrice.iIndex))
            {
                _cUserInfo.dicBuyPackageOnlyOneItem.Add(sShopPrice.iIndex, 0L);
            }
            _cUserInfo.dicBuyPackageOnlyOneItem[sShopPrice.iIndex] = _lTimeKey;
        }
        // Entry 773 adds 10 life locally and asks the account server to fill the ticket. An empty
        // popup stays up until the reply reaches ResponseChaosFullTicket, which clears it first.
        if (sShopPrice.iIndex == 773)
        {
            _cUserInfo.AddLife(10);
            WWWForm form = new WWWForm();
            form.AddField("cmd", "chaosticketfull");
            form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, delegate(string d)
            {
                this.ResponseChaosFullTicket(d);
            }, false, 37001, 0f));
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
        }

        // The main UI and the save file are updated before any child UI is refreshed.
        CSingleton<CGlobalUI>.Instance.SetMainUI(this);
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
        // Only the first open child UI in the fixed order below is refreshed, because each later
        // check runs only while _bRefresh is still false. For example, if both shopDiamond and
        // shopCash are open, only shopDiamond gets BuyAfterProcess.
        bool _bRefresh = false;

        CChildUI _cChildUI = this.GetChildUI(CChildUI.EChildID.shopDiamond);
        if (_cChildUI != null)
        {
            ((CChildShopDiamondUI)_cChildUI).BuyAfterProcess(sShopPrice);
            _bRefresh = true;
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.character);
            if (_cChildUI != null)
            {
                ((CChildCharacterUI)_cChildUI).ResetDisplay();
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.shopOblivion);
            if (_cChildUI != null)
            {
                ((CChildShopOblivionUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.option);
            if (_cChildUI != null)
            {
                ((CChildOptionUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.eventSpecial);
            if (_cChildUI != null)
            {
                ((CChildSpecialEventUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.shopCash);
            if (_cChildUI != null)
            {
                ((CChildShopCashUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.shopHero);
            if (_cChildUI != null)
            {
                ((CChildShopHeroUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.shopPackage);
            if (_cChildUI != null)
            {
                ((CChildShopPackageUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.shopDay);
            if (_cChildUI != null)
            {
                ((CChildShopDayUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.shopCostume);
            if (_cChildUI != null)
            {
                ((CChildShopCostumeUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.eventBuy);
            if (_cChildUI != null)
            {
                ((CChildEventBuyUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.packageAds);
            if (_cChildUI != null)
            {
                ((CChildPackageAdsUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        if (!_bRefresh)
        {
            _cChildUI = this.GetChildUI(CChildUI.EChildID.eventBuyDouble);
            if (_cChildUI != null)
            {
                ((CChildEventBuyDoubleUI)_cChildUI).BuyAfterProcess(sShopPrice);
                _bRefresh = true;
            }
        }

        // The effect runs only when something was queued. A purchase whose only item is a
        // character queues nothing.
        if (this.m_lstGachaIndex.Count > 0)
        {
            this.GachaEffectInvoke();
        }
    }

    /// <summary>
    /// Handles the server reply to the ticket-fill request. It reads every object in the nested
    /// JSON arrays, and each pass overwrites the locals, so only the last object's values are used.
    /// </summary>
    private void ResponseChaosFullTicket(string data)
    {
        this.EH_btn_popup_empty();
        JSONNode jsonNode = SimpleJSON.JSON.Parse(data);
        int iResultCode = 0;
        int iPvpCount = 0;
        int iPvpMaxCount = 0;
        long lPvpCountDateKey = 0L;
        int iItemIndex = 0;
        int iItemCount = 0;
        // An empty reply leaves iResultCode at 0, which leads to the error popup.
        for (int i = 0; i < jsonNode.Count; i++)
        {
            for (int j = 0; j < jsonNode[i].Count; j++)
            {
                iResultCode = int.Parse(jsonNode[i][j]["iResultCode"]);
                iPvpCount = int.Parse(jsonNode[i][j]["iPvpCount"]);
                iPvpMaxCount = int.Parse(jsonNode[i][j]["iPvpMaxCount"]);
                lPvpCountDateKey = long.Parse(jsonNode[i][j]["lPvpCountDateKey"]);
                iItemIndex = int.Parse(jsonNode[i][j]["iItemIndex"]);
                iItemCount = int.Parse(jsonNode[i][j]["iItemCount"]);
            }
        }

        // On result code 1 the server's chaos counts, date key and item count replace the local
        // values outright through SetItemCount rather than being added. Reset-day timing and the
        // main UI are then refreshed.
        if (iResultCode == 1)
        {
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            pUserInfo.pChaosInfo.iPvpCount = iPvpCount;
            pUserInfo.pChaosInfo.iPvpMaxCount = iPvpMaxCount;
            pUserInfo.pChaosInfo.lPvpCountDateKey = lPvpCountDateKey;
            pUserInfo.SetItemCount(iItemIndex, iItemCount);
            CSingletonMono<CWebManager>.newInstance.RefreshResetDayTime();
            CSingleton<CGlobalUI>.Instance.SetMainUI(this);
        }
        else
        {
            CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(cLanguageControl.GetText(10006028), null, "RemovePopupUI", this);
        }
    }

    /// <summary>
    /// Sets or extends the expiry of a daily package, storing it per shop index both as a
    /// yyyyMMddHHmmss long in dicBuyPackageDayItem and as a DateTime in dicBuyPackageDayDate.
    /// iEtcTime is a number of days.
    /// </summary>
    public void GetDailyItem(int iShopIndex, int iEtcTime, bool bUseMoney)
    {
        var _cUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Adds the key with 0, meaning no active package, so the lookups below never miss.
        if (!_cUserInfo.dicBuyPackageDayItem.ContainsKey(iShopIndex))
        {
            _cUserInfo.dicBuyPackageDayItem.Add(iShopIndex, 0L);
        }
        // Shop 807 keeps a plain counter rather than a timestamp. The counter grows by iEtcTime
        // and the method returns before any date or request is handled.
        if (iShopIndex == 807)
        {
            _cUserInfo.dicBuyPackageDayItem[iShopIndex] += iEtcTime;
            return;
        }
        bool _bAddKeepTime = _cUserInfo.dicBuyPackageDayItem.ContainsKey(iShopIndex) && _cUserInfo.dicBuyPackageDayItem[iShopIndex] > 0L;
        // Extends an active package only when a value is stored and bUseMoney is true: the days
        // are added to the stored expiry instead of to now. For example, a 30-day purchase with 10
        // days left ends 40 days from now.
        if (_bAddKeepTime && bUseMoney)
        {
            DateTime _dNowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            DateTime _dExpireTime = _dNowTime;
            // If the stored long does not parse as yyyyMMddHHmmss, the empty catch keeps now as
            // the base.
            try
            {
                _dExpireTime = DateTime.ParseExact(_cUserInfo.dicBuyPackageDayItem[iShopIndex].ToString(), "yyyyMMddHHmmss", null);
            }
            catch
            {
            }
            _dExpireTime = _dExpireTime.AddDays(iEtcTime);
            long num = long.Parse(_dExpireTime.ToString("yyyyMMddHHmmss"));
            _cUserInfo.dicBuyPackageDayItem[iShopIndex] = num;
            if (!_cUserInfo.dicBuyPackageDayDate.ContainsKey(iShopIndex))
            {
                _cUserInfo.dicBuyPackageDayDate.Add(iShopIndex, _dExpireTime);
            }
            else
            {
                _cUserInfo.dicBuyPackageDayDate[iShopIndex] = _dExpireTime;
            }
        }
        else
        {
            // For a first purchase, or when bUseMoney is false, the expiry restarts at now plus
            // iEtcTime days and any remaining time is discarded.
            DateTime _dNowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            _dNowTime = _dNowTime.AddDays(iEtcTime);
            long num = long.Parse(_dNowTime.ToString("yyyyMMddHHmmss"));
            _cUserInfo.dicBuyPackageDayItem[iShopIndex] = num;
            if (!_cUserInfo.dicBuyPackageDayDate.ContainsKey(iShopIndex))
            {
                _cUserInfo.dicBuyPackageDayDate.Add(iShopIndex, _dNowTime);
            }
            else
            {
                _cUserInfo.dicBuyPackageDayDate[iShopIndex] = _dNowTime;
            }
            // Shops 802 and 803 also turn game speed on, apply it to Time.timeScale and save the
            // account. This happens only on this branch, not when an active package is extended.
            if (iShopIndex == 802 || iShopIndex == 803)
            {
                var _cOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
                _cOption.bGameSpeed = true;
                Time.timeScale = _cOption.GetGameSpeed();
                CSingleton<CFileControl>.Instance.SaveAccount();
            }
        }
        // After either branch, shops 801, 811 and 804 each send their own web request. Shop 807
        // never gets here because of its early return.
        if (iShopIndex == 801)
        {
            CSingletonMono<CWebManager>.newInstance.SendItemRuby30();
        }
        if (iShopIndex == 811)
        {
            CSingletonMono<CWebManager>.newInstance.SendItemRelric30();
        }
        if (iShopIndex == 804)
        {
            CSingletonMono<CWebManager>.newInstance.SendItemReserveReturn30();
        }
    }

    /// <summary>
    /// Entry point after a store payment completes. paymentSeq identifies the payment for duplicate
    /// checks and productCode selects the shop entry; bUseMoney defaults to true here.
    /// </summary>
    public void onPaymentCompleted(string paymentSeq, string productCode, bool bUseMoney = true)
    {
        bool _bGoods = true;
        // A payment sequence that is already recorded counts as a duplicate: only a popup is shown
        // and nothing is granted.
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.ExistPurchaseInfo(paymentSeq))
        {
            _bGoods = false;
        }
        var _cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        if (_bGoods)
        {
            var _cShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
            stShopPrice _sShopPrice = _cShopControl.GetShopInfo(productCode);
            // An unknown product code gives an entry with iIndex 0. The same popup is shown and
            // the payment is not recorded.
            if (_sShopPrice.iIndex == 0)
            {
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(_cLanguageControl.GetText(10006029), 0, "RemovePopupUI", this);
            }
            else
            {
                // The payment is recorded before goods are granted, so a second call with the same
                // sequence falls into the duplicate branch.
                CSingleton<CClient>.Instance.pUser.pUserInfo.AddPurchaseInfo(paymentSeq);
                // Entries marked bOneItem also record their SKU in a separate non-consumable
                // purchase list.
                if (_sShopPrice.bOneItem)
                {
                    CSingleton<CClient>.Instance.pUser.pUserInfo.AddNoneConsumePurchaseInfo(_sShopPrice.strSkuCode);
                }
                // For eventOnlyone purchases the product code may belong to one of the event's own
                // shop entries. The candidates are checked in order: buy-one, buy-double first
                // item, buy-double second item. Each one whose SKU matches replaces the entry, so
                // the last match wins.
                if (_sShopPrice.eEtcType == stShopPrice.e_EtcType.eventOnlyone)
                {
                    var pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
                    cEvent _cEvent = pItemControl.GetEventBuyOne();
                    if (_cEvent != null && _cEvent.iShopItem > 0)
                    {
                        stShopPrice _sShopPrice2 = _cShopControl.GetShopInfo(_cEvent.iShopItem);
                        if (productCode == _sShopPrice2.strSkuCode)
                        {
                            _sShopPrice = _sShopPrice2;
                        }
                    }
                    _cEvent = pItemControl.GetEventBuyDouble();
                    if (_cEvent != null)
                    {
                        if (_cEvent.iShopItem > 0)
                        {
                            stShopPrice _sShopPrice3 = _cShopControl.GetShopInfo(_cEvent.iShopItem);
                            if (productCode == _sShopPrice3.strSkuCode)
                            {
                                _sShopPrice = _sShopPrice3;
                            }
                        }
                        if (_cEvent.iShopItem2 > 0)
                        {
                            stShopPrice _sShopPrice4 = _cShopControl.GetShopInfo(_cEvent.iShopItem2);
                            if (productCode == _sShopPrice4.strSkuCode)
                            {
                                _sShopPrice = _sShopPrice4;
                            }
                        }
                    }
                }
                // The resolved entry is handed on for granting together with the payment sequence
                // and bUseMoney.
                this.BuySuccessProcess(_sShopPrice, paymentSeq, bUseMoney);
            }
        }
        else
        {
            CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(_cLanguageControl.GetText(10006029), 0, "RemovePopupUI", this);
        }
    }

    /// <summary>
    /// Takes a screenshot only while none of the four named popups is found by GetUI. The track
    /// event is sent only when the current character can be looked up.
    /// </summary>
    public void EH_btn_ScreenShot()
    {
        if (GetUI("popup_giveup_Panel(Clone)OpenGiveUp") == null && GetUI("popup_stop_Panel(Clone)stop") == null && GetUI("popup_ScreenShot(Clone)") == null && GetUI("popup_set_reload02(Clone)") == null)
        {
            var _cVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
            _cVisualControl.Screenshot(0f);
            var _cSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            _cSoundControl.Play("fx_camera");
            CCharacter cCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex, 0);
            if (cCharacter != null)
            {
                CSingleton<CClient>.Instance.TrackEvent("ETC", "ScreenShot", string.Empty, string.Empty, 1L);
            }
        }
    }

    /// <summary>
    /// Restores Time.timeScale from the game speed option, which undoes the pause set in
    /// PopupScreenShot, and then removes the popup.
    /// </summary>
    public void EH_btn_Close_ScreenShotPanel()
    {
        var _cOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        Time.timeScale = _cOption.GetGameSpeed();
        this.RemovePopupUI("popup_ScreenShot", true);
    }

    /// <summary>
    /// Shows the screenshot popup. In the gameplay scene it also hides the comment set and pauses
    /// time by setting timeScale to 0.
    /// </summary>
    public void PopupScreenShot()
    {
        this.EH_btn_popup_empty();
        if (this.m_strThisScene == CDefine.strSceneGamePlay)
        {
            ActiveUI("comment_set(Clone)", false, false);
            Time.timeScale = 0f;
        }

        // The popup prefab is created only once. The button bindings and the texture below are
        // reapplied on every call, so they also cover a popup that already exists.
        if (GetUI("popup_ScreenShot(Clone)") == null)
        {
            var _goPopup = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_ScreenShot"));
            AddDynamicUI(_goPopup.transform, "Anchor", string.Empty);
            AddPopupUI(_goPopup.name, CChildUI.EChildID.none);
        }

        EditButtonLinkScript("Btt_close_ScreenShot", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_close_ScreenShot", "EH_btn_Close_ScreenShotPanel", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript("Btt_popup_ScreenShot_facebook", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_popup_ScreenShot_facebook", "EH_btn_request_facebook", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript("Btt_popup_ScreenShot_twitter", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_popup_ScreenShot_twitter", "EH_btn_request_twitter", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript("Btt_popup_ScreenShot_etc", this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction("Btt_popup_ScreenShot_etc", "EH_btn_request_etc", UIButtonMessage.Trigger.OnClick);

        var _cVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
        EditUITexture("Texture2D_ScreenShot", _cVisualControl.GetScreenshot());
    }

    /// <summary>
    /// Shares the saved screenshot through AndroidManager, targeting the Facebook app package. Text
    /// 10006052 is passed as the first two arguments, and the message is text 10006047 followed by
    /// this app's Play Store link.
    /// </summary>
    private void EH_btn_request_facebook()
    {
        var _cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        var _cVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
        AndroidManager.Instance.requestScreenShot(_cLanguageControl.GetText(10006052), _cLanguageControl.GetText(10006052), _cLanguageControl.GetText(10006047) + "\n\nhttps://play.google.com/store/apps/details?id=" + CDefine.APP_PACKAGE_NAME, _cVisualControl.GetScreenshotPath(), "com.facebook.katana");
    }

    /// <summary>
    /// Same share as the Facebook handler, but targeting the Twitter app package.
    /// </summary>
    private void EH_btn_request_twitter()
    {
        var _cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        var _cVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
        AndroidManager.Instance.requestScreenShot(_cLanguageControl.GetText(10006052), _cLanguageControl.GetText(10006052), _cLanguageControl.GetText(10006047) + "\n\nhttps://play.google.com/store/apps/details?id=" + CDefine.APP_PACKAGE_NAME, _cVisualControl.GetScreenshotPath(), "com.twitter.android");
    }

    /// <summary>
    /// Uses the general share request instead of a fixed app, passing text 10006046 as the last
    /// argument.
    /// </summary>
    private void EH_btn_request_etc()
    {
        var _cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        var _cVisualControl = (CVisualControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_VISUAL_CONTROL);
        AndroidManager.Instance.requestShare(_cLanguageControl.GetText(10006052), _cLanguageControl.GetText(10006052), _cLanguageControl.GetText(10006047) + "\n\nhttps://play.google.com/store/apps/details?id=" + CDefine.APP_PACKAGE_NAME, _cVisualControl.GetScreenshotPath(), _cLanguageControl.GetText(10006046));
    }

    /// <summary>
    /// Builds a quit popup whose names carry the current popup count as a suffix, so every button
    /// lookup must use the same suffix. The popup also asks TapjoyManager to show its exit content.
    /// </summary>
    protected void OpenQuit()
    {
        GameObject _goUI = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_quit_Panel"));
        string _sUINumber = this.PopupUICount().ToString();
        AddDynamicUI(_goUI.transform, "Anchor", _sUINumber);
        AddPopupUI(SbString("popup_quit_Panel(Clone)", _sUINumber), CChildUI.EChildID.none);
        EditButtonLinkScript(SbString("Btt_quit_ok", _sUINumber), this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_quit_ok", _sUINumber), "EH_btn_Quit_OK", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript(SbString("Btt_quit_cancel", _sUINumber), this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_quit_cancel", _sUINumber), "RemoveQuitPanel", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript(SbString("Btt_stop_close", _sUINumber), this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_stop_close", _sUINumber), "RemoveQuitPanel", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript(SbString("Btt_add_banner01", _sUINumber), this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_add_banner01", _sUINumber), "EH_btn_demong1", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript(SbString("Btt_add_banner02", _sUINumber), this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_add_banner02", _sUINumber), "EH_btn_demong2", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript(SbString("Btt_add_banner03", _sUINumber), this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_add_banner03", _sUINumber), "EH_btn_demong3", UIButtonMessage.Trigger.OnClick);
        EditButtonLinkScript(SbString("Btt_add_banner04", _sUINumber), this, UIButtonMessage.Trigger.OnClick);
        EditButtonLinkFunction(SbString("Btt_add_banner04", _sUINumber), "EH_btn_battlesquad", UIButtonMessage.Trigger.OnClick);
        CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Exit);
    }

    protected void RemoveQuitPanel()
    {
        // Removes the popup by its base name "popup_quit_Panel", without the number suffix added
        // in OpenQuit.
        this.RemovePopupUI("popup_quit_Panel", true);
    }

    private void EH_btn_demong1()
    {
        Application.OpenURL("market://details?id=com.calmetro.demonghunter");
    }

    private void EH_btn_demong2()
    {
        Application.OpenURL("market://details?id=com.calmetro.demonghunter2");
    }

    private void EH_btn_demong3()
    {
        Application.OpenURL("market://details?id=com.calmetro.demonghunter3.pay");
    }

    private void EH_btn_battlesquad()
    {
        Application.OpenURL("market://details?id=com.calmetro.battlesquad");
    }

    private void EH_btn_dungeonbreakers()
    {
        Application.OpenURL("market://details?id=com.calmetro.dungeonbreakers");
    }

    /// <summary>
    /// Spawns the gacha effect prefab under Anchor at the last popup's local position, with x and y
    /// set to 0 and z lowered by 100. It chooses the sprite from m_btGachaType and m_btGachaCount
    /// and schedules GachaEffectInvoke after _fInvokeDelay seconds.
    /// </summary>
    public void GachaEffectStart()
    {
        GameObject _goFx = (GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("Prefabs/FX/core_gacha_fx_set"));
        AddDynamicUI(_goFx.transform, "Anchor", string.Empty);
        Vector3 pos = GetLocalPosition(GetLastPopupUIName(), false);
        pos.x = pos.y = 0f;
        pos.z -= 100f;
        SetLocalPosition(_goFx.name, pos, null);
        float _fInvokeDelay = 1f;
        // Types not listed here leave the sprite as it is, but the next GachaEffectInvoke is still
        // scheduled.
        switch (this.m_btGachaType)
        {
        case 0:
            if (this.m_btGachaCount == 1)
            {
                EditUISprite("core_mix_image", "core_gold", null);
            }
            else
            {
                EditUISprite("core_mix_image", "core_gold_pack", null);
            }
            break;
        case 1:
            if (this.m_btGachaCount == 1)
            {
                EditUISprite("core_mix_image", "core_ruby", null);
            }
            else
            {
                EditUISprite("core_mix_image", "core_ruby", null);
            }
            break;
        case 2:
            EditUISprite("core_mix_image", "core_gacha_normal", null);
            break;
        case 3:
            EditUISprite("core_mix_image", "core_gacha_high", null);
            break;
        // Type 4 reads a multiplier from CDefine.fPotentialExp at index m_btGachaCount, falling
        // back to index 0 when that index is out of range. A multiplier of exactly 1.0 shows only
        // the base text; any other value appends text 10000003, " X " and the multiplier.
        case 4:
            EditUISprite("core_mix_image", "material_image300", null);
            ActiveUI("txt_core_mix", true, false);
            CLanguageControl _cLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            float _fPotentialExp = (CDefine.fPotentialExp.Length > this.m_btGachaCount) ? CDefine.fPotentialExp[this.m_btGachaCount] : CDefine.fPotentialExp[0];
            if (_fPotentialExp == 1.0f)
            {
                EditUILabelText("txt_core_mix", SbString(_cLang.GetText(20001785)));
            }
            else
            {
                EditUILabelText("txt_core_mix", SbString(_cLang.GetText(20001785), "\n\n", _cLang.GetText(10000003), " X ", _fPotentialExp));
            }
            break;
        // Type 7 shows the base text plus m_strPotentialMessage when one is set. The message is
        // cleared after display, so it appears only once.
        case 7:
            EditUISprite("core_mix_image", "material_image300", null);
            ActiveUI("txt_core_mix", true, false);
            CLanguageControl _cLang2 = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            EditUILabelText("txt_core_mix", SbString(_cLang2.GetText(20001785)));
            if (!string.IsNullOrEmpty(this.m_strPotentialMessage))
            {
                ActiveUI("txt_core_potential_up1", true, false);
                EditUILabelText("txt_core_potential_up1", this.m_strPotentialMessage);
                this.m_strPotentialMessage = string.Empty;
            }
            break;
        }

        base.Invoke("GachaEffectInvoke", _fInvokeDelay);
    }

    /// <summary>
    /// Coroutine that waits fDelay seconds, appends the given items and counts to the gacha lists
    /// and then runs GachaEffectInvoke. Only the index and count lists are extended; m_lstGachaType
    /// is left as is.
    /// </summary>
    public IEnumerator DelayGachaEffectInvoke(float fDelay, List<int> lstItem, List<int> lstCount)
    {
        yield return new WaitForSeconds(fDelay);
        for (int i = 0; i < lstItem.Count; i++)
        {
            m_lstGachaIndex.Add(lstItem[i]);
        }
        for (int i = 0; i < lstCount.Count; i++)
        {
            m_lstGachaCount.Add(lstCount[i]);
        }
        GachaEffectInvoke();
    }
}

using UnityEngine;
using System;
using System.Collections.Generic;

using ScottGarland;
#if UNITY_STANDALONE && !UNITY_EDITOR
using Ionic.Zip;
#endif //UNITY_EDITOR

public partial class CUI : MonoBehaviour 
{
    public void GachaEffectInvoke()
    {
        CancelInvoke("GachaEffectInvoke");

        RemoveDynamicUI("core_gacha_fx_set(Clone)");
        RemovePopupUI("core_mix_set(Clone)");
        RemoveDynamicUI("core_mix_set(Clone)");

        if (m_lstGachaIndex.Count == 0)
        {
            GachaEffectEnd();
            return;
        }

        GameObject trans = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/FX/core_mix_set"));

        AddDynamicUI(trans.transform, "Anchor");

        Vector3 v3 = GetLocalPosition(GetLastPopupUIName());
        v3.x = v3.y = 0;
        v3.z -= 100;
        SetLocalPosition(trans.name, v3);

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        int iIndex = 0;
        if (0 < m_lstGachaIndex.Count)
        {
            iIndex = m_lstGachaIndex[0];
        }

        BigInteger lNum = 0;
        if (0 < m_lstGachaCount.Count)
        {
            lNum = m_lstGachaCount[0];
        }

        int nGachaType = 0;
        if (0 < m_lstGachaType.Count)
        {
            nGachaType = m_lstGachaType[0];
        }

        float fGachaDelay = 0.0f;
        if (0 < m_lstGachaDelay.Count)
        {
            fGachaDelay = m_lstGachaDelay[0];
        }


        CItem.e_Type emType = pItemControl.GetItemType(iIndex);

        bool bSkip = true;
        if (m_lstGachaIndex.Count > 1)
        {
            AddPopupUI(trans.name);
            EditButtonLinkScript("Btt_skip_core_mix", this);
            EditButtonLinkFunction("Btt_skip_core_mix", "GachaEffectInvoke");
        }
        else
        {
            if (emType == CItem.e_Type.etc)
            {
                CChildUI childUI = GetChildUI(CChildUI.EChildID.collectionArtifact);
                if (childUI != null)
                    bSkip = false;

                childUI = GetChildUI(CChildUI.EChildID.shopEquip);
                if (childUI != null)
                    bSkip = false;

                childUI = GetChildUI(CChildUI.EChildID.equipBox);
                if (childUI != null)
                    bSkip = false;
            }

            if (bSkip)
            {
                AddPopupUI(trans.name);
                EditButtonLinkScript("Btt_skip_core_mix", this);
                EditButtonLinkFunction("Btt_skip_core_mix", "GachaEffectEnd");
            }
        }

        if (0 < m_lstGachaIndex.Count)
        {
            m_lstGachaIndex.RemoveAt(0);
        }

        if (0 < m_lstGachaCount.Count)
        {
            m_lstGachaCount.RemoveAt(0);
        }

        if (0 < m_lstGachaType.Count)
        {
            m_lstGachaType.RemoveAt(0);
        }

        if (0 < m_lstGachaDelay.Count)
        {
            m_lstGachaDelay.RemoveAt(0);
        }

        CLanguageControl lang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        // [대강..]
        ActiveUI("txt_item_get", emType != CItem.e_Type.max);
        ActiveUI("core_image", emType == CItem.e_Type.rune);
        ActiveUI("material_image", emType == CItem.e_Type.material);
        ActiveUI("etc_image", emType == CItem.e_Type.etc);
        ActiveUI("part_image", emType == CItem.e_Type.part);
        ActiveUI("relic_image", emType == CItem.e_Type.relic);
        ActiveUI("guildrelic_image", emType == CItem.e_Type.guildrelic);
        ActiveUI("cha_image", emType == CItem.e_Type.character || emType == CItem.e_Type.pet);
        ActiveUI("image_get_emblem", emType == CItem.e_Type.emblem);
        ActiveUI("core_mix_skin_pos", emType == CItem.e_Type.skin);
        ActiveUI("txt_core_mix_02", emType != CItem.e_Type.max);
        ActiveUI("core_mix_Lv", false);
        ActiveUI("core_mix_Lv02", false);
        ActiveUI("txt_mail_core_mix", nGachaType == 1);

        EditUILabelText("txt_item_get", 10000542);

        switch (emType)
        {
            case CItem.e_Type.rune:
                {
                    stRuneInfo info = pItemControl.GetRuneInfo(iIndex);
                    EditUISprite("core_image", info.strIcon);
                    EditUILabelText("txt_core_mix", info.iCodeName);
                    EditUILabelText("txt_core_mix_02", strRuneOption(null, info));
                }
                break;
            case CItem.e_Type.material:
                {
                    stMaterialInfo info = pItemControl.GetMaterialInfo(iIndex);
                    EditUISprite("material_image", info.strIcon);

                    if (lNum > 1)
                    {
                        EditUILabelText("txt_core_mix", SbString(lang.GetText(info.iCodeName), " x ", InsertComma(lNum.ToString())));
                    }
                    else
                    {
                        EditUILabelText("txt_core_mix", info.iCodeName);
                    }
                    EditUILabelText("txt_core_mix_02", lang.GetText(info.iCodeExplain));
                }
                break;
            case CItem.e_Type.etc:
                {
                    stEtcInfo info = pItemControl.GetEtcInfo(iIndex);
                    EditUISprite("etc_image", info.strIcon);

                    if (lNum > 1)
                    {
                        if (iIndex == 899994)
                            EditUILabelText("txt_core_mix", SbString(lang.GetText(info.iCodeName), " x ", InsertAlphabet(lNum.ToString())));
                        else
                            EditUILabelText("txt_core_mix", SbString(lang.GetText(info.iCodeName), " x ", InsertComma(lNum.ToString())));
                    }
                    else
                    {
                        EditUILabelText("txt_core_mix", info.iCodeName);
                    }
                    EditUILabelText("txt_core_mix_02", lang.GetText(info.iCodeExplain));

                    ActiveUI("etc_equip_parts_set", !string.IsNullOrEmpty(info.strIcon2));
                    if (!string.IsNullOrEmpty(info.strIcon2))
                        EditUISprite("etc_equip_parts", info.strIcon2);

                    ActiveUI("pack_set_" + iIndex, true);

                    //데이팩, 마프다에 명수 들어가도록
                    if (CDefine.IsDayPack(iIndex))
                    {
                        if (lNum > 1)
                        {
                            EditUILabelText("txt_core_mix", info.iCodeName);
                            ActiveUI("txt_core_mix_02", false);

                            for (int j = 0; j < 11; j++)//어쩔 수 없이 11로...
                                EditUILabelText(SbString("txt_package_30day_image_num", j.ToString()), SbString(lNum.ToString(), lang.GetText(10010731)));
                        }
                    }
                }
                break;
            case CItem.e_Type.guildrelic:
                {
                    stGuildRelicInfo info = pItemControl.GetGuildRelicInfo(iIndex);
                    EditUISprite("guildrelic_image", info.strIcon);
                    EditUILabelText("txt_core_mix", info.iCodeName);
                    EditUILabelText("txt_core_mix_02", strGuildRelicOption(info));
                }
                break;
            case CItem.e_Type.relic:
                {
                    stRelicInfo info = pItemControl.GetRelicInfo(iIndex);
                    EditUISprite("relic_image", info.strIcon);
                    if (lNum > 1)
                    {
                        EditUILabelText("txt_core_mix", SbString(lang.GetText(info.iCodeName), " x ", InsertComma(lNum.ToString())));
                    }
                    else
                    {
                        EditUILabelText("txt_core_mix", info.iCodeName);
                    }
                    EditUILabelText("txt_core_mix_02", strRelricOption(info));
                }
                break;
            case CItem.e_Type.part:
                {
                    stPartInfo info = pItemControl.GetPartInfo(iIndex);
                    EditUISprite("part_image", info.strIcon);
                    if (lNum > 1)
                    {
                        EditUILabelText("txt_core_mix", SbString(lang.GetText(info.iCodeName), " x ", InsertComma(lNum.ToString())));
                    }
                    else
                    {
                        EditUILabelText("txt_core_mix", info.iCodeName);
                    }
                    EditUILabelText("txt_core_mix_02", lang.GetText(info.iCodeExplain));
                }
                break;
            case CItem.e_Type.pet:
                {
                    stItemPetInfo info = pItemControl.GetItemPetInfo(iIndex);
                    EditUISprite("cha_image", info.strIcon);
                    EditUILabelText("txt_core_mix", info.iCodeName);
                    EditUILabelText("txt_item_get", 32202108);
                    EditUILabelText("txt_core_mix_02", lang.GetText(info.iCodeExplain));
                }
                break;
            case CItem.e_Type.character:
                {
                    stItemChaInfo pinfo = pItemControl.GetItemChaInfo(iIndex);
                    EditUISprite("cha_image", pinfo.strIcon);
                    if (lNum > 1)
                    {
                        EditUILabelText("txt_core_mix", SbString(lang.GetText(pinfo.iCodeName), " x ", InsertComma(lNum.ToString())));
                    }
                    else
                    {
                        EditUILabelText("txt_core_mix", pinfo.iCodeName);
                    }
                    EditUILabelText("txt_item_get", 10010745);
                    EditUILabelText("txt_core_mix_02", lang.GetText(pinfo.iCodeExplain));
                }
                break;
            case CItem.e_Type.emblem:
                {
                    cEmblem pinfo = pItemControl.GetEmblem(iIndex);
                    EditUISprite("image_get_emblem", pinfo.strIcon);
                    EditUILabelText("txt_item_get", 30100037);


                    string name = string.Empty;
                    string a = lang.GetText(pinfo.iCodeName);
                    if (pinfo.eType == cEmblem.e_Type.relric ||
                        pinfo.eType == cEmblem.e_Type.stage)
                    {
                        if (a.Contains("[value]"))
                            a = a.Replace("[value]", pinfo.iSubCount.ToString());
                    }
                    else 
                    {
                        if (a.Contains("[value1]"))
                            a = a.Replace("[value1]", pinfo.lCount.ToString());
                    }

                    string b = lang.GetText(pinfo.iCodeCaption);
                    if (pinfo.eType == cEmblem.e_Type.relric ||
                        pinfo.eType == cEmblem.e_Type.stage)
                    {
                        if (b.Contains("[value]"))
                            b = b.Replace("[value]", InsertComma(pinfo.lCount.ToString()));
                    }
                    else if (pinfo.eType == cEmblem.e_Type.mastery)
                    {
                        if (pinfo.iIndex == 200710 ||
                            pinfo.iIndex == 200711) //격월제한
                        {
                            if (b.Contains("[value]"))
                                b = b.Replace("[value]", lang.GetText(32100235));
                        }
                        else if (b.Contains("[value]"))
                        {
                            b = b.Replace("[value]", lang.GetText(pinfo.iCodeName));
                        }
                        if (b.Contains("[value2]"))
                            b = b.Replace("[value2]", pinfo.iSubCount.ToString());
                    }
                    else
                    {
                        if (b.Contains("[value]"))
                        {
                            b = b.Replace("[value]", lang.GetText(pinfo.iCodeName));
                        }
                        else if (b.Contains("[value1]"))
                            b = b.Replace("[value1]", InsertComma(pinfo.lCount.ToString()));
                    }

                    EditUILabelText(SbString("txt_core_mix", name), a);
                    EditUILabelText(SbString("txt_core_mix_02", name), b);
                }
                break;
            case CItem.e_Type.skin:
                {
                    stSkinInfo pinfo = pItemControl.GetSkinInfo(iIndex);

                    CCharacterControl chaControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
                    stSkin skin = chaControl.GetSkinInfo(pinfo.iCharacterIndex, pinfo.iSkinIndex);

                    StartCoroutine(LoadCharacter(0.0f, "core_mix_skin_pos", skin.iCharacterIndex, skin.strModel, null));

                    ActiveUI("txt_core_mix", false);
                    EditUILabelText("txt_core_mix_02", pinfo.iCodeName);
                }
                break;
            case CItem.e_Type.group:
                {
                    stGroupInfo pinfo = pItemControl.GetGroupInfo(iIndex);

                    if (GetUISpriteDataAtlas("core_image", pinfo.strIcon) != null)
                    {
                        ActiveUI("core_image");
                        EditUISprite("core_image", pinfo.strIcon);
                    }
                    else if (GetUISpriteDataAtlas("material_image", pinfo.strIcon) != null)
                    {
                        ActiveUI("material_image");
                        EditUISprite("material_image", pinfo.strIcon);
                    }
                    else if (GetUISpriteDataAtlas("etc_image", pinfo.strIcon) != null)
                    {
                        ActiveUI("etc_image");
                        EditUISprite("etc_image", pinfo.strIcon);
                    }
                    else if (GetUISpriteDataAtlas("relic_image", pinfo.strIcon) != null)
                    {
                        ActiveUI("relic_image");
                        EditUISprite("relic_image", pinfo.strIcon);
                    }
                    else if (GetUISpriteDataAtlas("part_image", pinfo.strIcon) != null)
                    {
                        ActiveUI("part_image");
                        EditUISprite("part_image", pinfo.strIcon);
                    }
                    else if (GetUISpriteDataAtlas("cha_image", pinfo.strIcon) != null)
                    {
                        ActiveUI("cha_image");
                        EditUISprite("cha_image", pinfo.strIcon);
                    }

                    if (lNum > 1)
                    {
                        if (iIndex == 899994)
                            EditUILabelText("txt_core_mix", SbString(lang.GetText(pinfo.iCodeName), " x ", InsertAlphabet(lNum.ToString())));
                        else
                            EditUILabelText("txt_core_mix", SbString(lang.GetText(pinfo.iCodeName), " x ", InsertComma(lNum.ToString())));
                    }
                    else
                    {
                        EditUILabelText("txt_core_mix", pinfo.iCodeName);
                    }

                    EditUILabelText("txt_core_mix_02", lang.GetText(pinfo.iCodeExplain));

                    ActiveUI("etc_equip_parts_set", !string.IsNullOrEmpty(pinfo.strIcon2));
                    if (!string.IsNullOrEmpty(pinfo.strIcon2))
                        EditUISprite("etc_equip_parts", pinfo.strIcon2);
                }
                break;
        }

        float fDelay = 2.5f;

        if (!bSkip)
            fDelay = 1.5f;

        if (fGachaDelay > 0)
            fDelay = fGachaDelay;

        
        if (m_bBuyCharacterSkip)
        {
            m_bBuyCharacterSkip = false;
            fDelay = 10.0f;
        }

        if (m_lstGachaIndex.Count > 0) //연출이 여러개 남았으면 다음 연출 보여줌.
            Invoke("GachaEffectInvoke", fDelay);
        else
            Invoke("GachaEffectEnd", fDelay);
    }

    void GachaEffectEnd()
    {
        CancelInvoke("GachaEffectInvoke");
        CancelInvoke("GachaEffectEnd");

        RemovePopupUI("core_mix_set(Clone)");
        RemoveDynamicUI("core_mix_set(Clone)");
    }

    void GetNewCharacter(object data)
    {
        if (GetUIData(((GameObject)data).name) == null)
        {
            RemovePopupUI();
            return;
        }
        List<stNewCharacter> list = (List<stNewCharacter>)GetUIData(((GameObject)data).name);
        CTutorialControl tutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
        tutorialControl.GetNewCharacter(list);
    }

    private void requestAdpopcorn()
    {
        AndroidManager.Instance.requestCheckPermissionAccount();
    }

    void onCheckPermissionAccount(string strValue)
    {
        if (string.IsNullOrEmpty(strValue)) return;
        if (strValue == "YES")
        {
            openAdpopcorn();
        }
    }

    private void openAdpopcorn()
    {
        CSingletonMono<IgaworksManager>.newInstance.OpenOfferWall();
    }

    private void requestTapjoy()
    {
        CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.OfferWall);
    }

    void OnVideoFinished(bool ad_was_shown)
    {
        MovieSuccess(COptionControl.e_SelectVideoAds.adColony);
    }

    void onAppLovinEventReceived(string ev)
    {
        if (ev.Contains("DISPLAYEDINTER"))
        {
            EH_btn_popup_empty();
        }
        else if (ev.Contains("HIDDENINTER"))
        {
            MovieSuccess(COptionControl.e_SelectVideoAds.appLovin);
            AppLovin.PreloadInterstitial(null);
        }
        else if (ev.Contains("LOADEDINTER"))
        {
        }
        else if (ev.Equals("LOADINTERFAILED"))
        {
            EH_btn_popup_empty();
            CGamePlayUI pGameUI = CSingletonMono<CGamePlayUI>.Instance;
            if (pGameUI != null)
            {
                CSystemMessageControl pMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                pMsgControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(10010920), 0);
            }
        }
        else if (ev.Contains("REWARDAPPROVEDINFO"))
        {
        }
        else if (ev.Contains("LOADEDREWARDED"))
        {
        }
        else if (ev.Contains("LOADREWARDEDFAILED"))
        {
        }
        else if (ev.Contains("HIDDENREWARDED"))
        {
            AppLovin.LoadRewardedInterstitial(null);
        }
    }

    void OnEnable()
    {
        AppLovin.SetUnityAdListener(name);
    }

    void OnDisable()
    {
    }

    void onCheckRuntimeMode(string strValue)
    {
        if (string.IsNullOrEmpty(strValue)) return;

        string[] strValues = strValue.Split('|');
        if (strValues == null) return;
        if (strValues.Length < 2) return;

        int nETC = int.Parse(strValues[0]);
        if (nETC != 19) return;

        string strVersion = strValues[1];

        int[] iConvertVersion = new int[3];
        iConvertVersion[0] = 2;
        iConvertVersion[1] = 0;
        iConvertVersion[2] = 0;

        string[] VersionString = strVersion.Split('.');
        if (VersionString.Length == 3 && iConvertVersion.Length == 3)
        {
            int first = int.Parse(VersionString[0]);
            if (first < 10)
                first *= 10;

            int second = int.Parse(VersionString[1]);
            if (second < 10)
                second *= 10;

            int third = int.Parse(VersionString[2]);
            if (third < 10)
                third *= 10;

            int a1 = int.Parse(iConvertVersion[0].ToString());
            if (a1 < 10)
                a1 *= 10;

            int a2 = int.Parse(iConvertVersion[1].ToString());
            if (a2 < 10)
                a2 *= 10;

            int a3 = int.Parse(iConvertVersion[2].ToString());
            if (a3 < 10)
                a3 *= 10;

            int a = (first) * 10000 + (second) * 100 + (third);

            int b = (a1) * 10000 + (a2) * 100 + (a3);

            if (b <= a)
                CSingleton<CGlobalUI>.Instance.bKitkat_ArtRuntime = true;
        }
    }

    void onCheckPermissionAll(string strValue)
    {
        if (string.IsNullOrEmpty(strValue)) return;
        if (strValue == "YES_STORAGE")
        {
            CSingleton<CFileControl>.Instance.CheckFilePath();
            CSingleton<CFileControl>.Instance.SaveFile(false, false);
        }
    }

    void onCheckPermissionMovie(string strValue)
    {
        if (string.IsNullOrEmpty(strValue)) return;
        if (strValue == "YES_STORAGE")
        {
            CSingleton<CFileControl>.Instance.CheckFilePath();
            CSingleton<CFileControl>.Instance.SaveFile(false, false);
            goPlayAdsVideo();
        }
        if (strValue == "YES")
        {
            goPlayAdsVideo();
        }
    }


    void onCheckPermissionStorage(string strValue)
    {
        if (string.IsNullOrEmpty(strValue)) return;
        if (strValue == "YES_STORAGE")
        {
            CSingleton<CFileControl>.Instance.CheckFilePath();
            CSingleton<CFileControl>.Instance.CheckPermissionStorage();
            m_bCheckPermissionStorage = true;
        }
        else if (strValue == "YES")
        {
            m_bCheckPermissionStorage = true;
        }
        else if (strValue == "NO")
        {
            m_bRequestPermissionStorage = false;
        }
    }

    public void playAdsVideo(object data)
    {
        if (GetUIData(((GameObject)data).name) == null)
        {
            return;
        }
        if (UnityEngine.Time.unscaledTime <= GetUserPressedTime(((GameObject)data).name) + 0.1f)
            return;

        SetUserPressedTime(((GameObject)data).name);

        m_eAdsType = (CUserInfo.e_AdsType)GetUIData(((GameObject)data).name);

        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        bool bPass = false;

        if (m_eAdsType == CUserInfo.e_AdsType.gamespeed)
        {
            if (!userInfo.bTodayAdsGameSpeed)
            {
                userInfo.bTodayAdsGameSpeed = true;
                bPass = true;

                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                MovieSuccess(COptionControl.e_SelectVideoAds.none);

                return;
            }
        }

        //쇼핑몰에서 광고시청 횟수 상품 구매시
        if (!bPass)
        {
            if (userInfo.dicBuyPackageDayItem.ContainsKey(807) &&
               userInfo.dicBuyPackageDayItem[807] > 0)
            {
                userInfo.dicBuyPackageDayItem[807] -= 1;

                bool bBuffZero = false;
                if (userInfo.dicBuyPackageDayItem[807] <= 0)
                    bBuffZero = true;

                CShopControl shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
                CSystemMessageControl pSysMsg = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                if (bBuffZero)
                {
                    userInfo.dicBuyPackageDayItem.Remove(807);
                    stShopPrice shopCash = shopControl.GetShopCash(807);
                    pSysMsg.BuffCountEndMessage(shopCash.iCodeName);
                }
                else
                {
                    stShopPrice shopCash = shopControl.GetShopCash(807);
                    pSysMsg.BuffCountDownMessage(shopCash.iCodeName, userInfo.dicBuyPackageDayItem[807]);
                }

                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                MovieSuccess(COptionControl.e_SelectVideoAds.none);
                return;
            }
        }

        AndroidManager.Instance.requestCheckPermissionMovie();
    }

    void goPlayAdsVideo()
    {
        if (AndroidManager.Instance.requestDirectCheckNetworkState() == false)
        {
            CSystemMessageControl pMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            pMsgControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(10000255), 0);

            return;
        }
        if ((DateTime.Now - CSingleton<CGlobalUI>.Instance.m_dtStartMovieAd).TotalMilliseconds < 1000)
            return;

        COptionControl optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        COptionControl.e_SelectVideoAds selectType = optionControl.GetSelectVideoAds();

        SetUIButtonEnabled("Btt_show_ADpop_menu03", false);

        switch (selectType)
        {
            case COptionControl.e_SelectVideoAds.none:
                CGamePlayUI pGameUI = CSingletonMono<CGamePlayUI>.Instance;
                if (pGameUI != null)
                {
                    CSystemMessageControl pMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                    CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                    pMsgControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(10010920), 0);
                }
                break;
            case COptionControl.e_SelectVideoAds.unityAds:
                CSingleton<CGlobalUI>.Instance.m_bStartMovieAd = true;
                CSingleton<CGlobalUI>.Instance.m_dtStartMovieAd = DateTime.Now;
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                m_eReview = e_Review.ad;
                UnityEngine.Advertisements.Advertisement.Show("rewardedVideoZone", new UnityEngine.Advertisements.ShowOptions
                {
                    resultCallback = (result) =>
                    {
                        if (result == UnityEngine.Advertisements.ShowResult.Failed)
                        {
                            EH_btn_popup_empty();
                            CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
                            if (pGamePlayUI != null)
                            {
                                CSystemMessageControl pMsgControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                                CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                                pMsgControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(10010920), 0);
                            }
                        }
                        else if (result == UnityEngine.Advertisements.ShowResult.Finished)
                        {
                            MovieSuccess(COptionControl.e_SelectVideoAds.unityAds);
                        }
                    }
                });
                break;
            case COptionControl.e_SelectVideoAds.admob:
                CSingleton<CGlobalUI>.Instance.m_bStartMovieAd = true;
                CSingleton<CGlobalUI>.Instance.m_dtStartMovieAd = DateTime.Now;
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                m_eReview = e_Review.ad;
                CSingletonMono<AdMobManager>.newInstance.UserOptToWatchAd();
                break;
            case COptionControl.e_SelectVideoAds.appLovin:
                CSingleton<CGlobalUI>.Instance.m_bStartMovieAd = true;
                CSingleton<CGlobalUI>.Instance.m_dtStartMovieAd = DateTime.Now;
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                m_eReview = e_Review.ad;
                AppLovin.ShowInterstitial();
                break;
            case COptionControl.e_SelectVideoAds.adColony:
                CSingleton<CGlobalUI>.Instance.m_bStartMovieAd = true;
                CSingleton<CGlobalUI>.Instance.m_dtStartMovieAd = DateTime.Now;
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                m_eReview = e_Review.ad;
                AdColony.ShowVideoAd(CDefine.ADCOLONY_ZONE_ID);
                break;
            case COptionControl.e_SelectVideoAds.tapjoy:
                CSingleton<CGlobalUI>.Instance.m_bStartMovieAd = true;
                CSingleton<CGlobalUI>.Instance.m_dtStartMovieAd = DateTime.Now;
                CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, this);
                m_eReview = e_Review.ad;
                CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.AutoPlayVideo);
                break;
        }
    }

    public void MovieSuccess(COptionControl.e_SelectVideoAds eSelectVideoAds)
    {
        StartCoroutine(MovieSuccess(0.1f, eSelectVideoAds));
    }
}

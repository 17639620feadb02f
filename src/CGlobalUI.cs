using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using System;

using ScottGarland;

using LitJson;

using System.Security.Cryptography;
using System.Xml.Serialization;



#if UNITY_STANDALONE_WIN || UNITY_ANDROID || UNITY_IOS
using UnityEngine.Advertisements;
#endif
public class CGlobalUI
{
    // 가이드 퀘스트 전투 퀘스트
    public byte m_btQuestType = 4; // 0:없음, 1:더블더블, 2:타일과 레이드, 3:위시리스트, 4:가이드퀘스트
    public string strBirthDay = "00000000";
    public string strGender = "M";
    public string strDPH = string.Empty;
    public string strDPS = string.Empty;
    public bool m_bIOSBugFixFlag = false;
    public bool m_bIPad = false;

    private int m_iAddSelectCardEffect = 0;
    private float m_fAdUpdateTime = 0f;
    public byte m_btMapDisplay = 0;
    private string m_strPrevScene = string.Empty;

    public bool m_bFirst = false;

    private bool m_bGuildLiveItemNormal = false;
    private bool m_bGuildLiveItemDungeon = false;
    private bool m_bGuildLiveItemHellGate = false;

    public bool bCalcOfflineStage = false;
    public int iRequestMailCount = 0;

    public DateTime dtNewRaidReset = DateTime.Now;

    public enum E_DIFFICULT : int
    {
        none = 0,
        easy,
        normal,
        hard,
        veryhard,
        baddream,
        hell,
        andromeda,
        max
    }
    public enum e_Strategy : int
    {
        autofury = 0,
        autolvup,
        changeteam
    }
    public enum e_TeamTab : int
    {
        teamInfo = 0
    }

    public enum e_EquipUpgradeTab : int
    {
        upgrade = 0,
        smelt
    }

    public enum e_CollectionTab : int
    {
        emblem = 0,
        boss,
        skin,
        artifact
    }
    public enum e_GuildCoopRewardTab : int
    {
        play = 0,
        solo,
        guild
    }
    public enum e_GuildSkillHelpTab : int
    {
        help = 0,
        contribute,
        spirit,
        info
    }
    public enum e_GuildTab : int
    {
        list = 0,
        recommend
    }
    public enum e_GuildShopTab : int
    {
        mago_marble = 0,
        honor_stone,
        guild_medal,
        valent
    }
    public enum e_BuyTab : int
    {
        cash = 0,
        gold,
        point
    }
    public enum e_FriendTab : int
    {
        list = 0,
        recommend
    }
    public enum e_ShopTab : int
    {
        package = 0,
        cash,
		hero,
        special,
        equip,
        day,
        costume,
        max
    }
    public enum e_chatTab : int
    {
        notice = 0,
        guild
    }
    public enum e_EventTab : int
    {
        holiday = 0,
        accident,
        comeback,
        newbie,
        buy,
        goldenweek,
        worldcup,
        skin,
        quest,
        dice,
        valentine,
        normal,
        newbiegrowup,
        comebackgrowup,
        xiaopiece,
        buy_double,
        dubhepiece,
        halloween,
		loginseven
    }
    public int m_iTempMarkNum = 0;
    public bool m_bEventDropOn = false;

    /// <summary>The empty popup on the current screen.</summary>
    public void NGUIPopupSetEmpty()
    {
        NGUIPopupSetEmpty(string.Empty, CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL).pUI);
    }

    public void NGUIPopupSetEmpty(string strMessage, CUI pUI)
    {
        if (pUI == null)
        {
            return;
        }
        int iIndex = 9999;
        string strID = "popup_set_empty(Clone)" + iIndex;

        if (pUI.GetUI(strID) == null)
        {
            GameObject clone = GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_empty")) as GameObject;
            pUI.AddDynamicUI(clone.transform, "Anchor", iIndex.ToString());

            pUI.EditUILabelText("txt_popup_set_empty_contents" + iIndex, strMessage);

            pUI.AddPopupUI(strID, CChildUI.EChildID.none);
        }
    }

    public void NGUIPopupSetEmptyCha(string strMessage, CUI pUI)
    {
        if (pUI == null)
        {
            return;
        }
        int iIndex = 9999;
        string strID = "popup_set_empty_cha(Clone)" + iIndex;

        if (pUI.GetUI(strID) == null)
        {
            GameObject clone = GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_empty_cha")) as GameObject;
            pUI.AddDynamicUI(clone.transform, "Anchor", iIndex.ToString());

            pUI.EditUILabelText("txt_popup_set_empty_contents" + iIndex, strMessage);

            pUI.AddPopupUI(strID, CChildUI.EChildID.none);
        }
    }

    public string NGUIPopupSetOk(string strMessage, object ob, string strFunc, CUI pUI)
    {
        if (pUI == null)
        {
            return string.Empty;
        }
        int iIndex = 9999;
        string strID = "popup_set_ok(Clone)" + iIndex;

        if (pUI.GetUI(strID) == null)
        {
            GameObject clone = GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_ok")) as GameObject;
            pUI.AddDynamicUI(clone.transform, "Anchor", iIndex.ToString());

            pUI.AddPopupUI(strID, CChildUI.EChildID.none);
        }
        pUI.EditUILabelText("txt_popup_set_ok_contents" + iIndex, strMessage);

        pUI.SetUIData("Btt_popup_set_ok" + iIndex, ob, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkScript("Btt_popup_set_ok" + iIndex, pUI, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction("Btt_popup_set_ok" + iIndex, strFunc, UIButtonMessage.Trigger.OnClick);

        return strID;
    }

    public string NGUIPopupSetOk(int iMessage, object ob, string strFunc, CUI pUI)
    {
        CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        return NGUIPopupSetOk(pLC.GetText(iMessage), ob, strFunc, pUI);
    }
    public bool bShowAttentionPanelToday = false;

    public string NGUIPopupSetNotice(string strTitle , string strMessage, CUI pUI)
    {
        if (pUI == null)
        {
            return string.Empty;
        }
        int iIndex = 99995556;
        string strID = "popup_serverset(Clone)" + iIndex;

        if (pUI.GetUI(strID) == null)
        {
            GameObject clone = GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_serverset")) as GameObject;
            pUI.AddDynamicUI(clone.transform, "Anchor", iIndex.ToString());

            pUI.EditUILabelText("txt_popup_set_ok_contents" + iIndex, strMessage);

            pUI.EditUILabelText("txt_popup_set_ok_title" + iIndex, strTitle);
            pUI.AddPopupUI(strID, CChildUI.EChildID.none);
        }


        return strID;
    }
    public string NGUIPopupSetOkError(string strMessage, object ob, string strFunc, CUI pUI, MonoBehaviour link = null)
    {
        if (pUI == null)
        {
            return string.Empty;
        }
        int iIndex = 99995555;
        string strID = "popup_set_ok_error(Clone)" + iIndex;

        if (pUI.GetUI(strID) == null)
        {
            GameObject clone = GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_ok_error")) as GameObject;
            pUI.AddDynamicUI(clone.transform, "Anchor", iIndex.ToString());

            pUI.EditUILabelText("txt_popup_set_ok_contents" + iIndex, strMessage);

            pUI.SetUIData("Btt_popup_set_ok" + iIndex, ob, UIButtonMessage.Trigger.OnClick);
            if (link != null)
            {
                pUI.EditButtonLinkScript("Btt_popup_set_ok" + iIndex, link, UIButtonMessage.Trigger.OnClick);
            }
            else {
                pUI.EditButtonLinkScript("Btt_popup_set_ok" + iIndex, pUI, UIButtonMessage.Trigger.OnClick);
            }
            pUI.EditButtonLinkFunction("Btt_popup_set_ok" + iIndex, strFunc, UIButtonMessage.Trigger.OnClick);
            pUI.AddPopupUI(strID, CChildUI.EChildID.none);
        }

        return strID;
    }

    public string NGUIPopupSetOkError(int iMessage, object ob, string strFunc, CUI pUI, MonoBehaviour link = null)
    {
        CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        return NGUIPopupSetOkError(pLC.GetText(iMessage), ob, strFunc, pUI, link);
    }

    public string NGUIPopupSetOkNoMonsterDelete(string strMessage, object ob, string strFunc, string strFuncCancel, MonoBehaviour linkOK, MonoBehaviour linkNO, CUI pUI, int iReturnSpirit, object ob2 = null)
    {
        if (pUI == null)
        {
            return string.Empty;
        }
        int iIndex = 9999;
        string strID = "popup_set_ok_no_monster_delete(Clone)" + iIndex;

        if (pUI.GetUI(strID) == null)
        {
            GameObject clone = GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_ok_no_monster_delete")) as GameObject;
            pUI.AddDynamicUI(clone.transform, "Anchor", iIndex.ToString());

            pUI.EditUILabelText("txt_popup_set_ok_no_contents" + iIndex, strMessage);

            pUI.EditUILabelText("newraid_cost_txt_spirit" + iIndex, string.Empty + pUI.InsertComma(iReturnSpirit.ToString()));

            pUI.SetUIData("Btt_popup_set_ok_no_ok" + iIndex, ob, UIButtonMessage.Trigger.OnClick);
            pUI.SetUIData2("Btt_popup_set_ok_no_ok" + iIndex, ob2, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_popup_set_ok_no_ok" + iIndex, linkOK, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction("Btt_popup_set_ok_no_ok" + iIndex, strFunc, UIButtonMessage.Trigger.OnClick);

            pUI.SetUIData("Btt_popup_set_ok_no_no" + iIndex, ob, UIButtonMessage.Trigger.OnClick);
            pUI.SetUIData2("Btt_popup_set_ok_no_no" + iIndex, ob2, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_popup_set_ok_no_no" + iIndex, linkNO, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction("Btt_popup_set_ok_no_no" + iIndex, strFuncCancel, UIButtonMessage.Trigger.OnClick);


            pUI.AddPopupUI(strID, CChildUI.EChildID.none);
        }

        return strID;
    }
    public string NGUIPopupSetOkNo(string strMessage, object ob, string strFunc, string strFuncCancel, MonoBehaviour linkOK, MonoBehaviour linkNO, CUI pUI, object ob2 = null)
    {
        if (pUI == null)
        {
            return string.Empty;
        }
        int iIndex = 9999;
        string strID = "popup_set_ok_no(Clone)" + iIndex;

        if (pUI.GetUI(strID) == null)
        {
            GameObject clone = GameObject.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/popup_set_ok_no")) as GameObject;
            pUI.AddDynamicUI(clone.transform, "Anchor", iIndex.ToString());

            pUI.EditUILabelText("txt_popup_set_ok_no_contents" + iIndex, strMessage);

            pUI.SetUIData("Btt_popup_set_ok_no_ok" + iIndex, ob, UIButtonMessage.Trigger.OnClick);
            pUI.SetUIData2("Btt_popup_set_ok_no_ok" + iIndex, ob2, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_popup_set_ok_no_ok" + iIndex, linkOK, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction("Btt_popup_set_ok_no_ok" + iIndex, strFunc, UIButtonMessage.Trigger.OnClick);

            pUI.SetUIData("Btt_popup_set_ok_no_no" + iIndex, ob, UIButtonMessage.Trigger.OnClick);
            pUI.SetUIData2("Btt_popup_set_ok_no_no" + iIndex, ob2, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkScript("Btt_popup_set_ok_no_no" + iIndex, linkNO, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction("Btt_popup_set_ok_no_no" + iIndex, strFuncCancel, UIButtonMessage.Trigger.OnClick);


            pUI.AddPopupUI(strID, CChildUI.EChildID.none);
        }

        return strID;
    }

    public string NGUIPopupSetOkNo(int iMessage, object ob, string strFunc, string strFuncCancel, MonoBehaviour linkOK, MonoBehaviour linkNO, CUI pUI)
    {
        CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        return NGUIPopupSetOkNo(pLC.GetText(iMessage), ob, strFunc, strFuncCancel, linkOK, linkNO, pUI);
    }

    public bool bNewRaidClosed = true;
    public string m_strCountry = "KR";

    public void LoadingNumber(CUI pUI)
    {
    }

    public void SetMainUI(CUI pUI)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int iLifeMax = 10 + pUserInfo.GetItemCount(410003);

        pUI.EditUILabelText("life_count", pUI.SbString(pUserInfo.iLife, "/", iLifeMax));
        pUI.DeleteEditUILabelTextNumber("gold_game_count");
        pUI.EditUILabelText("gold_game_count", pUI.InsertAlphabet(pUserInfo.biGold.ToString()));
        pUI.EditUILabelText("txt_gold_image002", pUI.InsertAlphabet(pUserInfo.biGold.ToString()));

        pUI.EditUILabelText("txt_Mastery_point_image002", pUI.InsertAlphabet(pUserInfo.biReturn.ToString()));
        pUI.EditUILabelText("ui_azit_point_back_num_azit", pUI.InsertAlphabet(pUserInfo.biReturn.ToString()));
        pUI.EditUILabelText("tears_game_count", pUI.InsertAlphabet(pUserInfo.biReturn.ToString()));
        pUI.EditUILabelText("ruby_game_count", pUI.InsertComma(pUserInfo.GetCash().ToString()));
        pUI.EditUILabelText("txt_ruby_image001", pUI.InsertComma(pUserInfo.GetCash().ToString()));
        pUI.EditUILabelText("txt_ruby_image002", pUI.InsertComma(pUserInfo.GetCash().ToString()));

        pUI.EditUILabelText("txt_ruby_image552_pvpCharge", pUI.InsertComma(pUserInfo.GetCash().ToString()));

        pUI.EditUILabelText("txt_diamond_image002", pUI.InsertComma(pUserInfo.GetDiamond().ToString()));

        pUI.EditUILabelText("txt_diamond_image002_hunter", pUI.InsertComma(pUserInfo.GetDiamond().ToString()));

        pUI.EditUILabelText("txt_honor_image002", pUI.InsertComma(pUserInfo.GetItemCount(899992).ToString()));
        pUI.EditUILabelText("txt_player_name", pUserInfo.strName);
        pUI.EditUILabelText("Nickname_label", pUserInfo.strName);

        CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        pUI.EditUILabelText("txt_Rank", pUI.SbString(pLC.GetText(10000004)));
        pUI.EditUILabelText("Rank_label", pUI.SbString(pUserInfo.sHunterRank));

        CCharacterControl pCC = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharInfo = pCC.GetCharacterInfo(pUserInfo.iCharacterIndex);

        pUI.EditUILabelText("cha_name_label", sCharInfo.iCodeName);
        pUI.EditUILabelText("Level_label", pUI.SbString("Lv.", pUI.InsertComma(pUserInfo.pMainCharacter.iLevel.ToString())));
    }

    private List<int> m_lstBuyPackageDayItemKeyBackup = new List<int>();
    List<int> m_lstBuyPackageDayItemKey = new List<int>();
    List<long> m_lstBuyPackageDayItemValue = new List<long>();

    public void AddSelectCardEffect(CUI pUI, object data, string strName = null)
    {
    }

    public static CUnit MakeNpcUnit(CUI pUI, stCardInfo sCardInfo, Vector3 v3Position, float fScale = 1f, bool bLayer = true, bool bForce = false)
    {
        CCardControl pCC = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        CMonsterInfo pMonsterInfo = new CMonsterInfo();
        pCC.FillCard(0, sCardInfo, pMonsterInfo);
        CUnit pNewUnit = new CUnit();
        pNewUnit.iIndex = (int)(sCardInfo.iIndex);
        pNewUnit.lUserSeq = pNewUnit.iIndex;
        pNewUnit.eUnitType = CUnit.e_UnitType.monster;
        pNewUnit.pUnitInfo = pMonsterInfo;
        pNewUnit.InitUnit(true);
        CVisualManager pVM = CSingleton<CVisualManager>.Instance;
        pNewUnit.pVisual = pVM.AddNotUseVisual(sCardInfo.strModelFile, true, Vector3.zero, Quaternion.identity, false);

        pVM.RestoreShader(pNewUnit.pVisual.sVisualIndex);

        UnityEngine.Object.DontDestroyOnLoad(pNewUnit.pVisual.pGameObject);

        CLockPosition pLockPosition = (CLockPosition)pNewUnit.pVisual.pGameObject.GetComponent(typeof(CLockPosition)) as CLockPosition;
        if (pLockPosition == null)
        {
            pLockPosition = (CLockPosition)pNewUnit.pVisual.pGameObject.AddComponent(typeof(CLockPosition)) as CLockPosition;
        }
        pLockPosition.Reset();

        if (pNewUnit.pVisual.dicTexturePart != null)
        {
            if (pNewUnit.pVisual.lstRenderer != null)
            {
                Renderer pTempRenderer = null;
                for (int i = 0; i < pNewUnit.pVisual.lstRenderer.Count; ++i)
                {
                    pTempRenderer = pNewUnit.pVisual.lstRenderer[i];
                    if (pTempRenderer == null)
                    {
                        continue;
                    }

                    if (pNewUnit.pVisual.dicTexturePart.ContainsKey(pTempRenderer.name))
                    {
                        string strPartName = pTempRenderer.name;
                        if (pTempRenderer.materials != null)
                        {
                            Texture texture = null;
                            for (int k = 0; k < pTempRenderer.materials.Length; k++)
                            {
                                if (k < pNewUnit.pVisual.dicTexturePart[strPartName].Count)
                                {
                                    texture = pNewUnit.pVisual.dicTexturePart[strPartName][k];
                                }
                                if (texture == null)
                                {
                                    continue;
                                }
                                pTempRenderer.materials[k].SetTexture("_MainTex", texture);
                            }
                        }

                    }

                }
            }
            pNewUnit.pVisual.dicTexturePart.Clear();
        }

        if (pNewUnit.pVisual.lstRenderer != null && pNewUnit.sCardInfo.dicTexturePart != null)
        {
            pNewUnit.pVisual.dicTexturePart = new Dictionary<string, List<Texture>>();
            Renderer pTempRenderer = null;
            for (int k = 0; k < pNewUnit.pVisual.lstRenderer.Count; ++k)
            {
                pTempRenderer = pNewUnit.pVisual.lstRenderer[k];
                if (pTempRenderer == null)
                {
                    continue;
                }

                if (pTempRenderer.name == "FX_blackshadow")
                {
                    continue;
                }

                if (pTempRenderer.name == "goldcoin")
                {
                    continue;
                }
                if (pNewUnit.sCardInfo.dicTexturePart.ContainsKey(pTempRenderer.name))
                {
                    string strPartName = pTempRenderer.name;
                    for (int j = 0; j < pTempRenderer.materials.Length; j++)
                    {
                        string strTempData = string.Empty;
                        if (j < pNewUnit.sCardInfo.dicTexturePart[strPartName].Count)
                        {
                            strTempData = pNewUnit.sCardInfo.dicTexturePart[strPartName][j];
                        }
                        if (strTempData == string.Empty)
                        {
                            continue;
                        }
                        Texture2D texture2d = (Texture2D)(ResourceSwitcher.Load(strTempData, typeof(Texture2D)));
                        if (texture2d != null)
                        {
                            if (!pNewUnit.pVisual.dicTexturePart.ContainsKey(strPartName))
                            {
                                pNewUnit.pVisual.dicTexturePart.Add(strPartName, new List<Texture>());
                            }
                            if (pNewUnit.pVisual.dicTexturePart[strPartName].Count <= j)
                            {
                                pNewUnit.pVisual.dicTexturePart[strPartName].Add(pTempRenderer.materials[j].GetTexture("_MainTex"));
                            }
                            pTempRenderer.materials[j].SetTexture("_MainTex", texture2d);
                        }
                    }

                }

            }

        }


        pVM.SetLocalPosition(pNewUnit.pVisual.sVisualIndex, Vector3.zero);

        pVM.SetScale(pNewUnit.pVisual.sVisualIndex, new Vector3(fScale,fScale,fScale));
        pVM.SetLocalRotation(pNewUnit.pVisual.sVisualIndex, new Vector3(0f, 180f, 0f));
        
        pNewUnit.pAnimatorController = pNewUnit.pVisual.pGameObject.GetComponentInChildren<CAnimatorMonster>();
        pNewUnit.GetAnimatorMonster().SetUnit(pNewUnit);
        Quaternion tempRotateQuat = Quaternion.identity;
        pNewUnit.pMonsterInfo.bCreatePosition = true;
        pNewUnit.pMonsterInfo.v3CreatePosition = v3Position;
        pNewUnit.pMonsterInfo.v3CreateRotation = tempRotateQuat.eulerAngles;
        pNewUnit.pAnimatorController.pNavMeshAgent = pNewUnit.pVisual.pGameObject.GetComponentInChildren<NavMeshAgent>();
        pNewUnit.pAnimatorController.pNavMeshAgent.enabled = false;
        pNewUnit.bAnimatorLoaded = true;
        return pNewUnit;
    }

    private static int m_iIndexCount = 0;

    public static CUnit MakeUserPet(CUI pUI, CUser pUser, Vector3 v3Position, string strModel, int iPet, float fScale = 1f)
    {
        CUnit pNewUnit = new CUnit();
        // unitType
        pNewUnit.iIndex = ++m_iIndexCount;
        pNewUnit.eUnitType = CUnit.e_UnitType.Pet;

        // Userinfo
        CPet pPet = pUser.pUserInfo.GetPet(iPet);
        pNewUnit.pUnitInfo = new CPlayerInfo();

        CPetControl ctPET = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
        stPetInfo sPetInfo = ctPET.GetPetInfo(iPet);
        pNewUnit.lUserSeq = pUser.lUserSeq;
        pNewUnit.InitUnit(true);
        // visual
        CVisualManager pVM = CSingleton<CVisualManager>.Instance;
        pNewUnit.pVisual = pVM.AddNotUseVisual(strModel, true, Vector3.zero, Quaternion.identity, false);
        pNewUnit.sVisualIndex = pNewUnit.pVisual.sVisualIndex;

        pVM.RestoreShader(pNewUnit.pVisual.sVisualIndex);

        UnityEngine.Object.DontDestroyOnLoad(pNewUnit.pVisual.pGameObject);

        CLockPosition pLockPosition = (CLockPosition)pNewUnit.pVisual.pGameObject.GetComponent(typeof(CLockPosition)) as CLockPosition;
        if (pLockPosition == null)
        {
            pLockPosition = (CLockPosition)pNewUnit.pVisual.pGameObject.AddComponent(typeof(CLockPosition)) as CLockPosition;
        }
        pLockPosition.Reset();

        pVM.SetLocalPosition(pNewUnit.pVisual.sVisualIndex, v3Position);
        pVM.SetScale(pNewUnit.pVisual.sVisualIndex, fScale * sPetInfo.fScale);

        if (pNewUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.dami)
        {
            pVM.SetLocalRotation(pNewUnit.pVisual.sVisualIndex, new Vector3(0f, 180f, 0f));
        }
        else
        {
            pVM.SetLocalRotation(pNewUnit.pVisual.sVisualIndex, new Vector3(0f, 160f, 0f));
        }

        pNewUnit.pAnimatorController = pNewUnit.pVisual.pGameObject.GetComponentInChildren<CAnimatorPet>();
        pNewUnit.GetAnimatorPet().SetUnit(pNewUnit);
        pNewUnit.InitCollision();
        pNewUnit.pAnimatorController.pNavMeshAgent = pNewUnit.pVisual.pGameObject.GetComponentInChildren<NavMeshAgent>();
        pNewUnit.pAnimatorController.pNavMeshAgent.enabled = false;
        pNewUnit.bAnimatorLoaded = true;

        RenderPart(pUI, pNewUnit);
        return pNewUnit;
    }

    public static CUnit MakeUserUnit(CUI pUI, CUser pUser, Vector3 v3Position, string strModel, int iCharacter, float fScale = 1f)
    {
        CUnit pNewUnit = new CUnit();
        // unitType
        pNewUnit.iIndex = ++m_iIndexCount;
        pNewUnit.eUnitType = CUnit.e_UnitType.user;

        // Userinfo
        CCharacter pCharacter = pUser.pUserInfo.GetCharacter(iCharacter);
        pNewUnit.pUnitInfo = new CPlayerInfo();
        if (pCharacter != null)
        {
            pNewUnit.pUnitInfo = pCharacter.pPlayerInfo;
        }
        else {
            pNewUnit.pUnitInfo = new CPlayerInfo();
        }

        CCharacterControl ctCHC = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharInfo = ctCHC.GetCharacterInfo(iCharacter);
        pNewUnit.lUserSeq = pUser.lUserSeq;

        pNewUnit.iCharacterIndex = sCharInfo.iIndex;
        pNewUnit.pPlayerInfo.sCharacterInfo = sCharInfo;
        pNewUnit.InitUnit(true);
        // visual
        CVisualManager pVM = CSingleton<CVisualManager>.Instance;
        pNewUnit.pVisual = pVM.AddNotUseVisual(strModel, true, Vector3.zero, Quaternion.identity, false);
        pNewUnit.sVisualIndex = pNewUnit.pVisual.sVisualIndex;

        pVM.RestoreShader(pNewUnit.pVisual.sVisualIndex);

        UnityEngine.Object.DontDestroyOnLoad(pNewUnit.pVisual.pGameObject);

        CLockPosition pLockPosition = (CLockPosition)pNewUnit.pVisual.pGameObject.GetComponent(typeof(CLockPosition)) as CLockPosition;
        if (pLockPosition == null)
        {
            pLockPosition = (CLockPosition)pNewUnit.pVisual.pGameObject.AddComponent(typeof(CLockPosition)) as CLockPosition;
        }
        pLockPosition.Reset();

        pVM.SetLocalPosition(pNewUnit.pVisual.sVisualIndex, v3Position);
        pVM.SetScale(pNewUnit.pVisual.sVisualIndex, fScale * sCharInfo.fScale);

        if (pNewUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.dami)
        {
            pVM.SetLocalRotation(pNewUnit.pVisual.sVisualIndex, new Vector3(0f, 180f, 0f));
        }
        else {
            pVM.SetLocalRotation(pNewUnit.pVisual.sVisualIndex, new Vector3(0f, 160f, 0f));
        }

        pNewUnit.pAnimatorController = pNewUnit.pVisual.pGameObject.GetComponentInChildren<CAnimatorUser>();
        pNewUnit.GetAnimatorUser().SetUnit(pNewUnit);
        pNewUnit.InitCollision();

        pUI.SetLayer(string.Empty, 8, true, pNewUnit.pVisual.pGameObject);
        pNewUnit.pAnimatorController.pNavMeshAgent = pNewUnit.pVisual.pGameObject.GetComponentInChildren<NavMeshAgent>();
        pNewUnit.pAnimatorController.pNavMeshAgent.enabled = false;
        pNewUnit.bAnimatorLoaded = true;
        RenderPart(pUI, pNewUnit);

        CLockAnimState pLockAnimState = (CLockAnimState)pNewUnit.pVisual.pGameObject.GetComponent(typeof(CLockAnimState)) as CLockAnimState;
        if (pLockAnimState == null)
        {
            pLockAnimState = (CLockAnimState)pNewUnit.pVisual.pGameObject.AddComponent(typeof(CLockAnimState)) as CLockAnimState;
        }
        pLockAnimState.SetAnim(pNewUnit, CAnimatorController.e_State.Select);

        return pNewUnit;
    }


    public static void RenderPart(CUI pUI, CUnit pUnit)
    {
        pUI.RendererEnableUI(string.Empty, true, pUnit.pVisual.pGameObject);

        if (pUnit.pVisual.lstRenderer != null && pUnit.pVisual.lstRenderer.Count > 0)
        {
            for (int i = 0; i < pUnit.pVisual.lstRenderer.Count; ++i)
            {
                if (pUnit.pVisual.lstRenderer[i] == null)
                {
                    continue;
                }
                if (pUnit.pVisual.lstRenderer[i].name == "arrow" ||
                    (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma && pUnit.pVisual.lstRenderer[i].name == "sword") ||
                    (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.huma && pUnit.pVisual.lstRenderer[i].name == "weaponz") ||
                    (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.engi && pUnit.pVisual.lstRenderer[i].name == "sword") ||
                    (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.mystic && pUnit.pVisual.lstRenderer[i].name == "sword02") ||
                    (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.jin && pUnit.pVisual.lstRenderer[i].name == "weapon01") ||
                    (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.fekda && pUnit.pVisual.lstRenderer[i].name == "barrel02") ||
                    (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene && pUnit.pVisual.lstRenderer[i].name.Contains("Fx_charge"))
                    )
                {
                    pUI.RendererEnableUI(string.Empty, false, pUnit.pVisual.lstRenderer[i].gameObject);
                }
            }
        }

        if (pUnit.pVisual.lstParticleSystem != null && pUnit.pVisual.lstParticleSystem.Count > 0)
        {
            for (int i = 0; i < pUnit.pVisual.lstParticleSystem.Count; ++i)
            {
                if (pUnit.pVisual.lstParticleSystem[i] == null)
                {
                    continue;
                }

                if ((pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.irene && pUnit.pVisual.lstParticleSystem[i].name.Contains("Fx_charge")) ||
                    (pUnit.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.ashe && pUnit.pVisual.lstParticleSystem[i].name.Contains("violet_fire"))
                    )
                {
                    pUI.SetParticleEnableUI(string.Empty, false, pUnit.pVisual.lstParticleSystem[i].gameObject);
                }
            }
        }
    }

    public static void DeleteMakeUserUnit(CUI pUI)
    {
        CCharacterControl ctCHC = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        for (int i = 0; i < ctCHC.GetCharacterCount(); ++i)
        {
            stCharacterInfo sCharInfo = ctCHC.GetCharacterInfo(i);
            if (sCharInfo.bActive == false)
            {
                continue;
            }
            foreach (int iTemp in sCharInfo.dicSkin.Keys)
            {
                GameObject gclone = GameObject.Find(sCharInfo.dicSkin[iTemp].strModel);
                if (gclone != null)
                {
                    UnityEngine.Object.Destroy(gclone);
                }
            }
        }
    }

    private int m_iSElectMainUIPet = -1;
    public int iSelectMainUIPet
    {
        get
        {
            return m_iSElectMainUIPet;
        }
        set
        {
            m_iSElectMainUIPet = value;
        }
    }

    private int m_iSelectMainUICharacter = -1;
    public int iSelectMainUICharacter
    {
        get
        {
            return m_iSelectMainUICharacter;
        }
        set
        {
            m_iSelectMainUICharacter = value;
        }
    }

    public void AdTimeUpdate(CUI pUI, bool bForce = false)
    {
        if (!bForce && Time.time < m_fAdUpdateTime)
            return;

        m_fAdUpdateTime = Time.time + 1.0f;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int iTemp = pUserInfo.LimitAdTime();
        string strLeftHour = (iTemp / 60).ToString();
        if (strLeftHour.Length == 1)
            strLeftHour = "0" + strLeftHour;
        string strLeftMinute = (iTemp % 60).ToString();
        if (strLeftMinute.Length == 1)
            strLeftMinute = "0" + strLeftMinute;

        int iTemp2 = pUserInfo.LimitAdTime2();
		if (iTemp2 <= 0)
			iTemp2 = 0;
        iTemp2 += pUserInfo.LimitAdTime4();
        string strLeftHour2 = (iTemp2 / 60).ToString();
        if (strLeftHour2.Length == 1)
            strLeftHour2 = "0" + strLeftHour2;
        string strLeftMinute2 = (iTemp2 % 60).ToString();
        if (strLeftMinute2.Length == 1)
            strLeftMinute2 = "0" + strLeftMinute2;

        int iTemp3 = pUserInfo.LimitAdTime3();
		if (iTemp3 <= 0)
			iTemp3 = 0;
        iTemp3 += pUserInfo.LimitAdTime5();
        string strLeftHour3 = (iTemp3 / 60).ToString();
        if (strLeftHour3.Length == 1)
            strLeftHour3 = "0" + strLeftHour3;
        string strLeftMinute3 = (iTemp3 % 60).ToString();
        if (strLeftMinute3.Length == 1)
            strLeftMinute3 = "0" + strLeftMinute3;

        if(pUI.GetChildUI(CChildUI.EChildID.buyPoint) != null)
        {
            bool bGoldAdTime = iTemp2 > 0;
            pUI.ActiveUI("quick_txt_show_AD_time1", bGoldAdTime);

            if (iTemp2 > 2700)
            {
                pUI.ActiveUI("quick_AD_time_set", true);
                pUI.ActiveUI("quick_txt_1day_free", false);
            }
            else
            {
                pUI.ActiveUI("quick_AD_time_set", pUserInfo.bTodayAdsGameSpeed);
                pUI.ActiveUI("quick_txt_1day_free", !pUserInfo.bTodayAdsGameSpeed);
            }
        }
        else
        {
            pUI.ActiveUI("quick_txt_show_AD_time1", false);
            pUI.ActiveUI("quick_txt_1day_free", false);
        }

        CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        if (pUI.GetChildUI(CChildUI.EChildID.buyPoint) != null)
        {
            bool bTimeAd3 = iTemp3 > 0;

            pUI.ActiveUI("quick_txt_show_AD_time2", bTimeAd3);
            
            // 파워팩 버프중이다 3x 광고는 구매다
            bool bUltraRunning = pUserInfo.GetBoostTime(stLiveItem.e_LiveType.ultra_pack, false) > 0;
            pUI.ActiveUI("quick_txt_special_ultra2", bUltraRunning);
            if (bUltraRunning)
            {
                pUI.EditUILabelText("quick_txt_special_ultra2", pLC.GetText(32101036).Replace("[value]", pLC.GetText(32202081)));
            }

        if (iTemp3 > 10800)
        {
            pUI.ActiveUI("quick_AD3_time_set", true);
            pUI.ActiveUI("quick_txt_3x_free", false);
            if (pUI.GetUIButtonEnabled("quick_btt_buy_special2"))
                {
                    pUI.SetUIButtonEnabled("quick_btt_buy_special2", false);
                }
        }
        else
        {
            bool bSpecialGoldBuy = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(33333);
            pUI.ActiveUI("quick_AD3_time_set", bSpecialGoldBuy);
            pUI.ActiveUI("quick_txt_3x_free", !bSpecialGoldBuy);

                // “3X 광고 시청“ 버튼 클릭 시
                // (1) 재화 상향 시간이 없음 : 정상적으로 실행
                // (2) 재화 상향 시간이 있음 : 시청 불가
                if (bSpecialGoldBuy && bUltraRunning)
                {
                    if (pUI.GetUIButtonEnabled("quick_btt_buy_special2"))
                    {
                        pUI.SetUIButtonEnabled("quick_btt_buy_special2", false);
                    }
                }
                else {
                    if (!pUI.GetUIButtonEnabled("quick_btt_buy_special2"))
                    {
                        pUI.SetUIButtonEnabled("quick_btt_buy_special2", true);
                    }
                }
            }
        }
        else
        {
            pUI.ActiveUI("quick_txt_show_AD_time2", false);
        }

        if (pUI.GetChildUI(CChildUI.EChildID.buyGold) != null)
        {
            pUI.ActiveUI("quick_txt_show_AD_time7", (pUserInfo.LimitAdTime() > 0));
        }
        else
        {
            pUI.ActiveUI("quick_txt_show_AD_time7", false);
        }

        if (pUI.GetChildUI(CChildUI.EChildID.buyCash) != null)
        {
            pUI.ActiveUI("quick_txt_show_AD_time3", (pUserInfo.LimitAdTime() > 0));
        }
        else
        {
            pUI.ActiveUI("quick_txt_show_AD_time3", false);
        }

        if (pUI.GetChildUI(CChildUI.EChildID.offline) != null)
        {
            pUI.ActiveUI("txt_off_line_time_offline", (pUserInfo.LimitAdTime() > 0));
        }
        else
        {
            pUI.ActiveUI("txt_off_line_time_offline", false);
        }

        if (iTemp2 > 0)
        {
            pUI.EditUILabelText("quick_txt_show_AD_time1", pUI.SbString(strLeftHour2, ":", strLeftMinute2));
        }

        if (iTemp3 > 0)
        {
            pUI.EditUILabelText("quick_txt_show_AD_time2", pUI.SbString(strLeftHour3, ":", strLeftMinute3));
        }

        if (iTemp2 > 2700)
        {
            if (pUI.GetUIButtonEnabled("quick_btt_buy_special1"))
            {
                pUI.SetUIButtonEnabled("quick_btt_buy_special1", false);
            }
            pUI.EditUILabelText("quick_txt_special_image1_count", pUI.SbString("(0/", 4, pLC.GetText(10010741), ")"));
        }
        else
        {
            if (!pUI.GetUIButtonEnabled("quick_btt_buy_special1"))
            {
                pUI.SetUIButtonEnabled("quick_btt_buy_special1", true);
            }
            int iBuySpeedDone = 4 - (iTemp2 - 1) / 900 - 1;

            if (iTemp2 == 0)
            {
                ++iBuySpeedDone;
            }

            pUI.EditUILabelText("quick_txt_special_image1_count", pUI.SbString("(", iBuySpeedDone, "/", 4, pLC.GetText(10010741), ")"));
        }

        if (iTemp3 > 10800)
        {
            if (pUI.GetUIButtonEnabled("quick_btt_buy_special2"))
            {
                pUI.SetUIButtonEnabled("quick_btt_buy_special2", false);
            }
            pUI.EditUILabelText("quick_txt_special_image2_count", pUI.SbString("(0/", 4, pLC.GetText(10010741), ")"));
        }
        else
        {
            bool bSpecialGoldBuy = pUserInfo.dicBuyPackageOnlyOneItem.ContainsKey(33333);
            if (bSpecialGoldBuy && pUserInfo.GetBoostTime(stLiveItem.e_LiveType.ultra_pack, false) > 0)
            {
                if (pUI.GetUIButtonEnabled("quick_btt_buy_special2"))
                {
                    pUI.SetUIButtonEnabled("quick_btt_buy_special2", false);
                }
            }
            else
            {
                if (!pUI.GetUIButtonEnabled("quick_btt_buy_special2"))
                {
                    pUI.SetUIButtonEnabled("quick_btt_buy_special2", true);
                }
            }

            int iBuySpeedDone = 4 - (iTemp3 - 1) / 3600 - 1;

            if (iTemp3 == 0)
            {
                ++iBuySpeedDone;
            }

            pUI.EditUILabelText("quick_txt_special_image2_count", pUI.SbString("(", iBuySpeedDone, "/", 4, pLC.GetText(10010741), ")"));
        }

        if (iTemp > 0)
        {
            pUI.EditUILabelText("quick_txt_show_AD_time7", pUI.SbString(strLeftHour, ":", strLeftMinute));
            pUI.EditUILabelText("quick_txt_show_AD_time3", pUI.SbString(strLeftHour, ":", strLeftMinute));
            pUI.EditUILabelText("txt_off_line_time_offline", pUI.SbString(strLeftHour, ":", strLeftMinute));
            if (pUI.GetUIButtonEnabled("quick_btt_buy_special7"))
                pUI.SetUIButtonEnabled("quick_btt_buy_special7", false);
            if (pUI.GetUIButtonEnabled("quick_btt_buy_special3"))
                pUI.SetUIButtonEnabled("quick_btt_buy_special3", false);
            if (pUI.GetUIButtonEnabled("Btt_get_X2_offline"))
                pUI.SetUIButtonEnabled("Btt_get_X2_offline", false);
        }
        else
        {
            if (!pUI.GetUIButtonEnabled("quick_btt_buy_special7"))
                pUI.SetUIButtonEnabled("quick_btt_buy_special7", true);
            if (!pUI.GetUIButtonEnabled("quick_btt_buy_special3"))
                pUI.SetUIButtonEnabled("quick_btt_buy_special3", true);
            if (!pUI.GetUIButtonEnabled("Btt_get_X2_offline"))
                pUI.SetUIButtonEnabled("Btt_get_X2_offline", true);
        }
        COptionControl ctOption = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL); 
        bool bShowMark = (ctOption.bSortAdsAlarm && pUserInfo.LimitAdTime() <= 0);
        if (pUI.GetParentActiveUI("new_mark_buy_point_gold"))
       	{
            pUI.ActiveUI("new_mark_buy_point_gold", bShowMark);
        }

        if (pUI.GetParentActiveUI("new_mark_buy_point_ruby"))
        {
            pUI.ActiveUI("new_mark_buy_point_ruby", bShowMark);
        }

        bShowMark = (ctOption.bSortAdsSpeed && pUserInfo.LimitAdTime4() <= 2700);
        if (pUI.GetParentActiveUI("new_mark_buy_point_action"))
        {
            pUI.ActiveUI("new_mark_buy_point_action", bShowMark);
        }
    }

    private float m_fUseItemUpdateTime = 0f;
    public void UseItemUpdate(CUI pUI, bool bInGame = false)
    {
        if (Time.unscaledTime < m_fUseItemUpdateTime)
            return;

        m_fUseItemUpdateTime = Time.unscaledTime + 1.0f;



        if (CSingleton<CClient>.Instance.pUser == null)
            return;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        if (pUserInfo == null)
        {
            return;
        }

        bool bLiveItem = pUserInfo.IsLiveItem(bInGame);
        int iInGameItemCount = pUserInfo.LiveItemCount(bInGame);

        if (iInGameItemCount == 0)
        {
            if (pUI.GetUI("use_item_panel(Clone)") != null)
            {
                pUI.RemoveDynamicUI("use_item_panel(Clone)",true);
                // 팝업 UI삭제한다
                if (pUI.GetPopupUI("popup_liveitem_ex(Clone)") != null)
                {
                    pUI.RemovePopupUI("popup_liveitem_ex(Clone)", true);
                }
            }

            return;
        }

        if (pUI.GetUI("use_item_panel(Clone)") == null)
        {
            GameObject pcloneEquipUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/use_item_panel"));
            pUI.AddDynamicUI(pcloneEquipUI.transform, "Anchor", string.Empty);
        }

        CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        m_bGuildLiveItemNormal = false;
        m_bGuildLiveItemDungeon = false;
        m_bGuildLiveItemHellGate = false;

        for (int i = 0; i < pUserInfo.lstLiveItem.Count; ++i)
        {
            if (pUserInfo.lstLiveItem[i].iSecond >= 0)
            {
                if (pUserInfo.lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.guild_skill_normal)
                {
                    m_bGuildLiveItemNormal = true;
                }
                else if (pUserInfo.lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.guild_skill_dungeon)
                {
                    m_bGuildLiveItemDungeon = true;
                }
                else if (pUserInfo.lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.guild_skill_hellgate)
                {
                    m_bGuildLiveItemHellGate = true;
                }
            }
        }

        int iCount = 0;

        for (byte i = 0; i < 8; ++i)
        {
            if (pUserInfo.lstLiveItem.Count > i && pUserInfo.lstLiveItem[i].iSecond >= 0)
            {

				if (m_bGuildLiveItemNormal && pUserInfo.lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.guild_skill_normal_user)
				{
					continue;
				}
				else if (m_bGuildLiveItemDungeon && pUserInfo.lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.guild_skill_dungeon_user)
				{
					continue;
				}
				else if (m_bGuildLiveItemHellGate && pUserInfo.lstLiveItem[i].eLiveType == stLiveItem.e_LiveType.guild_skill_hellgate_user)
				{
					continue;
				}
				
                if (!pUI.GetActiveUI(pUI.SbString("use_item_set", (iCount + 1))))
                {
                    pUI.ActiveUI(pUI.SbString("use_item_set", (iCount + 1)), true);
                }

                string strTime = string.Empty;

                if (pUserInfo.lstLiveItem[i].iSecond > 86400)
                {
                    strTime = pUI.SbString(Mathf.FloorToInt((float)(pUserInfo.lstLiveItem[i].iSecond / 86400)), "D");
                }
                else if (pUserInfo.lstLiveItem[i].iSecond > 18000) // 300*60 5시간 부터는
                {
                    strTime = pUI.SbString(Mathf.FloorToInt((float)(pUserInfo.lstLiveItem[i].iSecond / 3600)), "H");
                }
                else if (pUserInfo.lstLiveItem[i].iSecond > 60)
                {
                    strTime = pUI.SbString(Mathf.FloorToInt((float)(pUserInfo.lstLiveItem[i].iSecond / 60)), "M");
                }
                else
                {
                    strTime = pUI.SbString(Mathf.FloorToInt((float)(pUserInfo.lstLiveItem[i].iSecond)), "S");
                }

                pUI.EditUILabelText(pUI.SbString("use_item_time", (iCount + 1)), strTime);

                string strIcon = pUserInfo.lstLiveItem[i].strIcon;
                switch (pUserInfo.lstLiveItem[i].eLiveType)
                {
                    case stLiveItem.e_LiveType.goldup:
                        strIcon = "Gold_image";
                        break;
                    case stLiveItem.e_LiveType.dropup:
                        strIcon = "gacha_box_high";
                        break;
                    case stLiveItem.e_LiveType.arenaup:
                        strIcon = "material_image300";
                        break;
                    case stLiveItem.e_LiveType.tearsup:
                        strIcon = "material_image103";
                        break;
                    case stLiveItem.e_LiveType.chaosup:
                        strIcon = "material_image00";
                        break;
                    case stLiveItem.e_LiveType.potion_damageup:
                        strIcon = pUserInfo.lstLiveItem[i].strIcon;
                        break;
                    case stLiveItem.e_LiveType.guild_skill_normal_user:
                    case stLiveItem.e_LiveType.guild_skill_normal:
                        strIcon = "buff_adventure";
                        break;
                    case stLiveItem.e_LiveType.guild_skill_dungeon_user:
                    case stLiveItem.e_LiveType.guild_skill_dungeon:
                        strIcon = "fight001";
                        break;
                    case stLiveItem.e_LiveType.guild_skill_hellgate_user:
                    case stLiveItem.e_LiveType.guild_skill_hellgate:
                        strIcon = "buff_hellgate";
                        break;
                }

                pUI.EditUISprite(pUI.SbString("use_item_icon", (iCount + 1)), strIcon);

                pUI.EditButtonLinkScript(pUI.SbString("use_item_set", (iCount + 1)), pUI, UIButtonMessage.Trigger.OnPress);
                pUI.EditButtonLinkFunction(pUI.SbString("use_item_set", (iCount + 1)), "EH_btn_press_liveitem", UIButtonMessage.Trigger.OnPress);
                pUI.SetUIData(pUI.SbString("use_item_set", (iCount + 1)), pUserInfo.lstLiveItem[i], UIButtonMessage.Trigger.OnPress);

                pUI.EditButtonLinkScript(pUI.SbString("use_item_set", (iCount + 1)), pUI, UIButtonMessage.Trigger.OnRelease);
                pUI.EditButtonLinkFunction(pUI.SbString("use_item_set", (iCount + 1)), "EH_btn_release_liveitem", UIButtonMessage.Trigger.OnRelease);

                ++iCount;
            }
        }

        for (byte i = (byte)iCount; i < 8; ++i)
        {
            if (pUI.GetActiveUI(pUI.SbString("use_item_set", (i + 1))))
            {
                pUI.ActiveUI(pUI.SbString("use_item_set", (i + 1)), false);
            }
        }
    }
    public void ClearBuyPackageDayItemKeyBackup()
    {
        m_lstBuyPackageDayItemKeyBackup.Clear();
    }

    private float m_fTimeItemUpdateTime = 0f;
    public void TimeItemUpdate(CUI pUI, bool bForce = true)
    {
        if (!bForce && Time.unscaledTime < m_fTimeItemUpdateTime)
            return;

        m_fTimeItemUpdateTime = Time.unscaledTime + 1.0f;



        if (CSingleton<CClient>.Instance.pUser == null)
            return;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        if (pUserInfo == null)
        {
            return;
        }

        m_lstBuyPackageDayItemKey.Clear();
        m_lstBuyPackageDayItemValue.Clear();
        bool abool = false;
        if (pUserInfo.dicBuyPackageDayItem.ContainsKey(802)
            && pUserInfo.dicBuyPackageDayItem.ContainsKey(803))
        {
            abool = true;
        }


        foreach (int IKey in pUserInfo.dicBuyPackageDayItem.Keys)
        {
            if (IKey == 809)
            {
                continue;
            }

            if (IKey == 802 && abool == true)
                continue;
            m_lstBuyPackageDayItemKey.Add(IKey);
            m_lstBuyPackageDayItemValue.Add(pUserInfo.dicBuyPackageDayItem[IKey]);
        }
        int iCheckResult = m_lstBuyPackageDayItemKey.Count;

        if (iCheckResult == 0)
        {
            if (pUI.GetUI("use_time_item_panel(Clone)") != null)
            {
                pUI.RemoveDynamicUI("use_time_item_panel(Clone)", true);
                // 팝업 UI삭제한다
                if (pUI.GetPopupUI("popup_inven_item_info(Clone)") != null)
                {
                    pUI.RemovePopupUI("popup_inven_item_info(Clone)", true);
                }
            }

            return;
        }

        if (pUI.GetUI("use_time_item_panel(Clone)") == null)
        {
            GameObject pcloneEquipUI = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/use_time_item_panel"));
            pUI.AddDynamicUI(pcloneEquipUI.transform, "Anchor", string.Empty);
            pUI.EditButtonLinkScript("time_item_arrow", pUI, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction("time_item_arrow", "EH_btn_TimeItemArrow", UIButtonMessage.Trigger.OnClick);
        }

        if (CSingleton<CGlobalUI>.Instance.bTimeItemArrow == false)
        {
            CDefine.v2Temp = pUI.GetUIWidgetSize("time_item_back");
            CDefine.v2Temp.x = 48f;
            pUI.SetUIWidgetSize("time_item_back", CDefine.v2Temp);
            CDefine.v3Temp3 = pUI.GetLocalPosition("time_item_arrow");
            CDefine.v3Temp3.x = -360f;
            pUI.SetLocalPosition("time_item_arrow", CDefine.v3Temp3);

            for (byte i = 0; i < 10; ++i)
            {
                if (pUI.GetActiveUI(pUI.SbString("time_item_set", (i + 1))))
                {
                    pUI.ActiveUI(pUI.SbString("time_item_set", (i + 1)), false);
                }
            }
            return;
        }

        bool bChangeItem = false;
        if (m_lstBuyPackageDayItemKeyBackup.Count != m_lstBuyPackageDayItemKey.Count)
        {
            bChangeItem = true;
        }
        else
        {
            for (int i = 0; i < m_lstBuyPackageDayItemKeyBackup.Count; ++i)
            {
                if (m_lstBuyPackageDayItemKeyBackup[i] != m_lstBuyPackageDayItemKey[i])
                {
                    bChangeItem = true;
                    break;
                }
            }
        }
        m_lstBuyPackageDayItemKeyBackup.Clear();
        m_lstBuyPackageDayItemKeyBackup.AddRange(m_lstBuyPackageDayItemKey.ToArray());

        DateTime pNowTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        int iCount = 0;
        for (byte i = 0; i < 10; ++i)
        {
            if (m_lstBuyPackageDayItemKey.Count > i)
            {
                if (!pUI.GetActiveUI(pUI.SbString("time_item_set", (iCount + 1))))
                {
                    pUI.ActiveUI(pUI.SbString("time_item_set", (iCount + 1)), true);
                }

                DateTime pEndTime = pNowTime;
                try
                {
                    pEndTime = DateTime.ParseExact(m_lstBuyPackageDayItemValue[i].ToString(), "yyyyMMddHHmmss", null);
                }
                catch
                {

                }

                TimeSpan pTime = pEndTime - pNowTime;

                string strTime = string.Empty;
                if (m_lstBuyPackageDayItemKey[i] == 807)
                {
                    strTime = pUI.InsertComma(m_lstBuyPackageDayItemValue[i].ToString());
                }
                else if (CDefine.ToRoundDown(pTime.TotalDays) > 0)
                {
                    strTime = pUI.SbString(CDefine.ToRoundDown(pTime.TotalDays), "D");
                }
                else if (CDefine.ToRoundDown(pTime.TotalHours) > 0)
                {
                    strTime = pUI.SbString(CDefine.ToRoundDown(pTime.TotalHours), "H");
                }
                else if (CDefine.ToRoundDown(pTime.TotalMinutes) > 0)
                {
                    strTime = pUI.SbString(CDefine.ToRoundDown(pTime.TotalMinutes), "M");
                }
                else if (CDefine.ToRoundDown(pTime.TotalSeconds) > 0)
                {
                    strTime = pUI.SbString(CDefine.ToRoundDown(pTime.TotalSeconds), "S");
                }
                else {
                    strTime = "0S";
                }

                pUI.EditUILabelText(pUI.SbString("time_item_time", (iCount + 1)), strTime);


                string strSlotName = "time" + (iCount + 1);
                if (pUI.GetUI(pUI.SbString("pack_mix(Clone)", strSlotName)) == null)
                {
                    GameObject pItem = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/pack_mix"));
                    pUI.AddDynamicUI(pItem.transform, pUI.SbString("time_item_set", (iCount + 1)), strSlotName);
                    pUI.EditScale(pUI.SbString("pack_mix(Clone)", strSlotName), 0.5f);
                    pUI.ActiveUI(pUI.SbString("reward_count", strSlotName), false);
                }

                if (bChangeItem)
                {
                    pUI.ActiveUI(pUI.SbString("pack_mix(Clone)", strSlotName), false, true);
                    pUI.ActiveUI(pUI.SbString("pack_set_", (m_lstBuyPackageDayItemKey[i] + 439200), strSlotName), true, true);
                    pUI.EditButtonLinkScript(pUI.SbString("time_item_set", (iCount + 1)), pUI, UIButtonMessage.Trigger.OnPress);
                    pUI.EditButtonLinkFunction(pUI.SbString("time_item_set", (iCount + 1)), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                    pUI.SetUIData(pUI.SbString("time_item_set", (iCount + 1)), m_lstBuyPackageDayItemKey[i] + 439200, UIButtonMessage.Trigger.OnPress);
                    pUI.EditButtonLinkScript(pUI.SbString("time_item_set", (iCount + 1)), pUI, UIButtonMessage.Trigger.OnRelease);
                    pUI.EditButtonLinkFunction(pUI.SbString("time_item_set", (iCount + 1)), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                    pUI.SetUIData(pUI.SbString("time_item_set", (iCount + 1)), m_lstBuyPackageDayItemKey[i] + 439200, UIButtonMessage.Trigger.OnRelease);
                    pUI.SetUIData3(pUI.SbString("time_item_set", (iCount + 1)), 30, UIButtonMessage.Trigger.OnPress);
                }


                ++iCount;
            }
            else
            {
                if (pUI.GetActiveUI(pUI.SbString("time_item_set", (i + 1))))
                {
                    pUI.ActiveUI(pUI.SbString("time_item_set", (i + 1)), false);
                }
            }
        }

        CDefine.v2Temp = pUI.GetUIWidgetSize("time_item_back");
        CDefine.v2Temp.x = 48f + 40 * iCount;
        pUI.SetUIWidgetSize("time_item_back", CDefine.v2Temp);
        CDefine.v3Temp3 = pUI.GetLocalPosition("time_item_arrow");
        CDefine.v3Temp3.x = -360f + 40 * iCount;
        pUI.SetLocalPosition("time_item_arrow", CDefine.v3Temp3);
    }

    public string strPrevScene
    {
        get
        {
            return m_strPrevScene;
        }
        set
        {
            m_strPrevScene = value;
        }
    }

    private int m_iSelectMap = 0;
    public int iSelectMap
    {
        get
        {
            return m_iSelectMap;
        }
        set
        {
            m_iSelectMap = value;
        }
    }

    private bool m_bCloudAutoSave = false;
    public bool bCloudAutoSave
    {
        get
        {
            return m_bCloudAutoSave;
        }
        set
        {
            m_bCloudAutoSave = value;
        }
    }

    public int m_iNewRaidMonsterIndex = 0;
	public BigInteger m_biNewRaidMonsterRestHP = 0;

    private int m_iGuildRelicExpCount = CDefine.ANTI_CHEAT_I;
    public int iGuildRelicExpCount
    {
        get
        {
            return (m_iGuildRelicExpCount - CDefine.ANTI_CHEAT_I);
        }
        set
        {
            m_iGuildRelicExpCount = CDefine.ANTI_CHEAT_I + value;
        }
    }

    public string strLoadingBG = string.Empty;
    public string strLoadingText = string.Empty;

    public string m_strThisScene = string.Empty;
    public string m_strGoSubMenu = string.Empty;

    private int m_iSelectRound = 0;

	public int iSelectRound
    {
        get
        {
            return m_iSelectRound;
        }
        set
        {
            m_iSelectRound = value;
        }
    }

    

    Dictionary<int, int> m_dicHuntMonster = new Dictionary<int, int>();
    public Dictionary<int, int> dicHuntMonster
    {
        get
        {
            return m_dicHuntMonster;
        }
    }
    public int iReserveReturn = 0;
    public bool b2xReturn = false;
    public int iReturnStageGo = 0;
    public int iStage2GoPercent = 0;
    public int iStageMultiGoPercent = 0;
    public int iSkillStage2GoPercent = 0;

    public float fshop_package_30day_set_panelX = 117f;
    public float fselect_guild_raid_boss_PanelX = -3f;
    public float fguild_shop_set_panelX = 91f;
    public float fselect_guild_skill_PanelX = 0f;
    public float fselect_murai_tab_PanelY = 0f;

    public bool m_bStartMovieAd = false;
    public DateTime m_dtStartMovieAd = DateTime.Now;

    public float fselect_fury_start_stageY = -49f;
    public float fselect_azit_lv_limitY = -49f;
    public float fselect_hunter_lv_limitY = -49f;

    public float fselect_team_stage1Y = -22f;
    public float fselect_team_stage2Y = -22f;
    public float fselect_team_stage3Y = -22f;

    // 채팅창 off기능 추가
    public bool bChatWindowOpen = true;

    public e_chatTab eChatTab = e_chatTab.guild;

    public bool bGuildSkillHelpTween = false;
    public int iGuildSkillContributeLevel = 0;
    public int iGuildSkillSpiritLevel = 0;

    public bool bFriendInfo = false;
    public bool bGuildInfo = false;

    public int iSelectGuildSkillHelp = 1;


    public e_CollectionTab eCollectionTab = e_CollectionTab.artifact;
    public e_GuildTab eGuildTab = e_GuildTab.recommend;
    public e_EquipUpgradeTab eEquipUpgradeTab = e_EquipUpgradeTab.upgrade;
    public e_EventTab eEventTab = e_EventTab.holiday;
    public e_ShopTab eShopTab = e_ShopTab.package;
    public e_GuildShopTab eGuildShopTab = e_GuildShopTab.mago_marble;
    public e_Strategy eStrategy = e_Strategy.autofury;
    public e_BuyTab eBuyTab = e_BuyTab.cash;
    public e_TeamTab eTeamTab = e_TeamTab.teamInfo;

    public e_GuildSkillHelpTab eGuildSkillHelpTab = e_GuildSkillHelpTab.help;

    public e_FriendTab eFriendTab = e_FriendTab.list;
    public e_GuildCoopRewardTab eGuildCoopRewardTab = e_GuildCoopRewardTab.play;
    public int SHOP_PACKAGE_ITEM_ULTRA_2 = 775;
    public int SHOP_PACKAGE_ITEM_SUPER_2 = 774;
    public bool bFriendFirstRecommendRefresh = false;
    public float fFriendRecommendRefreshTime = 0f;
    public bool bGuildFirstRecommendRefresh = false;
    public float fGuildRecommendRefreshTime = 0f;

    public int iSelectComic = 0;

    public long lSummonMonSeq = 0;
    public long lHunterFriendUserSeq = 0;
    public byte useWarcount = 0;
    public byte btSelectGuildTeamSlot = 0;
    public bool bDissconnectionApp = false;


    public float fLocalPlayTime = 0f;
    public Double dPlayTime = 0;
    public Double dGameTime = 0;

    public bool bTitleInitPlugin = false;
    public bool bKitkat_ArtRuntime = false;

    public int iGameLoadingCount = 0;
    public CChildCharacterUI.e_SkillMenu eSkillMenu = CChildCharacterUI.e_SkillMenu.main;
    public CChildCharacterUI.e_SkillMenu eAzitSkillMenu = CChildCharacterUI.e_SkillMenu.main;

    public bool bOnAlarmGoogle = false;
    public bool bOnAlarmAchieve = false;
    public bool bOnAlarmLeaderBoard = false;

    public bool bFirstLoginGoogle = false;

    public byte m_btNowSelectTeam = 0;

    public cTeamInfo pPVPTeamInfo = new cTeamInfo();

    public List<string> lstAlarmMessage = new List<string>();

    public int iSpecialAlarmKey = 0;
    public Dictionary<int, bool> dicSpecialAlarm = new Dictionary<int, bool>();

    public bool bBillingThird = false;

    public float fselect_worldcup_PanelX = 0f;

    public string TDP_URL = "http://m.portal.example/billing/purchase/item";
    public string FINISH_URL = "http://m.portal.example";

    public int iOpeningBGM = 1;

    public float orthographicSize = 2.5f;

    public string strInternalIP = string.Empty;
    public string strExternalIP = string.Empty;

    public bool bLowFPSLoading = false;

    public string m_strDeviceID = SystemInfo.deviceUniqueIdentifier;
	public int m_iNewRaidVersion = 1;
    public bool m_bLoggerInfo = false;
    public int m_iLoggerResultCode = 0;
    public int iLoadingCode = 0;  //로딩화면(0:Tip 화면 /1:Bleed 화면/ 2:타이틀 꺼져있고 로고 뿌려짐 )

    public float fLoadingStartTime = 0f;

    //OTHERS NICK
    public string strOtherNickStart = string.Empty;
    public string strOtherNickResult = string.Empty;

    long m_lLogger = CDefine.ANTI_CHEAT_L;
    public long lLogger
    {
        get
        {
            return (m_lLogger - CDefine.ANTI_CHEAT_L);
        }
        set
        {
            m_lLogger = CDefine.ANTI_CHEAT_L + value;
        }
    }

    public bool bPackageAdsToday = false;
    public Dictionary<int, int> dicPackageAdsDayKey = new Dictionary<int, int>();

    public int m_iSelectShopCostume = 0; //안드로이드 viewpos
    public int m_iSortSlotShopCostume = -1;

    public stCharacterInfo.e_Gender m_eSortGenderShopHero;
    public stCardInfo.e_TankDeal m_eSortTankDealShopHero;
    public int m_iSelectShopHero = 0;

    public bool bTimeItemArrow = true;

    /// <summary>The one CGlobalUI (same object as CSingleton&lt;CGlobalUI&gt;.Instance).</summary>
    public static CGlobalUI Instance
    {
        get { return CSingleton<CGlobalUI>.Instance; }
    }

    /// <summary>One slot of the character screen's pet/character slot list.</summary>
    public struct SPET_SLOT
    {
        public GameObject goSlot;
        public int iIndex;
        public bool btSortByActive;
        public bool btSortByDistance;
    }

    /// <summary>The slot lists of the character screen, per character shown.</summary>
    public Dictionary<int, List<SPET_SLOT>> DicCharSlot = new Dictionary<int, List<SPET_SLOT>>();

    /// <summary>
    /// Lays the slots of the list that has iCount slots under strParent, one every fGap from position
    /// iStart down, and shows the strButton mark of the slot whose index is iSelect.
    /// </summary>
    public void ResetReposition(CUI pUI, string strParent, int iStart, int iCount, float fGap, GameObject goParent, string strButton, int iSelect)
    {
        Component pParent = pUI.GetUI(strParent);
        Transform pParentTransform = goParent != null ? goParent.transform : (pParent != null ? pParent.transform : null);
        foreach (List<SPET_SLOT> lstSlot in DicCharSlot.Values)
        {
            if (lstSlot.Count != iCount)
                continue;
            for (int i = 0; i < lstSlot.Count; i++)
            {
                if (lstSlot[i].goSlot == null)
                    continue;
                if (pParentTransform != null)
                    lstSlot[i].goSlot.transform.parent = pParentTransform;
                lstSlot[i].goSlot.transform.localPosition = new Vector3(0f, -(iStart + i) * fGap, 0f);
                Transform pMark = lstSlot[i].goSlot.transform.Find(strButton);
                if (pMark != null)
                    pMark.gameObject.SetActive(lstSlot[i].iIndex == iSelect);
            }
        }
    }
}

/*
 * Turns a defeated unit's random drop table into delayed drop-item triggers and announces
 * collected item counts as localized system messages. SetDropItem asks the item control for the
 * drops, rewrites some entries by map or unit index, works out a gold amount and hands each drop
 * to CreateDropItem, which queues a trigger with the trigger manager rather than spawning anything
 * directly. The spawned CDropItem objects are tracked through AddDropItem and RemoveDropItem in a
 * list owned by this manager. Init must run before drops are created so the player model object
 * can be passed to each trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using ScottGarland;
using System;

public class CItemManager : CManager
{
    /// <summary>
    /// Live drop items registered from outside through AddDropItem; destroyed and emptied by
    /// OnDestroy, after which it is null and the add, remove and clear methods must not be called.
    /// </summary>
    private List<CDropItem> m_lstDropItem;
    /// <summary>
    /// Looked up by name in Init and passed unchanged into every drop trigger; stays null if Init
    /// has not run or no object has that name.
    /// </summary>
    private GameObject m_goModelPlayer;

    /// <summary>
    /// The list is created here, so AddDropItem works even before Init.
    /// </summary>
    public CItemManager(EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime) { m_lstDropItem = new List<CDropItem>(); }
    public override void OnDestroy()
    {
        ClearAllDropItem();
        m_lstDropItem = null;
    }

    /// <summary>
    /// Unlike ClearDropItem, this destroys each item, then empties the list.
    /// </summary>
    void ClearAllDropItem()
    {
        for (int i = 0; i < m_lstDropItem.Count; i++)
        {
            m_lstDropItem[i].OnDestroy(); m_lstDropItem[i] = null;
        }
        m_lstDropItem.Clear();
    }

    public override void Init()
    {
        m_goModelPlayer = GameObject.Find("ModelPlayer");
    }

    /// <summary>
    /// Waits one frame, then reports completion to the game main manager so its load count
    /// advances.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        yield return null;
        CGameMain pGameMain = (CGameMain)Manager(EManagerID.MI_GAME_MAIN);
        pGameMain.AddManagerLoadComplete();
    }

    public override void Update()
    {
        if (CSingleton<CState>.Instance.EventState == CSingleton<CState>.Instance.NextEventState)
        {
        }

    }

    /// <summary>
    /// Same as the full overload with a starting gold amount of zero and no random count.
    /// </summary>
    public void SetDropItem(CUnit pOther, CUnit pAttack, stDropItem.e_DropCondition eCondition)
    {
        SetDropItem(pOther, pAttack, eCondition, 0);
    }

    /// <summary>
    /// For each drop in the rolled list: entries of type none are skipped, then map and unit checks
    /// may replace the entry and set the gold. Then exactly one of three paths runs: a pit drop
    /// spawns a monster, a goblin (card index 1) becomes a scattered gold pickup, and anything else
    /// drops at the defeated unit's position.
    /// </summary>
    public void SetDropItem(CUnit pOther, CUnit pAttack, stDropItem.e_DropCondition eCondition, BigInteger  iGetGold, bool bRandCount=false)
    {
        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        // Rolled from the defeated unit's card index, grade and the drop condition; the list is
        // edited in place below.
        List<stDropItem> lstDropItem = pItemControl.GetRandDropItems(pOther.sCardInfo.iIndex, (byte)pOther.sCardInfo.eGrade, eCondition);
        CMapManager pMapManager = (CMapManager)Manager(EManagerID.MI_MAP_MANAGER);

        for (int i = 0; i < lstDropItem.Count; i++)
        {
            if (lstDropItem[i].eType == stDropItem.e_ItemType.none)
                continue;
            
            if (pMapManager.sMapInfo.iIndex == 100) // 강화의 탑 아이템은 무조건 강화석
            {
                lstDropItem[i] = pItemControl.GetTypeItem(stDropItem.e_ItemType.upgrade);
            }

            if (pOther.sCardInfo.iIndex == 200002) // 적보석 보석상자 // 적보석은 강제로 설정
            {
                lstDropItem[i] = pItemControl.GetTypeItem(stDropItem.e_ItemType.ruby);
                if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.normal)//일반맵끝
                {
                    iGetGold = 50;
                }
                else if (pMapManager.sMapInfo.eType == stMapInfo.e_Type.hard)//하드맵 끝
                {
                    iGetGold = 80;
                }

                bool bBuff = pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.boxrubyup, pAttack.pUser.pUserInfo);
                if (bBuff)
                {
                    // The team buff value is rounded with CDefine.ToHalfAdjust to zero digits and
                    // added as a flat amount on top of 50 or 80.
                    int iValue = (int)CDefine.ToHalfAdjust(pAdvanceControl.GetBuffValueTeam(stTeamBuff.e_TypeBuff.boxrubyup, pAttack.iCharacterIndex, pAttack.pUser.pUserInfo), 0);
                    iGetGold += iValue;
                }
            }
            if (lstDropItem[i].eType == stDropItem.e_ItemType.pit)
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(EManagerID.MI_UNIT_MANAGER);
                // Spawns unit 200003 at the defeated unit's world position, reusing its regen
                // index; no drop item is queued for this entry.
                pUnitManager.CreateMonster(0, 0, 200003, pOther.pMonsterInfo.strRegenIndex, pOther.pVisual.pTransform.position);
            }
            else if (pOther.sCardInfo.iIndex == 1)//고블린일 떄는 픽업으로 대체 돌려줄떄
            {
                // With one pickup, the split below leaves the gold unchanged and the spread loop
                // runs once.
                int iCreateCount = 1;
                // Four short offsets, one along each of +x, +z, -x and -z, each between 0.1 and
                // 0.3; one is picked at random per pickup.
                var vecValue = new List<Vector3>();
                vecValue.Add(new Vector3(UnityEngine.Random.Range(0.1f, 0.3f), 0, 0));
                vecValue.Add(new Vector3(0, 0, UnityEngine.Random.Range(0.1f, 0.3f)));
                vecValue.Add(new Vector3(-UnityEngine.Random.Range(0.1f, 0.3f), 0, 0));
                vecValue.Add(new Vector3(0, 0, -UnityEngine.Random.Range(0.1f, 0.3f)));

                // One-time grant: only when the flag is still unset, the return count is zero and
                // the stage is 20; setting the flag stops it happening again.
                if (!pUser.bGetGoblin && pUser.iReturnCount==0 &&  pMapManager.GetStage() == 20)
                {
                    pUser.bGetGoblin = true;
                    lstDropItem[i] = pItemControl.GetDropItemIndex(300011);
                }


                // For a ruby entry fRecoverHp is used directly as the amount; otherwise it
                // multiplies the stage gold.
                if (lstDropItem[i].eType==stDropItem.e_ItemType.ruby)
                {
                    iGetGold = (int)lstDropItem[i].fRecoverHp;
                }
                else
                {
                    iGetGold = pMapManager.GetStageGold(pAttack, pOther.sCardInfo) * (int)lstDropItem[i].fRecoverHp;

                    bool bBuff = pAdvanceControl.CheckTypeBuff(stTeamBuff.e_TypeBuff.goblingoldup, pAttack.pUser.pUserInfo);
                    if (bBuff)
                    {
                        float fValue = pAdvanceControl.GetBuffValue(stTeamBuff.e_TypeBuff.goblingoldup, pAttack.pUser.pUserInfo);
                        // The buff becomes an integer percentage applied as multiply then divide
                        // by 100; if the rounded value is 125, a gold amount of 1000 becomes 1250.
                        iGetGold = iGetGold * (int)CDefine.ToHalfAdjust(fValue * 100, 0) / 100;
                    }
                }

                iGetGold = iGetGold / iCreateCount;
                for (int j = 0; j < iCreateCount; j++)
                {
                    // Spreads the gold by up to 10% either way: for 1000, min is 900 and max is
                    // 1100; Random.Range(0, 1001) gives 0 to 1000, so a roll of 500 yields 900 +
                    // 200 * 500 / 1000 = 1000.
                    BigInteger iMax = iGetGold + iGetGold / 10;
                    BigInteger iMin = iGetGold - iGetGold / 10;
                    iGetGold = iMin + ((iMax - iMin) * UnityEngine.Random.Range(0, 1001) / 1000);

                    // Each further pickup is delayed by another 0.1 s and moves toward the
                    // attacker's position.
                    CreateDropItem(j * 0.1f, pOther.iIndex, vecValue[UnityEngine.Random.Range(0, vecValue.Count)], pAttack.pVisual.pTransform.position, lstDropItem[i], iGetGold);
                }
            }
            else
            {
                // The first drop sits exactly at the unit's local position; later drops are
                // jittered up to 1 unit on x and z so they do not overlap.
                Vector3 vec = pOther.pVisual.pTransform.localPosition;
                if (i > 0)
                {
                    vec.x = UnityEngine.Random.Range(vec.x - 1.0f, vec.x + 1.0f);
                    vec.z = UnityEngine.Random.Range(vec.z - 1.0f, vec.z + 1.0f);
                }
                CreateDropItem(0, 0, vec, pAttack.pVisual.pTransform.position, lstDropItem[i], iGetGold);
            }

        }
    }

    /// <summary>
    /// Nothing is created immediately: the trigger fires at Time.time plus the delay and carries
    /// the drop data, gold and player model to whatever it creates.
    /// </summary>
    public void CreateDropItem(float fDelay, int iMonsterIndex, Vector3 v3localPosition, Vector3 v3MovePosition, stDropItem sDropItem, BigInteger biGold)
    {
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(EManagerID.MI_TRIGGER_MANAGER);
        pTriggerManager.CreateTrigger(new CTriggerCreateDropItem(Time.time + fDelay, 0, iMonsterIndex, v3localPosition, v3MovePosition, sDropItem, biGold, m_goModelPlayer));
    }

    /// <summary>
    /// Calls Clear on every item but keeps them in the list, unlike ClearAllDropItem.
    /// </summary>
    public void ClearDropItem()
    {
        for (int i = 0; i < m_lstDropItem.Count; i++)
        {
            m_lstDropItem[i].Clear();
        }
    }

    public void AddDropItem(CDropItem pDropItem) { m_lstDropItem.Add(pDropItem); }
    public void RemoveDropItem(CDropItem pDropItem) { m_lstDropItem.Remove(pDropItem); }
    public List<CDropItem> GetDropItem() { return m_lstDropItem; }


    /// <summary>
    /// Null or empty input does nothing. Otherwise, for each item index, the message template has
    /// [value] replaced by the count and [condition] by the localized item name, then it is posted
    /// for 2 seconds with the given delay.
    /// </summary>
    public void DicItemSystemMessage(Dictionary<int, int> dicItem, float fDelay = 0)
    {
        if (dicItem != null && dicItem.Count > 0)
        {
            CUIManager pUIManager = (CUIManager)Manager(EManagerID.MI_UI_MANAGER);
            CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            foreach (int iIndex in dicItem.Keys)
            {
                string strSystemValue = pLang.GetText(20001322);
                // These two indices format the count with InsertAlphabet; every other index uses
                // comma grouping.
                if (iIndex == 899994 || iIndex == 899998)
                {
                    strSystemValue = strSystemValue.Replace("[value]", pLang.pUI.InsertAlphabet(dicItem[iIndex].ToString(), 0));
                }
                else
                {
                    strSystemValue = strSystemValue.Replace("[value]", pLang.pUI.InsertComma(dicItem[iIndex].ToString()));
                }

                // Item types not listed here leave the [condition] placeholder in the text.
                switch (pItemControl.GetItemType(iIndex))
                {
                    case CItem.e_Type.rune:
                        stRuneInfo sRune = pItemControl.GetRuneInfo(iIndex);
                        strSystemValue =strSystemValue.Replace("[condition]", pLang.GetText(sRune.iCodeName));
                        break;
                    case CItem.e_Type.material:
                        stMaterialInfo pMaterial = pItemControl.GetMaterialInfo(iIndex);
                        strSystemValue = strSystemValue.Replace("[condition]", pLang.GetText(pMaterial.iCodeName));
                        break;
                    case CItem.e_Type.etc:
                        stEtcInfo pEtc = pItemControl.GetEtcInfo(iIndex);
                        strSystemValue = strSystemValue.Replace("[condition]", pLang.GetText(pEtc.iCodeName));
                        break;
                    case CItem.e_Type.part:
                        stPartInfo pPart = pItemControl.GetPartInfo(iIndex);
                        strSystemValue = strSystemValue.Replace("[condition]", pLang.GetText(pPart.iCodeName));
                        break;
                    case CItem.e_Type.relic:
                        stRelicInfo pRelic = pItemControl.GetRelicInfo(iIndex);
                        strSystemValue = strSystemValue.Replace("[condition]", pLang.GetText(pRelic.iCodeName));
                        break;
                    case CItem.e_Type.character:
                        stItemChaInfo pItemCha = pItemControl.GetItemChaInfo(iIndex);
                        strSystemValue = strSystemValue.Replace("[condition]", pLang.GetText(pItemCha.iCodeName));
                        break;
                }

                CSystemMessageControl pSysMsg = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                pSysMsg.Add(E_SYS_MESSAGE.dropitem, 2.0f, strSystemValue, fDelay);

                // Only these three indices add an impact icon; the message above is posted for
                // every entry.
                if (iIndex == 899999)
                {
                    //루비
                    pUIManager.pGamePlayUI.AddImpactUI("Icon_game_ruby", 0.0f, 0.5f);
                }
                else if (iIndex == 899998)
                {
                    pUIManager.pGamePlayUI.AddImpactUI("Icon_game_gold", 0.0f, 0.5f);
                }
                else if (iIndex == 899994)
                {
                    //기사단표
                    pUIManager.pGamePlayUI.AddImpactUI("Icon_game_tears", 0.0f, 0.5f);
                }
            }
            // Runs once after all messages are queued, not once per item.
            CSingleton<CGlobalUI>.Instance.SetMainUI(pUIManager.pGamePlayUI);
        }
        
    }
}

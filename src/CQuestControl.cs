/*
 * Loads the quest table from an encrypted XML file into a dictionary keyed by index and a list in
 * file order, and answers lookups from them. Lookups that miss return one shared empty quest
 * rather than null, so that instance must not be changed. The next-step search, the per-type
 * filter and a first-in, first-out queue of quest indexes awaiting reward all read the loaded
 * list, so they find nothing before LoadFromFile has finished.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

// 퀘스트 테이블 (demong_quest_table) 과 보상 대기열
public class CQuestControl : CControl
{
    /// <summary>
    /// The table's type attribute is cast straight to this enum, so member order fixes the numbers:
    /// NONE 0, daily 1, achievement 2, unvisible 3.
    /// </summary>
    public enum e_QuestType
    {
        NONE,
        daily,
        achievement,
        unvisible,
        all = NONE,     // 모든 종류
    }

    /// <summary>
    /// Read from the integer action attribute; a member's position is its table number, so new
    /// members belong just before endVal.
    /// </summary>
    public enum e_Action
    {
        none,
        huntMonster,
        huntMonster_medium,
        huntMonster_big,
        huntMonster_gobline,
        killMonster_gobline,
        huntBoss,
        areaClear,
        maxStage,
        missionClear,
        missionSpecial,
        levelupCharacter,
        levelupHunter,
        starCharacter,
        levelupEquip,
        levelupWeapon,
        levelupArmor,
        levelupGlove,
        levelupShoes,
        levelupCore,
        getHunter,
        getItem,
        getRelric,
        buyItem,
        gachaGold,
        gachaCash,
        admovie,
        useGold,
        useRuby,
        useLife,
        useReturn,
        returnCount,
        endVal,
    }

    Dictionary<int, stQuest> m_dicQuest = new Dictionary<int, stQuest>();
    List<stQuest> m_lstQuest = new List<stQuest>();
    List<stQuest> m_lstDisplay = new List<stQuest>();
    List<int> m_lstReservReward = new List<int>();
    stQuest m_sEmptyQuest = new stQuest();

    public CQuestControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Init()
    {
    }

    public override void Update()
    {
    }

    public override IEnumerator LoadFromFile()
    {
        // A second call ends at once and keeps the quests already loaded.
        if (GetLoadFromFileComplete() == true)
            yield break;

        TryLoadFromFile();

        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_quest_table.lkt";
        string strKey = "calmetro" + Path.GetFileNameWithoutExtension(strFilePath);
        byte[] bytes = null;
        // On Android in asset-bundle mode the file is fetched through WWW and the coroutine waits
        // for it; elsewhere it is read from disk only if it exists. Both paths decrypt with a key
        // built from the file name.
        if (Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.eMode.eAssetbundle)
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                yield return wwwUrl;
                bytes = CBitcryptor.DecryptByteToByte(wwwUrl.bytes, strKey);
            }
        }
        else if (File.Exists(strFilePath))
        {
            bytes = CBitcryptor.DecryptFileToByte(strFilePath, strKey);
        }

        // A missing file leaves bytes null, so the table stays empty, yet loading is still marked
        // complete.
        if (bytes != null)
            LoadQuestTable(XElement.Load(XmlReader.Create(new MemoryStream(bytes))));

        LoadFromFileComplete();
    }

    // <quest index type action level name explain icon con_index con_area con_count clear1..clear7 reward_index1 reward_count1 ...>
    void LoadQuestTable(XElement xRoot)
    {
        foreach (XElement xQuest in xRoot.Descendants("quest"))
        {
            stQuest sQuest = new stQuest();
            sQuest.iIndex = Int(xQuest, "index");
            sQuest.eQuestType = (e_QuestType)Int(xQuest, "type");
            sQuest.eAction = (e_Action)Int(xQuest, "action");
            sQuest.iLevel = Int(xQuest, "level");
            sQuest.iCodeName = Int(xQuest, "name");
            sQuest.iCodeExplain1 = Int(xQuest, "explain");
            sQuest.strIcon = (string)xQuest.Attribute("icon");
            sQuest.iConditionIndex = Int(xQuest, "con_index");
            sQuest.iConditionArea = Int(xQuest, "con_area");
            sQuest.iConditionCount = Int(xQuest, "con_count");
            sQuest.iConditionClear1 = Int(xQuest, "clear1");
            sQuest.iConditionClear2 = Int(xQuest, "clear2");
            sQuest.iConditionClear3 = Int(xQuest, "clear3");
            sQuest.iConditionClear4 = Int(xQuest, "clear4");
            sQuest.iConditionClear5 = Int(xQuest, "clear5");
            sQuest.iConditionClear6 = Int(xQuest, "clear6");
            sQuest.iConditionClear7 = Int(xQuest, "clear7");
            // Rewards are read for reward_index1, 2 and so on, stopping at the first missing
            // number; with reward_index1, 2 and 4 present, only two rewards are read.
            for (int i = 1; xQuest.Attribute("reward_index" + i) != null; i++)
            {
                stQuest.cReward cReward = new stQuest.cReward();
                cReward.iRewardIndex = Int(xQuest, "reward_index" + i);
                cReward.iRewardCount = Int(xQuest, "reward_count" + i);
                sQuest.lstReward.Add(cReward);
            }
            // Index 0 is skipped because 0 is the empty quest's index, and on a repeated index
            // only the first row is kept.
            if (sQuest.iIndex == 0 || m_dicQuest.ContainsKey(sQuest.iIndex))
                continue;
            m_dicQuest.Add(sQuest.iIndex, sQuest);
            m_lstQuest.Add(sQuest);
        }
    }

    static int Int(XElement xElement, string strName)
    {
        XAttribute xAttr = xElement.Attribute(strName);
        // A missing or empty attribute reads as 0; any other non-integer text makes int.Parse
        // throw.
        return (xAttr == null || xAttr.Value == string.Empty) ? 0 : int.Parse(xAttr.Value);
    }

    // 없으면 iIndex 0 인 빈 퀘스트
    public stQuest GetQuestInfo(int iIndex)
    {
        stQuest sQuest;
        return m_dicQuest.TryGetValue(iIndex, out sQuest) ? sQuest : m_sEmptyQuest;
    }

    public List<stQuest> GetListQuest()
    {
        return m_lstQuest;
    }

    public List<stQuest> GetListQuestDisplayUpdate(byte btQuestType)
    {
        // The same list is cleared and refilled on every call, so a result handed out earlier
        // changes too.
        m_lstDisplay.Clear();
        for (int i = 0; i < m_lstQuest.Count; i++)
        {
            if ((byte)m_lstQuest[i].eQuestType == btQuestType)
                m_lstDisplay.Add(m_lstQuest[i]);
        }
        return m_lstDisplay;
    }

    // 같은 행동, 같은 조건(clear1, 예: 헌터)의 다음 단계 퀘스트 (번호가 다음으로 큰 것), 없으면 빈 퀘스트
    public stQuest GetQuestNext(int iIndex, e_Action eAction)
    {
        // Example: quests 101, 103 and 105 share action, type and clear1; from 101 the loop keeps
        // 103, the smallest index above 101. An index of 0 here means none found yet.
        stQuest sNext = m_sEmptyQuest;
        stQuest sQuest = GetQuestInfo(iIndex);
        for (int i = 0; i < m_lstQuest.Count; i++)
        {
            stQuest sTemp = m_lstQuest[i];
            if (sTemp.eAction != eAction || sTemp.eQuestType != sQuest.eQuestType || sTemp.iIndex <= iIndex || sTemp.iConditionClear1 != sQuest.iConditionClear1)
                continue;
            if (sNext.iIndex == 0 || sTemp.iIndex < sNext.iIndex)
                sNext = sTemp;
        }
        return sNext;
    }

    // 일일 퀘스트인가
    public bool CheckQuestDaily(int iIndex)
    {
        return GetQuestInfo(iIndex).eQuestType == e_QuestType.daily;
    }

    public void AddReservReward(int iIndex)
    {
        // Adding an index that is already waiting does nothing.
        if (!m_lstReservReward.Contains(iIndex))
            m_lstReservReward.Add(iIndex);
    }

    public stQuest GetReservReward()
    {
        // Peeks at the oldest entry without removing it; null only when the queue is empty, while
        // a queued index missing from the table gives the empty quest.
        return m_lstReservReward.Count > 0 ? GetQuestInfo(m_lstReservReward[0]) : null;
    }

    public void RemoveReservReward()
    {
        if (m_lstReservReward.Count > 0)
            m_lstReservReward.RemoveAt(0);
    }
}

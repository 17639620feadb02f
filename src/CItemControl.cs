/*
 * Holds the item, drop, reward, emblem and event tables read from one encrypted XML file, and
 * answers lookups and random rolls against them for the rest of the game. LoadFromFile decrypts
 * the file and passes its root element to LoadItemTable, which fills one dictionary or list per
 * top-level section. CalcEquipMaterial must run after that, with the character control already
 * loaded, to derive the material rows and add them to the box groups. On a miss, most getters
 * return a shared default object, so callers test the returned index against 0. Drop rolls use
 * either Unity's random generator or the shared random table, reached through indices from the
 * user's shop save info. GetEvent() must be called to rebuild the event lists that the other event
 * getters and the drop roll read.
 */
using ScottGarland;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

public class CItemControl : CControl
{
    /// <summary>
    /// Default drop row returned by GetRandDropItem, GetTypeItem and the index lookups when no row
    /// matches. Its fields are those of a freshly constructed stDropItem, so callers can tell a
    /// miss by its index or type.
    /// </summary>
    stDropItem  m_sTempDropItem = new stDropItem();

	/// <summary>
	/// These per-table defaults are returned by the matching Get…Info methods on a miss. One
	/// instance is shared by every miss of its type, so a caller that writes into a returned
	/// default changes what later misses see.
	/// </summary>
	stRuneInfo m_sTempRuneInfo = new stRuneInfo();
	stPartInfo m_sTempPartInfo = new stPartInfo();
	stRelicInfo m_sTempRelricInfo = new stRelicInfo();
    stGuildRelicInfo m_sTempGuildRelicInfo = new stGuildRelicInfo();
    stItemPetInfo m_sTempItemPetInfo = new stItemPetInfo();
    stItemChaInfo m_sTempItemChaInfo = new stItemChaInfo();
    stEquipInfo m_sTempEquipInfo = new stEquipInfo();
    stMaterialInfo m_sTempMaterialInfo = new stMaterialInfo();
	stEtcInfo m_sTempEtcInfo = new stEtcInfo();
	stGroupInfo m_sTempGroupInfo = new stGroupInfo();
    stSkinInfo m_sTempSkinInfo = new stSkinInfo();

    /// <summary>
    /// Shared result buffer for both GetListDropStage overloads' inner call and for
    /// GetListDropStageAtTypeCondition. Each call clears and refills it, so a list returned earlier
    /// changes under its holder at the next call.
    /// </summary>
    List<stDropSet> m_lstDropStage = new List<stDropSet>();

    /// <summary>
    /// Returned by GetEtcPercentItem when the requested parent type has no rows.
    /// </summary>
    stGachaItem sNullGachaItem = new stGachaItem();
    /// <summary>
    /// Empty list that GetCharEquipList hands out for a character with no equipment rows. It is one
    /// shared instance, so anything added to it shows up for every later miss.
    /// </summary>
    List<stEquipInfo> tempEquipInfo = new List<stEquipInfo>();

    /// <summary>
    /// m_lstEvent holds the events whose window contains the server time, and m_lstCurrentEvent
    /// holds those that still have more than a day to run. Only GetEvent() rebuilds them;
    /// GetEvent(eType), the buy getters, GetCurrentEvent and GetRandDropItem read whatever the last
    /// rebuild left.
    /// </summary>
    List<cEvent> m_lstEvent = new List<cEvent>();
    List<cEvent> m_lstCurrentEvent = new List<cEvent>();

	/// <summary>
	/// Drop sets from the Stage_drop and dungeon_drop sections, keyed by stage index. The first row
	/// for an index wins, and GetStageItem, GetDropSet and the drop-stage searches all read this
	/// table.
	/// </summary>
	Dictionary<int,stDropSet> m_dicDropStage = new Dictionary<int,stDropSet>();

    /// <summary>
    /// Every dropitem row in file order, with no duplicate check. The order matters:
    /// GetRandDropItem adds up percentages in this order, and the first-match getters return the
    /// earliest matching row.
    /// </summary>
    List<stDropItem> m_lstDropItem = new List<stDropItem>();
	Dictionary<int,stRuneInfo> m_dicRuneInfo = new Dictionary<int,stRuneInfo>();
	/// <summary>
	/// LoadItemTable does not fill this table. CalcEquipMaterial derives its rows from the
	/// equipment table, so material lookups return defaults until that has run.
	/// </summary>
	Dictionary<int,stMaterialInfo> m_dicMaterialInfo = new Dictionary<int,stMaterialInfo>();
	Dictionary<int,stEtcInfo> m_dicEtcInfo = new Dictionary<int,stEtcInfo>();
	Dictionary<int,stPartInfo> m_dicPartInfo = new Dictionary<int,stPartInfo>();
	Dictionary<int,stRelicInfo> m_dicRelicInfo = new Dictionary<int,stRelicInfo>();
	Dictionary<int,stGuildRelicInfo> m_dicGuildRelicInfo = new Dictionary<int,stGuildRelicInfo>();
	Dictionary<int,stGroupInfo> m_dicGroupInfo = new Dictionary<int,stGroupInfo>();
    Dictionary<int, stItemPetInfo> m_dicItemPetInfo = new Dictionary<int, stItemPetInfo>();
    Dictionary<int, stItemChaInfo> m_dicItemChaInfo = new Dictionary<int, stItemChaInfo>();
    /// <summary>
    /// Emblems are kept three ways: every row in file order, the first row for each index, and
    /// every row grouped by type for CheckEmblemList.
    /// </summary>
    List<cEmblem> m_lstEmblem = new List<cEmblem>();
    Dictionary<int,cEmblem> m_dicEmblem = new Dictionary<int,cEmblem>();
    Dictionary<cEmblem.e_Type, List<cEmblem>> m_dicSortTypeEmblem = new Dictionary<cEmblem.e_Type, List<cEmblem>>();
    Dictionary<int, stSkinInfo> m_dicSkinInfo = new Dictionary<int, stSkinInfo>();
	/// <summary>
	/// Gold values per equipment part, one entry per equip_gold row, read by GetEquipGold. Only the
	/// four parts added in the constructor exist as keys.
	/// </summary>
	Dictionary<CItem.e_ItemPart, List<ANTI_INT>> m_dicEquipGold = new Dictionary<CItem.e_ItemPart,List<ANTI_INT>>();

    /// <summary>
    /// Equipment rows with a non-zero index, first row per index. m_dicCharEquipInfo groups the
    /// same rows by character, and CalcEquipMaterial sorts each of those lists by grade and then
    /// part.
    /// </summary>
    Dictionary<int, stEquipInfo> m_dicEquipInfo = new Dictionary<int, stEquipInfo>();
    Dictionary<int, List<stEquipInfo>> m_dicCharEquipInfo = new Dictionary<int, List<stEquipInfo>>();

    /// <summary>
    /// Rewards keyed by round, read by GetInfiReward.
    /// </summary>
    Dictionary<int, stInfinityReward> m_dicInfinityReward = new Dictionary<int, stInfinityReward>();
    Dictionary<int, stPvpReward> m_dicPvpReward = new Dictionary<int, stPvpReward>();
    /// <summary>
    /// pvp_reward_2 rows grouped by arena rank tier. They stay in file order because GetPvpReward_2
    /// returns the first row of a tier that matches.
    /// </summary>
    Dictionary<e_ArenaRank, List<stPvpReward>> m_dicPvpReward_2 = new Dictionary<e_ArenaRank, List<stPvpReward>>();

    /// <summary>
    /// Per-level values of the equip_upgrade section, keyed by column name. Columns whose name
    /// contains "value" hold running totals; every other column holds each level's own number.
    /// </summary>
    Dictionary<string, List<ANTI_FLOAT>> m_dicEquipMaterial = new Dictionary<string, List<ANTI_FLOAT>>();
    /// <summary>
    /// Weighted gacha rows grouped by their parent index, in file order. Each row carries the
    /// running sum of percentages within its parent.
    /// </summary>
    Dictionary<int, List<stGachaItem>> m_dicEtcPercentItem = new Dictionary<int, List<stGachaItem>>();

    Dictionary<string, List<stDropSet>> m_dicDungeonDropSet = new Dictionary<string, List<stDropSet>>(); //타입, 스테이지인덱스(0100000001)
    /// <summary>
    /// Relics grouped by grade, so that GetRandomRelicGrade can pick a random relic of the same
    /// grade.
    /// </summary>
    Dictionary<CItem.e_Grade, List<stRelicInfo>> m_dicSortGradeRelicInfo = new Dictionary<CItem.e_Grade, List<stRelicInfo>>();

    /// <summary>
    /// Result of the last GetAppearDubhe roll. GetCountDubhePiece returns 0 unless this is true.
    /// </summary>
    private bool m_bAppearDubhe = false;

    /// <summary>
    /// Item index lists from the sameitem section, keyed by row index.
    /// </summary>
    Dictionary<int, cSameItem> m_dicSameItem = new Dictionary<int, cSameItem>();

    /// <summary>
    /// Events keyed by index. event_item rows attach to these entries through their group number.
    /// </summary>
    Dictionary<int, cEvent> m_dicEvent = new Dictionary<int, cEvent>();

    /// <summary>
    /// Set by the first CalcEquipMaterial call so that its derived materials and group additions
    /// happen once. A second pass would throw on duplicate material keys, and it would append the
    /// same indices to the groups again.
    /// </summary>
    bool m_bCalcEquipMaterial = false;

    /// <summary>
    /// Pre-creates the gold lists for the four equipment parts and the drop-set buckets for pvp,
    /// challenge, illusion, boss and time1 to time11. LoadItemTable and GetDungeonDropSet index
    /// these keys directly and would throw on any key that is missing.
    /// </summary>
    public CItemControl(EControlID eControlID, float fUpdateTime)
        : base(eControlID, fUpdateTime)
	{
        m_dicEquipGold.Add(CItem.e_ItemPart.weapon, new List<ANTI_INT>());
        m_dicEquipGold.Add(CItem.e_ItemPart.armor, new List<ANTI_INT>());
        m_dicEquipGold.Add(CItem.e_ItemPart.glove, new List<ANTI_INT>());
        m_dicEquipGold.Add(CItem.e_ItemPart.shoes, new List<ANTI_INT>());

        m_dicDungeonDropSet.Add(stMapInfo.e_Type.pvp.ToString(), new List<stDropSet>());
        m_dicDungeonDropSet.Add(stMapInfo.e_Type.challenge.ToString(), new List<stDropSet>());
        m_dicDungeonDropSet.Add(stMapInfo.e_Type.illusion.ToString(), new List<stDropSet>());
        m_dicDungeonDropSet.Add(stMapInfo.e_Type.boss.ToString(), new List<stDropSet>());

        // time1 to time11 match the eleven 100-wide index blocks, from 17000101 to 17001200, that
        // LoadItemTable sorts into these buckets.
        for (int i = 1; i <= 11; ++i)
        {
            m_dicDungeonDropSet.Add(stMapInfo.e_Type.time.ToString() + i, new List<stDropSet>());
        }
	}

    public override void OnDestroy()
    {

    }

    public override void Init()
    {
    }

    /// <summary>
    /// Coroutine that loads the tables once. After GetLoadFromFileComplete reports true, later
    /// calls return at once. It reads the encrypted file from the streaming assets path, decrypts
    /// it with a key made of a fixed prefix plus the file name without its extension, parses the
    /// result as XML, and fills the tables before marking the load complete.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        if (GetLoadFromFileComplete() == true)
        {
            yield break;
        }

        TryLoadFromFile();
        
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "domong_dropitem_table.lkt";
        // strFile is already the name without its extension. Path.GetFileName on it changes
        // nothing, so both branches append the bare name to the key prefix.
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null ;
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.XMLResource.BINARY) ||
            Application.platform == RuntimePlatform.MetroPlayerX86 || Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerARM)
		{
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                // Yielding the WWW object suspends the coroutine until the request finishes. The
                // disposal at the end of the using block therefore only happens after the bytes
                // have been decrypted and parsed.
                yield return wwwUrl;
					// A download error is only logged. Decryption then runs on whatever bytes the
					// request returned.
					if(wwwUrl.error != null)
	                {
	                    CDefine.DebugLog("error : "+wwwUrl.error.ToString());
	                }
	                Stream stream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes,"XML_DECRYPTION_KEY_PLACEHOLDER"+System.IO.Path.GetFileName(strFile)));
                XmlReader xmlReader = XmlReader.Create(stream);
                // XElement.Load reads the whole decrypted document into memory before any table is
                // filled.
                Xmldoc = XElement.Load(xmlReader);
			}
		}
		else
		{
			Stream xmlStream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath,"XML_DECRYPTION_KEY_PLACEHOLDER"+Path.GetFileName(strFile)));
            XmlReader reader = XmlReader.Create(xmlStream);
            Xmldoc = XElement.Load(reader);
		}

        // When no document was produced, every table stays empty, but the load is still marked
        // complete.
        if (Xmldoc != null)
        {
            LoadItemTable(Xmldoc);
        }

        LoadFromFileComplete();
    }


    /// <summary>
    /// Walks the top-level elements of the document and dispatches on their names. Each child row
    /// of a section is read attribute by attribute into a new record. Attributes with empty values
    /// are skipped, so the record keeps its constructed default for that field. Unknown attribute
    /// and section names are ignored. Numbers are parsed with int, byte, short, long or
    /// invariant-culture float parsing, so one malformed value throws and stops the rest of the
    /// load. In keyed tables the first row with a given index wins.
    /// </summary>
    void LoadItemTable(XElement Xmldoc)
    {
        // Reused as the name of the numbered attribute being probed, such as maxLevel1, type1,
        // item1 or a drop slot name. It is rebuilt before each probe.
        string strValue = string.Empty;
        string strFile_Code = string.Empty;

        //최상위 엘리먼트
        foreach (XElement level1Element in Xmldoc.Elements())
        {
            string pElementName = level1Element.Name.ToString();
            switch (pElementName)
            {
                case "metadata":
                    {
                        foreach (XElement level2Element in level1Element.Elements())
                        {
                            foreach (XAttribute attribute in level2Element.Attributes())
                            {
                                if (string.IsNullOrEmpty(attribute.Value))
                                    continue;

                                switch (attribute.Name.ToString())
                                {
                                    case "productName":
                                        strFile_Code = attribute.Value;
                                        break;
                                }
                            }
                        }
                    }
                    continue;

                // dropitem rows are appended in file order with no index check, because the drop
                // rolls walk this list and add up its percentages.
                case "dropitem":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stDropItem sDropItem = new stDropItem();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "인덱스":
                                    sDropItem.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "몬스터인덱스":
                                    sDropItem.iMonsterIndex = int.Parse(attribute.Value);
                                    break;

                                case "몬스터등급":
                                    sDropItem.btGrade = byte.Parse(attribute.Value);
                                    break;

                                case "드랍조건":
                                    sDropItem.eCondition = (stDropItem.e_DropCondition)byte.Parse(attribute.Value);
                                    break;

                                case "기능":
                                    sDropItem.eType = (stDropItem.e_ItemType)int.Parse(attribute.Value);
                                    break;

                                case "모델No":
                                    sDropItem.strModel = attribute.Value;
                                    break;

                                case "모델Size":
                                    sDropItem.fModelSize = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "shadowScale":
                                    sDropItem.fShadowSize = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "장비번호":
                                    sDropItem.iItemIndex = int.Parse(attribute.Value);
                                    break;

                                case "피버타임":
                                    sDropItem.fFeverTime = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "회복량":
                                    sDropItem.fRecoverHp = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "회복시간":
                                    sDropItem.fRecoverTime = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "eventindex":
                                    {
                                        sDropItem.iEventIndex = int.Parse(attribute.Value);
                                    }
                                    break;

                                // The table gives a percentage with decimals. Multiplied by ten
                                // and floored, it becomes tenths of a percent, which matches the 0
                                // to 999 roll in GetRandDropItem: 2.55 becomes 25, and 0.04
                                // becomes 0, so that row can never win a roll.
                                case "확률":
                                    {
                                        float fPercent = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                        sDropItem.iPercent = Mathf.FloorToInt(fPercent * 10.0f);
                                    }
                                    break;
                            }
                        }

                        m_lstDropItem.Add(sDropItem);
                    }
                    continue;

                // relic rows fill both the index table and the grade lists. Their maxLevel
                // attributes are folded into a cumulative list below.
                case "relic":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stRelicInfo relicInfo = new stRelicInfo();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    relicInfo.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "name":
                                    relicInfo.strName = attribute.Value;
                                    break;

                                case "name_code":
                                    relicInfo.iCodeName = int.Parse(attribute.Value);
                                    break;

                                case "icon":
                                    relicInfo.strIcon = attribute.Value;
                                    break;

                                case "sell_price":
                                    relicInfo.iSellPrice = int.Parse(attribute.Value);
                                    break;

                                case "option":
                                    relicInfo.strOption = attribute.Value;
                                    break;

                                case "option_code":
                                    relicInfo.iCodeOption = int.Parse(attribute.Value);
                                    break;

                                case "explain_code":
                                    relicInfo.iCodeExplain = int.Parse(attribute.Value);
                                    break;

                                case "stats_code":
                                    relicInfo.iCodeStats = int.Parse(attribute.Value);
                                    break;

                                case "탱딜":
                                    relicInfo.eTankDeal = (stCardInfo.e_TankDeal)byte.Parse(attribute.Value);
                                    break;

                                case "type":
                                    relicInfo.eOption = (CItem.e_OptionType)byte.Parse(attribute.Value);
                                    break;

                                case "value1":
                                    relicInfo.fOptionValue1 = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "value2":
                                    relicInfo.fOptionValue2 = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "value3":
                                    relicInfo.fOptionValue3 = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "cooltime":
                                    relicInfo.fCoolTime = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "grade":
                                    relicInfo.btGrade = byte.Parse(attribute.Value);
                                    break;
                            }
                        }

                        // Reads maxLevel1, maxLevel2 and so on until one is missing. The value of
                        // maxLevelN is multiplied by N and added to the previous entry, giving a
                        // cumulative list. For example, maxLevel1=2, maxLevel2=3 and maxLevel3=1
                        // yield 2, then 2+6=8, then 8+3=11.
                        byte btMaxLevel = 1;
                        strValue = "maxLevel" + btMaxLevel;
                        if (level2Element.Attribute(strValue) != null)
                        {
                            while (level2Element.Attribute(strValue) != null)
                            {
                                relicInfo.lstMaxLevel.Add(int.Parse(level2Element.Attribute(strValue).Value) * btMaxLevel);

                                if (relicInfo.lstMaxLevel.Count > 1)
                                {
                                    relicInfo.lstMaxLevel[relicInfo.lstMaxLevel.Count - 1] += relicInfo.lstMaxLevel[relicInfo.lstMaxLevel.Count - 2];
                                }

                                relicInfo.iMaxCount += relicInfo.lstMaxLevel[relicInfo.lstMaxLevel.Count - 1];

                                strValue = "maxLevel" + (++btMaxLevel);
                            }
                        }

                        // iMaxCount is summed inside the loop, but that sum is replaced here by
                        // the last cumulative entry, 11 in the example above. With no maxLevel
                        // attributes the list is empty, and iMaxCount keeps its constructed
                        // default.
                        if (relicInfo.lstMaxLevel.Count > 0)
                        {
                            relicInfo.iMaxCount = relicInfo.lstMaxLevel[relicInfo.lstMaxLevel.Count - 1];
                        }

                        if (m_dicRelicInfo.ContainsKey(relicInfo.iIndex) == false)
                        {
                            m_dicRelicInfo.Add(relicInfo.iIndex, relicInfo);
                        }

                        // The grade list receives every relic row, including one whose index was
                        // already in m_dicRelicInfo. A repeated row is therefore one more
                        // candidate in GetRandomRelicGrade.
                        if (m_dicSortGradeRelicInfo.ContainsKey((CItem.e_Grade)relicInfo.btGrade) == false)
                        {
                            m_dicSortGradeRelicInfo.Add((CItem.e_Grade)relicInfo.btGrade, new List<stRelicInfo>());
                        }
                        m_dicSortGradeRelicInfo[(CItem.e_Grade)relicInfo.btGrade].Add(relicInfo);
                    }
                    continue;


                // guildrelic uses the same attribute set and the same cumulative maxLevel rule as
                // relic. Its rows are stored by index only, with no grade grouping.
                case "guildrelic":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stGuildRelicInfo guildRelicInfo = new stGuildRelicInfo();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    guildRelicInfo.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "name":
                                    guildRelicInfo.strName = attribute.Value;
                                    break;

                                case "name_code":
                                    guildRelicInfo.iCodeName = int.Parse(attribute.Value);
                                    break;

                                case "icon":
                                    guildRelicInfo.strIcon = attribute.Value;
                                    break;

                                case "sell_price":
                                    guildRelicInfo.iSellPrice = int.Parse(attribute.Value);
                                    break;

                                case "option":
                                    guildRelicInfo.strOption = attribute.Value;
                                    break;

                                case "option_code":
                                    guildRelicInfo.iCodeOption = int.Parse(attribute.Value);
                                    break;

                                case "explain_code":
                                    guildRelicInfo.iCodeExplain = int.Parse(attribute.Value);
                                    break;

                                case "stats_code":
                                    guildRelicInfo.iCodeStats = int.Parse(attribute.Value);
                                    break;

                                case "탱딜":
                                    guildRelicInfo.eTankDeal = (stCardInfo.e_TankDeal)byte.Parse(attribute.Value);
                                    break;

                                case "type":
                                    guildRelicInfo.eOption = (CItem.e_OptionType)byte.Parse(attribute.Value);
                                    break;

                                case "value1":
                                    guildRelicInfo.fOptionValue1 = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "value2":
                                    guildRelicInfo.fOptionValue2 = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "value3":
                                    guildRelicInfo.fOptionValue3 = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "cooltime":
                                    guildRelicInfo.fCoolTime = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "grade":
                                    guildRelicInfo.btGrade = byte.Parse(attribute.Value);
                                    break;
                            }
                        }

                        // Same cumulative computation as for relics: each maxLevelN value times N,
                        // added to the previous entry, and iMaxCount ends as the last entry.
                        byte btMaxLevel = 1;
                        strValue = "maxLevel" + btMaxLevel;
                        if (level2Element.Attribute(strValue) != null)
                        {
                            while (level2Element.Attribute(strValue) != null)
                            {
                                guildRelicInfo.lstMaxLevel.Add(int.Parse(level2Element.Attribute(strValue).Value) * btMaxLevel);

                                if (guildRelicInfo.lstMaxLevel.Count > 1)
                                {
                                    guildRelicInfo.lstMaxLevel[guildRelicInfo.lstMaxLevel.Count - 1] += guildRelicInfo.lstMaxLevel[guildRelicInfo.lstMaxLevel.Count - 2];
                                }

                                guildRelicInfo.iMaxCount += guildRelicInfo.lstMaxLevel[guildRelicInfo.lstMaxLevel.Count - 1];

                                strValue = "maxLevel" + (++btMaxLevel);
                            }
                        }

                        if (guildRelicInfo.lstMaxLevel.Count > 0)
                        {
                            guildRelicInfo.iMaxCount = guildRelicInfo.lstMaxLevel[guildRelicInfo.lstMaxLevel.Count - 1];
                        }

                        if (m_dicGuildRelicInfo.ContainsKey(guildRelicInfo.iIndex) == false)
                        {
                            m_dicGuildRelicInfo.Add(guildRelicInfo.iIndex, guildRelicInfo);
                        }
                    }
                    continue;

                // rune rows carry part, grade, upgrade numbers and a numbered list of options.
                // GetMixRuneItem and getRarity read these fields.
                case "rune":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stRuneInfo runeInfo = new stRuneInfo();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    runeInfo.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "name":
                                    runeInfo.strName = attribute.Value;
                                    break;

                                case "name_code":
                                    runeInfo.iCodeName = int.Parse(attribute.Value);
                                    break;

                                case "part":
                                    runeInfo.ePart = (CItem.e_ItemPart)byte.Parse(attribute.Value);
                                    break;

                                case "grade":
                                    runeInfo.eGrade = (CItem.e_Grade)byte.Parse(attribute.Value);
                                    break;

                                case "icon":
                                    runeInfo.strIcon = attribute.Value;
                                    break;

                                case "sell_price":
                                    runeInfo.iSellPrice = int.Parse(attribute.Value);
                                    break;

                                case "option_code":
                                    runeInfo.iCodeOption = int.Parse(attribute.Value);
                                    break;

                                case "explain":
                                    runeInfo.strExplain = attribute.Value;
                                    break;

                                case "explain_code":
                                    runeInfo.iCodeExplain = int.Parse(attribute.Value);
                                    break;

                                case "강화_증가치":
                                    runeInfo.fUpgradeState = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "강화_레벨_경험치":
                                    runeInfo.iLevelExp = int.Parse(attribute.Value);
                                    break;

                                case "경험치":
                                    runeInfo.iUseExp = int.Parse(attribute.Value);
                                    break;

                                case "강화비용":
                                    runeInfo.iUpgradePrice = int.Parse(attribute.Value);
                                    break;

                                case "합성비용":
                                    runeInfo.iMixPrice = int.Parse(attribute.Value);
                                    break;
                            }
                        }


                        // Option pairs are read as type1/value1, type2/value2 and so on until
                        // typeN is missing. Each typeN needs its valueN: if valueN is absent,
                        // Attribute returns null and reading Value throws. GetMixRuneItem reads
                        // element 0 of lstRuneOption for every rune it compares, so runes that
                        // take part in mixing need at least type1.
                        byte btType = 1;
                        strValue = "type" + btType;
                        if (level2Element.Attribute(strValue) != null)
                        {
                            runeInfo.lstRuneOption = new List<stRuneOption>();

                            while (level2Element.Attribute(strValue) != null)
                            {
                                stRuneOption sTemp = new stRuneOption();
                                sTemp.eType = (CItem.e_OptionType)byte.Parse(level2Element.Attribute("type" + btType).Value);
                                sTemp.fValue = float.Parse(level2Element.Attribute("value" + btType).Value, CultureInfo.InvariantCulture);
                                runeInfo.lstRuneOption.Add(sTemp);

                                strValue = "type" + (++btType);
                            }
                        }

                        if (m_dicRuneInfo.ContainsKey(runeInfo.iIndex) == false)
                        {
                            m_dicRuneInfo.Add(runeInfo.iIndex, runeInfo);
                        }
                    }
                    continue;

                // etc rows describe consumable or box items. iLinkGroup points at a group_item
                // row, which CalcEquipMaterial fills with material indices.
                case "etc":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stEtcInfo etcInfo = new stEtcInfo();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    etcInfo.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "name":
                                    etcInfo.strName = attribute.Value;
                                    break;

                                case "name_code":
                                    etcInfo.iCodeName = int.Parse(attribute.Value);
                                    break;

                                case "icon":
                                    etcInfo.strIcon = attribute.Value;
                                    break;

                                case "icon2":
                                    etcInfo.strIcon2 = attribute.Value;
                                    break;

                                case "sell_price":
                                    etcInfo.iSellPrice = int.Parse(attribute.Value);
                                    break;

                                case "option":
                                    etcInfo.strOption = attribute.Value;
                                    break;

                                case "option_code":
                                    etcInfo.iCodeOption = int.Parse(attribute.Value);
                                    break;

                                case "explain":
                                    etcInfo.strExplain = attribute.Value;
                                    break;

                                case "explain_code":
                                    etcInfo.iCodeExplain = int.Parse(attribute.Value);
                                    break;

                                case "subtype":
                                    etcInfo.eSubType = (stEtcInfo.e_SubType)byte.Parse(attribute.Value);
                                    break;

                                case "item_package":
                                    etcInfo.iItemPackage = int.Parse(attribute.Value);
                                    break;

                                case "link_group":
                                    etcInfo.iLinkGroup = int.Parse(attribute.Value);
                                    break;

                                case "function_type":
                                    etcInfo.btEtcType = byte.Parse(attribute.Value);
                                    break;

                                case "function_value":
                                    etcInfo.fEtcValue = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "function_time":
                                    etcInfo.iEtcTime = int.Parse(attribute.Value);
                                    break;

                                case "grade":
                                    etcInfo.btGrade = byte.Parse(attribute.Value);
                                    break;

                                case "server":
                                    // Only the value 1 sets bServer. Any other number, such as 2,
                                    // leaves it false.
                                    etcInfo.bServer = byte.Parse(attribute.Value) == 1;
                                    break;
                            }
                        }

                        if (m_dicEtcInfo.ContainsKey(etcInfo.iIndex) == false)
                        {
                            m_dicEtcInfo.Add(etcInfo.iIndex, etcInfo);
                        }
                    }
                    continue;

                // part rows are stored by index only. GetHardModePartItem and getRarity look them
                // up through GetItemType.
                case "part":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stPartInfo partInfo = new stPartInfo();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    partInfo.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "name":
                                    partInfo.strName = attribute.Value;
                                    break;

                                case "name_code":
                                    partInfo.iCodeName = int.Parse(attribute.Value);
                                    break;

                                case "icon":
                                    partInfo.strIcon = attribute.Value;
                                    break;

                                case "sell_price":
                                    partInfo.iSellPrice = int.Parse(attribute.Value);
                                    break;

                                case "option":
                                    partInfo.strOption = attribute.Value;
                                    break;

                                case "option_code":
                                    partInfo.iCodeOption = int.Parse(attribute.Value);
                                    break;

                                case "explain":
                                    partInfo.strExplain = attribute.Value;
                                    break;

                                case "explain_code":
                                    partInfo.iCodeExplain = int.Parse(attribute.Value);
                                    break;

                                case "iCharacterIndex":
                                    partInfo.iCharacterIndex = int.Parse(attribute.Value);
                                    break;

                                case "grade":
                                    partInfo.btGrade = byte.Parse(attribute.Value);
                                    break;
                            }
                        }

                        if (m_dicPartInfo.ContainsKey(partInfo.iIndex) == false)
                        {
                            m_dicPartInfo.Add(partInfo.iIndex, partInfo);
                        }
                    }
                    continue;

				// equip rows describe equipment pieces. Their part, grade, max level and material
				// indices feed CalcEquipMaterial, GetRandDropItems and the upgrade and smelt
				// checks.
				case "equip":
					foreach(XElement level2Element in level1Element.Elements())
					{
                        stEquipInfo equip = new stEquipInfo();

                        foreach (XAttribute attribute in level2Element.Attributes())
						{
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    equip.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "character":
                                    equip.iCharacter = int.Parse(attribute.Value);
                                    break;

                                case "part":
                                    equip.eItemPart = (CItem.e_ItemPart)byte.Parse(attribute.Value);
                                    break;

                                case "t_part":
                                    equip.eItemT_Part = (CItem.e_ItemPart)byte.Parse(attribute.Value);
                                    break;

                                case "grade":
                                    equip.btGrade = byte.Parse(attribute.Value);
                                    break;

                                case "option1":
                                    equip.eOptionType1 = (CItem.e_OptionType)byte.Parse(attribute.Value);
                                    break;

                                case "option2":
                                    equip.eOptionType2 = (CItem.e_OptionType)byte.Parse(attribute.Value);
                                    break;

                                // count and count_smelt hold column names of the equip_upgrade
                                // section. PossibleUpgradeItem and PossibleSmeltItem pass them to
                                // GetMaterialCost to read the cost for a level.
                                case "count":
                                    equip.strCountUpgrade = attribute.Value;
                                    break;

                                case "count_smelt":
                                    equip.strCountSmelt = attribute.Value;
                                    break;

                                case "value1":
                                    equip.strValueUpgrade1 = attribute.Value;
                                    break;

                                case "value2":
                                    equip.strValueUpgrade2 = attribute.Value;
                                    break;

                                case "value_smelt1":
                                    equip.strValueSmelt1 = attribute.Value;
                                    break;

                                case "value_smelt2":
                                    equip.strValueSmelt2 = attribute.Value;
                                    break;

                                case "value_spirit":
                                    equip.strValueSpirit = attribute.Value;
                                    break;

                                case "재료":
                                    equip.iMaterialUpgrade = int.Parse(attribute.Value);
                                    break;

                                case "재료_smelt":
                                    equip.iMaterialSmelt = int.Parse(attribute.Value);
                                    break;

                                case "maxlevel":
                                    equip.sMaxLevel = short.Parse(attribute.Value);
                                    break;

                                case "icon":
                                    equip.strIcon = attribute.Value;
                                    break;

                                case "name_code":
                                    equip.iCodeName = int.Parse(attribute.Value);
                                    break;
                            }
						}

                        // Rows without a usable index reach neither table. This continue moves on
                        // to the next row.
                        if (equip.iIndex == 0)
                        {
                            continue;
                        }

                        if (m_dicEquipInfo.ContainsKey(equip.iIndex) == false)
                        {
                            m_dicEquipInfo.Add(equip.iIndex, equip);
                        }

                        // The per-character list takes every row with a non-zero index, even one
                        // whose index was already taken in m_dicEquipInfo.
                        if (m_dicCharEquipInfo.ContainsKey(equip.iCharacter) == false)
                        {
                            m_dicCharEquipInfo.Add(equip.iCharacter, new List<stEquipInfo>());
                        }
                        m_dicCharEquipInfo[equip.iCharacter].Add(equip);
					}
					continue;

                // Each row appends one value to each part it names, so row N gives level N of that
                // part. An empty cell is skipped rather than stored, which moves every later value
                // of that part one level up.
                case "equip_gold":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "weapon":
                                    m_dicEquipGold[CItem.e_ItemPart.weapon].Add(new ANTI_INT(int.Parse(attribute.Value)));
                                    break;

                                case "armor":
                                    m_dicEquipGold[CItem.e_ItemPart.armor].Add(new ANTI_INT(int.Parse(attribute.Value)));
                                    break;

                                case "glove":
                                    m_dicEquipGold[CItem.e_ItemPart.glove].Add(new ANTI_INT(int.Parse(attribute.Value)));
                                    break;

                                case "shoes":
                                    m_dicEquipGold[CItem.e_ItemPart.shoes].Add(new ANTI_INT(int.Parse(attribute.Value)));
                                    break;
                            }
                        }
                    }
                    continue;

                // Each row is one level. Every column except level becomes a key, with one entry
                // appended per row, so entry N-1 of a column belongs to level N.
                case "equip_upgrade":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        string strKey = string.Empty;

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                // This continue moves on to the next attribute. The level number
                                // itself is never stored, so levels follow row order only.
                                case "level":
                                    continue;

                                default:
                                    strKey = attribute.Name.ToString();
                                    if (m_dicEquipMaterial.ContainsKey(strKey) == false)
                                    {
                                        m_dicEquipMaterial.Add(strKey, new List<ANTI_FLOAT>());
                                    }
                                    m_dicEquipMaterial[strKey].Add(new ANTI_FLOAT(float.Parse(attribute.Value, CultureInfo.InvariantCulture)));

                                    // Columns whose name contains "value" are turned into running
                                    // totals: rows holding 5, 7 and 10 are stored as 5, 12 and 22,
                                    // so level 3 reads 22. The other columns keep each row's own
                                    // number.
                                    if (strKey.Contains("value") && 1 < m_dicEquipMaterial[strKey].Count)
                                    {
                                        m_dicEquipMaterial[strKey][m_dicEquipMaterial[strKey].Count - 1].value += m_dicEquipMaterial[strKey][m_dicEquipMaterial[strKey].Count - 2].value;
                                    }
                                    break;
                            }
                        }
                    }
                    continue;

                // pvp_reward rows are kept by index, first row wins.
                case "pvp_reward":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stPvpReward sTemp = new stPvpReward();
                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    sTemp.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "rank_start":
                                    sTemp.iRankStart = int.Parse(attribute.Value);
                                    break;

                                case "rank_end":
                                    sTemp.iRankEnd = int.Parse(attribute.Value);
                                    break;

                                case "rank_per":
                                    sTemp.iRankPer = int.Parse(attribute.Value);
                                    break;

                                case "itemindex1":
                                    sTemp.iItemIndex1 = int.Parse(attribute.Value);
                                    break;

                                case "itemcount1":
                                    sTemp.iItemCount1 = int.Parse(attribute.Value);
                                    break;

                                case "itemindex2":
                                    sTemp.iItemIndex2 = int.Parse(attribute.Value);
                                    break;

                                case "itemcount2":
                                    sTemp.iItemCount2 = int.Parse(attribute.Value);
                                    break;
                            }
                        }

                        if (m_dicPvpReward.ContainsKey(sTemp.iIndex) == false)
                        {
                            m_dicPvpReward.Add(sTemp.iIndex, sTemp);
                        }
                    }
                    continue;

                // pvp_reward_2 rows carry an arena rank tier plus rank, percentage and point
                // thresholds. GetPvpReward_2 checks these thresholds.
                case "pvp_reward_2":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stPvpReward sTemp = new stPvpReward();
                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    sTemp.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "eArenaRank":
                                    sTemp.eArenaRank = (e_ArenaRank)byte.Parse(attribute.Value);
                                    break;

                                case "rank_start":
                                    sTemp.iRankStart = int.Parse(attribute.Value);
                                    break;

                                case "rank_end":
                                    sTemp.iRankEnd = int.Parse(attribute.Value);
                                    break;

                                case "rank_per":
                                    sTemp.iRankPer = int.Parse(attribute.Value);
                                    break;

                                case "rank_point":
                                    sTemp.iRankPoint = int.Parse(attribute.Value);
                                    break;

                                case "itemindex1":
                                    sTemp.iItemIndex1 = int.Parse(attribute.Value);
                                    break;

                                case "itemcount1":
                                    sTemp.iItemCount1 = int.Parse(attribute.Value);
                                    break;

                                case "itemindex2":
                                    sTemp.iItemIndex2 = int.Parse(attribute.Value);
                                    break;

                                case "itemcount2":
                                    sTemp.iItemCount2 = int.Parse(attribute.Value);
                                    break;
                            }
                        }

                        // Rows join their tier's list in file order with no index check. Within a
                        // tier, GetPvpReward_2 returns the first row that matches, so an earlier,
                        // looser row hides later ones.
                        if (m_dicPvpReward_2.ContainsKey(sTemp.eArenaRank) == false)
                        {
                            m_dicPvpReward_2.Add(sTemp.eArenaRank, new List<stPvpReward>());
                        }
                        m_dicPvpReward_2[sTemp.eArenaRank].Add(sTemp);
                    }
                    continue;

                // Both section names go through one parser into the same tables.
                case "Stage_drop":
                case "dungeon_drop":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stDropSet sDropSet = new stDropSet();
                        sDropSet.lstDropItemSet = new List<stDropSetItem>();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "스테이지인덱스":
                                    sDropSet.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "조건":
                                    sDropSet.iCondition = int.Parse(attribute.Value);
                                    break;

                                case "타입":
                                    sDropSet.btMapType = byte.Parse(attribute.Value);
                                    break;

                                case "name_code":
                                    sDropSet.iNameCode = int.Parse(attribute.Value);
                                    break;
                            }
                        }

                        // Slots are read by number: the index attribute, then the percent, min and
                        // max attributes of the same number, until the index attribute for the
                        // next number is missing. Once a slot's index exists, its other three
                        // attributes must exist too, or reading Value throws. A slot whose cells
                        // hold 0 is still stored; GetStageItem and GetHardModePartItem skip it
                        // later.
                        byte btDropIndex = 1;
                        strValue = "드롭인덱스" + btDropIndex;
                        
                        while (level2Element.Attribute(strValue) != null)
                        {
                            stDropSetItem sDropItem = new stDropSetItem();

                            sDropItem.iDropItem = int.Parse(level2Element.Attribute(strValue).Value);

                            strValue = "드롭확률" + btDropIndex;
                            sDropItem.iDropPercent = int.Parse(level2Element.Attribute(strValue).Value);

                            strValue = "드롭Min" + btDropIndex;
                            sDropItem.iDropMin = int.Parse(level2Element.Attribute(strValue).Value);

                            strValue = "드롭Max" + btDropIndex;
                            sDropItem.iDropMax = int.Parse(level2Element.Attribute(strValue).Value);
                            sDropSet.lstDropItemSet.Add(sDropItem);

                            strValue = "드롭인덱스" + (++btDropIndex);
                        }

                        // The first set for a stage index is kept in the main table. A later
                        // duplicate still goes through the bucket sorting below.
                        if (m_dicDropStage.ContainsKey(sDropSet.iIndex) == false)
                        {
                            m_dicDropStage.Add(sDropSet.iIndex, sDropSet);
                        }

                        // Sets whose index falls in a known range also go into a bucket for
                        // GetDungeonDropSet: 13000001 to 13100000 is pvp, 14000001 to 14100000
                        // challenge, 15000001 to 15100000 illusion, 16000001 to 16100000 boss. The
                        // 100-wide blocks from 17000101 to 17001200 go to time1 to time11, so
                        // index 17000250 lands in time2. Indices outside every range reach only
                        // m_dicDropStage.
                        if (sDropSet.iIndex >= 13000001 && sDropSet.iIndex <= 13100000)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.pvp.ToString()].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 14000001 && sDropSet.iIndex <= 14100000)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.challenge.ToString()].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 15000001 && sDropSet.iIndex <= 15100000)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.illusion.ToString()].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 16000001 && sDropSet.iIndex <= 16100000)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.boss.ToString()].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17000101 && sDropSet.iIndex <= 17000200)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "1"].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17000201 && sDropSet.iIndex <= 17000300)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "2"].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17000301 && sDropSet.iIndex <= 17000400)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "3"].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17000401 && sDropSet.iIndex <= 17000500)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "4"].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17000501 && sDropSet.iIndex <= 17000600)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "5"].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17000601 && sDropSet.iIndex <= 17000700)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "6"].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17000701 && sDropSet.iIndex <= 17000800)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "7"].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17000801 && sDropSet.iIndex <= 17000900)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "8"].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17000901 && sDropSet.iIndex <= 17001000)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "9"].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17001001 && sDropSet.iIndex <= 17001100)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "10"].Add(sDropSet);
                        }
                        else if (sDropSet.iIndex >= 17001101 && sDropSet.iIndex <= 17001200)
                        {
                            m_dicDungeonDropSet[stMapInfo.e_Type.time.ToString() + "11"].Add(sDropSet);
                        }
                    }
                    continue;

                // group_item rows name the members of a box group. GetGroupItem draws from these
                // lists, and CalcEquipMaterial appends to them.
                case "group_item":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stGroupInfo groupInfo = new stGroupInfo();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    groupInfo.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "name":
                                    groupInfo.strName = attribute.Value;
                                    break;

                                case "name_code":
                                    groupInfo.iCodeName = int.Parse(attribute.Value);
                                    break;

                                case "icon":
                                    groupInfo.strIcon = attribute.Value;
                                    break;

                                case "icon2":
                                    groupInfo.strIcon2 = attribute.Value;
                                    break;

                                case "option":
                                    groupInfo.strOption = attribute.Value;
                                    break;

                                case "option_code":
                                    groupInfo.iCodeOption = int.Parse(attribute.Value);
                                    break;

                                case "explain":
                                    groupInfo.strExplain = attribute.Value;
                                    break;

                                case "explain_code":
                                    groupInfo.iCodeExplain = int.Parse(attribute.Value);
                                    break;

                                case "grade":
                                    groupInfo.btGrade = byte.Parse(attribute.Value);
                                    break;

                                case "smelt":
                                    groupInfo.btSmelt = byte.Parse(attribute.Value);
                                    break;
                            }
                        }

                        // Members are read from item1, item2 and so on until one is missing. A
                        // group with no item attributes keeps its constructed list, which
                        // GetGroupItem cannot draw from.
                        byte btItemIndex = 1;
                        strValue = "item" + btItemIndex;
                        if (level2Element.Attribute(strValue) != null)
                        {
                            while (level2Element.Attribute(strValue) != null)
                            {
                                groupInfo.lstItem.Add(int.Parse(level2Element.Attribute(strValue).Value));

                                strValue = "item" + (++btItemIndex);
                            }
                        }

                        if (m_dicGroupInfo.ContainsKey(groupInfo.iIndex) == false)
                        {
                            m_dicGroupInfo.Add(groupInfo.iIndex, groupInfo);
                        }
                    }
                    continue;

                // pet rows are stored by index only. GetItemType reports them as pet, and
                // getRarity gives them no grade.
                case "pet":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stItemPetInfo stTemp = new stItemPetInfo();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    stTemp.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "name_code":
                                    stTemp.iCodeName = int.Parse(attribute.Value);
                                    break;

                                case "icon":
                                    stTemp.strIcon = attribute.Value;
                                    break;

                                case "explain_code":
                                    stTemp.iCodeExplain = int.Parse(attribute.Value);
                                    break;

                                case "petindex":
                                    stTemp.iPetIndex = int.Parse(attribute.Value);
                                    break;

                                case "option_code":
                                    stTemp.iCodeOption = int.Parse(attribute.Value);
                                    break;
                            }
                        }

                        if (m_dicItemPetInfo.ContainsKey(stTemp.iIndex) == false)
                        {
                            m_dicItemPetInfo.Add(stTemp.iIndex, stTemp);
                        }
                    }
                    continue;
                // character rows are stored by index. getRarity reads their grade.
                case "character":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stItemChaInfo stTemp = new stItemChaInfo();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    stTemp.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "name":
                                    stTemp.strName = attribute.Value;
                                    break;

                                case "name_code":
                                    stTemp.iCodeName = int.Parse(attribute.Value);
                                    break;

                                case "icon":
                                    stTemp.strIcon = attribute.Value;
                                    break;

                                case "sell_price":
                                    stTemp.iSellPrice = int.Parse(attribute.Value);
                                    break;

                                case "option":
                                    stTemp.strOption = attribute.Value;
                                    break;

                                case "option_code":
                                    stTemp.iCodeOption = int.Parse(attribute.Value);
                                    break;

                                case "explain":
                                    stTemp.strExplain = attribute.Value;
                                    break;

                                case "explain_code":
                                    stTemp.iCodeExplain = int.Parse(attribute.Value);
                                    break;

                                case "characterindex":
                                    stTemp.iCharacterIndex = int.Parse(attribute.Value);
                                    break;

                                case "characterpart":
                                    stTemp.iCharacterPart = int.Parse(attribute.Value);
                                    break;

                                case "grade":
                                    stTemp.btGrade = byte.Parse(attribute.Value);
                                    break;
                            }
                        }
                        if (m_dicItemChaInfo.ContainsKey(stTemp.iIndex) == false)
                        {
                            m_dicItemChaInfo.Add(stTemp.iIndex, stTemp);
                        }
                    }
                    continue;

                // dicPercentSum keeps a running total of iPercent per parent within this section
                // only. Rows of 4000 and 3000 under one parent get iPercentSum 4000 and 7000.
                case "etc_percent":
                    Dictionary<int, int> dicPercentSum = new Dictionary<int,int>();
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stGachaItem sTemp = new stGachaItem();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "parent":
                                    sTemp.iType = int.Parse(attribute.Value);
                                    break;

                                case "iItemIndex":
                                    sTemp.iItemIndex = int.Parse(attribute.Value);
                                    break;

                                case "iItemCount":
                                    sTemp.iItemCount = int.Parse(attribute.Value);
                                    break;

                                case "iPercent":
                                    sTemp.iPercent = int.Parse(attribute.Value);
                                    break;

                                case "mileage":
                                    sTemp.iMileage = int.Parse(attribute.Value);
                                    break;
                            }
                        }

                        // Rows whose parent cell is missing or 0 are dropped before they touch
                        // either the running total or the grouped lists.
                        if (sTemp.iType == 0)
                            continue;

                        if (dicPercentSum.ContainsKey(sTemp.iType) == false)
                        {
                            dicPercentSum.Add(sTemp.iType, 0);
                        }
                        dicPercentSum[sTemp.iType] += sTemp.iPercent;
                        sTemp.iPercentSum = dicPercentSum[sTemp.iType];
                        if (m_dicEtcPercentItem.ContainsKey(sTemp.iType) == false)
                        {
                            m_dicEtcPercentItem.Add(sTemp.iType, new List<stGachaItem>());
                        }
                        m_dicEtcPercentItem[sTemp.iType].Add(sTemp);
                    }
                    continue;

                // emblem rows feed GetEmblem, GetEmblemList, GetItemType and the per-type lists
                // walked by CheckEmblemList.
                case "emblem":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        cEmblem stTemp = new cEmblem();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    stTemp.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "order":
                                    stTemp.iOrder = int.Parse(attribute.Value);
                                    break;

                                case "eType":
                                    stTemp.eType = (cEmblem.e_Type)byte.Parse(attribute.Value);
                                    break;

                                case "eSubType":
                                    stTemp.eSubType = (cEmblem.e_SubType)byte.Parse(attribute.Value);
                                    break;

                                case "lCount":
                                    stTemp.lCount = long.Parse(attribute.Value);
                                    break;

                                case "strIcon":
                                    stTemp.strIcon = attribute.Value;
                                    break;

                                case "iSubCount":
                                    stTemp.iSubCount = int.Parse(attribute.Value);
                                    break;

                                case "iCodeName":
                                    stTemp.iCodeName = int.Parse(attribute.Value);
                                    break;

                                case "iCodeCaption":
                                    stTemp.iCodeCaption = int.Parse(attribute.Value);
                                    break;

                                case "eOptionType":
                                    stTemp.eOptionType = (CItem.e_OptionType)byte.Parse(attribute.Value);
                                    break;

                                case "eOptionType2":
                                    stTemp.eOptionType2 = (CItem.e_OptionType)byte.Parse(attribute.Value);
                                    break;

                                case "eOptionType3":
                                    stTemp.eOptionType3 = (CItem.e_OptionType)byte.Parse(attribute.Value);
                                    break;

                                case "fValue":
                                    stTemp.fValue = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
                                    break;

                                case "iCodeStats":
                                    stTemp.iCodeStats = int.Parse(attribute.Value);
                                    break;
                            }
                        }

                        // Every row goes into the list and into its type list, even one whose
                        // index repeats. Only the index dictionary keeps just the first.
                        m_lstEmblem.Add(stTemp);

                        if (m_dicEmblem.ContainsKey(stTemp.iIndex) == false)
                        {
                            m_dicEmblem.Add(stTemp.iIndex, stTemp);
                        }

                        if (m_dicSortTypeEmblem.ContainsKey(stTemp.eType) == false)
                        {
                            m_dicSortTypeEmblem.Add(stTemp.eType, new List<cEmblem>());
                        }
                        m_dicSortTypeEmblem[stTemp.eType].Add(stTemp);
                    }
                    continue;

                // skin rows are stored by index. getRarity gives every skin the fixed rarity 8.
                case "skin":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        stSkinInfo stTemp = new stSkinInfo();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    stTemp.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "iCodeName":
                                    stTemp.iCodeName = int.Parse(attribute.Value);
                                    break;

                                case "strModel":
                                    stTemp.strModel = attribute.Value;
                                    break;

                                case "iSkinIndex":
                                    stTemp.iSkinIndex = int.Parse(attribute.Value);
                                    break;

                                case "iCharacterIndex":
                                    stTemp.iCharacterIndex = int.Parse(attribute.Value);
                                    break;

                                case "icon":
                                    stTemp.strIcon = attribute.Value;
                                    break;
                            }
                        }

                        if (m_dicSkinInfo.ContainsKey(stTemp.iIndex) == false)
                        {
                            m_dicSkinInfo.Add(stTemp.iIndex, stTemp);
                        }
                    }
                    continue;

                // sameitem rows keep only their index and a numbered list item1, item2 and so on,
                // read until one is missing.
                case "sameitem":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        cSameItem stTemp = new cSameItem();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    stTemp.iIndex = int.Parse(attribute.Value);
                                    break;
                            }
                        }

                        byte btItemIndex = 1;
                        strValue = "item" + btItemIndex;
                        if (level2Element.Attribute(strValue) != null)
                        {
                            while (level2Element.Attribute(strValue) != null)
                            {
                                stTemp.lstItem.Add(int.Parse(level2Element.Attribute(strValue).Value));

                                strValue = "item" + (++btItemIndex);
                            }
                        }

                        if (m_dicSameItem.ContainsKey(stTemp.iIndex) == false)
                        {
                            m_dicSameItem.Add(stTemp.iIndex, stTemp);
                        }
                    }
                    continue;

                // event rows keep a start and end time, shop items and banner names. Their item
                // lists are filled by the event_item section that follows.
                case "event":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        cEvent stTemp = new cEvent();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "index":
                                    stTemp.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "name_code":
                                    stTemp.iNameCode = int.Parse(attribute.Value);
                                    break;

                                case "type":
                                    stTemp.eType = (cEvent.e_Type)byte.Parse(attribute.Value);
                                    break;

                                case "itemindex":
                                    stTemp.iItemIndex = int.Parse(attribute.Value);
                                    break;

                                // Times are stored as numbers in yyyyMMddHHmmss form. GetEvent
                                // compares them directly with the server time in the same form.
                                case "start_time":
                                    stTemp.lStartTime = long.Parse(attribute.Value);
                                    break;

                                case "end_time":
                                    stTemp.lEndTime = long.Parse(attribute.Value);
                                    break;

                                // Only the value 1 marks an event as needing lunar conversion.
                                // Such events stay out of GetEvent() until their bConvertedLunar
                                // flag is true.
                                case "event_lunar":
                                    stTemp.bNeedConvertLunar = int.Parse(attribute.Value) == 1;
                                    break;

                                case "shop_item":
                                    stTemp.iShopItem = int.Parse(attribute.Value);
                                    break;

                                case "shop_item2":
                                    stTemp.iShopItem2 = int.Parse(attribute.Value);
                                    break;

                                case "banner_ui_1":
                                    stTemp.strBannerUI_1 = attribute.Value;
                                    break;

                                case "banner_ui_2":
                                    stTemp.strBannerUI_2 = attribute.Value;
                                    break;

                                case "banner_ui_1_en":
                                    stTemp.strBannerUI_1_en = attribute.Value;
                                    break;

                                case "banner_ui_2_en":
                                    stTemp.strBannerUI_2_en = attribute.Value;
                                    break;

                                case "banner_ui_1_jp":
                                    stTemp.strBannerUI_1_jp = attribute.Value;
                                    break;

                                case "banner_ui_2_jp":
                                    stTemp.strBannerUI_2_jp = attribute.Value;
                                    break;
                            }
                        }

                        if (m_dicEvent.ContainsKey(stTemp.iIndex) == false)
                        {
                            m_dicEvent.Add(stTemp.iIndex, stTemp);
                        }
                    }
                    continue;

                // event_item rows are not stored on their own. Each one is attached to an already
                // loaded event.
                case "event_item":
                    foreach (XElement level2Element in level1Element.Elements())
                    {
                        cEvent.cEventItem stTemp = new cEvent.cEventItem();

                        foreach (XAttribute attribute in level2Element.Attributes())
                        {
                            if (string.IsNullOrEmpty(attribute.Value))
                                continue;

                            string eAttributeName = attribute.Name.ToString();
                            switch (eAttributeName)
                            {
                                case "group":
                                    stTemp.iGroup = int.Parse(attribute.Value);
                                    break;

                                case "index":
                                    stTemp.iIndex = int.Parse(attribute.Value);
                                    break;

                                case "type":
                                    stTemp.btType = byte.Parse(attribute.Value);
                                    break;

                                case "itemindex":
                                    stTemp.iItemIndex = int.Parse(attribute.Value);
                                    break;

                                case "itemcount":
                                    stTemp.iItemCount = int.Parse(attribute.Value);
                                    break;

                                case "price":
                                    stTemp.iPrice = int.Parse(attribute.Value);
                                    break;

                                case "maxcount":
                                    stTemp.iMaxCount = int.Parse(attribute.Value);
                                    break;

                                case "sendcode":
                                    stTemp.iSendCode = int.Parse(attribute.Value);
                                    break;
                            }
                        }

                        // An item joins the event whose index equals its group. Items whose event
                        // is not loaded yet are dropped, so the event section must come before
                        // event_item in the file.
                        if (m_dicEvent.ContainsKey(stTemp.iGroup))
                        {
                            m_dicEvent[stTemp.iGroup].lstEventItem.Add(stTemp);
                        }
                    }
                    continue;
            }
        }

        // RemoveAll strips the parsed tree once every section has been copied into the tables.
        // Assigning null only clears this local parameter.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

	public override void Update()
	{
    }

    /// <summary>
    /// Comparison for List.Sort that orders by grade and then by part. It returns partA - partB +
    /// 100 * (gradeA - gradeB). Grade 1 part 3 against grade 2 part 0 gives 3 - 0 - 100 = -97, so
    /// the grade 1 row sorts first. With equal grades the lower part value comes first. Grade only
    /// decides the order while part values differ by less than 100.
    /// </summary>
    public static int SortByGrade(stEquipInfo a, stEquipInfo b)
    {
        int value1 = a.btGrade * 100;
        int value2 = b.btGrade * 100;

        return (int)a.eItemPart - (int)b.eItemPart - (int)(value2 - value1);
    }

    /// <summary>
    /// Builds the material table from the equipment table and files each material into the box
    /// groups of etc items. It runs once per instance. It needs the character control loaded,
    /// because only equipment and materials of active characters are used. It also needs
    /// LoadItemTable to have run, because it reads the equipment, etc and group tables. Until it
    /// runs, GetItemType, GetMaterialInfo and ActiveCharacterMaterial know no materials.
    /// </summary>
    public void CalcEquipMaterial()
    {
        if (m_bCalcEquipMaterial == true)
        {
            return;
        }
        // The flag is set before any work is done, so an exception part way through does not lead
        // to a retry on the next call.
        m_bCalcEquipMaterial = true;

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(EControlID.CI_CHARACTER_CONTROL);

        List<stCharacterInfo> lstCharacterInfo = new List<stCharacterInfo>();
        lstCharacterInfo.AddRange(pCharacterControl.dicActiveCharacter.Values);

        // 재료 매칭
        foreach (int iChar in m_dicCharEquipInfo.Keys)
        {
            // Each character's equipment list is sorted by grade and then part, as SortByGrade
            // defines. GetCharEquipList returns these sorted lists.
            m_dicCharEquipInfo[iChar].Sort(SortByGrade);
        }

        // Every equipment row of an active character yields two materials with the same name code,
        // icon, grade and character: its upgrade material with btSmelt 0 and its smelt material
        // with btSmelt 1. btGroup carries the row's t_part value.
        foreach (int iKey in m_dicEquipInfo.Keys)
        {
            stEquipInfo sTemp = m_dicEquipInfo[iKey];
            stCharacterInfo stParam = pCharacterControl.GetCharacterInfo(sTemp.iCharacter);
            if (stParam.bActive == false)
            {
                continue;
            }

            stMaterialInfo stTemp = new stMaterialInfo();
            stTemp.iIndex = sTemp.iMaterialUpgrade;
            stTemp.iCodeName = sTemp.iCodeName;
            // The second name code differs between the upgrade row and the smelt row. The option
            // and explain codes are the same for both.
            stTemp.iCodeName2 = 32201461;
            stTemp.iCodeOption = 20000080;
            stTemp.iCodeExplain = 30006003;
            stTemp.strIcon = sTemp.strIcon;
            stTemp.btGroup = (byte)sTemp.eItemT_Part;
            stTemp.btGrade = sTemp.btGrade;
            stTemp.btSmelt = 0;
            stTemp.iCharacterIndex = sTemp.iCharacter;

            // This Add throws if two equipment rows share an upgrade index, or if an upgrade index
            // equals an earlier smelt index. A smelt index already present is not added again.
            m_dicMaterialInfo.Add(stTemp.iIndex, stTemp);

            stTemp = new stMaterialInfo();
            stTemp.iIndex = sTemp.iMaterialSmelt;
            stTemp.iCodeName = sTemp.iCodeName;
            stTemp.iCodeName2 = 32201000;
            stTemp.iCodeOption = 20000080;
            stTemp.iCodeExplain = 30006003;
            stTemp.strIcon = sTemp.strIcon;
            stTemp.btGroup = (byte)sTemp.eItemT_Part;
            stTemp.btGrade = sTemp.btGrade;
            stTemp.btSmelt = 1;
            stTemp.iCharacterIndex = sTemp.iCharacter;

            if (m_dicMaterialInfo.ContainsKey(stTemp.iIndex) == false)
            {
                m_dicMaterialInfo.Add(stTemp.iIndex, stTemp);
            }
        }

        // Etc item indices tested for grade 1 and 2 upgrade materials. The conditions below pair
        // each 42xxxx index with grade 1 and each 43xxxx index with grade 2.
        int[] arrIndex = { 420001, 420002, 420003, 420004, 420005, 420006, 420007, 430001, 430002, 430003, 430004, 430005, 430006, 430007 };
        Dictionary<int, int> dicGroupIndex = new Dictionary<int, int>();

        foreach (int iKey in m_dicMaterialInfo.Keys)
        {
            stMaterialInfo sMatInfo = m_dicMaterialInfo[iKey];

            // Equipment rows without a material index produce key 0, and that entry is skipped
            // here.
            if (sMatInfo.iIndex == 0)
            {
                continue;
            }

            stCharacterInfo sCharInfo = pCharacterControl.GetCharacterInfo(m_dicMaterialInfo[iKey].iCharacterIndex);
            if (sCharInfo.bActive == false)
            {
                continue;
            }

            // 강화재료일때
            if (sMatInfo.btSmelt == 0 && (sMatInfo.btGrade == 1 || sMatInfo.btGrade == 2))
            {
                // A grade 1 or 2 upgrade material can land in several boxes at once: always the
                // common box of its grade, the one box whose tank/dealer type equals the
                // character's eTankDeal, and the one box of the character's gender. A grade 2
                // material of a male physical tank is added to the groups of 430001, 430002 and
                // 430006.
                for (int i = 0; i < arrIndex.Length; ++i)
                {
                    int iEtcIndex = arrIndex[i];
                    bool bCondition = false;

                    // 고급,최고급 공통아이템
                    if ((iEtcIndex == 420001 && sMatInfo.btGrade == 1) || (iEtcIndex == 430001 && sMatInfo.btGrade == 2))
                    {
                        bCondition = true;
                    }

                    // 최고급 탱커물리
                    if ((iEtcIndex == 420002 && sCharInfo.eTankDeal == stCardInfo.e_TankDeal.tankPhysics && sMatInfo.btGrade == 1) ||
                        (iEtcIndex == 430002 && sCharInfo.eTankDeal == stCardInfo.e_TankDeal.tankPhysics && sMatInfo.btGrade == 2))
                    {
                        bCondition = true;
                    }

                    // 최고급 딜러물리
                    if ((iEtcIndex == 420003 && sCharInfo.eTankDeal == stCardInfo.e_TankDeal.dealerPhysics && sMatInfo.btGrade == 1) ||
                        (iEtcIndex == 430003 && sCharInfo.eTankDeal == stCardInfo.e_TankDeal.dealerPhysics && sMatInfo.btGrade == 2))
                    {
                        bCondition = true;
                    }

                    // 최고급 탱커마법
                    if ((iEtcIndex == 420004 && sCharInfo.eTankDeal == stCardInfo.e_TankDeal.tankMagic && sMatInfo.btGrade == 1) ||
                        (iEtcIndex == 430004 && sCharInfo.eTankDeal == stCardInfo.e_TankDeal.tankMagic && sMatInfo.btGrade == 2))
                    {
                        bCondition = true;
                    }

                    // 최고급 딜러마법
                    if ((iEtcIndex == 420005 && sCharInfo.eTankDeal == stCardInfo.e_TankDeal.dealerMagic && sMatInfo.btGrade == 1) ||
                        (iEtcIndex == 430005 && sCharInfo.eTankDeal == stCardInfo.e_TankDeal.dealerMagic && sMatInfo.btGrade == 2))
                    {
                        bCondition = true;
                    }

                    // 최고급 남
                    if ((iEtcIndex == 420006 && sCharInfo.eGender == stCharacterInfo.e_Gender.male && sMatInfo.btGrade == 1) ||
                        (iEtcIndex == 430006 && sCharInfo.eGender == stCharacterInfo.e_Gender.male && sMatInfo.btGrade == 2))
                    {
                        bCondition = true;
                    }

                    // 최고급 여
                    if ((iEtcIndex == 420007 && sCharInfo.eGender == stCharacterInfo.e_Gender.female && sMatInfo.btGrade == 1) ||
                        (iEtcIndex == 430007 && sCharInfo.eGender == stCharacterInfo.e_Gender.female && sMatInfo.btGrade == 2))
                    {
                        bCondition = true;
                    }

                    // 조건에 맞춰서 상자 생성
                    if (bCondition == true)
                    {
                        // The etc item's iLinkGroup names the group that receives the material.
                        // The group's item list is shared with the stored table, so this Add
                        // changes what GetStageItem and GetGroupItem draw from later.
                        stEtcInfo sTemp = GetEtcInfo(iEtcIndex);
                        stGroupInfo sInside = GetGroupInfo(sTemp.iLinkGroup);
                        sInside.lstItem.Add(sMatInfo.iIndex);
                    }
                }
            }
            else // 승급석일때
            {
                // Smelt materials and grade 3 upgrade materials each go to one box: smelt grade 1
                // to 421001, smelt grade 2 to 431001, upgrade grade 3 to 431002, smelt grade 3 to
                // 431003. A material that matches none of these, such as a smelt material of grade
                // 4, keeps index 0, and GetEtcInfo(0) is used for it.
                int iEtcIndex = 0;

                // 고급승급석
                if (sMatInfo.btSmelt == 1 && sMatInfo.btGrade == 1)
                {
                    iEtcIndex = 421001;             
                }
                // 최고급승급석
                else if (sMatInfo.btSmelt == 1 && sMatInfo.btGrade == 2)
                {
                    iEtcIndex = 431001;
                }
                // 재련석-상급장비재련석
                else if(sMatInfo.btSmelt==0&&sMatInfo.btGrade == 3)
                {
                    iEtcIndex = 431002; 
                }
                // 승급석 - 상급장비승급석
                else if(sMatInfo.btSmelt==1&&sMatInfo.btGrade == 3)
                {
                    iEtcIndex = 431003;        
                }

                // 조건에 맞춰서 상자 생성
                {
                    stEtcInfo sTemp = GetEtcInfo(iEtcIndex);
                    stGroupInfo sInside = GetGroupInfo(sTemp.iLinkGroup);
                    sInside.lstItem.Add(sMatInfo.iIndex);
                }

                // 승급-수호의원석, 재련-수호의갑옷석
                if (sMatInfo.btGrade == 3)
                {
                    // Every grade 3 material, upgrade or smelt, is also added to the group of
                    // 431004, so it sits in two boxes.
                    if (sMatInfo.btSmelt == 0 || sMatInfo.btSmelt == 1)
                    {
                        iEtcIndex = 431004;
                        {
                            stEtcInfo sTemp = GetEtcInfo(iEtcIndex);
                            stGroupInfo sInside = GetGroupInfo(sTemp.iLinkGroup);
                            sInside.lstItem.Add(sMatInfo.iIndex);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tells whether any drop row can apply. A row matches when its monster index is 0 or equals
    /// iIndex, its condition equals eCondition, and its grade is 0 or at most btGrade. Unlike
    /// GetRandDropItem, this ignores event indices and percentages, so a row with percent 0 still
    /// counts.
    /// </summary>
    public bool CheckDropItem(int iIndex, byte btGrade, stDropItem.e_DropCondition eCondition)
    {
        bool bCheck = false;
        for (int i = 0; i < m_lstDropItem.Count;++i )
        {
            if(m_lstDropItem[i].iMonsterIndex==0 || m_lstDropItem[i].iMonsterIndex==iIndex )
            {
                if (m_lstDropItem[i].eCondition == eCondition)
                {
                    if (m_lstDropItem[i].btGrade == 0 || m_lstDropItem[i].btGrade <= btGrade)
                    {
                        bCheck = true;
                        break;
                    }
                }
            }
        }

        return bCheck;
    }

    /// <summary>
    /// Picks one drop row by a weighted roll. iRandom runs from 0 to 999, and the percentages of
    /// eligible rows, in tenths of a percent, are added in list order until the total exceeds the
    /// roll. With eligible rows of 30 and 50, roll 29 picks the first, roll 60 picks the second
    /// (total 80), and roll 85 picks neither, so m_sTempDropItem is returned. Rows are eligible by
    /// the same monster, condition and grade rules as CheckDropItem.
    /// </summary>
    public stDropItem GetRandDropItem(int iIndex, byte btGrade, stDropItem.e_DropCondition eCondition, int iEventIndex = 0)
    {
        int iRandom = UnityEngine.Random.Range(0, 1000);
        int iPercent = 0;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;

        List<cShopTab> lstShopTab = null;
        // Shop tab 7 gates the rows of event 15. They join the roll only for hunter rank above 10
        // while the tab's first entry has an item index below 1.
        if (pShopSaveInfo.dicShopTab.ContainsKey(7))
        {
            lstShopTab = pShopSaveInfo.dicShopTab[7];
        }
        for (int i = 0; i < m_lstDropItem.Count; ++i)
        {
            if (m_lstDropItem[i].iEventIndex == 0 || (pUserInfo.sHunterRank > 10 && m_lstDropItem[i].iEventIndex == 15 && lstShopTab != null && lstShopTab[0].iItemIndex < 1))
            {
                if (m_lstDropItem[i].iMonsterIndex == 0 || m_lstDropItem[i].iMonsterIndex == iIndex)
                {
                    if (m_lstDropItem[i].eCondition == eCondition)
                    {
                        if (m_lstDropItem[i].btGrade == 0 || m_lstDropItem[i].btGrade <= btGrade)
                        {
                            iPercent += m_lstDropItem[i].iPercent;
                            if (iPercent > iRandom)
                            {
                                
                                return m_lstDropItem[i];
                            }
                        }
                    }
                }
            }
            else if (CSingleton<CGlobalUI>.Instance.m_bEventDropOn == true && GetCurrentDropEvent() != null && GetCurrentDropEvent().iIndex == m_lstDropItem[i].iEventIndex && pUserInfo.GetEntryCount(m_lstDropItem[i].iEventIndex, 0) == 0)
            {
                // Reached by event rows that failed the first test. Such a row is returned
                // outright, with no roll and no monster, condition or grade check, when the global
                // event-drop flag is on, the current drop event has the row's event index, and the
                // user's entry count for it is 0. Clearing the flag allows only one such drop
                // until the flag is set again. The current drop event comes from the list built by
                // the last GetEvent() call.
                CSingleton<CGlobalUI>.Instance.m_bEventDropOn = false;
                return m_lstDropItem[i];
            }
        }
        
        return m_sTempDropItem;
    }

    /// <summary>
    /// Wraps GetRandDropItem in a one-element list. An upgrade drop the player can no longer use is
    /// swapped for a gold drop on monster 200014, or for a fever drop on any other monster.
    /// </summary>
    public List<stDropItem> GetRandDropItems(int iIndex, byte btGrade, stDropItem.e_DropCondition eCondition)
    {
        List<stDropItem> lstItem = new List<stDropItem>();

        stDropItem stTemp = GetRandDropItem(iIndex, btGrade, eCondition);

        if (stTemp.eType == stDropItem.e_ItemType.upgrade)
        {
            stEquipInfo stEquip = GetEquipInfo(stTemp.iItemIndex);
            if (stEquip.iIndex != 0)
            {
                // The slot is the last two digits of the equipment index, and the player's own
                // piece is (character index + 1) * 100 + slot. Equipment 305 maps to 305 for
                // character index 2 and to 105 for index 0. When that piece is already at or above
                // its max level, the drop is replaced.
                int iSlot = stEquip.iIndex % 100;
                int iCharacter_EquipItemIndex = (CSingleton<CClient>.Instance.pUser.pUserInfo.iCharacterIndex + 1) * 100 + iSlot;

                stEquipInfo stEquip2 = GetEquipInfo(iCharacter_EquipItemIndex);
                short sLevel = CSingleton<CClient>.Instance.pUser.pUserInfo.GetEquipLevel(iCharacter_EquipItemIndex);
                if (stEquip2.sMaxLevel <= sLevel)
                {
                    if (iIndex == 200014)
                    {
                        // GetTypeItem returns the first row of that type in file order, whatever
                        // its monster or event, or the default row if there is none.
                        stTemp = GetTypeItem(stDropItem.e_ItemType.gold);
                    }
                    else
                    {
                        stTemp = GetTypeItem(stDropItem.e_ItemType.fever);
                    }
                }
            }
        }

        lstItem.Add(stTemp);

        if (iIndex == 200002 || iIndex == 200014)
        {
            return lstItem;
        }

        return lstItem;
    }
    

    /// <summary>
    /// Comparison that puts rarer items first. It returns -1 when a is rarer and 1 otherwise, never
    /// 0, so two items of equal rarity are never reported as equal.
    /// </summary>
    public int RaritySort(int a, int b)
    {
        byte rarityA = getRarity(a);
        byte rarityB = getRarity(b);

        return rarityA > rarityB ? -1 : 1;
    }

    /// <summary>
    /// Looks the item up through GetItemType and reads the grade from the matching table. Skins,
    /// emblems and groups count as 8; pets and unknown indices count as 0. Materials only have a
    /// grade after CalcEquipMaterial has run.
    /// </summary>
    byte getRarity(int iKey)
    {
        byte itemRare = 0;

        switch (GetItemType(iKey))
        {
            case CItem.e_Type.rune:
                stRuneInfo rinfo = GetRuneInfo(iKey);
                itemRare = (byte)rinfo.eGrade;
                break;

            case CItem.e_Type.material:
                stMaterialInfo minfo = GetMaterialInfo(iKey);
                itemRare = minfo.btGrade;
                break;

            case CItem.e_Type.etc:
                stEtcInfo stEInfo = GetEtcInfo(iKey);
                itemRare = stEInfo.btGrade;
                break;

            case CItem.e_Type.part:
                stPartInfo pinfo = GetPartInfo(iKey);
                itemRare = pinfo.btGrade;
                break;

            case CItem.e_Type.guildrelic:
                stGuildRelicInfo stGuildRelicInfo = GetGuildRelicInfo(iKey);
                itemRare = stGuildRelicInfo.btGrade;
                break;

            case CItem.e_Type.relic:
                stRelicInfo stRelicInfo = GetRelicInfo(iKey);
                itemRare = stRelicInfo.btGrade;
                break;

            case CItem.e_Type.character:
                stItemChaInfo stItemChaInfo = GetItemChaInfo(iKey);
                itemRare = stItemChaInfo.btGrade;
                break;

            case CItem.e_Type.skin:
                itemRare = 8;
                break;

            case CItem.e_Type.emblem:
                itemRare = 8;
                break;

            case CItem.e_Type.group:
                itemRare = 8;
                break;
        }

        return itemRare;
    }

	/// <summary>
	/// Returns the first row of the given type in file order, ignoring monster, condition, grade
	/// and event. GetRandDropItems uses it to pick its gold or fever substitute.
	/// </summary>
	public stDropItem GetTypeItem(stDropItem.e_ItemType eType)
	{
		for(int i=0;i<m_lstDropItem.Count;++i)
		{
			if(m_lstDropItem[i].eType == eType)
			{
				return m_lstDropItem[i];
			}
		}

		return m_sTempDropItem;
	}

    /// <summary>
    /// Linear search by row index. The first row in file order wins, and the default row is
    /// returned when none matches.
    /// </summary>
    public stDropItem GetDropItemIndex(int iIndex)
    {
        for (int i = 0; i < m_lstDropItem.Count; ++i)
        {
            if (m_lstDropItem[i].iIndex == iIndex)
            {
                return m_lstDropItem[i];
            }
        }

        return m_sTempDropItem;
    }

    /// <summary>
    /// Linear search by event index. Passing 0 returns the first ordinary, non-event row.
    /// </summary>
    public stDropItem GetDropItemEventIndex(int iIndex)
    {
        for (int i = 0; i < m_lstDropItem.Count; ++i)
        {
            if (m_lstDropItem[i].iEventIndex == iIndex)
            {
                return m_lstDropItem[i];
            }
        }

        return m_sTempDropItem;
    }
	
	/// <summary>
	/// Each lookup below returns the stored entry or, on a miss, the shared default of its type.
	/// Callers compare the index field with 0 to tell the two apart.
	/// </summary>
	public stRuneInfo GetRuneInfo(int iIndex)
	{
		if(m_dicRuneInfo.ContainsKey(iIndex))
		{
			return m_dicRuneInfo[iIndex];
		}
		return m_sTempRuneInfo;
	}

	public stPartInfo GetPartInfo(int iIndex)
	{
		if(m_dicPartInfo.ContainsKey(iIndex))
		{
			return m_dicPartInfo[iIndex];
		}
		
		return m_sTempPartInfo;
	}

	public stRelicInfo GetRelicInfo(int iIndex)
	{
		if(m_dicRelicInfo.ContainsKey(iIndex))
		{
			return m_dicRelicInfo[iIndex];
		}
		return m_sTempRelricInfo;
	}

    public stGuildRelicInfo GetGuildRelicInfo(int iIndex)
    {
        if (m_dicGuildRelicInfo.ContainsKey(iIndex))
        {
            return m_dicGuildRelicInfo[iIndex];
        }
        return m_sTempGuildRelicInfo;
    }

    public stItemPetInfo GetItemPetInfo(int iIndex)
    {
        if (m_dicItemPetInfo.ContainsKey(iIndex))
        {
            return m_dicItemPetInfo[iIndex];
        }
        return m_sTempItemPetInfo;
    }

    public stItemChaInfo GetItemChaInfo(int iIndex)
    {
        if (m_dicItemChaInfo.ContainsKey(iIndex))
        {
            return m_dicItemChaInfo[iIndex];
        }
        return m_sTempItemChaInfo;
    }

    public stEquipInfo GetEquipInfo(int iIndex)
    {
        if (m_dicEquipInfo.ContainsKey(iIndex))
        {
            return m_dicEquipInfo[iIndex];
        }
        return m_sTempEquipInfo;
    }

    /// <summary>
    /// Linear scan in dictionary enumeration order that returns the first row with this character
    /// and part. Other rows with the same pair are never returned here. PossibleUpgradeItem and
    /// PossibleSmeltItem rely on this lookup.
    /// </summary>
    public stEquipInfo GetEquipInfo(int iCharacterIndex, CItem.e_ItemPart ePart)
    {
        foreach(int iKey in m_dicEquipInfo.Keys)
        {
            if(m_dicEquipInfo[iKey].iCharacter == iCharacterIndex
                && m_dicEquipInfo[iKey].eItemPart == ePart)
            {
                return m_dicEquipInfo[iKey];
            }
        }

        return m_sTempEquipInfo;
    }

    public stMaterialInfo GetMaterialInfo(int iIndex)
    {
        if (m_dicMaterialInfo.ContainsKey(iIndex))
        {
            return m_dicMaterialInfo[iIndex];
        }
        return m_sTempMaterialInfo;
    }

	public stEtcInfo GetEtcInfo(int iIndex)
	{
		if(m_dicEtcInfo.ContainsKey(iIndex))
		{
			return m_dicEtcInfo[iIndex];
		}
		return m_sTempEtcInfo;
	}

    public stGroupInfo GetGroupInfo(int iIndex)
    {
        if (m_dicGroupInfo.ContainsKey(iIndex))
        {
            return m_dicGroupInfo[iIndex];
        }
        return m_sTempGroupInfo;
    }

    public stSkinInfo GetSkinInfo(int iIndex)
    {
        if (m_dicSkinInfo.ContainsKey(iIndex))
        {
            return m_dicSkinInfo[iIndex];
        }
        return m_sTempSkinInfo;
    }

    /// <summary>
    /// Finds the table an index belongs to by testing the tables in a fixed order, material first
    /// and group last. An index present in two tables reports the earlier one, and an index in none
    /// gives e_Type.max. Materials only appear after CalcEquipMaterial has run.
    /// </summary>
    public CItem.e_Type GetItemType(int iIndex)
	{
		if(m_dicMaterialInfo.ContainsKey(iIndex))
		{
			return CItem.e_Type.material;
		}
		else if(m_dicEtcInfo.ContainsKey(iIndex))
		{
			return CItem.e_Type.etc;
		}
		else if(m_dicPartInfo.ContainsKey(iIndex))
		{
			return CItem.e_Type.part;
		}
		else if(m_dicRelicInfo.ContainsKey(iIndex))
		{
			return CItem.e_Type.relic;
		}
        else if (m_dicGuildRelicInfo.ContainsKey(iIndex))
        {
            return CItem.e_Type.guildrelic;
        }
        else if (m_dicRuneInfo.ContainsKey(iIndex))
        {
            return CItem.e_Type.rune;
        }
        else if (m_dicItemChaInfo.ContainsKey(iIndex))
        {
            return CItem.e_Type.character;
        }
        else if (m_dicItemPetInfo.ContainsKey(iIndex))
        {
            return CItem.e_Type.pet;
        }
        else if (m_dicEmblem.ContainsKey(iIndex))
        {
            return CItem.e_Type.emblem;
        }
        else if (m_dicSkinInfo.ContainsKey(iIndex))
        {
            return CItem.e_Type.skin;
        }
        else if (m_dicGroupInfo.ContainsKey(iIndex))
        {
            return CItem.e_Type.group;
        }

		return CItem.e_Type.max;
	}

	/// <summary>
	/// Level is 1-based: level 1 reads entry 0 of the part's list. It returns 0 for a part without
	/// a list, or for a level that is not below the list's count.
	/// </summary>
	public int GetEquipGold(CItem.e_ItemPart ePart, int iLevel)
	{
		if(m_dicEquipGold.ContainsKey(ePart) && iLevel < m_dicEquipGold[ePart].Count)
		{
			return m_dicEquipGold[ePart][iLevel-1].value;
		}
		return 0;
	}

    /// <summary>
    /// Reads the equip_upgrade column named strKey at a 1-based level, so level 1 is entry 0. An
    /// empty key, an unknown column, or a level outside 1 to count returns 0. For a value column
    /// built from rows of 5, 7 and 10, level 3 returns the running total 22.
    /// </summary>
    public float GetMaterialCost(string strKey, short sLevel = 1)
    {
        if (string.IsNullOrEmpty(strKey))
        {
            return 0;
        }

        if (m_dicEquipMaterial.ContainsKey(strKey))
        {
            sLevel -= 1;
            if (sLevel >= 0 && sLevel < m_dicEquipMaterial[strKey].Count)
            {
                return m_dicEquipMaterial[strKey][sLevel].value;
            }
        }

        return 0;
    }

    /// <summary>
    /// Removes in place every row with a positive event index. The --i after RemoveAt makes the
    /// loop look again at the row that moved into position i, so two event rows in a row are both
    /// removed.
    /// </summary>
    public void RemoveEventDropItem()
    {
        for (int i = 0; i < m_lstDropItem.Count; ++i)
        {
            if (m_lstDropItem[i].iEventIndex > 0)
            {
                m_lstDropItem.RemoveAt(i);
                --i;
            }
        }
    }

    /// <summary>
    /// Returns the stored reward for a round, or a new empty reward if none is stored. For random
    /// rewards, a zero item index or value is filled from its start to end range. Random.Range with
    /// int bounds excludes the upper bound, hence the + 1 that makes the end inclusive.
    /// </summary>
    public stInfinityReward GetInfiReward(int iRound)
    {
        stInfinityReward stTemp = new stInfinityReward();
        if (m_dicInfinityReward.ContainsKey(iRound))
        {
            stTemp = m_dicInfinityReward[iRound];
            if (stTemp.bRand == true)
            {
                if (stTemp.iItemIndex == 0)
                {
                    stTemp.iItemIndex = UnityEngine.Random.Range(stTemp.iRandIndexStart, stTemp.iRandIndexEnd + 1);
                }

                if (stTemp.iItemValue == 0)
                {
                    stTemp.iItemValue = UnityEngine.Random.Range(stTemp.iRandValueStart, stTemp.iRandValueEnd + 1);
                }
            }
        }

        return stTemp;
    }

    /// <summary>
    /// Rolls the drops of one stage and returns a map from item index to count. Each slot of the
    /// stage's drop set is skipped when its item, min or max is 0. Rolls go through the shared
    /// random table, using indices that the user's shop save info returns for this map, rather than
    /// through Unity's generator. Group items expand into member items through GetGroupItem; other
    /// items add their count directly. An unknown stage gives an empty map.
    /// </summary>
    public Dictionary<int, int> GetStageItem(int iMapIndex, stMapInfo.e_Type eType = stMapInfo.e_Type.none)
    {
        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

        Dictionary<int, int> dicOutput = new Dictionary<int, int>();
        int iRandom = 0;
        
        int iResultItemCount = 0;
        if (m_dicDropStage.ContainsKey(iMapIndex))
        {
            for (int i = 0; i < m_dicDropStage[iMapIndex].lstDropItemSet.Count; ++i)
            {
                if (m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem == 0 || m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin == 0 || m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMax == 0)
                {
                    continue;
                }

                bool bCondition = false;
                // Percent 0 never drops, and 100 always drops without a roll. Any other percent is
                // compared with a roll of table value % 100 + 1, which is 1 to 100 for a
                // non-negative table value, so percent 30 drops on rolls 1 to 30.
                if (m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropPercent == 0)
                {

                }
                else if (m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropPercent == 100)
                {
                    bCondition = true;
                }
                else
                {
                    int iRandIndex = pShopSaveInfo.GetRandom(iMapIndex);
                    int iTableValue = CSingleton<CRandomTable>.Instance.GetRandomNumber(iRandIndex);
                    iRandom = iTableValue % 100 + 1;

                    if (m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropPercent >= iRandom)
                    {
                        bCondition = true;
                    }
                }
                if (bCondition == true)
                {
                    // When min equals max the count is fixed. Otherwise it scales a second table
                    // value v: ((v + 1) * (max + 1 - min) / 3000) + min with integer division,
                    // raised to min if lower. For min 2, max 4 and v 1499, this gives 1500 * 3 /
                    // 3000 = 1, so the count is 3.
                    if (m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin == m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMax)
                    {
                        iResultItemCount = m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin;
                    }
                    else
                    {
                        int iRandIndex = pShopSaveInfo.GetRandom(iMapIndex);
                        int iTableValue = CSingleton<CRandomTable>.Instance.GetRandomNumber(iRandIndex);
                        iResultItemCount = ((iTableValue + 1) * ((m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMax + 1) - m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin) / 3000) + m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin;
                        if (iResultItemCount < m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin)
                        {
                            iResultItemCount = m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin;
                        }
                    }

                    // A zero count is raised to 1, so any slot that passed its roll yields at
                    // least one item.
                    if (iResultItemCount == 0)
                    {
                        iResultItemCount = 1;
                    }

                    // In guild war mode a win skips slot 1 and a loss skips slot 0, so only one of
                    // the first two slots can pay out. In this mode the item is added directly,
                    // even when it is a group.
                    if (eType == stMapInfo.e_Type.guild_war)
                    {
                        if (CSingleton<CClient>.Instance.pGameMode.bWin == true)
                        {
                            if (i == 1)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (i == 0)
                            {
                                continue;
                            }
                        }

                        int rand = m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem;
                        if (dicOutput.ContainsKey(rand) == false)
                        {
                            dicOutput.Add(rand, 0);
                        }
                        dicOutput[rand] += iResultItemCount;
                        continue;
                    }

                    // A slot whose item is a group is replaced by that many draws from the group,
                    // each adding one member item to the same output map.
                    if (m_dicGroupInfo.ContainsKey(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem))
                    {
                        dicOutput = GetGroupItem(dicOutput, iMapIndex, m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem, (BigInteger)iResultItemCount);
                        continue;
                    }

                    int iItemIndex = m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem;
                    if (dicOutput.ContainsKey(iItemIndex) == false)
                    {
                        dicOutput.Add(iItemIndex, 0);
                    }
                    dicOutput[iItemIndex] += iResultItemCount;
                }
            }
        }

        return dicOutput;
    }

    /// <summary>
    /// Returns the first group in dictionary order with this grade and smelt value, or the shared
    /// default group.
    /// </summary>
    public stGroupInfo GetGroupItemAtGradeSmelt(byte btGrade, byte btSmelt)
    {
        foreach (int iKey in m_dicGroupInfo.Keys)
        {
            if (m_dicGroupInfo[iKey].btGrade == btGrade && m_dicGroupInfo[iKey].btSmelt == btSmelt)
            {
                return m_dicGroupInfo[iKey];
            }
        }

        return m_sTempGroupInfo;
    }

    /// <summary>
    /// Draws _iItemCount members of group _iItemIndex one at a time and adds 1 per draw to
    /// _dicItem, creating the map when it is null. Each draw takes an index from the shop save
    /// info, or from its revert variant when bRevert is set, maps it through the shared random
    /// table, and takes the result modulo the group size. The group must exist and be non-empty, or
    /// the lookup or the modulo throws. A count of 3 over members A and B can return A:2, B:1.
    /// </summary>
    public Dictionary<int, int> GetGroupItem(Dictionary<int, int> _dicItem, int _iKey, int _iItemIndex, BigInteger _iItemCount, bool bRevert = false)
    {
        if (_dicItem == null)
        {
            _dicItem = new Dictionary<int, int>();
        }
        cShopSaveInfo pShopSaveInfo = CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
        // The count is a BigInteger, so the loop index is converted for each comparison.
        for (int j = 0; (BigInteger)j < _iItemCount; ++j)
        {
            List<int> lstRandomIndexItem = m_dicGroupInfo[_iItemIndex].lstItem;
            int iRandIndex = 0;

            if (bRevert == true)
            {
                iRandIndex = pShopSaveInfo.GetRandomRevert(_iKey);
            }
            else
            {
                iRandIndex = pShopSaveInfo.GetRandom(_iKey);
            }

            int iResultRandomIndex = CSingleton<CRandomTable>.Instance.GetRandomNumber(iRandIndex);
            int iRandomOutput = iResultRandomIndex % lstRandomIndexItem.Count;
            int iKey = lstRandomIndexItem[iRandomOutput];

            // A draw that lands on a material of an inactive character is redrawn. Each redraw
            // asks the shop save info again with the same key and the same revert choice, until
            // ActiveCharacterMaterial accepts the result.
            while (ActiveCharacterMaterial(iKey) == false)
            {
                iRandIndex = 0;
                if (bRevert == true)
                {
                    iRandIndex = pShopSaveInfo.GetRandomRevert(_iKey);
                }
                else
                {
                    iRandIndex = pShopSaveInfo.GetRandom(_iKey);
                }

                iResultRandomIndex = CSingleton<CRandomTable>.Instance.GetRandomNumber(iRandIndex);
                iRandomOutput = iResultRandomIndex % lstRandomIndexItem.Count;
                iKey = lstRandomIndexItem[iRandomOutput];
            }

            if (_dicItem.ContainsKey(iKey) == false)
            {
                _dicItem.Add(iKey, 0);
            }

            _dicItem[iKey] += 1;
        }

        return _dicItem;
    }

    /// <summary>
    /// Only materials are checked: a material is active when its character is active. Every other
    /// item type, and any unknown index, counts as active.
    /// </summary>
    public bool ActiveCharacterMaterial(int iItemIndex)
    {
        CItem.e_Type iItemType = GetItemType(iItemIndex);

        if (iItemType == CItem.e_Type.material)
        {
            stMaterialInfo stMInfo = GetMaterialInfo(iItemIndex);

            CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(EControlID.CI_CHARACTER_CONTROL);
            stCharacterInfo stTemp = pCharacterControl.GetCharacterInfo(stMInfo.iCharacterIndex);
            return stTemp.bActive;
        }

        return true;
    }

    /// <summary>
    /// Returns the first usable slot item of the stage that is a part item. It returns 0 when the
    /// stage is unknown or has no such slot. Slots are skipped by the same zero rules as in
    /// GetStageItem.
    /// </summary>
    public int GetHardModePartItem(int iMapIndex)
    {
        if (m_dicDropStage.ContainsKey(iMapIndex))
        {
            for (int i = 0; i < m_dicDropStage[iMapIndex].lstDropItemSet.Count; ++i)
            {
                if (m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem == 0 || m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMin == 0 || m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropMax == 0)
                {
                    continue;
                }

                CItem.e_Type eItemType = GetItemType(m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem);

                if (eItemType == CItem.e_Type.part)
                {
                    return m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem;
                }
            }
        }

        return 0;
    }
    
    /// <summary>
    /// Picks a random rune one grade above the first input, on the first input's part. When both
    /// inputs share the type of their first option, candidates must have that type too; otherwise
    /// any option qualifies. Two grade 2 runes with the same first option give a random grade 3
    /// rune of that part and option. Every rune of that grade and part must have at least one
    /// option, since element 0 is read. A missing input or no candidate returns the default rune.
    /// </summary>
    public stRuneInfo GetMixRuneItem(int iRuneIndex1, int iRuneIndex2)
    {
        if (m_dicRuneInfo.ContainsKey(iRuneIndex1) && m_dicRuneInfo.ContainsKey(iRuneIndex2))
        {
            CItem.e_Grade eRuneGrade = (CItem.e_Grade)((byte)m_dicRuneInfo[iRuneIndex1].eGrade + 1);
            CItem.e_ItemPart eRunePart = m_dicRuneInfo[iRuneIndex1].ePart;
            CItem.e_OptionType eRuneOptionType = m_dicRuneInfo[iRuneIndex1].lstRuneOption[0].eType;
            bool bCondition2 = (m_dicRuneInfo[iRuneIndex1].lstRuneOption[0].eType == m_dicRuneInfo[iRuneIndex2].lstRuneOption[0].eType) ? true : false;

            List<stRuneInfo> lstTemp = new List<stRuneInfo>();
            foreach (int iKey in m_dicRuneInfo.Keys)
            {
                if (m_dicRuneInfo[iKey].eGrade != eRuneGrade)
                {
                    continue;
                }

                if (m_dicRuneInfo[iKey].ePart != eRunePart)
                {
                    continue;
                }

                if (m_dicRuneInfo[iKey].lstRuneOption[0].eType == eRuneOptionType || bCondition2 == false)
                {
                    lstTemp.Add(m_dicRuneInfo[iKey]);
                }
            }

            if (lstTemp.Count > 0)
            {
                int iRandom = UnityEngine.Random.Range(0, lstTemp.Count);
                return lstTemp[iRandom];
            }
        }

        return m_sTempRuneInfo;
    }

	/// <summary>
	/// Unlike the other lookups, this returns null on a miss.
	/// </summary>
	public stDropSet GetDropSet(int iKey)
	{
		if(m_dicDropStage.ContainsKey(iKey))
		{
			return m_dicDropStage[iKey];
		}

		return null;
	}

    /// <summary>
    /// Collects every drop set that has the item in any slot, once per set, into the shared
    /// m_lstDropStage. The result is valid only until the next call of this method or of
    /// GetListDropStageAtTypeCondition.
    /// </summary>
    public List<stDropSet> GetListDropStage(int iItemIndex)
    {
        m_lstDropStage.Clear();

        foreach (int iKey in m_dicDropStage.Keys)
        {
            for (int i = 0; i < m_dicDropStage[iKey].lstDropItemSet.Count; ++i)
            {
                if (m_dicDropStage[iKey].lstDropItemSet[i].iDropItem == iItemIndex)
                {
                    m_lstDropStage.Add(m_dicDropStage[iKey]);
                    break;
                }
            }
        }

        return m_lstDropStage;
    }

    /// <summary>
    /// AddRange copies each result before the next inner call clears the shared buffer, which is
    /// why this overload returns a new list. A set that holds two of the requested items appears
    /// twice.
    /// </summary>
    public List<stDropSet> GetListDropStage(List<int> lstItemIndex)
    {
        List<stDropSet> lstDropSet = new List<stDropSet>();

        for (int i = 0; i < lstItemIndex.Count; ++i)
        {
            lstDropSet.AddRange(GetListDropStage(lstItemIndex[i]));
        }

        return lstDropSet;
    }

    /// <summary>
    /// Collects the sets with this map type and condition into the shared buffer. Earlier results
    /// from GetListDropStage held by a caller are overwritten.
    /// </summary>
    public List<stDropSet> GetListDropStageAtTypeCondition(byte btType, int iCondition)
    {
        m_lstDropStage.Clear();

        foreach (int iKey in m_dicDropStage.Keys)
        {
            if(m_dicDropStage[iKey].btMapType == btType && m_dicDropStage[iKey].iCondition == iCondition)
            {
                m_lstDropStage.Add(m_dicDropStage[iKey]);
            }
        }


        return m_lstDropStage;
    }

    /// <summary>
    /// True when any slot of the stage names the item, including slots whose min or max is 0 and
    /// which therefore never drop.
    /// </summary>
    public bool CheckStageItem(int iMapIndex, int iItemIndex)
    {
        if(m_dicDropStage.ContainsKey(iMapIndex))
        {
            bool bCheck = false;

            for (int i = 0; i < m_dicDropStage[iMapIndex].lstDropItemSet.Count; ++i)
            {
                if (m_dicDropStage[iMapIndex].lstDropItemSet[i].iDropItem == iItemIndex)
                {
                    bCheck = true;
                    break;
                }
            }

            return bCheck;
        }

        return false;
    }     

    /// <summary>
    /// Returns false only for a known relic whose option is one of the six listed types. Unknown
    /// relics and every other option give true.
    /// </summary>
    public bool CheckRelicOptionPer(int iIndex)
    {
        stRelicInfo sInfo = GetRelicInfo(iIndex);
        if (sInfo.iIndex == 0)
        {
            return true;
        }

        bool bCheck = true;
        switch (sInfo.eOption)
        {
            case CItem.e_OptionType.hpIncrease:
            case CItem.e_OptionType.hpBlood:
            case CItem.e_OptionType.rageMaxiumReduce:
            case CItem.e_OptionType.attackPerDotDamage:
            case CItem.e_OptionType.attackIncrease:
            case CItem.e_OptionType.defenceIncrease:
                bCheck = false;
                break;
        }

        return bCheck;
    }

    /// <summary>
    /// Returns the first relic index with this option in dictionary order, or 0 when no relic has
    /// it.
    /// </summary>
    public int GetRelicOptionToIndex(CItem.e_OptionType eOption)
    {
        int iResult = 0;
        foreach (int iKey in m_dicRelicInfo.Keys)
        {
            if (m_dicRelicInfo[iKey].eOption == eOption)
            {
                iResult = iKey;
                break;
            }
        }

        return iResult;
    }

    /// <summary>
    /// Returns a random relic of the same grade as the one given, which may be the same relic. If
    /// no relic has that grade, the input comes back unchanged.
    /// </summary>
    public stRelicInfo GetRandomRelicGrade(stRelicInfo sRelricInfo)
    {
        if (m_dicSortGradeRelicInfo.ContainsKey((CItem.e_Grade)sRelricInfo.btGrade))
        {
            int iRandom = UnityEngine.Random.Range(0, m_dicSortGradeRelicInfo[(CItem.e_Grade)sRelricInfo.btGrade].Count);
            return m_dicSortGradeRelicInfo[(CItem.e_Grade)sRelricInfo.btGrade][iRandom];
        }

        return sRelricInfo;
    }

    /// <summary>
    /// Picks a weighted row for a parent. The table value for iKey is scaled by 10000/3000 through
    /// CDefine.ToHalfAdjust with 0 digits and taken modulo 10000, and the rows' iPercent values are
    /// added in file order until the total reaches that check. Table value 1500 scales to 5000;
    /// with rows of 4000, 3000 and 3000, the total reaches 7000 on the second row, so that row is
    /// returned.
    /// </summary>
    public stGachaItem GetEtcPercentItem(int iType, int iKey)
    {
        if (m_dicEtcPercentItem.ContainsKey(iType))
        {
            int iTableValue = CSingleton<CRandomTable>.Instance.GetRandomNumber(iKey);
            int iRandom = (int)CDefine.ToHalfAdjust(iTableValue * (10000 / 3000f), 0);

            int iCheck = iRandom % 10000;

            int iPercent = 0;
            // The list is walked again while the running total stays under 10000, so a check
            // beyond one pass's sum is reached on a later pass.
            while (iPercent < 10000)
            {
                for (int i = 0; i < m_dicEtcPercentItem[iType].Count; ++i)
                {
                    iPercent += m_dicEtcPercentItem[iType][i].iPercent;

                    if (iPercent >= iCheck)
                    {
                        return m_dicEtcPercentItem[iType][i];
                    }
                }
            }
        }

        return sNullGachaItem;
    }

    /// <summary>
    /// True when the character's piece in that part can still be upgraded and the player holds
    /// enough of its upgrade material. The current level comes from the user's upgrade record and
    /// defaults to 1 when there is none. The cost is the piece's count column read at that level.
    /// For a piece with max level 10 at level 10, the answer is false before the cost is checked.
    /// </summary>
    public bool PossibleUpgradeItem(int iCharacter, CItem.e_ItemPart eItemPart)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        stEquipInfo stTemp = GetEquipInfo(iCharacter, eItemPart);

        short sLevel = 1;
        CCharacter.cItemUpgrade pItemUpgrade = pUserInfo.GetItemUpgrade(iCharacter, eItemPart);
        if (pItemUpgrade != null)
        {
            sLevel = pItemUpgrade.sLevel;
        }

        if (stTemp.sMaxLevel <= sLevel)
        {
            return false;
        }

        int iCost = (int)GetMaterialCost(stTemp.strCountUpgrade, sLevel);
        if (pUserInfo.GetItemCount(stTemp.iMaterialUpgrade) < iCost)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same test as PossibleUpgradeItem, but with the smelt level, the smelt count column and the
    /// smelt material. The limit compared is the same sMaxLevel.
    /// </summary>
    public bool PossibleSmeltItem(int iCharacter, CItem.e_ItemPart eItemPart)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        stEquipInfo stTemp = GetEquipInfo(iCharacter, eItemPart);

        short sLevel = 1;
        CCharacter.cItemUpgrade pItemUpgrade = pUserInfo.GetItemUpgrade(iCharacter, eItemPart);
        if (pItemUpgrade != null)
        {
            sLevel = pItemUpgrade.sSmeltLevel;
        }

        if (stTemp.sMaxLevel <= sLevel)
        {
            return false;
        }

        int iCost = (int)GetMaterialCost(stTemp.strCountSmelt, sLevel);
        if (pUserInfo.GetItemCount(stTemp.iMaterialSmelt) < iCost)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the slot of the first skill the player can raise now, meaning its power is below the
    /// mastery's limit for the skill's grade and biReturn covers the cost. Skills are checked in
    /// list order and null entries are skipped. The scan ends at the first skill whose slot exceeds
    /// four times the character's grade, so grade 2 covers slots up to 8. A missing skill record
    /// makes the whole method return 0 at once.
    /// </summary>
    public byte PossibleUpgradeSkill(CCharacter pCharacter)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SKILL_CONTROL);

        for (int i = 0; i < pCharacter.lstSkillInfo.Count; ++i)
        {
            CCharacter.cSkillInfo pSkillInfo = pCharacter.lstSkillInfo[i];

            if (pSkillInfo == null)
            {
                continue;
            }

            if (pCharacter.btGrade * 4 < pSkillInfo.btSlot)
            {
                break;
            }

            long lCost = 0;

            stMastery Mastery = pSkillControl.GetMasteryInfo(pCharacter.btMastery, pCharacter.btMasterRank);
            // The skill's grade minus 1 selects the limit from the mastery record of the
            // character's mastery and master rank.
            int iSkillMax = Mastery.GetSkillMax((byte)((int)pSkillInfo.GetGrade(pCharacter.sCharacterInfo.eCharacter) - 1));

            // Active skills take their cost from the skill table and passive ones from the passive
            // table. Any other state leaves the cost at 0, so only the power limit then decides.
            if ((int)pSkillInfo.eActive == (int)CCharacter.cSkillInfo.e_Active.use)
            {
                stSkillInfo stTemp = pSkillControl.GetSkillInfo(pSkillInfo.iIndex);
                if (stTemp.iIndex == 0)
                {
                    return 0;
                }

                lCost = pSkillControl.GetSkillCost(stTemp.strLinkCost, pSkillInfo.iSkillPower);
            }
            else if (pSkillInfo.eActive == CCharacter.cSkillInfo.e_Active.passive)
            {
                stSkillPassive stTemp = pSkillControl.GetSkillPassive(pSkillInfo.iIndex);
                if (stTemp.iIndex == 0)
                {
                    return 0;
                }

                lCost = pSkillControl.GetSkillCost(stTemp.strLinkCost, pSkillInfo.iSkillPower);
            }

            bool bCondition = pSkillInfo.iSkillPower < iSkillMax && pUserInfo.biReturn >= (BigInteger)lCost;
            if (bCondition == true)
            {
                return pSkillInfo.btSlot;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the live weighted list for a parent, or null. Changing the returned list changes the
    /// table.
    /// </summary>
    public List<stGachaItem> GetGachaItemListAtParent(int iParent)
    {
        if (m_dicEtcPercentItem.ContainsKey(iParent))
        {
            return m_dicEtcPercentItem[iParent];
        }
        return null;
    }

    /// <summary>
    /// Reverse lookup: every group whose item list contains the index, each group once, in
    /// dictionary order.
    /// </summary>
    public List<int> GetGroupInChild(int iItemIndex)
    {
        List<int> lstParentGroup = new List<int>();
        foreach (int iKey in m_dicGroupInfo.Keys)
        {
            if (m_dicGroupInfo[iKey].lstItem.Count > 0)
            {
                for (int i = 0; i < m_dicGroupInfo[iKey].lstItem.Count; ++i)
                {
                    if (m_dicGroupInfo[iKey].lstItem[i] == iItemIndex)
                    {
                        lstParentGroup.Add(iKey);
                        break;
                    }
                }
            }
        }

        return lstParentGroup;
    }

    /// <summary>
    /// Only the bucket names created in the constructor exist. Any other string throws
    /// KeyNotFoundException.
    /// </summary>
    public List<stDropSet> GetDungeonDropSet(string strType)
    {
        return m_dicDungeonDropSet[strType];
    }
    /// <summary>
    /// Finds the reward row for an arena rank tier. Rows are checked in file order, and the first
    /// one that matches by absolute rank, by top percentage or by points is returned; each test is
    /// used only when that row's field is above 0. The percentage is CDefine.CalPercent(total,
    /// rank) times 100, passed through CDefine.ToRoundUp with 0 digits. Rank 0, an unknown tier, or
    /// no match returns 0.
    /// </summary>
    public int GetPvpReward_2(e_ArenaRank eArenaRank, int iPoint, int iRank, int iTotalUser)
    {
        if (iRank == 0)
        {
            return 0;
        }

        float fPer = CDefine.CalPercent(iTotalUser, iRank) * 100;
        fPer = (float)CDefine.ToRoundUp(fPer, 0);

        if (m_dicPvpReward_2.ContainsKey(eArenaRank))
        {
            for(int i=0;i<m_dicPvpReward_2[eArenaRank].Count;++i)
            {
                // A row with rank_end 10 matches ranks 1 to 10. A row with rank_per 5 matches a
                // percentage of 5 or less. A row with rank_point 300 matches 300 points or more.
                if(m_dicPvpReward_2[eArenaRank][i].iRankEnd > 0)
                {
                    if(iRank <= m_dicPvpReward_2[eArenaRank][i].iRankEnd)
                    {
                        return m_dicPvpReward_2[eArenaRank][i].iIndex;
                    }
                }

                if(m_dicPvpReward_2[eArenaRank][i].iRankPer > 0)
                {
                    if (fPer <= m_dicPvpReward_2[eArenaRank][i].iRankPer)
                    {
                        return m_dicPvpReward_2[eArenaRank][i].iIndex;
                    }
                }

                if (m_dicPvpReward_2[eArenaRank][i].iRankPoint > 0)
                {
                    if (iPoint >= m_dicPvpReward_2[eArenaRank][i].iRankPoint)
                    {
                        return m_dicPvpReward_2[eArenaRank][i].iIndex;
                    }
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Setting this replaces the list that every drop roll and drop lookup reads.
    /// </summary>
    public List<stDropItem> lstDropItem
    {
        get { return m_lstDropItem; }
        set { m_lstDropItem = value; }
    }

    public Dictionary<int, stPvpReward> dicPvpReward
    {
        get { return m_dicPvpReward; }
        set { m_dicPvpReward = value; }
    }

    public Dictionary<int, stDropSet> dicDropStage
    {
        get { return m_dicDropStage; }
    }

    /// <summary>
    /// Goes through the emblems of one type and subtype in file order and grants each one that the
    /// user info's CheckEmblem accepts: it adds one of the emblem as an item and starts
    /// DailyGachaInvoke on pUI. Null entries and other subtypes are skipped. The return value is 0
    /// in every case.
    /// </summary>
    public int CheckEmblemList(cEmblem.e_Type eType, cEmblem.e_SubType eSubType = cEmblem.e_SubType.none)
    {
        if (m_dicSortTypeEmblem.ContainsKey(eType) == false)
        {
            return 0;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cEmblem.e_Type eNotice = cEmblem.e_Type.none;

        cEmblem pEmblem = null;
        for (int i = 0; i < m_dicSortTypeEmblem[eType].Count; ++i)
        {
            pEmblem = m_dicSortTypeEmblem[eType][i];
            
            if (pEmblem == null)
            {
                continue;
            }
            
            if (pEmblem.eSubType != eSubType)
            {
                continue;
            }

            if (eNotice != cEmblem.e_Type.none && eNotice != eType)
            {
                break;
            }

            if (pUserInfo.CheckEmblem(pEmblem) == true)
            {
                pUserInfo.AddItem(pEmblem.iIndex, 1);
                pUI.StartCoroutine(pUI.DailyGachaInvoke(1, pEmblem.iIndex, 1, 0, 0));
            }
        }

        return 0;
    }

    /// <summary>
    /// Falls back to the first emblem in file order. With no emblems loaded, that fallback indexing
    /// throws.
    /// </summary>
    public cEmblem GetEmblem(int iIndex)
    {
        if (m_dicEmblem.ContainsKey(iIndex))
        {
            return m_dicEmblem[iIndex];
        }

        return m_lstEmblem[0];
    }

    public List<cEmblem> GetEmblemList()
    {
        return m_lstEmblem;
    }

    /// <summary>
    /// Returns null on a miss, not a default object.
    /// </summary>
    public cSameItem GetSameItem(int iIndex)
    {
        if (m_dicSameItem.ContainsKey(iIndex))
        {
            return m_dicSameItem[iIndex];
        }

        return null;
    }

    /// <summary>
    /// Returns the live event table, including events outside their time window.
    /// </summary>
    public Dictionary<int, cEvent> GetAllEvent()
    {
        return m_dicEvent;
    }

    public cEvent GetEvent(int iIndex)
    {
        if (m_dicEvent.ContainsKey(iIndex))
        {
            return m_dicEvent[iIndex];
        }

        return null;
    }

    /// <summary>
    /// Rebuilds both event lists from the server time. Times are compared as yyyyMMddHHmmss
    /// numbers, so a later moment is always a larger number. An event whose start and end enclose
    /// the server time goes into m_lstEvent. It also goes into m_lstCurrentEvent while the server
    /// time is no later than one day before its end. Events that still need lunar conversion are
    /// left out until converted.
    /// </summary>
    public List<cEvent> GetEvent()
    {
        m_lstEvent.Clear();
        m_lstCurrentEvent.Clear();

        DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
        long lServerTime = long.Parse(serverTime.ToString("yyyyMMddHHmmss"));

        foreach (int iKey in m_dicEvent.Keys)
        {
            if (m_dicEvent[iKey].bNeedConvertLunar == true && m_dicEvent[iKey].bConvertedLunar == false)
            {
                continue;
            }

            if (m_dicEvent[iKey].lStartTime <= lServerTime && lServerTime <= m_dicEvent[iKey].lEndTime)
            {
                DateTime endTime = serverTime;

                try
                {
                    // If the stored end cannot be parsed in this format, endTime stays at the
                    // server time. One day earlier is then always before now, so the event is
                    // listed but never current.
                    endTime = DateTime.ParseExact(m_dicEvent[iKey].lEndTime.ToString(), "yyyyMMddHHmmss", null);
                }
                catch { }
                // An event ending at 18:00 on some day stays current until 18:00 the day before.
                // After that it is only listed.
                endTime = endTime.AddDays(-1);
                long lEndTime = long.Parse(endTime.ToString("yyyyMMddHHmmss"));

                if (lServerTime <= lEndTime)
                {
                    m_lstCurrentEvent.Add(m_dicEvent[iKey]);
                }
                m_lstEvent.Add(m_dicEvent[iKey]);
            }
        }

        return m_lstEvent;
    }

	/// <summary>
	/// Searches the list built by the last GetEvent() call, not the full table, so it returns null
	/// until that call has run.
	/// </summary>
	public cEvent GetEvent(cEvent.e_Type eType)
	{
		for(int i=0; i<m_lstEvent.Count; ++i)
		{
			if(m_lstEvent[i].eType == eType)
			{
				return m_lstEvent[i];
			}
		}
		
		return null;
	}

    /// <summary>
    /// An event counts as buy-one when it has a first shop item and no second one. Having both
    /// makes it buy-double.
    /// </summary>
    public cEvent GetEventBuyOne()
    {
        for (int i = 0; i < m_lstEvent.Count; ++i)
        {
            if (m_lstEvent[i].iShopItem > 0 && m_lstEvent[i].iShopItem2 == 0)
            {
                return m_lstEvent[i];
            }
        }

        return null;
    }

    public cEvent GetEventBuyDouble()
    {
        for (int i = 0; i < m_lstEvent.Count; ++i)
        {
            if (m_lstEvent[i].iShopItem > 0 && m_lstEvent[i].iShopItem2 > 0)
            {
                return m_lstEvent[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the live list from the last GetEvent() call.
    /// </summary>
    public List<cEvent> GetCurrentEvent()
    {
        return m_lstCurrentEvent;
    }

    public cEvent GetCurrentEvent(cEvent.e_Type eType)
    {
        for (int i = 0; i < m_lstCurrentEvent.Count; ++i)
        {
            if (m_lstCurrentEvent[i].eType == eType)
            {
                return m_lstCurrentEvent[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first current event of type none, valentine or halloween. GetRandDropItem uses
    /// it to decide which event drop can be handed out.
    /// </summary>
    public cEvent GetCurrentDropEvent()
    {
        for (int i = 0; i < m_lstCurrentEvent.Count; ++i)
        {
            if (m_lstCurrentEvent[i].eType == cEvent.e_Type.none || 
                m_lstCurrentEvent[i].eType == cEvent.e_Type.valentine ||
                m_lstCurrentEvent[i].eType == cEvent.e_Type.halloween)
            {
                return m_lstCurrentEvent[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Rolls whether the Dubhe case applies and stores the result for GetCountDubhePiece. It needs
    /// hunter rank above 20 and shop tab 8 present, with a first entry whose item index is below 1.
    /// A table roll of value % 100 + 1 must then be 20 or less. Failing the gate returns false
    /// without a roll, and m_bAppearDubhe has already been reset to false.
    /// </summary>
    public bool GetAppearDubhe()
    {
        m_bAppearDubhe = false;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;
        
        List<cShopTab> lstShopTab = null;
        if (pShopSaveInfo.dicShopTab.ContainsKey(8))
        {
            lstShopTab = pShopSaveInfo.dicShopTab[8];
        }

        if (pUserInfo.sHunterRank > 20 && lstShopTab != null && lstShopTab[0].iItemIndex < 1)
        {
            int iRandIndex = pShopSaveInfo.GetRandom(8);
            int iTableValue = CSingleton<CRandomTable>.Instance.GetRandomNumber(iRandIndex);
            int iRandom = iTableValue % 100 + 1;
            m_bAppearDubhe = (20 >= iRandom) ? true : false;

            return m_bAppearDubhe;
        }

        return false;
    }

    /// <summary>
    /// Returns a piece count of 30 or more, but only after a successful GetAppearDubhe and while
    /// the same gate still holds. The count is ((v + 1) * 71 / 3000) + 30 with integer division,
    /// raised to 30 if lower: table value 1499 gives 1500 * 71 / 3000 = 35, so the count is 65. The
    /// roll asks shop tab 8 for another index, apart from the appearance roll.
    /// </summary>
    public int GetCountDubhePiece()
    {
        if (m_bAppearDubhe == false)
        {
            return 0;

        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        cShopSaveInfo pShopSaveInfo = pUserInfo.pShopSaveInfo;

        List<cShopTab> lstShopTab = null;
        if (pShopSaveInfo.dicShopTab.ContainsKey(8))
        {
            lstShopTab = pShopSaveInfo.dicShopTab[8];
        }

        if (pUserInfo.sHunterRank > 20 && lstShopTab != null && lstShopTab[0].iItemIndex < 1)
        {
            int iRand = pShopSaveInfo.GetRandom(8);
            int iTableValue = CSingleton<CRandomTable>.Instance.GetRandomNumber(iRand);
            int iMin = 30;
            int iMax = 100;
            int iOutput = ((iTableValue + 1) * ((iMax + 1) - iMin) / 3000) + iMin;
            if (iOutput < iMin)
            {
                iOutput = iMin;
            }

            return iOutput;
        }

        return 0;
    }

    /// <summary>
    /// Returns the character's sorted equipment list, or the shared empty fallback list when the
    /// character has none.
    /// </summary>
    public List<stEquipInfo> GetCharEquipList(int iChar)
    {
        if (m_dicCharEquipInfo.ContainsKey(iChar))
        {
            return m_dicCharEquipInfo[iChar];
        }
        return tempEquipInfo;
    }
    
    /// <summary>
    /// These properties expose the live tables, so changes made through them change what the
    /// lookups return.
    /// </summary>
    public Dictionary<int, stItemPetInfo> dicPetInfo
    {
        get { return m_dicItemPetInfo; }
    }

    public Dictionary<int, stItemChaInfo> dicCharInfo
    {
        get { return m_dicItemChaInfo; }
    }

    public Dictionary<int, stSkinInfo> dicSkinInfo
    {
        get { return m_dicSkinInfo; }
    }

    public Dictionary<int, stEquipInfo> dicEquipInfo
    {
        get { return m_dicEquipInfo; }
    }
}

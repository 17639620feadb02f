/// <summary>
/// Loads a stage table from an encrypted XML file in streaming assets and keeps each map row by
/// index, along with lookup groupings built in the same parse pass. It also holds the player's
/// per-map clear records beside those rows. LoadFromFile has to finish before the queries mean
/// anything, because LoadMapTable fills the map table, the category, first-hunt, first-dungeon and
/// mirror tables and the per-type counts all at once. Stage order within a type comes from a
/// numeric key built from zone, map and sub numbers, which the previous, next, last and zone-start
/// lookups compare. Clear records arrive through AddClearMapInfo or SetClearMap and are merged
/// field by field, and the ResetDay methods zero their daily counters. A second group of methods
/// manages the in-game scene: a persistent root object, a per-round list of candidate scenes
/// trimmed to one per round, background swapping and async load polling.
/// </summary>
public class CMapControl : CControl {
    /// <summary>
    /// Shared placeholder that GetMapInfo and the order-key lookups return for any unknown index;
    /// every miss yields this same object, so a caller that writes to it changes what later misses
    /// report.
    /// </summary>
    stMapInfo
        m_sTempMapInfo = new stMapInfo();
    /// <summary>
    /// Shared placeholder that GetMonsterImage returns when no image row has the requested index.
    /// </summary>
    stMonsterImage
        m_sTempMonsterImage = new stMonsterImage();
    
    public int iStageCount;
    /// <summary>
    /// Map rows keyed by their index attribute; when the file repeats an index, only the first row
    /// read is kept here.
    /// </summary>
    System.Collections.Generic.Dictionary<int, stMapInfo>
        m_dicMapInfo = new System.Collections.Generic.Dictionary<int, stMapInfo>();
    /// <summary>
    /// Player clear records keyed by map index, filled through AddClearMapInfo and emptied by the
    /// Reset methods; the ResetDay methods zero counters inside the stored records in place.
    /// </summary>
    System.Collections.Generic.Dictionary<int, stClearMapInfo>
        m_dicClearMapInfo = new System.Collections.Generic.Dictionary<int, stClearMapInfo>();
    //--
    private CGamePlayScene
        m_pGamePlayScene;
    /// <summary>
    /// Root object made from the GamePlayScene prefab and kept across scene loads; the shader
    /// component is attached to it after loads, and DestroyGamePlayScene removes it.
    /// </summary>
    private UnityEngine.GameObject
        m_goGamePlayScene;
    /// <summary>
    /// Current background instance, parented under the object named BackGround; LoadBG replaces it
    /// and DestroyGamePlayScene removes it.
    /// </summary>
    private UnityEngine.GameObject
        m_goGamePlayBG;
    /// <summary>
    /// Candidate scenes tagged with round and sort; ListUpGamePlayScene trims it to one entry per
    /// round before the per-round lookups read it.
    /// </summary>
    System.Collections.Generic.List<CGamePlayScene>
        m_lstGamePlayScene = new System.Collections.Generic.List<CGamePlayScene>();
    //--
    private bool
        m_bLoadGamePlayScene = false;

    //--
    System.Collections.Generic.Dictionary<stMapInfo.e_Type, int>
        m_dicTypeMaxMapCount = new System.Collections.Generic.Dictionary<stMapInfo.e_Type, int>();
    /// <summary>
    /// Map rows grouped first by category and then by type, in file order; a row whose index
    /// repeats an earlier one is still appended here.
    /// </summary>
    System.Collections.Generic.Dictionary<stMapInfo.e_Category, System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<stMapInfo>>>
        m_dicSortCategoryMapInfo = new System.Collections.Generic.Dictionary<stMapInfo.e_Category, System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<stMapInfo>>>();
    /// <summary>
    /// Rows of the normal category whose map number is 10, grouped by type.
    /// </summary>
    System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<stMapInfo>>
        m_dicSortFirstHuntMapInfo = new System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<stMapInfo>>();
    /// <summary>
    /// The first dungeon-category row read for each type; later rows of the same type are ignored.
    /// </summary>
    System.Collections.Generic.Dictionary<stMapInfo.e_Type, stMapInfo>
        m_dicSortFirstDungeonMapInfo = new System.Collections.Generic.Dictionary<stMapInfo.e_Type, stMapInfo>();
    /// <summary>
    /// Monster image rows keyed by index; as with map rows, the first row for a repeated index is
    /// kept.
    /// </summary>
    System.Collections.Generic.Dictionary<int, stMonsterImage>
        m_dicMonsterImage = new System.Collections.Generic.Dictionary<int, stMonsterImage>();
    /// <summary>
    /// Distinct zone numbers of mirror-type rows, in the order first met in the file; a position in
    /// this list is the slot GetMirrorCharacterIndex turns back into a zone.
    /// </summary>
    System.Collections.Generic.List<int>
        m_lstMirrorCharacter = new System.Collections.Generic.List<int>();


    public CMapControl(CControl.EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
    {
    }

    /// <summary>
    /// Empties the map table and then drops the reference, so any later lookup through m_dicMapInfo
    /// throws a NullReferenceException; clear records and the grouped tables are left as they are.
    /// </summary>
    public override void OnDestroy()
    {
        ClearMapInfo();
        m_dicMapInfo = null;
    }

    /// <summary>
    /// Removes every map row while leaving the dictionary object in place.
    /// </summary>
    void ClearMapInfo()
    {
        // Keys are copied to a list first, because removing from a Dictionary while enumerating
        // its Keys collection throws InvalidOperationException.
        System.Collections.Generic.List<int> lstKey = new System.Collections.Generic.List<int>();
        foreach (int iKey in m_dicMapInfo.Keys) {
            lstKey.Add(iKey);
        }
        for (int i = 0; i < lstKey.Count; i++) {
            m_dicMapInfo.Remove(lstKey[i]);
        }
        m_dicMapInfo.Clear();
        lstKey.Clear();
        lstKey = null;
    }

    public override void Init()
    {

    }

    /// <summary>
    /// Coroutine that reads and parses the stage table once; if the completion flag is already set,
    /// it exits at once.
    /// </summary>
    public override System.Collections.IEnumerator LoadFromFile()
    {
        if (GetLoadFromFileComplete()) {
            yield break;
        }

        TryLoadFromFile();

        // The key suffix is the file name without its extension, so for this path the decryption
        // key is the fixed prefix followed by stage_table.
        string
            strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "Map/stage_table.lkt",
            strFile = System.IO.Path.GetFileNameWithoutExtension(strFilePath); //경로에서 파일만 분리
        System.Xml.Linq.XElement
            Xmldoc = null;

        // On Android in the internal resource mode, and on the three Windows Store player targets,
        // the file is fetched through WWW and awaited by yielding; every other platform decrypts
        // it directly from the file path.
        if ((UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.EXMLResourceMode.INTERNAL)
            || (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerX86 || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerX64
            || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerARM)) {
            using (UnityEngine.WWW wwwUrl = new UnityEngine.WWW(strFilePath)) {
                yield return wwwUrl;

                // A fetch error is only logged; execution carries on and the returned bytes are
                // still handed to the decryptor.
                if (wwwUrl.error != null) {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }

                // The decrypted bytes are wrapped in a memory stream so XmlReader can parse them
                // without writing anything to disk.
                System.IO.Stream xmldata = new System.IO.MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "XML_KEY_PREFIX" + System.IO.Path.GetFileName(strFile))); //경로에서 확장자없는 파일만 분리
                System.Xml.XmlReader origin_docReader = System.Xml.XmlReader.Create(xmldata);

                Xmldoc = System.Xml.Linq.XElement.Load(origin_docReader);
            }
        } else {
            System.IO.Stream xmldata = new System.IO.MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "XML_KEY_PREFIX" + System.IO.Path.GetFileName(strFile)));
            System.Xml.XmlReader origin_docReader = System.Xml.XmlReader.Create(xmldata);

            Xmldoc = System.Xml.Linq.XElement.Load(origin_docReader);
        }

        //파싱
        if (Xmldoc != null)
            LoadMapTable(Xmldoc);

        // The completion flag is set even when Xmldoc stayed null and nothing was parsed, so a
        // later LoadFromFile call does not retry.
        LoadFromFileComplete();
    }

    /// <summary>
    /// Walks the root's child elements. Stage and dungeon elements both hold map rows,
    /// monster_image holds image rows, and any other element name is ignored. Each row builds a
    /// fresh object, fills it from attributes and is added to the lookup tables. After all rows are
    /// read, CalcTypeMaxMapCount computes the per-type counts.
    /// </summary>
    void LoadMapTable(System.Xml.Linq.XElement Xmldoc)
    {
        string strXmlAVName;

        System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement>
            Xmlelems = Xmldoc.Elements();
        foreach (System.Xml.Linq.XElement Xmlelem in Xmlelems) {
            switch (Xmlelem.Name.ToString()) {
            case "stage":
            case "dungeon":
                //DungeonInfo 읽어오기
                System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement>
                    Xmlelems_DungeonInfo = Xmlelem.Elements();
                foreach (System.Xml.Linq.XElement Xmlelem_DungeonInfo in Xmlelems_DungeonInfo) {
                    // Every row starts with empty lists, so the numbered-sequence loops below can
                    // append to them, and callers get empty rather than null lists when a row has
                    // no numbered entries.
                    stMapInfo sMapInfo = new stMapInfo();
                    sMapInfo.lstBGM = new System.Collections.Generic.List<string>();
                    sMapInfo.lstDropItem = new System.Collections.Generic.List<int>();
                    sMapInfo.lstMonsterBoss = new System.Collections.Generic.List<string>();
                    sMapInfo.lstMonsterNormal = new System.Collections.Generic.List<string>();
                    sMapInfo.lstRecommend = new System.Collections.Generic.List<int>();

                    //Attribute
                    System.Collections.Generic.IEnumerable<System.Xml.Linq.XAttribute>
                        Xmlattbs = Xmlelem_DungeonInfo.Attributes();
                    foreach (System.Xml.Linq.XAttribute Xmlattb in Xmlattbs) {
                        // Empty attribute values are skipped, so the matching field keeps its
                        // default; a non-empty value that is not a number makes the Parse call
                        // throw and ends the whole load.
                        if (string.IsNullOrEmpty(Xmlattb.Value)) {
                            continue;
                        }
                        // Attribute names that match no case are ignored. Flag attributes become
                        // true only for the value 1. Enum attributes take the raw byte, so a
                        // number with no named member still becomes an enum value.
                        switch (Xmlattb.Name.ToString()) {
                        case "index": sMapInfo.iIndex = int.Parse(Xmlattb.Value); break;
                        case "이름": sMapInfo.strName = Xmlattb.Value; break;
                        case "지역번호": sMapInfo.usZoneNo = ushort.Parse(Xmlattb.Value); break;
                        case "맵번호": sMapInfo.usMapNo = ushort.Parse(Xmlattb.Value); break;
                        case "서브맵": sMapInfo.usSubNo = ushort.Parse(Xmlattb.Value); break;
                        case "조건맵번호": sMapInfo.iCondition = int.Parse(Xmlattb.Value); break;
                        case "오픈맵번호": sMapInfo.iOpenMap = int.Parse(Xmlattb.Value); break;
                        case "맵파일": sMapInfo.strMapFile = Xmlattb.Value; break;
                        case "카테고리": sMapInfo.eCategory = (stMapInfo.e_Category)byte.Parse(Xmlattb.Value); break;
                        case "타입": sMapInfo.eType = (stMapInfo.e_Type)byte.Parse(Xmlattb.Value); break;
                        case "조건": sMapInfo.eGoCondition = (stMapInfo.e_GoCondition)byte.Parse(Xmlattb.Value); break;
                        case "난이도": sMapInfo.eDifficult = (CGlobalUI.E_DIFFICULT)byte.Parse(Xmlattb.Value); break;
                        case "gold_min": sMapInfo.iRewardGoldMin = int.Parse(Xmlattb.Value); break;
                        case "gold_max": sMapInfo.iRewardGoldMax = int.Parse(Xmlattb.Value); break;
                        case "name_code": sMapInfo.iCodeName = int.Parse(Xmlattb.Value); break;
                        case "continent_code": sMapInfo.iCodeContinent = int.Parse(Xmlattb.Value); break;
                        case "area_code": sMapInfo.iCodeArea = int.Parse(Xmlattb.Value); break;
                        case "explain_code": sMapInfo.iCodeExplain = int.Parse(Xmlattb.Value); break;
                        case "보스": sMapInfo.bBossStage = byte.Parse(Xmlattb.Value) == 1; break;
                        case "hunter_rank": sMapInfo.bHunterRank = byte.Parse(Xmlattb.Value) == 1; break;
                        case "명예포인트_스": sMapInfo.iHonorStage = int.Parse(Xmlattb.Value); break;
                        case "명예포인트_장": sMapInfo.iHonorArea = int.Parse(Xmlattb.Value); break;
                        case "event_monster": sMapInfo.bEventMonster = byte.Parse(Xmlattb.Value) == 1; break;
                        case "relic": sMapInfo.bRelic = byte.Parse(Xmlattb.Value) == 1; break;
                        case "statue": sMapInfo.usStatue = ushort.Parse(Xmlattb.Value); break;
                        case "cash": sMapInfo.usCash = ushort.Parse(Xmlattb.Value); break;
                        case "round": sMapInfo.usRound = ushort.Parse(Xmlattb.Value); break;
                        case "continue_ruby": sMapInfo.btContinue = byte.Parse(Xmlattb.Value); break;
                        case "획득골드": sMapInfo.iStageGold = int.Parse(Xmlattb.Value); break;
                        case "획득경험치": sMapInfo.iStageExp = int.Parse(Xmlattb.Value); break;
                        case "헌터경험치": sMapInfo.iHunterExp = int.Parse(Xmlattb.Value); break;
                        case "승리행동력": sMapInfo.btWinEnergy = byte.Parse(Xmlattb.Value); break;
                        case "실패행동력": sMapInfo.btLoseEnergy = byte.Parse(Xmlattb.Value); break;
                        case "도전횟수": sMapInfo.btTryCount = byte.Parse(Xmlattb.Value); break;
                        case "제한랭크": sMapInfo.sLimitRank = short.Parse(Xmlattb.Value); break;
                        case "제한캐릭수": sMapInfo.btLimitPlayer = byte.Parse(Xmlattb.Value); break;
                        case "firclearItem": sMapInfo.iFirstClearItem = int.Parse(Xmlattb.Value); break;
                        case "firstclearCount": sMapInfo.iFirstClearItemCount = int.Parse(Xmlattb.Value); break;
                        case "u_min3":
                        case "u_max3":
                        case "s_min3":
                        case "s_max3":
                            // The four equipment values share one dictionary keyed by attribute
                            // name, created on the first of them, so a row with none of them keeps
                            // it null.
                            if (sMapInfo.dicEquipMilease == null)
                                sMapInfo.dicEquipMilease = new System.Collections.Generic.Dictionary<string, int>();
                            if (!sMapInfo.dicEquipMilease.ContainsKey(Xmlattb.Name.ToString()))
                                sMapInfo.dicEquipMilease.Add(Xmlattb.Name.ToString(), int.Parse(Xmlattb.Value));
                            break;
                        }
                    }

                    // Only normal and hard rows get the order key here. Example: zone 2, map 10,
                    // sub 3 gives 200000000 + 100000 + 300 = 200100300. Ordering holds while sub
                    // numbers stay below 100 and map numbers below 10000, and zone numbers from 22
                    // upward push the int sum past int.MaxValue.
                    if (sMapInfo.eType == stMapInfo.e_Type.normal || sMapInfo.eType == stMapInfo.e_Type.hard) {
                        sMapInfo.iCalcOrderZoneMapSubNo = sMapInfo.usZoneNo * 100000000 + sMapInfo.usMapNo * 10000 + sMapInfo.usSubNo * 100;
                    }

                    byte
                        btCount;
                    //bgm
                    btCount = 1;
                    // Numbered attributes are read from 1 upward and stop at the first missing
                    // number, so bgm1, bgm2 and bgm4 yield two entries. Unlike the attribute loop
                    // above, empty values are not skipped and are added as empty strings.
                    strXmlAVName = "bgm" + btCount;
                    while (Xmlelem_DungeonInfo.Attribute(strXmlAVName) != null) {
                        sMapInfo.lstBGM.Add(Xmlelem_DungeonInfo.Attribute(strXmlAVName).Value);
                        strXmlAVName = "bgm" + ++btCount;
                    }
                    //보스
                    btCount = 1;
                    strXmlAVName = "boss" + btCount;
                    while (Xmlelem_DungeonInfo.Attribute(strXmlAVName) != null) {
                        sMapInfo.lstMonsterBoss.Add(Xmlelem_DungeonInfo.Attribute(strXmlAVName).Value);
                        strXmlAVName = "boss" + ++btCount;
                    }
                    //1마리
                    btCount = 1;
                    strXmlAVName = "monster" + btCount;
                    while (Xmlelem_DungeonInfo.Attribute(strXmlAVName) != null) {
                        sMapInfo.lstMonsterNormal.Add(Xmlelem_DungeonInfo.Attribute(strXmlAVName).Value);
                        strXmlAVName = "monster" + ++btCount;
                    }
                    //추천
                    btCount = 1;
                    // This sequence is parsed as integers into lstRecommend, so an empty or
                    // non-numeric value here throws, where the string sequences above would keep
                    // it.
                    strXmlAVName = "추천" + btCount;
                    while (Xmlelem_DungeonInfo.Attribute(strXmlAVName) != null) {
                        sMapInfo.lstRecommend.Add(int.Parse(Xmlelem_DungeonInfo.Attribute(strXmlAVName).Value));
                        strXmlAVName = "추천" + ++btCount;
                    }

                    // A repeated index keeps the first row in m_dicMapInfo and logs the key, but
                    // the code below still adds the repeated row to the category, first-hunt,
                    // first-dungeon and mirror tables.
                    if (!m_dicMapInfo.ContainsKey(sMapInfo.iIndex)) {
                        m_dicMapInfo.Add(sMapInfo.iIndex, sMapInfo);
                    } else {
                        CDefine.DebugLog("맵 중복키:"+sMapInfo.iIndex);
                    }
                    // Both dictionary levels are created on first use, so GetSortCategoryMapInfo
                    // returns null only for a category that no row had.
                    if (!m_dicSortCategoryMapInfo.ContainsKey(sMapInfo.eCategory)) {
                        m_dicSortCategoryMapInfo.Add(sMapInfo.eCategory, new System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<stMapInfo>>());
                    }
                    if (!m_dicSortCategoryMapInfo[sMapInfo.eCategory].ContainsKey(sMapInfo.eType)) {
                        m_dicSortCategoryMapInfo[sMapInfo.eCategory].Add(sMapInfo.eType, new System.Collections.Generic.List<stMapInfo>());
                    }
                    m_dicSortCategoryMapInfo[sMapInfo.eCategory][sMapInfo.eType].Add(sMapInfo);
                    // Rows with map number 10 in the normal category are gathered per type for
                    // GetSortFirstHuntMapInfo.
                    if (sMapInfo.usMapNo == 10 && sMapInfo.eCategory == stMapInfo.e_Category.normal) {
                        if (!m_dicSortFirstHuntMapInfo.ContainsKey(sMapInfo.eType)) {
                            m_dicSortFirstHuntMapInfo.Add(sMapInfo.eType, new System.Collections.Generic.List<stMapInfo>());
                        }
                        m_dicSortFirstHuntMapInfo[sMapInfo.eType].Add(sMapInfo);
                    }
                    // Only the first dungeon row of each type is stored, so which row is kept
                    // follows file order.
                    if (sMapInfo.eCategory == stMapInfo.e_Category.dungeon) {
                        if (!m_dicSortFirstDungeonMapInfo.ContainsKey(sMapInfo.eType)) {
                            m_dicSortFirstDungeonMapInfo.Add(sMapInfo.eType, sMapInfo);
                        }
                    }
                    // Each mirror zone number is registered once, however many mirror rows share
                    // it.
                    if (sMapInfo.eType == stMapInfo.e_Type.mirror) {
                        if (!m_lstMirrorCharacter.Exists(value => sMapInfo.usZoneNo == value))
                            m_lstMirrorCharacter.Add(sMapInfo.usZoneNo);
                    }
                }
                break;
            // Image rows read only the index attribute and the numbered boss and monster
            // sequences; all other attributes are ignored.
            case "monster_image":
                //DungeonInfo 읽어오기
                System.Collections.Generic.IEnumerable<System.Xml.Linq.XElement>
                    Xmlelems_Monster_Image = Xmlelem.Elements();
                foreach (System.Xml.Linq.XElement Xmlelem_Monster_Image in Xmlelems_Monster_Image) {
                    stMonsterImage
                        sMonsterImage = new stMonsterImage();
                    sMonsterImage.lstMonsterBoss = new System.Collections.Generic.List<string>();
                    sMonsterImage.lstMonsterNormal = new System.Collections.Generic.List<string>();

                    //Attribute
                    System.Collections.Generic.IEnumerable<System.Xml.Linq.XAttribute>
                        Xmlattbs = Xmlelem_Monster_Image.Attributes();
                    foreach (System.Xml.Linq.XAttribute Xmlattb in Xmlattbs) {
                        if (string.IsNullOrEmpty(Xmlattb.Value)) {
                            continue;
                        }
                        switch (Xmlattb.Name.ToString()) {
                        case "index": sMonsterImage.iIndex = int.Parse(Xmlattb.Value); break;
                        }
                    }

                    byte
                        btCount;
                    //보스
                    btCount = 1;
                    strXmlAVName = "boss" + btCount;
                    while (Xmlelem_Monster_Image.Attribute(strXmlAVName) != null) {
                        sMonsterImage.lstMonsterBoss.Add(Xmlelem_Monster_Image.Attribute(strXmlAVName).Value);
                        strXmlAVName = "boss" + ++btCount;
                    }
                    //1마리
                    btCount = 1;
                    strXmlAVName = "monster" + btCount;
                    while (Xmlelem_Monster_Image.Attribute(strXmlAVName) != null) {
                        sMonsterImage.lstMonsterNormal.Add(Xmlelem_Monster_Image.Attribute(strXmlAVName).Value);
                        strXmlAVName = "monster" + ++btCount;
                    }

                    // Same first-wins rule for repeated indexes as the map rows above.
                    if (!m_dicMonsterImage.ContainsKey(sMonsterImage.iIndex)) {
                        m_dicMonsterImage.Add(sMonsterImage.iIndex, sMonsterImage);
                    } else {
                        CDefine.DebugLog("맵 중복키:" + sMonsterImage.iIndex);
                    }
                }
                break;
            }
        }

        //--
        CalcTypeMaxMapCount();

        //-----
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    public override void Update()
    {
    }

    /// <summary>
    /// Never returns null; an unknown index yields the shared placeholder instead.
    /// </summary>
    public stMapInfo GetMapInfo(int iIndex)
    {
        if (m_dicMapInfo.ContainsKey(iIndex)) {
            return m_dicMapInfo[iIndex];
        } else {
            return m_sTempMapInfo;
        }
    }

    /// <summary>
    /// Never returns null; an unknown index yields the shared image placeholder.
    /// </summary>
    public stMonsterImage GetMonsterImage(int iIndex)
    {
        if (m_dicMonsterImage.ContainsKey(iIndex)) {
            return m_dicMonsterImage[iIndex];
        } else {
            return m_sTempMonsterImage;
        }
    }

    /// <summary>
    /// Finds the smallest order key among normal rows of the zone and returns that row. If the zone
    /// has no normal rows, the key stays int.MaxValue, nothing matches it, and the placeholder
    /// comes back.
    /// </summary>
    public stMapInfo GetZoneStartStage(ushort usZone)
    {
        int
            iCalcOrderZoneMapSubNo = int.MaxValue;
        foreach (int iKey in m_dicMapInfo.Keys) {
            if (m_dicMapInfo[iKey].eType == stMapInfo.e_Type.normal
            && m_dicMapInfo[iKey].usZoneNo == usZone
            && iCalcOrderZoneMapSubNo > m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo) {
                iCalcOrderZoneMapSubNo = m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo;
            }
        }
        return GetCalcOrderZoneMap(stMapInfo.e_Type.normal, iCalcOrderZoneMapSubNo);
    }

    //순서계산에 맞는 맵을 가져옴
    public stMapInfo GetCalcOrderZoneMap(stMapInfo.e_Type eType, int iCalcOrderZoneMapSubNo)
    {
        // A key of 0 returns the placeholder without scanning; otherwise the first row whose type
        // and order key both match is returned, and no match also gives the placeholder.
        if (iCalcOrderZoneMapSubNo == 0) {
            return m_sTempMapInfo;
        }

        foreach (int iKey in m_dicMapInfo.Keys) {
            if (eType == m_dicMapInfo[iKey].eType
            && m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo == iCalcOrderZoneMapSubNo) {
                return m_dicMapInfo[iKey];
            }
        }
        return m_sTempMapInfo;
    }

    /// <summary>
    /// 마지막 맵 조건을 가져오는 것으로 다음 맵이 있으면 다음맵 없으면 마지막 맵 조건 리턴
    /// </summary>
    //클리어한 맵중
    //일반던전중에서 인덱스가 가장 큰 것을 찾아서
    //그다음 맵을 가져온다. (같은 일반던전에서 다음맵 또는 다음 에리어의 맵)

    public int GetLastClearMapInfo(stMapInfo.e_Type eType)
    {
        stMapInfo sClearMapInfo = null;
        // Index returned when the player has no qualifying clear of the type; hard uses its own
        // fixed start.
        int iIndex = 1010;
        if(eType == stMapInfo.e_Type.hard) {
            iIndex = 501010;
        }
        int iClearCount = 0;
        int iCalcOrderZoneMapSubNo = 0;

        // Among clear records of the requested type whose result is not F, tracks the one with the
        // highest order key. iClearCount rises only when a higher key is found, so it works as a
        // found-anything flag rather than a total. Example: records keyed 100100100 and 100100200,
        // in either order, leave the second one's index in iIndex.
        foreach(int iKey in m_dicClearMapInfo.Keys) {
            sClearMapInfo = GetMapInfo(m_dicClearMapInfo[iKey].iMapIndex);

            if(sClearMapInfo.eType == eType
                && m_dicClearMapInfo[iKey].eMapResult != CUserInfo.e_MapResult.F
                && iCalcOrderZoneMapSubNo < sClearMapInfo.iCalcOrderZoneMapSubNo) {
                iIndex = sClearMapInfo.iIndex;
                iCalcOrderZoneMapSubNo = sClearMapInfo.iCalcOrderZoneMapSubNo;
                iClearCount++;
            }
        }

        // Hard results are gated on the record for map 1080: if it is missing or not cleared, the
        // method returns 0 whatever hard clears exist. This check runs after the loop.
        if(eType == stMapInfo.e_Type.hard) {
            stClearMapInfo pClearMapInfo = GetClearMap(1080); 
            if(pClearMapInfo == null || pClearMapInfo.bMapClear == false) {
                return 0;
            }
        }

        if(iClearCount == 0) {  //한번도 클리어 안했으면 시작하는 곳
            return iIndex;
        }


        // After the highest cleared stage, the next stage in order is returned only when it lies
        // in a different zone; a next stage in the same zone gives 0. Example: the last clear is
        // zone 1's final stage and the next is zone 2 sub 1, so that next stage's index is
        // returned.
        int iStageIndex = GetNextStageIndex(iIndex);
        sClearMapInfo = GetMapInfo(iIndex);
        stMapInfo sNextClearMapInfo = GetMapInfo(iStageIndex);
        if(iStageIndex != 0 && sClearMapInfo.usZoneNo != sNextClearMapInfo.usZoneNo) //존이 다른 곳
        {
            return iStageIndex;
        }

        return 0;
    }

    public void ResetClearMapInfo()
    {
        m_dicClearMapInfo.Clear();
    }

    /// <summary>
    /// Keys are gathered first and removed afterwards, because removing during enumeration of Keys
    /// throws; a record whose index has no map row is judged by the placeholder's type.
    /// </summary>
    public void ResetDungeonTypeClearMapInfo(stMapInfo.e_Type eType)
    {
        stMapInfo sMapInfo = null;
        System.Collections.Generic.List<int> lstKey = new System.Collections.Generic.List<int>();
        foreach (int iKey in m_dicClearMapInfo.Keys) {
            sMapInfo = GetMapInfo(iKey);
            if (sMapInfo.eType == eType) {
                lstKey.Add(iKey);
            }
        }
        for (int i = 0; i < lstKey.Count; i++) {
            m_dicClearMapInfo.Remove(lstKey[i]);
        }
        lstKey.Clear();
        lstKey = null;
    }

    /// <summary>
    /// Merges into the stored record for the same map. Result, clear count, score, max round, and
    /// the day try, day reset and day reward counts keep the larger value, so a lower incoming
    /// value never lowers them. A map with no record stores the passed object itself.
    /// </summary>
    public void AddClearMapInfo(stClearMapInfo sClearMapInfo)
    {
        if (m_dicClearMapInfo.ContainsKey(sClearMapInfo.iMapIndex)) {
            if (sClearMapInfo.eMapResult > m_dicClearMapInfo[sClearMapInfo.iMapIndex].eMapResult) {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].eMapResult = sClearMapInfo.eMapResult;
            }
            if (sClearMapInfo.iClearCount > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iClearCount) {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iClearCount = sClearMapInfo.iClearCount;
            }
            if (sClearMapInfo.iScore > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iScore) {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iScore = sClearMapInfo.iScore;
            }
            if (sClearMapInfo.iMaxRound > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iMaxRound) {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iMaxRound = sClearMapInfo.iMaxRound;
            }
            if (sClearMapInfo.iDayTryCount > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayTryCount) {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayTryCount = sClearMapInfo.iDayTryCount;
            }
            if (sClearMapInfo.iDayResetCount > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayResetCount) {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayResetCount = sClearMapInfo.iDayResetCount;
            }
            if (sClearMapInfo.iDayRewardPartCount > m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayRewardPartCount) {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].iDayRewardPartCount = sClearMapInfo.iDayRewardPartCount;
            }
            // The clear flag only moves from false to true here; an incoming false never resets
            // it.
            if (sClearMapInfo.bMapClear) {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].bMapClear = sClearMapInfo.bMapClear;
            }
            // The solo flag is set only when the stored record is cleared (counting the update
            // just above) and the incoming record is solo; it is never turned back off here.
            if (m_dicClearMapInfo[sClearMapInfo.iMapIndex].bMapClear && sClearMapInfo.bSoloPlay) {
                //클리어했고 솔로인 경우만 갱신
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].bSoloPlay = sClearMapInfo.bSoloPlay;
            }
            // A clear time of 0 or less leaves the stored time alone, while dateTime below is
            // always replaced, even by an opening record from SaveOpenStage.
            if (sClearMapInfo.lClearTime > 0) {
                m_dicClearMapInfo[sClearMapInfo.iMapIndex].lClearTime = sClearMapInfo.lClearTime;
            }
            //--
            m_dicClearMapInfo[sClearMapInfo.iMapIndex].dateTime = sClearMapInfo.dateTime;
        } else {
            m_dicClearMapInfo.Add(sClearMapInfo.iMapIndex, sClearMapInfo);
        }
    }

    //일반던전에서 한 지역의 마지막스테이지인지 확인
    public bool IsZoneLastStage(int iMap)
    {
        stMapInfo
            sMapInfo = GetMapInfo(iMap);

        if (sMapInfo.eType != stMapInfo.e_Type.normal) {
            return false;
        }

        // Assumes the following stage has index iMap + 1; when that index has no row, the
        // placeholder's zone is compared instead.
        stMapInfo
            sNextMapInfo = GetMapInfo(iMap + 1);

        if (sMapInfo.usZoneNo != sNextMapInfo.usZoneNo) {
            return true;
        }

        return false;
    }

    public void SetClearMap(stClearMapInfo sClearMapInfo)
    {
        AddClearMapInfo(sClearMapInfo);
    }

    /// <summary>
    /// Best round from the record at the fixed index 99099, or 0 when that record is absent.
    /// </summary>
    public int GetInfinityRound() {
        if (m_dicClearMapInfo.ContainsKey(99099))
            return m_dicClearMapInfo[99099].iMaxRound;
        return 0;
    }

    /// <summary>
    /// Returns a new list, but its elements are the stored record objects, so changing one changes
    /// the stored clear data.
    /// </summary>
    public System.Collections.Generic.List<stClearMapInfo> GetListClearMap()
    {
        System.Collections.Generic.List<stClearMapInfo>
            lst = new System.Collections.Generic.List<stClearMapInfo>();
        foreach (int iKey in m_dicClearMapInfo.Keys) {
            lst.Add(m_dicClearMapInfo[iKey]);
        }
        return lst;
    }

    //스테이지클리어여부
    public bool CheckStageClear(int iMapIndex)
    {
        // A record made by SaveOpenStage exists with bMapClear false, so having a record does not
        // by itself mean the stage is cleared.
        if (m_dicClearMapInfo.ContainsKey(iMapIndex)) {
            return m_dicClearMapInfo[iMapIndex].bMapClear;
        }
        return false;
    }

    public bool CheckSoloPlay(int iMapIndex)
    {
        if (m_dicClearMapInfo.ContainsKey(iMapIndex)) {
            return m_dicClearMapInfo[iMapIndex].bSoloPlay;
        }
        return false;
    }

    public System.DateTime GetStageDateTime(int iMapIndex)
    {
        if (m_dicClearMapInfo.ContainsKey(iMapIndex)) {
            return m_dicClearMapInfo[iMapIndex].dateTime;
        }

        // DateTime.MinValue marks a map with no record.
        return System.DateTime.MinValue;
    }

    //한 타입 모두 클리어여부
    public bool CheckClearType(stMapInfo.e_Type eType)
    {
        // Every row of the type needs a cleared record; a type with no rows returns true.
        foreach (int iKey in dicMapInfo.Keys) {
            if (dicMapInfo[iKey].eType == eType
            && CheckStageClear(iKey) == false) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A stage counts as the boss stage when its sub number is the highest among all rows sharing
    /// its zone and map number, across every type. Example: subs 1, 2 and 3 in one zone and map
    /// make only sub 3 true. An unknown index gives false.
    /// </summary>
    public bool CheckBossMapStage(int iMapIndex)
    {
        if (m_dicMapInfo.ContainsKey(iMapIndex)) {
            ushort
                usZoneNo = m_dicMapInfo[iMapIndex].usZoneNo,
                usMapNo = m_dicMapInfo[iMapIndex].usMapNo,
                usSubNo = m_dicMapInfo[iMapIndex].usSubNo,
                usMaxSubNo = 0;
            foreach (int iKey in m_dicMapInfo.Keys) {
                if (m_dicMapInfo[iKey].usZoneNo == usZoneNo
                    && m_dicMapInfo[iKey].usMapNo == usMapNo
                    && m_dicMapInfo[iKey].usSubNo > usMaxSubNo) {
                    usMaxSubNo = m_dicMapInfo[iKey].usSubNo;
                }
            }
            return usSubNo == usMaxSubNo;
        }
        return false;
    }

    /// <summary>
    /// True when any later sub stage in the same zone and map has a cleared record; the stage
    /// itself and earlier subs are not checked.
    /// </summary>
    public bool CheckMapSubClear(int iMapIndex)
    {
        if (m_dicMapInfo.ContainsKey(iMapIndex)) {
            ushort
                usZoneNo = m_dicMapInfo[iMapIndex].usZoneNo,
                usMapNo = m_dicMapInfo[iMapIndex].usMapNo,
                usSubNo = m_dicMapInfo[iMapIndex].usSubNo;
            foreach (int iKey in m_dicMapInfo.Keys) {
                if (m_dicMapInfo[iKey].usZoneNo == usZoneNo
                    && m_dicMapInfo[iKey].usMapNo == usMapNo
                    && m_dicMapInfo[iKey].usSubNo > usSubNo
                    && CheckStageClear(iKey)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 뉴레이드 이전 난이도 인덱스 리턴
    /// </summary>
    public int GetNewRaidPrevIndex(int iMapIndex) {
        // The previous difficulty is the first row, in enumeration order, with the same condition
        // map and a difficulty one lower; 0 means no such row or a map that is not guild_newraid.
        int prevIndex = 0;
        stMapInfo nowMap = GetMapInfo(iMapIndex);
        if (nowMap.eType != stMapInfo.e_Type.guild_newraid)
            return prevIndex;

        foreach (int iKey in m_dicMapInfo.Keys) {
            if (m_dicMapInfo[iKey].iCondition == nowMap.iCondition
                    && m_dicMapInfo[iKey].eDifficult == (nowMap.eDifficult -1)) {
                prevIndex = iKey;
                break;
            }
        }
        return prevIndex;
    }

    /// <summary>
    /// 뉴레이드 다음 난이도 인덱스 리턴
    /// </summary>
    public int GetNewRaidNextIndex(int iMapIndex) {
        // Mirror of the previous-difficulty lookup, with the difficulty one higher.
        int nextIndex = 0;
        stMapInfo nowMap = GetMapInfo(iMapIndex);
        if (nowMap.eType != stMapInfo.e_Type.guild_newraid)
            return nextIndex;

        foreach(int iKey in m_dicMapInfo.Keys) {
            if (m_dicMapInfo[iKey].iCondition == nowMap.iCondition
                && m_dicMapInfo[iKey].eDifficult == (nowMap.eDifficult + 1)) {
                nextIndex = iKey;
                break;
            }
        }
        return nextIndex;
    }

    //이전 스테이지
    public int GetPrevStageIndex(int iMapIndex)
    {
        // Picks the largest order key below the current one within the same type. When nothing is
        // lower, the key stays 0 and GetCalcOrderZoneMap returns the placeholder, whose iIndex is
        // what comes back.
        int
            iCalcOrderZoneMapSubNo = 0;
        stMapInfo
            sMapInfo = GetMapInfo(iMapIndex);
        foreach (int iKey in m_dicMapInfo.Keys) {
            if (sMapInfo.eType == m_dicMapInfo[iKey].eType
            && sMapInfo.iCalcOrderZoneMapSubNo > m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo
            && m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo > iCalcOrderZoneMapSubNo) {
                iCalcOrderZoneMapSubNo = m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo;
            }
        }
        return GetCalcOrderZoneMap(sMapInfo.eType, iCalcOrderZoneMapSubNo).iIndex;
    }

    //다음 스테이지
    public int GetNextStageIndex(int iMapIndex)
    {
        // Picks the smallest order key above the current one within the same type. Example:
        // current 100100200 with rows 100100100, 100100300 and 100200100 gives 100100300. When
        // nothing is higher, the key stays int.MaxValue and the placeholder's index is returned.
        int
            iCalcOrderZoneMapSubNo = int.MaxValue;
        stMapInfo
            sMapInfo = GetMapInfo(iMapIndex);
        foreach (int iKey in m_dicMapInfo.Keys) {
            if (sMapInfo.eType == m_dicMapInfo[iKey].eType
            && sMapInfo.iCalcOrderZoneMapSubNo < m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo
            && m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo < iCalcOrderZoneMapSubNo) {
                iCalcOrderZoneMapSubNo = m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo;
            }
        }
        return GetCalcOrderZoneMap(sMapInfo.eType, iCalcOrderZoneMapSubNo).iIndex;
    }

    //마지막 스테이지
    public int GetLastStageIndex(int iMapIndex)
    {
        // Largest key of the type overall; the given stage only supplies the type.
        int
            iCalcOrderZoneMapSubNo = int.MinValue;
        stMapInfo
            sMapInfo = GetMapInfo(iMapIndex);
        foreach (int iKey in m_dicMapInfo.Keys) {
            if (sMapInfo.eType == m_dicMapInfo[iKey].eType
            && iCalcOrderZoneMapSubNo < m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo) {
                iCalcOrderZoneMapSubNo = m_dicMapInfo[iKey].iCalcOrderZoneMapSubNo;
            }
        }
        return GetCalcOrderZoneMap(sMapInfo.eType, iCalcOrderZoneMapSubNo).iIndex;
    }

    /// <summary>
    /// 지금까지 클리어한 최대 존 스테이지와 라운드를 구한다.
    /// </summary>
    public void GetLastZoneRound(ref ushort usZoneNo, ref ushort usMapNo, ref ushort usSubNo, ref int iMaxRound)
    {
        // The ref arguments act both as the starting threshold and as the output, and are left
        // unchanged when no record qualifies.
        int iMapIndex = 1;
        bool bCheck = false;
        // Each normal-type record whose order key beats the key rebuilt from the current ref
        // values replaces them, so they climb to the highest such record. Result and clear flag
        // are not checked, so opened-only records from SaveOpenStage count too.
        foreach (int iKey in m_dicClearMapInfo.Keys) {
                stMapInfo m_info = GetMapInfo(iKey);
                if (m_info.eType == stMapInfo.e_Type.normal) {
                    int iClearOrder = usZoneNo * 100000000 + usMapNo * 10000 + usSubNo * 100;
                    if (m_info.iCalcOrderZoneMapSubNo > iClearOrder) {
                        stMapInfo sMapInfo = GetMapInfo(iKey);
                        usZoneNo = sMapInfo.usZoneNo;
                        usMapNo = sMapInfo.usMapNo;
                        usSubNo = sMapInfo.usSubNo;
                        iMaxRound = m_dicClearMapInfo[iKey].iMaxRound;
                        //
                        iMapIndex = iKey;
                        // 클리어 한 맵이 1개라도 있는지 체크
                        bCheck = true;
                    }
                }
        }
        // When any record qualified, the zone, map and sub numbers are set again from the last map
        // that replaced them.
        if (bCheck) {
            // 마지막 모험맵의 조건맵이 아닌 캠페인의 신규스테이지로 바꿔주자...!!
            stMapInfo sMapInfo = GetMapInfo(iMapIndex);
            usZoneNo = sMapInfo.usZoneNo;
            usMapNo = sMapInfo.usMapNo;
            usSubNo = sMapInfo.usSubNo;
        }
    }

    //스테이지가 오픈가능한지(클리어기준)
    public bool CheckOpenStage(int iIndex)
    {
        // The previous stage comes from GetPrevStageIndex, so it follows the order key within the
        // same type; for a stage with nothing earlier, that call yields the placeholder's index.
        int
            iPrevMap = GetPrevStageIndex(iIndex);
        if (iPrevMap == 0) { //첫번째 스테이지
            return true;
        } else {
            return CheckStageClear(iPrevMap);
        }
    }

    //존 전체 클리어 여부
    public bool CheckClearZone(ushort usZoneNo)
    {
        // Covers rows of every type in the zone; a zone with no rows returns true.
        int iIndex = 0;
        foreach(int iKey in m_dicMapInfo.Keys) {
            if(m_dicMapInfo[iKey].usZoneNo == usZoneNo) {
                iIndex = m_dicMapInfo[iKey].iIndex;
                if(CheckStageClear(iIndex) == false) {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// 스테이지 오픈 정보를 저장한다.
    /// </summary>
    public void SaveOpenStage(int iMapIndex) {
        // Records a stage as opened but not cleared: result F, cleared false, round 1. Because it
        // goes through SetClearMap, an existing record keeps its larger values and its clear flag,
        // and only its dateTime moves to now.
        stClearMapInfo st = new stClearMapInfo();
        st.iMapIndex = iMapIndex;
        st.iClearCount = 0;
        st.iMaxRound = 1;
        st.bMapClear = false;
        st.dateTime = System.DateTime.Now;
        st.lClearTime = 0;
        st.eMapResult = CUserInfo.e_MapResult.F;

        SetClearMap(st);
    }

    // HARD
    public bool CheckOpenHardMap()
    {
        // Same 1080 record check that gates the hard branch of GetLastClearMapInfo.
        stClearMapInfo st = GetClearMap(1080);
        return st != null && st.bMapClear;
    }


    //--------------------------------------------------
    //해당 맵의 클리어 회수를 돌려줌
    public int GetCountClearMap(int iMapIndex)
    {
        // A map with no record reports 0 clears.
        int
            iClearCount = 0;
        if (dicClearMapInfo.ContainsKey(iMapIndex)) {
            iClearCount = dicClearMapInfo[iMapIndex].iClearCount;
        }

        return iClearCount;
    }

    /// <summary>
    /// 해당 맵의 클리어 정보를 돌려줌.
    /// </summary>
    public stClearMapInfo GetClearMap(int iMapIndex)
    {
        // Returns null for a map with no record, unlike GetMapInfo's placeholder, so callers have
        // to check for null.
        if (dicClearMapInfo.ContainsKey(iMapIndex)) {
            return dicClearMapInfo[iMapIndex];
        }

        return null;
    }

    /// <summary>
    /// 해당맵의 하루 시도횟수
    /// </summary>
    public int GetDayTryCount(int iMapIndex)
    {
        int
            iDayTryCount = 0;

        if (dicClearMapInfo.ContainsKey(iMapIndex)) {
            iDayTryCount = dicClearMapInfo[iMapIndex].iDayTryCount;
        }

        return iDayTryCount;
    }

    /// <summary>
    /// 해당맵의 하루 리셋횟수
    /// </summary>
    public int GetDayResetCount(int iMapIndex)
    {
        int
            iDayResetCount = 0;

        if (dicClearMapInfo.ContainsKey(iMapIndex)) {
            iDayResetCount = dicClearMapInfo[iMapIndex].iDayResetCount;
        }

        return iDayResetCount;
    }

    /// <summary>
    /// 해당 타입의 클리어 합
    /// </summary>
    public int GetDayTypeTryCount(stMapInfo.e_Type eType)
    {
        // Sums the day try counts of the type's records. day_of_week records count only when their
        // zone number equals the server day of week, with Sunday as 0. Mirror records count only
        // when their zone is one of the three drawn for today.
        System.DateTime now = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        int iDayTryCount = 0;
        foreach(int iKey in dicClearMapInfo.Keys) {
            stMapInfo sMapInfo = GetMapInfo(dicClearMapInfo[iKey].iMapIndex);
            if(sMapInfo.eType == eType) {
                // 일주일 마스터
                if(eType == stMapInfo.e_Type.day_of_week) {
                    if (sMapInfo.usZoneNo != (int)now.DayOfWeek) continue;
                }
                else if(eType == stMapInfo.e_Type.mirror) {
                    // The 14-digit yyyyMMddHHmmss value times 0.000001, cast to int below, drops
                    // the six time digits, so the seed and the drawn set change only once per day.
                    long date = long.Parse(now.ToString("yyyyMMddHHmmss"));
                    System.Collections.Generic.List<int> lstCharacter = new System.Collections.Generic.List<int>();
                    int count = 0;
                    // Draws seeded numbers, offset by 100 per attempt, until three distinct zones
                    // are collected; this needs at least three distinct mirror zones, and with
                    // none the modulo divides by zero. The same draw is recomputed for every
                    // mirror record and always gives the same three zones for a day.
                    while (lstCharacter.Count < 3) {
                        int randomTemp = CSingleton<CRandomTable>.Instance.GetRandomNumber((int)(date * 0.000001 + (count * 100)));
                        // The random value modulo the mirror count picks a slot, which
                        // GetMirrorCharacterIndex turns into a zone number.
                        int iCharacterNo = randomTemp % GetMirrorCharacterCount();
                        iCharacterNo = GetMirrorCharacterIndex(iCharacterNo);
                        // 중복 검사
                        if (!lstCharacter.Exists(value => iCharacterNo == value))
                            lstCharacter.Add(iCharacterNo);
                        count++;
                    }
                    if (!lstCharacter.Exists(value => sMapInfo.usZoneNo == value)) continue;
                }
                iDayTryCount += dicClearMapInfo[iKey].iDayTryCount;
            }
        }
        return iDayTryCount;
    }

    // 하루에 횟수 초기화
    public void ResetDayTryCount() {
        // Zeroes the try and reward-part counts of every record except time-type maps, which keep
        // theirs across days. Setting fields on stored records does not modify the dictionary, so
        // enumerating Keys here does not throw.
        foreach(int iKey in m_dicClearMapInfo.Keys) {
            stMapInfo sMapInfo = GetMapInfo(iKey);
            // 타워는 하루가 지나도 횟수 초기화 하지 않는다
            if(sMapInfo.eType != stMapInfo.e_Type.time) {
                m_dicClearMapInfo[iKey].iDayTryCount = 0;
                m_dicClearMapInfo[iKey].iDayRewardPartCount = 0;
            }
        }
    }

    // 하루에 인덱스에 대한 횟수  초기화
    public void ResetDayTryCount(int iIndex)
    {
        if (m_dicClearMapInfo.ContainsKey(iIndex)) {
            m_dicClearMapInfo[iIndex].iDayTryCount = 0;
            m_dicClearMapInfo[iIndex].iDayRewardPartCount = 0;
        }
    }

    // 하루에 하루 도전 횟수 초기화
    public void ResetDayTryCount(stMapInfo.e_Type eType)
    {
        // Same reset limited to one type; time-type records are zeroed too when that type is
        // requested.
        foreach(int iKey in m_dicClearMapInfo.Keys) {
            stMapInfo sMapInfo = GetMapInfo(iKey);
            if(sMapInfo.eType == eType) {
                m_dicClearMapInfo[iKey].iDayTryCount = 0;
                m_dicClearMapInfo[iKey].iDayRewardPartCount = 0;
            }
        }
    }

    // 하루에 리셋 횟수 초기화
    public void ResetDayResetCount() {
        foreach(int iKey in m_dicClearMapInfo.Keys) {
            m_dicClearMapInfo[iKey].iDayResetCount = 0;
        }
    }

    // 하루에 리셋 횟수 증가
    public void AddDayResetCount(int iIndex)
    {
        // Only an existing record is incremented; an unknown index is ignored and no record is
        // created.
        if (m_dicClearMapInfo.ContainsKey(iIndex)) {
            m_dicClearMapInfo[iIndex].iDayResetCount = m_dicClearMapInfo[iIndex].iDayResetCount + 1;
        }
    }


    //-- InGame
    /// <summary>
    /// 씬을 동적으로 뿌리고 스테이지 테이블을 읽어서 씬 목록을 갱신
    /// </summary>
    public void InitGamePlayScene()
    {
        // The root is created at the origin and survives scene loads until DestroyGamePlayScene;
        // the candidate list is emptied so the new stage's scenes start fresh.
        m_goGamePlayScene = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load("GlobalPrefabs/GamePlayScene") as UnityEngine.Object);
        m_goGamePlayScene.transform.position = UnityEngine.Vector3.zero;
        UnityEngine.Object.DontDestroyOnLoad(m_goGamePlayScene);

        m_lstGamePlayScene.Clear();
    }

    /// <summary>
    /// round, sort 중복없이 씬이름 추가(충돌시 덮어쓰는것으로)
    /// </summary>
    public void AddGamePlayScene(CMapCondition pMapCondition)
    {
        // When the round and sort pair is already present, the scene added first is kept and this
        // condition's scene name is dropped.
        for (int i = 0; i < m_lstGamePlayScene.Count; ++i) {
            if (m_lstGamePlayScene[i].iRound == pMapCondition.iRound
                    && m_lstGamePlayScene[i].iSort == pMapCondition.iSort) {
                return;
            }
        }

        CGamePlayScene
            pGamePlayScene = new CGamePlayScene();
        pGamePlayScene.iRound = pMapCondition.iRound;
        pGamePlayScene.iSort = pMapCondition.iSort;
        pGamePlayScene.strName = pMapCondition.strScene;

        m_lstGamePlayScene.Add(pGamePlayScene);
    }

    /// <summary>
    /// 라운드가 겹치지 않도록 랜덤으로 sort
    /// </summary>
    public void ListUpGamePlayScene()
    {
        // For each round, keeps one randomly chosen sort and removes every other entry of that
        // round, so the per-round lookups below find a single entry.
        int
            iMaxRound = 1,
            iMaxSort = 0;

        for (int i = 0; i < m_lstGamePlayScene.Count; ++i) {
            if (iMaxRound < m_lstGamePlayScene[i].iRound) {
                iMaxRound = m_lstGamePlayScene[i].iRound;
            }
        }

        // Rounds run from 1 to the highest round present; a round with no entries leaves iMaxSort
        // at 0, draws sort 1 and removes nothing.
        for (int round = 1; round <= iMaxRound; ++round) {
            for (int i = 0; i < m_lstGamePlayScene.Count; ++i) {
                if (round == m_lstGamePlayScene[i].iRound && iMaxSort < m_lstGamePlayScene[i].iSort) {
                    iMaxSort = m_lstGamePlayScene[i].iSort;
                }
            }

            // Next(0, iMaxSort) yields 0 to iMaxSort − 1, so the kept sort is 1 to iMaxSort;
            // example: sorts 1, 2 and 3 keep one of them. Sorts need to run from 1 without gaps,
            // since a round whose drawn number is absent loses every entry.
            int
                iRandomSort = CDefine.randSeed.Next(0, iMaxSort) + 1;

            for (int i = 0; i < m_lstGamePlayScene.Count; ++i) {
                if (round == m_lstGamePlayScene[i].iRound && m_lstGamePlayScene[i].iSort != iRandomSort) {
                    // Stepping i back after RemoveAt keeps the loop from skipping the element that
                    // slides into position i.
                    m_lstGamePlayScene.RemoveAt(i);
                    --i;
                }
            }
            // Reset so the next round does not inherit this round's maximum.
            iMaxSort = 0;
        }
    }

    /// <summary>
    /// Sort of the first entry for the round, or 1 when the round has none.
    /// </summary>
    public int GetSortAtRound(int iRound)
    {
        for (int i = 0; i < m_lstGamePlayScene.Count; ++i) {
            if (m_lstGamePlayScene[i].iRound == iRound) {
                return m_lstGamePlayScene[i].iSort;
            }
        }

        return 1;
    }

    /// <summary>
    /// Empty string when no entry has the round.
    /// </summary>
    public string GetSceneNameAtRound(int iRound)
    {
        for (int i = 0; i < m_lstGamePlayScene.Count; ++i) {
            if (m_lstGamePlayScene[i].iRound == iRound) {
                return m_lstGamePlayScene[i].strName;
            }
        }

        return string.Empty;
    }

    //백그라운드 완료 여부
    public bool IsGamePlaySceneLoadComplete(int _iRound = 1)
    {
        // The cached entry is replaced only when it is null or belongs to another round; if no
        // entry has the round, the old cached entry stays and is the one checked below.
        if (m_pGamePlayScene == null || m_pGamePlayScene.iRound != _iRound) {
            for (int i = 0; i < m_lstGamePlayScene.Count; ++i) {
                if (m_lstGamePlayScene[i].iRound == _iRound) {
                    m_pGamePlayScene = m_lstGamePlayScene[i];
                    break;
                }
            }
        }

        if (m_pGamePlayScene == null) {
            return false;
        }

        // No async operation yet means loading for this entry has not started.
        if (m_pGamePlayScene.pAsyncOperation == null) {
            return false;
        }

        if (m_pGamePlayScene.pAsyncOperation != null) {
            // The load counts as complete only when progress reads 1 and isDone is set; while it
            // is still loading, the flag is cleared so completion is handled again afterwards.
            if (m_pGamePlayScene.pAsyncOperation.progress == 1 && m_pGamePlayScene.pAsyncOperation.isDone == true) {
            } else {
                m_bLoadGamePlayScene = false;
                return false;
            }
        }

        // The first poll that sees completion adds a CSetBackGroundShader component to the root;
        // the flag stops repeated polls from adding more.
        if (m_bLoadGamePlayScene == false) {
            m_bLoadGamePlayScene = true;
            m_goGamePlayScene.AddComponent(typeof(CSetBackGroundShader));
        }

        return true;
    }

    /// <summary>
    /// 게임 씬 동적으로 뿌린 오브젝트 삭제
    /// </summary>
    public void DestroyGamePlayScene()
    {
        // With no root object, returns at once and leaves the background instance in place too.
        if (m_goGamePlayScene == null) {
            return;
        }

        // The root, the cached entry and the candidate list are cleared together, so the next
        // IsGamePlaySceneLoadComplete call finds nothing cached.
        UnityEngine.Object.Destroy(m_goGamePlayScene);
        m_goGamePlayScene = null;
        m_pGamePlayScene = null;
        m_lstGamePlayScene.Clear();

        UnityEngine.Object.Destroy(m_goGamePlayBG);
        m_goGamePlayBG = null;
    }

    public void NextRoundGamePlayScene(stMapInfo.e_Type eType, int iRound, bool bFirst)
    {
        // Only the first entry for the round is handled; an entry with an empty scene name is
        // skipped without loading.
        for (int i = 0; i < m_lstGamePlayScene.Count; ++i) {
            if (m_lstGamePlayScene[i].iRound == iRound) {
                if (string.IsNullOrEmpty(m_lstGamePlayScene[i].strName) == false) {

                    m_lstGamePlayScene[i].bFirst = bFirst;
                    // With bFirst set, the base scene is chosen by type: chaos and time share
                    // Chaos, both guild raid types share GuildRaid, and all others use GamePlay.
                    // The load then runs as a coroutine on pUI with this entry; without bFirst
                    // only the flag is stored.
                    if (bFirst) {
                        if(eType == stMapInfo.e_Type.chaos || eType == stMapInfo.e_Type.time)
                            CDefine.strSceneGamePlay = "Chaos";
                        else if(eType == stMapInfo.e_Type.guild_raid || eType == stMapInfo.e_Type.guild_newraid)
                            CDefine.strSceneGamePlay = "GuildRaid";
                        else
                            CDefine.strSceneGamePlay = "GamePlay";
                        pUI.StartCoroutine(pUI.LoadScene(CDefine.strSceneGamePlay, 0, m_lstGamePlayScene[i]));
                    }
                }
                break;
            }
        }
    }

    public void LoadBG(string strBG)
    {
        // A background whose name matches the current one is not reloaded.
        if (m_goGamePlayBG != null && m_goGamePlayBG.name == strBG) {
            return;
        }

        // The old instance is kept until the new one is created and parented, then destroyed. The
        // new one goes under the object found by the name BackGround, which must exist or the
        // transform access throws. Each swap adds another CSetBackGroundShader to the root.
        UnityEngine.GameObject goTempPlayScene = m_goGamePlayBG;
        m_goGamePlayBG = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(ResourceSwitcher.Load(strBG) as UnityEngine.Object);
        m_goGamePlayBG.name = strBG;
        UnityEngine.GameObject
            goTempBG = UnityEngine.GameObject.Find("BackGround");
        m_goGamePlayBG.transform.parent = goTempBG.transform;
        m_goGamePlayScene.AddComponent(typeof(CSetBackGroundShader));
        if (goTempPlayScene != null) {
            UnityEngine.Object.Destroy(goTempPlayScene);
        }
    }

    public UnityEngine.GameObject GetGamePlayScene()
    {
        return m_goGamePlayScene;
    }

    /// <summary>
    /// Counts rows of the zone and type whose record has bMapClear set.
    /// </summary>
    public int GetZoneClearCount(ushort usZone, stMapInfo.e_Type eType) {
        System.Collections.Generic.List<int> lstMap = new System.Collections.Generic.List<int>();
        foreach (int iKey in m_dicMapInfo.Keys) {
            if (m_dicMapInfo[iKey].usZoneNo == usZone
                && m_dicMapInfo[iKey].eType == eType) {
                lstMap.Add(iKey);
            }
        }
        int iClearCount = 0;
        for (int i = 0; i < lstMap.Count; ++i) {
            if (dicClearMapInfo.ContainsKey(lstMap[i])
                && dicClearMapInfo[lstMap[i]].bMapClear) {
                iClearCount++;
            }
        }

        return iClearCount;
    }

    /// <summary>
    /// Unlike GetZoneClearCount, any record counts here, including opened-only ones from
    /// SaveOpenStage; a zone and type with no rows returns true.
    /// </summary>
    public bool CheckZoneClear(ushort usZone, stMapInfo.e_Type eType)
    {
        System.Collections.Generic.List<int> lstMap = new System.Collections.Generic.List<int>();
        foreach (int iKey in m_dicMapInfo.Keys) {
            if (m_dicMapInfo[iKey].usZoneNo == usZone
                && m_dicMapInfo[iKey].eType == eType) {
                lstMap.Add(iKey);
            }
        }
        int iClearCount = 0;
        for (int i = 0; i < lstMap.Count; ++i) {
            if (m_dicClearMapInfo.ContainsKey(lstMap[i])) {
                iClearCount++;
            }
        }

        return (lstMap.Count == iClearCount);
    }

    /// <summary>
    /// Stars per record: S gives 3, A 2, B 1, and F or any other result 0. Example: S, B and F
    /// across three stages give 4.
    /// </summary>
    public int GetZoneStarCount(ushort usZone, stMapInfo.e_Type eType)
    {
        System.Collections.Generic.List<int> lstMap = new System.Collections.Generic.List<int>();
        foreach (int iKey in m_dicMapInfo.Keys) {
            if (m_dicMapInfo[iKey].usZoneNo == usZone
                && m_dicMapInfo[iKey].eType == eType) {
                lstMap.Add(iKey);
            }
        }
        int iClearCount = 0;
        for (int i = 0; i < lstMap.Count; ++i) {
            if (m_dicClearMapInfo.ContainsKey(lstMap[i])) {
                switch (m_dicClearMapInfo[lstMap[i]].eMapResult) {
                case CUserInfo.e_MapResult.S:
                    iClearCount += 3;
                    break;
                case CUserInfo.e_MapResult.A:
                    iClearCount += 2;
                    break;
                case CUserInfo.e_MapResult.B:
                    iClearCount++;
                    break;
                case CUserInfo.e_MapResult.F:
                default:
                    break;
                }
            }
        }

        return iClearCount;
    }

    /// <summary>
    /// For each type, counts the rows that lie in the zone of the first row of that type met while
    /// enumerating m_dicMapInfo. Example: the first normal row is in zone 1 and zone 1 holds 12
    /// normal rows, so normal gets 12.
    /// </summary>
    void CalcTypeMaxMapCount()
    {
        System.Collections.Generic.Dictionary<stMapInfo.e_Type, ushort>
            dicZoneNo = new System.Collections.Generic.Dictionary<stMapInfo.e_Type, ushort>();
        foreach (int iKey in m_dicMapInfo.Keys) {
            stMapInfo
                sMapInfo = m_dicMapInfo[iKey];
            if (!m_dicTypeMaxMapCount.ContainsKey(sMapInfo.eType)) {
                dicZoneNo.Add(sMapInfo.eType, sMapInfo.usZoneNo);
                m_dicTypeMaxMapCount.Add(sMapInfo.eType, 0);
            }
            // dicZoneNo holds only types first seen in this call, so a type already present in
            // m_dicTypeMaxMapCount from an earlier call is not counted again.
            if (dicZoneNo.ContainsKey(sMapInfo.eType) && dicZoneNo[sMapInfo.eType] == sMapInfo.usZoneNo) {
                m_dicTypeMaxMapCount[sMapInfo.eType]++;
            }
        }
    }

    /// <summary>
    /// 0 for a type with no rows.
    /// </summary>
    public int GetTypeMaxMapCount(stMapInfo.e_Type eType)
    {
        if (m_dicTypeMaxMapCount.ContainsKey(eType)) {
            return m_dicTypeMaxMapCount[eType];
        }

        return 0;
    }

    #region 정렬

    public static int SortByOrder(stMapInfo a, stMapInfo b)
    {
        return a.iCalcOrderZoneMapSubNo - b.iCalcOrderZoneMapSubNo;
    }

    #endregion

    /// <summary>
    /// Position of the stage among rows of its type and zone, sorted by order key; 0 is returned
    /// both for the first stage and for an index that is not found.
    /// </summary>
    public int GetMapTypeNumber(int iIndex)
    {
        stMapInfo
            sMapInfo = GetMapInfo(iIndex);
        stMapInfo.e_Type
            eType = sMapInfo.eType;
        ushort
            usZoneNo = sMapInfo.usZoneNo;

        System.Collections.Generic.List<stMapInfo>
            lstMapInfo = new System.Collections.Generic.List<stMapInfo>();
        foreach (int iKey in m_dicMapInfo.Keys) {
            sMapInfo = m_dicMapInfo[iKey];
            if (sMapInfo.eType == eType
                && sMapInfo.usZoneNo == usZoneNo) {
                lstMapInfo.Add(sMapInfo);
            }
        }

        lstMapInfo.Sort(SortByOrder);

        for (int i = 0; i < lstMapInfo.Count; ++i) {
            if (lstMapInfo[i].iIndex == iIndex) {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the live inner dictionary, not a copy, or null for a category no row had.
    /// </summary>
    public System.Collections.Generic.Dictionary<stMapInfo.e_Type, System.Collections.Generic.List<stMapInfo>> GetSortCategoryMapInfo(stMapInfo.e_Category eCategory)
    {
        if (m_dicSortCategoryMapInfo.ContainsKey(eCategory)) {
            return m_dicSortCategoryMapInfo[eCategory];
        }
        return null;
    }

    /// <summary>
    /// 한개의 도전, 타입으로 수정
    /// </summary>
    public System.Collections.Generic.List<stMapInfo> GetSortCategoryTypeMapInfo(stMapInfo.e_Category eCategory, stMapInfo.e_Type eType)
    {
        if (m_dicSortCategoryMapInfo.ContainsKey(eCategory)
            && m_dicSortCategoryMapInfo[eCategory].ContainsKey(eType)) {
            return m_dicSortCategoryMapInfo[eCategory][eType];
        }
        return null;
    }

    /// <summary>
    /// 미션 체크용, 타입만 넘겨줌
    /// </summary>
    public System.Collections.Generic.List<stMapInfo> GetSortTypeMapInfo(stMapInfo.e_Type eType) {
        // Returns the list from the first category, in enumeration order, that has the type; lists
        // of the same type in other categories are not merged.
        foreach (stMapInfo.e_Category eKey in m_dicSortCategoryMapInfo.Keys) {
            if (m_dicSortCategoryMapInfo[eKey].ContainsKey(eType))
                return m_dicSortCategoryMapInfo[eKey][eType];
        }
        return null;
    }

    public System.Collections.Generic.List<stMapInfo> GetSortFirstHuntMapInfo(stMapInfo.e_Type eType) {
        if (m_dicSortFirstHuntMapInfo.ContainsKey(eType)) {
            return m_dicSortFirstHuntMapInfo[eType];
        }
        return null;
    }

    /// <summary>
    /// 던전 타입별 0번줄에 해당하는 맵을 뿌린다.(맵인덱스는 임의로...)
    /// </summary>
    public System.Collections.Generic.Dictionary<stMapInfo.e_Type, stMapInfo> GetSortFirstDungeonMapInfo()
    {
        return m_dicSortFirstDungeonMapInfo;
    }

    /// <summary>
    /// 미러던전에 들어있는 캐릭터 개수
    /// </summary>
    public int GetMirrorCharacterCount() {
        return m_lstMirrorCharacter.Count;
    }

    /// <summary>
    /// A slot at or past the end gives 0; a negative slot passes the check and makes the list
    /// indexer throw.
    /// </summary>
    public int GetMirrorCharacterIndex(int iSlot) {
        if (iSlot < m_lstMirrorCharacter.Count)
            return m_lstMirrorCharacter[iSlot];
        else
            return 0;
    }

    /// <summary>
    /// 맵리스트에서 첫클리어 아이템 획득
    /// </summary>
    public System.Collections.Generic.List<stMapInfo> GetListFirstItem(int iIndex)
    {
        // Collects every row whose first-clear item equals the given item index, in dictionary
        // order.
        System.Collections.Generic.List<stMapInfo>
            lst = new System.Collections.Generic.List<stMapInfo>();
        foreach(int iKey in dicMapInfo.Keys) {
            if (dicMapInfo[iKey].iFirstClearItem == iIndex) {
                lst.Add(dicMapInfo[iKey]);
            }
        }

        return lst;
    }

    /// <summary>
    /// The setter swaps the table without rebuilding the grouped, first-hunt, first-dungeon, mirror
    /// or count tables, which go on describing the old rows.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, stMapInfo> dicMapInfo {
        get {
            return m_dicMapInfo;
        }
        set {
            m_dicMapInfo = value;
        }
    }

    /// <summary>
    /// Read-only property, but it returns the live dictionary, so callers can add or remove records
    /// directly and bypass the merge in AddClearMapInfo.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, stClearMapInfo> dicClearMapInfo {
        get {
            return m_dicClearMapInfo;
        }
    }

    public bool bLoadGamePlayScene {
        get {
            return m_bLoadGamePlayScene;
        }
        set {
            m_bLoadGamePlayScene = value;
        }
    }

    /// <summary>
    /// Chosen map index per zone for guild raids; the getter gives 0 for a zone with no choice.
    /// </summary>
    System.Collections.Generic.Dictionary<ushort, int>
        m_dicSelectMapGuildRaid = new System.Collections.Generic.Dictionary<ushort, int>();
    public int GetSelectMapGuildRaid(ushort usZoneNo)
    {
        if(m_dicSelectMapGuildRaid.ContainsKey(usZoneNo)) {
            return m_dicSelectMapGuildRaid[usZoneNo];
        }

        return 0;
    }

    /// <summary>
    /// Overwrites any earlier choice for the zone.
    /// </summary>
    public void SetSelectMapGuildRaid(ushort usZoneNo, int iMapIndex)
    {
        if(m_dicSelectMapGuildRaid.ContainsKey(usZoneNo)) {
            m_dicSelectMapGuildRaid[usZoneNo] = iMapIndex;
        } else {
            m_dicSelectMapGuildRaid.Add(usZoneNo, iMapIndex);
        }
    }

    public System.Collections.Generic.Dictionary<ushort, int> dicSelectMapGuildRaid {
        get {
            return m_dicSelectMapGuildRaid;
        }
    }
}

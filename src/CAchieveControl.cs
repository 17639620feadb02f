/*
 * Loads achievement and ranking definitions from an encrypted XML table, looks up their platform
 * IDs, and reports earned achievements to the social platform. Init has to run before
 * LoadFromFile, because parsing adds each entry to a per-type list that Init creates. Each parsed
 * entry goes both into an index-keyed dictionary and into a per-type list in file order. The index
 * dictionary drives GetAchieve and the paced check in RefreshAchieve, which Update calls every
 * tick. The per-type lists drive the ID lookups.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using UnityEngine.SocialPlatforms;

using System.Xml;
using System.Xml.Linq;
using System.IO;

public class CAchieveControl : CControl
{
    public CAchieveControl(CControl.EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) { }
    #region Variable

    /// <summary>
    /// Time.time before which RefreshAchieve returns at once; each pass that goes on sets it one
    /// second ahead.
    /// </summary>
    float m_fRefreshTime;
    /// <summary>
    /// How many achievement entries, counted in dictionary enumeration order, have already been
    /// checked. Nothing in this class lowers it, so each entry is checked once.
    /// </summary>
    int m_iRefreshCount;

    Dictionary<int, stAchieve>  m_dicAchieve                = new Dictionary<int, stAchieve>();
    /// <summary>
    /// The same achievement objects as the index dictionary, grouped by type in table order.
    /// </summary>
    Dictionary<stAchieve.e_Type, List<stAchieve>> m_dicSortTypeAchieve = new Dictionary<stAchieve.e_Type, List<stAchieve>>();

    Dictionary<int, stRanking>                      m_dicRanking          = new Dictionary<int, stRanking>();
    Dictionary<stRanking.e_Type, List<stRanking>>   m_dicSortTypeRanking  = new Dictionary<stRanking.e_Type, List<stRanking>>();

    #endregion

    /// <summary>
    /// Drops the achievement dictionary, so GetAchieve, GetAchieveID's siblings that use it, and
    /// RefreshAchieve must not run after this.
    /// </summary>
    public override void OnDestroy()
    {
        ClearAchieveInfo();
        m_dicAchieve          = null;
    }

    /// <summary>
    /// Copies the keys first and removes them in a second loop, because a Dictionary cannot be
    /// changed while its Keys are being enumerated.
    /// </summary>
    void ClearAchieveInfo()
    {
        List<int> lsItem = new List<int>();

        foreach (int iIndex in m_dicAchieve.Keys)
            lsItem.Add(iIndex);

        for (int i = 0; i < lsItem.Count; i++)
            m_dicAchieve.Remove(lsItem[i]);

        m_dicAchieve.Clear();

        lsItem.Clear();
        lsItem = null;
    }

    #region Init
    /// <summary>
    /// Creates one empty list for every type value from none (0) up to, but not including, max. A
    /// row with no type attribute keeps the default none, so it still finds a list.
    /// </summary>
    public override void Init()
    {
        for (byte btIndex = 0; btIndex < (byte)stAchieve.e_Type.max; btIndex++)
        {
            m_dicSortTypeAchieve.Add((stAchieve.e_Type)btIndex, new List<stAchieve>());
        }
        for (byte btIndex = 0; btIndex < (byte)stRanking.e_Type.max; btIndex++)
        {
            m_dicSortTypeRanking.Add((stRanking.e_Type)btIndex, new List<stRanking>());
        }

    }

    #region LoadFromFile
    /// <summary>
    /// Coroutine that returns at once if loading is already complete. Otherwise it decrypts the
    /// table into memory, parses it as XML, fills the dictionaries and marks loading complete.
    /// </summary>
    public override IEnumerator LoadFromFile()
    {
        if (GetLoadFromFileComplete())
            yield break;
        TryLoadFromFile();

        // strFile ends up as D2_achieve_table, and the decryption key is the fixed prefix plus
        // that name.
        string Table = ResourceSwitcher.STREAMING_ASSETS_PATH + "D2_achieve_table.lkt";
        string strFile = System.IO.Path.GetFileNameWithoutExtension(Table);
        XElement Xmldoc = null;

        // Android in local XML mode and the Windows Store players read the file through WWW and
        // yield until it arrives. Every other platform decrypts straight from the file path.
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.XMLResourceMode.LOCAL) || (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM))
        {

            using (WWW wwwUrl = new WWW(Table))
            {
                yield return wwwUrl;

                // The error is only logged, and decryption still runs on whatever bytes the
                // request returned.
                if (wwwUrl.error != null)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }

                Stream stream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "YOUR_TABLE_PASSWORD" + System.IO.Path.GetFileName(strFile)));
                XmlReader rs = XmlReader.Create(stream);
                Xmldoc = XElement.Load(rs);
            }
        }
        else
        {
            Stream stream = new MemoryStream(CBitcryptor.DecryptFileToByte(Table, "YOUR_TABLE_PASSWORD" + System.IO.Path.GetFileName(strFile)));
            XmlReader rs = XmlReader.Create(stream);
            Xmldoc = XElement.Load(rs);
        }

        if (Xmldoc != null)
            LoadAchieveTable(Xmldoc);

        LoadFromFileComplete();
    }

    /// <summary>
    /// Reads the table's top-level groups by element name. The first case handles achievement rows
    /// and the second ranking rows, and any other group is ignored. Each row becomes one object
    /// filled from its attributes.
    /// </summary>
    void LoadAchieveTable(XElement Xmldoc)
    {
        IEnumerable<XElement> TableItemTag = Xmldoc.Elements();

        foreach (XElement ItemTag in TableItemTag)
        {
            switch (ItemTag.Name.ToString())
            {
                case "목록순서":
                    IEnumerable<XElement> TagItem = ItemTag.Elements();
                    foreach (XElement el in TagItem)
                    {
                        stAchieve sAchieve = new stAchieve();

                        IEnumerable<XAttribute> TableTag = el.Attributes();
                        foreach (XAttribute att in TableTag)
                        {
                            // An empty attribute is skipped, so that field keeps its default.
                            // iIndex, btCharacter and count read 0, and eType reads none.
                            if (string.IsNullOrEmpty(att.Value))
                                continue;

                            switch (att.Name.ToString())
                            {
                                case "no": sAchieve.iIndex      = int.Parse(att.Value); break;
                                case "ID": sAchieve.strID       = att.Value; break;
                                case "ID_pay": sAchieve.strID_pay    = att.Value; break;
                                // byte.Parse only accepts 0 to 255. Use 255 for a row that applies
                                // to any character, as the ID lookups show.
                                case "character": sAchieve.btCharacter = byte.Parse(att.Value); break;
                                // The type must be below max, or the per-type list indexer below
                                // throws because Init made no list for that key.
                                case "type": sAchieve.eType     = (stAchieve.e_Type)byte.Parse(att.Value); break;
                                case "count": sAchieve.lCount     = long.Parse(att.Value); break;
                            }
                        }

                        // On a repeated index, the first row stays in the index dictionary. The
                        // later row is still appended to its type list.
                        if (!m_dicAchieve.ContainsKey(sAchieve.iIndex))
                            m_dicAchieve.Add(sAchieve.iIndex, sAchieve);
                        else
                            CDefine.DebugLog("Error sAchieve 중복키:" + sAchieve.iIndex);

                        m_dicSortTypeAchieve[sAchieve.eType].Add(sAchieve);
                    }
                    break;
                case "랭킹":
                    TagItem = ItemTag.Elements();
                    foreach (XElement el in TagItem)
                    {
                        stRanking sRanking = new stRanking();

                        IEnumerable<XAttribute> TableTag = el.Attributes();
                        foreach (XAttribute att in TableTag)
                        {
                            if (string.IsNullOrEmpty(att.Value))
                                continue;

                            switch (att.Name.ToString())
                            {
                                case "no": sRanking.iIndex      = int.Parse(att.Value); break;
                                case "ID": sRanking.strID       = att.Value; break;
                                case "ID_pay": sRanking.strID_pay    = att.Value; break;
                                case "character": sRanking.btCharacter = byte.Parse(att.Value); break;
                                case "type": sRanking.eType     = (stRanking.e_Type)byte.Parse(att.Value); break;
                                case "count": sRanking.iCount     = int.Parse(att.Value); break;
                            }
                        }

                        if (!m_dicRanking.ContainsKey(sRanking.iIndex))
                            m_dicRanking.Add(sRanking.iIndex, sRanking);
                        else
                            CDefine.DebugLog("Error sAchieve 중복키:" + sRanking.iIndex);

                        // Ranking rows are kept only in these two collections. RefreshAchieve
                        // never reads them.
                        m_dicSortTypeRanking[sRanking.eType].Add(sRanking);
                    }
                    break;
                default:
                    break;
            }
        }
        // Empties the parsed tree once its data has been copied into the dictionaries.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }
    #endregion
    #endregion

    public override void Update()
    {
        RefreshAchieve();
    }

    #region Achieve Client
    /// <summary>
    /// An unknown index yields a fresh entry whose iIndex reads 0 and whose strings are null, not a
    /// null reference.
    /// </summary>
    public stAchieve GetAchieve(int iIndex)
    {
        if (m_dicAchieve.ContainsKey(iIndex))
        {
            return m_dicAchieve[iIndex];
        }
        return new stAchieve();
    }

    //---------------------------
    // GetAchieveID
    //   Achieve ID Get
    //---------------------------
    public string GetAchieveID(stAchieve.e_Type eType, byte btCharacter, long lCount)
    {
        // Returns the first entry in table order that matches on all three tests. For example,
        // with rows (character 255, count 10) and (character 2, count 10), any character asking
        // for count 10 gets the first row's ID. Entries with index 0 are skipped, and no match
        // returns an empty string.
        if (m_dicSortTypeAchieve.ContainsKey(eType))
        {
            stAchieve sAchieve;
            for (int iList = 0; iList < m_dicSortTypeAchieve[eType].Count; iList++)
            {
                sAchieve = m_dicSortTypeAchieve[eType][iList];
                if (sAchieve.iIndex == 0)
                    continue;

                if (sAchieve.btCharacter == 255 || sAchieve.btCharacter == btCharacter)
                {
                    if (sAchieve.lCount == lCount)
                        return sAchieve.strID;
                }
            }
        }

        return string.Empty;
    }

    //---------------------------
    // GetRankingID
    //   Ranking ID Get
    //---------------------------
    public string GetRankingID(stRanking.e_Type eType, byte btCharacter, int iCount = 0)
    {
        // Works like GetAchieveID over the ranking lists. The default iCount of 0 matches rows
        // whose count attribute was missing or empty.
        if (m_dicSortTypeRanking.ContainsKey(eType))
        {
            stRanking sRanking;
            for (int iList = 0; iList < m_dicSortTypeRanking[eType].Count; iList++)
            {
                sRanking = m_dicSortTypeRanking[eType][iList];
                if (sRanking.iIndex == 0)
                    continue;

                if (sRanking.btCharacter == 255 || sRanking.btCharacter == btCharacter)
                {
                    if (sRanking.iCount == iCount)
                        return sRanking.strID;
                }
            }
        }

        return string.Empty;
    }
    #endregion

    /// <summary>
    /// Checks at most one achievement per second, and only for Google logins. It walks the keys,
    /// skips the first m_iRefreshCount of them, and handles the next one. Then it raises the
    /// counter and stops. With 5 entries and a counter of 2, for example, the third key is checked,
    /// the counter becomes 3, and once it reaches 5 the method returns at its second test. It
    /// relies on the keys being enumerated in the same order on every call.
    /// </summary>
    public void RefreshAchieve()
    {
        if (CSingleton<CFileControl>.Instance.eLoginType != CFileControl.e_LoginType.google)
            return;

        if (m_dicAchieve.Count <= m_iRefreshCount)
            return;

        if (Time.time < m_fRefreshTime)
            return;

        // This is set only after both earlier tests pass, so the one-second gap applies only
        // between actual checks.
        m_fRefreshTime = Time.time + 1.0f;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        int iCount = 0;
        foreach (int iIndex in m_dicAchieve.Keys)
        {
            iCount++;
            if (iCount <= m_iRefreshCount)
                continue;

            m_iRefreshCount++;

            if (!m_dicAchieve.ContainsKey(iIndex))
                continue;

            stAchieve sAchieve = m_dicAchieve[iIndex];
            // An entry is reported as fully complete (100.0) when the user's matching stat is at
            // least its count and the entry has an ID. Any other type, or a lower stat, is passed
            // over for good, because the counter has already moved on.
            switch (sAchieve.eType)
            {
                case stAchieve.e_Type.hunterRank:
                    int iHunterRank = pUserInfo.sHunterRank;
                    if (sAchieve.lCount <= iHunterRank && !string.IsNullOrEmpty(sAchieve.strID))
                        CSingleton<CClient>.Instance.SocialReportProgress(sAchieve.strID, 100.0);

                    break;
                case stAchieve.e_Type.hunter:
                    int iHunterCount = pUserInfo.GetCharacterCount();
                    if (sAchieve.lCount <= iHunterCount && !string.IsNullOrEmpty(sAchieve.strID))
                        CSingleton<CClient>.Instance.SocialReportProgress(sAchieve.strID, 100.0);
                    break;

                case stAchieve.e_Type.tears:
                    if (sAchieve.lCount <= pUserInfo.biTotalReturn && !string.IsNullOrEmpty(sAchieve.strID))
                        CSingleton<CClient>.Instance.SocialReportProgress(sAchieve.strID, 100.0);
                    break;

                case stAchieve.e_Type.dungeon:
                    if (sAchieve.lCount <= pUserInfo.iDungeonCount && !string.IsNullOrEmpty(sAchieve.strID))
                        CSingleton<CClient>.Instance.SocialReportProgress(sAchieve.strID, 100.0);
                    break;

                case stAchieve.e_Type.arena:
                    if (sAchieve.lCount <= pUserInfo.iArenaCount && !string.IsNullOrEmpty(sAchieve.strID))
                        CSingleton<CClient>.Instance.SocialReportProgress(sAchieve.strID, 100.0);
                    break;

            }

            // Limits each call to a single entry.
            break;
        }
    }
}

/// <summary>
/// One achievement row. Its numeric fields are stored with a constant offset added, and the
/// properties hide that offset.
/// </summary>
public class stAchieve
{
    public enum e_Type
    {
        none,
        hunterRank,
        hunter,
        tears,
        dungeon,
        arena,
        max,
    }

    public string strID;
    public string strID_pay;
    public e_Type eType;


    /// <summary>
    /// Each field starts at its offset, so a new instance reads 0 through its property.
    /// </summary>
    private int     m_iIndex        = CDefine.ANTI_CHEAT_I;
    private byte    m_btCharacter   = CDefine.ANTI_CHEAT_BT;
    private long    m_lCount        = CDefine.ANTI_CHEAT_L;

    /// <summary>
    /// The setter stores value plus the offset, and the getter subtracts it. Setting 7 stores
    /// ANTI_CHEAT_I + 7, which reads back as 7.
    /// </summary>
    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// Both casts keep only the low 8 bits, so the sum wraps modulo 256 and still reads back as the
    /// value that was set.
    /// </summary>
    public byte btCharacter
    {
        get { return (byte)(m_btCharacter - CDefine.ANTI_CHEAT_BT); }
        set { m_btCharacter = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    public long lCount
    {
        get { return m_lCount - CDefine.ANTI_CHEAT_L; }
        set { m_lCount = CDefine.ANTI_CHEAT_L + value; }
    }
}

/// <summary>
/// One ranking row, laid out like stAchieve but with a different set of types and an int count.
/// </summary>
public class stRanking
{
    public enum e_Type
    {
        none,
        hunterRank,
        teamPower,
        challenge,
        illusion,
        boss,
        max
    }

    public string strID;
    public string strID_pay;
    public e_Type eType;


    private int     m_iIndex        = CDefine.ANTI_CHEAT_I;
    private byte    m_btCharacter   = CDefine.ANTI_CHEAT_BT;
    /// <summary>
    /// The count reuses the int offset constant, so an unset count reads 0.
    /// </summary>
    private int     m_iCount        = CDefine.ANTI_CHEAT_I;

    public int iIndex
    {
        get { return m_iIndex - CDefine.ANTI_CHEAT_I; }
        set { m_iIndex = CDefine.ANTI_CHEAT_I + value; }
    }

    public byte btCharacter
    {
        get { return (byte)(m_btCharacter - CDefine.ANTI_CHEAT_BT); }
        set { m_btCharacter = (byte)(CDefine.ANTI_CHEAT_BT + value); }
    }

    public int iCount
    {
        get { return m_iCount - CDefine.ANTI_CHEAT_I; }
        set { m_iCount = CDefine.ANTI_CHEAT_I + value; }
    }
}

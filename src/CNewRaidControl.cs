/*
 * Loads an encrypted XML table of raid stages and keeps one record per stage index for lookup.
 * LoadFromFile is a coroutine that returns at once if a load has already finished. Otherwise it
 * marks the load as started, decrypts the table from a WWW download or straight from disk, hands
 * the parsed root to LoadNewRaidTable, and only then marks the load complete. Lookups made before
 * that point see an empty dictionary and get the shared fallback record.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Security.Cryptography;

public class CNewRaidControl : CControl
{
    /// <summary>
    /// Shared fallback that getNewRaidInfo returns for unknown stages; every miss returns this same
    /// instance, so a change a caller makes to it shows up on later misses.
    /// </summary>
    private stNewRaidInfo m_sTempNewRaidInfo = new stNewRaidInfo();
    private Dictionary<int, stNewRaidInfo> m_dicNewRaidInfo = new Dictionary<int, stNewRaidInfo>();

    public CNewRaidControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }

    public override void Init()
    {
    }

    public override IEnumerator LoadFromFile()
    {
        if (GetLoadFromFileComplete() == true)
        {
            yield break;
        }

        TryLoadFromFile();

        // The file is encrypted. The decrypt key is "calmetro" plus the file name without its
        // extension, so renaming the file changes the key.
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_newraid_table.lkt";
        System.IO.Stream pStream = null;
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);
        XmlReader Reader = null;
        XElement Xmldoc = null;

        // On these platforms, and in this resource mode, the table is read through a WWW request
        // and the coroutine yields until it finishes; every other case decrypts the file
        // synchronously from its path.
        if (((Application.platform == RuntimePlatform.Android) &&
            (ResourceSwitcher.eXMLResourceMode ==
                ResourceSwitcher.EXMLResourceMode.WWW_CONNECTION_AN)) ||
            (Application.platform == RuntimePlatform.WSAPlayerX86) ||
            (Application.platform == RuntimePlatform.WSAPlayerX64) ||
            (Application.platform == RuntimePlatform.WSAPlayerARM))
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                yield return wwwUrl;
                if (wwwUrl.error != null)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }

                pStream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "calmetro" + Path.GetFileName(strFile)));
                Reader = XmlReader.Create(pStream);
                Xmldoc = XElement.Load(Reader);
            }
        }
        else
        {
            pStream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "calmetro" + Path.GetFileName(strFile)));
            Reader = XmlReader.Create(pStream);
            Xmldoc = XElement.Load(Reader);
        }

        if (Xmldoc != null)
        {
            LoadNewRaidTable(Xmldoc);
        }

        LoadFromFileComplete();
    }

    private void LoadNewRaidTable(XElement Xmldoc)
    {
        string strAttribute = string.Empty;
        // Only root children named newraid are read, and each of their child elements becomes one
        // record; other root children are ignored.
        foreach (XElement grpElement in Xmldoc.Elements())
        {
            switch (grpElement.Name.ToString())
            {
                case "newraid":
                    foreach (XElement itemElement in grpElement.Elements())
                    {
                        stNewRaidInfo sInfo = new stNewRaidInfo();

                        foreach (XAttribute Attribute in itemElement.Attributes())
                        {
                            // An empty attribute is skipped, so that field keeps its default of
                            // zero.
                            if (string.IsNullOrEmpty(Attribute.Value))
                            {
                                continue;
                            }

                            // Unknown attribute names are ignored. A non-numeric value makes
                            // int.Parse or byte.Parse throw, which ends the coroutine before
                            // LoadFromFileComplete runs.
                            switch (Attribute.Name.ToString())
                            {
                                case "StageIndex":
                                    sInfo.iStageIndex = int.Parse(Attribute.Value);
                                    break;
                                case "MonsterIndex":
                                    sInfo.iMonsterIndex = int.Parse(Attribute.Value);
                                    break;
                                case "SummonCost":
                                    sInfo.iSummonCost = int.Parse(Attribute.Value);
                                    break;
                                case "FullHP":
                                    sInfo.biFullHP = new ScottGarland.BigInteger(Attribute.Value);
                                    break;
                                case "Difficult":
                                    sInfo.btDifficult = byte.Parse(Attribute.Value);
                                    break;
                                case "ItemIndex":
                                    sInfo.iRewardItemIndex = int.Parse(Attribute.Value);
                                    break;
				                case "ItemCount":
                                    sInfo.iRelicPowerCount = int.Parse(Attribute.Value);
                                    break;
                            }
                        }

                        // A row whose stage is already stored is dropped, and a row with no
                        // StageIndex uses stage 0. Of the rest, only rows with reward item index
                        // 899979 are kept; for two rows for stage 5, the first with ItemIndex 12
                        // and the second with 899979, the second is stored.
                        if(m_dicNewRaidInfo.ContainsKey(sInfo.iStageIndex) == false)
                        {
                            if (sInfo.iRewardItemIndex == 899979)
                            {
                                m_dicNewRaidInfo.Add(sInfo.iStageIndex, sInfo);
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the stored record, or the all-zero fallback when the stage was not loaded, so it
    /// never returns null.
    /// </summary>
    public stNewRaidInfo getNewRaidInfo(int iStageIndex)
    {
        if(m_dicNewRaidInfo.ContainsKey(iStageIndex))
        {
            return m_dicNewRaidInfo[iStageIndex];
        }

        return m_sTempNewRaidInfo;
    }

    /// <summary>
    /// Exposes the live dictionary rather than a copy, so edits by callers change what
    /// getNewRaidInfo returns.
    /// </summary>
    public Dictionary<int, stNewRaidInfo> dicNewRaidInfo
    {
        get { return m_dicNewRaidInfo; }
    }
}

/// <summary>
/// One table row. It is a class, so records handed out are shared references; biFullHP starts at
/// zero until FullHP sets it.
/// </summary>
public class stNewRaidInfo
{
    public int iStageIndex;
    public int iMonsterIndex;
    public ScottGarland.BigInteger biFullHP = (ScottGarland.BigInteger)0;
    public int iSummonCost;
    public byte btDifficult;
    public int iRelicPowerCount;
    public int iRewardItemIndex;
}

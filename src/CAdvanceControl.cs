/*
 * Reads an encrypted XML table from streaming assets, decrypts it, and parses its sections into
 * lookup tables for ranks, team buffs, potential steps, tournaments and formation slots, which
 * getters then serve. LoadFromFile is a coroutine that must finish before any getter sees data. It
 * fills every table through LoadItemTable and then fills the fixed mastery color table. The buff
 * value queries read the buffs already held by a CUserInfo, while GetTeamBuff filters this class's
 * table against the user's characters. The three data classes at the end store their numbers with
 * a constant added, and their properties take it off again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using System.Globalization;


/// <summary>
/// Holds the parsed tables. LoadFromFile fills them and no public method here changes them, though
/// lstTournament hands out the live list.
/// </summary>
public class CAdvanceControl : CControl
{
    /// <summary>
    /// Fallback that GetBuffInfo returns for an unknown index; the same field instance is returned
    /// on every miss.
    /// </summary>
    stTeamBuff sTempBuff = new stTeamBuff();

    Dictionary<byte, Color> m_dicMasteryColor = new Dictionary<byte, Color>();
    /// <summary>
    /// Keyed by btGrade; when the file repeats a grade, the first row read is kept.
    /// </summary>
    Dictionary<byte, stRank> m_dicRank = new Dictionary<byte, stRank>();
    /// <summary>
    /// Keyed by the buff row's index; the first row with a given index is kept.
    /// </summary>
    Dictionary<int, stTeamBuff> m_dicTeamBuff = new Dictionary<int, stTeamBuff>();
    /// <summary>
    /// Keyed by potential index; lookups above 100 are folded first, see GetPotential.
    /// </summary>
    Dictionary<int, cPotential> m_dicPotential = new Dictionary<int, cPotential>();
    /// <summary>
    /// Kept in file order with no de-duplication; GetTournamentPowerIndex and GetTournamentName
    /// rely on that order.
    /// </summary>
    List<cTournament> m_lstTournament = new List<cTournament>();
    /// <summary>
    /// Two-level lookup: the outer key is the formation type, the inner key is the slot within that
    /// formation.
    /// </summary>
    Dictionary<e_TeamFormation, Dictionary<byte, cFormation>> m_dicFormation = new Dictionary<e_TeamFormation, Dictionary<byte, cFormation>>();

    public CAdvanceControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
    {
    }

    public override void OnDestroy()
    {
    }

    public override void Init()
    {
    }

    public override IEnumerator LoadFromFile()
    {
        // Early exit makes repeat calls cheap and also keeps SetDictionaryColor from running
        // twice, where Dictionary.Add would throw on the existing keys.
        if (GetLoadFromFileComplete() == true)
        {
            yield break;
        }

        TryLoadFromFile();

        // The table name and extension are joined onto the streaming assets root; strFile is the
        // bare table name, reused below for the decryption key.
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_advance_table" + ".lkt";
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);
        XElement Xmldoc = null;

        // On these platforms the file is fetched through WWW and the coroutine waits for it; every
        // other platform decrypts straight from the file path below.
        if(Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.EXMLResourceMode.JAR_COMPRESSED_ZIP
            || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                // Yielding the WWW object suspends this coroutine until the request finishes, so
                // wwwUrl.bytes is complete afterwards.
                yield return wwwUrl;
                // A request error is only logged; decryption still runs on whatever bytes the
                // request returned.
                if (wwwUrl.error != null)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }

                // The decryption key is a fixed prefix joined with the table's bare name; both
                // branches must build it the same way or the XML will not parse.
                Stream mstrXml = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "calmetro" + Path.GetFileName(strFile)));
                XmlReader reader = XmlReader.Create(mstrXml);
                Xmldoc = XElement.Load(reader);
            }
        }
        else
        {
            Stream mstrXml = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "calmetro" + Path.GetFileName(strFile)));
            XmlReader reader = XmlReader.Create(mstrXml);
            Xmldoc = XElement.Load(reader);
        }

        // LoadItemTable runs only when a document was produced. The complete flag and the colors
        // below are set either way.
        if (null != Xmldoc)
        {
            LoadItemTable(Xmldoc);
        }

        LoadFromFileComplete();
        // Colors are added after the complete flag is set, so they exist once this coroutine has
        // fully run.
        SetDictionaryColor();
    }

    /// <summary>
    /// Walks the root's direct children and fills the table named by each child element. Rows are
    /// children of that element, and fields are its attributes. A value that fails to parse throws
    /// out of here and stops the loading coroutine before LoadFromFileComplete.
    /// </summary>
    void LoadItemTable(XElement Xmldoc)
    {
        string productName = string.Empty;
        IEnumerable<XElement> element = Xmldoc.Elements();
        // Top-level elements are dispatched by name; unknown names fall through the switch and are
        // ignored.
        foreach (XElement list in element)
        {
            switch (list.Name.ToString())
            {
            case "metadata":
            {
                IEnumerable<XElement> tmpMetaDatalist = list.Elements();
                foreach (XElement tmpMetaDataList in tmpMetaDatalist)
                {
                    IEnumerable<XAttribute> tmpMetaDataAttrList = tmpMetaDataList.Attributes();
                    foreach (XAttribute tmpMetaDataAttr in tmpMetaDataAttrList)
                    {
                        // Empty attribute values are skipped in every section, so the matching
                        // field keeps its constructor default.
                        if (string.IsNullOrEmpty(tmpMetaDataAttr.Value))
                        {
                            continue;
                        }
                        
                        switch (tmpMetaDataAttr.Name.ToString())
                        {
                            case "productName": productName = tmpMetaDataAttr.Value; break;
                        }
                    }
                }
            }
            break;

            // One rank row per child. The struct starts with default values and each known
            // attribute overwrites its field.
            case "rank":
            {
                IEnumerable<XElement> tmplist = list.Elements();
                foreach (XElement tmpList in tmplist)
                {
                    stRank sTemp = new stRank();
                    IEnumerable<XAttribute> tmpAttrList = tmpList.Attributes();
                    foreach (XAttribute tmpAttr in tmpAttrList)
                    {
                        if (string.IsNullOrEmpty(tmpAttr.Value))
                        {
                            continue;
                        }

                        switch (tmpAttr.Name.ToString())
                        {
                            case "btGrade": sTemp.btGrade = byte.Parse(tmpAttr.Value); break; 
                            case "iPartCount": sTemp.iPartCount = int.Parse(tmpAttr.Value); break;
                            case "iMinimumCount": sTemp.iMinimumCount = int.Parse(tmpAttr.Value); break;
                            case "iMaterial": sTemp.iMaterial = int.Parse(tmpAttr.Value); break; 
                            case "iMaterialCount": sTemp.iMaterialCount = int.Parse(tmpAttr.Value); break; 
                            case "iGold": sTemp.iGold = int.Parse(tmpAttr.Value); break;
                            case "iAttackPer": sTemp.iAttackPer = int.Parse(tmpAttr.Value); break; 
                            case "iDeffencePer": sTemp.iDeffencePer = int.Parse(tmpAttr.Value); break; 
                            case "iHpPer": sTemp.iHpPer = int.Parse(tmpAttr.Value); break;
                            // Unsuffixed Attack/Deffence/Hp map to the Plus fields, and names
                            // ending in 10 map to the matching Part fields; for example,
                            // Attack10="5" sets iAttackPlusPart to 5.
                            case "Attack": sTemp.iAttackPlus = int.Parse(tmpAttr.Value); break;
                            case "Deffence": sTemp.iDeffencePlus = int.Parse(tmpAttr.Value); break;
                            case "Hp": sTemp.iHpPlus = int.Parse(tmpAttr.Value); break;
                                
                            case "iPartCount10": sTemp.iPartCountPart = int.Parse(tmpAttr.Value); break;
                            case "iMaterialCount10": sTemp.iMaterialCountPart = int.Parse(tmpAttr.Value); break;
                            case "iAttackPer10": sTemp.iAttackPerPart = int.Parse(tmpAttr.Value); break;
                            case "iDeffencePer10": sTemp.iDeffencePerPart = int.Parse(tmpAttr.Value); break;
                            case "iHpPer10": sTemp.iHpPerPart = int.Parse(tmpAttr.Value); break;
                            case "Attack10": sTemp.iAttackPlusPart = int.Parse(tmpAttr.Value); break;
                            case "Deffence10": sTemp.iDeffencePlusPart = int.Parse(tmpAttr.Value); break;
                            case "Hp10": sTemp.iHpPlusPart = int.Parse(tmpAttr.Value); break;
                        }
                    }
                    
                    // Duplicate grades are dropped silently rather than overwriting the earlier
                    // row.
                    if (m_dicRank.ContainsKey(sTemp.btGrade) == false)
                    {
                        m_dicRank.Add(sTemp.btGrade, sTemp);
                    }
                }
            } break;

            // Team buff rows carry their type fields plus a numbered run of member characters.
            case "teambuff":
            {
                IEnumerable<XElement> tmplist = list.Elements();
                string tmpStr = string.Empty;
                foreach (XElement tmpList in tmplist)
                {
                    stTeamBuff sTemp = new stTeamBuff();
                    // The member list is created per row, so every buff owns a separate list even
                    // when it has no members.
                    sTemp.lstCharacter = new List<int>();
                    
                    IEnumerable<XAttribute> tmpAttrList = tmpList.Attributes();
                    foreach (XAttribute tmpAttr in tmpAttrList)
                    {
                        if (string.IsNullOrEmpty(tmpAttr.Value))
                        {
                            continue;
                        }

                        switch (tmpAttr.Name.ToString())
                        {
                            case "index": sTemp.iIndex = int.Parse(tmpAttr.Value); break; 
                            // unit and buff are parsed as byte and cast to their enums; a value
                            // outside the enum's defined members is still stored as is.
                            case "unit": sTemp.eSetType = (stTeamBuff.e_SetBuff)byte.Parse(tmpAttr.Value); break; 
                            case "buff": sTemp.eBuffType = (stTeamBuff.e_TypeBuff)byte.Parse(tmpAttr.Value); break; 
                            case "value": sTemp.fValue = float.Parse(tmpAttr.Value, CultureInfo.InvariantCulture); break;
                            case "codename": sTemp.iCodeName = int.Parse(tmpAttr.Value); break;
                            case "codebuff": sTemp.iCodeBuff = int.Parse(tmpAttr.Value); break;
                        }
                    }

                    // Reads character1 to character7 in order and stops at the first missing name;
                    // with character1, character2 and character4 present, only the first two are
                    // kept. These attributes also pass through the switch above, where no case
                    // matches them.
                    for (byte i = 1; i < 8; ++i)
                    {
                        tmpStr = "character" + i.ToString();
                        if (tmpList.Attribute(tmpStr) == null)
                        {
                            break;
                        }

                        sTemp.lstCharacter.Add(int.Parse(tmpList.Attribute(tmpStr).Value));
                    }
                    
                    if (m_dicTeamBuff.ContainsKey(sTemp.iIndex) == false)
                    {
                        m_dicTeamBuff.Add(sTemp.iIndex, sTemp);
                    }
                }
            } break;

            // Potential rows are cPotential objects, whose properties take care of the stored
            // offset.
            case "potential":
            {
                IEnumerable<XElement> tmplist = list.Elements();
                foreach (XElement tmpList in tmplist)
                {
                    cPotential sTemp = new cPotential();
                    
                    IEnumerable<XAttribute> tmpAttrList = tmpList.Attributes();
                    foreach (XAttribute tmpAttr in tmpAttrList)
                    {
                        if (string.IsNullOrEmpty(tmpAttr.Value))
                        {
                            continue;
                        }
                        
                        switch (tmpAttr.Name.ToString())
                        {
                            case "index": sTemp.iIndex = int.Parse(tmpAttr.Value); break;
                            case "need_exp": sTemp.iNeedExp = int.Parse(tmpAttr.Value); break;
                            case "need_part": sTemp.iNeedPart = int.Parse(tmpAttr.Value); break;
                            case "need_star": sTemp.iNeedStar = int.Parse(tmpAttr.Value); break;
                            case "need_material": sTemp.iNeedMaterial = int.Parse(tmpAttr.Value); break;
                            case "need_gold": sTemp.iNeedGold = int.Parse(tmpAttr.Value); break;
                            case "type": sTemp.eType = (CItem.e_OptionType)byte.Parse(tmpAttr.Value); break;
                            case "value": sTemp.fValue = float.Parse(tmpAttr.Value, CultureInfo.InvariantCulture); break;
                        }
                    }

                    //  lstPercent
                    byte i = 1;
                    // Collects percent1, percent2 and onward until the first missing number, with
                    // no fixed upper limit. The order of lstPercent matches the attribute numbers,
                    // which GetPercent depends on.
                    string tmpStr = "percent" + i;
                    if (tmpList.Attribute(tmpStr) != null)
                    {
                        while (tmpList.Attribute(tmpStr) != null)
                        {
                            sTemp.lstPercent.Add(float.Parse(tmpList.Attribute(tmpStr).Value, CultureInfo.InvariantCulture));

                            tmpStr = "percent" + ++i;
                        }
                    }
                    
                    // First row per index wins, as for the other keyed tables.
                    if (m_dicPotential.ContainsKey(sTemp.iIndex) == false)
                    {
                        m_dicPotential.Add(sTemp.iIndex, sTemp);
                    }
                }
            } break;

            case "tournament":
            {
                IEnumerable<XElement> tmplist = list.Elements();
                foreach (XElement tmpList in tmplist)
                {
                    cTournament sTemp = new cTournament();
                    IEnumerable<XAttribute> tmpAttrList = tmpList.Attributes();
                    foreach (XAttribute tmpAttr in tmpAttrList)
                    {
                        if (string.IsNullOrEmpty(tmpAttr.Value))
                        {
                            continue;
                        }

                        switch (tmpAttr.Name.ToString())
                        {
                            case "index": sTemp.iIndex = int.Parse(tmpAttr.Value); break;
                            case "grade": sTemp.eGrade = (CItem.e_Grade)byte.Parse(tmpAttr.Value); break;
                            case "count": sTemp.iCount = int.Parse(tmpAttr.Value); break;
                            case "power_min": sTemp.iPowerMin = int.Parse(tmpAttr.Value); break;
                            case "power_max": sTemp.iPowerMax = int.Parse(tmpAttr.Value); break;
                            case "link_item_first": sTemp.iLinkItemFirst = int.Parse(tmpAttr.Value); break;
                            case "link_item_normal": sTemp.iLinkItemNormal = int.Parse(tmpAttr.Value); break;
                            case "codename": sTemp.iCodeName = int.Parse(tmpAttr.Value); break;
                        }
                    }
                    // Every tournament row is appended, duplicates included, in document order.
                    m_lstTournament.Add(sTemp);
                }
            } break;

            case "formation":
            {
                IEnumerable<XElement> tmplist = list.Elements();
                foreach (XElement tmpList in tmplist)
                {
                    cFormation sTemp = new cFormation();
                    IEnumerable<XAttribute> tmpAttrList = tmpList.Attributes();
                    foreach (XAttribute tmpAttr in tmpAttrList)
                    {
                        if (string.IsNullOrEmpty(tmpAttr.Value))
                        {
                            continue;
                        }

                        switch (tmpAttr.Name.ToString())
                        {
                            case "iIndex": sTemp.iIndex = int.Parse(tmpAttr.Value); break;
                            case "eTeamFormation": sTemp.eTeamFormation = (e_TeamFormation)byte.Parse(tmpAttr.Value); break;
                            case "btSlot": sTemp.btSlot = byte.Parse(tmpAttr.Value); break;
                            case "eOptionType": sTemp.eOptionType = (CItem.e_OptionType)byte.Parse(tmpAttr.Value); break;
                            case "fValue": sTemp.fValue = float.Parse(tmpAttr.Value, CultureInfo.InvariantCulture); break;
                            // bServer is true only when the value parses to exactly 1; any other
                            // byte gives false.
                            case "bServer": sTemp.bServer = (byte.Parse(tmpAttr.Value) == 1) ? true : false; break;
                            case "iCodeName": sTemp.iCodeName = int.Parse(tmpAttr.Value); break;

                            case "iCharCoreSkillIndex": sTemp.iCharCoreSkillIndex = int.Parse(tmpAttr.Value); break;
                            case "eCharCoreOptionType": sTemp.eCharCoreOptionType = (CItem.e_OptionType)byte.Parse(tmpAttr.Value); break;
                            case "btCharCoreSlot": sTemp.btCharCoreSlot = byte.Parse(tmpAttr.Value); break;
                        }
                    }

                    // The inner dictionary is created the first time a formation type appears. A
                    // slot repeated within one formation keeps its first row.
                    if (m_dicFormation.ContainsKey(sTemp.eTeamFormation) == false)
                    {
                        m_dicFormation.Add(sTemp.eTeamFormation, new Dictionary<byte, cFormation>());
                    }

                    if (m_dicFormation[sTemp.eTeamFormation].ContainsKey(sTemp.btSlot) == false)
                    {
                        m_dicFormation[sTemp.eTeamFormation].Add(sTemp.btSlot, sTemp);
                    }
                }
            } break;
            }
        }

        // Clears the parsed tree once every section has been copied into the tables.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    public override void Update()
    {
    }

    /// <summary>
    /// Mastery levels 0 to 11 each get a color. Components are written as 0 to 255 and divided by
    /// 255 into Unity's 0 to 1 range; for example, 170 becomes about 0.667.
    /// </summary>
    void SetDictionaryColor()
    {
        //색설정
        m_dicMasteryColor.Add(0, Color.gray);
        m_dicMasteryColor.Add(1, Color.white);
        m_dicMasteryColor.Add(2, new Color(170 / 255.0f, 190 / 255.0f, 255 / 255.0f, 255 / 255.0f));
        m_dicMasteryColor.Add(3, new Color(40 / 255.0f, 170 / 255.0f, 255 / 255.0f, 255 / 255.0f));
        m_dicMasteryColor.Add(4, new Color(0 / 255.0f, 255 / 255.0f, 255 / 255.0f, 255 / 255.0f));
        m_dicMasteryColor.Add(5, new Color(0 / 255.0f, 255 / 255.0f, 0 / 255.0f, 255 / 255.0f));
        m_dicMasteryColor.Add(6, new Color(120 / 255.0f, 190 / 255.0f, 0 / 255.0f, 255 / 255.0f));
        m_dicMasteryColor.Add(7, new Color(255 / 255.0f, 255 / 255.0f, 0 / 255.0f, 255 / 255.0f));
        m_dicMasteryColor.Add(8, new Color(255 / 255.0f, 150 / 255.0f, 0 / 255.0f, 255 / 255.0f));
        m_dicMasteryColor.Add(9, new Color(225 / 255.0f, 50 / 255.0f, 50 / 255.0f, 255 / 255.0f));
        m_dicMasteryColor.Add(10, new Color(200 / 255.0f, 0 / 255.0f, 255 / 255.0f, 255 / 255.0f));
        m_dicMasteryColor.Add(11, new Color(150 / 255.0f, 90 / 255.0f, 255 / 255.0f, 255 / 255.0f));
    }

    /// <summary>
    /// Maps a grade string to a mastery level by testing letters in a fixed order; the first letter
    /// found decides. The string is upper-cased first, so "b" gives 4 and "AB" gives 2, because A
    /// is tested before B.
    /// </summary>
    public Color GetMasteryColor(string strPower)
    {
        //대문자로 변경
        strPower = strPower.ToUpper();

        // Level 1, which is white, is the result when no tested letter occurs in the string.
        byte btMastery = 1;

        if (strPower.Contains("A")){
            btMastery = 2;
        }
        else if (strPower.Contains("A")){
            btMastery = 3;
        }
        else if (strPower.Contains("B")){
            btMastery = 4;
        }
        else if (strPower.Contains("C")){
            btMastery = 5;
        }
        else if (strPower.Contains("D")){
            btMastery = 6;
        }
        else if (strPower.Contains("E")){
            btMastery = 7;
        }
        else if (strPower.Contains("F")){
            btMastery = 8;
        }
        else if (strPower.Contains("G")){
            btMastery = 9;
        }
        else if (strPower.Contains("H")){
            btMastery = 10;
        }
        else if (strPower.Contains("I")){
            btMastery = 11;
        }

        // Every level the branches can produce exists in the color table; the white fallback
        // covers lookups made before the colors are loaded.
        if (m_dicMasteryColor.ContainsKey(btMastery) == true)
        {
            return m_dicMasteryColor[btMastery];
        }

        return Color.white;
    }
    
    /// <summary>
    /// Direct lookup by level; a level outside 0 to 11, or a call made before loading, gives white.
    /// </summary>
    public Color GetMasteryColor(byte btMastery)
    {
        if (m_dicMasteryColor.ContainsKey(btMastery) == true)
        {
            return m_dicMasteryColor[btMastery];
        }
        
        return Color.white;
    }

    /// <summary>
    /// An unknown grade returns a fresh default stRank rather than null, so callers get zeros
    /// instead of an exception.
    /// </summary>
    public stRank GetRankInfo(byte btGrade)
    {
        if (m_dicRank.ContainsKey(btGrade))
        {
            return m_dicRank[btGrade];
        }

        return new stRank();
    }

    /// <summary>
    /// Counts distinct grades; grades duplicated in the file are counted once.
    /// </summary>
    public int GetRankCount()
    {
        return m_dicRank.Count;
    }

    /// <summary>
    /// With bActive false, every loaded buff is returned. With bActive true, a buff is kept only
    /// when pUserInfo.CheckCharacter passes for all of its members. A buff with an empty member
    /// list therefore always qualifies. The result follows the dictionary's enumeration order.
    /// </summary>
    public List<stTeamBuff> GetTeamBuff(bool bActive, CUserInfo pUserInfo)
    {
        List<stTeamBuff> lstResult = new List<stTeamBuff>();

        foreach (int iIndex in m_dicTeamBuff.Keys)
        {
            if (bActive == false)
            {
                lstResult.Add(m_dicTeamBuff[iIndex]);
            }
            else
            {
                bool bCheck = true;
                // Stops at the first member the user fails, since one miss already rules the buff
                // out.
                for(int i=0; i<m_dicTeamBuff[iIndex].lstCharacter.Count; ++i)
                {
                    if (pUserInfo.CheckCharacter(m_dicTeamBuff[iIndex].lstCharacter[i]) == false)
                    {
                        bCheck = false;
                        break;
                    }
                }

                if (bCheck == true)
                {
                    lstResult.Add(m_dicTeamBuff[iIndex]);
                }
            }
        }
        
        return lstResult;
    }

    /// <summary>
    /// Unknown indexes return the shared sTempBuff instead of null.
    /// </summary>
    public stTeamBuff GetBuffInfo(int iIndex)
    {
        if (m_dicTeamBuff.ContainsKey(iIndex))
        {
            return m_dicTeamBuff[iIndex];
        }
        
        return sTempBuff;
    }

    public bool CheckTypeBuff(stTeamBuff.e_TypeBuff eBuff, CUserInfo pUserInfo)
    {
        return false;
    }

    /// <summary>
    /// Scans the user's current team buffs and returns the value of the first one of the requested
    /// type. Values of later buffs of the same type are not added. A null user or no match gives 0.
    /// </summary>
    public float GetBuffValue(stTeamBuff.e_TypeBuff eBuff, CUserInfo pUserInfo)
    {
        if (pUserInfo == null)
        {
            return 0.0f;
        }
        
        float fResult = 0;
        
        List<stTeamBuff> lstResult = pUserInfo.lstTeamBuff;
        for (int i=0; i<lstResult.Count; ++i)
        {
            if (lstResult[i].eBuffType == eBuff)
            {
                fResult = lstResult[i].fValue;
                break;
            }
        }
        
        return fResult;
    }

    /// <summary>
    /// Like GetBuffValue, but a buff whose set type is self counts only when iCharacter is one of
    /// its members; other set types apply to any character. For example, if the first self buff of
    /// the type lacks the character, the scan moves on, and a later buff of the type can still
    /// match.
    /// </summary>
    public float GetBuffValueTeam(stTeamBuff.e_TypeBuff eBuff, int iCharacter, CUserInfo pUserInfo)
    {
        if (pUserInfo == null)
        {
            return 0.0f;
        }
        
        float fResult = 0;
        
        List<stTeamBuff> lstResult = pUserInfo.lstTeamBuff;
        for (int i=0; i<lstResult.Count; ++i)
        {
            if (lstResult[i].eBuffType == eBuff)
            {
                if (lstResult[i].eSetType == stTeamBuff.e_SetBuff.self)
                {
                    bool bExist = false;
                    for (int j = 0; j < lstResult[i].lstCharacter.Count; ++j)
                    {
                        if (lstResult[i].lstCharacter[j] == iCharacter)
                        {
                            bExist = true;
                            break;
                        }
                    }
                    
                    if (bExist == false)
                    {
                        continue;
                    }
                }

                fResult = lstResult[i].fValue;
                break;
            }
        }
        
        return fResult;
    }

    /// <summary>
    /// Indexes up to 100 are looked up as they are. Above 100, the index folds to 100 plus its last
    /// digit, so 123 looks up 103 and 130 looks up 100. A missing entry gives null.
    /// </summary>
    public cPotential GetPotential(int iIndex)
    {
        int iGod = iIndex;
        if (100 < iGod)
        {
            iGod = 100 + iGod % 10;
        }

        if (m_dicPotential.ContainsKey(iGod))
        {
            return m_dicPotential[iGod];
        }
        
        return null;
    }

    /// <summary>
    /// Resets all five outputs and then sums the value of every potential step from 1 to iIndex
    /// into the output matching its option type; steps of other types add nothing. With iIndex 0 or
    /// below, the loop does not run and all outputs stay 0.
    /// </summary>
    public void CalcPotentialPower(int iIndex, ref float fHP, ref float fAttack, ref float fDeffence, ref float fCritical, ref float fAvoid)
    {
        fHP = 0;
        fAttack = 0;
        fDeffence = 0;
        fCritical = 0;
        fAvoid = 0;
        // The same folding as GetPotential is applied per step, so iIndex 112 visits 1 to 100,
        // then 101 to 109, then 100, 101 and 102 again, and those rows are counted twice.
        for (int i = 1; i <= iIndex; ++i)
        {
            int iGod = i;
            if (100 < iGod)
            {
                iGod = 100 + iGod % 10;
            }

            if (m_dicPotential.ContainsKey(iGod))
            {
                cPotential sTemp = m_dicPotential[iGod];
                if (sTemp != null)
                {
                    switch (sTemp.eType)
                    {
                    case CItem.e_OptionType.hpUp: fHP += sTemp.fValue; break;
                    case CItem.e_OptionType.attackUp: fAttack += sTemp.fValue; break;
                    case CItem.e_OptionType.defenceUp: fDeffence += sTemp.fValue; break;
                    case CItem.e_OptionType.criticalPercentIncrease: fCritical += sTemp.fValue; break;
                    case CItem.e_OptionType.avoidPercent: fAvoid += sTemp.fValue; break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the stored list itself, so a change made by a caller alters this table.
    /// </summary>
    public List<cTournament> lstTournament
    {
        get { return m_lstTournament; }
    }

    /// <summary>
    /// Linear search by iIndex, returning the first match in file order, or null.
    /// </summary>
    public cTournament GetTournament(int iIndex)
    {
        for (int i = 0; i < m_lstTournament.Count; ++i)
        {
            if (m_lstTournament[i].iIndex == iIndex)
            {
                return m_lstTournament[i];
            }
        }
        
        return null;
    }

    public int GetTournamentCount()
    {
        return m_lstTournament.Count;
    }

    /// <summary>
    /// Builds a display name from the tournament's text code followed by a fixed text code; a
    /// missing tournament gives an empty string.
    /// </summary>
    public string GetTournamentName(int iIndex)
    {
        cTournament sTemp = GetTournament(iIndex);
        if (sTemp != null)
        {
            CLanguageControl pTmpLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            // The participant count is left out for any index not below the row count. For
            // example, with 5 rows, index 5 is named without its count and index 3 with it.
            if (iIndex >= GetTournamentCount())
            {
                return pTmpLanguageControl.pUI.SbString(pTmpLanguageControl.GetText(sTemp.iCodeName), " ", pTmpLanguageControl.GetText(20001794));
            }
            else
            {
                return pTmpLanguageControl.pUI.SbString(pTmpLanguageControl.GetText(sTemp.iCodeName), " ", sTemp.iCount, " ", pTmpLanguageControl.GetText(20001794));
            }
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Returns the iIndex of the first tournament, in list order, whose inclusive power range
    /// contains iPower. A power below the first row's minimum, or one that falls in no range, gives
    /// 0.
    /// </summary>
    public int GetTournamentPowerIndex(int iPower)
    {
        if (iPower < m_lstTournament[0].iPowerMin)
        {
            return 0;
        }

        for(int i=0; i<m_lstTournament.Count; ++i)
        {
            // Both bounds are inclusive. With rows covering 0 to 999 and 1000 to 1999, a power of
            // 1000 matches the second row only.
            if (m_lstTournament[i].iPowerMin <= iPower && iPower <= m_lstTournament[i].iPowerMax)
            {
                return m_lstTournament[i].iIndex;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns null when either the formation type or the slot within it was not loaded.
    /// </summary>
    public cFormation GetFormation(e_TeamFormation eTeamFormation, byte btSlot)
    {
        if (m_dicFormation.ContainsKey(eTeamFormation))
        {
            if (m_dicFormation[eTeamFormation].ContainsKey(btSlot))
            {
                return m_dicFormation[eTeamFormation][btSlot];
            }
        }

        return null;
    }
}

/// <summary>
/// Holds one potential step read from the table. Each number is stored with a constant added, and
/// its property subtracts that constant, so the setter and getter round-trip the value. Because the
/// fields start at the constant, a fresh instance reads 0 through every property.
/// </summary>
public class cPotential
{
    int                                     m_iIndex = CDefine.ANTI_CHEAT_I; //갓 잠재
    int                                     m_iNeedExp = CDefine.ANTI_CHEAT_I; //경험치
    int                                     m_iNeedPart = CDefine.ANTI_CHEAT_I; //조각
    int                                     m_iNeedStar = CDefine.ANTI_CHEAT_I; //별
    int                                     m_iNeedMaterial = CDefine.ANTI_CHEAT_I; //고급잠옥
    int                                     m_iNeedGold = CDefine.ANTI_CHEAT_I; //골드

    /// <summary>
    /// Kept as a plain field without the offset, like the other enum fields in these classes.
    /// </summary>
    public CItem.e_OptionType               eType; //옵션타입
    float                                   m_fValue = CDefine.ANTI_CHEAT_F; //값
    
    /// <summary>
    /// Weights in the order of the percent attributes; GetPercent treats them as a running total.
    /// </summary>
    public List<float>                      lstPercent = new List<float>();
    
    public int iIndex { get { return m_iIndex - CDefine.ANTI_CHEAT_I; } set { m_iIndex = CDefine.ANTI_CHEAT_I + value; } }
    public int iNeedExp { get { return m_iNeedExp - CDefine.ANTI_CHEAT_I; } set { m_iNeedExp = CDefine.ANTI_CHEAT_I + value; } }
    public int iNeedPart { get { return m_iNeedPart - CDefine.ANTI_CHEAT_I; } set { m_iNeedPart = CDefine.ANTI_CHEAT_I + value; } }
    public int iNeedStar { get { return m_iNeedStar - CDefine.ANTI_CHEAT_I; } set { m_iNeedStar = CDefine.ANTI_CHEAT_I + value; } }
    public int iNeedMaterial { get { return m_iNeedMaterial - CDefine.ANTI_CHEAT_I; } set { m_iNeedMaterial = CDefine.ANTI_CHEAT_I + value; } }
    public int iNeedGold { get { return m_iNeedGold - CDefine.ANTI_CHEAT_I; } set { m_iNeedGold = CDefine.ANTI_CHEAT_I + value; } }
    public float fValue { get { return m_fValue - CDefine.ANTI_CHEAT_F; } set { m_fValue = CDefine.ANTI_CHEAT_F + value; } }

    /// <summary>
    /// Returns the position of the first weight at which the running total reaches fPercent. For
    /// example, with weights 30, 50 and 20, an input of 45 passes 30, reaches 80 at position 1, and
    /// returns 1. An input above the total, or an empty list, returns 0.
    /// </summary>
    public byte GetPercent(float fPercent)
    {
        float fTemp = 0;
        for (byte i = 0; i < lstPercent.Count; ++i)
        {
            fTemp += lstPercent[i];
            if (fPercent <= fTemp)
            {
                return i;
            }
        }

        return 0;
    }
}

/// <summary>
/// Holds one tournament row. Its numbers use the same added-constant storage, and eGrade is stored
/// plainly.
/// </summary>
public class cTournament
{
    int                                     m_iIndex = CDefine.ANTI_CHEAT_I; //일련번호
    public CItem.e_Grade                    eGrade; //등급
    int                                     m_iCount = CDefine.ANTI_CHEAT_I; //참가자수
    int                                     m_iPowerMin = CDefine.ANTI_CHEAT_I; //최저출전전투력
    int                                     m_iPowerMax = CDefine.ANTI_CHEAT_I; //최대출전전투력
    int                                     m_iLinkItemFirst = CDefine.ANTI_CHEAT_I; //1등방송아이템
    int                                     m_iLinkItemNormal = CDefine.ANTI_CHEAT_I; //본선방송아이템
    int                                     m_iCodeName = CDefine.ANTI_CHEAT_I; //메시지코드

    public int iIndex { get { return m_iIndex - CDefine.ANTI_CHEAT_I; } set { m_iIndex = CDefine.ANTI_CHEAT_I + value; } }
    public int iCount { get { return m_iCount - CDefine.ANTI_CHEAT_I; } set { m_iCount = CDefine.ANTI_CHEAT_I + value; } }
    public int iPowerMin { get { return m_iPowerMin - CDefine.ANTI_CHEAT_I; } set { m_iPowerMin = CDefine.ANTI_CHEAT_I + value; } }
    public int iPowerMax { get { return m_iPowerMax - CDefine.ANTI_CHEAT_I; } set { m_iPowerMax = CDefine.ANTI_CHEAT_I + value; } }
    public int iLinkItemFirst { get { return m_iLinkItemFirst - CDefine.ANTI_CHEAT_I; } set { m_iLinkItemFirst = CDefine.ANTI_CHEAT_I + value; } }
    public int iLinkItemNormal { get { return m_iLinkItemNormal - CDefine.ANTI_CHEAT_I; } set { m_iLinkItemNormal = CDefine.ANTI_CHEAT_I + value; } }
    public int iCodeName { get { return m_iCodeName - CDefine.ANTI_CHEAT_I; } set { m_iCodeName = CDefine.ANTI_CHEAT_I + value; } }
}

/// <summary>
/// Holds one formation slot's option and its core skill settings. Numbers are offset-stored as in
/// the classes above, and the enums and bServer are stored plainly.
/// </summary>
public class cFormation
{
    int                                     m_iIndex = CDefine.ANTI_CHEAT_I; //일련번호

    public e_TeamFormation                  eTeamFormation; //진형타입
    byte                                    m_btSlot = CDefine.ANTI_CHEAT_BT; //슬롯위치(슬롯번호)
    public CItem.e_OptionType               eOptionType; //옵션타입
    float                                   m_fValue = CDefine.ANTI_CHEAT_F; //값
    int                                     m_iCodeName = CDefine.ANTI_CHEAT_I; //메시지코드
    public bool                             bServer; //서버 타입
    
    int                                     m_iCharCoreSkillIndex = CDefine.ANTI_CHEAT_I; //코어스킬 인덱스
    public CItem.e_OptionType               eCharCoreOptionType; //코어스킬 타입
    byte                                    m_btCharCoreSlot = CDefine.ANTI_CHEAT_BT; //코어스킬 진형 슬롯

    public int iIndex { get { return m_iIndex - CDefine.ANTI_CHEAT_I; } set { m_iIndex = CDefine.ANTI_CHEAT_I + value; } }
    /// <summary>
    /// The byte casts make the offset arithmetic wrap modulo 256, so any byte value survives the
    /// round trip; a fresh instance still reads 0.
    /// </summary>
    public byte btSlot { get { return (byte)(m_btSlot - CDefine.ANTI_CHEAT_BT); } set { m_btSlot = (byte)(CDefine.ANTI_CHEAT_BT + value); } }
    public float fValue { get { return m_fValue - CDefine.ANTI_CHEAT_F; } set { m_fValue = CDefine.ANTI_CHEAT_F + value; } }
    public int iCodeName { get { return m_iCodeName - CDefine.ANTI_CHEAT_I; } set { m_iCodeName = CDefine.ANTI_CHEAT_I + value; } }

    /// <summary>
    /// Same offset pattern for the core skill fields; eCharCoreOptionType is stored without the
    /// offset.
    /// </summary>
    public int iCharCoreSkillIndex { get { return m_iCharCoreSkillIndex - CDefine.ANTI_CHEAT_I; } set { m_iCharCoreSkillIndex = CDefine.ANTI_CHEAT_I + value; } }
    public byte btCharCoreSlot { get { return (byte)(m_btCharCoreSlot - CDefine.ANTI_CHEAT_BT); } set { m_btCharCoreSlot = (byte)(CDefine.ANTI_CHEAT_BT + value); } }
}

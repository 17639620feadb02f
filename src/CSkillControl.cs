/*
 * Loads an encrypted XML skill table and keeps its rows in memory for the rest of the game to look
 * up. LoadFromFile decrypts the file, reading it through WWW or straight from disk depending on
 * the platform, and passes the root element to LoadSkillTable. LoadSkillTable routes each
 * top-level section by element name into the dictionaries and lists held as fields. The getters
 * then answer by index, by type or by mastery and rank. Dictionary getters return shared default
 * objects for a missing key, and list getters return null. Level rows attach only to skills
 * already read, so the active section must come before skilllevel in the file, and cost and
 * skill-maximum values are stored with a constant offset added.
 */
using System;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

/// <summary>
/// 스킬 정보를 보관하고 
/// XML파일에서 정보를 읽어들임
/// </summary>
public class CSkillControl : CControl
{
    /// <summary>
    /// Active skills keyed by their table index. Index 0 is never added, and a repeated index makes
    /// Dictionary.Add throw during load.
    /// </summary>
    Dictionary<int, stSkillInfo> m_dicSkillInfo = new Dictionary<int, stSkillInfo>();
    /// <summary>
    /// Passive skills keyed by their table index. Unlike active skills, index 0 is not filtered
    /// out, and a repeated index throws during load.
    /// </summary>
    Dictionary<int, stSkillPassive> m_dicSkillPassive = new Dictionary<int, stSkillPassive>();
    /// <summary>
    /// Cost columns keyed by attribute name. Each list holds one entry per skill_cost row that
    /// carries the column, in row order, with CDefine.ANTI_CHEAT_L added; GetSkillCost subtracts
    /// that offset again.
    /// </summary>
    Dictionary<string, List<long>> m_dicSkillCost = new Dictionary<string, List<long>>();
    /// <summary>
    /// Holds only the first level row seen for each skill index. Later rows with the same index
    /// reach only that skill's lstLevel.
    /// </summary>
    Dictionary<int, stSkillLevel> m_dicSkillLevel = new Dictionary<int, stSkillLevel>();

    /// <summary>
    /// Default handed out by GetSkillInfo and GetEmptySkillInfo when an index is unknown.
    /// </summary>
    stSkillInfo m_sEmptySkillInfo = new stSkillInfo();
    /// <summary>
    /// Default handed out by GetSkillPassive when an index is unknown.
    /// </summary>
    stSkillPassive m_sEmptySkillPassive = new stSkillPassive();
    /// <summary>
    /// Default handed out by GetSkillLevel and GetEmptySkillLevel when an index is unknown.
    /// </summary>
    stSkillLevel m_sEmptySkillLevel = new stSkillLevel();

    /// <summary>
    /// Returned as-is by GetEmptyEquipSkill; nothing in this class fills it.
    /// </summary>
    CPlayerInfo.cEquipSkill m_pEmptyEquipSkill = new CPlayerInfo.cEquipSkill();

    /// <summary>
    /// Mastery rows keyed by iIndex. GetMasteryNext assumes the next rank is stored at the next
    /// key.
    /// </summary>
    Dictionary<int, stMastery> m_dicMastery = new Dictionary<int, stMastery>();

    /// <summary>
    /// Default returned by every mastery lookup that finds no row.
    /// </summary>
    stMastery m_sEmptyMastery = new stMastery();

    /// <summary>
    /// Training rows in file order, searched linearly. Duplicates are kept, and the first match
    /// wins.
    /// </summary>
    List<cTrainingInfo> m_lstTrainingInfo = new List<cTrainingInfo>();

    /// <summary>
    /// Guild skill rows in file order, searched linearly by index or type; the first match wins.
    /// </summary>
    List<cGuildSkillInfo> m_lstGuildSkillInfo = new List<cGuildSkillInfo>();
    /// <summary>
    /// Guild skill level rows in file order, matched on skill index (or type) together with level.
    /// </summary>
    List<cGuildSkillLevelInfo> m_lstGuildSkillLevelInfo = new List<cGuildSkillLevelInfo>();

    public CSkillControl(EControlID eControlID, float fUpdateTime)
        : base(eControlID, fUpdateTime)
    {
    }

    /// <summary>
    /// Empties the active skill dictionary and then drops it. After this, GetSkillInfo,
    /// dicSkillInfo and level loading hit a null reference. The other tables stay as loaded.
    /// </summary>
    public override void OnDestroy()
    {
        ClearSkillInfo();
        m_dicSkillInfo = null;
    }

    /// <summary>
    /// Removes every active skill entry. The keys are copied into a list first, because removing
    /// from a Dictionary while enumerating its Keys throws InvalidOperationException.
    /// </summary>
    void ClearSkillInfo()
    {
        List<int> lstKeys = new List<int>();

        foreach (int i in m_dicSkillInfo.Keys)
        {
            lstKeys.Add(i);
        }

        for (int i = 0; i < lstKeys.Count; i++)
        {
            m_dicSkillInfo.Remove(lstKeys[i]);
        }

        m_dicSkillInfo.Clear();
        lstKeys.Clear();
        lstKeys = null;
    }

    /// <summary>
    /// No setup happens here; all data arrives through LoadFromFile.
    /// </summary>
    public override void Init()
    {
    }

    //=================================================================================================
    // NEW XML LOAD
    //=================================================================================================
    public override IEnumerator LoadFromFile()
    {
        // Coroutine guard. Once LoadFromFileComplete has run, later calls end at once without
        // reading or parsing the file again.
        if (GetLoadFromFileComplete())
            yield break;

        TryLoadFromFile();

        // The table lives under streaming assets. Its base name, without the extension, is joined
        // to a fixed prefix to form the decryption key, so renaming the file changes the key the
        // data has to match.
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_skill_table.lkt";
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;

        // On Android in FASTSTART mode, and on any Windows Store player, the bytes are fetched
        // through WWW; on Android, streaming assets sit inside the APK and cannot be opened
        // through System.IO. Every other platform or mode decrypts straight from the path.
        if ((UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.EXML_Resource_Mode.FASTSTART) ||
            (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerX86 || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerX64 || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WSAPlayerARM))
        {
            using (UnityEngine.WWW wwwUrl = new UnityEngine.WWW(strFilePath))
            {
                // Yielding the WWW suspends the coroutine until the request finishes. An error is
                // only logged, and decryption runs on whatever bytes came back.
                yield return wwwUrl;
                if (null != wwwUrl.error)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }

                // The decrypted bytes are wrapped in a memory stream so XmlReader can build the
                // element tree without writing a temporary file.
                Stream strStream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "linktown" + Path.GetFileName(strFile)));
                System.Xml.XmlReader xmlRead = System.Xml.XmlReader.Create(strStream);
                Xmldoc = XElement.Load(xmlRead);
            }
        }
        else
        {
            // Synchronous branch: the file is read and decrypted in one call, so this path never
            // yields a frame.
            Stream strStream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "linktown" + Path.GetFileName(strFile)));
            System.Xml.XmlReader xmlRead = System.Xml.XmlReader.Create(strStream);
            Xmldoc = XElement.Load(xmlRead);
        }

        // The complete flag is set below whether or not parsing ran here.
        if (null != Xmldoc)
        {
            LoadSkillTable(Xmldoc);
        }

        // Marks loading done so the guard at the top stops repeat loads.
        LoadFromFileComplete();
    }

    /// <summary>
    /// Walks the root's child sections in document order and fills the fields; unknown section
    /// names are ignored. In every section, attributes with empty values are skipped so fields keep
    /// their defaults, and unrecognised attribute names are ignored. A value that fails to parse
    /// throws and ends the load part-way. Floats are parsed with InvariantCulture, so '.' stays the
    /// decimal separator whatever the device locale.
    /// </summary>
    void LoadSkillTable(XElement Xmldoc)
    {
        string strValueName = string.Empty;
        string strParentsName = string.Empty;

        foreach (XElement XEle in Xmldoc.Elements())
        {
            switch (XEle.Name.ToString())
            {
                case "metadata":
                    foreach (XElement XEle2 in XEle.Elements())
                    {
                        foreach (XAttribute XAtt in XEle2.Attributes())
                        {
                            if (string.IsNullOrEmpty(XAtt.Value) == true)
                                continue;

                            switch (XAtt.Name.ToString())
                            {
                                case "productName":
                                    strParentsName = XAtt.Value;
                                    break;
                            }
                        }
                    }
                    break;
                case "active":
                    // Each child element is one active skill. lstLevel and strName are set before
                    // parsing, so every stored skill already has a list for the skilllevel section
                    // to append to.
                    foreach (XElement XEle2 in XEle.Elements())
                    {
                        stSkillInfo info = new stSkillInfo();
                        info.lstLevel = new List<stSkillLevel>();
                        info.strName = string.Empty;

                        foreach (XAttribute XAtt in XEle2.Attributes())
                        {
                            if (string.IsNullOrEmpty(XAtt.Value) == true)
                                continue;

                            switch (XAtt.Name.ToString())
                            {
                                case "index":
                                    info.iIndex = int.Parse(XAtt.Value);
                                    break;
                                case "이름":
                                    info.strName = XAtt.Value;
                                    break;
                                case "발동":
                                    // The parsed byte is cast straight to the enum, so a number
                                    // with no named member still casts. A value over 255 makes
                                    // byte.Parse throw OverflowException.
                                    info.eInvokeType = (stSkillInfo.e_InvokeType)byte.Parse(XAtt.Value);
                                    break;
                                case "즉시":
                                    // Flag columns count as true only for the value 1; any other
                                    // number is false.
                                    info.bDirectUse = (byte.Parse(XAtt.Value) == 1);
                                    break;
                                case "발동쿨타임":
                                    info.fCoolTime = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "발동확률":
                                    info.fInvokePercent = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "확률증가":
                                    info.fInvokePercentIncrease = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "마스터리확률증가":
                                    info.fInvokePercentIncreaseMastery = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "발동스킬":
                                    info.iInvokeSkill = int.Parse(XAtt.Value);
                                    break;
                                case "필요분노":
                                    info.fNeedFury = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "필요특성":
                                    info.fNeedAttribute = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "충전특성":
                                    info.fChargeAttribute = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "무기퍼":
                                    info.fWeaponPer = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "LC_비용":
                                    info.strLinkCost = XAtt.Value;
                                    break;
                                case "기본수치":
                                    info.fBaseValue = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "증가수치":
                                    info.fIncreaseValue = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "마스터리증가수치":
                                    info.fIncreaseValueMastery = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "maxLevel":
                                    info.btMaxLevel = byte.Parse(XAtt.Value);
                                    break;
                                case "팀효과":
                                    info.bTeamValue = (byte.Parse(XAtt.Value) == 1);
                                    break;
                                case "IconFile":
                                    info.strIcon = XAtt.Value;
                                    break;
                                case "startEffect":
                                    info.strStartEffect = XAtt.Value;
                                    break;
                                case "startEffectPosition":
                                    info.strStartEffectPosition = XAtt.Value;
                                    break;
                                case "startEffectDuration":
                                    info.fStartEffectDuration = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "startSDelay":
                                    info.fStartSoundDelay = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "startSound":
                                    info.strStartSound = XAtt.Value;
                                    break;
                                case "startSound2":
                                    info.strStartSound2 = XAtt.Value;
                                    break;
                                case "arrowEffect":
                                    info.strArrowEffect = XAtt.Value;
                                    break;
                                case "name_code":
                                    info.iNameCode = int.Parse(XAtt.Value);
                                    break;
                                case "skill_code":
                                    info.iSkillCode = int.Parse(XAtt.Value);
                                    break;
                                case "type_code":
                                    info.iTypeCode = int.Parse(XAtt.Value);
                                    break;
                                case "option_code":
                                    info.iCodeOption = int.Parse(XAtt.Value);
                                    break;
                                case "option_code2":
                                    info.iCodeOption2 = int.Parse(XAtt.Value);
                                    break;
                                case "버프타입":
                                    info.bBuffType = (byte.Parse(XAtt.Value) == 1);
                                    break;
                            }
                        }

                        // The skill type is the table index itself, so e_Type members must line up
                        // with the indices in the file.
                        info.eType = (stSkillInfo.e_Type)info.iIndex;

                        // A missing or zero weapon percentage becomes 100.
                        if (info.fWeaponPer == 0f)
                            info.fWeaponPer = 100f;

                        // 0번 해당 Index에 대한 값이 없을 경우에 0번 인덱스에 접근함.
                        if (info.iIndex == 0)
                            continue;

                        // Index 0 rows were skipped just above; any other repeated index throws
                        // ArgumentException here.
                        m_dicSkillInfo.Add(info.iIndex, info);
                    }
                    break;
                case "skilllevel":
                    foreach (XElement XEle2 in XEle.Elements())
                    {
                        // Each child element is one level row of an active skill. The three option
                        // lists are created here; lstAttackTime is created only if an attack1
                        // column exists.
                        stSkillLevel skillLevel = new stSkillLevel();
                        skillLevel.lstOption = new List<stMonsterSkill.e_Option>();
                        skillLevel.lstOptionTime = new List<float>();
                        skillLevel.lstOptionValue = new List<float>();

                        foreach (XAttribute XAtt in XEle2.Attributes())
                        {
                            if (string.IsNullOrEmpty(XAtt.Value) == true)
                                continue;

                            switch (XAtt.Name.ToString())
                            {
                                case "index":
                                    skillLevel.iIndex = int.Parse(XAtt.Value);
                                    break;
                                case "level":
                                    skillLevel.btLevel = byte.Parse(XAtt.Value);
                                    break;
                                case "animSpeed":
                                    skillLevel.fAnimSpeed = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "missileIndex":
                                    skillLevel.iMissileIndex = int.Parse(XAtt.Value);
                                    break;
                                case "missileIndex2":
                                    skillLevel.iMissileIndex2 = int.Parse(XAtt.Value);
                                    break;
                                case "missileIndex3":
                                    skillLevel.iMissileIndex3 = int.Parse(XAtt.Value);
                                    break;
                                case "missileIndex4":
                                    skillLevel.iMissileIndex4 = int.Parse(XAtt.Value);
                                    break;
                                case "missileIndex5":
                                    skillLevel.iMissileIndex5 = int.Parse(XAtt.Value);
                                    break;
                                case "missileIndex6":
                                    skillLevel.iMissileIndex6 = int.Parse(XAtt.Value);
                                    break;
                                case "missileIndex7":
                                    skillLevel.iMissileIndex7 = int.Parse(XAtt.Value);
                                    break;
                                case "missileIndex8":
                                    skillLevel.iMissileIndex8 = int.Parse(XAtt.Value);
                                    break;
                                case "afterMissile":
                                    skillLevel.iAfterMissile = int.Parse(XAtt.Value);
                                    break;
                                case "missileCount":
                                    skillLevel.btMissileCount = byte.Parse(XAtt.Value);
                                    break;
                                case "missileDelay":
                                    skillLevel.fMissileDelay = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "missileDistance":
                                    skillLevel.fMissileDistance = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "searchDistance":
                                    skillLevel.fSearchDistance = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "motionDelay":
                                    skillLevel.fMotionDelay = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "motionCount":
                                    skillLevel.btMotionCount = byte.Parse(XAtt.Value);
                                    break;
                                case "attackInterval":
                                    skillLevel.fAttackInterval = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "attackDistance":
                                    skillLevel.fAttackDistance = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "attackCount":
                                    skillLevel.btAttackCount = byte.Parse(XAtt.Value);
                                    break;
                                case "attackDelay":
                                    skillLevel.fAttackDelay = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "attackAngle":
                                    skillLevel.fAttackAngle = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "attackAddDamage":
                                    skillLevel.fAttackAddDamage = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "effectScale":
                                    skillLevel.fEffectScale = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "maxcharge":
                                    skillLevel.btChargeMax = byte.Parse(XAtt.Value);
                                    break;
                                case "motionLevel":
                                    skillLevel.btMotionLevel = byte.Parse(XAtt.Value);
                                    break;
                                case "effect1":
                                    skillLevel.strEffect1 = XAtt.Value;
                                    break;
                                case "effect2":
                                    skillLevel.strEffect2 = XAtt.Value;
                                    break;
                                case "effect3":
                                    skillLevel.strEffect3 = XAtt.Value;
                                    break;
                                case "sound1":
                                    skillLevel.strSound1 = XAtt.Value;
                                    break;
                                case "효과발동":
                                    skillLevel.eOptionInvoke = (stSkillLevel.e_OptionInvoke)byte.Parse(XAtt.Value);
                                    break;
                            }
                        }

                        // A missing animation speed becomes 1, and a missing search distance (next
                        // check) becomes 99.
                        if (skillLevel.fAnimSpeed == 0f)
                            skillLevel.fAnimSpeed = 1f;

                        if (skillLevel.fSearchDistance == 0f)
                            skillLevel.fSearchDistance = 99f;

                        // Numbered columns are read from 1 upward and stop at the first missing
                        // name, so a gap ends the list. With 효과종류1 and 효과종류2 present and 효과종류3
                        // absent, lstOption gets two entries, and a 효과종류4 would be ignored. Unlike
                        // the attribute loop above, empty values are not skipped here and go
                        // straight to Parse.
                        byte btIndex = 1;

                        strValueName = "효과종류" + btIndex;
                        if (XEle2.Attribute(strValueName) != null)
                        {
                            while (XEle2.Attribute(strValueName) != null)
                            {
                                // The value is parsed as a byte, widened to int and cast to the
                                // enum, so only 0 to 255 are accepted.
                                skillLevel.lstOption.Add((stMonsterSkill.e_Option)(int)byte.Parse(XEle2.Attribute(strValueName).Value));

                                strValueName = "효과종류" + (++btIndex);
                            }
                        }

                        // Effect times are read the same way into lstOptionTime. Its count can
                        // differ from lstOption's when the two column runs have different lengths.
                        btIndex = 1;
                        strValueName = "효과시간" + btIndex;
                        if (XEle2.Attribute(strValueName) != null)
                        {
                            while (XEle2.Attribute(strValueName) != null)
                            {
                                skillLevel.lstOptionTime.Add(float.Parse(XEle2.Attribute(strValueName).Value, CultureInfo.InvariantCulture));

                                strValueName = "효과시간" + (++btIndex);
                            }
                        }

                        // Attribute effect values are read the same way into lstOptionValue.
                        btIndex = 1;
                        strValueName = "속성효과" + btIndex;
                        if (XEle2.Attribute(strValueName) != null)
                        {
                            while (XEle2.Attribute(strValueName) != null)
                            {
                                skillLevel.lstOptionValue.Add(float.Parse(XEle2.Attribute(strValueName).Value, CultureInfo.InvariantCulture));

                                strValueName = "속성효과" + (++btIndex);
                            }
                        }

                        // Fills lstAttackTime from attack1, attack2 and so on. When attack1 is
                        // missing, the field is left as the struct or class default, so readers
                        // have to allow for that.
                        btIndex = 1;
                        strValueName = "attack" + btIndex;
                        if (XEle2.Attribute(strValueName) != null)
                        {
                            if (skillLevel.lstAttackTime == null)
                            {
                                skillLevel.lstAttackTime = new List<float>();
                            }

                            while (XEle2.Attribute(strValueName) != null)
                            {
                                skillLevel.lstAttackTime.Add(float.Parse(XEle2.Attribute(strValueName).Value, CultureInfo.InvariantCulture));

                                strValueName = "attack" + (++btIndex);
                            }
                        }

                        // A level row attaches only to a skill already in m_dicSkillInfo, which is
                        // why the active section must come earlier in the file. Rows for unknown
                        // or index-0 skills land only in m_dicSkillLevel. The add goes into the
                        // list created for that skill, so it reaches the stored entry, and
                        // lstLevel keeps file row order rather than btLevel order.
                        if (m_dicSkillInfo.ContainsKey(skillLevel.iIndex) == true)
                        {
                            m_dicSkillInfo[skillLevel.iIndex].lstLevel.Add(skillLevel);
                        }

                        // Only the first row per index is kept, so GetSkillLevel returns that row
                        // whatever its level.
                        if (m_dicSkillLevel.ContainsKey(skillLevel.iIndex) == false)
                        {
                            m_dicSkillLevel.Add(skillLevel.iIndex, skillLevel);
                        }
            
                    }
                    break;
                case "passive":
                    // Each child element is one passive skill. Unlike active skills, no defaults
                    // are filled in after parsing.
                    foreach (XElement XEle2 in XEle.Elements())
                    {
                        stSkillPassive skillPassive = new stSkillPassive();

                        foreach (XAttribute XAtt in XEle2.Attributes())
                        {
                            if (string.IsNullOrEmpty(XAtt.Value) == true)
                                continue;

                            switch (XAtt.Name.ToString())
                            {
                                case "index":
                                    skillPassive.iIndex = int.Parse(XAtt.Value);
                                    break;
                                case "name":
                                    skillPassive.strName = XAtt.Value;
                                    break;
                                case "caption":
                                    skillPassive.strCaption = XAtt.Value;
                                    break;
                                case "타입":
                                    skillPassive.eOptionType = (CItem.e_OptionType)byte.Parse(XAtt.Value);
                                    break;
                                case "파티":
                                    skillPassive.eParty = (stSkillPassive.e_Party)byte.Parse(XAtt.Value);
                                    break;
                                case "LC_비용":
                                    skillPassive.strLinkCost = XAtt.Value;
                                    break;
                                case "기본수치":
                                    skillPassive.fBaseValue = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "증가수치":
                                    skillPassive.fIncreaseValue = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "마스터리증가수치":
                                    skillPassive.fIncreaseValueMastery = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "maxLevel":
                                    skillPassive.btMaxLevel = byte.Parse(XAtt.Value);
                                    break;
                                case "IconFile":
                                    skillPassive.strIcon = XAtt.Value;
                                    break;
                                case "name_code":
                                    skillPassive.iCodeName = int.Parse(XAtt.Value);
                                    break;
                                case "comment_code":
                                    skillPassive.iCodeComment = int.Parse(XAtt.Value);
                                    break;
                                case "option_code":
                                    skillPassive.iCodeOption = int.Parse(XAtt.Value);
                                    break;
                                case "option_code2":
                                    skillPassive.iCodeOption2 = int.Parse(XAtt.Value);
                                    break;
                                case "option_code3":
                                    skillPassive.iCodeOption3 = int.Parse(XAtt.Value);
                                    break;
                            }
                        }

                        // A repeated index throws ArgumentException, and the whole load stops.
                        m_dicSkillPassive.Add(skillPassive.iIndex, skillPassive);
                    }
                    break;
                case "skill_cost":
                    // Each child element is one cost row. Every attribute other than level names a
                    // cost column, and its value is appended to that column's list, so a list
                    // position is the row's place among the rows carrying that column. Example:
                    // rows with X="100" and then X="250" give X two entries, and GetSkillCost("X",
                    // 1) returns 250. A row with an empty X adds nothing, which shifts every later
                    // position down by one.
                    foreach (XElement XEle2 in XEle.Elements())
                    {
                        string strOption = string.Empty;

                        foreach (XAttribute XAtt in XEle2.Attributes())
                        {
                            if (string.IsNullOrEmpty(XAtt.Value) == true)
                                continue;

                            switch (XAtt.Name.ToString())
                            {
                                case "level":
                                    // The level attribute is not read; the position in the list
                                    // stands in for the level.
                                    break;
                                default:
                                    strOption = XAtt.Name.ToString();
                                    if (m_dicSkillCost.ContainsKey(strOption) == false)
                                    {
                                        m_dicSkillCost.Add(strOption, new List<long>());
                                    }

                                    // The entry is seeded with CDefine.ANTI_CHEAT_L and the parsed
                                    // cost is then added to it, so the stored number is offset
                                    // plus cost.
                                    m_dicSkillCost[strOption].Add(CDefine.ANTI_CHEAT_L);
                                    m_dicSkillCost[strOption][m_dicSkillCost[strOption].Count - 1] += long.Parse(XAtt.Value);
                                    break;
                            }
                        }
                    }
                    break;
                case "mastery":
                    foreach (XElement XEle2 in XEle.Elements())
                    {
                        // Each child element is one mastery rank row.
                        stMastery info = new stMastery();

                        foreach (XAttribute XAtt in XEle2.Attributes())
                        {
                            if (string.IsNullOrEmpty(XAtt.Value) == true)
                                continue;

                            switch (XAtt.Name.ToString())
                            {
                                case "iIndex":
                                    info.iIndex = int.Parse(XAtt.Value);
                                    break;
                                case "btMastery":
                                    info.btMastery = byte.Parse(XAtt.Value);
                                    break;
                                case "btMasterRank":
                                    info.btMasterRank = byte.Parse(XAtt.Value);
                                    break;
                                case "iCodeMastery":
                                    info.iCodeMastery = int.Parse(XAtt.Value);
                                    break;
                                case "btLimitGrade":
                                    info.btLimitGrade = byte.Parse(XAtt.Value);
                                    break;
                                case "lPrice":
                                    info.lPrice = long.Parse(XAtt.Value);
                                    break;
                            }
                        }

                        // Reads iSkillMax1, iSkillMax2 and so on in order until the first missing
                        // name, storing each with CDefine.ANTI_CHEAT_I added. Nothing in this
                        // class removes that offset, so code reading lstSkillMax through
                        // GetMasteryInfo or dicMastery must subtract it. lstSkillMax is appended
                        // to without being created here, so a new stMastery must already carry a
                        // list.
                        byte btIndex = 1;

                        strValueName = "iSkillMax" + btIndex;
                        if (XEle2.Attribute(strValueName) != null)
                        {
                            while (XEle2.Attribute(strValueName) != null)
                            {
                                info.lstSkillMax.Add(CDefine.ANTI_CHEAT_I);
                                info.lstSkillMax[info.lstSkillMax.Count - 1] += int.Parse(XEle2.Attribute(strValueName).Value);

                                strValueName = "iSkillMax" + (++btIndex);
                            }
                        }

                        // A repeated iIndex is dropped silently, and the first row wins.
                        if (m_dicMastery.ContainsKey(info.iIndex) == false)
                        {
                            m_dicMastery.Add(info.iIndex, info);
                        }
                    }
                    break;
                case "training":
                    // Each child element is one training row; every row is kept, in file order.
                    foreach (XElement XEle2 in XEle.Elements())
                    {
                        cTrainingInfo info = new cTrainingInfo();

                        foreach (XAttribute XAtt in XEle2.Attributes())
                        {
                            if (string.IsNullOrEmpty(XAtt.Value) == true)
                                continue;

                            switch (XAtt.Name.ToString())
                            {
                                case "iIndex":
                                    info.iIndex = int.Parse(XAtt.Value);
                                    break;
                                case "btGrade":
                                    info.btGrade = byte.Parse(XAtt.Value);
                                    break;
                                case "btMastery":
                                    info.btMastery = byte.Parse(XAtt.Value);
                                    break;
                                case "btMasterRank":
                                    info.btMasterRank = byte.Parse(XAtt.Value);
                                    break;
                                case "fTime":
                                    info.fTime = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "fGoldPercent":
                                    info.fGoldPercent = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "fTearPercent":
                                    info.fTearPercent = float.Parse(XAtt.Value, CultureInfo.InvariantCulture);
                                    break;
                            }
                        }

                        m_lstTrainingInfo.Add(info);
                    }
                    break;
                case "guild_skill":
                    // Each child element is one guild skill.
                    foreach (XElement XEle2 in XEle.Elements())
                    {
                        cGuildSkillInfo info = new cGuildSkillInfo();

                        foreach (XAttribute XAtt in XEle2.Attributes())
                        {
                            if (string.IsNullOrEmpty(XAtt.Value) == true)
                                continue;

                            switch (XAtt.Name.ToString())
                            {
                                case "iIndex":
                                    info.iIndex = int.Parse(XAtt.Value);
                                    break;
                                case "icon":
                                    info.strIcon = XAtt.Value;
                                    break;
                                case "name_code":
                                    info.iCodeName = int.Parse(XAtt.Value);
                                    break;
                                case "explain_code":
                                    info.iCodeExplain = int.Parse(XAtt.Value);
                                    break;
                                case "explain_code2":
                                    info.iCodeExplain2 = int.Parse(XAtt.Value);
                                    break;
                                case "code1":
                                    info.iCode1 = int.Parse(XAtt.Value);
                                    break;
                                case "code2":
                                    info.iCode2 = int.Parse(XAtt.Value);
                                    break;
                                case "code3":
                                    info.iCode3 = int.Parse(XAtt.Value);
                                    break;
                                case "code4":
                                    info.iCode4 = int.Parse(XAtt.Value);
                                    break;
                            }
                        }

                        // As with active skills, the type is the index cast to the enum, so lookup
                        // by type and lookup by index find the same row.
                        info.eType = (cGuildSkillInfo.e_Type)info.iIndex;

                        m_lstGuildSkillInfo.Add(info);
                    }
                    break;
                case "guild_skill_level":
                    // Each child element is one guild skill level row.
                    foreach (XElement XEle2 in XEle.Elements())
                    {
                        cGuildSkillLevelInfo info = new cGuildSkillLevelInfo();

                        foreach (XAttribute XAtt in XEle2.Attributes())
                        {
                            if (string.IsNullOrEmpty(XAtt.Value) == true)
                                continue;

                            switch (XAtt.Name.ToString())
                            {
                                case "iIndex":
                                    info.iIndex = int.Parse(XAtt.Value);
                                    break;
                                case "iLevel":
                                    info.iLevel = int.Parse(XAtt.Value);
                                    break;
                                case "iValue1":
                                    info.iValue1 = int.Parse(XAtt.Value);
                                    break;
                                case "iValue2":
                                    info.iValue2 = int.Parse(XAtt.Value);
                                    break;
                                case "iValue3":
                                    info.iValue3 = int.Parse(XAtt.Value);
                                    break;
                            }
                        }

                        // The type comes from iIndex, so both GetGuildSkillLevelInfo overloads
                        // match the same rows.
                        info.eType = (cGuildSkillInfo.e_Type)info.iIndex;

                        m_lstGuildSkillLevelInfo.Add(info);
                    }
                    break;
            }
        }

        // Empties the parsed tree once every section has been copied out. Setting the parameter to
        // null affects only this method's reference.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    /// <summary>
    /// No per-frame work; the table is static after loading.
    /// </summary>
    public override void Update()
    {
    }

    /// <summary>
    /// An unknown index, including 0, returns the shared default instead of throwing.
    /// </summary>
    public stSkillInfo GetSkillInfo(int iIndex)
    {
        if (m_dicSkillInfo.ContainsKey(iIndex) == true)
            return m_dicSkillInfo[iIndex];

        return m_sEmptySkillInfo;
    }

    /// <summary>
    /// Returns the first level row loaded for the index, not a row chosen by level. An unknown
    /// index gets the shared default.
    /// </summary>
    public stSkillLevel GetSkillLevel(int iIndex)
    {
        if (m_dicSkillLevel.ContainsKey(iIndex) == true)
            return m_dicSkillLevel[iIndex];

        return m_sEmptySkillLevel;
    }

    /// <summary>
    /// An unknown index returns the shared default passive.
    /// </summary>
    public stSkillPassive GetSkillPassive(int iIndex)
    {
        if (m_dicSkillPassive.ContainsKey(iIndex) == true)
            return m_dicSkillPassive[iIndex];

        return m_sEmptySkillPassive;
    }

    /// <summary>
    /// Returns the cost stored for column strKey at list position iLevel, with the offset removed.
    /// A null or empty key, an unknown column, or a position at or past the end all give 0.
    /// Example: with entries for 100 and 250, iLevel 1 gives 250 and iLevel 2 gives 0. Under C#'s
    /// default unchecked arithmetic, a wrap from adding the offset during load is undone by this
    /// subtraction.
    /// </summary>
    public long GetSkillCost(string strKey, int iLevel)
    {
        if (string.IsNullOrEmpty(strKey) == true)
            return 0;

        if (m_dicSkillCost.ContainsKey(strKey) == true)
        {
            if (iLevel < m_dicSkillCost[strKey].Count)
                return m_dicSkillCost[strKey][iLevel] - CDefine.ANTI_CHEAT_L;
        }

        return 0;
    }

    /// <summary>
    /// Exposes the live dictionary. The setter replaces it outright, and every lookup here then
    /// reads the new one.
    /// </summary>
    public Dictionary<int, stSkillInfo> dicSkillInfo
    {
        get { return m_dicSkillInfo; }
        set { m_dicSkillInfo = value; }
    }

    /// <summary>
    /// Returns the same default that GetSkillInfo gives for a missing index.
    /// </summary>
    public stSkillInfo GetEmptySkillInfo()
    {
        return m_sEmptySkillInfo;
    }

    /// <summary>
    /// Returns the same default that GetSkillLevel gives for a missing index.
    /// </summary>
    public stSkillLevel GetEmptySkillLevel()
    {
        return m_sEmptySkillLevel;
    }

    /// <summary>
    /// Returns the shared empty equipped-skill object held in m_pEmptyEquipSkill.
    /// </summary>
    public CPlayerInfo.cEquipSkill GetEmptyEquipSkill()
    {
        return m_pEmptyEquipSkill;
    }

    /// <summary>
    /// True only for the 31 types listed; every other value, including numbers with no named
    /// member, gives false. Because eType comes from the table index, a new skill is left out until
    /// its type is added here.
    /// </summary>
    public bool SkillUnbeatAble(stSkillInfo.e_Type eType)
    {
        if (eType == stSkillInfo.e_Type.luci3_DiveCrash ||
            eType == stSkillInfo.e_Type.luci6_GuardianRush ||
            eType == stSkillInfo.e_Type.crow5_EvasionShoot ||
            eType == stSkillInfo.e_Type.freyja6_FlyFireShoot ||
            eType == stSkillInfo.e_Type.jcob8_DempseyRoll ||
            eType == stSkillInfo.e_Type.slimemong1_Tackle ||
            eType == stSkillInfo.e_Type.slimemong3_BodyPress ||
            eType == stSkillInfo.e_Type.slimemong6_Impact ||
            eType == stSkillInfo.e_Type.huma1_ShadowCutter ||
            eType == stSkillInfo.e_Type.huma3_ElectricRun ||
            eType == stSkillInfo.e_Type.huma6_SpiralRush ||
            eType == stSkillInfo.e_Type.engi2 ||
            eType == stSkillInfo.e_Type.pica2_DotgeAndShoot ||
            eType == stSkillInfo.e_Type.pica3_SmokeOnTheField ||
            eType == stSkillInfo.e_Type.pica5_KillersStep ||
            eType == stSkillInfo.e_Type.pica6_DeadManFlight ||
            eType == stSkillInfo.e_Type.xiao3 ||
            eType == stSkillInfo.e_Type.jin2_Biyun ||
            eType == stSkillInfo.e_Type.jin3_GerHap ||
            eType == stSkillInfo.e_Type.jin6_Baldo ||
            eType == stSkillInfo.e_Type.aliots2 ||
            eType == stSkillInfo.e_Type.megrez2 ||
            eType == stSkillInfo.e_Type.slimemong_agent1 ||
            eType == stSkillInfo.e_Type.slimemong_fun1 ||
            eType == stSkillInfo.e_Type.slimemong_fun2 ||
            eType == stSkillInfo.e_Type.gang2 ||
            eType == stSkillInfo.e_Type.slimemong_angry2 ||
            eType == stSkillInfo.e_Type.dubhe2 ||
            eType == stSkillInfo.e_Type.mizar7 ||
            eType == stSkillInfo.e_Type.fighter1 ||
            eType == stSkillInfo.e_Type.hammer1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Scans every mastery row and returns the first one matching both mastery and rank that the
    /// enumeration reaches. If none matches, it returns the shared default.
    /// </summary>
    public stMastery GetMasteryInfo(byte btMastery, byte btMasterRank)
    {
        foreach (int key in m_dicMastery.Keys)
        {
            if (m_dicMastery[key].btMastery == btMastery && m_dicMastery[key].btMasterRank == btMasterRank)
                return m_dicMastery[key];
        }

        return m_sEmptyMastery;
    }

    /// <summary>
    /// Looks the row up directly by key and returns the shared default when the key is missing.
    /// </summary>
    public stMastery GetMasteryInfo(int iIndex)
    {
        if (m_dicMastery.ContainsKey(iIndex) == true)
            return m_dicMastery[iIndex];

        return m_sEmptyMastery;
    }

    /// <summary>
    /// Finds the row for the given mastery and rank and returns the row stored at the next key; a
    /// match at key 5 returns key 6. It returns the default when nothing matches or key+1 is
    /// missing, and the scan stops after the first match.
    /// </summary>
    public stMastery GetMasteryNext(byte btMastery, byte btMasterRank)
    {
        foreach (int key in m_dicMastery.Keys)
        {
            if (m_dicMastery[key].btMastery == btMastery && m_dicMastery[key].btMasterRank == btMasterRank)
            {
                if (m_dicMastery.ContainsKey(key + 1) == true)
                    return m_dicMastery[key + 1];

                break;
            }
        }

        return m_sEmptyMastery;
    }

    /// <summary>
    /// Returns the first training row matching grade, mastery and rank, or null when none matches,
    /// unlike the dictionary getters, which return defaults.
    /// </summary>
    public cTrainingInfo GetTrainingInfo(byte btGrade, byte btMastery, byte btMasterRank)
    {
        for (int i = 0; i < m_lstTrainingInfo.Count; i++)
        {
            if (m_lstTrainingInfo[i].btGrade != btGrade)
                continue;

            if (m_lstTrainingInfo[i].btMastery != btMastery)
                continue;

            if (m_lstTrainingInfo[i].btMasterRank != btMasterRank)
                continue;

            return m_lstTrainingInfo[i];
        }

        return null;
    }

    /// <summary>
    /// Returns the first row with this index, skipping null entries, or null when no row has it.
    /// </summary>
    public cGuildSkillInfo GetGuildSkillInfo(int iIndex)
    {
        cGuildSkillInfo info = null;

        for (int i = 0; i < m_lstGuildSkillInfo.Count; i++)
        {
            info = m_lstGuildSkillInfo[i];
            if (info == null)
                continue;

            if (info.iIndex == iIndex)
                return info;
        }

        return null;
    }

    /// <summary>
    /// Because each row's eType was cast from its iIndex, this returns the same row as the index
    /// overload.
    /// </summary>
    public cGuildSkillInfo GetGuildSkillInfo(cGuildSkillInfo.e_Type eType)
    {
        cGuildSkillInfo info = null;

        for (int i = 0; i < m_lstGuildSkillInfo.Count; i++)
        {
            info = m_lstGuildSkillInfo[i];
            if (info == null)
                continue;

            if (info.eType == eType)
                return info;
        }

        return null;
    }

    /// <summary>
    /// Returns the highest iLevel among rows for this index; levels 1, 2 and 3 give 3. The result
    /// is 0 when no row matches or when every matching level is 0 or below.
    /// </summary>
    public int GetGuildSkillMaxLevel(int iIndex)
    {
        int iMax = 0;

        for (int i = 0; i < m_lstGuildSkillLevelInfo.Count; i++)
        {
            if (m_lstGuildSkillLevelInfo[i].iIndex != iIndex)
                continue;

            if (iMax < m_lstGuildSkillLevelInfo[i].iLevel)
                iMax = m_lstGuildSkillLevelInfo[i].iLevel;
        }

        return iMax;
    }

    /// <summary>
    /// Returns the row matching both index and level, or null when there is none.
    /// </summary>
    public cGuildSkillLevelInfo GetGuildSkillLevelInfo(int iIndex, int iLevel)
    {
        cGuildSkillLevelInfo info = null;

        for (int i = 0; i < m_lstGuildSkillLevelInfo.Count; i++)
        {
            info = m_lstGuildSkillLevelInfo[i];
            if (info == null)
                continue;

            if (info.iIndex == iIndex && info.iLevel == iLevel)
                return info;
        }

        return null;
    }

    /// <summary>
    /// Matches on the type cast from iIndex plus the level; returns null when there is no match.
    /// </summary>
    public cGuildSkillLevelInfo GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type eType, int iLevel)
    {
        cGuildSkillLevelInfo info = null;

        for (int i = 0; i < m_lstGuildSkillLevelInfo.Count; i++)
        {
            info = m_lstGuildSkillLevelInfo[i];
            if (info == null)
                continue;

            if (info.eType == eType && info.iLevel == iLevel)
                return info;
        }

        return null;
    }

    /// <summary>
    /// The live dictionary; its lstSkillMax values still carry the CDefine.ANTI_CHEAT_I offset.
    /// </summary>
    public Dictionary<int, stMastery> dicMastery
    {
        get { return m_dicMastery; }
    }

    /// <summary>
    /// The live list; changes made by callers affect every guild skill lookup here.
    /// </summary>
    public List<cGuildSkillInfo> lstGuildSkillInfo
    {
        get { return m_lstGuildSkillInfo; }
    }

    /// <summary>
    /// The live list that GetGuildSkillMaxLevel and GetGuildSkillLevelInfo search.
    /// </summary>
    public List<cGuildSkillLevelInfo> lstGuildSkillLevelInfo
    {
        get { return m_lstGuildSkillLevelInfo; }
    }
}

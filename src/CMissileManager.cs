/*
 * Keeps every live projectile of a battle. It loads a decrypted XML table of stMissileInfo records
 * keyed by index, builds CMissile objects of the subclass that matches each record's type, then
 * moves, shows and retires them every frame. CreateMissile picks the subclass, registers it
 * through CreateMissileType, borrows a pooled visual from CVisualManager, binds its collision
 * processes and calls CalcInitPos to set start point, end point and all time fields. Update walks
 * m_lstMissile once per frame, reacting to warning, start, move-end, hit-interval, explosion and
 * end times, then hands off to UpdatePosition during play states. Init must have found the
 * ModelMissile parent and LoadFromFile must have filled the table before missiles are created, and
 * CalcCountPreMissile feeds LoadPreMissile so the visual pool is filled ahead of a stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;
using System.IO;
using UnityEngine;

//====================================================================================================
//미사일 Manager
//====================================================================================================
public class CMissileManager : CManager
{
    //변수들
    private Dictionary<int, stMissileInfo> m_dicMissileInfo = new Dictionary<int, stMissileInfo>();

    /// <summary>
    /// Scene object found by name in Init; CreateMissile parents every missile visual under it and
    /// LoadPreMissile preloads visuals against it, so Init has to run before either.
    /// </summary>
    private GameObject m_goModelMissile;
    /// <summary>
    /// Serial counter for missile indices, pre-incremented in CreateMissileType, so the first
    /// missile gets 1 and the value 0 stays free for CreateMissile's "nothing created" return.
    /// </summary>
    private int m_iMissileCount;

    /// <summary>
    /// Live missiles in creation order; Update, UpdatePosition and the removal helpers walk it by
    /// index, and a missile flagged bRemove elsewhere is only taken out by the next Update.
    /// </summary>
    private List<CMissile> m_lstMissile;
    /// <summary>
    /// Read-only access to the parent object that holds all missile visuals.
    /// </summary>
    public GameObject goModelMissile
    {
        get { return m_goModelMissile; }
    }

    //생성자
    public CMissileManager(CManager.EManagerID eManagerID, float fUpdateTime) : base(eManagerID, fUpdateTime)
    {
        //미사일 리스트
        m_lstMissile = new List<CMissile>();
    }

    //파괴자
    public override void OnDestroy()
    {
        // ClearMissile walks m_lstMissile, so it has to run before the field is set to null; after
        // that any call that touches the list would throw.
        ClearMissile();

        m_lstMissile = null;
    }

    //미사일 모두 삭제
    public void ClearMissile()
    {
        // The visual manager is registered under the MI_START_INIT id; if the lookup yields null
        // the visuals are simply not destroyed, but the list is still emptied.
        CVisualManager pManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CMissile pMissile = null;

        //Visual 삭제
        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            // Null slots are tolerated here and skipped, the same way Update and the other loops
            // skip them.
            pMissile = m_lstMissile[iLoop];
            if (pMissile == null)
                continue;

            //삭제
            if (pManager != null)
                pManager.DestroyVisual(pMissile.sVisualIndex);

            //null
            m_lstMissile[iLoop] = null;
        }

        //새로 생성
        m_lstMissile.Clear();
    }
    //미사일 모두 사용안함
    public void RemoveAllMissile()
    {
        // Unlike ClearMissile, visuals are only switched off so the pool can reuse them, and
        // explosion children that have not yet fired are launched on the way out.
        CVisualManager pManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CMissile pMissile = null;

        //Visual 사용안함
        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            // The loop reads Count on every pass, so missiles that LaunchExplosion appends during
            // the loop are visited as well before the final Clear drops every entry.
            pMissile = m_lstMissile[iLoop];
            if (pMissile == null)
                continue;

            // Danger mark and attached shadow are separate pooled visuals, so each has to be
            // released on its own before the missile's main visual.
            if (pMissile.pDangerMark != null)
                pManager.SetUseVisual(pMissile.pDangerMark.sVisualIndex, false);
            if (pMissile.pObjectShadowVisual != null)
                pManager.SetUseVisual(pMissile.pObjectShadowVisual.sVisualIndex, false);

            //경고중이면 경고 끈다
            WarningOff(pMissile);

            // The shader is put back before the visual is marked unused, so the next missile that
            // takes this pooled visual starts from its normal shader.
            pManager.RestoreShader(pMissile.sVisualIndex);      //셰이더 원상복구
            pManager.SetUseVisual(pMissile.sVisualIndex, false);
            // Each explosion child whose flag in lstLaunchExplosion is still false fires now; the
            // flag list is indexed by the same position as lstExplosionMissile.
            if (pMissile.sMissileInfo.lstExplosionMissile != null)
            {
                for (int i = 0; i < pMissile.sMissileInfo.lstExplosionMissile.Count; ++i)
                {
                    if (pMissile.lstLaunchExplosion != null)
                    {
                        if (pMissile.lstLaunchExplosion[i] == false)
                            LaunchExplosion(pMissile, pMissile.sMissileInfo.lstExplosionMissile[i]);
                    }
                    
                }
            }
            
            
            // Only clears the local reference; the list entry itself is dropped by the Clear after
            // the loop.
            pMissile = null;
        }

        //새로 생성
        m_lstMissile.Clear();
    }

    //초기화
    public override void Init()
    {
        // GameObject.Find returns null when no active object of that name exists, and
        // CreateMissile then fails when it reads its transform.
        m_goModelMissile = GameObject.Find("ModelMissile");
    }

    //스테이지 정보들 파일로 읽기
    public override IEnumerator LoadFromFile()
    {
        //파일 경로
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "missile_table" + ".lkt";
        // The extensionless name is reused to build the decryption key, so the table file and its
        // key stay paired.
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);
        XElement Xmldoc = null;
        // On Android in local XML mode and on the Windows Store players the file is fetched with a
        // WWW request and decrypted from bytes; on every other platform it is decrypted straight
        // from the file path.
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.X_EXML_RESOURCE_MODE.X_LOCAL_XML)
            || Application.platform == RuntimePlatform.WSAPlayerX86
            || Application.platform == RuntimePlatform.WSAPlayerX64
            || Application.platform == RuntimePlatform.WSAPlayerARM
            )
        {
            using (WWW wwwUrl = new WWW(strFilePath))
            {
                // Yielding the WWW object suspends this coroutine until the download finishes.
                yield return wwwUrl;
                // A download error is only logged; decryption and parsing still run on whatever
                // bytes came back.
                if (wwwUrl.error != null)
                {
                    CDefine.DebugLog("error : " + wwwUrl.error.ToString());
                }
                // The key is a fixed prefix joined with the extensionless file name; both branches
                // build it the same way so either reading path yields the same XML.
                MemoryStream pStream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "FILE_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
                System.Xml.XmlReader pReader = System.Xml.XmlReader.Create(pStream);
                // The decrypted bytes are parsed into one in-memory XElement tree before any
                // record is read.
                Xmldoc = XElement.Load(pReader);
            }
        }
        else
        {
            // Non-streaming path: CBitcryptor reads and decrypts the file in one call, then the
            // same stream-to-XElement steps follow.
            MemoryStream pStream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "FILE_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
            System.Xml.XmlReader pReader = System.Xml.XmlReader.Create(pStream);
            Xmldoc = XElement.Load(pReader);
        }
        if (Xmldoc != null)
        {
            // All records go into m_dicMissileInfo here, before completion is reported below.
            LoadMissileTable(Xmldoc);
        }

        CGameMain pGameMain = (CGameMain)Manager(CManager.EManagerID.MI_GAME_MAIN);

        // Reporting completion lets the game main count this manager as loaded; it is reached only
        // after parsing, so GetMissileInfo is usable once the count includes this manager.
        pGameMain.AddManagerLoadComplete();
    }

    //미사일 정보 테이블 로딩
    private void LoadMissileTable(System.Xml.Linq.XElement Xmldoc)
    {
        string strFindAttribute = string.Empty;
        string strProductName = string.Empty;

        // Only direct children of the root are examined; "metadata", "missile" and "user_missile"
        // sections are handled and any other element name is ignored.
        IEnumerable<XElement> pMetadataElements = Xmldoc.Elements();
        foreach (var pMetadataElement in pMetadataElements)
        {
            switch (pMetadataElement.Name.ToString())
            {
                // Metadata rows are scanned only for a non-empty productName attribute; nothing
                // else in them is read.
                case "metadata":
                    {
                        IEnumerable<XElement> pMetadataElements2 = pMetadataElement.Elements();
                        foreach (var pMetadataElement2 in pMetadataElements2)
                        {
                            IEnumerable<XAttribute> pAttributes = pMetadataElement2.Attributes();
                            foreach (var pAttribute in pAttributes)
                            {
                                if (string.IsNullOrEmpty(pAttribute.Value))
                                    continue;

                                switch (pAttribute.Name.ToString())
                                {
                                    case "productName":
                                        {
                                            strProductName = pAttribute.Value;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    break;
                // Both sections fill the same dictionary, so an index that appears in "missile"
                // and in "user_missile" counts as a duplicate.
                case "missile":
                case "user_missile":
                    {
                        IEnumerable<XElement> pMissileTableElements = pMetadataElement.Elements();
                        foreach (var pMissileTableElement in pMissileTableElements)
                        {
                            // A fresh record per row; any attribute that is absent or empty leaves
                            // its field at the type's default value.
                            stMissileInfo pInfo = new stMissileInfo();

                            IEnumerable<XAttribute> pAttributes = pMissileTableElement.Attributes();
                            foreach (var pAttribute in pAttributes)
                            {
                                // Empty values are skipped so defaults survive; a non-empty value
                                // that does not parse throws from Parse and stops the whole load.
                                if (string.IsNullOrEmpty(pAttribute.Value))
                                    continue;

                                // Attribute names map one-to-one onto record fields; a name with
                                // no case here is silently ignored.
                                switch (pAttribute.Name.ToString())
                                {
                                    // The index is the dictionary key used by GetMissileInfo; a
                                    // row without it keeps index 0, which the rest of the class
                                    // treats as "no record".
                                    case "index":
                                        pInfo.iIndex = int.Parse(pAttribute.Value);
                                        break;
                                    case "공격방향":
                                        // Enum columns are parsed as byte and cast, so a value
                                        // above 255 throws OverflowException and any value not
                                        // defined in the enum is kept as a bare number.
                                        pInfo.eDirection = (stMissileInfo.e_Direction)byte.Parse(pAttribute.Value);
                                        break;
                                    case "타입":
                                        pInfo.eType = (stMissileInfo.e_Type)byte.Parse(pAttribute.Value);
                                        break;
                                    case "파괴":
                                        pInfo.eDestroy = (stMissileInfo.e_Destroy)byte.Parse(pAttribute.Value);
                                        break;
                                    case "지속":
                                        pInfo.eKeepType = (stMissileInfo.e_KeepType)byte.Parse(pAttribute.Value);
                                        break;
                                    case "땅볼":
                                        // Floats use the invariant culture so the table's "."
                                        // decimal separator parses the same on devices set to
                                        // locales that use a comma.
                                        pInfo.fGroundPosition = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "유도":
                                        // Only the value 1 gives true; any other byte value gives
                                        // false.
                                        pInfo.bGuid = byte.Parse(pAttribute.Value) == 1 ? true : false;
                                        break;
                                    case "선가속":
                                        pInfo.fFirstAccel = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "선감속":
                                        pInfo.fFirstUnAccel = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "이름":
                                        pInfo.strName = pAttribute.Value;
                                        break;
                                    case "모델No":
                                        pInfo.strModelFile = pAttribute.Value;
                                        break;
                                    case "모델Size":
                                        pInfo.fModelSize = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "텍스쳐No":
                                        pInfo.strTextureFile = pAttribute.Value;
                                        break;
                                    case "개수":
                                        // Missile count per launch; 0 or a missing value is raised
                                        // to 1 after the row is read.
                                        pInfo.btCount = byte.Parse(pAttribute.Value);
                                        break;
                                    case "거리":
                                        pInfo.fDistance = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "간격타입":
                                        pInfo.btIntervalType = byte.Parse(pAttribute.Value);
                                        break;
                                    case "간격딜레이":
                                        pInfo.fDiffDelayTime = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "간격x":
                                        // Vector columns are written one component at a time, so a
                                        // row may set x alone and leave y and z at 0.
                                        pInfo.v3Interval.x = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "간격y":
                                        pInfo.v3Interval.y = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "간격z":
                                        pInfo.v3Interval.z = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "목표x":
                                        pInfo.v3Target.x = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "목표y":
                                        pInfo.v3Target.y = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "목표z":
                                        pInfo.v3Target.z = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "공격력계수":
                                        pInfo.fAttackFactor = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "타격범위m":
                                        pInfo.fHitRange = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "오차범위":
                                        pInfo.fRandPos = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "투사체속도s":
                                        pInfo.fSpeedS = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "투사체속도m_s":
                                        pInfo.fSpeedMS = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "공격간격":
                                        pInfo.fHitTime = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "예고이름":
                                        pInfo.strWarningFile = pAttribute.Value;
                                        break;
                                    case "예고":
                                        pInfo.fWarningTime = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "예고Scale":
                                        pInfo.fWarningScale = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "Degree":
                                        pInfo.fDegree = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "OffSet":
                                        pInfo.fOffSet = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "rotationX":
                                        pInfo.v3AddRotation.x = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "rotationY":
                                        pInfo.v3AddRotation.y = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "rotationZ":
                                        pInfo.v3AddRotation.z = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "이펙트이름":
                                        pInfo.strExplosionFile = pAttribute.Value;
                                        break;
                                    case "이펙트시간":
                                        pInfo.fExplosionTime = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "이펙트Size":
                                        pInfo.fExplosionScale = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "발사사운드":
                                        pInfo.strLaunchSound = pAttribute.Value;
                                        break;
                                    case "폭발사운드":
                                        pInfo.strExplosionSound = pAttribute.Value;
                                        break;
                                    case "발사위치":
                                        pInfo.strStartBipPosition = pAttribute.Value;
                                        break;
                                    case "선딜레이":
                                        pInfo.fFirstDelayTime = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "선딜후위치":
                                        pInfo.btFirstDelayPos = byte.Parse(pAttribute.Value);
                                        break;
                                    case "후딜레이":
                                        pInfo.fEndDelayTime = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "startX":
                                        pInfo.v3StartPosition.x = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "startY":
                                        pInfo.v3StartPosition.y = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "startZ":
                                        pInfo.v3StartPosition.z = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "shadowScale":
                                        pInfo.fShadowScale = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "데미지타입":
                                        // This enum is parsed as int, not byte, unlike the other
                                        // enum columns.
                                        pInfo.eDamageType = (stMissileInfo.e_damageType)int.Parse(pAttribute.Value);
                                        break;
                                    case "원거리근거리":
                                        // Only 1 gives true; DestroyMissileAtRange skips every
                                        // missile whose record has this flag set.
                                        pInfo.bDirectAttack = int.Parse(pAttribute.Value) == 1 ? true : false;
                                        break;
                                    case "특수속성":
                                        pInfo.eSpecialType = (stMissileInfo.e_SpecialType)byte.Parse(pAttribute.Value);
                                        break;
                                    case "특수발동":
                                        pInfo.eSpecialInvoke = (stMissileInfo.e_SpecialInvoke)byte.Parse(pAttribute.Value);
                                        break;
                                    case "특수간격":
                                        pInfo.fSpecialInterval = float.Parse(pAttribute.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "특수이펙트":
                                        pInfo.strSpecialEffect = pAttribute.Value;
                                        break;
                                    case "점멸색":
                                        pInfo.strColor = pAttribute.Value;
                                        break;
                                    case "최대타격수":
                                        pInfo.iMaxHit = int.Parse(pAttribute.Value);
                                        break;
                                }
                            }

                            // Raising a count of 0 to 1 guarantees LaunchExplosion fires at least
                            // one child and preloading reserves at least one instance.
                            if (pInfo.btCount == 0)
                                pInfo.btCount = 1;
                            // A missing warning scale would size the warning marker to zero, so it
                            // defaults to 1.
                            if (pInfo.fWarningScale == 0)
                                pInfo.fWarningScale = 1f;

                            // Numbered attributes are read from suffix 1 upward until the first
                            // missing one, so a gap ends the list: suffixes 1, 2 and 4 give two
                            // entries.
                            byte btLoop = 1;
                            strFindAttribute = "폭발미사일" + btLoop;
                            if (pMissileTableElement.Attribute(strFindAttribute) != null)
                            {
                                // The list is created only when suffix 1 exists, so null means "no
                                // explosion children" and every reader checks for null first.
                                pInfo.lstExplosionMissile = new List<int>();

                                while (pMissileTableElement.Attribute(strFindAttribute) != null)
                                {
                                    pInfo.lstExplosionMissile.Add(int.Parse(pMissileTableElement.Attribute(strFindAttribute).Value));
                                    strFindAttribute = "폭발미사일" + (++btLoop);
                                }
                            }
                            // Explosion times use the same numbering but form an independent list;
                            // its length can differ from the explosion missile list, which
                            // CalcInitPos accounts for when it sizes the launch flags.
                            btLoop = 1;
                            strFindAttribute = "폭발시간" + btLoop;
                            if (pMissileTableElement.Attribute(strFindAttribute) != null)
                            {
                                pInfo.lstExplosionTime = new List<float>();
                                while (pMissileTableElement.Attribute(strFindAttribute) != null)
                                {
                                    pInfo.lstExplosionTime.Add(float.Parse(pMissileTableElement.Attribute(strFindAttribute).Value, CultureInfo.InvariantCulture));
                                    strFindAttribute = "폭발시간" + (++btLoop);
                                }
                            }
                            // Special values feed SpecialAtrribute (pull value and power) and
                            // SummonWaveMonster (monster skill indices).
                            btLoop = 1;
                            strFindAttribute = "특수수치" + btLoop;
                            if (pMissileTableElement.Attribute(strFindAttribute) != null)
                            {
                                pInfo.lstSpecialValue = new List<float>();
                                while (pMissileTableElement.Attribute(strFindAttribute) != null)
                                {
                                    pInfo.lstSpecialValue.Add(float.Parse(pMissileTableElement.Attribute(strFindAttribute).Value, CultureInfo.InvariantCulture));
                                    strFindAttribute = "특수수치" + (++btLoop);
                                }
                            }

                            // The first row with a given index wins; later duplicates are only
                            // logged and dropped.
                            if (!m_dicMissileInfo.ContainsKey(pInfo.iIndex))
                                m_dicMissileInfo.Add(pInfo.iIndex, pInfo);
                            else
                                CDefine.DebugLog("미사일 중복키:" + pInfo.iIndex);
                        }
                    }
                    break;
            }
        }

        //초기화
        Xmldoc.RemoveAll();
        // Clears only the local parameter; the caller's reference is unaffected.
        Xmldoc = null;
    }

    //프리로딩시 미리 생성할 카운트 계산
    private void AddPreMissileCount(ref Dictionary<string, int> dicTotalModelCount, string strModelFile, int iCount)
    {
        // Empty names come from missing records or unused columns and are not counted.
        if (string.IsNullOrEmpty(strModelFile))
            return;

        // The stored count is the largest ever requested, not a sum: calls with 3, then 5, then 2
        // leave 5, because the pool must cover the biggest single launch.
        if (!dicTotalModelCount.ContainsKey(strModelFile))
            dicTotalModelCount.Add(strModelFile, iCount == 0 ? 1 : iCount);
        else if (dicTotalModelCount[strModelFile] < iCount)
            dicTotalModelCount[strModelFile] = iCount;
    }
    /// <summary>
    /// Same max-not-sum rule as AddPreMissileCount, applied to sound names.
    /// </summary>
    private void AddPreSoundCount(ref Dictionary<string, int> dicTotalSoundCount, string strSoundFile, int iCount)
    {
        if (string.IsNullOrEmpty(strSoundFile))
            return;

        if (!dicTotalSoundCount.ContainsKey(strSoundFile))
            dicTotalSoundCount.Add(strSoundFile, iCount == 0 ? 1 : iCount);
        else if (dicTotalSoundCount[strSoundFile] < iCount)
            dicTotalSoundCount[strSoundFile] = iCount;
    }

    /// <summary>
    /// Fills both dictionaries with the highest instance count each model and sound needs, covering
    /// team 0 of every user with its characters' missiles and active skills, and every listed
    /// monster card with its skill sets.
    /// </summary>
    public void CalcCountPreMissile(ref Dictionary<string, int> dicTotalModelCount, ref Dictionary<string, int> dicTotalSoundCount, List<int> lstMonster)
    {
        // Data controls come from the client singleton rather than from sibling managers.
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);
        CUserControl pUserControl = (CUserControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_USER_CONTROL);
        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);

        //유저 유닛정보
        foreach (var userKey in pUserControl.dicUser.Keys)
        {
            // Null user entries are skipped rather than aborting the scan.
            CUser pUser = pUserControl.dicUser[userKey];
            if (pUser == null)
                continue;

            // Only team 0 of each user is considered.
            cTeamInfo pTeamInfo = pUser.pUserInfo.GetTeam(0);
            foreach (var Key in pTeamInfo.dicTeamCharacter.Keys)
            {
                // Each character contributes two missile records; an unknown index yields an empty
                // record whose blank names the helpers ignore.
                stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(pTeamInfo.dicTeamCharacter[Key].iCharacterIndex);

                stMissileInfo sMissileInfo = GetMissileInfo(sCharacterInfo.iMissileIndex);
                // Model count uses the record's btCount because that many copies of the model fly
                // at once; explosion effect and sounds need one each.
                AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strModelFile, sMissileInfo.btCount);
                AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strExplosionFile, 1);
                AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strLaunchSound, 1);
                AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strExplosionSound, 1);

                sMissileInfo = GetMissileInfo(sCharacterInfo.iMissileIndex2);
                AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strModelFile, sMissileInfo.btCount);
                AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strExplosionFile, 1);
                AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strLaunchSound, 1);
                AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strExplosionSound, 1);

                // Motion sounds are looked up by character index, and each value in dicMotion is a
                // sound name.
                stSoundTable sSoundTable = pSoundControl.GetSoundTable(sCharacterInfo.iIndex);
                if (sSoundTable.dicMotion != null)
                {
                    foreach (var Motion in sSoundTable.dicMotion.Keys)
                    {
                        AddPreSoundCount(ref dicTotalSoundCount, sSoundTable.dicMotion[Motion], 1);
                    }
                }

                // The live character object is needed for its skill list; without it the skills of
                // this team member are skipped and the scan moves on.
                CCharacter pCharacter = pUser.pUserInfo.GetCharacter(sCharacterInfo.iIndex, CCharacter.E_CHARACTER_TYPE.SOLO_CHARACTER);
                if (pCharacter == null)
                    continue;
                for (int i = 0; i < pCharacter.lstSkillInfo.Count; ++i)
                {
                    // Passive skills launch nothing, so they reserve no visuals.
                    if (pCharacter.lstSkillInfo[i].eActive == CCharacter.cSkillInfo.e_Active.passive)
                        continue;

                    stSkillInfo sSkillInfo = pSkillControl.GetSkillInfo(pCharacter.lstSkillInfo[i].iIndex);
                    // A skill with no table entry or no level data contributes nothing.
                    if (sSkillInfo.iIndex == 0 || sSkillInfo.lstLevel.Count == 0)
                        continue;

                    AddPreMissileCount(ref dicTotalModelCount, sSkillInfo.strStartEffect, 1);
                    AddPreMissileCount(ref dicTotalModelCount, sSkillInfo.strArrowEffect, 1);
                    AddPreSoundCount(ref dicTotalSoundCount, sSkillInfo.strStartSound, 1);

                    // Effects and missiles come from the character's own skill level, so the
                    // counts follow that level's data.
                    stSkillLevel sSkillLevel = pCharacter.GetSkillLevel(sSkillInfo.iIndex);
                    AddPreMissileCount(ref dicTotalModelCount, sSkillLevel.strEffect1, 1);
                    AddPreMissileCount(ref dicTotalModelCount, sSkillLevel.strEffect2, 1);
                    AddPreSoundCount(ref dicTotalSoundCount, sSkillLevel.strSound1, 1);

                    sMissileInfo = GetMissileInfo(sSkillLevel.iMissileIndex);
                    AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strModelFile, sMissileInfo.btCount);
                    AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strExplosionFile, 1);
                    AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strLaunchSound, 1);
                    AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strExplosionSound, 1);

                    sMissileInfo = GetMissileInfo(sSkillLevel.iMissileIndex2);
                    AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strModelFile, sMissileInfo.btCount);
                    AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strExplosionFile, 1);
                    AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strLaunchSound, 1);
                    AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strExplosionSound, 1);

                    // The after-missile of a skill level is counted with the same four entries as
                    // its other missiles.
                    sMissileInfo = GetMissileInfo(sSkillLevel.iAfterMissile);
                    AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strModelFile, sMissileInfo.btCount);
                    AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strExplosionFile, 1);
                    AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strLaunchSound, 1);
                    AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strExplosionSound, 1);
                }
            }
        }

        //몬스터
        for (int i = 0; i < lstMonster.Count; ++i)
        {
            // Monster entries are card indices; a card that is not found comes back with index 0
            // and is skipped.
            stCardInfo sCardInfo = pCardControl.GetCardInfo(lstMonster[i]);
            if (sCardInfo.iIndex == 0)
                continue;

            // Monster motion sounds are keyed by the card's animation number, not by its card
            // index.
            stSoundTable sSoundTable = pSoundControl.GetSoundTable(sCardInfo.iAniNo);
            if (sSoundTable.dicMotion != null)
            {
                foreach (var Motion in sSoundTable.dicMotion.Keys)
                {
                    AddPreSoundCount(ref dicTotalSoundCount, sSoundTable.dicMotion[Motion], 1);
                }
            }

            stMissileInfo sMissileInfo = GetMissileInfo(sCardInfo.iMissileIndex);
            AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strModelFile, sMissileInfo.btCount);
            AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strExplosionFile, 1);

            // Each missile with a shadow gets its own shadow visual in CreateMissile, so the
            // shadow prefab is reserved btCount times.
            if (sMissileInfo.fShadowScale > 0f)
                AddPreMissileCount(ref dicTotalModelCount, "Prefabs/FX/FX_blackshadow", sMissileInfo.btCount);

            AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strLaunchSound, 1);
            AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strExplosionSound, 1);

            // Skill set slots are read from 0 upward and the scan stops at the first slot with
            // index 0, with at most 99 slots read.
            for (int iLoop = 0; iLoop < 99; ++iLoop)
            {
                stMonsterSkillSet sMonsterSkillSet = pCardControl.GetMonsterSkillSet(sCardInfo.iSkillSet, iLoop);
                if (sMonsterSkillSet.iIndex == 0)
                    break;

                // Active, HP, hitted, create-use, hit-use and die-use skills each go through
                // CalcCountPreMonsterSkill, which ignores unknown skill indices.
                if (sMonsterSkillSet.lstActive != null)
                {
                    for (int k = 0; k < sMonsterSkillSet.lstActive.Count; ++k)
                    {
                        if (sMonsterSkillSet.lstActive[k].lstSkill == null)
                            continue;

                        for (int j = 0; j < sMonsterSkillSet.lstActive[k].lstSkill.Count; ++j)
                        {
                            CalcCountPreMonsterSkill(ref dicTotalModelCount, ref dicTotalSoundCount, sMonsterSkillSet.lstActive[k].lstSkill[j]);
                        }
                    }
                }

                if (sMonsterSkillSet.lstHPSkill != null)
                {
                    for (int j = 0; j < sMonsterSkillSet.lstHPSkill.Count; ++j)
                    {
                        CalcCountPreMonsterSkill(ref dicTotalModelCount, ref dicTotalSoundCount, sMonsterSkillSet.lstHPSkill[j].iSkill);
                    }
                }

                if (sMonsterSkillSet.sHittedSkill != null)
                {
                    for (int k = 0; k < sMonsterSkillSet.sHittedSkill.Length; ++k)
                    {
                        CalcCountPreMonsterSkill(ref dicTotalModelCount, ref dicTotalSoundCount, sMonsterSkillSet.sHittedSkill[k].iAttackUseSkill);
                    }
                }

                if (sMonsterSkillSet.lstCreateUseSkill != null)
                {
                    for (int j = 0; j < sMonsterSkillSet.lstCreateUseSkill.Count; ++j)
                    {
                        CalcCountPreMonsterSkill(ref dicTotalModelCount, ref dicTotalSoundCount, sMonsterSkillSet.lstCreateUseSkill[j]);
                    }
                }
                CalcCountPreMonsterSkill(ref dicTotalModelCount, ref dicTotalSoundCount, sMonsterSkillSet.iHitUseSkill);
                CalcCountPreMonsterSkill(ref dicTotalModelCount, ref dicTotalSoundCount, sMonsterSkillSet.iDieUseSkill);
            }//skillset
        }
    }
    /// <summary>
    /// Counts missiles for one monster skill and for its direct child skill; only skills of the
    /// throwStone type contribute, and deeper children are not followed.
    /// </summary>
    private void CalcCountPreMonsterSkill(ref Dictionary<string, int> dicTotalModelCount, ref Dictionary<string, int> dicTotalSoundCount, int iSkillIndex)
    {
        CCardControl pCardControl = (CCardControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CARD_CONTROL);

        stMonsterSkill sMonsterSkill = pCardControl.GetMonsterSkill(iSkillIndex);
        // A missing skill ends the method here, so its child is not checked either.
        if(sMonsterSkill.iIndex == 0)
            return;

        stMissileInfo sMissileInfo;
        if (sMonsterSkill.eType == stMonsterSkill.e_Type.throwStone)
        {
            if (sMonsterSkill.lstMissileIndex != null)
            {
                for (int j = 0; j < sMonsterSkill.lstMissileIndex.Count; ++j)
                {
                    sMissileInfo = GetMissileInfo(sMonsterSkill.lstMissileIndex[j]);
                    AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strModelFile, sMissileInfo.btCount);
                    AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strExplosionFile, 1);

                    if (sMissileInfo.fShadowScale > 0f)
                        AddPreMissileCount(ref dicTotalModelCount, "Prefabs/FX/FX_blackshadow", sMissileInfo.btCount);

                    AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strLaunchSound, 1);
                    AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strExplosionSound, 1);
                }
            }
        }

        // The child is checked even when the parent skill is not a throwStone skill.
        sMonsterSkill = pCardControl.GetMonsterSkill(sMonsterSkill.iChild);
        if (sMonsterSkill.iIndex == 0)
            return;

        if (sMonsterSkill.eType == stMonsterSkill.e_Type.throwStone)
        {
            if (sMonsterSkill.lstMissileIndex != null)
            {
                for (int j = 0; j < sMonsterSkill.lstMissileIndex.Count; ++j)
                {
                    sMissileInfo = GetMissileInfo(sMonsterSkill.lstMissileIndex[j]);
                    AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strModelFile, sMissileInfo.btCount);
                    AddPreMissileCount(ref dicTotalModelCount, sMissileInfo.strExplosionFile, 1);

                    if (sMissileInfo.fShadowScale > 0f)
                        AddPreMissileCount(ref dicTotalModelCount, "Prefabs/FX/FX_blackshadow", sMissileInfo.btCount);

                    AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strLaunchSound, 1);
                    AddPreSoundCount(ref dicTotalSoundCount, sMissileInfo.strExplosionSound, 1);
                }
            }
        }
    }

    /// <summary>
    /// For each model, PreLoadVisual is called as many times as the stored count, so {"X": 3}
    /// preloads three instances under m_goModelMissile; the sound counts are not used here.
    /// </summary>
    public void LoadPreMissile(Dictionary<string, int> dicTotalModelCount)
    {
        CVisualManager pManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);

        foreach (var targetKey in dicTotalModelCount.Keys)
        {
            for (int i = 0; i < dicTotalModelCount[targetKey]; ++i)
                pManager.PreLoadVisual(targetKey, m_goModelMissile, false, false);
        }
    }
    /// <summary>
    /// Unknown indices return a default record with iIndex 0, which callers test to mean "no such
    /// missile".
    /// </summary>
    public stMissileInfo GetMissileInfo(int iIndex)
    {
        if (m_dicMissileInfo.ContainsKey(iIndex))
            return m_dicMissileInfo[iIndex];
        return new stMissileInfo();
    }

    //몬스터 상대적인 포지션
    public Vector3 CalcRelativeLocation(Vector3 v3PlayerPosition, float fRotation, Vector3 v3RelativePosition)
    {
        // Rotates the offset's XZ part about the player by the negated yaw and adds y unchanged.
        // Player at origin, yaw 90, offset (1,0,0): angle = -π/2 + atan2(0,1) = -π/2, giving
        // (0,0,-1), matching Unity's clockwise yaw.
        float fAngle = -(fRotation * Mathf.PI / 180f);
        Vector2 v2Distance = new Vector2(v3RelativePosition.x, v3RelativePosition.z);
        fAngle += Mathf.Atan2(v2Distance.y, v2Distance.x);
        Vector3 v3TargetPosition = v3PlayerPosition;
        v3TargetPosition.x += Mathf.Cos(fAngle) * v2Distance.magnitude;
        v3TargetPosition.y += v3RelativePosition.y;
        v3TargetPosition.z += Mathf.Sin(fAngle) * v2Distance.magnitude;

        return v3TargetPosition;
    }

    /// <summary>
    /// Per-frame driver; manager references are fetched again on every call.
    /// </summary>
    public override void Update()
    {
        COptionControl pOptionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        CVisualManager pManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);
        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        CAIManager pAIManager = (CAIManager)Manager(CManager.EManagerID.MI_AI_MANAGER);
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);

        CMissile pMissile = null;
        // Entries are removed in place with RemoveAt and the index stepped back, so the entry that
        // slides into the freed slot is not skipped.
        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            pMissile = m_lstMissile[iLoop];
            // Null slots are dropped here, which is the only place the list is compacted of them.
            if (pMissile == null)
            {
                m_lstMissile.RemoveAt(iLoop);
                --iLoop;
                continue;
            }

            // Missiles flagged by RemoveMissile, DestroyMissileAtRange or the start-delay helpers
            // are released here; explosion children are not launched on this path, the flagging
            // caller decides that.
            if (pMissile.bRemove == true)
            {
                if (pMissile.pDangerMark != null)
                    pManager.SetUseVisual(pMissile.pDangerMark.sVisualIndex, false);
                if (pMissile.pObjectShadowVisual != null)
                    pManager.SetUseVisual(pMissile.pObjectShadowVisual.sVisualIndex, false);

                //경고중이면 경고 끈다
                WarningOff(pMissile);

                pManager.RestoreShader(pMissile.sVisualIndex);      //셰이더 원상복구
                pManager.SetUseVisual(pMissile.sVisualIndex, false);
                m_lstMissile.RemoveAt(iLoop);
                --iLoop;
                continue;
            }
            // A paused missile is frozen entirely; ThePause shifts its time fields so it resumes
            // on schedule.
            if (pMissile.bThePause == true)
                continue;

            //경고시간 체크
            if (pMissile.bWaring == true && pMissile.fWarningTime < Time.time)
            {
                // The flag is cleared first so the warning trigger below is created only once per
                // missile.
                pMissile.bWaring = false;

                // A default warning prefab is used unless the record names its own.
                string imageName = "Prefabs/FX/Fx_warning";
                if (string.IsNullOrEmpty(pMissile.sMissileInfo.strWarningFile) == false)
                    imageName = pMissile.sMissileInfo.strWarningFile;

                //미사일 최초 타겟지점 계산
                if (pMissile.sMissileInfo.btFirstDelayPos == 1 && pMissile.bCalcFirstDelayPos == false)
                {
                    // With btFirstDelayPos 1 the end point is recomputed once, at warning time,
                    // from the unit it follows; the same block at launch runs only if this one did
                    // not.
                    Vector3 v3TargetPosition = pMissile.v3Target;

                    //타겟유닛에 따라간다
                    CUnit pTargetUnit = pAIManager.CalcFollowTargetIndex(pMissile.pUnit, false);
                    if (pTargetUnit != null)
                        v3TargetPosition = pTargetUnit.pMove.vPosition;

                    // CalcInitPos is rerun with the current target position; bCalcFirstDelayPos
                    // keeps it from running a third time.
                    CalcInitPos(pMissile, v3TargetPosition);
                    pMissile.bCalcFirstDelayPos = true;
                }

                // The end point is snapped to the NavMesh height found within 100 units, so the
                // warning marker sits on the ground.
                CDefine.v3Temp = pMissile.v3EndPos;
                if (UnityEngine.AI.NavMesh.SamplePosition(CDefine.v3Temp, out CDefine.pNavMeshHit, 100f, -1))
                    CDefine.v3Temp.y = CDefine.pNavMeshHit.position.y;

                // Trajectory and straight_down missiles keep their warning through the whole
                // flight: duration 1.5 and warning 2 give an exit time of 1.5 + 2 + 0.1 = 3.6.
                if (pMissile.sMissileInfo.eType == stMissileInfo.e_Type.trajectory
                    || pMissile.sMissileInfo.eType == stMissileInfo.e_Type.straight_down)
                {
                    float exitTime = pMissile.fDurationTime + pMissile.sMissileInfo.fWarningTime + 0.1f;
                    pTriggerManager.CreateTrigger(new CTriggerWarningTime(pMissile.pUnit.iIndex, pMissile.iIndex, pMissile.fWarningTime
                        , exitTime, imageName, CDefine.v3Temp, pMissile.sMissileInfo.fWarningScale, exitTime, false, true));
                }
                else
                {
                    // Other types show the warning only for its own duration plus 0.1.
                    float exitTime = pMissile.sMissileInfo.fWarningTime + 0.1f;
                    pTriggerManager.CreateTrigger(new CTriggerWarningTime(pMissile.pUnit.iIndex, pMissile.iIndex, pMissile.fWarningTime
                            , exitTime, imageName, CDefine.v3Temp, pMissile.sMissileInfo.fWarningScale, exitTime, false, true));
                }
            }

            // fStartTime already includes the warning time added in CreateMissile, so launch
            // happens after the warning ends.
            if (pMissile.fStartTime < Time.time)
            {
                // bLaunchSound doubles as the "already launched" flag, so this setup block runs
                // once per missile.
                if (pMissile.bLaunchSound == false)
                {
                    // The visual is enabled only now; CreateMissile left it disabled while the
                    // missile waited.
                    pMissile.pVisual.Enable(true, true);
                    pManager.SetParticleScale(pMissile.sVisualIndex, pMissile.sMissileInfo.fModelSize);

                    // Low graphics settings trim the particle effect for this visual.
                    if (pOptionControl.eGraphic == COptionControl.E_GRAPHIC.GRAPHIC_LOW)
                        pManager.SetLowGraphicParticle(pMissile.sVisualIndex);

                    // Trajectory missiles start without collision and get it back halfway through
                    // the flight, as handled below.
                    if (pMissile.sMissileInfo.eType == stMissileInfo.e_Type.trajectory)
                        pMissile.EnableAllCollision(false);
                    else
                        pMissile.EnableAllCollision(true);

                    if (pMissile.pObjectShadowVisual != null)
                        pMissile.pObjectShadowVisual.Enable(true, true);
                    
                    // Tentacle and trap models are recognised by object name; the idle clip is
                    // queued once for each started fifth of a second of flight, so a duration of 2
                    // queues 10 clips.
                    if (pMissile.pVisual.pGameObject.name.Contains("FX_Tentacle_02") || pMissile.pVisual.pGameObject.name.Contains("FX_Tentacle_03") || pMissile.pVisual.pGameObject.name.Contains("FX_Tentacle_04"))
                    {
                        pManager.AnimationPlay(pMissile.pVisual.sVisualIndex, "Tentacle_up02");
                        for (int i = 0; i < pMissile.fDurationTime * 5.0f; ++i)
                        {
                            pManager.AnimationPlayQueued(pMissile.pVisual.sVisualIndex, "Tentacle_idle02");
                        }
                    }
                    else if (pMissile.pVisual.pGameObject.name.Contains("FX_Tentacle"))
                    {
                        pManager.AnimationPlay(pMissile.pVisual.sVisualIndex, "Tentacle_up");
                        for (int i = 0; i < pMissile.fDurationTime * 5.0f; ++i)
                        {
                            pManager.AnimationPlayQueued(pMissile.pVisual.sVisualIndex, "Tentacle_idle");
                        }
                    }
                    else if (pMissile.pVisual.pGameObject.name.Contains("missile_trap"))
                    {
                        pManager.AnimationPlay(pMissile.pVisual.sVisualIndex, "up");
                        for (int i = 0; i < pMissile.fDurationTime * 5.0f; ++i)
                        {
                            pManager.AnimationPlayQueued(pMissile.pVisual.sVisualIndex, "mid");
                        }
                    }

                    //발사소리
                    pSoundManager.Play(pMissile.strLaunchSound);
                    // Set right after the sound so the launch block does not repeat next frame.
                    pMissile.bLaunchSound = true;

                    //미사일 최초 타겟지점 계산
                    if (pMissile.sMissileInfo.btFirstDelayPos == 1 && pMissile.bCalcFirstDelayPos == false)
                    {
                        Vector3 v3TargetPosition = pMissile.v3Target;

                        //타겟유닛에 따라간다
                        CUnit pTargetUnit = pAIManager.CalcFollowTargetIndex(pMissile.pUnit, false);
                        if (pTargetUnit != null)
                            v3TargetPosition = pTargetUnit.pMove.vPosition;

                        CalcInitPos(pMissile, v3TargetPosition);
                        pMissile.bCalcFirstDelayPos = true;
                    }

                    // A relative offset recomputes flight time from the rotated offset point;
                    // height is then taken from the NavMesh within 100 units plus the offset's y.
                    if (pMissile.v3RelativePosition != Vector3.zero && pMissile.sMissileInfo.strStartBipPosition != "local_position" && pMissile.sMissileInfo.strStartBipPosition != "world_position")
                    {
                        if(pMissile.bParentMissile == true)
                        {
                            pMissile.CalcTime(CalcRelativeLocation(pMissile.pMove.vPosition, pMissile.pMove.vRotation.y, pMissile.v3RelativePosition));
                            pMissile.pMove.vPosition.y = pMissile.v3RelativePosition.y;
                            if (UnityEngine.AI.NavMesh.SamplePosition(pMissile.pMove.vPosition, out CDefine.pNavMeshHit, 100f, -1))
                                pMissile.pMove.vPosition.y = CDefine.pNavMeshHit.position.y + pMissile.v3RelativePosition.y;
                        }
                        else
                        {
                            pMissile.CalcTime(CalcRelativeLocation(pMissile.pMove.vPosition, pMissile.pMove.vRotation.y, pMissile.v3RelativePosition));
                            pMissile.pMove.vPosition.y = pMissile.v3RelativePosition.y;
                            if (UnityEngine.AI.NavMesh.SamplePosition(pMissile.pMove.vPosition, out CDefine.pNavMeshHit, 100f, -1))
                                pMissile.pMove.vPosition.y = CDefine.pNavMeshHit.position.y + pMissile.v3RelativePosition.y;
                        }
                    }
                    else if (pMissile.v3AbsolutePosition != Vector3.zero && pMissile.sMissileInfo.strStartBipPosition != "local_position" && pMissile.sMissileInfo.strStartBipPosition != "world_position")
                    {
                        // For user-owned missiles other than arrowShower and straight_down, the
                        // absolute start height is capped at 0.7 before the flight time is
                        // computed.
                        bool bNoEnemy = pMissile.sMissileInfo.eType != stMissileInfo.e_Type.arrowShower && pMissile.sMissileInfo.eType != stMissileInfo.e_Type.straight_down ? true : false;
                        if (pMissile.pUnit.eUnitType == CUnit.e_UnitType.user && bNoEnemy)
                        {
                            if (pMissile.v3AbsolutePosition.y > 0.7f)
                            {
                                Vector3 v = pMissile.v3AbsolutePosition;
                                v.y = 0.7f;
                                pMissile.v3AbsolutePosition = v;
                            }
                        }
                        pMissile.CalcTime(pMissile.v3AbsolutePosition);
                    }


                    // A force field set to fire at start triggers its special effect once, at
                    // launch.
                    if (pMissile.sMissileInfo.eSpecialType == stMissileInfo.e_SpecialType.forceField)
                    {
                        if (pMissile.sMissileInfo.eSpecialInvoke == stMissileInfo.e_SpecialInvoke.foceField_start)
                        {
                            SpecialAtrribute(pMissile.iIndex);
                        }
                    }
                }

                // bLaunchEnable makes the halfway switch happen once; with start 10 and duration
                // 2, collision comes on at 11.
                if (!pMissile.bLaunchEnable)
                {
                    //궤적 같은 경우는 미사일이 봉긋 올라오기전에 충돌박스가 생성되어 중도에 몬스터와 강제 충돌되어 터지는 현상이 발생
                    //궤적 미사일의 경우는 미사일의 절반 지나기 전을 매직넘버?로 주어 충돌 박스를 적용하여 문제점을 해소.
                    if (pMissile.sMissileInfo.eType == stMissileInfo.e_Type.trajectory && (pMissile.fStartTime + (pMissile.fDurationTime *0.5f)) <= Time.time)
                    { 
                        pMissile.EnableAllCollision(true);
                        pMissile.bLaunchEnable = true;
                    }
                }

                //경과시간 계산
                pMissile.fScaledTime = pMissile.fDurationTime <= 0f ? 0f : (Time.time - pMissile.fStartTime) / pMissile.fDurationTime;
                
                //유도탄, 레이저, 이동시간 체크
                if( pMissile.sMissileInfo.eType == stMissileInfo.e_Type.turnguided
                    || pMissile.sMissileInfo.eType == stMissileInfo.e_Type.laser 
                    || Time.time < pMissile.fMoveEndTime)   //이동시간 체크
                {
                    // Past fMoveEndTime the movement update stops, except for turnguided and laser
                    // missiles, while ground, rotation and colour updates continue until removal.
                    pMissile.Update();
                }

                //지면 높이 계산
                pMissile.UpdateGround();

                //회전값 계산
                pMissile.UpdateRotation();

                //컬러값 계산
                pMissile.UpdateColor();

                //공격간격값 체크
                if (pMissile.sMissileInfo.fHitTime != 0)
                {
                    // Collision is re-enabled every fHitTime seconds, with the missile's own
                    // fHitTime holding the last re-enable time: interval 0.5 and last 3.0
                    // re-enable just after 3.5.
                    if (pMissile.sMissileInfo.fHitTime < Time.time - pMissile.fHitTime)
                    {
                        pMissile.fHitTime = Time.time;

                        pMissile.EnableAllCollision(true);
                    }
                }

                //지속 포스필드
                if (pMissile.sMissileInfo.eSpecialType == stMissileInfo.e_SpecialType.forceField)
                {
                    if (pMissile.sMissileInfo.eSpecialInvoke == stMissileInfo.e_SpecialInvoke.foceField_duration)
                    {
                        // Frame time accumulates until it passes fSpecialInterval, then the
                        // special effect fires and the counter restarts at 0, dropping any
                        // overshoot.
                        pMissile.fUpdateTime += Time.deltaTime;
                        if (pMissile.sMissileInfo.fSpecialInterval < pMissile.fUpdateTime)
                        {
                            pMissile.fUpdateTime = 0;
                            SpecialAtrribute(pMissile.iIndex);
                        }
                    }
                }

                //소환사 미사일
                if (pMissile.fStartTime + pMissile.fDurationTime <= Time.time)
                {
                    // At the end of the flight both parabolic summon kinds are tried;
                    // SummonWaveMonster acts only for the kind in the record and only once per
                    // missile.
                    SummonWaveMonster(pMissile, stMissileInfo.e_SpecialInvoke.summonWave_parabolicGround);
                    SummonWaveMonster(pMissile, stMissileInfo.e_SpecialInvoke.summonWave_parabolicGroundAndHit);
                }

                //미사일 파괴체크
                bool bRemove = false;

                //bounding 여부체크
                if (pMissile.bBounding == false && pMissile.fEndTime < Time.time)
                    bRemove = true;

                // Missiles destroyed on ground contact are removed once their height reaches 0.7
                // or less, unless they are bounding.
                if (pMissile.bBounding == false)
                {
                    // Only the ground destroy type uses the fixed 0.7 height; the ground_creash
                    // and impossible types below compare against the NavMesh.
                    if (pMissile.sMissileInfo.eDestroy == stMissileInfo.e_Destroy.ground)
                    {
                        if (pMissile.pMove.vPosition.y <= 0.7f)
                            bRemove = true;
                    }
                }

                //지면에 닿는 종류는 바운스를 제외하곤
                if (pMissile.sMissileInfo.eType == stMissileInfo.e_Type.trajectory || pMissile.sMissileInfo.eType == stMissileInfo.e_Type.straight_down)
                {
                    //땅2Ball이 아닌경우
                    if (pMissile.sMissileInfo.eDestroy == stMissileInfo.e_Destroy.ground_creash || pMissile.sMissileInfo.eDestroy == stMissileInfo.e_Destroy.impossible)
                    {
                        // For these types the missile is snapped to the NavMesh height once it
                        // reaches or passes it, plays its explosion effect and sound, and tries
                        // the parabolic summons.
                        if (UnityEngine.AI.NavMesh.SamplePosition(pMissile.pMove.vPosition, out CDefine.pNavMeshHit, 100f, -1))
                        {
                            CDefine.v3Temp = CDefine.pNavMeshHit.position;
                            if (pMissile.pMove.vPosition.y <= CDefine.v3Temp.y)
                            {
                                pMissile.pMove.vPosition = CDefine.v3Temp;
                                bRemove = true;
                                pUIManager.AddDamageFX(pMissile.sMissileInfo.strExplosionFile, pMissile.pMove.vPosition, pMissile.sMissileInfo.fExplosionScale, pMissile.sMissileInfo.fExplosionTime, false, false);
                                pSoundManager.Play(pMissile.sMissileInfo.strExplosionSound);

                                SummonWaveMonster(pMissile, stMissileInfo.e_SpecialInvoke.summonWave_parabolicGround);
                                SummonWaveMonster(pMissile, stMissileInfo.e_SpecialInvoke.summonWave_parabolicGroundAndHit);
                            }
                        }
                    }
                }

                //폭발시간 체크
                if (pMissile.sMissileInfo.lstExplosionTime != null)
                {
                    // fMaxTime tracks the latest explosion time and fRemoveTime the one fired this
                    // frame; with times 0.5 and 2.0, the missile is removed in the frame the 2.0
                    // explosion fires.
                    float fMaxTime = 0f;
                    float fRemoveTime = float.MaxValue;

                    for (int i = 0; i < pMissile.sMissileInfo.lstExplosionTime.Count; ++i)
                    {
                        if (fMaxTime < pMissile.sMissileInfo.lstExplosionTime[i])
                            fMaxTime = pMissile.sMissileInfo.lstExplosionTime[i];

                        // A time of 0 still counts toward fMaxTime but never fires.
                        if (pMissile.sMissileInfo.lstExplosionTime[i] == 0)
                            continue;

                        // Times count from fStartTime, so a 0.5 entry fires in the first frame
                        // after start + 0.5.
                        if (pMissile.fStartTime + pMissile.sMissileInfo.lstExplosionTime[i] < Time.time && pMissile.lstLaunchExplosion != null)
                        {
                            if (pMissile.lstLaunchExplosion[i] == false)
                            {
                                // The flag is set before launching so the same entry never fires
                                // twice.
                                pMissile.lstLaunchExplosion[i] = true;
                                fRemoveTime = pMissile.sMissileInfo.lstExplosionTime[i];

                                // Launch flags can outnumber explosion missiles, so an explosion
                                // time without a matching missile only marks itself as fired.
                                if (i < pMissile.sMissileInfo.lstExplosionMissile.Count)
                                    LaunchExplosion(pMissile, pMissile.sMissileInfo.lstExplosionMissile[i]);
                            }
                        }
                    }
                    if (fMaxTime == fRemoveTime)
                        bRemove = true;
                }


                // Removal releases the same visuals as the flagged path and also launches every
                // explosion child that has not fired yet.
                if (bRemove)
                {
                    if (pMissile.pDangerMark != null)
                        pManager.SetUseVisual(pMissile.pDangerMark.sVisualIndex, false);
                    if (pMissile.pObjectShadowVisual != null)
                        pManager.SetUseVisual(pMissile.pObjectShadowVisual.sVisualIndex, false);

                    //경고중이면 경고 끈다
                    WarningOff(pMissile);

                    pManager.RestoreShader(pMissile.sVisualIndex);      //셰이더 원상복구
                    pManager.SetUseVisual(pMissile.sVisualIndex, false);
                    if (pMissile.sMissileInfo.lstExplosionMissile != null)
                    {
                        for (int i = 0; i < pMissile.sMissileInfo.lstExplosionMissile.Count; ++i)
                        {
                            if (pMissile.lstLaunchExplosion != null)
                            {
                                if (!pMissile.lstLaunchExplosion[i])
                                    LaunchExplosion(pMissile, pMissile.sMissileInfo.lstExplosionMissile[i]);
                            }
                        }
                    }
                    // Stepping the index back keeps the next missile from being skipped after
                    // RemoveAt.
                    m_lstMissile.RemoveAt(iLoop);
                    --iLoop;
                }
            }
        }

        // Positions are pushed to the visuals after all timing and movement updates of this frame.
        UpdateEventState();
    }


    //폭발 미사일 발사
    private void LaunchExplosion(CMissile pMissile, int iExplosionMissileIndex)
    {
        // An unknown child index does nothing.
        stMissileInfo sMissileInfo = GetMissileInfo(iExplosionMissileIndex);
        if (sMissileInfo.iIndex != 0)
        {
            CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

            // The default aim point is where the parent missile is right now.
            Vector3 v3Target = pMissile.pMove.vPosition;

            // For monster-owned parents, front children aim past the parent's current position and
            // other directions aim at the followed unit or, without one, the nearest enemy.
            if (pMissile.pUnit != null && pMissile.pUnit.eUnitType != CUnit.e_UnitType.user && pMissile.pUnit.pMonsterInfo != null)
            {
                //전방
                if (sMissileInfo.eDirection == stMissileInfo.e_Direction.front)
                {
                    Vector3 v3StartPosition = pMissile.v3StartPos;
                    // The aim point is placed fDistance away in the XZ plane, at the angle derived
                    // from CDefine.CalDegree between the parent's start and its current position.
                    CDefine.fTemp = 360 - CDefine.CalDegree(v3StartPosition.x, v3StartPosition.z, v3Target.x, v3Target.z);
                    CDefine.v3Temp = v3Target;
                    float fDistance = sMissileInfo.fDistance;
                    // A zero distance is raised to 1 so the point is not collapsed onto the
                    // parent's position.
                    if (fDistance == 0)
                        fDistance = 1f;	//최소한 1m
                    CDefine.v3Temp.x = -fDistance * Mathf.Cos(CDefine.fTemp * CDefine.fDegToRad) + v3Target.x;
                    CDefine.v3Temp.z = fDistance * Mathf.Sin(CDefine.fTemp * CDefine.fDegToRad) + v3Target.z;
                    v3Target = CDefine.v3Temp;
                }
                else
                {
                    //모든 플레이어
                    if (pMissile.pUnit.pMonsterInfo.iFollowTargetIndex != 0)
                    {
                        // A non-zero follow target on the monster info takes precedence over the
                        // nearest-enemy search.
                        CUnit pTarget = pUnitManager.GetUnit(pMissile.pUnit.pMonsterInfo.iFollowTargetIndex, false);
                        if (pTarget != null && pTarget.pUnitInfo != null)
                            v3Target = pTarget.pMove.vPosition;
                    }
                    //가까운 플레이어
                    else
                    {
                        CUnit pTarget = pUnitManager.SearchToNearestEnemy(pMissile.pUnit, false, true);
                        if (pTarget != null && pTarget.pUnitInfo != null)
                            v3Target = pTarget.pMove.vPosition;
                    }
                }
            }
            else
            {
                // For other parents a targetPosition child aims at the first unit hit by the
                // parent's collision processes, at that unit's hit position.
                if (sMissileInfo.eDirection == stMissileInfo.e_Direction.targetPosition)
                {
                    List<CCollisionProcess> pCollisionProcessList = pMissile.GetAllCollision();
                    for (int j = 0; j < pCollisionProcessList.Count; ++j)
                    {
                        int HitUnitIndex = pCollisionProcessList[j].GetHitUnit();
                        if (HitUnitIndex != 0)
                        {
                            CUnit pHitedUnit = pUnitManager.GetUnit(HitUnitIndex, false);
                            if (pHitedUnit != null)
                            {
                                v3Target = pHitedUnit.GetHitPos();
                                break;
                            }
                        }
                    }
                }
            }


            // btCount children are created with staggered start times: first delay 0.2, step 0.1,
            // count 3 start at now + 0.2, 0.3 and 0.4.
            for (byte iLoop = 0; iLoop < sMissileInfo.btCount; ++iLoop)
            {
                Vector3 v3Interval = sMissileInfo.CalcInterval(iLoop);
                // Passing the parent lets CalcInitPos start the child from the parent missile's
                // position.
                CreateMissile(pMissile.pUnit, pMissile, v3Target, sMissileInfo.iIndex, sMissileInfo.strLaunchSound, pMissile.iSkillIndex
                    , Time.time + sMissileInfo.fFirstDelayTime + (iLoop * sMissileInfo.fDiffDelayTime)
                    , sMissileInfo.strStartBipPosition, sMissileInfo.v3StartPosition, Vector3.zero, CUnit.e_UnitType.user, v3Interval);
            }
        }
    }

    /// <summary>
    /// Hands the record's special values to the map manager as monster skill indices, at most once
    /// per missile and only for summonWave missiles whose invoke kind matches.
    /// </summary>
    public void SummonWaveMonster(CMissile pMissile, stMissileInfo.e_SpecialInvoke eSpecialInvoke)
    {
        if (pMissile == null)
            return;

        // bSummonWaveMonster is set on the first summon, so later calls for the same missile
        // return here.
        if (pMissile.bSummonWaveMonster == true)
            return;
        if (pMissile.sMissileInfo.eSpecialType != stMissileInfo.e_SpecialType.summonWave)
            return;

        // The parabolic invoke kinds apply only to trajectory missiles.
        if (eSpecialInvoke == stMissileInfo.e_SpecialInvoke.summonWave_parabolicGround || eSpecialInvoke == stMissileInfo.e_SpecialInvoke.summonWave_parabolicGroundAndHit)
        {
            if (pMissile.sMissileInfo.eType != stMissileInfo.e_Type.trajectory)
                return;
        }

        // Update calls this with both parabolic kinds; only the one equal to the record's invoke
        // kind gets past this check.
        if (eSpecialInvoke == pMissile.sMissileInfo.eSpecialInvoke)
        {
            pMissile.bSummonWaveMonster = true;

            CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
            List<int> lstMonsterSkill = new List<int>();
            // Special values are stored as floats and truncated to int when used as skill indices.
            for(int i =0; i < pMissile.sMissileInfo.lstSpecialValue.Count; ++i)
                lstMonsterSkill.Add((int)pMissile.sMissileInfo.lstSpecialValue[i]);
            pMapManager.ImmediatelySummonWaveInvoke(lstMonsterSkill, pMissile.pUnit, pMissile.pMove.vPosition);
        }
    }

    //이벤트 상태처리
    private void UpdateEventState()
    {
        // Visual positions are pushed only in the playing, result and end-game states; init and
        // intro leave visuals where they are.
        switch (CSingleton<CState>.Instance.EventState)
        {
            case CState.E_EVENT_STATES.ESTATE_INIT:
                break;
            case CState.E_EVENT_STATES.ESTATE_INTRO:
                break;
            case CState.E_EVENT_STATES.ESTATE_PLAYING:
            case CState.E_EVENT_STATES.ESTATE_RESULT:
            case CState.E_EVENT_STATES.ESTATE_END_GAME:
                UpdatePosition();
                break;
        }
    }
    
    //시작지점 계산
    private void CalcInitPos(CMissile pMissile, Vector3 v3Target)
    {
        // A missile with Blow set keeps its current start, end and timing.
        if (pMissile.Blow == true)
            return;



        //유저
        CUnit pUnit = pMissile.pUnit;

        //연계된 미사일
        CMissile pParentMissile = pMissile.pParentMissile;

        //시작위치
        Vector3 v3StartPostion = new Vector3(pUnit.pMove.vPosition.x, pUnit.pMove.vPosition.y + 0.5f, pUnit.pMove.vPosition.z);

        //연계된 미사일이 있을 경우
        CMove pUnitMove = pUnit.pMove;
        // A chained missile starts from its parent's position, and selfPosition and targetPosition
        // measure from the parent's mover instead of the unit's.
        if (pParentMissile != null)
        {
            v3StartPostion = pParentMissile.pMove.vPosition;
            pUnitMove = pParentMissile.pMove;
        }

        //시작 포인트
        string strStartPosition = pMissile.strStartPosition;
        // Inputs are copied into locals; the record value does not change here.
        Vector3 v3RelativePositon = pMissile.v3RelativePosition;
        stMissileInfo sMissileInfo = pMissile.sMissileInfo;
        Vector3 v3Interval = pMissile.v3Interval;

        //시작 포인트 계산
        if (string.IsNullOrEmpty(strStartPosition) == false)
        {
            // local_position starts at the user unit plus the relative offset, whoever owns the
            // missile.
            if (strStartPosition == "local_position")
            {
                CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                v3StartPostion = pUnitManager.GetUserUnit().pMove.vPosition + v3RelativePositon;
            }
            else if (strStartPosition == "world_position")
            {
                // world_position starts at the fixed start position from the record.
                v3StartPostion = sMissileInfo.v3StartPosition;
            }
            else
            {
                // Any other name is a socket on the owner's visual; if the socket does not exist
                // the default start above is kept.
                if (pUnit.pVisual.dicBipSocket.ContainsKey(strStartPosition) == true)
                {
                    v3StartPostion = pUnit.pVisual.dicBipSocket[strStartPosition].position;
                    // Socket starts of user missiles other than arrowShower and straight_down are
                    // capped at a height of 0.7.
                    bool bNoEnemy = sMissileInfo.eType != stMissileInfo.e_Type.arrowShower && sMissileInfo.eType != stMissileInfo.e_Type.straight_down ? true : false;
                    if (pMissile.pUnit.eUnitType == CUnit.e_UnitType.user && bNoEnemy)
                    {
                        if (v3StartPostion.y > 0.7f)
                            v3StartPostion.y = 0.7f;
                    }
                }
            }
        }

        // Directions without a case here leave the end point at the world origin.
        Vector3 v3EndPoisiton = Vector3.zero;
        switch (sMissileInfo.eDirection)
        {
            case stMissileInfo.e_Direction.player:
            case stMissileInfo.e_Direction.front:
                v3EndPoisiton = v3Target;
                // A front missile without a parent flies along the owner's facing for the same 2D
                // distance the target is away, keeping the target's height.
                if (sMissileInfo.eDirection == stMissileInfo.e_Direction.front && pParentMissile == null)
                {
                    float fMissileScaleDis = CDefine.GetDistance2D(v3StartPostion, v3EndPoisiton);
                    if (pUnit != null)
                    {
                        v3EndPoisiton = v3StartPostion + pUnit.pVisual.pTransform.forward * fMissileScaleDis;
                        v3EndPoisiton.y = v3Target.y;
                    }
                }

                // A non-zero fDistance puts the end point at that fixed distance from the start,
                // along the angle derived from CDefine.CalDegree, whatever the target's range.
                if (sMissileInfo.fDistance != 0)
                {
                    CDefine.fTemp = 360 - CDefine.CalDegree(v3StartPostion.x, v3StartPostion.z, v3EndPoisiton.x, v3EndPoisiton.z);
                    CDefine.v3Temp = v3EndPoisiton;
                    CDefine.v3Temp.x = -sMissileInfo.fDistance * Mathf.Cos(CDefine.fTemp * CDefine.fDegToRad) + v3StartPostion.x;
                    CDefine.v3Temp.z = sMissileInfo.fDistance * Mathf.Sin(CDefine.fTemp * CDefine.fDegToRad) + v3StartPostion.z;
                    v3EndPoisiton = CDefine.v3Temp;
                }

                // The interval's x is added to the angle in degrees, and the record target's x is
                // added to the range, which spreads missiles of one volley around the aim line.
                if (v3Interval.x != 0 || sMissileInfo.v3Target != Vector3.zero)
                {
                    float fDist = Vector3.Distance(v3StartPostion, v3EndPoisiton);
                    CDefine.fTemp = 360 - CDefine.CalDegree(v3StartPostion.x, v3StartPostion.z, v3EndPoisiton.x, v3EndPoisiton.z) + v3Interval.x;
                    CDefine.v3Temp = v3EndPoisiton;
                    CDefine.v3Temp.x = -(fDist + sMissileInfo.v3Target.x) * Mathf.Cos(CDefine.fTemp * CDefine.fDegToRad) + v3StartPostion.x;
                    CDefine.v3Temp.z = (fDist + sMissileInfo.v3Target.x) * Mathf.Sin(CDefine.fTemp * CDefine.fDegToRad) + v3StartPostion.z;
                    v3EndPoisiton = CDefine.v3Temp;
                }

                // Straight, guided and laser missiles of non-user owners have their end point
                // moved a further 15 units along the same angle.
                float fDegreeValue = 360 - CDefine.CalDegree(v3StartPostion.x, v3StartPostion.z, v3EndPoisiton.x, v3EndPoisiton.z);
                float fRadianValue = fDegreeValue * CDefine.fDegToRad;
                if (sMissileInfo.eType == stMissileInfo.e_Type.straight
                    || sMissileInfo.eType == stMissileInfo.e_Type.guided
                    || sMissileInfo.eType == stMissileInfo.e_Type.laser)
                {
                    if (pUnit.eUnitType != CUnit.e_UnitType.user)
                    {
                        v3EndPoisiton.x = -15f * Mathf.Cos(fRadianValue) + v3EndPoisiton.x;
                        v3EndPoisiton.z = (15f * Mathf.Sin(fRadianValue)) + v3EndPoisiton.z;
                    }
                }
                break;
            case stMissileInfo.e_Direction.target:
                // For monsters a non-zero record target is used as an absolute end point instead
                // of the passed target.
                v3EndPoisiton = v3Target;

                if (pUnit.eUnitType != CUnit.e_UnitType.user && sMissileInfo.v3Target != Vector3.zero)
                    v3EndPoisiton = sMissileInfo.v3Target;

                // The interval turns the end point by v3Interval.x degrees about the start at
                // unchanged range.
                if (v3Interval.x != 0)
                {
                    float fDist = Vector3.Distance(v3StartPostion, v3EndPoisiton);
                    CDefine.fTemp = 360 - CDefine.CalDegree(v3StartPostion.x, v3StartPostion.z, v3EndPoisiton.x, v3EndPoisiton.z) + v3Interval.x;
                    CDefine.v3Temp = v3EndPoisiton;
                    CDefine.v3Temp.x = -fDist * Mathf.Cos(CDefine.fTemp * CDefine.fDegToRad) + v3StartPostion.x;
                    CDefine.v3Temp.z = fDist * Mathf.Sin(CDefine.fTemp * CDefine.fDegToRad) + v3StartPostion.z;
                    v3EndPoisiton = CDefine.v3Temp;
                }

                //타겟 방향을 보도록 수정
                if (pUnit.eUnitType != CUnit.e_UnitType.user)
                    pUnit.pMonsterInfo.v3AttackDirection = v3EndPoisiton;

                break;
            // selfPosition centres on the owner's mover; local and world starts keep their own
            // height while taking the mover's XZ.
            case stMissileInfo.e_Direction.selfPosition:
                if (strStartPosition == "local_position" || strStartPosition == "world_position")
                {
                    v3StartPostion.x = v3EndPoisiton.x = pUnitMove.vPosition.x;
                    v3StartPostion.z = v3EndPoisiton.z = pUnitMove.vPosition.z;
                    v3EndPoisiton.y = pUnitMove.vPosition.y;
                }
                else
                    v3StartPostion = v3EndPoisiton = pUnitMove.vPosition;
                // A record target offset places the end at radius v3Target.x from the mover,
                // lifted by v3Target.y, at an angle toward the target plus the interval.
                if (v3Interval.x != 0 || sMissileInfo.v3Target != Vector3.zero)
                {
                    CDefine.fTemp = 360 - CDefine.CalDegree(pUnitMove.vPosition.x, pUnitMove.vPosition.z, v3Target.x, v3Target.z) + v3Interval.x;
                    v3EndPoisiton.y += sMissileInfo.v3Target.y;
                    v3StartPostion.y += sMissileInfo.v3Target.y;
                    v3EndPoisiton.x = -sMissileInfo.v3Target.x * Mathf.Cos(CDefine.fTemp * CDefine.fDegToRad) + pUnitMove.vPosition.x;
                    v3EndPoisiton.z = sMissileInfo.v3Target.x * Mathf.Sin(CDefine.fTemp * CDefine.fDegToRad) + pUnitMove.vPosition.z;

                    // Straight, guided and laser types are moved to start directly above or below
                    // that end point.
                    if (sMissileInfo.eType == stMissileInfo.e_Type.straight ||
                        sMissileInfo.eType == stMissileInfo.e_Type.guided ||
                        sMissileInfo.eType == stMissileInfo.e_Type.laser)
                    {
                        v3StartPostion.x = v3EndPoisiton.x;
                        v3StartPostion.z = v3EndPoisiton.z;
                    }
                }
                break;
            // targetPosition does the same as selfPosition but centred on the passed target, with
            // the angle measured from the target toward the mover.
            case stMissileInfo.e_Direction.targetPosition:
                if (strStartPosition != "local_position" && strStartPosition != "world_position")
                {
                    v3StartPostion = v3EndPoisiton = v3Target;
                }
                else
                {
                    v3StartPostion.x = v3EndPoisiton.x = v3Target.x;
                    v3StartPostion.z = v3EndPoisiton.z = v3Target.z;
                    v3EndPoisiton.y = v3Target.y;
                }
                if (v3Interval.x != 0 || sMissileInfo.v3Target != Vector3.zero)
                {
                    CDefine.fTemp = 360 - CDefine.CalDegree(v3Target.x, v3Target.z, pUnitMove.vPosition.x, pUnitMove.vPosition.z) + v3Interval.x;
                    v3EndPoisiton.y += sMissileInfo.v3Target.y;
                    v3StartPostion.y += sMissileInfo.v3Target.y;
                    v3EndPoisiton.x = -sMissileInfo.v3Target.x * Mathf.Cos(CDefine.fTemp * CDefine.fDegToRad) + v3Target.x;
                    v3EndPoisiton.z = sMissileInfo.v3Target.x * Mathf.Sin(CDefine.fTemp * CDefine.fDegToRad) + v3Target.z;

                    if (sMissileInfo.eType == stMissileInfo.e_Type.straight ||
                        sMissileInfo.eType == stMissileInfo.e_Type.guided ||
                        sMissileInfo.eType == stMissileInfo.e_Type.laser)
                    {
                        v3StartPostion.x = v3EndPoisiton.x;
                        v3StartPostion.z = v3EndPoisiton.z;
                    }
                }
                break;
            // worldPosition keeps the computed start and flies to the passed target unchanged.
            case stMissileInfo.e_Direction.worldPosition:
                v3EndPoisiton = v3Target;
                break;
        }

        //월드좌표가 아닐시 y 시작점으로 끝 y 조정
        if (sMissileInfo.eType == stMissileInfo.e_Type.straight
            || sMissileInfo.eType == stMissileInfo.e_Type.guided
            || sMissileInfo.eType == stMissileInfo.e_Type.laser)
        {
            // Straight, guided and laser flights are kept level by copying the start height to the
            // end, unless the start is local or world.
            if (strStartPosition != "local_position" && strStartPosition != "world_position")
                v3EndPoisiton.y = v3StartPostion.y;
        }

        // Straight-line length between the final start and end; the duration below is derived from
        // it.
        pMissile.fDistance = Vector3.Distance(v3StartPostion, v3EndPoisiton);

        if (pMissile.sMissileInfo.fRandPos != 0)
        {
            // The random offset is drawn once and kept in v2RandPos, so repeated CalcInitPos calls
            // for the same missile reuse the same error.
            if (pMissile.v2RandPos == Vector2.zero)
            {
                // Each axis is drawn from -fRandPos to +fRandPos through the shared random table.
                float fRandValue = CSingleton<CRandomTable>.Instance.GetRandom(21, -pMissile.sMissileInfo.fRandPos, pMissile.sMissileInfo.fRandPos);
                float fRandValue2 = CSingleton<CRandomTable>.Instance.GetRandom(22, -pMissile.sMissileInfo.fRandPos, pMissile.sMissileInfo.fRandPos);
                CDefine.v2Temp.x = fRandValue;
                CDefine.v2Temp.y = fRandValue2;
                pMissile.v2RandPos = CDefine.v2Temp;
            }
            v3EndPoisiton.x += pMissile.v2RandPos.x;
            v3EndPoisiton.z += pMissile.v2RandPos.y;
            // For target, selfPosition and targetPosition the start shifts with the end, so the
            // whole path moves instead of tilting.
            if (sMissileInfo.eDirection == stMissileInfo.e_Direction.target ||
                sMissileInfo.eDirection == stMissileInfo.e_Direction.selfPosition ||
                sMissileInfo.eDirection == stMissileInfo.e_Direction.targetPosition)
            {
                v3StartPostion.x += pMissile.v2RandPos.x;
                v3StartPostion.z += pMissile.v2RandPos.y;
            }

            // Straight missiles keep the distance measured before the random shift; every other
            // type measures it again.
            if (sMissileInfo.eType != stMissileInfo.e_Type.straight)
            {
                pMissile.fDistance = Vector3.Distance(v3StartPostion, v3EndPoisiton);
            }
        }

        // nan check.
        CDefine.IsNanFloat(ref v3StartPostion.x);
        CDefine.IsNanFloat(ref v3StartPostion.y);
        CDefine.IsNanFloat(ref v3StartPostion.z);
        CDefine.IsNanFloat(ref v3EndPoisiton.x);
        CDefine.IsNanFloat(ref v3EndPoisiton.y);
        CDefine.IsNanFloat(ref v3EndPoisiton.z);

        //소요시간 계산
        if (pMissile.sMissileInfo.fSpeedS == 0 && pMissile.sMissileInfo.fSpeedMS == 0)
        {
            // With neither speed set the flight takes 1 second.
            pMissile.fDurationTime = 1f;
        }
        else if (pMissile.sMissileInfo.fSpeedS != 0)
        {
            // fSpeedS is a fixed flight time in seconds and takes precedence over the
            // metres-per-second speed.
            pMissile.fDurationTime = pMissile.sMissileInfo.fSpeedS;
        }
        else
        {
            // Metres per second: 12 metres at 6 gives a duration of 2.
            pMissile.fDurationTime = pMissile.fDistance / pMissile.sMissileInfo.fSpeedMS;
        }


        // fPower is the average speed, 12 / 2 = 6 in the example above.
        pMissile.fPower = pMissile.fDistance / pMissile.fDurationTime;

        // keep2x doubles the lifetime: start 10 and duration 2 give an end time of 14.
        pMissile.fEndTime = pMissile.fStartTime + pMissile.fDurationTime;


        //1:keep2x 2배유지
        if (pMissile.sMissileInfo.eKeepType == stMissileInfo.e_KeepType.keep2x)
            pMissile.fEndTime += pMissile.fDurationTime;

        //자기 자신을 향할경우 이동을 하지 않음.
        if (v3StartPostion == v3EndPoisiton)
        {
            // A missile aimed at its own start does not travel; the tiny lift keeps start and end
            // distinct and the tiny power keeps it practically still.
            pMissile.bSelfPosition = true;
            v3EndPoisiton.y += 0.001f;
            pMissile.fPower = 0.001f;
        }

        //폭발시간 보정
        if (pMissile.sMissileInfo.lstExplosionMissile != null)
        {
            // Launch flags are created once and start as false, one per explosion missile.
            if (pMissile.lstLaunchExplosion == null)
            {
                pMissile.lstLaunchExplosion = new List<bool>();
                for (int i = 0; i < pMissile.sMissileInfo.lstExplosionMissile.Count; ++i)
                {
                    if (pMissile.lstLaunchExplosion.Count < pMissile.sMissileInfo.lstExplosionMissile.Count)
                        pMissile.lstLaunchExplosion.Add(false);
                }
            }
        }

        //폭발시간 보정
        if (pMissile.sMissileInfo.lstExplosionTime != null)
        {
            for (int i = 0; i < pMissile.sMissileInfo.lstExplosionTime.Count; ++i)
            {
                // fEndTime is pushed out to cover the latest explosion time, counted from the start time.
                // With times 0.5 and 2.0 and a duration of 1.0, the missile lives 2.0 s instead of
                // 1.0 s, so every explosion can fire before removal.
                if (pMissile.fEndTime < pMissile.fStartTime + pMissile.sMissileInfo.lstExplosionTime[i])
                    pMissile.fEndTime = pMissile.fStartTime + pMissile.sMissileInfo.lstExplosionTime[i];

                // The flag list is grown to the explosion time count as well, because Update
                // indexes it by time: 2 missiles and 3 times give 3 flags.
                if (pMissile.lstLaunchExplosion != null)
                {
                    if (pMissile.lstLaunchExplosion.Count < pMissile.sMissileInfo.lstExplosionTime.Count)
                        pMissile.lstLaunchExplosion.Add(false);
                }
            }
        }

        //이동시간 저장
        pMissile.fMoveEndTime = pMissile.fEndTime;

        // The end delay extends only fEndTime, not fMoveEndTime, so the missile stays still for
        // that long: move end 12 and delay 0.5 mean removal after 12.5.
        if (pMissile.sMissileInfo.fEndDelayTime != 0)
        {
            pMissile.fEndTime += pMissile.sMissileInfo.fEndDelayTime;
        }

        //파티클 EndTime 보정
        if (pMissile.pVisual.lstParticleSystem != null)
        {
            // Non-looping particle systems whose start lifetime is longer than the time left have
            // it cut to that time.
            float fDiffTime = pMissile.fEndTime - Time.time;
            for (int i = 0; i < pMissile.pVisual.lstParticleSystem.Count; ++i)
            {
                if (pMissile.pVisual.lstParticleSystem[i].startLifetime > fDiffTime && pMissile.pVisual.lstParticleSystem[i].loop == false)
                    pMissile.pVisual.lstParticleSystem[i].startLifetime = fDiffTime;
            }
        }

        // Transform, mover and stored start all receive the same start point, then the mover is
        // read back from the transform.
        pMissile.pVisual.pTransform.position = pMissile.pMove.vPosition = pMissile.v3StartPos = v3StartPostion;
        pMissile.pMove.vPosition = pMissile.pVisual.pTransform.position;
        // v3EndPos is also what Update snaps to the NavMesh for the warning marker.
        pMissile.v3EndPos = v3EndPoisiton;

        // The visual is turned to face along the flight path unless start and end are equal or
        // either one is the zero vector.
        if (pMissile.bSelfPosition == false)
        {
            if (pMissile.v3StartPos != Vector3.zero && pMissile.v3EndPos != Vector3.zero)
            {
                if (pMissile.v3EndPos - pMissile.v3StartPos != Vector3.zero)
                {
                    pMissile.pMove.vRotation = Quaternion.LookRotation(pMissile.v3EndPos - pMissile.v3StartPos).eulerAngles;

                    CVisualManager visualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
                    // Rotation is reset before the new one is applied.
                    visualManager.ResetRotation(pMissile.sVisualIndex);
                    visualManager.SetRotation(pMissile.sVisualIndex, pMissile.pMove.vRotation);
                }
            }
        }
    }
    //미사일 생성
    public int CreateMissile(CUnit pUnit, CMissile pParentMissile, Vector3 v3Target, int iMissileIndex, string strLaunchSound, int iSkillIndex, float fStartTime
        , string strStartPosition = "", Vector3 v3RelativePosition = new Vector3()
        , Vector3 v3AbsolutePosition = new Vector3(), CUnit.e_UnitType eTargetUnitType = CUnit.e_UnitType.user, Vector3 v3Interval = new Vector3()
        , bool bPVPSynk = false, int iTargetIndex = 0)
    {
        // Missing owner data rejects the request with 0, the value that never names a missile.
        if (pUnit == null)
            return 0;
        if (pUnit.pUnitInfo == null)
            return 0;
        if (pUnit.pMove == null)
            return 0;

        // The random table is reseeded for each missile creation request.
        CSingleton<CRandomTable>.Instance.CreateSeed();
        //미사일 정보
        stMissileInfo sMissileInfo = GetMissileInfo(iMissileIndex);
        // Unknown record indices create nothing.
        if (sMissileInfo.iIndex == 0)
            return 0;
        


        CMissile pMissile = null;
        // The record's type selects the subclass; any type without a case here leaves the missile
        // null and 0 is returned.
        switch (sMissileInfo.eType)
        {
            //직선
            case stMissileInfo.e_Type.straight:
            case stMissileInfo.e_Type.straight_down:
                pMissile = CreateMissileType(sMissileInfo, new CMissileStraight());
                break;
            //궤적
            case stMissileInfo.e_Type.trajectory:
                pMissile = CreateMissileType(sMissileInfo, new CMissileTrajectory(sMissileInfo.fDegree, sMissileInfo.fOffSet, iTargetIndex));
                break;
            //베지에
            case stMissileInfo.e_Type.bezier:
                pMissile = CreateMissileType(sMissileInfo, new CMissileBezier(sMissileInfo.fOffSet));
                break;
            //베지에 궤적
            case stMissileInfo.e_Type.bezierTrajectory:
                pMissile = CreateMissileType(sMissileInfo, new CMissileBezierTrajectory(sMissileInfo.fDegree));
                break;
            //분산
            case stMissileInfo.e_Type.cluster:
                pMissile = CreateMissileType(sMissileInfo, new CMissileCluster(sMissileInfo.fOffSet));
                break;
            //나선형
            case stMissileInfo.e_Type.spriral:
                pMissile = CreateMissileType(sMissileInfo, new CMissileSpriral(sMissileInfo.fOffSet));
                break;
            //화살폭풍
            case stMissileInfo.e_Type.arrowShower:
                pMissile = CreateMissileType(sMissileInfo, new CMissileArrowShower(sMissileInfo.fOffSet));
                break;
            //부메랑
            case stMissileInfo.e_Type.boomerang:
                pMissile = CreateMissileType(sMissileInfo, new CMissileBoomerang(sMissileInfo.fOffSet));
                break;
            //유도탄
            case stMissileInfo.e_Type.guided:
                // Guided missiles default to chasing the user unit; user-owned ones chase the
                // given target or else the nearest enemy, and 0 when none is found.
                CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                int iTargetUnitIndex = pUnitManager.GetUserUnit().iIndex;

                if (pUnit.eUnitType == CUnit.e_UnitType.user)
                {
                    if (iTargetIndex != 0)
                    {
                        iTargetUnitIndex = iTargetIndex;
                    }
                    else
                    {
                        CUnit pTargetUnit = pUnitManager.SearchToNearestEnemy(pUnit, false, true);
                        if (pTargetUnit != null)
                            iTargetUnitIndex = pTargetUnit.iIndex;
                        else
                            iTargetUnitIndex = 0;
                    }
                }
                pMissile = CreateMissileType(sMissileInfo, new CMissileGuid(sMissileInfo.fDegree, sMissileInfo.fOffSet, iTargetUnitIndex));
                break;
            //붙음
            case stMissileInfo.e_Type.follow:
                // Follow missiles stick to their owner when aimed at selfPosition and to the user
                // unit otherwise.
                if (sMissileInfo.eDirection == stMissileInfo.e_Direction.selfPosition)
                    pMissile = CreateMissileType(sMissileInfo, new CMissileFollow(pUnit.iIndex));
                else
                {
                    CUnitManager pManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);
                    pMissile = CreateMissileType(sMissileInfo, new CMissileFollow(pManager.GetUserUnit().iIndex));
                }
                break;
            case stMissileInfo.e_Type.turnguided:
                // The turn-guided missile receives the owner index and the record target's x.
                pMissile = CreateMissileType(sMissileInfo, new CMissileTurnGuidUnit(sMissileInfo.fDegree, sMissileInfo.fOffSet, pUnit.iIndex, sMissileInfo.v3Target.x));
                break;
            case stMissileInfo.e_Type.laser:
                pMissile = CreateMissileType(sMissileInfo, new CMissileLaser(sMissileInfo.fDegree, sMissileInfo.fOffSet));
                break;
        }

        // From here the missile is already listed, since CreateMissileType added it.
        if (pMissile != null)
        {
            pMissile.v3Target = v3Target;
            pMissile.v3Interval = v3Interval;
            // bParentMissile and pParentMissile tell CalcInitPos and Update that this is a chained
            // missile.
            if (pParentMissile != null)
            {
                pMissile.bParentMissile = true;
                pMissile.pParentMissile = pParentMissile;
            }

            pMissile.pUnit = pUnit;
            // A start time of 0 means "now".
            pMissile.fStartTime = fStartTime == 0f ? Time.time : fStartTime;
            pMissile.iMissileIndex = iMissileIndex;
            pMissile.strLaunchSound = strLaunchSound;
            pMissile.strStartPosition = strStartPosition;
            pMissile.v3RelativePosition = v3RelativePosition;
            pMissile.v3AbsolutePosition = v3AbsolutePosition;
            pMissile.iSkillIndex = iSkillIndex;
            pMissile.bWaring = false;
            pMissile.sMissileInfo = sMissileInfo;

            pMissile.pMove = new CMove();

            //경고 시간
            float fWarningTime = 0f;
            // fWarningTime holds when the warning begins and the start is pushed back by the
            // warning length: start 10 and warning 1.5 show the warning at 10 and launch at 11.5.
            if (sMissileInfo.fWarningTime != 0f)
            {
                pMissile.bWaring = true;
                fWarningTime = fStartTime == 0.0f ? Time.time : fStartTime;
            }
            pMissile.fWarningTime = fWarningTime;

            if (sMissileInfo.fWarningTime != 0)
                pMissile.fStartTime += sMissileInfo.fWarningTime;

            CVisualManager pManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
            // A free pooled visual of the record's model is taken; if none is available the
            // missile is taken back out of the list and 0 is returned.
            pMissile.pVisual = pManager.AddNotUseVisual(pMissile.sMissileInfo.strModelFile, false);
            if (pMissile.pVisual == null)
            {
                Debug.Log("미사일 없음 : " + pMissile.sMissileInfo.iIndex + " : " + pMissile.sMissileInfo.strModelFile);
                m_lstMissile.Remove(pMissile);
                return 0;
            }

            //강체 추가
            if (pMissile.pVisual.pRigidbody == null)
            {
                // A Rigidbody without gravity is added when the visual has none.
                pMissile.pVisual.pRigidbody = pMissile.pVisual.pGameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
                pMissile.pVisual.pRigidbody.useGravity = false;
            }

            //그림자
            if (sMissileInfo.fShadowScale > 0)
            {
                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                // The shadow is created hidden and is shown by Update at launch.
                pMissile.pObjectShadowVisual = pUIManager.CreateAttachShadow(null, pMissile, "Prefabs/FX/FX_blackshadow", sMissileInfo.fShadowScale);
                pMissile.pObjectShadowVisual.Enable(false);
            }

            //꺼놓고 초기화
            pMissile.pVisual.Enable(false);
            // The visual index is cached because all later visual manager calls take the index
            // rather than the visual.
            pMissile.sVisualIndex = pMissile.pVisual.sVisualIndex;

            //미사일 위치조정
            pMissile.pVisual.pTransform.parent = m_goModelMissile.transform;
            // Scale starts from the visual's base scale and is multiplied by fModelSize when that
            // is non-zero.
            pMissile.pVisual.pTransform.localScale = pMissile.pVisual.v3Scale;
            if (pMissile.sMissileInfo.fModelSize != 0f)
                pMissile.pVisual.pTransform.localScale = pMissile.pVisual.v3Scale * pMissile.sMissileInfo.fModelSize;

            //충돌체크
            CCollisionProcess pCollisionProcess = null;
            if (pMissile.pVisual.lstCollisionProcess != null)
            {
                // Each collision process is bound to this missile and its owner, then all of them
                // are disabled until launch.
                for (int iLoop = 0; iLoop < pMissile.pVisual.lstCollisionProcess.Count; ++iLoop)
                {
                    pCollisionProcess = pMissile.pVisual.lstCollisionProcess[iLoop];
                    if (pCollisionProcess == null)
                        continue;

                    pCollisionProcess.SetMissile(pMissile);
                    pCollisionProcess.SetUnit(pMissile.pUnit);
                    pMissile.AddCollisionProcess(pCollisionProcess);
                }
            }
            //일단 충돌 체크를 하지 않게끔 한다
            pMissile.EnableAllCollision(false);

            //위험표시 (몬스터일때만)
            if (pUnit.eUnitType != CUnit.e_UnitType.user)
            {
                // Only missiles of non-user owners get a danger mark.
                CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                pMissile.pDangerMark = pUIManager.CreateAttachDangerMark(null, pMissile);
            }

            //초기위치 설정
            CalcInitPos(pMissile, v3Target);
            // The returned index is at least 1 and is the key for GetMissile and RemoveMissile.
            return pMissile.iIndex;
        }
        return 0;
    }

    //미사일 생성
    private CMissile CreateMissileType(stMissileInfo sMissileInfo, CMissile pMissile)
    {
        // The counter is incremented before use, so indices start at 1 and are never reused within
        // this manager's life.
        pMissile.iIndex = ++m_iMissileCount;
        // The missile shares this manager's list of managers.
        pMissile.lstManager = lstManager;

        // The missile is listed before its visual is checked, which is why CreateMissile removes
        // it again on failure.
        m_lstMissile.Add(pMissile);

        return pMissile;
    }

    //미사일 리스트 가져오기
    public List<CMissile> GetAllMissile()
    {
        // Returns the live list itself, so changes made through it affect the update loop
        // directly.
        return m_lstMissile;
    }

    //미사일 값 가져오기
    public CMissile GetMissile(int iIndex)
    {
        // Linear search in creation order; returns null when no missile has the index.
        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            if (m_lstMissile[iLoop].iIndex == iIndex)
                return m_lstMissile[iLoop];
        }
        return null;
    }

    //미사일 없애기
    public void RemoveMissile(int iIndex)
    {
        CVisualManager pManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CMissile pMissile = null;

        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            pMissile = m_lstMissile[iLoop];
            if (pMissile == null)
                continue;

            // Pending explosion children fire at once, and the missile itself is only flagged and
            // released by the next Update.
            if (pMissile.iIndex == iIndex)
            {
                //폭발시간 체크
                if (pMissile.sMissileInfo.lstExplosionMissile != null)
                {
                    for (int i = 0; i < pMissile.sMissileInfo.lstExplosionMissile.Count; ++i)
                    {
                        if (pMissile.lstLaunchExplosion != null && !pMissile.lstLaunchExplosion[i])
                            LaunchExplosion(pMissile, pMissile.sMissileInfo.lstExplosionMissile[i]);
                    }
                }
                pMissile.bRemove = true;
                // Indices are unique, so the search stops at the first match.
                break;
            }
        }
    }

    //선딜계산 중일때 캐릭터를 다른맵으로 이동할 경우 몹따라다니는 버그 발생 제거.
    public void RemoveMissileBeforeStartDelay(CUnit pUnit) 
    {
        // Flags an owner's missiles that have not begun yet: without a warning, those before their
        // start time; with one, those before the warning time. No explosion children are launched.
        CVisualManager pManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CMissile pMissile = null;

        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            pMissile = m_lstMissile[iLoop];
            if (pMissile == null)
                continue;

            // Missiles of the four listed record indices are never flagged by this method.
            if(pMissile.sMissileInfo.iIndex == 10055 || pMissile.sMissileInfo.iIndex == 10056 || pMissile.sMissileInfo.iIndex == 10078 || pMissile.sMissileInfo.iIndex == 10079)   //isol 광폭화 , 비행선 조각 , 아놀드 2페이즈 예외 처리.
                 continue;


               if (pMissile.pUnit.iIndex == pUnit.iIndex)
               {
                if (pMissile.fWarningTime == 0 && Time.time < pMissile.fStartTime)
                       pMissile.bRemove = true;
                else if (pMissile.fWarningTime != 0 && Time.time < pMissile.fWarningTime)
                    pMissile.bRemove = true;
               }
        }
    }
    //타켓을 다른 맵으로 강제 이동할 경우 미사일 최종 타격 지점이 몬스터를 추적함. 예외처리 필요.
    public void RemoveMissileBeforeStartDelayAndFollowTarget(CUnit pUnit)
    {
        // Same as RemoveMissileBeforeStartDelay but with two record indices exempt, and the
        // owner's follow missiles aimed at selfPosition are flagged even after launch.
        if (pUnit == null)
        {
            return;
        }
        
        CVisualManager pManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CMissile pMissile = null;

        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            pMissile = m_lstMissile[iLoop];
            if (pMissile == null)
                continue;

            if (pMissile.sMissileInfo.iIndex == 10055 || pMissile.sMissileInfo.iIndex == 10056)   //isol 광폭화 , 비행선 조각 예외 처리.
                continue;

            // Owner matching is by unit index.
            if (pMissile.pUnit.iIndex == pUnit.iIndex)
            {
                //기본 처리
                if (pMissile.fWarningTime == 0 && Time.time < pMissile.fStartTime)
                    pMissile.bRemove = true;
                else if (pMissile.fWarningTime != 0 && Time.time < pMissile.fWarningTime)
                    pMissile.bRemove = true;

                //타겟에 따라가는 처리 (내 플레이어 만이 타겟중 하나 -> 미사일은 내 플레이어만 추적중임
                // 해결시 내 플레이어 s_Follow도 처리 가능- 위 기본 처리의 horker,isol 제외 조건문은 있어도 되는데...)
                if (pMissile.sMissileInfo.eType == stMissileInfo.e_Type.follow && pMissile.sMissileInfo.eDirection == stMissileInfo.e_Direction.selfPosition)
                    pMissile.bRemove = true;
            }
        }
    }

    /// <summary>
    /// Pushes back every time field of an owner's missiles that have not begun: at time 4, start 5,
    /// move end 7 and end 7.5 with a delay of 2 become 7, 9 and 9.5.
    /// </summary>
    public void DelayMissile(int iUnitIndex, float fDelayTime)
    {
        CMissile pMissile = null;
        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            pMissile = m_lstMissile[iLoop];
            if (pMissile == null)
                continue;

            // Missiles without an owner are left untouched.
            if (pMissile.pUnit == null)
                continue;

            if (pMissile.pUnit.iIndex == iUnitIndex)
            {
                if (pMissile.fWarningTime == 0 && Time.time < pMissile.fStartTime)
                {
                    pMissile.fStartTime += fDelayTime;
                    pMissile.fMoveEndTime += fDelayTime;
                    pMissile.fEndTime += fDelayTime;
                    // The warning time is shifted only when the record has a warning, so a zero
                    // value keeps meaning "no warning".
                    if (pMissile.sMissileInfo.fWarningTime != 0)
                        pMissile.fWarningTime += fDelayTime;
                }
                else if (pMissile.fWarningTime != 0 && Time.time < pMissile.fWarningTime)
                {
                    pMissile.fStartTime += fDelayTime;
                    pMissile.fMoveEndTime += fDelayTime;
                    pMissile.fEndTime += fDelayTime;
                    if (pMissile.sMissileInfo.fWarningTime != 0)
                        pMissile.fWarningTime += fDelayTime;
                }
            }
        }
    }

    //포지션 업데이트
    private void UpdatePosition()
    {
        // Pushes each missile's mover state to its visual, danger mark and shadow; before launch
        // the missile is first pinned to its owner's socket.
        CVisualManager pManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);

        CMissile pMissile = null;
        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            pMissile = m_lstMissile[iLoop];
            if (pMissile == null)
                continue;

            if (pMissile.pVisual == null)
                continue;

            if (pMissile.bThePause == true)
                continue;

            // Until launch, a living owner's socket position and rotation drive the missile, and
            // the flight time is recomputed from there.
            if (Time.time <= pMissile.fStartTime)
            {
                if (pMissile.pUnit.pUnitInfo != null && pMissile.pUnit.pUnitInfo.bDied == false)
                {
                    if (string.IsNullOrEmpty(pMissile.strStartPosition) == false && pMissile.strStartPosition != "local_position" && pMissile.strStartPosition != "world_position")
                    {
                        pMissile.pMove.vPosition = pManager.GetPositionBip(pMissile.pUnit.sVisualIndex, pMissile.strStartPosition);
                        pMissile.pMove.vRotation = pManager.GetRotationBip(pMissile.pUnit.sVisualIndex, pMissile.strStartPosition);
                        // Socket heights of user missiles other than arrowShower and straight_down
                        // are capped at 0.7, as in CalcInitPos.
                        bool bNoEnemy = pMissile.sMissileInfo.eType != stMissileInfo.e_Type.arrowShower && pMissile.sMissileInfo.eType != stMissileInfo.e_Type.straight_down ? true : false;
                        if (pMissile.pUnit.eUnitType == CUnit.e_UnitType.user && bNoEnemy)
                        {
                            if (pMissile.pMove.vPosition.y > 0.7f)
                                pMissile.pMove.vPosition.y = 0.7f;
                        }

                        //상대 위치값이 따로 존재하는 자는 정정해주기
                        if (pMissile.v3RelativePosition != Vector3.zero)
                        {
                            // A relative offset is applied about the socket's yaw, with height
                            // taken from the NavMesh plus the offset's y.
                            pMissile.CalcTime(CalcRelativeLocation(pMissile.pMove.vPosition, pMissile.pMove.vRotation.y, pMissile.v3RelativePosition));
                            pMissile.pMove.vPosition.y = pMissile.v3RelativePosition.y;
                            if (UnityEngine.AI.NavMesh.SamplePosition(pMissile.pMove.vPosition, out CDefine.pNavMeshHit, 100f, -1))
                                pMissile.pMove.vPosition.y = CDefine.pNavMeshHit.position.y + pMissile.v3RelativePosition.y;
                        }
                        else
                            pMissile.CalcTime(pMissile.pMove.vPosition);
                    }
                }
            }

            // A coordinate that IsNanFloat flags is replaced by the previous frame's value.
            if (CDefine.IsNanFloat(ref pMissile.pMove.vPosition.x))
                pMissile.pMove.vPosition.x = pMissile.pMove.vPrePosition.x;
            if (CDefine.IsNanFloat(ref pMissile.pMove.vPosition.y))
                pMissile.pMove.vPosition.y = pMissile.pMove.vPrePosition.y;
            if (CDefine.IsNanFloat(ref pMissile.pMove.vPosition.z))
                pMissile.pMove.vPosition.z = pMissile.pMove.vPrePosition.z;


            //비주얼값 업데이트
            pManager.SetPosition(pMissile.sVisualIndex, pMissile.pMove.vPosition);
            // Rotation is reset before the mover's rotation is applied.
            pManager.ResetRotation(pMissile.sVisualIndex);
            pManager.SetRotation(pMissile.sVisualIndex, pMissile.pMove.vRotation);

            //위험표시 그림자체크
            pUIManager.UpdatePositionToDangerMark(pMissile.pDangerMark, pMissile.pMove, pMissile.pVisual, null, pMissile);
            // The shadow follows the missile visual's position.
            pUIManager.UpdatePositionToShadow(pMissile.pObjectShadowVisual, pMissile.pVisual);

            //이전좌표 저장
            pMissile.pMove.vPrePosition = pMissile.pMove.vPosition;
        }
    }

    //스페셜 미사일 강제 인력과 같은 특수 미사일속성
    //0 공간포스
    //1 바람속성
    //2 끌어당김
    //3 적방향으로 밀림
    //4 랜덤방향 밀림
    //5 기둥트랩 (터짐)
    //6 기둥트랩 (터짐+끌어당김)
    private void SpecialAtrribute(int iMissileIndex)
    {
        // Called for force-field missiles; plays the special effect, then creates a pull trigger
        // and a matching pull-end trigger for the same span.
        CMissile pNowMissile = GetMissile(iMissileIndex);
        if (pNowMissile != null)
        {
            if (string.IsNullOrEmpty(pNowMissile.sMissileInfo.strSpecialEffect) == false)
            {
                CUIManager pUIManger = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
                // The effect lasts fSpeedS seconds, the same span used for the pull triggers.
                pUIManger.AddDamageFX(pNowMissile.sMissileInfo.strSpecialEffect, pNowMissile.pMove.vPosition, 1.0f, pNowMissile.sMissileInfo.fSpeedS, false, false);
            }
            //지금은 끌어당기는 것만 구현
            CTriggerManager pManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
            // Special value 0 and value 1 become the pull value and power; a missing entry leaves
            // 0.
            float fValue = 0.0f;
            if (pNowMissile.sMissileInfo.lstSpecialValue != null && 0 < pNowMissile.sMissileInfo.lstSpecialValue.Count)
            {
                fValue = pNowMissile.sMissileInfo.lstSpecialValue[0];
            }

            float fPower = 0.0f;
            if (pNowMissile.sMissileInfo.lstSpecialValue != null && 1 < pNowMissile.sMissileInfo.lstSpecialValue.Count)
            {
                fPower = pNowMissile.sMissileInfo.lstSpecialValue[1];
            }

            //펄스가 1초서 직접데미지 제외 다시 0.5 초 처리건은 인력 미사일만 
            CTriggerPullDuration trigger = new CTriggerPullDuration(Time.time
                                , pNowMissile.sMissileInfo.fSpeedS, pNowMissile.pUnit.iIndex, pNowMissile.sMissileInfo.fHitRange, fValue, pNowMissile.pMove.vPosition
                                , fPower, 0.5f);

            pManager.CreateTrigger(trigger);

            // The end trigger is set to fire fSpeedS seconds from now.
            CTriggerPullEnd trigger2 = new CTriggerPullEnd(Time.time + pNowMissile.sMissileInfo.fSpeedS, 0, pNowMissile.pUnit.iIndex);
            pManager.CreateTrigger(trigger2);

            
        }
    }

    //해당 범위만큼 미사일 없애기
    public bool DestroyMissileAtRange(int iIndex, Vector3 v3Position, float fRange, bool bCheckStart = false, bool bCheckHeigh = false)
    {

        // Returns true when at least one missile was destroyed.
        bool bRemove = false;

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CUnit pUnit = pUnitManager.GetUnit(iIndex, false);
        // An unknown destroying unit destroys nothing.
        if (pUnit == null)
            return bRemove;

        CUIManager pUIManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
        CSoundManager pSoundManager = (CSoundManager)Manager(CManager.EManagerID.MI_SOUND_MANAGER);

        CVisualManager pManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        CMissile pMissile = null;

        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            pMissile = m_lstMissile[iLoop];
            if (pMissile == null)
                continue;

            // Lasers and missiles whose record sets bDirectAttack cannot be destroyed this way.
            if (pMissile.sMissileInfo.eType == stMissileInfo.e_Type.laser)
                continue;
            if (pMissile.sMissileInfo.bDirectAttack == true)
                continue;

            // With bCheckStart, missiles that have not launched yet are spared.
            if (bCheckStart == true)
            {
                if (Time.time < pMissile.fStartTime)
                    continue;
            }

            // With bCheckHeigh, missiles more than 1.5 above the given position are spared.
            if (bCheckHeigh)
            {
                if (v3Position.y + 1.5f < pMissile.pMove.vPosition.y)
                    continue;
            }
            // The distance test is 2D, ignoring height; the missile must also belong to a unit the
            // destroying unit can attack.
            if (CDefine.GetDistance2D(v3Position, pMissile.pMove.vPosition) < fRange)
            {
                if (pUnitManager.AttackAble(pUnit, pMissile.pUnit, true, false, true))
                {
                    bRemove = true;

                    // The destroyed missile plays its explosion effect and sound, launches unfired
                    // children, and is released by the next Update.
                    pUIManager.AddDamageFX(pMissile.sMissileInfo.strExplosionFile, pMissile.pMove.vPosition, pMissile.sMissileInfo.fExplosionScale, pMissile.sMissileInfo.fExplosionTime, false, false);
                    pSoundManager.Play(pMissile.sMissileInfo.strExplosionSound);

                    //폭발시간 체크
                    if (pMissile.sMissileInfo.lstExplosionMissile != null)
                    {
                        for (int i = 0; i < pMissile.sMissileInfo.lstExplosionMissile.Count; ++i)
                        {
                            if (pMissile.lstLaunchExplosion != null)
                            {
                                if (!pMissile.lstLaunchExplosion[i])
                                    LaunchExplosion(pMissile, pMissile.sMissileInfo.lstExplosionMissile[i]);
                            }
                        }
                    }

                    pMissile.bRemove = true;
                }
            }

        }
        return bRemove;

    }

    /// <summary>
    /// false unpauses every listed missile; true pauses those within fDistance whose owner pAttack
    /// can attack (or all with bAll) and shifts their non-zero time fields by fTime.
    /// </summary>
    public void ThePause(bool bValue, CUnit pAttack, Vector3 v3Pos, float fDistance, float fTime , bool bAll = false)
    {

        CUnitManager pUnitManager = (CUnitManager)Manager(CManager.EManagerID.MI_UNIT_MANAGER);

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);

        CMissile pMissile = null;

        for (int iLoop = 0; iLoop < m_lstMissile.Count; ++iLoop)
        {
            pMissile = m_lstMissile[iLoop];
            if (pMissile == null)
                continue;

            if (bValue == false)
            {
                pMissile.bThePause = bValue;
            }
            else
            {
                // Ownerless missiles and those from the two listed card or skill-set values are
                // never paused.
                if (pMissile.pUnit == null)
                    continue;

                //고스트일 경우 시간체크유무를 걸어둔다.
                if (pMissile.pUnit.sCardInfo.iIndex == 500001)
                    continue;
                //에마모란 스킬에 소환된 유닛일 경우는
                if (pMissile.pUnit.sCardInfo.iSkillSet == 306002)
                    continue;

                // bAll bypasses the attack check but not the distance check.
                if (pUnitManager.AttackAble(pAttack, pMissile.pUnit, true, true, false) || bAll == true)
                {
                
                    //캐릭터 스킬과 미사일의 종류가 어떨지 미정이므로 조건 없이 체크해둔다.
                      
                    if (CDefine.GetDistance2D(v3Pos, pMissile.pMove.vPosition) < fDistance)
                    {
                        pMissile.bThePause = bValue;

                        // A trigger is created with the current time, fTime and this missile's
                        // index.
                        pTriggerManager.CreateTrigger(new CTriggerThePauseMissile(Time.time, fTime, pMissile.iIndex));

                        // Zero time fields stay zero because 0 marks "unset", such as no warning;
                        // set ones move by fTime so the schedule resumes where it stopped.
                        if (pMissile.fStartTime != 0.0f)
                        {
                            pMissile.fStartTime += fTime;
                        }

                        if (pMissile.fEndTime != 0.0f)
                        {
                            pMissile.fEndTime += fTime;
                        }

                        if (pMissile.fMoveEndTime != 0.0f)
                        {
                            pMissile.fMoveEndTime += fTime;
                        }

                        if (pMissile.fWarningTime != 0.0f)
                        {
                            pMissile.fWarningTime += fTime;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns off a missile's warning visual and drops the pending use-visual trigger for it.
    /// </summary>
    private void WarningOff(CMissile pMissile)
    {
        if (pMissile == null)
            return;

        // A warning visual index of 0 means no warning is showing.
        if (pMissile.sWarningVisualIndex == 0)
            return;

        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualManager.SetUseVisual(pMissile.sWarningVisualIndex, false);

        CTriggerManager pTriggerManager = (CTriggerManager)Manager(CManager.EManagerID.MI_TRIGGER_MANAGER);
        // Removing the CTriggerSetUseVisual for this visual index keeps a queued trigger from
        // changing it again after it is switched off.
        pTriggerManager.RemoveTrigger(pMissile.sWarningVisualIndex, typeof(CTriggerSetUseVisual));
    }
}

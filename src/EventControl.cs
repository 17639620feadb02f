/*
 * Loads an encrypted XML table of speech-bubble comments into an index map and per-type lists,
 * then shows them through message processors that reveal text over time. Init must run before
 * LoadFromFile, because LoadComment appends each entry to a per-type list that Init creates. One
 * main comment is tracked by m_iSelectComment, which is -1 when idle, and is driven by
 * m_pMessageProcessComment. Other bubbles live in m_lstMessageProcessComment, reused per unit
 * index or clone name, each advanced on its own timer in Update and hidden once its fEndTime
 * passes. A separate once-per-second check compares the gate state with the previous result and
 * reacts only when it changes.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using UnityEngine;
using CResourceSwitcher = ResourceSwitcher;

#region Event

/// <summary>
/// 일일던전
/// </summary>
public class stDailyEvent
{
    public int iIndex;				// 0기준
    public int iDateKey;            // iDateKey 0일때 일일던전을 비활성화 시킨다.
    public byte btStartTime;
    public byte btEndTime;
    public byte btLiveTime;
    public int iCommentCode;       // 일일던전 입장인사
    public Dictionary<int, int> dicReward = new Dictionary<int, int>();		// 보상 정보
}

/// <summary>
/// 특수이벤트 
/// </summary>
public class stSpecialEventGroup
{
    public int iGroupIndex;         // 그룹 인덱스
    public int iElemIndex;          // 해당 그룹 내 인덱스
    public e_EventSpecial eEvent;
    public byte btSubType;
    public int iCodeName;           // 코드 변환 이전 있었던 btStart 번쩨에 기록된 이벤트네임
    public int iCondition1;         // 코드 변환 이전 btStarSubTime1과 같은 역활로써 첫번째 조건
    public int iCondition2;         // 코드 변환 이전 btStarSubTime2과 같은 역활로써 두번째 조건
    public float fValue;            // 코드 변환 이전 btTimerTime과 같은 역활로써 추가시간
    public int iRewardIndex1;		// 보상아이템1
    public int iRewardIndex2;		// 보상아이템2
    public int iRewardIndex3;		// 보상아이템3
    public int iRewardCount1;		// 보상아이템수량1
    public int iRewardCount2;		// 보상아이템수량2
    public int iRewardCount3;		// 보상아이템수량3
    public int iCodeContent;        // 코드 변환 이전 btCodeContent와 같은 역활로써 특수이벤트 내용
    public int iCodeSub;            // 코드 변환 이전 btCodeRegistSub와 같은 역활로써 특수이벤트 부가설명
}

/// <summary>
/// 특수이벤트 스케줄 레이어
/// </summary>
public class stScheduleEvnet
{
    public int iDateKeyStart;				// 그룹 스케줄 시작일
    public int iDateKeyEnd;					// 그룹 스케줄 종료일
    public List<int> lstGroup;			// 해당 그룹에 포함된 이벤트들
}

#endregion

/// <summary>
/// Every UI lookup, clone and position in this class goes through the base class's pUI, so bubble
/// objects are found by their dynamic UI names.
/// </summary>
public class CEventControl : CControl
{
    /// <summary>
    /// Holds the next Time.unscaledTime at which UpdateHellGateTime re-evaluates; it starts at 0,
    /// so the first call checks at once.
    /// </summary>
    private float m_fUpdateHellGateTime;
    /// <summary>
    /// Holds the gate state from the previous check. It starts true, so a first result of closed
    /// counts as an open-to-closed change.
    /// </summary>
    private bool m_bPrevHellGateOpen = true;

    #region Message
    /// <summary>
    /// Drives the single main comment started by SetSelectComment; Update advances it, and
    /// ClearMessageComment resets it.
    /// </summary>
    private CMessageProcess m_pMessageProcessComment = new CMessageProcess();           // comment를 출력
    /// <summary>
    /// Bubble processors added by AddSelectComment and AddSkillCommend. A matching entry is cleared
    /// and reused rather than appended again; entries leave the list only in
    /// DestroyMessageProcessCommentList.
    /// </summary>
    private List<CMessageProcess> m_lstMessageProcessComment = new List<CMessageProcess>();
    #endregion

    #region Comment
    /// <summary>
    /// Index of the main comment in progress, or -1 when none. While it is set, both
    /// SetSelectComment and AddSelectComment refuse new requests.
    /// </summary>
    int m_iSelectComment = -1;
    /// <summary>
    /// Last index given to SetSelectComment. Unlike m_iSelectComment, it is not reset when the
    /// comment ends.
    /// </summary>
    int m_iLatelyComment = -1;

    /// <summary>
    /// 이벤트 정보
    /// </summary>
    private Dictionary<int, stCommentInfo> m_dicCommentInfo = new Dictionary<int, stCommentInfo>();
    /// <summary>
    /// 타입별로 나누어 저장한다.
    /// </summary>
    private Dictionary<stCommentInfo.e_Type, List<stCommentInfo>> m_dicSortTypeCommentInfo = new Dictionary<stCommentInfo.e_Type, List<stCommentInfo>>();
    #endregion

    //----------------------------------------------------------------------------------------------
    public CEventControl(CControl.EControlID eControlID, float fUpdateTime)
        : base(eControlID, fUpdateTime)
    {
    }

    //----------------------------------------------------------------------------------------------
    public override void OnDestroy()
    {
        // The main processor is released first, then the bubble list, then the index map is
        // emptied and dropped.
        m_pMessageProcessComment.OnDestroy();
        m_pMessageProcessComment = null;

        DestroyMessageProcessCommentList();

        m_dicCommentInfo.Clear();
        m_dicCommentInfo = null;
    }

    //----------------------------------------------------------------------------------------------
    public void DestroyMessageProcessCommentList()
    {
        // Calls OnDestroy on each non-null processor and then empties the list, so later Add calls
        // build fresh processors and clones.
        CMessageProcess pMessageProcess = null;
        for (int i = 0; i < m_lstMessageProcessComment.Count; ++i)
        {
            pMessageProcess = m_lstMessageProcessComment[i];
            if (null == pMessageProcess)
                continue;
            pMessageProcess.OnDestroy();
        }
        m_lstMessageProcessComment.Clear();
    }

    //----------------------------------------------------------------------------------------------
    public void ClearMessageProcessCommentList()
    {
        // Unlike the destroy variant, this keeps the processors in the list so they can be reused.
        // Each one's text is cleared and its prefab UI is hidden.
        CMessageProcess pMessageProcess = null;
        for (int i = 0; i < m_lstMessageProcessComment.Count; ++i)
        {
            pMessageProcess = m_lstMessageProcessComment[i];
            if (null == pMessageProcess)
                continue;
            pMessageProcess.ClearMessage();
            pUI.ActiveUI(pMessageProcess.strPrefabName, false);
        }
    }

    //----------------------------------------------------------------------------------------------
    public override void Init()
    {
        // Creates an empty list for each comment type value from 0 to 13. LoadComment indexes this
        // map by the type read from XML, so types in the file must stay within that range.
        List<stCommentInfo> lstCommentInfo = null;
        for (int i = 0; i < 14; ++i)
        {
            lstCommentInfo = new List<stCommentInfo>();
            m_dicSortTypeCommentInfo.Add((stCommentInfo.e_Type)i, lstCommentInfo);
        }
    }

    //----------------------------------------------------------------------------------------------
    public override IEnumerator LoadFromFile()
    {
        // Returns at once if an earlier run finished, so entries are not added twice; a repeated
        // index would make Dictionary.Add throw.
        if (GetLoadFromFileComplete())
            yield break;
        TryLoadFromFile();

        // The file name without its extension is appended to a fixed prefix to form the decryption
        // key for this file.
        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "comment.lkt";
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;
        // Android in WWW mode and the Windows Store players read the bytes through WWW, because it
        // can fetch from the streaming-assets location there. Other platforms read the file
        // directly. Both paths decrypt to bytes and parse them as XML.
        if (Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == CResourceSwitcher.e_XMLResource_Reading_Mode.ANDROID_WWW
            || Application.platform == RuntimePlatform.MetroPlayerX86 || Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerARM)
        {
            WWW wwwUrl = new WWW(strFilePath);
            yield return wwwUrl;

            // An error is only logged; decryption and parsing still run on whatever bytes came
            // back.
            if (null != wwwUrl.error)
                CDefine.DebugLog("error : " + wwwUrl.error);

            Stream fileStream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "<ENCRYPTION_KEY>" + Path.GetFileName(strFile)));
            XmlReader xmlReader = XmlReader.Create(fileStream);
            Xmldoc = XElement.Load(xmlReader);
            wwwUrl.Dispose();
        }
        else
        {
            // Xml
            Stream stream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "<ENCRYPTION_KEY>" + Path.GetFileName(strFile)));
            XmlReader mXmlreader = XmlReader.Create(stream);
            Xmldoc = XElement.Load(mXmlreader);
        }


        if (null != Xmldoc)
            LoadComment(Xmldoc);

        // Loading is marked done even when no document was parsed, so the guard above skips every
        // later call.
        LoadFromFileComplete();

    }

    //----------------------------------------------------------------------------------------------
    private void LoadComment(XElement Xmldoc)
    {
        // Only child elements named comment are read. Each of their children becomes one
        // stCommentInfo built from its attributes, and other top-level names are ignored.
        IEnumerable<XElement> xmlNodeList = Xmldoc.Elements();
        foreach (XElement xNodeMenu in xmlNodeList)
        {
            string strMenu = xNodeMenu.Name.ToString();

            switch (strMenu)
            {
                case "comment":
                    {
                        IEnumerable<XElement> xmlLstCommentInfo = xNodeMenu.Elements();
                        foreach (XElement xNodeCommentInfo in xmlLstCommentInfo)
                        {
                            stCommentInfo sCommentInfo = new stCommentInfo();
                            IEnumerable<XAttribute> lstXmlAttribute = xNodeCommentInfo.Attributes();
                            foreach (XAttribute xmlAttributeCommentInfo in lstXmlAttribute)
                            {
                                // An empty attribute is skipped, leaving that field at its default
                                // value.
                                if (string.IsNullOrEmpty(xmlAttributeCommentInfo.Value))
                                    continue;

                                // Unknown attribute names are ignored. Decimal fields parse with
                                // the invariant culture, so 1.5 reads the same under any locale;
                                // integer and byte fields use the current culture.
                                switch (xmlAttributeCommentInfo.Name.ToString())
                                {
                                    case "index":
                                        sCommentInfo.iIndex = int.Parse(xmlAttributeCommentInfo.Value);
                                        break;
                                    case "prefab":
                                        sCommentInfo.strPrefab = xmlAttributeCommentInfo.Value;
                                        break;
                                    case "width":
                                        sCommentInfo.fWidth = float.Parse(xmlAttributeCommentInfo.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "height":
                                        sCommentInfo.fHeight = float.Parse(xmlAttributeCommentInfo.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "line":
                                        sCommentInfo.btLine = byte.Parse(xmlAttributeCommentInfo.Value);
                                        break;
                                    case "time":
                                        sCommentInfo.fTime = float.Parse(xmlAttributeCommentInfo.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "type":
                                        // The type is parsed as a byte and cast, so "3" becomes
                                        // e_Type value 3. That value picks the list in
                                        // m_dicSortTypeCommentInfo below.
                                        sCommentInfo.eType = (stCommentInfo.e_Type)byte.Parse(xmlAttributeCommentInfo.Value);
                                        break;
                                    case "comment":
                                        sCommentInfo.strComment = xmlAttributeCommentInfo.Value;
                                        break;
                                    case "code_comment":
                                        sCommentInfo.iCodeComment = int.Parse(xmlAttributeCommentInfo.Value);
                                        break;
                                    case "comment2":
                                        sCommentInfo.strComment2 = xmlAttributeCommentInfo.Value;
                                        break;
                                    case "code_comment2":
                                        sCommentInfo.iCodeComment2 = int.Parse(xmlAttributeCommentInfo.Value);
                                        break;
                                    case "comment3":
                                        sCommentInfo.strComment3 = xmlAttributeCommentInfo.Value;
                                        break;
                                    case "code_comment3":
                                        sCommentInfo.iCodeComment3 = int.Parse(xmlAttributeCommentInfo.Value);
                                        break;
                                }
                            }
                            // The index must be unique across the file; a repeat makes Add throw
                            // and stops the load partway. The entry also goes into its type's
                            // list, which Init must have created.
                            m_dicCommentInfo.Add(sCommentInfo.iIndex, sCommentInfo);
                            m_dicSortTypeCommentInfo[sCommentInfo.eType].Add(sCommentInfo);
                        }
                    }
                    break;
            }
        }

        // The parsed tree is emptied once its data has been copied into the maps.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    //----------------------------------------------------------------------------------------------
    public override void Update()
    {
        // On a touch frame the main comment is advanced once without waiting for its timer. Every
        // branch returns, so bubbles in the list are not updated on that frame.
        if (CSingleton<CInput>.Instance.eventTouch)                               // 터치를 했으면
        {
            if (-1 == m_iSelectComment)                       // 출력할 멘트가 없으면
                return;
            if (false == m_pMessageProcessComment.UpdateMessage())   // Comment의 Message가 끝났으면,
                return;

            return;
        }

        #region 멘트 출력
        // Without a touch, the main comment advances only when its period timer fires. Once
        // UpdateMessage returns false, the comment counts as finished and the slot is freed.
        if (m_pMessageProcessComment.pPeriodUpdate.IsNowUpdateTime())   // 타이머가 지났으면
        {
            if (m_iSelectComment != -1)
            {
                if (false == m_pMessageProcessComment.UpdateMessage())   // Comment의 Message가 끝났으면,
                {
                    m_iSelectComment = -1;
                }
            }
        }
        #endregion


        #region 말풍선
        // The camera manager is looked up once per frame. Outside gameplay it stays null, and
        // positions fall back to whatever CDefine.v3Temp already holds.
        CCameraManager pManagerCamera = null;
        if (null != CSingletonMono<CGamePlay>.Instance)
        {
            pManagerCamera = (CCameraManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
        }

        CMessageProcess pMessageProcess = null;
        for (int i = 0; i < m_lstMessageProcessComment.Count; ++i)              // 리스트에 들어있는 Message를 Update시키고 문자열이 없으면 Clear.
        {
            pMessageProcess = m_lstMessageProcessComment[i];
            if (null == pMessageProcess)
                continue;
            if (false == pMessageProcess.pPeriodUpdate.IsNowUpdateTime())   // 타이머가 지났으면
                continue;

            pMessageProcess.UpdateMessage();
            // A zero iTextCount after the update leaves the processor alone. Otherwise its bubble
            // may follow the unit, and it expires by time.
            if (0 != pMessageProcess.iTextCount)                            // 다음 을 눌렀는데 아직 안 끝났으면 Pass
            {
                if (null != pMessageProcess.pUnit && null != pMessageProcess.pUnit.pMove)
                {
                    // Only units whose card index is 0 get a bubble that tracks them on screen.
                    if (pMessageProcess.pUnit.sCardInfo.iIndex == 0)
                    {
                        // 월드座標->모니터
                        if (null != pManagerCamera)
                            pManagerCamera.Convert3Dto2D(pMessageProcess.pUnit.pMove.vPosition, ref CDefine.v3Temp);
                        // The offset puts the bubble 75 units right of and 10 units below the
                        // unit's projected point.
                        CDefine.v3Temp.x += 75.0f;
                        CDefine.v3Temp.y -= 10.0f;

                        // A zero stored position means first placement, so the bubble snaps to the
                        // target instead of sliding in from the origin.
                        if (Vector3.zero == pMessageProcess.v3UIPosition)
                            pMessageProcess.v3UIPosition = CDefine.v3Temp;
                        // Slerp with t = deltaTime * 5 covers about 8% of the remaining distance
                        // per frame at 60 fps (0.0167 * 5), so the bubble trails the unit
                        // smoothly.
                        pMessageProcess.v3UIPosition = Vector3.Slerp(pMessageProcess.v3UIPosition, CDefine.v3Temp, Time.deltaTime * 5.0f);
                        pUI.SetLocalPosition(pMessageProcess.strPrefabName, pMessageProcess.v3UIPosition);
                    }
                }

                // fEndTime was set from Time.time plus the comment time. Once it passes, the text
                // is cleared and the prefab hidden, but the processor stays in the list for reuse.
                if (pMessageProcess.fEndTime < Time.time)
                {
                    pMessageProcess.ClearMessage();

                    pUI.ActiveUI(pMessageProcess.strPrefabName, false);
                }
            }
        }
        #endregion

    }

    //----------------------------------------------------------------------------------------------
    void UpdateHellGateTime()
    {
        // Does nothing on the patch, title, character start and loading scenes.
        if (pUI.strThisScene == CDefine.strScenePatch || pUI.strThisScene == CDefine.strSceneTitle || pUI.strThisScene == CDefine.strSceneCharacterStart || pUI.strThisScene == CDefine.strSceneLoading) { return; }

        // Throttles to one check per second of unscaled time, so a zero timeScale does not stop
        // it.
        if (m_fUpdateHellGateTime < Time.unscaledTime)
        {
            m_fUpdateHellGateTime = Time.unscaledTime + 1.0f;

            bool bHellGateOpen = CalcHellGateTime(false, true);
            // On a closed-to-open change, shows a centered system message for 2 seconds, using the
            // language text with that code.
            if (!m_bPrevHellGateOpen && bHellGateOpen)
            {
                CSystemMessageControl pSystem = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                CLanguageControl pLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

                pSystem.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguage.GetText(20001327));
            }
            else if (m_bPrevHellGateOpen && !bHellGateOpen)
            {
                // On an open-to-closed change, asks the web manager for the dungeon time reward.
                // If it reports one, the file is saved and the mail child UI is restarted.
                bool bHave = CSingletonMono<CWebManager>.newInstance.SendDungeonTimeReward(true);
                if (bHave == true)
                {
                    CSingleton<CFileControl>.Instance.SaveFile(false, false);

                    CSingleton<CGlobalUI>.Instance.SetMainUI(pUI);
                    CChildUI pChildUIMail = pUI.GetChildUI(CChildUI.EChildID.mail);
                    if (null != pChildUIMail) { ((CChildMailUI)pChildUIMail).Start(); }
                }
            }

            // Stored after each check, so the next call reacts only to a change.
            m_bPrevHellGateOpen = bHellGateOpen;
        }
    }

    //----------------------------------------------------------------------------------------------
    public bool CalcHellGateTime(bool bForce = false, bool bCalcOnly = false)
    {
        // Reports the gate as open whatever its arguments are.
        return true;
    }

    //----------------------------------------------------------------------------------------------
    public void ClearMessageComment(bool bDestroy = false)
    {
		// With bDestroy set, the comment_set clone is removed from the dynamic UI before the
		// processor is cleared with the same flag.
		if (bDestroy)
        {
            //Comment에 복제된 Unit 오브젝트가 남아있는다.-_-
            pUI.RemoveDynamicUI("comment_set" + "(Clone)", true);
        }
		
        m_pMessageProcessComment.ClearMessage(bDestroy);
        // Frees the main comment slot so a new one can be selected.
        m_iSelectComment = -1;
    }

    //----------------------------------------------------------------------------------------------
    public bool SetSelectComment(int iIndex, int iAddString = 0)
    {
        // Returns false while another main comment is active or when the index was not loaded.
        // True means the comment was built and started.
        if (-1 != m_iSelectComment)         // 이미 생성되어 있으므로 return
            return false;

        // 인덱스가 없으면 넘어간다.
        if (false == m_dicCommentInfo.ContainsKey(iIndex))
            return false;

        stCommentInfo sCommentInfo = m_dicCommentInfo[iIndex];
        pUI.RemoveDynamicUI(Path.GetFileName(sCommentInfo.strPrefab) + "(Clone)", true); //Comment set 프리팹이 중복생성되어 안개 물방울이 생성 안되므로 지워준후에 복제생성 하자

        // A fresh clone is made on every call after the old one is removed, so at most one exists
        // under this name.
        GameObject pCommentObject = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load(sCommentInfo.strPrefab));
        pUI.AddDynamicUI(pCommentObject.transform, "Anchor");

        // Restarts the UI's delayed-removal coroutine with a "time~objectName" argument, such as
        // 3.5~name(Clone), so the clone is dropped after fTime seconds. Stopping it first cancels
        // any pending removal.
        pUI.StopCoroutine("DeleteRemoveDynamicUIToString");
        pUI.StartCoroutine("DeleteRemoveDynamicUIToString", sCommentInfo.fTime + "~" + pCommentObject.transform.name);

        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // When iAddString is non-zero, it is another language code whose text is joined on through
        // the UI's SbString.
        string strConvert = pLanguageControl.GetText(sCommentInfo.iCodeComment);

        if (0 != iAddString)
        {
            string strAdd = pLanguageControl.GetText(iAddString);
            strConvert = pUI.SbString(strConvert, strAdd);
        }

        // Both indices are set before the processor is configured; m_iLatelyComment keeps the last
        // comment shown.
        m_iSelectComment = iIndex;
        m_iLatelyComment = iIndex;

        m_pMessageProcessComment.SetFontInterval(sCommentInfo.fWidth, sCommentInfo.fHeight, sCommentInfo.btLine);
        m_pMessageProcessComment.pUILabel = (UILabel)pCommentObject.GetComponentInChildren(typeof(UILabel));
        m_pMessageProcessComment.pUILabel.text = string.Empty;
        m_pMessageProcessComment.textParent = m_pMessageProcessComment.pUILabel.transform.parent;

        // Ingame and skill types scale the label to 14. Skill comments also size the background to
        // fit the text.
        if (sCommentInfo.eType == stCommentInfo.e_Type.ingame || sCommentInfo.eType == stCommentInfo.e_Type.skill)
        {
            m_pMessageProcessComment.pUILabel.transform.localScale = new Vector3(14.0f, 14.0f);

            if (sCommentInfo.eType == stCommentInfo.e_Type.skill)
            {
                // The text is set only to measure label width, skipping its first two characters.
                // With a width of 200, the sprite becomes 241 by 110, and the clone moves to x =
                // 150 - 120.5 = 29.5, y = -35. The label is then emptied so the text still types
                // out.
                m_pMessageProcessComment.pUILabel.text = strConvert.Substring(2, strConvert.Length - 2);
                
                UISprite pUISprite = (UISprite)pCommentObject.GetComponentInChildren(typeof(UISprite));
                float fWidth = m_pMessageProcessComment.pUILabel.width + 41;
                pUISprite.SetDimensions((int)fWidth, 110);

                pUI.SetLocalPosition(Path.GetFileName(sCommentInfo.strPrefab) + "(Clone)", new Vector3(150.0f - (fWidth / 2.0f), -35.0f));

                // Lowers the talk box by 3 units from wherever it currently is, so each call moves
                // it again.
                pUI.SetLocalPosition("Bg_main_talk_box", pUI.GetLocalPosition("Bg_main_talk_box") + new Vector3(0.0f, -3.0f, 0.0f));

                m_pMessageProcessComment.pUILabel.text = string.Empty;
            }
            else
            {
                pUI.SetLocalPosition(Path.GetFileName(sCommentInfo.strPrefab) + "(Clone)", new Vector3(0.0f, -15.0f));
            }
        }
        
        m_pMessageProcessComment.strText = strConvert;
        m_pMessageProcessComment.iTextCount = 0;
        m_pMessageProcessComment.ResetMessageText(true);
        m_pMessageProcessComment.pMessageText = m_pMessageProcessComment.GetEmptyMessageText();
        m_pMessageProcessComment.btProgresLine = 1;
        m_pMessageProcessComment.btSystemProgresLine = 0;
        m_pMessageProcessComment.SetBackSpriteAutoScaleHeight(true);

        return true;
    }

    /// <summary>
    /// 스킬 코멘드
    /// </summary>
    public void AddSkillCommend(int iIndex, int iNameCode, CUnit pUnit, string strColor, float fTime)
    {
        // Builds a skill comment in memory instead of reading the table: a fixed prefab, a 260 by
        // 23 font interval, 4 lines, and the caller's time and name code. It is not added to
        // m_dicCommentInfo.
        stCommentInfo sCommentInfo = new stCommentInfo();
        sCommentInfo.iIndex = iIndex;
        sCommentInfo.strPrefab = "Prefabs/UI/comment_skill_set";
        sCommentInfo.fWidth = 260.0f;
        sCommentInfo.fHeight = 23.0f;
        sCommentInfo.btLine = 4;
        sCommentInfo.fTime = fTime;
        sCommentInfo.eType = stCommentInfo.e_Type.skill;
        sCommentInfo.iCodeComment = iNameCode;

        // pUnit must be non-null, since its index forms the suffix of the clone name.
        string strName = pUnit.iIndex.ToString();
        // The clone name is the prefab file name plus (Clone) plus the unit index. ActiveUI uses
        // it later to find an existing clone.
        string name = Path.GetFileName(sCommentInfo.strPrefab) + "(Clone)" + strName;


        bool bCreate = false;
        CMessageProcess pMessageProcess = null;
        if (null != pUnit)
        {
            strName = pUnit.iIndex.ToString();
            // Looks for a bubble already bound to the same unit index. If one is found, it is
            // cleared and reused instead of making a second clone.
            for (int i = 0; i < m_lstMessageProcessComment.Count; ++i)
            {
                pMessageProcess = m_lstMessageProcessComment[i];
                if (null == pMessageProcess)
                    continue;

                if (null != pMessageProcess.pUnit && pMessageProcess.pUnit.iIndex == pUnit.iIndex)
                {
                    bCreate = true;
                    pMessageProcess.ClearMessage(false);
                    break;
                }
            }

        }

        GameObject pCommentObject = null;
        // A new processor and clone are made only when nothing matched. The clone is registered
        // with the unit-index suffix, and the talk box with that suffix is lowered by 3.
        if (false==bCreate)
        {
            pMessageProcess = new CMessageProcess();

            m_lstMessageProcessComment.Add(pMessageProcess);

            pCommentObject = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load(sCommentInfo.strPrefab));
            pUI.AddDynamicUI(pCommentObject.transform, "Anchor", strName.ToString());

            pMessageProcess.pUnit = pUnit;
            pMessageProcess.strPrefabName = pCommentObject.transform.name;
            pMessageProcess.pUILabel = (UILabel)pCommentObject.GetComponentInChildren(typeof(UILabel));
            pMessageProcess.textParent = pMessageProcess.pUILabel.transform.parent;
            pUI.SetLocalPosition("Bg_main_talk_box" + strName, pUI.GetLocalPosition("Bg_main_talk_box" + strName) + new Vector3(0.0f, -3.0f, 0.0f));
        }
        else
        {
            // A reused bubble is simply shown again.
            pUI.ActiveUI(name, true);
        }
        // Sets the expiry that Update checks: at Time.time 10 with fTime 2, the bubble hides after
        // 12.
        pMessageProcess.fEndTime = Time.time + sCommentInfo.fTime;

        pMessageProcess.pUILabel.text = string.Empty;
        pMessageProcess.SetFontInterval(sCommentInfo.fWidth, sCommentInfo.fHeight, sCommentInfo.btLine);
        
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        // strColor and the named text are joined through SbString. The first two characters of the
        // result are skipped when measuring.
        string strConvert = pUI.SbString(strColor, pLanguageControl.GetText(sCommentInfo.iCodeComment));

        // The negative x scale mirrors the label horizontally, unlike the 14, 14 used for table
        // comments.
        pMessageProcess.pUILabel.transform.localScale = new Vector3(-14.0f, 14.0f);
        pMessageProcess.pUILabel.text = strConvert.Substring(2, strConvert.Length - 2);
        // Falls back to the clone's first UISprite when the processor holds no sprite of its own.
        UISprite pUISprite = pMessageProcess.uiSprite;

        if (null == pUISprite)
            pUISprite = (UISprite)pCommentObject.GetComponentInChildren(typeof(UISprite));

        // The background width is the label width plus 41 of padding. The height of 110 holds only
        // until the automatic height scaling below.
        float fWidth = pMessageProcess.pUILabel.width + 41;
        pUISprite.SetDimensions((int)fWidth, 110);

        pUI.SetLocalPosition(name, new Vector3(150.0f - (fWidth / 2.0f), -35.0f));

        pMessageProcess.pUILabel.text = string.Empty;

        // Bubbles for card index 0 are placed at the unit's projected point, offset by 75 and -10,
        // directly, without the smoothing that Update applies later.
        if (pMessageProcess.pUnit != null && pMessageProcess.pUnit.sCardInfo.iIndex == 0)
        {
            // 사람 위치를 기반으로
            if (null != CSingletonMono<CGamePlay>.Instance)
            {
                CCameraManager pManagerCamera = (CCameraManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
                if (null != pManagerCamera)
                    pManagerCamera.Convert3Dto2D(pMessageProcess.pUnit.pMove.vPosition, ref CDefine.v3Temp);

                CDefine.v3Temp.x += 75.0f;
                CDefine.v3Temp.y -= 10.0f;
            }
            pMessageProcess.v3UIPosition = CDefine.v3Temp;
            pUI.SetLocalPosition(pMessageProcess.strPrefabName, pMessageProcess.v3UIPosition);
        }

        pMessageProcess.strText = strConvert;
        pMessageProcess.iTextCount = 0;
        pMessageProcess.ResetMessageText(false);
        pMessageProcess.pMessageText = pMessageProcess.GetEmptyMessageText();
        pMessageProcess.btProgresLine = 1;
        pMessageProcess.btSystemProgresLine = 0;

        pMessageProcess.SetBackSpriteAutoScaleHeight(true);
        // Reapplies the measured width after the automatic height scaling, keeping whatever height
        // that step set.
        pUISprite.SetDimensions((int)fWidth, pUISprite.height);
    }

    /// <param name="pUnit">머리위의 말 풍선을 띄울경우 필요</param>
    public bool AddSelectComment(int iIndex, int iAddString = 0, CUnit pUnit = null, int iCommentSlot = 0, Vector3 v3Pos = new Vector3())
    {
        // Shares the main-slot check with SetSelectComment, though it shows the comment in a list
        // bubble and never sets m_iSelectComment.
        if (-1 != m_iSelectComment)
            return false;

        // 인덱스가 없으면 넘어간다.
        if (false == m_dicCommentInfo.ContainsKey(iIndex))
            return false;

        stCommentInfo sCommentInfo = m_dicCommentInfo[iIndex];

        // Without a unit the suffix is 0, so every unit-less bubble for one prefab shares one
        // clone name: the prefab name plus (Clone)0.
        string strName = (null != pUnit) ? pUnit.iIndex.ToString() : "0";
        string name = Path.GetFileName(sCommentInfo.strPrefab) + "(Clone)" + strName;


        bool bCreate = false;
        CMessageProcess pMessageProcess = null;
        if (null != pUnit)
        {
            strName = pUnit.iIndex.ToString();
            for (int i = 0; i < m_lstMessageProcessComment.Count; ++i)
            {
                pMessageProcess = m_lstMessageProcessComment[i];
                if (null == pMessageProcess)
                    continue;

                if (null != pMessageProcess.pUnit && pMessageProcess.pUnit.iIndex == pUnit.iIndex)
                {
                    bCreate = true;
                    pMessageProcess.ClearMessage(false);
                    break;
                }
            }

        }
        else
        {
            // Unit-less bubbles are matched by stored prefab name instead of by unit index.
            for (int i=0; i<m_lstMessageProcessComment.Count; ++i)
            {
                pMessageProcess = m_lstMessageProcessComment[i];
                if (null == pMessageProcess)
                    continue;

                if(pMessageProcess.strPrefabName == name)
                {
                    bCreate = true;
                    pMessageProcess.ClearMessage(false);
                    break;
                }
            }
        }

        GameObject pCommentObject = null;
        if(false==bCreate)
        {
            pMessageProcess = new CMessageProcess();

            m_lstMessageProcessComment.Add(pMessageProcess);

            pCommentObject = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load(sCommentInfo.strPrefab));
            pUI.AddDynamicUI(pCommentObject.transform, "Anchor", strName.ToString());

            pMessageProcess.pUnit = pUnit;
            pMessageProcess.strPrefabName = pCommentObject.transform.name;
            pMessageProcess.pUILabel = (UILabel)pCommentObject.GetComponentInChildren(typeof(UILabel));
            pMessageProcess.textParent = pMessageProcess.pUILabel.transform.parent;
            pUI.SetLocalPosition("Bg_main_talk_box" + strName, pUI.GetLocalPosition("Bg_main_talk_box" + strName) + new Vector3(0.0f, -3.0f, 0.0f));
        }
        else
        {
            pUI.ActiveUI(name, true);
        }
        pMessageProcess.fEndTime = Time.time + sCommentInfo.fTime;
      
        pMessageProcess.pUILabel.text = string.Empty;
        pMessageProcess.SetFontInterval(sCommentInfo.fWidth, sCommentInfo.fHeight, sCommentInfo.btLine);

        // A non-zero v3Pos overrides the clone position. The default Vector3.zero keeps the
        // current position.
        if (Vector3.zero != v3Pos)
        {
            pUI.SetLocalPosition(name, v3Pos);
        }

        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string strConvert = pLanguageControl.GetText(sCommentInfo.iCodeComment);

        // iCommentSlot 1 and 2 pick the second and third text codes; any other value keeps the
        // first.
        if(0 != iCommentSlot)
        {
            if(1 == iCommentSlot)
            {
                strConvert = pLanguageControl.GetText(sCommentInfo.iCodeComment2);
            }
            if(2 == iCommentSlot)
            {
                strConvert = pLanguageControl.GetText(sCommentInfo.iCodeComment3);
            }
        }
         

        if (0 != iAddString)
        {
            string strAdd = pLanguageControl.GetText(iAddString);
            strConvert = pUI.SbString(strConvert, strAdd);
        }

        // Uses the same layout as SetSelectComment, but positions the clone by its name with the
        // unit suffix.
        if (sCommentInfo.eType == stCommentInfo.e_Type.ingame || sCommentInfo.eType == stCommentInfo.e_Type.skill)
        {
            pMessageProcess.pUILabel.transform.localScale = new Vector3(14.0f, 14.0f);
            
            if(sCommentInfo.eType == stCommentInfo.e_Type.skill)            
            {
                pMessageProcess.pUILabel.text = strConvert.Substring(2, strConvert.Length - 2);
                UISprite pUISprite = pMessageProcess.uiSprite;

                if (null == pUISprite)
                    pUISprite = (UISprite)pCommentObject.GetComponentInChildren(typeof(UISprite));

                float fWidth = pMessageProcess.pUILabel.width + 41;
                pUISprite.SetDimensions((int)fWidth, 110);

                pUI.SetLocalPosition(name, new Vector3(150.0f - (fWidth / 2.0f), -35.0f));

                pMessageProcess.pUILabel.text = string.Empty;
            }
            else
            {
                pUI.SetLocalPosition(name, new Vector3(0.0f, -15.0f));
            }
        }

        // Bubbles for card index 0 start at the unit's projected point, offset by 75 and -10.
        // Update then smooths their movement.
        if (pMessageProcess.pUnit != null && pMessageProcess.pUnit.sCardInfo.iIndex == 0)
        {
            // 사람 위치를 기반으로
            if (null != CSingletonMono<CGamePlay>.Instance)
            {
                CCameraManager pManagerCamera = (CCameraManager)CSingletonMono<CGamePlay>.Instance.Manager(CManager.EManagerID.MI_CAMERA_MANAGER);
                if (null != pManagerCamera)
                    pManagerCamera.Convert3Dto2D(pMessageProcess.pUnit.pMove.vPosition, ref CDefine.v3Temp);

                CDefine.v3Temp.x += 75.0f;
                CDefine.v3Temp.y -= 10.0f;
            }
            pMessageProcess.v3UIPosition = CDefine.v3Temp;
            pUI.SetLocalPosition(pMessageProcess.strPrefabName, pMessageProcess.v3UIPosition);
        }

        // Boss comments need pUnit. Its card name fills the boss name label, and that label's
        // width plus 41 sets the boss background width, keeping the background's height.
        if (sCommentInfo.eType == stCommentInfo.e_Type.boss)
        {
            string strName2 = pLanguageControl.GetText(pUnit.sCardInfo.iCodeName);

            pUI.EditUILabelText("txt_manager_boss" + strName, strName2);
            pMessageProcess.pUILabel.text = strName2;

            UISprite sprite = (UISprite)pUI.GetUI("Bg_main_talk_boss" + strName);
            
            float fWidth = pMessageProcess.pUILabel.width + 41;
            sprite.SetDimensions((int)fWidth, sprite.height);
            pMessageProcess.pUILabel.text = string.Empty;
        }


        pMessageProcess.strText = strConvert;
        pMessageProcess.iTextCount = 0;
        pMessageProcess.ResetMessageText(false);
        pMessageProcess.pMessageText = pMessageProcess.GetEmptyMessageText();
        pMessageProcess.btProgresLine = 1;
        pMessageProcess.btSystemProgresLine = 0;

        pMessageProcess.SetBackSpriteAutoScaleHeight(true);
        return true;
    }

    public int CommentTypeToIndex(stCommentInfo.e_Type eType)
    {
        // Picks a random table index among comments of the given type. The integer Random.Range
        // excludes its maximum, so 3 entries give entry 0, 1 or 2, and an empty list gives -1.
        int iIndex = UnityEngine.Random.Range(0, m_dicSortTypeCommentInfo[eType].Count);

        if (m_dicSortTypeCommentInfo.ContainsKey(eType))            
        {
            if(m_dicSortTypeCommentInfo[eType].Count > iIndex)
            {
                // Index를 return시킨다.
                return m_dicSortTypeCommentInfo[eType][iIndex].iIndex;               
            }
        }
        return -1;
    }

    // 인덱스로 Comment정보를 return
    public stCommentInfo GetCommentInfo(int iIndex)
    {
        // For an index that is not loaded, returns a newly built stCommentInfo rather than
        // failing.
        if (m_dicCommentInfo.ContainsKey(iIndex))
            return m_dicCommentInfo[iIndex];

        return new stCommentInfo();
    }

    // 현재 진행중인 Event정보를 return
    public stCommentInfo GetNowComment()
    {
        // Reads m_iSelectComment, so it reflects only comments started through SetSelectComment.
        if (IsProgresComment())
            return GetCommentInfo(m_iSelectComment);

        return new stCommentInfo();
    }

    // Comment가 출력중인지 알려준다.
    public bool IsProgresComment()
    {
        return (m_iSelectComment == -1 ? false : true);
        
    }

    // Property
    public Dictionary<int, stCommentInfo> dicCommentInfo { get { return m_dicCommentInfo; } set { m_dicCommentInfo = value; } }
    public int iLatelyComment { get { return m_iLatelyComment; } set { m_iLatelyComment = value; } }


}

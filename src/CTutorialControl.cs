/*
 * Loads an encrypted XML table of tutorials, talk lines and simple tutorials into lookup tables,
 * then runs two kinds of guidance from them. Ordered tutorials are chosen per order type as the
 * entry after the user's highest finished order. Each is gated by scene, prerequisite,
 * type-specific progress and whether its button is visible and uncovered. A chosen talk tutorial
 * is played line by line through a typewriter message process, with game time paused in the
 * gameplay scene. When the talk ends, completion is saved and the next due tutorial is started.
 * Simple tutorials are timed UI hints tracked by unscaled expiry time; they end on timeout or a
 * matching button click and can chain to another hint. LoadFromFile must finish before any check,
 * since every lookup reads the tables it fills.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using ScottGarland;

/// <summary>
/// State comes in two groups. The loaded tables (m_dicTutorial, m_dicOrderTutorial, m_dicTalk,
/// m_lstSimpleTutorial) are filled once by LoadTutorialTable. The running state (eEventProcess,
/// m_iTutorialIndex, m_iSelectEvent, m_iProgresTalk, m_lstSimpleTutorialProcess) is changed by the
/// talk and simple tutorial paths as they run.
/// </summary>
public class CTutorialControl : CControl {
    // 엔진 오브젝트 생성/검색 (CControl 은 엔진 오브젝트가 아님)
    static Object Instantiate(Object pOriginal) { return Object.Instantiate(pOriginal); }
    /// <summary>
    /// CheckTutorialEventDetail uses this to scan every GameObject in the scene, so that check
    /// costs more as the scene grows.
    /// </summary>
    static Object[] FindObjectsOfType(System.Type type) { return Object.FindObjectsOfType(type); }

    /// <summary>
    /// Index of the tutorial whose talk is now playing, or 0 when none is. SetSelectEvent refuses
    /// to start while it is nonzero, and NextTalk clears it when the talk ends.
    /// </summary>
    private int m_iSelectEvent;
    /// <summary>
    /// Returned by GetTutorial for an index that is not in the table. Nothing here assigns it, and
    /// callers read a result with iIndex 0 as not found.
    /// </summary>
    private stTutorial m_sTempTutorial;
    private stSimpleTutorial m_sTempSimpleTutorial;
    /// <summary>
    /// Unscaled time at which UpdateSimpleTutorial may next do work, which limits that work to once
    /// per second.
    /// </summary>
    private float m_fUpdateSimpleTutorialTime;
    /// <summary>
    /// Tutorial last picked by ActiveTutorialEvent. NextTalk, EndTutorialEvent and
    /// SaveTutorialEvent all act on this index.
    /// </summary>
    private int m_iTutorialIndex;
    /// <summary>
    /// Shared queue of characters waiting for the delayed GetNewCharacter coroutine to show their
    /// popups.
    /// </summary>
    private List<stNewCharacter> m_lstNewCharacter = new List<stNewCharacter>();
    /// <summary>
    /// Talk cursor, -1 while idle. SetSelectEvent sets it one below iTalkStart, so the first
    /// NextTalk moves it onto iTalkStart.
    /// </summary>
    private int m_iProgresTalk = -1;
    /// <summary>
    /// Time scale saved when a talk starts and put back when that talk ends.
    /// </summary>
    private float m_fPrevTimeScale = Time.timeScale;
    /// <summary>
    /// Kind of tutorial event now running. The value none means idle, and ActiveTutorialEvent only
    /// starts a tutorial while it is none.
    /// </summary>
    private eTutorialEvent eEventProcess;
    /// <summary>
    /// Types out the current talk line; Update drives its typing.
    /// </summary>
    private CMessageProcess m_pMessageProcessEvent = new CMessageProcess();
    /// <summary>
    /// Shows the speaker name. NextTalk clears it and replaces it with a new process for every
    /// line.
    /// </summary>
    private CMessageProcess m_pMessageProcessEventTalkName = new CMessageProcess();
    /// <summary>
    /// Simple tutorials now on screen, each with its index and the unscaled time at which it
    /// expires.
    /// </summary>
    private List<stSimpleTutorialProcess> m_lstSimpleTutorialProcess = new List<stSimpleTutorialProcess>();
    private Dictionary<int, stTutorial> m_dicTutorial = new Dictionary<int, stTutorial>();
    /// <summary>
    /// For each order type, tutorials keyed by iOrder. After loading, each inner dictionary is
    /// rebuilt so its keys enumerate in ascending order, and the next-tutorial walks depend on that
    /// order.
    /// </summary>
    private Dictionary<stTutorial.e_Type, Dictionary<int, stTutorial>> m_dicOrderTutorial = new Dictionary<stTutorial.e_Type, Dictionary<int, stTutorial>>();
    /// <summary>
    /// Talk lines keyed by talk index; NextTalk reads them from iTalkStart through iTalkEnd.
    /// </summary>
    private Dictionary<int, stTalk> m_dicTalk = new Dictionary<int, stTalk>();
    /// <summary>
    /// Simple tutorial rows kept in file order and searched by linear scan.
    /// </summary>
    private List<stSimpleTutorial> m_lstSimpleTutorial = new List<stSimpleTutorial>();

    /// <summary>
    /// Makes one empty inner dictionary for every order type from none up to but not including max.
    /// Loading and lookups can then index m_dicOrderTutorial by any type in that range without a
    /// missing key.
    /// </summary>
    public CTutorialControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime) {
        for (stTutorial.e_Type eType = stTutorial.e_Type.none; eType < stTutorial.e_Type.max; eType++) {
            m_dicOrderTutorial.Add(eType, new Dictionary<int, stTutorial>());
        }
    }
    /// <summary>
    /// Releases the talk text message process and drops the reference; nothing in this class
    /// creates it again.
    /// </summary>
    public override void OnDestroy() {
        m_pMessageProcessEvent.OnDestroy();
        m_pMessageProcessEvent = null;
    }
    public override void Init() {
    }
    /// <summary>
    /// Coroutine that returns at once when loading has already completed. Otherwise it reads the
    /// table file, decrypts it with a key made from a fixed prefix and the file's base name, parses
    /// the result as XML, fills the tables and marks loading complete.
    /// </summary>
    public override System.Collections.IEnumerator LoadFromFile() {
        if (GetLoadFromFileComplete()) {
            yield break;
        }
        TryLoadFromFile();

        string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "evlaro_tutorial_table.lkt";
        // strFile keeps only the base name without extension. For a path ending in
        // "evlaro_tutorial_table.lkt" it is "evlaro_tutorial_table", and the later
        // Path.GetFileName leaves it unchanged.
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);

        XElement Xmldoc = null;
        // These platforms read the file through WWW, because their streaming assets path is
        // fetched as a URL; Android's streaming assets sit inside the package. All other platforms
        // decrypt straight from the file path.
        if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == CDefine.eXMLResourceMode.NonCompress) ||
             Application.platform == RuntimePlatform.WSAPlayerX86 ||
             Application.platform == RuntimePlatform.WSAPlayerX64 ||
             Application.platform == RuntimePlatform.WSAPlayerARM ) {
            using (WWW wwwUrl = new WWW(strFilePath)) {
                // Waits for the download to finish before wwwUrl.bytes is read.
                yield return wwwUrl;
                // An error is only logged; decryption still runs on whatever bytes came back.
                if (wwwUrl.error != null) {
                    CDefine.DebugLog("error : " + wwwUrl.error);
                }

                Stream stream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "linktown" + Path.GetFileName(strFile)));
                XmlReader reader = XmlReader.Create(stream);
                Xmldoc = XElement.Load(reader);
            }
        }
        else {
            Stream stream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "linktown" + Path.GetFileName(strFile)));
            XmlReader reader = XmlReader.Create(stream);
            Xmldoc = XElement.Load(reader);
        }

        if (Xmldoc != null)
            LoadTutorialTable(Xmldoc);

        // Marks loading as done, so any later call returns at its first check.
        LoadFromFileComplete();
    }

    /// <summary>
    /// Walks the root's child sections, and the section name picks the row type. Each row's
    /// attributes are copied into matching fields. Attributes with empty values are skipped, so
    /// those fields keep their default values, and unknown attribute names are ignored. A malformed
    /// number makes int.Parse, byte.Parse or float.Parse throw, which stops the load.
    /// </summary>
    private void LoadTutorialTable(XElement Xmldoc) {
        string strProductName = string.Empty;

        var Elements = Xmldoc.Elements();
        foreach (var element in Elements) {
            switch (element.Name.ToString()) {
                case "metadata": {
                        var Elements1 = element.Elements();
                        foreach (var element1 in Elements1) {
                            var Attrs1 = element1.Attributes();
                            foreach (var attr1 in Attrs1) {
                                if (string.IsNullOrEmpty(attr1.Value))
                                    continue;
                                switch (attr1.Name.ToString()) {
                                    case "productName":
                                        strProductName = attr1.Value;
                                        break;
                                }
                            }
                        }
                        break;
                    }
                // Each tutorial row goes into m_dicTutorial by index and into its type's order
                // dictionary by iOrder. A repeated index, or a repeated order within one type,
                // makes Dictionary.Add throw ArgumentException.
                case "tutorial": {
                        var Elements1 = element.Elements();
                        foreach (var element1 in Elements1) {
                            stTutorial sDataTable = new stTutorial();
                            var Attrs1 = element1.Attributes();
                            foreach (var attr1 in Attrs1) {
                                if (string.IsNullOrEmpty(attr1.Value))
                                    continue;
                                switch (attr1.Name.ToString()) {
                                    case "index":
                                        sDataTable.iIndex = int.Parse(attr1.Value);
                                        break;
                                    case "order_type":
                                        // order_type is parsed as a byte, so only 0 to 255 is
                                        // accepted before the cast to the enum.
                                        sDataTable.eType = (stTutorial.e_Type)byte.Parse(attr1.Value);
                                        break;
                                    case "order":
                                        sDataTable.iOrder = int.Parse(attr1.Value);
                                        break;
                                    case "order_con":
                                        sDataTable.iOrderCon = int.Parse(attr1.Value);
                                        break;
                                    case "scene":
                                        sDataTable.strScene = attr1.Value;
                                        break;
                                    case "open_stage":
                                        sDataTable.iOpenStage = int.Parse(attr1.Value);
                                        break;
                                    case "condition":
                                        sDataTable.iCondition = int.Parse(attr1.Value);
                                        break;
                                    case "action":
                                        sDataTable.iAction = int.Parse(attr1.Value);
                                        break;
                                    case "prefab":
                                        sDataTable.strPrefab = attr1.Value;
                                        break;
                                    case "event":
                                        // event is parsed as an int and cast to eTutorialEvent
                                        // with no range check.
                                        sDataTable.eEvent = (eTutorialEvent)int.Parse(attr1.Value);
                                        break;
                                    case "root":
                                        sDataTable.strRoot = attr1.Value;
                                        break;
                                    case "processButton":
                                        sDataTable.strProcessButton = attr1.Value;
                                        break;
                                    case "linkButton":
                                        sDataTable.strLinkButton = attr1.Value;
                                        break;
                                    case "talkStart":
                                        sDataTable.iTalkStart = int.Parse(attr1.Value);
                                        break;
                                    case "talkEnd":
                                        sDataTable.iTalkEnd = int.Parse(attr1.Value);
                                        break;
                                    case "popup_code1":
                                        sDataTable.iPopupCode1 = int.Parse(attr1.Value);
                                        break;
                                    case "popup_code2":
                                        sDataTable.iPopupCode2 = int.Parse(attr1.Value);
                                        break;
                                    case "popup_code3":
                                        sDataTable.iPopupCode3 = int.Parse(attr1.Value);
                                        break;
                                }
                            }
                            m_dicTutorial.Add(sDataTable.iIndex, sDataTable);
                            // A type at or above max has no order dictionary, so such a row can
                            // only be reached by its index.
                            if (sDataTable.eType < stTutorial.e_Type.max) {
                                m_dicOrderTutorial[sDataTable.eType].Add(sDataTable.iOrder, sDataTable);
                            }
                        }
                        break;
                    }
                case "talk": {
                        var Elements1 = element.Elements();
                        foreach (var element1 in Elements1) {
                            stTalk sDataTable = new stTalk();
                            var Attrs1 = element1.Attributes();
                            foreach (var attr1 in Attrs1) {
                                if (string.IsNullOrEmpty(attr1.Value))
                                    continue;
                                switch (attr1.Name.ToString()) {
                                    case "index":
                                        sDataTable.iIndex = int.Parse(attr1.Value);
                                        break;
                                    case "action":
                                        // The talk action is parsed as a byte, then cast to
                                        // stTalk.e_Action.
                                        sDataTable.eAction = (stTalk.e_Action)byte.Parse(attr1.Value);
                                        break;
                                    case "action_no":
                                        sDataTable.iActionNo = int.Parse(attr1.Value);
                                        break;
                                    case "name":
                                        sDataTable.strName = attr1.Value;
                                        break;
                                    case "text":
                                        sDataTable.strText = attr1.Value;
                                        break;
                                    case "character":
                                        sDataTable.iCharacter = int.Parse(attr1.Value);
                                        break;
                                    case "namecode":
                                        sDataTable.iNameCode = int.Parse(attr1.Value);
                                        break;
                                    case "textCode":
                                        sDataTable.iTextCode = int.Parse(attr1.Value);
                                        break;
                                    case "pos":
                                        sDataTable.strPos = attr1.Value;
                                        break;
                                    case "bg_atlas":
                                        sDataTable.strBGAtlas = attr1.Value;
                                        break;
                                    case "bg_sprite":
                                        sDataTable.strBGSprite = attr1.Value;
                                        break;
                                    case "talk_box":
                                        sDataTable.strTalkBox = attr1.Value;
                                        break;
                                    case "delay":
                                        // Parsing with the invariant culture reads "0.5" the same
                                        // way whatever the device locale, including locales that
                                        // use a decimal comma.
                                        sDataTable.fDelay = float.Parse(attr1.Value, CultureInfo.InvariantCulture);
                                        break;
                                }
                            }
                            // Rows with no index, or index 0, are dropped. A repeated nonzero
                            // index throws.
                            if (sDataTable.iIndex != 0)
                                m_dicTalk.Add(sDataTable.iIndex, sDataTable);
                        }
                        break;
                    }
                // Simple tutorials are appended with no duplicate check, so GetSimpleTutorial
                // returns the first row with a given index.
                case "simple_tutorial": {
                        var Elements1 = element.Elements();
                        foreach (var element1 in Elements1) {
                            stSimpleTutorial sDataTable = new stSimpleTutorial();
                            var Attrs1 = element1.Attributes();
                            foreach (var attr1 in Attrs1) {
                                if (string.IsNullOrEmpty(attr1.Value))
                                    continue;
                                switch (attr1.Name.ToString()) {
                                    case "index":
                                        sDataTable.iIndex = int.Parse(attr1.Value);
                                        break;
                                    case "condition":
                                        sDataTable.iCondition = int.Parse(attr1.Value);
                                        break;
                                    case "action":
                                        sDataTable.iAction = int.Parse(attr1.Value);
                                        break;
                                    case "ui":
                                        sDataTable.strUI = attr1.Value;
                                        break;
                                    case "time":
                                        // Invariant culture, as with the talk delay, so the
                                        // display time parses the same on every locale.
                                        sDataTable.fTime = float.Parse(attr1.Value, CultureInfo.InvariantCulture);
                                        break;
                                    case "processButton":
                                        sDataTable.strProcessButton = attr1.Value;
                                        break;
                                }
                            }
                            m_lstSimpleTutorial.Add(sDataTable);
                        }
                        break;
                    }
            }
        }

        // Later foreach loops over Keys expect ascending iOrder. OrderBy gets that order by
        // building a fresh dictionary and adding the keys in sorted order, with no removals.
        for (stTutorial.e_Type eType = stTutorial.e_Type.none; eType < stTutorial.e_Type.max; eType++) {
            m_dicOrderTutorial[eType] = OrderBy(m_dicOrderTutorial[eType], false);
        }

        // Drops the parsed tree's content once the tables hold everything they need.
        Xmldoc.RemoveAll();
        Xmldoc = null;
    }

    /// <summary>
    /// Same rebuild as OrderBy, but with keys from largest to smallest.
    /// </summary>
    private Dictionary<int, stTutorial> OrderByDesc(Dictionary<int, stTutorial> dic) {
        return OrderBy(dic, true);
    }
    /// <summary>
    /// Copies the keys, sorts them with a nested-loop exchange sort, then adds the entries to a new
    /// dictionary in that order. The source dictionary is left unchanged. Ascending example with
    /// keys 3,1,2: at i=0, 3&gt;1 swaps to 1,3,2 and 1&gt;2 does not swap; at i=1, 3&gt;2 swaps to
    /// 1,2,3. The new dictionary therefore enumerates 1,2,3. Work grows with the square of the key
    /// count.
    /// </summary>
    private Dictionary<int, stTutorial> OrderBy(Dictionary<int, stTutorial> dic, bool bDesc = false) {
        List<int> lstIndex = new List<int>();
        Dictionary<int, stTutorial> dicTemp = new Dictionary<int, stTutorial>();

        foreach (int i in dic.Keys) {
            lstIndex.Add(i);
        }

        int iTemp = 0;
        for (int i = 0; i < lstIndex.Count; i++) {
            for (int j = i + 1; j < lstIndex.Count; j++) {
                // Ascending swaps when the earlier key is larger; descending swaps when the
                // earlier key is smaller.
                if ((bDesc == false && lstIndex[i] > lstIndex[j]) ||
                    (bDesc == true && lstIndex[i] < lstIndex[j])) {
                    iTemp = lstIndex[j];
                    lstIndex[j] = lstIndex[i];
                    lstIndex[i] = iTemp;
                }
            }
        }

        for (int i = 0; i < lstIndex.Count; i++) {
            dicTemp.Add(lstIndex[i], dic[lstIndex[i]]);
        }

        return dicTemp;
    }

    /// <summary>
    /// Only the talk state does work here. On a tutorial touch, NextTalk moves to the next line if
    /// the current one is fully typed. When NextTalk returns false while a talk is still playing,
    /// the loop calls UpdateMessage until it reports nothing left, so the line finishes typing at
    /// once. Without a touch, typing advances one step whenever the message process's period
    /// elapses. Simple tutorials are updated every call, whatever the state.
    /// </summary>
    public override void Update() {
        switch (eEventProcess) {
            case eTutorialEvent.explain_skill: {
                    break;
                }
            case eTutorialEvent.explain_evade: {
                    break;
                }
            case eTutorialEvent.talk: {
                    if (CSingleton<CInput>.Instance.tutorialTouch == true) {
                        if (NextTalk() == false) {
                            // When NextTalk has just ended the talk, m_iSelectEvent is 0 and this
                            // loop does not run.
                            while(m_iSelectEvent != 0) {
                                if (m_pMessageProcessEvent.UpdateMessage() == false) {
                                    break;
                                }
                            }
                        }
                    }
                    else {
                        // Typing only advances while a talk is playing and its update period has
                        // elapsed.
                        if (m_pMessageProcessEvent.pPeriodUpdate.IsNowUpdateTime() == true &&
                            m_iSelectEvent != 0)
                            m_pMessageProcessEvent.UpdateMessage();
                    }

                    break;
                }
        }

        UpdateSimpleTutorial();
    }

    public void DirectCheckTutorialEvent(string strUI = "") {
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so while a talk holds the time scale at 0 this wait does
    /// not finish. After the wait, the parameterless CheckTutorialEvent starts any tutorial that is
    /// due.
    /// </summary>
    public IEnumerator CheckTutorialEvent(float fDelay, string strUI = "") {
        yield return new WaitForSeconds(fDelay);
        CheckTutorialEvent();
    }

    /// <summary>
    /// For each order type, the tutorial after the user's highest finished order is checked (and
    /// started unless bCheck); returns the first one due, or 0.
    /// </summary>
    public int CheckTutorialEvent(bool bCheck = false) {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        for (stTutorial.e_Type eType = stTutorial.e_Type.none; eType < stTutorial.e_Type.max; eType++) {
            // Highest iOrder among the user's finished tutorials of this type; DefaultIfEmpty
            // makes it 0 when none are finished. For example, finished tutorials with orders 1 and
            // 3 give 3.
            int iOrderKey = pUserInfo.lstTutorial[eType].Select(i => GetTutorial(i).iOrder).DefaultIfEmpty(0).Max();
            // Types are tried in enum order from none upward, and the first type that yields a
            // tutorial wins. Lower types therefore take priority.
            int iFind = CheckTutorialEventDetail(bCheck, iOrderKey, m_dicOrderTutorial[eType], pUserInfo.lstTutorial[eType]);
            if (iFind != 0)
                return iFind;
        }
        return 0;
    }

    /// <summary>
    /// Runs the same next-in-order walk as CheckTutorialEventDetail, but without the scene,
    /// condition or button gates. It returns true only when iIndex is the tutorial right after the
    /// user's highest finished order in its type. An unknown index returns false.
    /// </summary>
    public bool CheckTutorialOrder(int iIndex) {
        stTutorial sTutorial = GetTutorial(iIndex);
        if (sTutorial.iIndex == 0)
            return false;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        int iOrderKey = 0;
        // Reads m_dicTutorial directly, so every index in the user's finished list must exist in
        // the table; otherwise a KeyNotFoundException is thrown.
        for (int i = 0; i < pUserInfo.lstTutorial[sTutorial.eType].Count; i++) {
            if (iOrderKey < m_dicTutorial[pUserInfo.lstTutorial[sTutorial.eType][i]].iOrder)
                iOrderKey = m_dicTutorial[pUserInfo.lstTutorial[sTutorial.eType][i]].iOrder;
        }
        int iOrderKeyNext = 0;
        // iOrderKeyNext is the index of the tutorial at the highest finished order. It stays 0
        // when nothing is finished or no tutorial has that order.
        if (m_dicOrderTutorial[sTutorial.eType].ContainsKey(iOrderKey) == true)
            iOrderKeyNext = m_dicOrderTutorial[sTutorial.eType][iOrderKey].iIndex;
        
        int iFind = 0;
        bool bCheck = false;
        // Walks the type in ascending order. With nothing finished it picks the first entry;
        // otherwise it picks the entry right after the one whose index matches iOrderKeyNext. For
        // example, with orders 1,2,3 holding indices 101,102,103 and order 2 finished, 102 sets
        // the flag and 103 is picked. If the last entry is finished, iFind stays 0.
        foreach (int i in m_dicOrderTutorial[sTutorial.eType].Keys) {
            if (iOrderKeyNext == 0) {
                bCheck = true;
                iFind = m_dicOrderTutorial[sTutorial.eType][i].iIndex;
                break;
            }
            else if (bCheck == true) {
                iFind = m_dicOrderTutorial[sTutorial.eType][i].iIndex;
                break;
            }
            else if (iOrderKeyNext == m_dicOrderTutorial[sTutorial.eType][i].iIndex) {
                bCheck = true;
            }
        }

        return iFind == iIndex;
    }
    /// <summary>
    /// Finds the next tutorial in one order type, then checks in turn its scene, start rules and
    /// optional button visibility. It returns the tutorial's index and, unless bCheck is true,
    /// starts it. It returns 0 when nothing is due. The empty and null guards keep the walk from
    /// running on a type with no tutorials or no user list.
    /// </summary>
    private int CheckTutorialEventDetail(bool bCheck, int iOrderKey, Dictionary<int, stTutorial> dicOrderTutorial, List<int> lstTutorial) {
        if (dicOrderTutorial.Count == 0)
            return 0;
        if (lstTutorial == null)
            return 0;
        // This compares counts only: when the user has as many finished entries as the type has
        // tutorials, the whole type counts as done.
        if (dicOrderTutorial.Count == lstTutorial.Count)
            return 0;

        int iOrderKeyNext = 0;
        if (dicOrderTutorial.ContainsKey(iOrderKey) == true)
            iOrderKeyNext = dicOrderTutorial[iOrderKey].iIndex;
        
        int iFind = 0;
        bool bCheck2 = false;
        // Same ascending walk as in CheckTutorialOrder, picking the entry after the highest
        // finished one.
        foreach (int i in dicOrderTutorial.Keys) {
            if (iOrderKeyNext == 0) {
                bCheck2 = true;
                iFind = dicOrderTutorial[i].iIndex;
                break;
            }
            else if (bCheck2 == true) {
                iFind = dicOrderTutorial[i].iIndex;
                break;
            }
            else if (iOrderKeyNext == dicOrderTutorial[i].iIndex) {
                bCheck2 = true;
            }
        }

        
        // A walk past the last entry leaves iFind at 0, and GetTutorial(0) gives a result with
        // iIndex 0, which stops here.
        stTutorial sTutorial = GetTutorial(iFind);
        if (sTutorial.iIndex == 0)
            return 0;

        // Both names are lowercased and compared as substrings. For example, a tutorial scene
        // "town" matches a current scene "Town01". A tutorial with no scene fits any scene.
        string strThisScene = pUI.strThisScene.ToLower();
        if (string.IsNullOrEmpty(sTutorial.strScene) == false) {
            string strScene = sTutorial.strScene.ToLower();
            if (strThisScene.Contains(strScene) == false)
                return 0;
        }


        bool bCheckStart = false;
        // Tutorial index 1 skips the stage-scene, prerequisite and progress checks below, but the
        // button check still applies to it.
        if (sTutorial.iIndex == 1)
            bCheckStart = true;

        if (bCheckStart == false) {
            // Apart from index 1, a tutorial whose scene text contains "stage_" is never started
            // from this method.
            if (string.IsNullOrEmpty(sTutorial.strScene) == false && sTutorial.strScene.Contains("stage_") == true)
                return 0;

            bool bCheck11 = false;
            bool bCheckOrder = false;

            // The prerequisite is met when iCondition appears among the finished indices of the
            // same type; 0 means there is no prerequisite.
            if (sTutorial.iCondition != 0) {
                for (int i = 0; i < lstTutorial.Count; i++) {
                    if (lstTutorial[i] == sTutorial.iCondition) {
                        bCheck11 = true;
                        break;
                    }
                }
            }
            else
                bCheck11 = true;

            // Progress rule for each type. For example, a hunter_rank tutorial with iOrderCon 5
            // passes once sHunterRank is at least 5. Any type not listed here leaves bCheckOrder
            // false, so it never starts.
            switch (sTutorial.eType) {
                case stTutorial.e_Type.none: {
                        bCheckOrder = true;
                        break;
                    }
                case stTutorial.e_Type.stage: {
                        // The stage-clear check goes through the control registered under
                        // CI_START_INIT, cast to CMapControl.
                        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(EControlID.CI_START_INIT);
                        bCheckOrder = pMapControl.CheckStageClear(sTutorial.iOrderCon);
                        break;
                    }
                case stTutorial.e_Type.hunter_rank: {
                        bCheckOrder = sTutorial.iOrderCon <= CSingleton<CClient>.Instance.pUser.pUserInfo.sHunterRank;
                        break;
                    }
                case stTutorial.e_Type.char_level: {
                        bCheckOrder = sTutorial.iOrderCon <= CSingleton<CClient>.Instance.pUser.pUserInfo.GetHighLevel();
                        break;
                    }
                case stTutorial.e_Type.char_count: {
                        bCheckOrder = sTutorial.iOrderCon <= CSingleton<CClient>.Instance.pUser.pUserInfo.lstCharacter.Count;
                        break;
                    }
            }

            if (bCheck11 == true && bCheckOrder == true)
                bCheckStart = true;
        }

        if (bCheckStart == false)
            return 0;

        // With a process button set, the tutorial starts only if that button is listed in
        // dicUIButtonMessage with an OnClick target that is active in the hierarchy and has an
        // enabled Collider. Its bounds must also not be blocked by any collider gathered below.
        if (string.IsNullOrEmpty(sTutorial.strProcessButton) == false) {
            CUI pUI = this.pUI;
            bool bCheckButton = false;
            Collider comButton = null;

            foreach (string strKey in pUI.dicUIButtonMessage.Keys) {
                if (pUI.dicUIButtonMessage[strKey].ContainsKey(UIButtonMessage.Trigger.OnClick) == false)
                    continue;
                if (pUI.dicUIButtonMessage[strKey][UIButtonMessage.Trigger.OnClick].gameObject.activeInHierarchy == false)
                    continue;

                // Button keys must match strProcessButton exactly. An entry without an enabled
                // collider is skipped, and the search moves on to later keys.
                if (strKey == sTutorial.strProcessButton) {
                    comButton = (Collider)pUI.dicUIButtonMessage[strKey][UIButtonMessage.Trigger.OnClick].GetComponent(typeof(Collider));
                    if (comButton == null)
                        continue;
                    if (comButton.enabled == false)
                        continue;

                    bCheckButton = true;
                    break;
                }
            }

            if (bCheckButton == false)
                return 0;

            // Collects the colliders of every active GameObject on layer 8 that has no UIButton
            // component; these are the candidates that can cover the button.
            GameObject[] allObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
            Collider comUI = null;
            List<Collider> lstCollider = new List<Collider>();
            for (int i = 0; i < allObjects.Length; i++) {
                if (allObjects[i].layer == 8) {
                    if (allObjects[i].GetComponent(typeof(UIButton)) != null)
                        continue;

                    comUI = (Collider)allObjects[i].GetComponent(typeof(Collider));
                    if (comUI == null)
                        continue;
                    if (allObjects[i].activeInHierarchy == false)
                        continue;

                    lstCollider.Add(comUI);
                }
            }

            bCheckButton = false;
            // Builds the minimum and maximum corners of the button's world-space bounds as its
            // center plus or minus half its size on each axis.
            Vector3 v3BoundsMin = comButton.bounds.center;
            Vector3 v3BoundsMax = comButton.bounds.center;
            v3BoundsMin.x -= comButton.bounds.size.x * 0.5f;
            v3BoundsMax.x += comButton.bounds.size.x * 0.5f;
            v3BoundsMin.y -= comButton.bounds.size.y * 0.5f;
            v3BoundsMax.y += comButton.bounds.size.y * 0.5f;
            v3BoundsMin.z -= comButton.bounds.size.z * 0.5f;
            v3BoundsMax.z += comButton.bounds.size.z * 0.5f;
            bool bReturn = true;
            for (int i = 0; i < lstCollider.Count; i++) {
                Collider col = lstCollider[i];
                if (col == null)
                    continue;
                if (col.enabled == false)
                    continue;
                Vector3 v3BoundsMinCheck = col.bounds.center;
                Vector3 v3BoundsMaxCheck = col.bounds.center;
                v3BoundsMinCheck.x -= col.bounds.size.x * 0.5f;
                v3BoundsMaxCheck.x += col.bounds.size.x * 0.5f;
                v3BoundsMinCheck.y -= col.bounds.size.y * 0.5f;
                v3BoundsMaxCheck.y += col.bounds.size.y * 0.5f;
                v3BoundsMinCheck.z -= col.bounds.size.z * 0.5f;
                v3BoundsMaxCheck.z += col.bounds.size.z * 0.5f;
                // A collider blocks the button when their x ranges and y ranges both overlap and
                // the button's minimum z is greater than that collider's maximum z. One blocking
                // collider is enough to return 0.
                if (v3BoundsMin.x < v3BoundsMaxCheck.x &&
                    v3BoundsMax.x > v3BoundsMinCheck.x &&
                    v3BoundsMin.y < v3BoundsMaxCheck.y &&
                    v3BoundsMax.y > v3BoundsMinCheck.y &&
                    v3BoundsMin.z > v3BoundsMaxCheck.z) {
                    bReturn = false;
                    break;
                }
            }

            if (bReturn == false)
                return 0;
        }

        // With bCheck true the caller only asks which tutorial is due; nothing is started.
        if (bCheck == false)
            ActiveTutorialEvent(iFind);
        return iFind;
    }

    public void NextTutorialEvent() {
    }

    public void CheckClickButtonEnd(string strProcessButton) {
    }

    /// <summary>
    /// Tears down the current tutorial: it clears the running event, removes its prefab UI and
    /// restores normal time for the explain events. Unless bTalk is true, a talk tutorial is left
    /// running. NextTalk calls this before SaveTutorialEvent records completion, so the query below
    /// can still see this tutorial as due. In that case this method returns early, and
    /// SaveTutorialEvent resets eEventProcess afterwards.
    /// </summary>
    private void EndTutorialEvent(bool bTalk = false) {

        if (m_dicTutorial == null)
            return;

        stTutorial sTutorial = GetTutorial(m_iTutorialIndex);
        if (sTutorial.iIndex == 0)
            return;

        if (bTalk == false && sTutorial.eEvent == eTutorialEvent.talk)
            return;

        // Passing true only asks which tutorial is due, so this check cannot start a new tutorial.
        int iFind = CheckTutorialEvent(true);
        if (iFind == m_iTutorialIndex)
            return;

        eEventProcess = eTutorialEvent.none;
        if (string.IsNullOrEmpty(sTutorial.strPrefab) == false) {
            // The UI name is the last path segment plus "(Clone)"; for example,
            // "Prefabs/UI/tuto_a" gives "tuto_a(Clone)".
            string[] strSplit = sTutorial.strPrefab.Split('/');
            string strUI = strSplit[strSplit.Length - 1] + "(Clone)";
            if (pUI.GetUI(strUI))
                pUI.RemoveDynamicUI(strUI, true);
        }

        if (sTutorial.eEvent == eTutorialEvent.explain_move
            || sTutorial.eEvent == eTutorialEvent.explain_attack
            || sTutorial.eEvent == eTutorialEvent.explain_skill
            || sTutorial.eEvent == eTutorialEvent.explain_evade) {
            // The explain events set the time scale back to exactly 1, not to the value saved in
            // m_fPrevTimeScale.
            Time.timeScale = 1.0f;
        }
    }

    /// <summary>
    /// Only the first tutorial with this event, in m_dicTutorial's enumeration order, is checked
    /// against the user's finished list. The break stops the search there, so later tutorials with
    /// the same event are never looked at.
    /// </summary>
    public bool CheckDoneTutorial(eTutorialEvent e_TutorialEvent) {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        foreach (int i in m_dicTutorial.Keys) {
            if (m_dicTutorial.ContainsKey(i)) {
                if (m_dicTutorial[i].eEvent == e_TutorialEvent) {
                    for (int j = 0; j < pUserInfo.lstTutorial[m_dicTutorial[i].eType].Count; j++) {
                        if (pUserInfo.lstTutorial[m_dicTutorial[i].eType][j] == i) {
                            return true;
                        }
                    }
                    break;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when iIndex is in the user's finished list for its own order type; false for an unknown
    /// index.
    /// </summary>
    public bool CheckDoneTutorial(int iIndex) {
        stTutorial sTutorial = GetTutorial(iIndex);
        if (sTutorial.iIndex == 0)
            return false;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        for (int j = 0; j < pUserInfo.lstTutorial[sTutorial.eType].Count; j++) {
            if (pUserInfo.lstTutorial[sTutorial.eType][j] == iIndex) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Coroutine that waits fDelay seconds of scaled time, then removes the named dynamic UI.
    /// </summary>
    private IEnumerator RemoveTutorialPrefab(float fDelay, string strUI) {
        yield return new WaitForSeconds(fDelay);
        pUI.RemoveDynamicUI(strUI, true);
        yield break;
    }

    /// <summary>
    /// Shows the reward popup only if it is not already present, but the rewards below are granted
    /// on every call. Those rewards are 1000 gold, the same amount added to biTotalGold, and two of
    /// item 600000. It then plays a sound, refreshes the main UI and saves the file.
    /// </summary>
    private void RewardGold() {
        int iGold = 1000;
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(EControlID.CI_LANG_CONTROL);

        string strPopup = "adpop";
        // UI names here are built by pUI.SbString from a base name and the "adpop" suffix passed
        // to AddDynamicUI.
        if (pUI.GetUI(pUI.SbString("popup_Adpop(Clone)", strPopup)) == null) {
            GameObject goPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_Adpop"));
            pUI.AddDynamicUI(goPopup.transform, "Anchor", strPopup);
            pUI.EditButtonLinkScript(pUI.SbString("Btt_popup_Adpop", strPopup), pUI, UIButtonMessage.Trigger.OnClick);
            pUI.EditButtonLinkFunction(pUI.SbString("Btt_popup_Adpop", strPopup), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
            // The amount is shown with commas inserted, followed by a space and localized text
            // 10006050.
            pUI.EditUILabelText(pUI.SbString("Gold_num", strPopup), pUI.SbString(pUI.InsertComma(iGold.ToString()), " ", pLanguageControl.GetText(10006050)));
            pUI.AddPopupUI(goPopup.name, CChildUI.EChildID.none);
        }

        CSingleton<CClient>.Instance.pUser.pUserInfo.AddGold(iGold);
        CSingleton<CClient>.Instance.pUser.pUserInfo.biTotalGold += iGold;
        CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(600000, 2);
        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");
        CSingleton<CGlobalUI>.Instance.SetMainUI(pUI);
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }

    /// <summary>
    /// Records the current tutorial as finished only once, saving the file and sending a tracking
    /// event the first time. If the tutorial has an iAction, its prefab UI is removed and that
    /// tutorial is passed to ActiveTutorialEvent. Resetting eEventProcess first is what lets that
    /// chained start pass its idle check.
    /// </summary>
    private void SaveTutorialEvent() {
        eEventProcess = eTutorialEvent.none;
        bool bCheck = false;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        stTutorial sTutorial = GetTutorial(m_iTutorialIndex);
        if (sTutorial.eType > stTutorial.e_Type.max)
            return;
        for (int i = 0; i < pUserInfo.lstTutorial[sTutorial.eType].Count; i++) {
            if (pUserInfo.lstTutorial[sTutorial.eType][i] == m_iTutorialIndex) {
                bCheck = true;
                break;
            }
        }

        if (bCheck == false) {
            pUserInfo.SaveMyTutorial(m_iTutorialIndex);
            CSingleton<CFileControl>.Instance.SaveFile(false, false);
            CSingleton<CClient>.Instance.TrackEvent("ETC", "Tutorial", m_iTutorialIndex.ToString(), string.Empty, 1);
        }

        if (sTutorial.iAction != 0) {
            if (string.IsNullOrEmpty(sTutorial.strPrefab) == false) {
                string[] strSplit = sTutorial.strPrefab.Split('/');
                string strUI = strSplit[strSplit.Length - 1] + "(Clone)";
                if (pUI.GetUI(strUI))
                    pUI.RemoveDynamicUI(strUI, true);
            }

            // ActiveTutorialEvent only starts the chained entry if it is a talk tutorial the user
            // has not finished.
            ActiveTutorialEvent(sTutorial.iAction);
        }
    }


    /// <summary>
    /// Starts a talk tutorial the user has not finished, when no tutorial event is running.
    /// </summary>
    public bool ActiveTutorialEvent(int _iKey) {
        stTutorial sTutorial = GetTutorial(_iKey);
        if (sTutorial.iIndex == 0 || sTutorial.eEvent != eTutorialEvent.talk || eEventProcess != eTutorialEvent.none || CheckDoneTutorial(_iKey))
            return false;
        // m_iTutorialIndex and eEventProcess are set before SetSelectEvent because NextTalk reads
        // m_iTutorialIndex. If SetSelectEvent refuses because a talk is already playing, both
        // values stay set anyway.
        m_iTutorialIndex = _iKey;
        eEventProcess = eTutorialEvent.talk;
        return SetSelectEvent(sTutorial);
    }

    /// <summary>
    /// Creates the tutorial prefab under strRoot if it is not present, or moves the existing one
    /// under strRoot. Then, if a link button is named, points that button's OnClick at
    /// "tutorial_touch".
    /// </summary>
    private void LoadTutorialPrefab(int iIndex) {
        stTutorial sTutorial = GetTutorial(iIndex);
        if (sTutorial.iIndex == 0)
            return;

        if (string.IsNullOrEmpty(sTutorial.strPrefab) == false) {
            string[] strSplit = sTutorial.strPrefab.Split('/');
            string strUI = strSplit[strSplit.Length - 1] + "(Clone)";
            Component comUI = pUI.GetUI(strUI);
            if (comUI == null) {
                GameObject goTutorial = (GameObject)Instantiate(ResourceSwitcher.Load(sTutorial.strPrefab));
                pUI.AddDynamicUI(goTutorial.transform, sTutorial.strRoot, string.Empty);
            }
            else if (string.IsNullOrEmpty(sTutorial.strRoot) == false) {
                pUI.Attach(sTutorial.strRoot, comUI.name);
            }

            if (string.IsNullOrEmpty(sTutorial.strLinkButton) == false) {
                pUI.EditButtonLinkScript(sTutorial.strLinkButton, pUI, UIButtonMessage.Trigger.OnClick);
                pUI.EditButtonLinkFunction(sTutorial.strLinkButton, "tutorial_touch", UIButtonMessage.Trigger.OnClick);
            }
        }
    }

    /// <summary>
    /// Allows one talk at a time. It sets the talk cursor one below iTalkStart and saves the time
    /// scale. In the gameplay scene it pauses time unless auto fire is on in both the game mode and
    /// the input settings. Finally it shows the first line. For example, iTalkStart 500 sets the
    /// cursor to 499, and NextTalk moves it to 500.
    /// </summary>
    public bool SetSelectEvent(stTutorial sTutorial) {
        if (m_iSelectEvent != 0)
            return false;

        m_iSelectEvent = sTutorial.iIndex;
        m_iProgresTalk = sTutorial.iTalkStart - 1;

        m_fPrevTimeScale = Time.timeScale;

        if (pUI.strThisScene == CDefine.strSceneGamePlay) {
            if (CSingleton<CClient>.Instance.pGameMode.bAutoFire == false ||
                CSingleton<CInput>.Instance.eAutoFire != CInput.e_AutoFire.autoFire) {
                Time.timeScale = 0.0f;
            }
        }

        return NextTalk();
    }

    /// <summary>
    /// Moves on only when the current line has finished typing. If the next talk index exists and
    /// lies within iTalkStart..iTalkEnd, it shows that line and returns true. Otherwise it ends the
    /// talk: it removes the talk box, runs the end actions, resets state, restores time, then ends,
    /// saves and checks for the next tutorial. It returns false both while a line is still typing
    /// and after the talk has ended.
    /// </summary>
    private bool NextTalk() {
        if (m_iSelectEvent == 0)
            return false;

        stTutorial sTutorialEvent = GetTutorial(m_iTutorialIndex);
        if (sTutorialEvent.iIndex == 0)
            return false;

        // A line counts as done once iTextCount reaches the text length or is one short of it.
        if (m_pMessageProcessEvent.iTextCount == m_pMessageProcessEvent.strText.Length ||
            m_pMessageProcessEvent.iTextCount == m_pMessageProcessEvent.strText.Length - 1) {
            m_iProgresTalk++;
            string strTalkBox = "talkBox";

            // A missing talk index ends the talk early. For example, with a range of 500..503 and
            // 502 absent, the talk ends after 501.
            if (m_dicTalk.ContainsKey(m_iProgresTalk) == true && sTutorialEvent.iTalkStart <= m_iProgresTalk && m_iProgresTalk <= sTutorialEvent.iTalkEnd) {
                stTalk sTalk = m_dicTalk[m_iProgresTalk];

                // The talk box is named from the prefab's file name plus "(Clone)" plus the
                // "talkBox" suffix. For example, "Prefabs/UI/talk_x" gives "talk_x(Clone)talkBox".
                // It is only created when missing.
                if (pUI.GetUI(Path.GetFileName(sTutorialEvent.strPrefab) + "(Clone)" + strTalkBox) == null) {
                    GameObject goTutorial = (GameObject)Instantiate(ResourceSwitcher.Load(sTutorialEvent.strPrefab));
                    pUI.AddDynamicUI(goTutorial.transform, "Anchor", strTalkBox);
                }

                pUI.EditButtonLinkScript("Btt_next_talk" + strTalkBox, pUI, UIButtonMessage.Trigger.OnClick);
                pUI.EditButtonLinkFunction("Btt_next_talk" + strTalkBox, "EH_btn_next_talk", UIButtonMessage.Trigger.OnClick);

                m_pMessageProcessEvent.SetFontInterval(400, 21, 4);
                m_pMessageProcessEvent.pUILabel = (UILabel)pUI.GetUI("txt_manager_talk" + strTalkBox);
                m_pMessageProcessEvent.pUILabel.text = string.Empty;
                m_pMessageProcessEvent.textParent = m_pMessageProcessEvent.pUILabel.transform.parent;

                CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(EControlID.CI_LANG_CONTROL);
                if (sTalk.iTextCode != 0)
                    m_pMessageProcessEvent.strText = pLanguageControl.GetText(sTalk.iTextCode);
                else
                    m_pMessageProcessEvent.strText = sTalk.strText;

                // Typing state is reset here so the new line starts from its first character.
                m_pMessageProcessEvent.iTextCount = 0;
                m_pMessageProcessEvent.ResetMessageText();
                m_pMessageProcessEvent.pMessageText = m_pMessageProcessEvent.GetEmptyMessageText();
                m_pMessageProcessEvent.btProgresLine = 1;
                m_pMessageProcessEvent.btSystemProgresLine = 0;
                m_pMessageProcessEvent.SetBackSpriteAutoScaleHeight(false);

                // The previous name process is cleared before EditUILabelTextMessageProcess
                // returns a new one for this line.
                if (m_pMessageProcessEventTalkName != null)
                    m_pMessageProcessEventTalkName.ClearMessage(false);
                if (sTalk.iNameCode != 0)
                    m_pMessageProcessEventTalkName = pUI.EditUILabelTextMessageProcess("txt_manager_name" + strTalkBox, pLanguageControl.GetText(sTalk.iNameCode), 0, 1, false);
                else
                    m_pMessageProcessEventTalkName = pUI.EditUILabelTextMessageProcess("txt_manager_name" + strTalkBox, sTalk.strName, 0, 1, false);

                // For slots 1 to 5, both character background sprites are hidden first. The slot
                // named strBGAtlas plus the slot number is then shown only if its atlas contains
                // strBGSprite.
                for (byte i = 1; i <= 5; i++) {
                    pUI.ActiveUI("sprite_char1_bg" + i + strTalkBox, false, false);
                    pUI.ActiveUI("sprite_char2_bg" + i + strTalkBox, false, false);

                    string strSprite = sTalk.strBGSprite;
                    UISpriteData atlas = pUI.GetUISpriteDataAtlas(sTalk.strBGAtlas + i + strTalkBox, strSprite);
                    if (atlas != null) {
                        pUI.ActiveUI(sTalk.strBGAtlas + i + strTalkBox, true, false);
                        pUI.EditUISprite(sTalk.strBGAtlas + i + strTalkBox, strSprite);
                    }
                }

                return true;
            }
            else {
                pUI.RemoveDynamicUI(Path.GetFileName(sTutorialEvent.strPrefab) + "(Clone)" + strTalkBox, true);

                // A nonzero first popup code opens the formation popup for this tutorial.
                if (sTutorialEvent.iPopupCode1 != 0)
                    EH_btn_popup_set_formation(sTutorialEvent.iIndex);

                if (sTutorialEvent.iIndex == 20001) {
                    CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(EControlID.CI_CHARACTER_CONTROL);
                    stCharacterInfo sCharacterInfo = pCharacterControl.GetCharacterInfo(3);

                    List<stNewCharacter> lstNewCharacter = new List<stNewCharacter>();
                    // The owned-before flag is read before AddItem gives the character item,
                    // because after that the check would always find the character.
                    lstNewCharacter.Add(new stNewCharacter(3,
                        (CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(3) != null),
                        string.Empty));
                    CSingleton<CClient>.Instance.pUser.pUserInfo.AddItem(sCharacterInfo.iCharacterItem, 1);
                    GetNewCharacter(lstNewCharacter);
                }

                if (sTutorialEvent.iIndex == 20005) {
                    pUI.RemovePopupUI("cha_join_set(Clone)", true);
                }
                // Talk state must be reset before the calls below. SaveTutorialEvent can chain
                // into SetSelectEvent, which refuses while m_iSelectEvent is nonzero.
                m_pMessageProcessEvent.ClearMessage(true);
                m_pMessageProcessEventTalkName.ClearMessage(true);
                m_pMessageProcessEventTalkName.OnDestroy();
                m_pMessageProcessEventTalkName = null;
                m_iSelectEvent = 0;
                m_iProgresTalk = -1;
                // Restores the time scale saved when this talk started.
                Time.timeScale = m_fPrevTimeScale;
                EndTutorialEvent(true);
                SaveTutorialEvent();
                // Starts whichever tutorial is due next now that this one is saved.
                CheckTutorialEvent();
            }
        }
        return false;
    }

    /// <summary>
    /// Creates the formation popup once and wires its "no" button to close it. For tutorial 20001
    /// it links the OK button to a handler; for 30001 it selects the user's highest-level character
    /// in the global UI. The text comes from iPopupCode1, and the two button labels from
    /// iPopupCode2 and iPopupCode3.
    /// </summary>
    private void EH_btn_popup_set_formation(int iIndex) {
        if (pUI.GetUI("popup_set_formation_ok(Clone)") == null) {
            GameObject goFormataionOk = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_set_formation_ok"));
            pUI.AddDynamicUI(goFormataionOk.transform, "Anchor", string.Empty);
            pUI.AddPopupUI(goFormataionOk.name, CChildUI.EChildID.none);
        }
        stTutorial sTutorial = GetTutorial(iIndex);
        pUI.EditButtonLinkScript("Btt_popup_set_formation_ok_no", pUI, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction("Btt_popup_set_formation_ok_no", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        switch (sTutorial.iIndex) {
            case 20001:
                pUI.EditButtonLinkScript("Btt_popup_set_formation_ok", pUI, UIButtonMessage.Trigger.OnClick);
                pUI.EditButtonLinkFunction("Btt_popup_set_formation_ok", "EH_btn_popup_set_formationok", UIButtonMessage.Trigger.OnClick);
                break;
            case 30001:
                CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetHighLevelCharacter();
                break;
        }
        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(EControlID.CI_LANG_CONTROL);
        float fMessageSize = pUI.GetUIWidgetSize("txt_popup_set_formation_ok_contents").x;
        pUI.EditUILabelTextMessageProcess("txt_popup_set_formation_ok_contents", pLanguageControl.GetText(sTutorial.iPopupCode1), fMessageSize, 2, false);
        pUI.EditUILabelText("txt_formation_ok", sTutorial.iPopupCode2);
        pUI.EditUILabelText("txt_formation_ok_no", sTutorial.iPopupCode3);
    }

    /// <summary>
    /// Searches types in enum order and orders in ascending order for the first tutorial the user
    /// has not finished that has an iOpenStage. It returns that stage if the stage's map condition
    /// is cleared or empty, else 0. The search stops at that first candidate either way.
    /// </summary>
    public int GetNotClearRemainStage() {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        for (stTutorial.e_Type eType = stTutorial.e_Type.none; eType < stTutorial.e_Type.max; eType++) {
            foreach (int iOrder in m_dicOrderTutorial[eType].Keys) {
                if (m_dicOrderTutorial[eType][iOrder].iOpenStage != 0 &&
                    pUserInfo.lstTutorial[eType].Exists(value => { return m_dicOrderTutorial[eType][iOrder].iIndex == value; }) == false) {

                    CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(EControlID.CI_START_INIT);
                    stMapInfo sTempMapInfo = pMapControl.GetMapInfo(m_dicOrderTutorial[eType][iOrder].iOpenStage);
                    bool bCheck = true;

                    if (sTempMapInfo.iCondition != 0) {
                        bCheck = pMapControl.CheckStageClear(sTempMapInfo.iCondition);
                    }

                    if (bCheck == true)
                        return m_dicOrderTutorial[eType][iOrder].iOpenStage;
                    else
                        return 0;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Coroutine that adds the entries to the shared queue after a delay of scaled seconds. Only
    /// the call that found the queue empty goes on; the others just enqueue and stop. The one that
    /// goes on waits frame by frame until no get or join character popup is open, then shows the
    /// head of the queue.
    /// </summary>
    public IEnumerator GetNewCharacter(float fDelay, List<stNewCharacter> lstNewCharacter) {
        yield return new WaitForSeconds(fDelay);
        bool bExist = (m_lstNewCharacter.Count == 0) ? true : false;
        m_lstNewCharacter.AddRange(lstNewCharacter);
        if (bExist == false) {
            yield break;
        }

        bool bExistUI = (pUI.GetUI("cha_get_set(Clone)") != null || pUI.GetUI("cha_join_set(Clone)") != null) ? true : false;
        while (bExistUI == true) {
            bExistUI = (pUI.GetUI("cha_get_set(Clone)") != null || pUI.GetUI("cha_join_set(Clone)") != null) ? true : false;
            yield return null;
        }

        // Passes the shared queue itself, so each popup's skip button keeps working through the
        // same list.
        GetNewCharacter(m_lstNewCharacter);

        yield break;
    }

    /// <summary>
    /// Removes the first entry from the list it is given, closes any character or base get popups,
    /// and creates the FX popup named by that entry. It then fills the icon, name and comment.
    /// While entries remain, the skip button calls this method again with the same list; on the
    /// last entry it just closes the popup.
    /// </summary>
    public void GetNewCharacter(List<stNewCharacter> lstNewCharacter) {
        if (lstNewCharacter.Count == 0)
            return;

        int iIndex = lstNewCharacter[0].iIndex;
        string strUI = lstNewCharacter[0].strUI;
        lstNewCharacter.RemoveAt(0);

        pUI.RemovePopupUI("cha_get_set(Clone)", true);
        pUI.RemovePopupUI("cha_join_set(Clone)", true);
        pUI.RemovePopupUI("azit_get_set(Clone)", true);

        GameObject goPopup = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/FX/" + strUI));
        pUI.AddDynamicUI(goPopup.transform, "Anchor", string.Empty);
        pUI.AddPopupUI(goPopup.name, CChildUI.EChildID.none);

        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sInfo = pCharacterControl.GetCharacterInfo(iIndex);
        pUI.EditUISprite("new_cha_image", sInfo.strIcon);
        pUI.EditUILabelText("txt_cha_name", sInfo.iCodeName);
        pUI.EditUILabelText("txt_cha_box_commnet", sInfo.iCodeGet);
        pUI.EditButtonLinkScript("Btt_skip", pUI, UIButtonMessage.Trigger.OnClick);
        if (lstNewCharacter.Count > 0) {
            pUI.EditButtonLinkFunction("Btt_skip", "GetNewCharacter", UIButtonMessage.Trigger.OnClick);
            pUI.SetUIData("Btt_skip", lstNewCharacter, UIButtonMessage.Trigger.OnClick);
        }
        else {
            pUI.EditButtonLinkFunction("Btt_skip", "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
        }

        // Only in rotation maps, and only for character indices 5, 3 and 18, the map manager's
        // bBaseCharacterGetUI flag is set.
        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        if (pMapManager != null && pMapManager.sMapInfo.eType == stMapInfo.e_Type.rotation) {
            if (iIndex == 5 || iIndex == 3 || iIndex == 18)
                pMapManager.bBaseCharacterGetUI = true;
        }
    }

    public eTutorialEvent CheckProcessTutorial() {
        return eEventProcess;
    }

    /// <summary>
    /// Returns null when no CGamePlay instance exists, so callers must handle a missing manager
    /// outside gameplay.
    /// </summary>
    private CManager Manager(CManager.EManagerID eManagerID) {
        if (CSingletonMono<CGamePlay>.Instance == null)
            return null;
        return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
    }

    /// <summary>
    /// An unknown index returns m_sTempTutorial, and callers test the result's iIndex for 0 to
    /// detect it.
    /// </summary>
    public stTutorial GetTutorial(int iIndex) {
        if (m_dicTutorial.ContainsKey(iIndex))
            return m_dicTutorial[iIndex];
        else
            return m_sTempTutorial;
    }

    /// <summary>
    /// Returns the live dictionary, so changes made by a caller affect this control's lookups.
    /// </summary>
    public Dictionary<int, stTutorial> dicTutorial {
        get { return m_dicTutorial; }
    }

    public Dictionary<stTutorial.e_Type, Dictionary<int, stTutorial>> dicOrderTutorial {
        get { return m_dicOrderTutorial; }
    }

    public stSimpleTutorial GetSimpleTutorial(int iIndex) {
        for (int i = 0; i < m_lstSimpleTutorial.Count; i++) {
            if (m_lstSimpleTutorial[i].iIndex == iIndex)
                return m_lstSimpleTutorial[i];
        }

        return m_sTempSimpleTutorial;
    }
    /// <summary>
    /// Compares the enum's numeric value with the row index, so each e_Type value must equal the
    /// index of its simple tutorial row.
    /// </summary>
    public stSimpleTutorial GetSimpleTutorial(stSimpleTutorial.e_Type eType) {
        for (int i = 0; i < m_lstSimpleTutorial.Count; i++) {
            if (m_lstSimpleTutorial[i].iIndex == (int)eType)
                return m_lstSimpleTutorial[i];
        }

        return m_sTempSimpleTutorial;
    }

    /// <summary>
    /// Runs outside gameplay, where there is no map manager, or in rotation maps. It skips when the
    /// user has finished every hint or this one, when this hint's UI is already showing, or when a
    /// prerequisite in its chain is unfinished or still showing. Otherwise it records the hint with
    /// an unscaled expiry, shows its UI, and saves it as finished at once, not on dismissal.
    /// </summary>
    public void ProcessSimpleTutorial(stSimpleTutorial.e_Type eType) {
        CMapManager pMapManager = (CMapManager)Manager(CManager.EManagerID.MI_MAP_MANAGER);
        if (pMapManager != null && pMapManager.sMapInfo.eType != stMapInfo.e_Type.rotation)
            return;

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // Counting shortcut: once the user's saved hint count reaches the table size, nothing more
        // can show.
        if (pUserInfo.lstSimpleTutorial.Count >= m_lstSimpleTutorial.Count)
            return;
        if (pUserInfo.CheckSimpleTutorial((int)eType) == true)
            return;

        stSimpleTutorial sSimpleTutorial = GetSimpleTutorial(eType);
        if (sSimpleTutorial.iIndex == 0)
            return;

        // For the three center-message types the UI is hidden first, so the GetActiveUI test below
        // cannot stop them.
        if (eType == stSimpleTutorial.e_Type.ui_exp_get_center_message_die)
            pUI.ActiveUI(sSimpleTutorial.strUI, false, false);
        else if (eType == stSimpleTutorial.e_Type.ui_exp_get_center_message_alldie)
            pUI.ActiveUI(sSimpleTutorial.strUI, false, false);
        if (eType == stSimpleTutorial.e_Type.ui_exp_get_center_message_offline)
            pUI.ActiveUI(sSimpleTutorial.strUI, false, false);
        if (pUI.GetActiveUI(sSimpleTutorial.strUI) == true)
            return;

        if (sSimpleTutorial.iCondition > 0) {
            stSimpleTutorial sSimpleTutorialCheck = sSimpleTutorial;
            // Follows the prerequisite chain. For example, C needs B and B needs A: B must be
            // finished and hidden, then A must be finished and hidden, and the walk stops at A's
            // zero condition.
            while (sSimpleTutorialCheck.iCondition > 0) {
                sSimpleTutorialCheck = GetSimpleTutorial(sSimpleTutorialCheck.iCondition);
                if (pUserInfo.CheckSimpleTutorial(sSimpleTutorialCheck.iIndex) == false)
                    return;
                if (pUI.GetActiveUI(sSimpleTutorialCheck.strUI) == true)
                    return;
            }
        }
        // Unscaled time lets the hint expire even while a talk has paused time.
        m_lstSimpleTutorialProcess.Add(new stSimpleTutorialProcess(sSimpleTutorial.iIndex, Time.unscaledTime + sSimpleTutorial.fTime));
        pUI.ActiveUI(sSimpleTutorial.strUI, true, false);
        // The three center messages share the label txt_exp_tutorial_0. Showing one sets its text
        // and drops the other two from the running list.
        if (eType == stSimpleTutorial.e_Type.ui_exp_get_center_message_die) {
            pUI.EditUILabelText("txt_exp_tutorial_0", 32100619);
            EndSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_get_center_message_alldie);
            EndSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_get_center_message_offline);
        }
        else if (eType == stSimpleTutorial.e_Type.ui_exp_get_center_message_alldie) {
            pUI.EditUILabelText("txt_exp_tutorial_0", 32100620);
            EndSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_get_center_message_die);
            EndSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_get_center_message_offline);
        }
        if (eType == stSimpleTutorial.e_Type.ui_exp_get_center_message_offline) {
            pUI.EditUILabelText("txt_exp_tutorial_0", 32100621);
            EndSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_get_center_message_die);
            EndSimpleTutorial(stSimpleTutorial.e_Type.ui_exp_get_center_message_alldie);
        }
        pUserInfo.SaveSimpleTutorial(sSimpleTutorial.iIndex);
        CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }

    /// <summary>
    /// Works at most once per unscaled second. While RestPopupUI returns true, each running hint's
    /// expiry moves one second later per tick, so its countdown holds still. Expired hints are
    /// hidden and removed. Only the last expired hint's iAction is kept, and it is started after
    /// the loop, because ProcessSimpleTutorial adds to the list being walked.
    /// </summary>
    private void UpdateSimpleTutorial() {
        if (m_fUpdateSimpleTutorialTime < Time.unscaledTime) {
            m_fUpdateSimpleTutorialTime = Time.unscaledTime + 1.0f;

            if (m_lstSimpleTutorialProcess.Count == 0)
                return;

            int iPopupCount = 0;
            bool bRest = pUI.RestPopupUI();
            for (int i = 0; i < m_lstSimpleTutorialProcess.Count; i++) {
                if (bRest == true) {
                    stSimpleTutorialProcess tempProces = m_lstSimpleTutorialProcess[i];
                    tempProces.fTime++;
                    m_lstSimpleTutorialProcess[i] = tempProces;
                }

                if (m_lstSimpleTutorialProcess[i].fTime < Time.unscaledTime) {
                    stSimpleTutorial sSimpleTutorial = GetSimpleTutorial(m_lstSimpleTutorialProcess[i].iIndex);

                    pUI.ActiveUI(sSimpleTutorial.strUI, false, false);
                    m_lstSimpleTutorialProcess.RemoveAt(i);
                    // Steps the index back after RemoveAt so the entry that moved into slot i is
                    // not skipped.
                    i--;
                    if (sSimpleTutorial.iAction > 0)
                        iPopupCount = sSimpleTutorial.iAction;
                }
            }

            if (iPopupCount > 0)
                ProcessSimpleTutorial((stSimpleTutorial.e_Type)iPopupCount);
        }
    }

    /// <summary>
    /// Ends every running hint whose process button name is a substring of the clicked name. For
    /// example, a click on "Btt_skill_1" ends a hint with "Btt_skill". As in UpdateSimpleTutorial,
    /// only the last matching hint's iAction is started, after the loop.
    /// </summary>
    public void ClickSimpleTutorial(string strProcessButton) {
        if (string.IsNullOrEmpty(strProcessButton))
            return;

        if (m_lstSimpleTutorialProcess.Count == 0)
            return;

        int iPopupCount = 0;
        for (int i = 0; i < m_lstSimpleTutorialProcess.Count; i++) {
            stSimpleTutorial sSimpleTutorial = GetSimpleTutorial(m_lstSimpleTutorialProcess[i].iIndex);
            if (string.IsNullOrEmpty(sSimpleTutorial.strProcessButton))
                continue;

            if (strProcessButton.Contains(sSimpleTutorial.strProcessButton)) {
                pUI.ActiveUI(sSimpleTutorial.strUI, false, false);
                m_lstSimpleTutorialProcess.RemoveAt(i);
                i--;
                if (sSimpleTutorial.iAction > 0)
                    iPopupCount = sSimpleTutorial.iAction;
            }
        }

        if (iPopupCount > 0)
            ProcessSimpleTutorial((stSimpleTutorial.e_Type)iPopupCount);
    }
    
    /// <summary>
    /// Drops the first running entry for this type without hiding its UI or changing what was
    /// saved.
    /// </summary>
    public void EndSimpleTutorial(stSimpleTutorial.e_Type eType) {
        if (m_lstSimpleTutorialProcess.Count == 0)
            return;
        
        for (int i = 0; i < m_lstSimpleTutorialProcess.Count; i++) {
            if (m_lstSimpleTutorialProcess[i].iIndex == (int)eType) {
                m_lstSimpleTutorialProcess.RemoveAt(i);
                i--;
                break;
            }
        }
    }

    public bool CheckSimpleTutorialProcess(stSimpleTutorial.e_Type eType) {
        for (int i = 0; i < m_lstSimpleTutorialProcess.Count; i++) {
            if (m_lstSimpleTutorialProcess[i].iIndex == (int)eType)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the live talk table, not a copy.
    /// </summary>
    public Dictionary<int, stTalk> GetTalk() {
        return m_dicTalk;
    }
}

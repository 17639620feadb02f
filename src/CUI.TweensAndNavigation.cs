/*
 * Reads and changes NGUI UITweener settings on a named UI node, and routes button events either to
 * scene loads or to child UI panels. The tween helpers resolve their target through SetUI or
 * through a given GameObject, then work on the shared field m_pComponent. Scene changes go through
 * the LoadScene coroutine, which rejects repeated requests and keeps the handle of its
 * asynchronous level load in async. Shop and buy handlers destroy sibling panels before
 * AddChildUI, and some handlers store the choice read from the clicked button in CGlobalUI before
 * opening a panel. Several checks that fail show a two-second centered system message and stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CUI : MonoBehaviour
{
    // UI 트위너 시간 구하기
    public float GetTweenTime(string strUIName)
    {
        // Returns the longest delay plus duration among the tweeners on the node and, when it has
        // children, on its descendants. This tells callers when every tween on the node has ended.
        // For example, a tweener with delay 0.2 and duration 0.5 gives 0.7, and a child with delay
        // 0 and duration 1.0 raises the result to 1.0. A failed SetUI, or no tweener at all, gives
        // 0.
        if (SetUI(strUIName) == false)
        {
            return 0.0f;
        }

        float fTime = 0.0f;
        Component[] a_pComponent = m_pComponent.GetComponents(typeof(Component));
        for (int i = 0; i < a_pComponent.Length; i++)
        {
            if (IsUITweenerType(a_pComponent[i]))
            {
                UITweener pUITweener = (UITweener)a_pComponent[i];
                if (fTime < pUITweener.delay + pUITweener.duration)
                {
                    fTime = pUITweener.delay + pUITweener.duration;
                }
            }
        }
        // GetComponentsInChildren also returns the node's own components, and passing true
        // includes inactive descendants. Seeing the root tweeners a second time cannot change a
        // maximum.
        if (m_pComponent.transform.childCount > 0)
        {
            // 자식 컴포넌트들을 뽑아낸다.
            a_pComponent = m_pComponent.GetComponentsInChildren(typeof(Component), true);
            for (int i = 0; i < a_pComponent.Length; i++)
            {
                if (IsUITweenerType(a_pComponent[i]))
                {
                    UITweener pUITweener = (UITweener)a_pComponent[i];
                    if (fTime < pUITweener.delay + pUITweener.duration)
                    {
                        fTime = pUITweener.delay + pUITweener.duration;
                    }
                }
            }
        }

        return fTime;
    }

    // 트위너 사용여부 반환
    public bool GetTweenerEnable(string strUIName)
    {
        // Reports the enabled flag of the first tweener found, looking at the node itself before
        // its descendants. Any further tweeners are not checked, so when their states differ only
        // that first one is reported. No tweener, or a failed SetUI, gives false.
        if (SetUI(strUIName) == false)
        {
            return false;
        }

        Component[] a_pComponent = m_pComponent.GetComponents(typeof(Component));
        for (int i = 0; i < a_pComponent.Length; i++)
        {
            if (IsUITweenerType(a_pComponent[i]))
            {
                UITweener pUITweener = (UITweener)a_pComponent[i];
                return pUITweener.enabled;
            }
        }
        if (m_pComponent.transform.childCount > 0)
        {
            // 자식 컴포넌트들을 뽑아낸다.
            a_pComponent = m_pComponent.GetComponentsInChildren(typeof(Component), true);
            for (int i = 0; i < a_pComponent.Length; i++)
            {
                if (IsUITweenerType(a_pComponent[i]))
                {
                    UITweener pUITweener = (UITweener)a_pComponent[i];
                    return pUITweener.enabled;
                }
            }
        }

        return false;
    }

    // 트위너 사용여부 설정
    public void SetTweenerEnable(string strUIName, bool bEnable, bool bChild = false, GameObject pGameObject = null)
    {
        // When a GameObject is given, strUIName is ignored. The target becomes the first UITweener
        // in that object or its active children, and it replaces m_pComponent for later calls.
        if (pGameObject != null)
        {
            m_pComponent = pGameObject.GetComponentInChildren(typeof(UITweener));
        }
        else
        {
            if (SetUI(strUIName) == false)
            {
                return;
            }
        }

        Component[] a_pComponent = m_pComponent.GetComponents(typeof(Component));
        for (int i = 0; i < a_pComponent.Length; i++)
        {
            if (IsUITweenerType(a_pComponent[i]))
            {
                UITweener pUITweener = (UITweener)a_pComponent[i];
                pUITweener.enabled = bEnable;

                // Enabling restarts each tweener from its beginning and plays it forward.
                // Disabling only switches it off where it stands, without a reset.
                if (bEnable == true)
                {
                    pUITweener.ResetToBeginning();
                    pUITweener.Play(bEnable);
                }
            }
        }
        // Descendants change only when bChild is true. Otherwise only the tweeners on the target
        // node itself are touched.
        if (bChild == true && m_pComponent.transform.childCount > 0)
        {
            // 자식 컴포넌트들을 뽑아낸다.
            a_pComponent = m_pComponent.GetComponentsInChildren(typeof(Component), true);
            for (int i = 0; i < a_pComponent.Length; i++)
            {
                if (IsUITweenerType(a_pComponent[i]))
                {
                    UITweener pUITweener = (UITweener)a_pComponent[i];
                    pUITweener.enabled = bEnable;

                    if (bEnable == true)
                    {
                        pUITweener.ResetToBeginning();
                        pUITweener.Play(bEnable);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets one delay on every tweener of the target. The target is resolved the same way as in
    /// SetTweenerEnable, and descendants are included only when bChild is true.
    /// </summary>
    public void SetTweenerDelay(string strUIName, float fDelay, bool bChild = false, GameObject pGameObject = null)
    {
        if (pGameObject != null)
        {
            m_pComponent = pGameObject.GetComponentInChildren(typeof(UITweener));
        }
        else
        {
            if (SetUI(strUIName) == false)
            {
                return;
            }
        }

        Component[] a_pComponent = m_pComponent.GetComponents(typeof(Component));
        for (int i = 0; i < a_pComponent.Length; i++)
        {
            if (IsUITweenerType(a_pComponent[i]))
            {
                UITweener pUITweener = (UITweener)a_pComponent[i];
                pUITweener.delay = fDelay;
            }
        }
        if (bChild == true && m_pComponent.transform.childCount > 0)
        {
            // 자식 컴포넌트들을 뽑아낸다.
            a_pComponent = m_pComponent.GetComponentsInChildren(typeof(Component), true);
            for (int i = 0; i < a_pComponent.Length; i++)
            {
                if (IsUITweenerType(a_pComponent[i]))
                {
                    UITweener pUITweener = (UITweener)a_pComponent[i];
                    pUITweener.delay = fDelay;
                }
            }
        }
    }

    // 트위너 수행 시간 설정
    public void SetTweenerDuration(string strUIName, float fDuration, bool bChild = false, GameObject pGameObject = null)
    {
        // Sets one duration on the target's tweeners, with the same target resolution and bChild
        // rule as SetTweenerDelay. The new value also changes what GetTweenTime reports
        // afterwards.
        if (pGameObject != null)
        {
            m_pComponent = pGameObject.GetComponentInChildren(typeof(UITweener));
        }
        else
        {
            if (SetUI(strUIName) == false)
            {
                return;
            }
        }

        Component[] a_pComponent = m_pComponent.GetComponents(typeof(Component));
        for (int i = 0; i < a_pComponent.Length; i++)
        {
            if (IsUITweenerType(a_pComponent[i]))
            {
                UITweener pUITweener = (UITweener)a_pComponent[i];
                pUITweener.duration = fDuration;
            }
        }
        if (bChild == true && m_pComponent.transform.childCount > 0)
        {
            // 자식 컴포넌트들을 뽑아낸다.
            a_pComponent = m_pComponent.GetComponentsInChildren(typeof(Component), true);
            for (int i = 0; i < a_pComponent.Length; i++)
            {
                if (IsUITweenerType(a_pComponent[i]))
                {
                    UITweener pUITweener = (UITweener)a_pComponent[i];
                    pUITweener.duration = fDuration;
                }
            }
        }
    }

    // 트위너 플레이 방식 설정 (한번, 왕복)
    public void SetTweenerStyle(string strUIName, UITweener.Style eStyle)
    {
        // Unlike the other setters, the style always goes to every tweener on the node and on all
        // its descendants, inactive ones included, because only GetComponentsInChildren with true
        // is used.
        if (SetUI(strUIName) == false)
        {
            return;
        }

        Component[] a_pComponent = m_pComponent.GetComponentsInChildren(typeof(Component), true);
        for (int i = 0; i < a_pComponent.Length; i++)
        {
            if (IsUITweenerType(a_pComponent[i]))
            {
                UITweener pUITweener = (UITweener)a_pComponent[i];
                pUITweener.style = eStyle;
            }
        }
    }

    /// <summary>
    /// 씬 로딩
    /// </summary>
    public IEnumerator LoadScene(string scene, float fDelay = 0.0f, CGamePlayScene pGamePlayScene = null)
    {
        // The coroutine waits fDelay seconds before any check, so the guard below sees the state
        // at that later moment, not at the call.
        yield return new WaitForSeconds(fDelay);

        // Because && binds tighter than ||, this reads as: (no game play scene, and a target that
        // differs from both the current and the last requested scene, and no load running, and the
        // app not flagged as disconnected) or a game play scene was given. A caller that passes
        // pGamePlayScene therefore skips every check. Example: a second request for the scene just
        // requested is dropped, because m_strInputScene already holds that name.
        if ( pGamePlayScene == null && m_strThisScene != scene && m_strInputScene != scene &&
            (async == null || async.isDone) &&
            CSingleton<CGlobalUI>.Instance.bDissconnectionApp == false ||
            pGamePlayScene != null)
        {
            // 처음 호출이면 데이터 세팅
            if (pGamePlayScene == null || (pGamePlayScene != null && pGamePlayScene.bFirst))
            {
                // Recording the requested name here is what makes the guard reject a repeat
                // request for the same scene. For a game play scene, this block runs only while
                // its bFirst flag is set.
                m_strInputScene = scene;

                ClearParticle();

                // 로딩 수행
                CSingleton<CGlobalUI>.Instance.LoadingNumber(this);

                // 이전 씬 이름 기억
                CSingleton<CGlobalUI>.Instance.strPrevScene = m_strThisScene;

                // 난수표 시드값 만들기
                CSingleton<CRandomTable>.Instance.CreateSeed();
            }

            // From here on, the steps run on every accepted call, first or not. They clear pending
            // message comments and detach all visuals before the level changes.
            CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
            pEventControl.DestroyMessageProcessCommentList();
         

            // 비주얼 닠
            CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
            pVisualManager.ParentNullAllVisual();

            // 앱에서 가라 사운드 정리용
            ResourceSwitcher.CheckSceneInvalid(scene);

            // The check above receives the plain name, and the prefix is added only afterwards.
            // Names containing "Main", "Character" or "stage" (case-sensitive Contains) get "5_"
            // in front, so "Main" loads as "5_Main", while the guard compared the plain name.
            if (scene.Contains("Main") || scene.Contains("Character") || scene.Contains("stage"))
            {
                scene = "5" + "_" + scene;
            }

            // 비동기 로딩
            async = Application.LoadLevelAsync(scene); // 백그라운드 로딩시작

            // The load handle is kept in async so the guard can tell whether a load is still
            // running. Without a game play scene, the current one is destroyed through the map
            // control. With one, the handle is passed to it and the map control's
            // bLoadGamePlayScene flag is cleared.
            if (pGamePlayScene == null)
            {
                CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
                pMapControl.DestroyGamePlayScene();
            }
            else
            {
                pGamePlayScene.pAsyncOperation = async;
                CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
                pMapControl.bLoadGamePlayScene = false;
            }
        }
    }

    // 종료확인
    protected void EH_btn_Quit_OK()
    {
        Application.Quit();
    }

    // prev Scene으로 가기
    protected void EH_btn_GoBack()
    {
        // strPrevScene is set by LoadScene to the scene that was current when the last accepted
        // load began, so this goes back there. The guard drops the request while a load is still
        // running.
        StartCoroutine(LoadScene(CSingleton<CGlobalUI>.Instance.strPrevScene));
    }

    // Title Scene으로 이동
    protected void EH_btn_GoTitle()
    {
        // A CTitleUI instance means the title UI already exists. Instead of reloading the title
        // scene, the handler confirms the settings popup, removes the two cloud popups and calls
        // load_main_enter on it.
        CTitleUI pCTitleUI = CSingletonMono<CTitleUI>.Instance;
        if (pCTitleUI != null)
        {
            EH_btn_popup_set_ok_OK(); 

            RemovePopupUI("demong_cloud_set(Clone)", true);
            RemovePopupUI("demong_cloud_load_set(Clone)", true);

            pCTitleUI.load_main_enter();
        }
        else
        {
            StartCoroutine(LoadScene(CDefine.strSceneTitle));
        }
    }

    // Opening Scene으로 이동
    protected void EH_btn_GoOpening()
    {
        StartCoroutine(LoadScene(CDefine.strSceneOpening));
    }

    // Main Scene으로 이동
    public IEnumerator GoMain(float fDelay)
    {
        // Waits fDelay seconds and then runs EH_btn_GoMain. Like LoadScene, it does nothing unless
        // started with StartCoroutine.
        yield return new WaitForSeconds(fDelay);

        EH_btn_GoMain();
    }

    public void EH_btn_GoMain()
    {
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);

        // An iIndex of 0 is treated as "no such map", and the handler returns without changing any
        // state.
        stMapInfo pInfo = pMapControl.GetMapInfo(1010); // 1-1 map
        if (pInfo.iIndex == 0)
        {
            return;
        }

        // The start time, the last selected map, the map index in both CGlobalUI and the game
        // mode, the cleared hunt list and the disabled auto fire are all set before
        // requestNetworkStateLoadScene runs.
        CSingleton<CClient>.Instance.pGameMode.fStartTime = Time.time;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        pUserInfo.SetLastSelectMap(pInfo);
        CSingleton<CGlobalUI>.Instance.iSelectMap = CSingleton<CClient>.Instance.pGameMode.iSelectMap = pInfo.iIndex;
        CSingleton<CGlobalUI>.Instance.dicHuntMonster.Clear();

        CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;

        requestNetworkStateLoadScene();
    }

    public void EH_btn_PlayGoMain()
    {
        CSingleton<CClient>.Instance.pGameMode.bAutoFire = false;
        // The BackBlack prefab is marked DontDestroyOnLoad so it survives any scene load that
        // follows. bAutoFire is set to false again inside EH_btn_GoMain.
        GameObject pObj = (GameObject)Instantiate(ResourceSwitcher.Load("GlobalPrefabs/BackBlack"));
        DontDestroyOnLoad(pObj);

        EH_btn_GoMain();
    }

    // Go To Character
    protected void EH_btn_GoCharacterStart()
    {
        StartCoroutine(LoadScene(CDefine.strSceneCharacterStart));
    }

    // One More
    protected void EH_btn_OneMore()
    {
        // One More and Next Mission both go through EH_btn_GoMain, so both use the same fixed map
        // lookup.
        EH_btn_GoMain();
    }

    // Next Mission
    protected void EH_btn_NextMission()
    {
        EH_btn_GoMain();
    }

    // 옵션으로 가기
    protected void EH_btn_GoOption()
    {
        RemovePopupUI("popup_skill_learn", true);

        AddChildUI(CChildUI.EChildID.option);
    }

    public void EH_btn_GoRotationStrategy(object data)
    {
        // Null data skips the strategy choice and keeps the current eStrategy, but the panel opens
        // either way. The button data is fetched twice: once to test for null and once to cast it
        // to e_Strategy.
        if (data != null)
        {
            if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
            {
                CSingleton<CGlobalUI>.Instance.eStrategy = (CGlobalUI.e_Strategy)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
            }
        }

        AddChildUI(CChildUI.EChildID.strategy);
    }

    // 결과창 가기
    protected void EH_btn_GoResult()
    {
        AddChildUI(CChildUI.EChildID.result);
    }

    // 소탕으로 가기
    public void EH_btn_GoSweep(int iIndex, bool bMulti = false)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // Sweeping needs day item 810 with a count above zero. ContainsKey is tested first, so a
        // missing key gives false instead of a KeyNotFoundException.
        bool bHaveRepeaterTicket = pUserInfo.dicBuyPackageDayItem.ContainsKey(810) && pUserInfo.dicBuyPackageDayItem[810] > 0;
        if (!bHaveRepeaterTicket)
        {
            CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

            // The message is text 30100025 with [value] replaced by text 32100625. Then every
            // "[]", "#c", "#z" and double space is deleted, so "a  b" becomes "ab", before the
            // text is shown for two seconds.
            string str = pLanguageControl.GetText(30100025);
            str = str.Replace("[value]", pLanguageControl.GetText(32100625));
            str = str.Replace("[]", string.Empty);
            str = str.Replace("#c", string.Empty);
            str = str.Replace("#z", string.Empty);
            str = str.Replace("  ", string.Empty);

            CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, str, 0.0f);
            return;
        }

        // If the sweep panel is not open, it is added and then fetched again to pass the data. If
        // it is already open, SetData is followed by a direct Start() call, so the open panel runs
        // Start again with the new index.
        CChildUI pCUI = GetChildUI(CChildUI.EChildID.sweep);
        if (pCUI == null)
        {
            AddChildUI(CChildUI.EChildID.sweep);

            // 데이터 세팅
            pCUI = GetChildUI(CChildUI.EChildID.sweep);
            if (pCUI != null) ((CChildSweepUI)pCUI).SetData(iIndex, bMulti);
        }
        else
        {
            ((CChildSweepUI)pCUI).SetData(iIndex, bMulti);
            ((CChildSweepUI)pCUI).Start();
        }
    }

    // 무한의 탑 결과창으로 가기
    protected void EH_btn_GoResultMuhan()
    {
        // These handlers pass only a scene name, so they take the guarded path of LoadScene with
        // no delay.
        StartCoroutine(LoadScene(CDefine.strSceneResultMuhan));
    }

    // pvp 결과 가기
    protected void EH_btn_GoResultPVP()
    {
        StartCoroutine(LoadScene(CDefine.strSceneResultPVP));
    }

    // 영웅의 상으로가기
    protected void EH_btn_GoStatue()
    {
        StartCoroutine(LoadScene(CDefine.strSceneStatue));
    }

    // 선택 탭(상점)으로 가기
    protected void EH_btn_GoShop()
    {
        // The costume tab and any tab value not listed here open the costume shop.
        switch (CSingleton<CGlobalUI>.Instance.eShopTab)
        {
            case CGlobalUI.e_ShopTab.package:
                EH_btn_GoShopPackage();
                break;

            case CGlobalUI.e_ShopTab.cash:
                EH_btn_GoShopCash();
                break;

            case CGlobalUI.e_ShopTab.hero:
                EH_btn_GoShopHero();
                break;

            case CGlobalUI.e_ShopTab.special:
                EH_btn_GoShopSpecial();
                break;

            case CGlobalUI.e_ShopTab.equip:
                EH_btn_GoShopEquip();
                break;

            case CGlobalUI.e_ShopTab.day:
                EH_btn_GoShopDay();
                break;

            case CGlobalUI.e_ShopTab.costume:
            default:
                EH_btn_GoShopCostume();
                break;
        }
    }

    // 장비확인하러 가기
    private void EH_btn_GoEquipBox(object data)
    {
        // Does nothing when the clicked button has no first data value. The second value is cast
        // to string and may be null.
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        int iIndex = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        string strEquipPartCode = (string)GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CChildUI pCUI = GetChildUI(CChildUI.EChildID.equipBox);
        if (pCUI == null)
        {
            AddChildUI(CChildUI.EChildID.equipBox);

            // 데이터 세팅
            pCUI = GetChildUI(CChildUI.EChildID.equipBox);
            if (pCUI != null) ((CChildEquipBoxUI)pCUI).SetData(iIndex, strEquipPartCode);
        }
        else
        {
            ((CChildEquipBoxUI)pCUI).SetData(iIndex, strEquipPartCode);
            ((CChildEquipBoxUI)pCUI).Start();
        }
    }

    // 구매 탭으로 가기
    protected void EH_btn_GoBuy()
    {
        // Unlike EH_btn_GoShop, there is no default case, so a tab value not listed opens nothing.
        switch (CSingleton<CGlobalUI>.Instance.eBuyTab)
        {
            case CGlobalUI.e_BuyTab.cash:
                EH_btn_GoBuyCash();
                break;

            case CGlobalUI.e_BuyTab.gold:
                EH_btn_GoBuyGold();
                break;

            case CGlobalUI.e_BuyTab.point:
                EH_btn_GoBuyPoint();
                break;
        }
    }

    #region EVENT
    // 이벤트 전체 함수
    private void RemoveAllEvent(CChildUI.EChildID eChildID)
    {
        // Destroys each listed event panel except eChildID, so only the kept one can survive. An
        // id outside this list destroys them all.
        if (eChildID != CChildUI.EChildID.eventItem)
        {
            DestroyChildUI(CChildUI.EChildID.eventItem);
        }
        if (eChildID != CChildUI.EChildID.eventAccident)
        {
            DestroyChildUI(CChildUI.EChildID.eventAccident);
        }
        if (eChildID != CChildUI.EChildID.eventComeback)
        {
            DestroyChildUI(CChildUI.EChildID.eventComeback);
        }
        if (eChildID != CChildUI.EChildID.eventNewbie)
        {
            DestroyChildUI(CChildUI.EChildID.eventNewbie);
        }
        if (eChildID != CChildUI.EChildID.eventBuy)
        {
            DestroyChildUI(CChildUI.EChildID.eventBuy);
        }
        if (eChildID != CChildUI.EChildID.eventWeek)
        {
            DestroyChildUI(CChildUI.EChildID.eventWeek);
        }
        if (eChildID != CChildUI.EChildID.eventWorldCup)
        {
            DestroyChildUI(CChildUI.EChildID.eventWorldCup);
        }
        if (eChildID != CChildUI.EChildID.eventSkin)
        {
            DestroyChildUI(CChildUI.EChildID.eventSkin);
        }
        if (eChildID != CChildUI.EChildID.eventQuest)
        {
            DestroyChildUI(CChildUI.EChildID.eventQuest);
        }
        if (eChildID != CChildUI.EChildID.eventDice)
        {
            DestroyChildUI(CChildUI.EChildID.eventDice);
        }
        if (eChildID != CChildUI.EChildID.eventValentine)
        {
            DestroyChildUI(CChildUI.EChildID.eventValentine);
        }
        if (eChildID != CChildUI.EChildID.eventNormal)
        {
            DestroyChildUI(CChildUI.EChildID.eventNormal);
        }
        if (eChildID != CChildUI.EChildID.eventNewbieGrowup)
        {
            DestroyChildUI(CChildUI.EChildID.eventNewbieGrowup);
        }
        if (eChildID != CChildUI.EChildID.eventComebackGrowup)
        {
            DestroyChildUI(CChildUI.EChildID.eventComebackGrowup);
        }
        if (eChildID != CChildUI.EChildID.eventXiaoPiece)
        {
            DestroyChildUI(CChildUI.EChildID.eventXiaoPiece);
        }
        if (eChildID != CChildUI.EChildID.eventDubhePiece)
        {
            DestroyChildUI(CChildUI.EChildID.eventDubhePiece);
        }
        if (eChildID != CChildUI.EChildID.eventBuyDouble)
        {
            DestroyChildUI(CChildUI.EChildID.eventBuyDouble);
        }
        if (eChildID != CChildUI.EChildID.eventHalloween)
        {
            DestroyChildUI(CChildUI.EChildID.eventHalloween);
        }
        if (eChildID != CChildUI.EChildID.eventLoginSeven)
        {
            DestroyChildUI(CChildUI.EChildID.eventLoginSeven);
        }
    }
    #endregion

    #region SHOP
    // 상점 전체 함수
    private void RemoveAllShop(CChildUI.EChildID eChildID)
    {
        // The need-cash popup is closed first. Then each of the seven shop tabs other than
        // eChildID is destroyed; shopDiamond and shopOblivion are not in this list.
        RemovePopupUI("popup_need_cash_Panel", true);

        if (eChildID != CChildUI.EChildID.shopPackage)
        {
            DestroyChildUI(CChildUI.EChildID.shopPackage);
        }
        if (eChildID != CChildUI.EChildID.shopCash)
        {
            DestroyChildUI(CChildUI.EChildID.shopCash);
        }
        if (eChildID != CChildUI.EChildID.shopHero)
        {
            DestroyChildUI(CChildUI.EChildID.shopHero);
        }
        if (eChildID != CChildUI.EChildID.shopSpecial)
        {
            DestroyChildUI(CChildUI.EChildID.shopSpecial);
        }
        if (eChildID != CChildUI.EChildID.shopEquip)
        {
            DestroyChildUI(CChildUI.EChildID.shopEquip);
        }
        if (eChildID != CChildUI.EChildID.shopDay)
        {
            DestroyChildUI(CChildUI.EChildID.shopDay);
        }
        if (eChildID != CChildUI.EChildID.shopCostume)
        {
            DestroyChildUI(CChildUI.EChildID.shopCostume);
        }
    }
    #endregion

    private void RemoveAllCollection(CChildUI.EChildID eChildID)
    {
        // Uses the same keep-one rule as the event and shop helpers, for the emblem and artifact
        // collection panels.
        if (eChildID != CChildUI.EChildID.collectionEmblem)
        {
            DestroyChildUI(CChildUI.EChildID.collectionEmblem);
        }
        if (eChildID != CChildUI.EChildID.collectionArtifact)
        {
            DestroyChildUI(CChildUI.EChildID.collectionArtifact);
        }
    }

    #region GUILD_MARK
    // 길드마크 선택으로 가기
    public void EH_btn_select_guild_mark(object data)
    {
        // A missing value returns without opening anything. The flag is written to CGlobalUI
        // before AddChildUI, so it is already set when the guild mark panel opens.
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        bool bFirst = (bool)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        CSingleton<CGlobalUI>.Instance.m_bFirst = bFirst; // 이걸로 처음 만드는 ui인지 판단

        AddChildUI(CChildUI.EChildID.guildMark);
    }
    #endregion

    #region SHOP 이동
    // 패키지 상점 가기
    public void EH_btn_GoShopPackage()
    {
        // Each shop handler destroys the other six shop tabs and then adds its own, so switching
        // tabs leaves no sibling tab open.
        RemoveAllShop(CChildUI.EChildID.shopPackage);
        AddChildUI(CChildUI.EChildID.shopPackage);
    }

    // 캐시 상점 가기
    public void EH_btn_GoShopCash()
    {
        RemoveAllShop(CChildUI.EChildID.shopCash);
        AddChildUI(CChildUI.EChildID.shopCash);
    }

    // 영웅 상점 가기
    public void EH_btn_GoShopHero()
    {
        RemoveAllShop(CChildUI.EChildID.shopHero);
        AddChildUI(CChildUI.EChildID.shopHero);
    }

    // 특별 상점 가기
    public void EH_btn_GoShopSpecial()
    {
        RemoveAllShop(CChildUI.EChildID.shopSpecial);
        AddChildUI(CChildUI.EChildID.shopSpecial);
    }

    // 장비 상점 가기
    public void EH_btn_GoShopEquip()
    {
        RemoveAllShop(CChildUI.EChildID.shopEquip);
        AddChildUI(CChildUI.EChildID.shopEquip);
    }

    // 일일 상점 가기
    public void EH_btn_GoShopDay()
    {
        RemoveAllShop(CChildUI.EChildID.shopDay);
        AddChildUI(CChildUI.EChildID.shopDay);
    }

    // 코스튬 상점 가기
    public void EH_btn_GoShopCostume()
    {
        RemoveAllShop(CChildUI.EChildID.shopCostume);
        AddChildUI(CChildUI.EChildID.shopCostume);
    }

    // 다이아몬드 상점 가기
    public void EH_btn_GoShopDiamond()
    {
        // The Diamond and Oblivion shops close only their own need popup. They do not pass through
        // RemoveAllShop, so any other shop tab stays open.
        RemovePopupUI("popup_need_diamond_Panel", true);
        AddChildUI(CChildUI.EChildID.shopDiamond);
    }

    // 오블 상점 가기
    public void EH_btn_GoShopOblivion()
    {
        RemovePopupUI("popup_need_oblivion_Panel", true);
        AddChildUI(CChildUI.EChildID.shopOblivion);
    }
    #endregion

    #region BUY 이동
    // 구매 탭으로 가기
    protected void EH_btn_GoBuyPoint()
    {
        // Each buy handler closes the need-cash popup and the two other buy tabs before adding its
        // own.
        RemovePopupUI("popup_need_cash_Panel", true);

        DestroyChildUI(CChildUI.EChildID.buyGold);
        DestroyChildUI(CChildUI.EChildID.buyCash);
        AddChildUI(CChildUI.EChildID.buyPoint);
    }

    protected void EH_btn_GoBuyGold()
    {
        RemovePopupUI("popup_need_cash_Panel", true);

        DestroyChildUI(CChildUI.EChildID.buyPoint);
        DestroyChildUI(CChildUI.EChildID.buyCash);
        AddChildUI(CChildUI.EChildID.buyGold);
    }

    protected void EH_btn_GoBuyCash()
    {
        RemovePopupUI("popup_need_cash_Panel", true);

        DestroyChildUI(CChildUI.EChildID.buyGold);
        DestroyChildUI(CChildUI.EChildID.buyPoint);
        AddChildUI(CChildUI.EChildID.buyCash);
    }
    #endregion

    #region SPECIAL_EVENT 이동
    // 특별 이벤트으로 가기
    public void EH_btn_GoSpecialEvent()
    {
        AddChildUI(CChildUI.EChildID.eventSpecial);
    }

    public void EH_btn_GoSpecialEventCloseBuy()
    {
        // Both variants open the special event panel after removing one named popup: the buy point
        // set or the shop set clone.
        RemovePopupUI("demong_ui_buy_point_set", true);
        AddChildUI(CChildUI.EChildID.eventSpecial);
    }

    public void EH_btn_GoSpecialEventCloseShop()
    {
        RemovePopupUI(CDefine.DEMONG_SHOP_SET + "(Clone)", true);
        AddChildUI(CChildUI.EChildID.eventSpecial);
    }
    #endregion

    // 런칭 컨텐츠
    protected void EH_btn_GoEnding()
    {
        StartCoroutine(LoadScene(CDefine.strSceneEnding));
    }


    #region CHARACTER

    // 캐릭터을 선택한다
    protected void EH_btn_GoSelectCharacter(object data)
    {
        // Any non-null data resets iSelectMainUICharacter to -1 before loading, while null data
        // keeps the stored selection. Both this handler and EH_btn_GoSelectInven load the same
        // character scene.
        if (data != null)
        {
            CSingleton<CGlobalUI>.Instance.iSelectMainUICharacter = -1;
        }

        StartCoroutine(LoadScene(CDefine.strSceneCharacter));
    }

    // 캐릭터 인벤토리 가기
    protected void EH_btn_GoSelectInven()
    {
        StartCoroutine(LoadScene(CDefine.strSceneCharacter));
    }

    // 도전 게이지 팝업
    public void EH_btn_PopChallengeReady(object data)
    {
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
        {
            return;
        }
        // The map index comes from the button's first data value and the round from the second,
        // which defaults to 1 when it is absent.
        int iMap = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        int iRound = 1;
        if (GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) != null)
        {
            iRound = (int)GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        }

        CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        stMapInfo pStMapInfo = pMapControl.GetMapInfo(iMap);

        // Time-type maps are refused while CalcHellGateTime(true, true) returns false. Other map
        // types skip this gate.
        if (pStMapInfo.eType == stMapInfo.e_Type.time && !pEventControl.CalcHellGateTime(true, true))
        {
            CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(20000859), 0.0f);
            return;
        }

        // Precedence groups this as (a rank limit is set and the rank is below it) or (too few
        // characters). A limit of 0 disables the rank test, but the character count is always
        // checked. With btLimitPlayer 3 and two characters, the map's explanation text is shown
        // and nothing opens.
        if (pStMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pStMapInfo.sLimitRank || pUserInfo.lstCharacter.Count < pStMapInfo.btLimitPlayer)
        {
            CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(pStMapInfo.iCodeExplain), 0.0f);
            return;
        }

        // Map and round are stored in CGlobalUI first, so they are already set when
        // EH_btn_GoChallengeReady runs.
        CSingleton<CGlobalUI>.Instance.iSelectMap = iMap;
        CSingleton<CGlobalUI>.Instance.iSelectRound = iRound;

        EH_btn_GoChallengeReady();
    }
    #endregion

    // 달의 균열
    protected void EH_btn_GoDungeonUI()
    {
        AddChildUI(CChildUI.EChildID.goDungeon);
    }

    // 스태미너 운명의 문
    public void EH_btn_GoTimeDungeon()
    {
        CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
        List<stMapInfo> lstStMapInfo = pMapControl.GetSortCategoryTypeMapInfo(stMapInfo.e_Category.boss, stMapInfo.e_Type.time);

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The first boss map of type time is used, so the list must hold at least one entry; on an
        // empty list, the indexer throws ArgumentOutOfRangeException.
        stMapInfo pStMapInfo = lstStMapInfo[0];

        CEventControl pEventControl = (CEventControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_EVENT_CONTROL);
        // The gate is checked before the rank and character limits, so a closed gate shows its own
        // text even when a limit also fails.
        if (!pEventControl.CalcHellGateTime(true, true))
        {
            CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(20000859), 0.0f);
            return;
        }

        if (pStMapInfo.sLimitRank != 0 && pUserInfo.sHunterRank < pStMapInfo.sLimitRank || pUserInfo.lstCharacter.Count < pStMapInfo.btLimitPlayer)
        {
            CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(pStMapInfo.iCodeExplain), 0.0f);
            return;
        }

        AddChildUI(CChildUI.EChildID.timeDungeon);
    }

    // 오프라인
    public void EH_btn_GoOffLineUI(ScottGarland.BigInteger biTotalGold, int iGoStage, TimeSpan timeSpan, Dictionary<int, int> dicCalcItem)
    {
        // The child lookup only tells whether the offline panel exists; the values go through the
        // CChildOffLineUI singleton. An open panel gets SetValue and then ResetDisplay, while a
        // newly added one gets only SetValue.
        CChildUI pCUI = GetChildUI(CChildUI.EChildID.offline);

        if(pCUI != null)
        {
            CSingletonMono<CChildOffLineUI>.Instance.SetValue(biTotalGold, iGoStage, timeSpan, dicCalcItem);
            CSingletonMono<CChildOffLineUI>.Instance.ResetDisplay();
        }
        else
        {
            AddChildUI(CChildUI.EChildID.offline);

            pCUI = GetChildUI(CChildUI.EChildID.offline);
            if (pCUI != null)
                CSingletonMono<CChildOffLineUI>.Instance.SetValue(biTotalGold, iGoStage, timeSpan, dicCalcItem);
        }
    }

    // 반복권 환수하기
    public void EH_btn_return_reserve_upgrade()
    {
        // These handlers simply add one child panel and pass no data.
        AddChildUI(CChildUI.EChildID.returnreserveticket);
    }

    // 충전권 사용하기
    public void EH_btn_GoChargeTicketUI()
    {
        AddChildUI(CChildUI.EChildID.chargeTicket);
    }

    // pvp 승급권 사용하기
    public void EH_btn_GoPVPTicketUI()
    {
        AddChildUI(CChildUI.EChildID.pvpTicket);
    }

    // 카오스 티켓 사용하기
    public void EH_btn_GoChaosTicketUI()
    {
        // A btItemSell of 0 blocks the chaos ticket panel and shows text 30900004 instead.
        if (CSingleton<CClient>.Instance.pUser.pUserInfo.btItemSell == 0)
        {
            CSystemMessageControl pSystemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            pSystemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2.0f, pLanguageControl.GetText(30900004), 0.0f);
            return;
        }

        AddChildUI(CChildUI.EChildID.chaosTicket);
    }

    // 스테이지 랭킹
    public void EH_btn_GoStageRankUI()
    {
        AddChildUI(CChildUI.EChildID.stageRank);
    }

    // 잠자기
    public void EH_btn_GoSleepUI()
    {
        // The sleep panel is added before the option popup clone is removed.
        AddChildUI(CChildUI.EChildID.sleep);
        RemovePopupUI("demong_option_set(Clone)", true);
    }

    // 접속서버 선택
    public void EH_btn_GoSelectServerUI()
    {
        AddChildUI(CChildUI.EChildID.selectServer);
    }


    // 친구
    public void EH_btn_GoFriend()
    {
        AddChildUI(CChildUI.EChildID.friend);
    }

    public void EH_btn_GoFriendChat(cFriend pFriend)
    {
        // Follows the same open-or-refresh pattern as the sweep panel. A new panel receives
        // pFriend after being added, and an open one receives it and runs Start() again.
        CChildUI pCUI = GetChildUI(CChildUI.EChildID.friendChat);
        if (pCUI == null)
        {
            AddChildUI(CChildUI.EChildID.friendChat);

            // 데이터 세팅
            pCUI = GetChildUI(CChildUI.EChildID.friendChat);
            if (pCUI != null) ((CChildFriendChatUI)pCUI).SetData(pFriend);
        }
        else
        {
            ((CChildFriendChatUI)pCUI).SetData(pFriend);
            ((CChildFriendChatUI)pCUI).Start();
        }
    }

    // 소환을 클릭하자;
    public void EH_btn_GoFriendSummon()
    {
        AddChildUI(CChildUI.EChildID.friendSummon);
    }
}

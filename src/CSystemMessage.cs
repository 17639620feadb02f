/*
 * Shows, moves and removes one on-screen system message, and eSysMessage picks the prefab, anchor
 * and timing for it. DisplayMessage must run first. It instantiates the prefab, registers it with
 * pUI, fills its label and stamps fNowTime. Update then has to be called repeatedly: it compares
 * elapsed unscaled time against fDisplayTime, starts a fade or slide-out once, and schedules the
 * RemoveMessage coroutine on pUI, with its own fallback removal. UpMessage shifts drop and
 * get-item messages already on screen by a distance that depends on the label. Every object lookup
 * goes through pUI by name, so the name strings in the three switches must stay in step.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The class declares no base class, so it cannot start coroutines itself; every coroutine is
/// started through pUI. pUI must be assigned before Update, UpMessage or DisplayMessage is called.
/// </summary>
public class CSystemMessage
{
    /// <summary>
    /// Set once the display time has run out. It keeps Update from starting the fade and the
    /// RemoveMessage coroutine more than once for the same message.
    /// </summary>
    public bool bRemoved = false;
    public string strMessage = null;
    public float fInitTime = 0.0f;    // 최초 이니셜라이즈 시간
    public float fDelay = 0.0f;       // 지연시간
    public float fDisplayTime = 0.0f; // 출력시간

    /// <summary>
    /// Stamped with Time.unscaledTime by DisplayMessage, and Update measures fDisplayTime from
    /// here. If Update runs before DisplayMessage, this is still 0 and the elapsed time is the
    /// whole time since startup.
    /// </summary>
    public float fNowTime = 0.0f;     // 최초 출력 시간
    /// <summary>
    /// Unscaled time at which removal began, read by the 0.5 second fallback check in Update. The
    /// notification and questitem branches never set it.
    /// </summary>
    public float fRemoveTime = 0.0f;
    /// <summary>
    /// Suffix appended to per-message object names; for example, iIndex 3 gives
    /// "ui_item_message(Clone)3". This lets several item messages of one kind be alive at once,
    /// while notification and quest messages always use suffix 0.
    /// </summary>
    public int iIndex = 0;            // 인덱스

    public E_SYS_MESSAGE eSysMessage; // 메시지 종류
    public CUI pUI;

    /// <summary>
    /// Positions recorded by UpMessage when it starts a slide. v3EndPosition stays Vector3.zero
    /// until the first slide, and UpMessage reads zero as meaning no slide has been started.
    /// </summary>
    private Vector3 v3StartPosition = Vector3.zero;
    private Vector3 v3EndPosition = Vector3.zero;

    public CSystemMessage()
    {
    }
    /// <summary>
    /// Expiry check. Time.unscaledTime ignores Time.timeScale, so messages still time out while the
    /// game is paused. Once more than fDisplayTime seconds have passed since fNowTime, each kind
    /// starts its exit; for example, fNowTime 10 and fDisplayTime 3 start removal on the first call
    /// after time 13.
    /// </summary>
    public void Update()
    {
        switch (eSysMessage)
        {
            case E_SYS_MESSAGE.dropitem:
                if ((Time.unscaledTime - fNowTime > fDisplayTime) && (bRemoved == false))
                {
                    bRemoved = true;
                    fRemoveTime = Time.unscaledTime;
                    // The fade lasts 0.3 s and the coroutine removes the object after 0.4 s, so
                    // the fade has finished before removal.
                    pUI.AddFadeUI("ui_item_message(Clone)" + iIndex, 0f, 0.3f);
                    // 메시지 삭제
                    pUI.StartCoroutine(RemoveMessage(0.4f));
                }//if
                // Fallback removal. WaitForSeconds in RemoveMessage counts scaled time and stalls
                // while Time.timeScale is 0. So once more than 0.5 unscaled seconds have passed
                // since fRemoveTime and the object is still active, it is removed here directly;
                // if removal began at 13.0, this applies from just after 13.5.
                if ((bRemoved == true) && (Time.unscaledTime - fRemoveTime > 0.5f) && pUI.GetActiveUI("ui_item_message(Clone)" + iIndex) == true)
                {
                    pUI.RemoveDynamicUI("ui_item_message(Clone)" + iIndex, true);
                }
                break;
            case E_SYS_MESSAGE.notification:
                // There is one shared notification object with suffix 0, so the expiry of any
                // notification message removes whichever notification is showing. It slides to the
                // top center by 40 instead of fading, and it has no fallback check.
                if ((Time.unscaledTime - fNowTime > fDisplayTime) && (bRemoved == false))
                {
                    bRemoved = true;
                    pUI.AddMovingUI("ui_noti_message(Clone)0", 0f, 0.5f, CUI.E_MOVING_UI_POSITION.E_TOP_CENTER, 40f);
                    // 메시지 삭제
                    pUI.StartCoroutine(RemoveMessage(0.5f));
                }//if
                break;
            case E_SYS_MESSAGE.questitem:
                // Quest messages get no fade or slide; the removal coroutine is started with a
                // zero delay.
                if ((Time.unscaledTime - fNowTime > fDisplayTime) && (bRemoved == false))
                {
                    bRemoved = true;
                    // 메시지 삭제
                    pUI.StartCoroutine(RemoveMessage(0f));
                }//if
                break;
            case E_SYS_MESSAGE.getItem:
                if ((Time.unscaledTime - fNowTime > fDisplayTime) && (bRemoved == false))
                {
                    bRemoved = true;
                    fRemoveTime = Time.unscaledTime;
                    pUI.AddFadeUI("ui_item_message2(Clone)" + iIndex, 0f, 0.3f);
                    // 메시지 삭제
                    pUI.StartCoroutine(RemoveMessage(0.4f));
                }//if
                if ((bRemoved == true) && (Time.unscaledTime - fRemoveTime > 0.5f) && pUI.GetActiveUI("ui_item_message2(Clone)" + iIndex) == true)
                {
                    pUI.RemoveDynamicUI("ui_item_message2(Clone)" + iIndex, true);
                }
                break;
            // The centerItem, centerItem_top, centerItem_bottom, topright and topleft branches
            // follow the dropitem timing exactly. They differ only in the prefab number in the
            // object name: 4, 7, 8, 5 and 6.
            case E_SYS_MESSAGE.centerItem:
                if ((Time.unscaledTime - fNowTime > fDisplayTime) && (bRemoved == false))
                {
                    bRemoved = true;
                    fRemoveTime = Time.unscaledTime;
                    pUI.AddFadeUI("ui_item_message4(Clone)" + iIndex, 0f, 0.3f);
                    // 메시지 삭제
                    pUI.StartCoroutine(RemoveMessage(0.4f));
                }//if
                if ((bRemoved == true) && (Time.unscaledTime - fRemoveTime > 0.5f) && pUI.GetActiveUI("ui_item_message4(Clone)" + iIndex) == true)
                {
                    pUI.RemoveDynamicUI("ui_item_message4(Clone)" + iIndex, true);
                }
                break;
            case E_SYS_MESSAGE.centerItem_top:
                if ((Time.unscaledTime - fNowTime > fDisplayTime) && (bRemoved == false))
                {
                    bRemoved = true;
                    fRemoveTime = Time.unscaledTime;
                    pUI.AddFadeUI("ui_item_message7(Clone)" + iIndex, 0f, 0.3f);
                    // 메시지 삭제
                    pUI.StartCoroutine(RemoveMessage(0.4f));
                }//if
                if ((bRemoved == true) && (Time.unscaledTime - fRemoveTime > 0.5f) && pUI.GetActiveUI("ui_item_message7(Clone)" + iIndex) == true)
                {
                    pUI.RemoveDynamicUI("ui_item_message7(Clone)" + iIndex, true);
                }
                break;
            case E_SYS_MESSAGE.centerItem_bottom:
                if ((Time.unscaledTime - fNowTime > fDisplayTime) && (bRemoved == false))
                {
                    bRemoved = true;
                    fRemoveTime = Time.unscaledTime;
                    pUI.AddFadeUI("ui_item_message8(Clone)" + iIndex, 0f, 0.3f);
                    // 메시지 삭제
                    pUI.StartCoroutine(RemoveMessage(0.4f));
                }//if
                if ((bRemoved == true) && (Time.unscaledTime - fRemoveTime > 0.5f) && pUI.GetActiveUI("ui_item_message8(Clone)" + iIndex) == true)
                {
                    pUI.RemoveDynamicUI("ui_item_message8(Clone)" + iIndex, true);
                }
                break;
            case E_SYS_MESSAGE.topright:
                if ((Time.unscaledTime - fNowTime > fDisplayTime) && (bRemoved == false))
                {
                    bRemoved = true;
                    fRemoveTime = Time.unscaledTime;
                    pUI.AddFadeUI("ui_item_message5(Clone)" + iIndex, 0f, 0.3f);
                    // 메시지 삭제
                    pUI.StartCoroutine(RemoveMessage(0.4f));
                }//if
                if ((bRemoved == true) && (Time.unscaledTime - fRemoveTime > 0.5f) && pUI.GetActiveUI("ui_item_message5(Clone)" + iIndex) == true)
                {
                    pUI.RemoveDynamicUI("ui_item_message5(Clone)" + iIndex, true);
                }
                break;
            case E_SYS_MESSAGE.topleft:
                if ((Time.unscaledTime - fNowTime > fDisplayTime) && (bRemoved == false))
                {
                    bRemoved = true;
                    fRemoveTime = Time.unscaledTime;
                    pUI.AddFadeUI("ui_item_message6(Clone)" + iIndex, 0f, 0.3f);
                    // 메시지 삭제
                    pUI.StartCoroutine(RemoveMessage(0.4f));
                }//if
                if ((bRemoved == true) && (Time.unscaledTime - fRemoveTime > 0.5f) && pUI.GetActiveUI("ui_item_message6(Clone)" + iIndex) == true)
                {
                    pUI.RemoveDynamicUI("ui_item_message6(Clone)" + iIndex, true);
                }
                break;
        }//switch
    }//Update()

    public void OnDestroy()
    {
    }//OnDestroy()

    /// <summary>
    /// For dropitem and getItem, this first settles any slide still in progress, then forces every
    /// UILabel fully opaque. It then starts a new slide of 17 times the GetUILabelY value and
    /// records where that slide should end. For the centered and corner kinds only the settling
    /// step runs, and notification and questitem do nothing.
    /// </summary>
    public void UpMessage()
    {
        switch (eSysMessage)
        {
            case E_SYS_MESSAGE.dropitem:
                // A non-zero v3EndPosition means an earlier call started a slide. If the object is
                // not at that point, its moving and fading are cancelled and it is snapped there,
                // so the next slide starts from a settled position. An end point of exactly
                // Vector3.zero looks like no slide and skips the snap.
                if ((v3EndPosition != Vector3.zero) &&
                    (v3EndPosition != pUI.GetLocalPosition("ui_item_message(Clone)" + iIndex, false)))
                {
                    pUI.DeleteMovingUI("ui_item_message(Clone)" + iIndex);
                    pUI.DeleteFadeUI("ui_item_message(Clone)" + iIndex);

                    // 딱히 끝났을 수도 있고, 이동도중 라벨 크기가 변해서 위치가 다를 수 있다.
                    pUI.SetLocalPosition("ui_item_message(Clone)" + iIndex, v3EndPosition);
                }//if
                {
                    // 알파 처리
                    // drop_item_mess 만 1로 세팅
                    {
                        // Restores full opacity on the labels, undoing any partial fade.
                        // GetComponentsInChildren(true) includes inactive children, and the exact
                        // type test matches UILabel itself but not subclasses. Color is a struct,
                        // so it is copied, changed and assigned back.
                        Component component = pUI.GetUI("ui_item_message(Clone)" + iIndex);
                        if (component != null)
                        {
                            foreach (Component subComponent in component.GetComponentsInChildren<Component>(true))
                            {
                                if (subComponent.GetType() == typeof(UILabel))
                                {
                                    Color color = ((UILabel)subComponent).color;
                                    color.a = 1f;
                                    ((UILabel)subComponent).color = color;
                                }
                            }
                        }//if
                    }
                }
                {
                    // If GetUILabelY returns 2, the slide amount passed is 34 and the recorded end
                    // y is the start y minus 34.
                    var fSize = pUI.GetUILabelY("ItemUILabel" + iIndex);
                    pUI.AddMovingUI("ui_item_message(Clone)" + iIndex, 0f, 0.5f, CUI.E_MOVING_UI_POSITION.E_BOT_CENTER, 17f * fSize);
                    // The start position is read right after the slide is registered, and the end
                    // point is derived from it rather than read back after the slide.
                    v3StartPosition = pUI.GetLocalPosition("ui_item_message(Clone)" + iIndex, false);
                    v3EndPosition = v3StartPosition;
                    v3EndPosition.y -= (17f * fSize);
                }
                break;
            case E_SYS_MESSAGE.notification:
                break;
            case E_SYS_MESSAGE.questitem:
                break;
            case E_SYS_MESSAGE.getItem:
                if ((v3EndPosition != Vector3.zero) &&
                    (v3EndPosition != pUI.GetLocalPosition("ui_item_message2(Clone)" + iIndex, false)))
                {
                    pUI.DeleteMovingUI("ui_item_message2(Clone)" + iIndex);
                    pUI.DeleteFadeUI("ui_item_message2(Clone)" + iIndex);

                    // 딱히 끝났을 수도 있고, 이동도중 라벨 크기가 변해서 위치가 다를 수 있다.
                    pUI.SetLocalPosition("ui_item_message2(Clone)" + iIndex, v3EndPosition);
                }//if
                {
                    // 알파 처리
                    // drop_item_mess 만 1로 세팅
                    {
                        Component component = pUI.GetUI("ui_item_message2(Clone)" + iIndex);
                        if (component != null)
                        {
                            foreach (Component subComponent in component.GetComponentsInChildren<Component>(true))
                            {
                                if (subComponent.GetType() == typeof(UILabel))
                                {
                                    Color color = ((UILabel)subComponent).color;
                                    color.a = 1f;
                                    ((UILabel)subComponent).color = color;
                                }
                            }
                        }//if
                    }
                }
                {
                    var fSize = pUI.GetUILabelY("ItemUILabel" + iIndex);
                    // Mirror of dropitem: the slide amount is negated, giving -34 for a
                    // GetUILabelY of 2, and the recorded end y is the start y plus 34.
                    pUI.AddMovingUI("ui_item_message2(Clone)" + iIndex, 0f, 0.5f, CUI.E_MOVING_UI_POSITION.E_BOT_CENTER, -17f * fSize);
                    v3StartPosition = pUI.GetLocalPosition("ui_item_message2(Clone)" + iIndex, false);
                    v3EndPosition = v3StartPosition;
                    v3EndPosition.y += (17f * fSize);
                }
                break;
            case E_SYS_MESSAGE.centerItem:
                // Only the snap step runs for this kind; no new slide is started and no end point
                // is recorded here.
                if ((v3EndPosition != Vector3.zero) &&
                    (v3EndPosition != pUI.GetLocalPosition("ui_item_message4(Clone)" + iIndex, false)))
                {
                    pUI.DeleteMovingUI("ui_item_message4(Clone)" + iIndex);
                    pUI.DeleteFadeUI("ui_item_message4(Clone)" + iIndex);

                    // 딱히 끝났을 수도 있고, 이동도중 라벨 크기가 변해서 위치가 다를 수 있다.
                    pUI.SetLocalPosition("ui_item_message4(Clone)" + iIndex, v3EndPosition);
                }//if
                break;
            case E_SYS_MESSAGE.centerItem_top:
                if ((v3EndPosition != Vector3.zero) &&
                    (v3EndPosition != pUI.GetLocalPosition("ui_item_message7(Clone)" + iIndex, false)))
                {
                    pUI.DeleteMovingUI("ui_item_message7(Clone)" + iIndex);
                    pUI.DeleteFadeUI("ui_item_message7(Clone)" + iIndex);

                    // 딱히 끝났을 수도 있고, 이동도중 라벨 크기가 변해서 위치가 다를 수 있다.
                    pUI.SetLocalPosition("ui_item_message7(Clone)" + iIndex, v3EndPosition);
                }//if
                break;
            case E_SYS_MESSAGE.centerItem_bottom:
                if ((v3EndPosition != Vector3.zero) &&
                    (v3EndPosition != pUI.GetLocalPosition("ui_item_message8(Clone)" + iIndex, false)))
                {
                    pUI.DeleteMovingUI("ui_item_message8(Clone)" + iIndex);
                    pUI.DeleteFadeUI("ui_item_message8(Clone)" + iIndex);

                    // 딱히 끝났을 수도 있고, 이동도중 라벨 크기가 변해서 위치가 다를 수 있다.
                    pUI.SetLocalPosition("ui_item_message8(Clone)" + iIndex, v3EndPosition);
                }//if
                break;
            case E_SYS_MESSAGE.topright:
                if ((v3EndPosition != Vector3.zero) &&
                    (v3EndPosition != pUI.GetLocalPosition("ui_item_message5(Clone)" + iIndex, false)))
                {
                    pUI.DeleteMovingUI("ui_item_message5(Clone)" + iIndex);
                    pUI.DeleteFadeUI("ui_item_message5(Clone)" + iIndex);

                    // 딱히 끝났을 수도 있고, 이동도중 라벨 크기가 변해서 위치가 다를 수 있다.
                    pUI.SetLocalPosition("ui_item_message5(Clone)" + iIndex, v3EndPosition);
                }//if
                break;
            case E_SYS_MESSAGE.topleft:
                if ((v3EndPosition != Vector3.zero) &&
                    (v3EndPosition != pUI.GetLocalPosition("ui_item_message6(Clone)" + iIndex, false)))
                {
                    pUI.DeleteMovingUI("ui_item_message6(Clone)" + iIndex);
                    pUI.DeleteFadeUI("ui_item_message6(Clone)" + iIndex);

                    // 딱히 끝났을 수도 있고, 이동도중 라벨 크기가 변해서 위치가 다를 수 있다.
                    pUI.SetLocalPosition("ui_item_message6(Clone)" + iIndex, v3EndPosition);
                }//if
                break;
        }//switch
    }//UpMessage()
    /// <summary>
    /// Coroutine started through pUI by Update. It waits fDelay seconds of scaled game time, then
    /// removes this message's object by the same name Update and DisplayMessage use. The parameter
    /// hides the fDelay field, so the field plays no part here.
    /// </summary>
    IEnumerator RemoveMessage(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        switch (eSysMessage)
        {
            case E_SYS_MESSAGE.dropitem:
                pUI.RemoveDynamicUI("ui_item_message(Clone)" + iIndex, true);
                break;
            case E_SYS_MESSAGE.notification:
                pUI.RemoveDynamicUI("ui_noti_message(Clone)0", true);
                break;
            case E_SYS_MESSAGE.questitem:
                // Quest removal uses the fixed suffix 0, matching DisplayMessage.
                pUI.RemoveDynamicUI("ui_quest_message(Clone)0", true);
                break;
            case E_SYS_MESSAGE.getItem:
                pUI.RemoveDynamicUI("ui_item_message2(Clone)" + iIndex, true);
                break;
            case E_SYS_MESSAGE.centerItem:
                pUI.RemoveDynamicUI("ui_item_message4(Clone)" + iIndex, true);
                break;
            case E_SYS_MESSAGE.centerItem_top:
                pUI.RemoveDynamicUI("ui_item_message7(Clone)" + iIndex, true);
                break;
            case E_SYS_MESSAGE.centerItem_bottom:
                pUI.RemoveDynamicUI("ui_item_message8(Clone)" + iIndex, true);
                break;
            case E_SYS_MESSAGE.topright:
                pUI.RemoveDynamicUI("ui_item_message5(Clone)" + iIndex, true);
                break;
            case E_SYS_MESSAGE.topleft:
                pUI.RemoveDynamicUI("ui_item_message6(Clone)" + iIndex, true);
                break;
        }//switch
    }//RemoveMessage()

    /// <summary>
    /// Creates and fills the on-screen object for this message and stamps fNowTime, which starts
    /// the time Update measures. The names the rest of the class looks up are the prefab name,
    /// "(Clone)" (which Unity's Instantiate appends), and the suffix passed to AddDynamicUI here.
    /// </summary>
    public void DisplayMessage()
    {
        fNowTime = Time.unscaledTime;

        switch (eSysMessage)
        {
            case E_SYS_MESSAGE.dropitem:
                GameObject drop_item_mess = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_item_message"));
                // Drop messages attach to "Anchor_BottomLeft"; every other kind uses "Anchor".
                pUI.AddDynamicUI(drop_item_mess.transform, "Anchor_BottomLeft", iIndex.ToString());

                // 아이템 습득시 패널 너비 조절
                {
                    // Panel sizing. The label is filled with the '#'-stripped text so its width is
                    // measured without the marker pairs. The first UISprite found is then widened
                    // to that width plus 20 percent at a fixed height of 25, and the label is
                    // cleared. A width of 150 gives 180 by 25, and 150.9 gives 181 because the
                    // cast truncates.
                    UISprite itemMesPanel = (UISprite)drop_item_mess.GetComponentInChildren(typeof(UISprite));
                    if (itemMesPanel != null)
                    {
                        // 사이즈 구하려고 좌표는 UI Panel로 이동 해 두고
                        pUI.EditUILabelText("ItemUILabel" + iIndex, RemoveSharp(strMessage));
                        float width = pUI.GetUILabelWidth("ItemUILabel" + iIndex);
                        itemMesPanel.SetDimensions((int)(width + (width * 0.2f)), 25);
                        // 다시 원상복구
                        pUI.EditUILabelText("ItemUILabel" + iIndex, string.Empty);
                    }//if
                }
                // The final text is set only after sizing, through EditUILabelTextMessageProcess,
                // and uses the unstripped message.
                pUI.EditUILabelTextMessageProcess("ItemUILabel" + iIndex, strMessage);
                break;
            case E_SYS_MESSAGE.notification:
                // Only one notification object, with suffix 0, is created at a time. If one is
                // already active, this message shows nothing new, yet its own Update still removes
                // the shared object when it expires.
                if (pUI.GetActiveUI("ui_noti_message(Clone)0") == false)
                {
                    GameObject notification = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_noti_message"));
                    pUI.AddDynamicUI(notification.transform, "Anchor", "0");

                    pUI.EditUILabelTextMessageProcess("NotiUILabel0", strMessage);
                    pUI.AddMovingUI("ui_noti_message(Clone)0", 0f, 0.5f, CUI.E_MOVING_UI_POSITION.E_BOT_CENTER, 40f);
                }
                break;
            case E_SYS_MESSAGE.questitem:
                if (pUI.GetActiveUI("ui_quest_message(Clone)0") == false)
                {
                    GameObject quest_item_mess = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_quest_message"));
                    pUI.AddDynamicUI(quest_item_mess.transform, "Anchor", "0");

                    // Depth comes from the popup count: with 2 popups open, z becomes -(3 * 200) =
                    // -600. The same placement is used for every kind below except dropitem and
                    // notification.
                    pUI.SetLocalPosition(quest_item_mess.name, new Vector3(0, 0, -((pUI.PopupUICount() + 1) * 200)));
                    pUI.EditUILabelTextMessageProcess("ItemUILabel0", strMessage);
                }
                break;
            case E_SYS_MESSAGE.getItem:
                GameObject getitem_mess = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_item_message2"));
                pUI.AddDynamicUI(getitem_mess.transform, "Anchor", iIndex.ToString());

                pUI.SetLocalPosition(getitem_mess.name, new Vector3(0, 0, -((pUI.PopupUICount() + 1) * 200)));

                // 아이템 습득시 패널 너비 조절
                {
                    UISprite itemMesPanel = (UISprite)getitem_mess.GetComponentInChildren(typeof(UISprite));
                    if (itemMesPanel != null)
                    {
                        // 사이즈 구하려고 좌표는 UI Panel로 이동 해 두고
                        pUI.EditUILabelText("ItemUILabel" + iIndex, RemoveSharp(strMessage));
                        float width = pUI.GetUILabelWidth("ItemUILabel" + iIndex);
                        itemMesPanel.SetDimensions((int)(width + (width * 0.2f)), 25);
                        // 다시 원상복구
                        pUI.EditUILabelText("ItemUILabel" + iIndex, string.Empty);
                    }//if
                }
                // Unlike dropitem, the text is set with EditUILabelText, and the fade-in is
                // started with the extra true argument, which every kind from here on also passes.
                pUI.EditUILabelText("ItemUILabel" + iIndex, strMessage);
                pUI.AddFadeUI("ui_item_message2(Clone)" + iIndex, 0f, 0.3f, true);
                break;

            case E_SYS_MESSAGE.centerItem:
                GameObject centeritem_mess = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_item_message4"));
                pUI.AddDynamicUI(centeritem_mess.transform, "Anchor", iIndex.ToString());

                pUI.SetLocalPosition(centeritem_mess.name, new Vector3(0, 0, -((pUI.PopupUICount() + 1) * 200)));
                {
                    // For the centered and corner kinds the sprite is only checked, not resized.
                    // The label keeps the '#'-stripped text and is not cleared afterwards, so
                    // these messages show the text without the marker pairs.
                    UISprite itemMesPanel = (UISprite)centeritem_mess.GetComponentInChildren(typeof(UISprite));
                    if (itemMesPanel != null)
                    {
                        // 사이즈 구하려고 좌표는 UI Panel로 이동 해 두고
                        pUI.EditUILabelText("ItemUILabel" + iIndex, RemoveSharp(strMessage));
                    }//if
                }
                pUI.AddFadeUI("ui_item_message4(Clone)" + iIndex, 0f, 0.3f, true);
                break;

            case E_SYS_MESSAGE.centerItem_top:
                GameObject centeritem_mess_top = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_item_message7"));
                pUI.AddDynamicUI(centeritem_mess_top.transform, "Anchor", iIndex.ToString());

                pUI.SetLocalPosition(centeritem_mess_top.name, new Vector3(0, 0, -((pUI.PopupUICount() + 1) * 200)));
                {
                    UISprite itemMesPanel = (UISprite)centeritem_mess_top.GetComponentInChildren(typeof(UISprite));
                    if (itemMesPanel != null)
                    {
                        // 사이즈 구하려고 좌표는 UI Panel로 이동 해 두고
                        pUI.EditUILabelText("ItemUILabel" + iIndex, RemoveSharp(strMessage));
                    }//if
                }
                pUI.AddFadeUI("ui_item_message7(Clone)" + iIndex, 0f, 0.3f, true);
                break;
            case E_SYS_MESSAGE.centerItem_bottom:
                GameObject centeritem_mess_bottom = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_item_message8"));
                pUI.AddDynamicUI(centeritem_mess_bottom.transform, "Anchor", iIndex.ToString());

                pUI.SetLocalPosition(centeritem_mess_bottom.name, new Vector3(0, 0, -((pUI.PopupUICount() + 1) * 200)));
                {
                    UISprite itemMesPanel = (UISprite)centeritem_mess_bottom.GetComponentInChildren(typeof(UISprite));
                    if (itemMesPanel != null)
                    {
                        // 사이즈 구하려고 좌표는 UI Panel로 이동 해 두고
                        pUI.EditUILabelText("ItemUILabel" + iIndex, RemoveSharp(strMessage));
                    }//if
                }
                pUI.AddFadeUI("ui_item_message8(Clone)" + iIndex, 0f, 0.3f, true);
                break;

            case E_SYS_MESSAGE.topright:
                GameObject NowTimeTopRight = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_item_message5"));
                pUI.AddDynamicUI(NowTimeTopRight.transform, "Anchor", iIndex.ToString());

                pUI.SetLocalPosition(NowTimeTopRight.name, new Vector3(0, 0, -((pUI.PopupUICount() + 1) * 200)));
                {
                    UISprite itemMesPanel = (UISprite)NowTimeTopRight.GetComponentInChildren(typeof(UISprite));
                    if (itemMesPanel != null)
                    {
                        // 사이즈 구하려고 좌표는 UI Panel로 이동 해 두고
                        pUI.EditUILabelText("ItemUILabel" + iIndex, RemoveSharp(strMessage));
                    }//if
                }
                pUI.AddFadeUI("ui_item_message5(Clone)" + iIndex, 0f, 0.3f, true);
                break;

            case E_SYS_MESSAGE.topleft:
                GameObject NowTimeTopLeft = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/UI/ui_item_message6"));
                pUI.AddDynamicUI(NowTimeTopLeft.transform, "Anchor", iIndex.ToString());

                pUI.SetLocalPosition(NowTimeTopLeft.name, new Vector3(0, 0, -((pUI.PopupUICount() + 1) * 200)));
                {
                    UISprite itemMesPanel = (UISprite)NowTimeTopLeft.GetComponentInChildren(typeof(UISprite));
                    if (itemMesPanel != null)
                    {
                        // 사이즈 구하려고 좌표는 UI Panel로 이동 해 두고
                        pUI.EditUILabelText("ItemUILabel" + iIndex, RemoveSharp(strMessage));
                    }//if
                }
                pUI.AddFadeUI("ui_item_message6(Clone)" + iIndex, 0f, 0.3f, true);
                break;
        }//switch
    }//DisplayMessage()

    /// <summary>
    /// Returns a copy with each '#' it meets removed together with the character right after it;
    /// for example, "ab#3cd" gives "abcd". Null or empty input gives string.Empty. Strings are
    /// immutable, so the caller's string is left unchanged.
    /// </summary>
    private string RemoveSharp(string strText)
    {
        if(string.IsNullOrEmpty(strText)) return string.Empty;

        // strText.Length is read again on every pass, so the loop bound shrinks as pairs are
        // removed.
        for (int i = 0; i < strText.Length; i++)
        {
            if (strText[i] == '#')
            {
                strText = strText.Remove(i, 2);
            }//if
        }//for
        return strText;
    }//RemoveSharp()
}//public class CSystemMessage

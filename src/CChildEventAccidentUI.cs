/*
 * Runs the accident-event popup. The popup hosts one of three minigames: a rock-paper-scissors
 * hand, a roulette, or a pick-a-box shuffle, chosen by the btSlot of the user's current accident
 * event. Start creates or reuses the shared popup panel and calls InitScroll, which shows only the
 * chosen game's panel and wires its buttons by name to the handlers here. Button handlers arm
 * float timers, and Update polls all three timers every frame, with 0 meaning idle. Whether a
 * decided round wins comes from a CDailyControl entry keyed by the event's iItemCount, not from
 * the player's pick; a win mails that item, and a decided win or loss stores 1 or 2 in
 * m_pShopTab.iItemIndex.
 */
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;

public class CChildEventAccidentUI : CChildUI
{
    /// <summary>
    /// Starts false so the first Update after Start calls CommonEventUI once more for the current
    /// tab, then stays true.
    /// </summary>
    private bool m_bUpdate;
    /// <summary>
    /// Current accident event, refreshed by InitScroll. btSlot picks the minigame, iPrice picks the
    /// character icon and is passed to SendMail, iItemCount keys the CDailyControl entry that
    /// decides the result, and iItemIndex is overwritten with 1 for a win or 2 for a loss.
    /// </summary>
    private cShopTab m_pShopTab;

    // rock paper scissors
    private float m_fTimeRockPaperScissors;
    /// <summary>
    /// Opponent hand currently shown. It starts as "rock", is cycled by UpdateRockPaperScissors,
    /// and is set to the final hand on a pick. The cycle timer above is 0 while idle and otherwise
    /// holds the next flip time.
    /// </summary>
    private string m_strEnemyRockPaperScissors;
    /// <summary>
    /// Maps each hand key to its sprite name; every lookup here uses one of these three keys.
    /// </summary>
    private Dictionary<string, string> m_dicRockPaperScissors;

    // roulette
    private List<stRoulette> m_lstRoulette;
    /// <summary>
    /// Time of the next highlight step; 0 means the roulette has not been started.
    /// </summary>
    private float m_fTimeRoulette;
    /// <summary>
    /// Time after which the wheel may stop; set to 0 when it lands, which UpdateRoulette treats as
    /// finished.
    /// </summary>
    private float m_fEndTimeRoulette;
    /// <summary>
    /// Extra delay added to each step, growing by 0.001s per step until the end time passes, which
    /// slows the spin.
    /// </summary>
    private float m_fAccelTimeRoulette;
    /// <summary>
    /// Index of the highlighted slot, wrapping within 0..Count-1.
    /// </summary>
    private byte m_btSelectRoulette;

    // select box
    private List<stSelectBox> m_lstSelectBox;
    /// <summary>
    /// Local positions of the box buttons, captured just before the gather animation and indexed
    /// like m_lstSelectBox, so boxes can be moved back.
    /// </summary>
    private List<Vector3> m_lstSelectBoxPos;
    /// <summary>
    /// Time the gathered boxes spread back out; 0 when idle.
    /// </summary>
    private float m_fTimeSelectBox;
    /// <summary>
    /// Time the boxes become clickable; 0 when idle.
    /// </summary>
    private float m_fEndTimeSelectBox;

    /// <summary>
    /// The lists are created once here, so InitScroll can Clear and refill them on each display.
    /// </summary>
    public CChildEventAccidentUI()
    {
        m_strEnemyRockPaperScissors = "rock";
        m_dicRockPaperScissors = new Dictionary<string, string>()
        {
            {"rock","RockPaperScissors03"},
            {"paper","RockPaperScissors01"},
            {"scissors","RockPaperScissors02"},
        };
        m_lstRoulette = new List<stRoulette>();
        m_lstSelectBox = new List<stSelectBox>();
        m_lstSelectBoxPos = new List<Vector3>();
    }

    void OnDestroy()
    {
    }

    void Awake()
    {
    }

    void Start()
    {
        // Suffix appended to every UI name looked up in this class; the panel is added with the
        // same suffix.
        string strIndex = "_total";
        // The panel is shared under one name. It is instantiated only when it does not yet exist;
        // otherwise the existing popup is re-tagged to this child.
        if (m_CUI.GetUI("popup_total_event_Panel(Clone)" + strIndex) == null)
        {
            GameObject ui = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_total_event_Panel"));
            m_CUI.AddDynamicUI(ui.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(ui.name, EChildID.eventAccident);
        }
        else
            m_CUI.SetPopupChildID("popup_total_event_Panel(Clone)" + strIndex, EChildID.eventAccident);

        // Records accident as the active event tab and saves the account before the common tab UI
        // is drawn for it.
        CSingleton<CGlobalUI>.Instance.eEventTab = CGlobalUI.e_EventTab.accident;
        CSingleton<CFileControl>.Instance.SaveAccount();
        CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
        // The gameplay UI is checked for null before its event item is refreshed.
        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
        if (pGamePlayUI != null)
            pGamePlayUI.UpdateEventItem(true);

        // The minigame is built last, after the common tab UI.
        InitScroll();
    }

    public override bool Escape()
    {
        return false;
    }

    void Update()
    {
        // All three updaters run every frame, but each does nothing unless its own timer is armed,
        // so only a started game animates.
        UpdateRockPaperScissors();
        UpdateRoulette();
        UpdateSelectBox();

        // One-shot: the flag keeps this second CommonEventUI call from repeating on later frames.
        if (m_bUpdate == false)
        {
            m_bUpdate = true;
            CommonEventUI(CSingleton<CGlobalUI>.Instance.eEventTab);
        }
    }

    /// <summary>
    /// Rebuilds the panel from the current event, which also reshuffles the roulette slots or
    /// boxes.
    /// </summary>
    public void ResetDisplay()
    {
        InitScroll();
    }

    /// <summary>
    /// Reads the current accident event and sets up only the minigame its btSlot selects; with no
    /// current event nothing is shown or wired. Roulette and box entries are copied from
    /// CDailyControl and shuffled, so the display order changes on each call.
    /// </summary>
    private void InitScroll()
    {
        string strIndex = "_total";
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        m_pShopTab = pUserInfo.GetCurrentAccidentEvent();
        if (m_pShopTab == null)
            return;

        // Only the panel matching btSlot stays active; a btSlot above 2 hides all three and falls
        // to the empty default case.
        m_CUI.ActiveUI(m_CUI.SbString("event_accident0", strIndex), (m_pShopTab.btSlot == 0), false);
        m_CUI.ActiveUI(m_CUI.SbString("event_accident1", strIndex), (m_pShopTab.btSlot == 1), false);
        m_CUI.ActiveUI(m_CUI.SbString("event_accident2", strIndex), (m_pShopTab.btSlot == 2), false);

        switch (m_pShopTab.btSlot)
        {
            case 0: // rock paper scissors
                {
                    CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
                    // The event's iPrice picks which active character's icon is shown. For
                    // example, iPrice 7 with 3 active characters gives 7 % 3 = 1, which selects
                    // the second key in the dictionary's enumeration order.
                    int iIndex = m_pShopTab.iPrice % pCharacterControl.GetActiveCount();
                    int iCount = 0;
                    // Walks the keys, counting until the chosen index is reached, because a
                    // Dictionary has no positional access.
                    foreach (int key in pCharacterControl.dicActiveCharacter.Keys)
                    {
                        if (iCount == iIndex)
                        {
                            m_CUI.EditUISprite(m_CUI.SbString("sprite_char_accident0", strIndex), pCharacterControl.dicActiveCharacter[key].strIcon);
                            break;
                        }
                        iCount++;
                    }

                    // Pre-start state: player hand, hand buttons and result hidden, start button
                    // shown, and the enemy sprite at rock.
                    m_CUI.ActiveUI(m_CUI.SbString("Background_my_rock_accident0", strIndex), false, false);
                    m_CUI.ActiveUI(m_CUI.SbString("Btt_start_accident0", strIndex), true, false);
                    m_CUI.ActiveUI(m_CUI.SbString("btt_set_accident0", strIndex), false, false);
                    m_CUI.ActiveUI(m_CUI.SbString("result_set_accident0", strIndex), false, false);

                    m_CUI.EditUISprite(m_CUI.SbString("Background_enemy_rock_accident0", strIndex), m_dicRockPaperScissors["rock"]);

                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_start_accident0", strIndex), this);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_start_accident0", strIndex), "EH_btn_start_rockpaperscissors");

                    // All three hand buttons share one handler; the hand string stored as UI data
                    // tells it which one was pressed.
                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_rock_accident0", strIndex), this);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_rock_accident0", strIndex), "EH_btn_result_rockpaperscissors");
                    m_CUI.SetUIData(m_CUI.SbString("Btt_rock_accident0", strIndex), "rock");

                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_paper_accident0", strIndex), this);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_paper_accident0", strIndex), "EH_btn_result_rockpaperscissors");
                    m_CUI.SetUIData(m_CUI.SbString("Btt_paper_accident0", strIndex), "paper");

                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_scissors_accident0", strIndex), this);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_scissors_accident0", strIndex), "EH_btn_result_rockpaperscissors");
                    m_CUI.SetUIData(m_CUI.SbString("Btt_scissors_accident0", strIndex), "scissors");
                }
                break;
            case 1:
                {
                    m_CUI.ActiveUI(m_CUI.SbString("Btt_start_accident1", strIndex), true, false);
                    m_CUI.ActiveUI(m_CUI.SbString("result_set_accident1", strIndex), false, false);
                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_start_accident1", strIndex), this);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_start_accident1", strIndex), "EH_btn_start_roulette");

                    // The local copy is reordered, so CDailyControl's own list keeps its order.
                    m_lstRoulette.Clear();
                    m_lstRoulette.AddRange(pDailyControl.lstRoulette);
                    // Shuffle: Count times, slot 0 is swapped with a random slot from 0 to
                    // Count-1, since Random.Range's int maximum is exclusive. An empty list skips
                    // the loop.
                    for (int i = 0; i < m_lstRoulette.Count; i++)
                    {
                        int to = UnityEngine.Random.Range(0, m_lstRoulette.Count);
                        stRoulette data = m_lstRoulette[0];
                        m_lstRoulette[0] = m_lstRoulette[to];
                        m_lstRoulette[to] = data;
                    }

                    for (byte i = 0; i < m_lstRoulette.Count; i++)
                    {
                        stRoulette sRoulette = m_lstRoulette[i];
                        m_CUI.ActiveUI(m_CUI.SbString("accident1_item_back_select", i, strIndex), true, false);
                        // An iItemIndex of 0 marks a losing slot. It shows the lose marker instead
                        // of the image and count, and its press and release handlers are cleared
                        // so no item detail opens.
                        m_CUI.ActiveUI(m_CUI.SbString("accident1_item_lose", i, strIndex), (sRoulette.iItemIndex == 0), false);
                        m_CUI.ActiveUI(m_CUI.SbString("accident1_item_image", i, strIndex), (sRoulette.iItemIndex != 0), false);
                        m_CUI.ActiveUI(m_CUI.SbString("accident1_item_count", i, strIndex), (sRoulette.iItemIndex != 0), false);

                        if (sRoulette.iItemIndex == 0)
                        {
                            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident1_item", i, strIndex), string.Empty, UIButtonMessage.Trigger.OnPress);
                            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident1_item", i, strIndex), string.Empty, UIButtonMessage.Trigger.OnRelease);
                        }
                        else
                        {
                            // Prize slots send press and release to m_CUI's item-detail handlers,
                            // with the item index as data for both triggers.
                            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_accident1_item", i, strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
                            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident1_item", i, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                            m_CUI.SetUIData(m_CUI.SbString("Btt_accident1_item", i, strIndex), sRoulette.iItemIndex, UIButtonMessage.Trigger.OnPress);

                            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_accident1_item", i, strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
                            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident1_item", i, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                            m_CUI.SetUIData(m_CUI.SbString("Btt_accident1_item", i, strIndex), sRoulette.iItemIndex, UIButtonMessage.Trigger.OnRelease);
                        }

                        // Only etc-type items get an icon sprite here; other types leave the image
                        // sprite unchanged.
                        switch (pItemControl.GetItemType(sRoulette.iItemIndex))
                        {
                            case CItem.e_Type.etc:
                                {
                                    stEtcInfo stInfo = pItemControl.GetEtcInfo(sRoulette.iItemIndex);
                                    m_CUI.EditUISprite(m_CUI.SbString("accident1_item_image", i, strIndex), stInfo.strIcon);
                                }
                                break;
                            default:
                                break;
                        }

                        // The count label is "x" followed by the count after InsertComma.
                        m_CUI.EditUILabelText(m_CUI.SbString("accident1_item_count", i, strIndex), m_CUI.SbString("x", m_CUI.InsertComma(sRoulette.iItemCount.ToString())));
                    }
                }
                break;
            case 2: // select box
                {
                    m_CUI.ActiveUI(m_CUI.SbString("Btt_start_accident2", strIndex), true, false);
                    m_CUI.ActiveUI(m_CUI.SbString("result_set_accident2", strIndex), false, false);
                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_start_accident2", strIndex), this);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_start_accident2", strIndex), "EH_btn_start_selectbox");

                    // Same copy-and-shuffle as the roulette, applied to the box entries.
                    m_lstSelectBox.Clear();
                    m_lstSelectBox.AddRange(pDailyControl.lstSelectBox);
                    for (int i = 0; i < m_lstSelectBox.Count; i++)
                    {
                        int to = UnityEngine.Random.Range(0, m_lstSelectBox.Count);
                        stSelectBox data = m_lstSelectBox[0];
                        m_lstSelectBox[0] = m_lstSelectBox[to];
                        m_lstSelectBox[to] = data;
                    }

                    for (byte i = 0; i < m_lstSelectBox.Count; i++)
                    {
                        stSelectBox sSelectBox = m_lstSelectBox[i];
                        m_CUI.ActiveUI(m_CUI.SbString("accident2_item_back_select", i, strIndex), true, false);
                        // The closed-box cover is hidden at first, so the prizes are visible
                        // before the shuffle starts.
                        m_CUI.ActiveUI(m_CUI.SbString("accident2_item_box", i, strIndex), false, false);
                        m_CUI.ActiveUI(m_CUI.SbString("accident2_item_lose", i, strIndex), (sSelectBox.iItemIndex == 0), false);
                        m_CUI.ActiveUI(m_CUI.SbString("accident2_item_image", i, strIndex), (sSelectBox.iItemIndex != 0), false);
                        m_CUI.ActiveUI(m_CUI.SbString("accident2_item_count", i, strIndex), (sSelectBox.iItemIndex != 0), false);

                        if (sSelectBox.iItemIndex == 0)
                        {
                            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), string.Empty, UIButtonMessage.Trigger.OnPress);
                            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), string.Empty, UIButtonMessage.Trigger.OnRelease);
                        }
                        else
                        {
                            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_accident2_item", i, strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
                            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                            m_CUI.SetUIData(m_CUI.SbString("Btt_accident2_item", i, strIndex), sSelectBox.iItemIndex, UIButtonMessage.Trigger.OnPress);

                            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_accident2_item", i, strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
                            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                            m_CUI.SetUIData(m_CUI.SbString("Btt_accident2_item", i, strIndex), sSelectBox.iItemIndex, UIButtonMessage.Trigger.OnRelease);
                        }

                        switch (pItemControl.GetItemType(sSelectBox.iItemIndex))
                        {
                            case CItem.e_Type.etc:
                                {
                                    stEtcInfo stInfo = pItemControl.GetEtcInfo(sSelectBox.iItemIndex);
                                    m_CUI.EditUISprite(m_CUI.SbString("accident2_item_image", i, strIndex), stInfo.strIcon);
                                }
                                break;
                            default:
                                break;
                        }

                        m_CUI.EditUILabelText(m_CUI.SbString("accident2_item_count", i, strIndex), m_CUI.SbString("x", m_CUI.InsertComma(sSelectBox.iItemCount.ToString())));
                        // Each box button is put back at its original UI position, undoing the
                        // offset left by an earlier gather-and-spread animation.
                        m_CUI.SetLocalPosition(m_CUI.SbString("Btt_accident2_item", i, strIndex), m_CUI.GetOriginalUIPosition(m_CUI.SbString("Btt_accident2_item", i, strIndex)));
                    }
                }
                break;
            default:
                break;
        }
    }

    #region rock paper scissors

    /// <summary>
    /// Hides start, shows the three hand buttons, clears any earlier result and player hand, then
    /// arms the enemy-hand cycle 0.03s ahead.
    /// </summary>
    private void EH_btn_start_rockpaperscissors()
    {
        string strIndex = "_total";
        m_CUI.ActiveUI(m_CUI.SbString("Btt_start_accident0", strIndex), false, false);
        m_CUI.ActiveUI(m_CUI.SbString("btt_set_accident0", strIndex), true, false);
        m_CUI.ActiveUI(m_CUI.SbString("result_set_accident0", strIndex), false, false);
        m_CUI.ActiveUI(m_CUI.SbString("Background_my_rock_accident0", strIndex), false, false);
        m_fTimeRockPaperScissors = Time.time + 0.03f;
    }

    private void UpdateRockPaperScissors()
    {
        // 0 is the idle value; the result handler resets it to 0 to freeze the cycle.
        if (m_fTimeRockPaperScissors == 0f)
            return;

        // At most one flip happens per frame when due, so the 0.03s interval cannot run faster
        // than the frame rate.
        if (m_fTimeRockPaperScissors < Time.time)
        {
            m_fTimeRockPaperScissors = Time.time + 0.03f;

            string strIndex = "_total";
            // Cycles rock to paper to scissors to rock; a value outside these three is left
            // unchanged.
            switch (m_strEnemyRockPaperScissors)
            {
                case "rock":
                    m_strEnemyRockPaperScissors = "paper";
                    break;
                case "paper":
                    m_strEnemyRockPaperScissors = "scissors";
                    break;
                case "scissors":
                    m_strEnemyRockPaperScissors = "rock";
                    break;
            }
            m_CUI.EditUISprite(m_CUI.SbString("Background_enemy_rock_accident0", strIndex), m_dicRockPaperScissors[m_strEnemyRockPaperScissors]);
        }
    }

    /// <summary>
    /// Handles a hand button: reads the hand string stored by InitScroll, freezes the cycle, shows
    /// the player's hand, then settles the round.
    /// </summary>
    private void EH_btn_result_rockpaperscissors(object data)
    {
        // Clicks on objects that carry no OnClick data are ignored.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        string type = (string)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);

        string strIndex = "_total";
        m_fTimeRockPaperScissors = 0f;
        m_CUI.ActiveUI(m_CUI.SbString("Background_my_rock_accident0", strIndex), true, false);
        m_CUI.EditUISprite(m_CUI.SbString("Background_my_rock_accident0", strIndex), m_dicRockPaperScissors[type]);
        m_CUI.ActiveUI(m_CUI.SbString("btt_set_accident0", strIndex), false, false);     
        m_CUI.ActiveUI(m_CUI.SbString("result_set_accident0", strIndex), true, false);

        // Result codes are 0 draw, 1 win and 2 lose. The default is a draw, with the enemy showing
        // the same hand as the player.
        byte result = 0;
        m_strEnemyRockPaperScissors = type;
        // Random.Range(0, 100) yields 0..99, so values 0..69 (70 of 100) decide the round and the
        // rest stay a draw. A draw leaves iItemIndex untouched.
        if (UnityEngine.Random.Range(0, 100) < 70) // 70%
        {
            // Win or loss is fixed by the CDailyControl entry for iItemCount, not by the player's
            // hand. A nonzero item index wins, and the enemy then shows the hand the player's
            // choice beats: rock beats scissors, paper beats rock, scissors beat paper.
            if (pDailyControl.GetRockPaperScissors((byte)m_pShopTab.iItemCount).iItemIndex != 0)
            {
                result = 1;
                m_pShopTab.iItemIndex = 1;

                if (type == "rock")
                    m_strEnemyRockPaperScissors = "scissors";
                else if (type == "paper")
                    m_strEnemyRockPaperScissors = "rock";
                else if (type == "scissors")
                    m_strEnemyRockPaperScissors = "paper";
            }
            else
            {
                // Loss: the enemy shows the hand that beats the player's choice.
                result = 2;
                m_pShopTab.iItemIndex = 2;

                if (type == "rock")
                    m_strEnemyRockPaperScissors = "paper";
                else if (type == "paper")
                    m_strEnemyRockPaperScissors = "scissors";
                else if (type == "scissors")
                    m_strEnemyRockPaperScissors = "rock";
            }
        }
        m_CUI.EditUISprite(m_CUI.SbString("Background_enemy_rock_accident0", strIndex), m_dicRockPaperScissors[m_strEnemyRockPaperScissors]);

        m_CUI.ActiveUI(m_CUI.SbString("txt_result_draw_accident0", strIndex), (result == 0));
        m_CUI.ActiveUI(m_CUI.SbString("txt_result_win_accident0", strIndex), (result == 1));
        m_CUI.ActiveUI(m_CUI.SbString("txt_result_lose_accident0", strIndex), (result == 2));

        switch (result)
        {
            case 0:
                {
                    m_CUI.AddImpactUI(m_CUI.SbString("txt_result_draw_accident0", strIndex), 0f, 0.3f, true);
                    // A draw brings the start button back so the round can be replayed; a win or
                    // loss leaves it hidden.
                    m_CUI.ActiveUI(m_CUI.SbString("Btt_start_accident0", strIndex), true, false, 0.2f);
                }
                break;          
            case 1:
                {
                    m_CUI.AddImpactUI(m_CUI.SbString("txt_result_win_accident0", strIndex), 0f, 0.3f, true);
                    CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
                    System.DateTime pServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
                    stRockPaperScissors pStInfo = pDailyControl.GetRockPaperScissors((byte)m_pShopTab.iItemCount);
                    // The prize goes out by mail that expires 10 days after server time, with text
                    // id 32100201 and the event's iPrice. The file is saved, then DailyGachaInvoke
                    // starts with 1f and the prize item and count.
                    pUserInfo.SendMail(0, string.Empty, pStInfo.iItemIndex, pStInfo.iItemCount, pServerTime.AddDays(10), 32100201, 0, true, m_pShopTab.iPrice);
                    CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                    CSystemMessageControl pMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
                    pMessage.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLang.GetText(32100201), "\n", pLang.GetText(20001628), "\n", pLang.GetText(20001629)));
                    CSingleton<CFileControl>.Instance.SaveFile();
                    m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(1f, pStInfo.iItemIndex, pStInfo.iItemCount, 1));
                }
                break;
            case 2:
                {
                    m_CUI.AddImpactUI(m_CUI.SbString("txt_result_lose_accident0", strIndex), 0f, 0.3f, true);
                }
                break;

        }
    }

    #endregion

    #region roulette

    /// <summary>
    /// Arms the spin: first step in 0.01s, end time 2s away, no added delay, highlight at slot 0.
    /// </summary>
    void EH_btn_start_roulette()
    {
        m_fTimeRoulette = Time.time + 0.01f;
        m_fEndTimeRoulette = Time.time + 2f;
        m_fAccelTimeRoulette = 0f;
        m_btSelectRoulette = 0;

        string strIndex = "_total";
        m_CUI.ActiveUI(m_CUI.SbString("Btt_start_accident1", strIndex), false, false);

        // Only slot 0 keeps its highlight.
        for (byte i = 0; i < m_lstRoulette.Count; i++)
            m_CUI.ActiveUI(m_CUI.SbString("accident1_item_back_select", i, strIndex), (m_btSelectRoulette == i), false);
    }

    void UpdateRoulette()
    {
        // Both timers must be nonzero. After landing, m_fEndTimeRoulette is 0, so the wheel stays
        // stopped even though m_fTimeRoulette is never reset.
        if (m_fTimeRoulette == 0)
            return;

        if (m_fEndTimeRoulette == 0f)
            return;

        if (m_fTimeRoulette < Time.time)
        {
            // The step interval is 0.01s plus the accumulated delay. For example, after 10 steps
            // before the end time, the interval is 0.01 + 10 × 0.001 = 0.02s.
            m_fTimeRoulette = Time.time + 0.01f + m_fAccelTimeRoulette;
            // Advances the highlight and wraps it; with 8 slots, index 7 steps to 0.
            m_btSelectRoulette++;
            if (m_btSelectRoulette >= m_lstRoulette.Count)
                m_btSelectRoulette = 0;

            string strIndex = "_total";
            for (byte i = 0; i < m_lstRoulette.Count; i++)
                m_CUI.ActiveUI(m_CUI.SbString("accident1_item_back_select", i, strIndex), (m_btSelectRoulette == i), false);
            // After the end time the wheel keeps stepping at its last interval until the
            // highlighted entry's btIndex equals that of the entry for iItemCount. The landing
            // slot therefore never depends on timing.
            if (m_fEndTimeRoulette < Time.time)
            {
                CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
                if (pDailyControl.GetRoulette((byte)m_pShopTab.iItemCount).btIndex == m_lstRoulette[m_btSelectRoulette].btIndex)
                {
                    m_fEndTimeRoulette = 0f;
                    ResultRoultte();
                }
            }
            else
            {
                // The wheel slows only before the end time.
                m_fAccelTimeRoulette += 0.001f;
            }
        }
    }

    /// <summary>
    /// Settles the roulette with the entry the wheel stopped on. A nonzero item index mails the
    /// prize and records 1; otherwise it shows the lose result and records 2.
    /// </summary>
    void ResultRoultte()
    {
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        stRoulette sRoulette = pDailyControl.GetRoulette((byte)m_pShopTab.iItemCount);
        string strIndex = "_total";
        if (sRoulette.iItemIndex != 0)
        {
            m_pShopTab.iItemIndex = 1;
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            System.DateTime pServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            pUserInfo.SendMail(0, string.Empty, sRoulette.iItemIndex, sRoulette.iItemCount, pServerTime.AddDays(10), 32100201, 0, true, m_pShopTab.iPrice);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSystemMessageControl pMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            pMessage.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLang.GetText(32100201), "\n", pLang.GetText(20001628), "\n", pLang.GetText(20001629)));
            CSingleton<CFileControl>.Instance.SaveFile();
            m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(1f, sRoulette.iItemIndex, sRoulette.iItemCount, 1));
        }
        else
        {
            m_pShopTab.iItemIndex = 2;

            m_CUI.ActiveUI(m_CUI.SbString("result_set_accident1", strIndex), true, false);
            m_CUI.AddImpactUI(m_CUI.SbString("txt_result_lose_accident1", strIndex), 0f, 0.3f, true);
        }
    }

    #endregion

    #region select box

    /// <summary>
    /// Covers the prizes with closed boxes and clears their detail handlers. It then records each
    /// box's position and starts moving all boxes toward one gather point. They spread back out at
    /// +1s and become clickable at +1.2s.
    /// </summary>
    void EH_btn_start_selectbox()
    {
        string strIndex = "_total";
        m_fTimeSelectBox = Time.time + 1f;
        m_fEndTimeSelectBox = Time.time + 1.2f;
        // Positions are recorded fresh on each start, so m_lstSelectBoxPos[i] matches box i.
        m_lstSelectBoxPos.Clear();

        m_CUI.ActiveUI(m_CUI.SbString("Btt_start_accident2", strIndex), false, false);
        for (byte i = 0; i < m_lstSelectBox.Count; i++)
        {
            m_CUI.ActiveUI(m_CUI.SbString("accident2_item_box", i, strIndex), true, false);
            m_CUI.ActiveUI(m_CUI.SbString("accident2_item_lose", i, strIndex), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("accident2_item_image", i, strIndex), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("accident2_item_count", i, strIndex), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("accident2_item_back_select", i, strIndex), false, false);

            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), string.Empty, UIButtonMessage.Trigger.OnPress);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), string.Empty, UIButtonMessage.Trigger.OnRelease);

            Vector3 pPosition = m_CUI.GetLocalPosition(m_CUI.SbString("Btt_accident2_item", i, strIndex));
            m_lstSelectBoxPos.Add(pPosition);

            // The gather point is the current position of the Btt_accident2_item1 button, passed
            // with 0f and 0.5f to AddMovingUI.
            Vector3 pTargetPosition = m_CUI.GetLocalPosition(m_CUI.SbString("Btt_accident2_item1", strIndex));
            m_CUI.AddMovingUI(m_CUI.SbString("Btt_accident2_item", i, strIndex), 0f, 0.5f, CUI.E_MOVING_UI_POSITION.E_TARGET, pTargetPosition);
        }
    }

    void UpdateSelectBox()
    {
        // Each phase fires once: its timer is zeroed when it runs, and 0 means idle.
        if ((m_fTimeSelectBox != 0f) && (m_fTimeSelectBox < Time.time))
        {
            m_fTimeSelectBox = 0f;

            string strIndex = "_total";
            for (byte i = 0; i < m_lstSelectBox.Count; i++)
            {
                // Spread phase: every box moves back to the position recorded at start, with 0.2f.
                m_CUI.AddMovingUI(m_CUI.SbString("Btt_accident2_item", i, strIndex), 0f, 0.2f, CUI.E_MOVING_UI_POSITION.E_TARGET, m_lstSelectBoxPos[i]);
            }
        }

        if ((m_fEndTimeSelectBox != 0f) && (m_fEndTimeSelectBox < Time.time))
        {
            m_fEndTimeSelectBox = 0f;

            string strIndex = "_total";
            for (byte i = 0; i < m_lstSelectBox.Count; i++)
            {
                // Pick phase: every box is highlighted and its click is bound to EH_btn_SelectBox,
                // with the slot number as data.
                m_CUI.ActiveUI(m_CUI.SbString("accident2_item_back_select", i, strIndex), true, false);
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_accident2_item", i, strIndex), this);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), "EH_btn_SelectBox");
                m_CUI.SetUIData(m_CUI.SbString("Btt_accident2_item", i, strIndex), i);
            }
        }
    }

    /// <summary>
    /// Handles the box pick. The prize is the CDailyControl entry for iItemCount, whichever box was
    /// clicked. The clicked box is then made to show that entry, and the other boxes show the
    /// remaining entries.
    /// </summary>
    void EH_btn_SelectBox(object data)
    {
        // The rebuild below drains the list, so later clicks return here until InitScroll refills
        // it.
        if (m_lstSelectBox.Count == 0)
            return;

        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        // The data is the byte slot number set in UpdateSelectBox.
        byte btIndex = (byte)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        string strIndex = "_total";
        CDailyControl pDailyControl = (CDailyControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_DAILY_CONTROL);
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        stSelectBox pTo = pDailyControl.GetSelectBox((byte)m_pShopTab.iItemCount);
        if (pTo.iItemIndex != 0)
        {
            m_pShopTab.iItemIndex = 1;
            CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            System.DateTime pServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
            pUserInfo.SendMail(0, string.Empty, pTo.iItemIndex, pTo.iItemCount, pServerTime.AddDays(10), 32100201, 0, true, m_pShopTab.iPrice);
            CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            CSystemMessageControl pMessage = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            pMessage.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(pLang.GetText(32100201), "\n", pLang.GetText(20001628), "\n", pLang.GetText(20001629)));
            CSingleton<CFileControl>.Instance.SaveFile();
            // Pending gacha invokes are cleared before this prize's invoke starts.
            m_CUI.ClearGachaInvoke();
            m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(1f, pTo.iItemIndex, pTo.iItemCount, 1));
        }
        else
        {
            m_pShopTab.iItemIndex = 2;
            m_CUI.ActiveUI(m_CUI.SbString("result_set_accident2", strIndex), true, false);
            m_CUI.AddImpactUI(m_CUI.SbString("txt_result_lose_accident2", strIndex), 0f, 0.3f, true);
        }

        // Rebuilds the display order: the prize entry is removed from the shuffled list, placed at
        // the clicked slot, and the other slots are filled with the remaining entries in order.
        // With entries shuffled to [C, A, B], prize A and slot 2 clicked, removing A leaves [C,
        // B], giving [C, B, A].
        List<stSelectBox> lstSelectBox = new List<stSelectBox>();
        for (byte i = 0; i < m_lstSelectBox.Count; i++)
        {
            // Only the first entry with the prize's btIndex is removed.
            if (m_lstSelectBox[i].btIndex == pTo.btIndex)
            {
                m_lstSelectBox.RemoveAt(i);
                break;
            }
        }
        // Runs over CDailyControl's full count and takes one entry from the front of
        // m_lstSelectBox for every slot except the clicked one. When the counts match, the local
        // list ends up empty.
        for (byte i = 0; i < pDailyControl.lstSelectBox.Count; i++)
        {
            if (i == btIndex)
            {
                lstSelectBox.Add(pTo);
            }
            else
            {
                lstSelectBox.Add(m_lstSelectBox[0]);
                m_lstSelectBox.RemoveAt(0);
            }
        }

        // Reveals every box, using the same per-slot setup as InitScroll.
        for (byte i = 0; i < lstSelectBox.Count; i++)
        {
            pTo = lstSelectBox[i];
            m_CUI.ActiveUI(m_CUI.SbString("accident2_item_back_select", i, strIndex), true, false);
            m_CUI.ActiveUI(m_CUI.SbString("accident2_item_box", i, strIndex), false, false);
            m_CUI.ActiveUI(m_CUI.SbString("accident2_item_lose", i, strIndex), (pTo.iItemIndex == 0), false);
            m_CUI.ActiveUI(m_CUI.SbString("accident2_item_image", i, strIndex), (pTo.iItemIndex != 0), false);
            m_CUI.ActiveUI(m_CUI.SbString("accident2_item_count", i, strIndex), (pTo.iItemIndex != 0), false);

            if (pTo.iItemIndex == 0)
            {
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), string.Empty, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), string.Empty, UIButtonMessage.Trigger.OnRelease);
            }
            else
            {
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_accident2_item", i, strIndex), m_CUI, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
                m_CUI.SetUIData(m_CUI.SbString("Btt_accident2_item", i, strIndex), pTo.iItemIndex, UIButtonMessage.Trigger.OnPress);
                m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_accident2_item", i, strIndex), m_CUI, UIButtonMessage.Trigger.OnRelease);
                m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
                m_CUI.SetUIData(m_CUI.SbString("Btt_accident2_item", i, strIndex), pTo.iItemIndex, UIButtonMessage.Trigger.OnRelease);
            }

            // The click handler is cleared, so the boxes cannot be picked again.
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_accident2_item", i, strIndex), string.Empty, UIButtonMessage.Trigger.OnClick);

            switch (pItemControl.GetItemType(pTo.iItemIndex))
            {
                case CItem.e_Type.etc:
                    {
                        stEtcInfo stInfo = pItemControl.GetEtcInfo(pTo.iItemIndex);
                        m_CUI.EditUISprite(m_CUI.SbString("accident2_item_image", i, strIndex), stInfo.strIcon);
                    }
                    break;
                default:
                    break;
            }

            m_CUI.EditUILabelText(m_CUI.SbString("accident2_item_count", i, strIndex), m_CUI.SbString("x", m_CUI.InsertComma(pTo.iItemCount.ToString())));
        }
    }

    #endregion
}

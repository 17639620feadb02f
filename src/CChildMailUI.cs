using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ScottGarland;

/// <summary>
/// Works only through the inherited m_CUI, which owns the popups, named widgets and button
/// bindings. Each widget name used here is a prefab or element name joined with a suffix such as
/// "_mail" or with a row index, so names must match the prefabs exactly.
/// </summary>
public class CChildMailUI : CChildUI
{
    /// <summary>
    /// The ruby item index. It is the extra ruby row in the hunter and costume pickers and their
    /// starting selection. Claiming it shows the ruby impact icon, and receive-all gives it
    /// separate accounting.
    /// </summary>
    private const int ITEMINDEX_RUBY = 899999;
    private const int ITEMINDEX_ULTRAPACK = 410001;
    private const int ITEMINDEX_DAILY7 = 440013;
    private const int ITEMINDEX_HIDDEN = 460002;
    private const int MAIL_ITEMINDEX_COSTUME = 470001;
    private const int MAIL_ITEMINDEX_CHARACTER = 470002;
    private const int MAIL_ITEMINDEX_CHARACTER_GRADE3 = 470003;
    private const int MAIL_ITEMINDEX_CHARACTER_GRADE6 = 470004;
    private const int MAIL_ITEMINDEX_COSTUME_1000 = 470005;
    private const int MAIL_ITEMINDEX_WayaSkin = 470006;
    private const int MAIL_ITEMINDEX_SopoSkin = 470007;
    /// <summary>
    /// Protocol id passed to CWebManager.Send with each "mailitemok" request.
    /// </summary>
    private const int MAIL_ITEM_GET_PROTOCOL = 30009;
    /// <summary>
    /// Number of days before an ultra pack that comes out of a package, and is mailed again,
    /// expires.
    /// </summary>
    private const int MAIL_LIMIT_DATE = 7;
    /// <summary>
    /// LIST_ORDER_SORT multiplies a character's iOrder so that order outranks the raw item index in
    /// the picker sorts. LIST_ORDER_TOP is subtracted for the ruby entry to pull it to the front.
    /// </summary>
    private const int LIST_ORDER_SORT = 10000000;
    private const int LIST_ORDER_TOP = 900000000;
    /// <summary>
    /// These counts match the " x3,000" and " x2,000" labels shown on the ruby rows of the hunter
    /// and costume pickers.
    /// </summary>
    private const int HERO_CHANGE_RUBY_COUNT = 3000;
    private const int COSTUME_CHANGE_RUBY_COUNT = 2000;
    private const int COUPON_CODE_CAPTION_ID = 32100364;
    /// <summary>
    /// Value the grade picker's selection is reset to each time that popup opens, before any row is
    /// clicked.
    /// </summary>
    private const int SELECT_HUNTER_GRADE_NONE = 1000000;

    /// <summary>
    /// Unscaled time at which UpdatePlayTime next revalidates the grid.
    /// </summary>
    private float m_fUpdatePlayTime = 0f;

    /// <summary>
    /// Snapshot taken in EH_btn_UseSelectHunterGrade3 before the upgrade. Rankup_Effect and
    /// RankUp_popup read it to show old values next to the new ones.
    /// </summary>
    private int m_iCharacter = 0;
    private byte m_btPrevGrade = 0;
    private byte m_btPrevMastery = 0;
    private byte m_btPrevMasterRank = 0;
    private BigInteger m_biPrevAttack = 0;
    private BigInteger m_biPrevDeffence = 0;
    private BigInteger m_biPrevMaxHP = 0;
    /// <summary>
    /// Mail whose picker popup is open. The confirm handlers pass it to receive_Item, and the
    /// pickers read its iItemIndex to choose grade 3 or 6 and to decide whether the ruby row
    /// appears.
    /// </summary>
    private stMailInfo m_sSelectMailInfo;

    /// <summary>
    /// Current picker selections. Each is written by the row click handlers and reset when its
    /// popup opens.
    /// </summary>
    private int m_iSelectHunter = ITEMINDEX_RUBY;
    private int m_iSelectHunterGrade = SELECT_HUNTER_GRADE_NONE;
    private int m_iSelectSkin = ITEMINDEX_RUBY;

    /// <summary>
    /// Calls PossibleUpgradeItemUI(0f) on the game play UI when this component goes away, but only
    /// if that singleton still exists.
    /// </summary>
    void OnDestroy()
    {
        CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;

        if (pGamePlayUI != null)
        {
            pGamePlayUI.PossibleUpgradeItemUI(0f);
        }
    }

    void Awake()
    {}

    /// <summary>
    /// Builds the mail popup. If a popup with the "_mail" suffix is already loaded, it is only
    /// re-linked to this child ID, so the popup is never created twice. It then wires the buttons,
    /// restores the checkbox and fills the list.
    /// </summary>
    public void Start()
    {
        var strIndex = "_mail";

        if (m_CUI.GetUI("popup_mail_panel(Clone)" + strIndex) == null)
        {
            var objPopupUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_mail_panel"));

            m_CUI.AddDynamicUI(objPopupUI.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(objPopupUI.name, CChildUI.EChildID.mail);
        }
        else
        {
            m_CUI.SetPopupChildID("popup_mail_panel(Clone)" + strIndex, CChildUI.EChildID.mail);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_mail_receive", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_mail_receive", strIndex), "EH_btn_receive_all", UIButtonMessage.Trigger.OnClick);

        // 오늘목욕 받지않기 체크박스
        m_CUI.EditButtonLinkScript(m_CUI.SbString("checkbox_receive_mail", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("checkbox_receive_mail", strIndex), "EH_btn_CheckToday", UIButtonMessage.Trigger.OnClick);

        var optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
        // The checkbox starts from the saved option. InitScroll reads the same bTodayMail flag to
        // pick which mails to list.
        m_CUI.SetUICheckbox(m_CUI.SbString("checkbox_receive_mail", strIndex), optionControl.bTodayMail);

        m_CUI.StartCoroutine(InitScroll(0f));
    }

    void Update()
    {
        UpdatePlayTime();
    }

    /// <summary>
    /// Refreshes at most once per interval unless bForce is set. Update calls it every frame.
    /// </summary>
    void UpdatePlayTime(bool bForce = false)
    {
        // Time.unscaledTime is not affected by Time.timeScale, which this class changes when an
        // ultra pack turns game speed on. So the refresh stays at one real second.
        if ((Time.unscaledTime > m_fUpdatePlayTime) || (bForce))
        {
            m_fUpdatePlayTime = Time.unscaledTime + 1f;

            ResetDisplay();
        }
    }

    void ResetDisplay()
    {
        var strIndex = "_mail";

        var strUIGrid = m_CUI.SbString("select_mail_grid", strIndex);

        // Revalidates the cells already in the reuse grid. It does not refetch or re-sort the
        // mail; InitScroll does that.
        m_CUI.UIReuseGridAllValidate(strUIGrid);
    }

    /// <summary>
    /// Handler for the checkbox. It stores the new state in the option control and saves the
    /// account, then rebuilds the list, because InitScroll passes the negated flag to GetMail.
    /// </summary>
    void EH_btn_CheckToday(object data)
    {
        var strIndex = "_mail";

        var optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        optionControl.bTodayMail = m_CUI.GetUICheckbox(m_CUI.SbString("checkbox_receive_mail", strIndex));

        CSingleton<CFileControl>.Instance.SaveAccount();

        m_CUI.StartCoroutine(InitScroll(0f));
    }

    /// <summary>
    /// Comparison for List.Sort. Unclaimed mail comes before claimed mail, and within each group a
    /// higher iIndex comes first. Example: a unclaimed with iIndex 5 and b claimed with iIndex 3
    /// gives (3-5) - (0 - (-900000000)), a large negative number, so a sorts first.
    /// </summary>
    public static int SortByOrder(stMailInfo a, stMailInfo b)
    {
        int iAPoint = 0;
        int iBPoint = 0;

        if (a.bReceive == true) iAPoint = -900000000;
        if (b.bReceive == true) iBPoint = -900000000;

        return (b.iIndex - a.iIndex) - (iAPoint - iBPoint);
    }

    /// <summary>
    /// Coroutine that rebuilds the mail grid after fDelay seconds and stops if the grid widget is
    /// gone. It also enables the receive-all button only when at least one listed mail could be
    /// claimed by EH_btn_receive_all.
    /// </summary>
    private IEnumerator InitScroll(float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        var strIndex = "_mail";

        var strUIGrid = m_CUI.SbString("select_mail_grid", strIndex);

        if (m_CUI.GetUI(strUIGrid) == null)
        {
            yield break;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        var optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        var lstMailInfo = pUserInfo.GetMail(!optionControl.bTodayMail);

        lstMailInfo.Sort(SortByOrder);

        // True while an ultra pack boost is still running. Ultra pack mail is then left out of the
        // receive-all check.
        var bUltra = (pUserInfo.GetBoostTime(stLiveItem.e_LiveType.ultra_pack, false) > 0) ? true : false;

        bool bAllReceiveButton = false;
        // Remaining count derived from the two ad timers, with the first clamped at zero. For a
        // sum of 0 it is 4 (the ++ covers the -1/3600 = 0 case), for 1..3600 it is 3, for
        // 3601..7200 it is 2, for 7201..10800 it is 1, and above 10800 it stays 0. Example: 5000
        // gives 4 - (4999/3600) - 1 = 4 - 1 - 1 = 2.
        var iAdSecond3 = pUserInfo.LimitAdTime3();
        if (iAdSecond3 < 0) iAdSecond3 = 0;
        iAdSecond3 += pUserInfo.LimitAdTime5();
        var i3XRestCount = 0;
        if (iAdSecond3 > 10800)
        {
        }
        else
        {
            i3XRestCount = 4 - ((iAdSecond3 - 1) / 3600) - 1;

            if (iAdSecond3 == 0) i3XRestCount++;
        }

        DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
        DateTime dtServerDate2 = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        // Shows the empty-list label when there is no mail. The old grid items are cleared before
        // the sorted mail is added again.
        m_CUI.ActiveUI(m_CUI.SbString("txt_mail_not_anymore", strIndex), (lstMailInfo.Count == 0), false);
        int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
        m_CUI.UIReuseGridClearItem(strUIGrid, false);
        for (int i = 0; i < lstMailInfo.Count; i++)
        {
            stMailInfo sMailInfo = lstMailInfo[i];

            m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, sMailInfo, null, null), false);

            // Only the first iCellCount rows get a cell object, and only if their element is
            // missing. The reuse grid recycles those cells for the rows after them.
            if ((i < iCellCount) && 
                (m_CUI.GetUI(m_CUI.SbString("mail_element(Clone)", i)) == null))
            {
                UIReuseScrollViewCell uiCell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);

                m_CUI.AddDynamicUI(uiCell, strUIGrid, i.ToString());

                uiCell.SetIndex(i.ToString());
            }

            // bCheck is set on every listed mail, including claimed and expired ones, before the
            // eligibility checks below.
            sMailInfo.bCheck = true;

            // Rules that decide whether a mail counts for receive-all. It must be unclaimed. An
            // ultra pack is skipped during an active boost or when the remaining count is 0.
            // Selector and day-pack mail is skipped because it needs its own popup or handling.
            if (sMailInfo.bReceive == true) continue;
            if (sMailInfo.iItemIndex == ITEMINDEX_ULTRAPACK && bUltra == true) continue;
            if (sMailInfo.iItemIndex == ITEMINDEX_ULTRAPACK && i3XRestCount == 0) continue;

            if (IsNotReceiveAllItem(sMailInfo.iItemIndex)) continue;

            // A mail counts only if dtEndDate is later than the server time. bServerTime2 selects
            // which of the two server clocks the mail is compared against.
            int iCompAseTimeDate = 0;

            if (sMailInfo.bServerTime2 == true)
                iCompAseTimeDate = System.DateTime.Compare(sMailInfo.dtEndDate, dtServerDate2);
            else
                iCompAseTimeDate = System.DateTime.Compare(sMailInfo.dtEndDate, dtServerDate);

            if (iCompAseTimeDate > 0)
                bAllReceiveButton = true;
        }

        m_CUI.UIReuseGridUpdateAllCellData(strUIGrid);

        // Enabled only when the loop found a mail that passes every rule and has not expired.
        m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_mail_receive", strIndex), bAllReceiveButton);
    }

    /// <summary>
    /// Handler for one mail's receive button. The mail is stored as the button's UI data and is
    /// ignored if already claimed.
    /// </summary>
    void EH_btn_receive_item(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        var sMailInfo = (stMailInfo)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        if (sMailInfo.bReceive == true) return;

        // Costume and character selector mails open their picker and stay unclaimed until the
        // picker is confirmed. Day packs go through EH_btn_pack_item. Every other item index is
        // claimed at once.
        if (sMailInfo.iItemIndex == MAIL_ITEMINDEX_COSTUME || sMailInfo.iItemIndex == MAIL_ITEMINDEX_COSTUME_1000)
        {
            m_sSelectMailInfo = sMailInfo;
            EH_btn_costume(null);
            return;
        }
        else if (sMailInfo.iItemIndex == MAIL_ITEMINDEX_CHARACTER)
        {
            m_sSelectMailInfo = sMailInfo;
            EH_btn_hero_select(null);
            return;
        }
        else if (sMailInfo.iItemIndex == MAIL_ITEMINDEX_CHARACTER_GRADE3 || sMailInfo.iItemIndex == MAIL_ITEMINDEX_CHARACTER_GRADE6)
        {
            m_sSelectMailInfo = sMailInfo;
            EH_btn_hero_3upgrade_3(null);
            return;
        }
        else if (CDefine.IsDayPack(sMailInfo.iItemIndex) == true)
        {
            EH_btn_pack_item(sMailInfo);
            return;
        }

        receive_Item(sMailInfo);
    }

    /// <summary>
    /// Grants a day pack and then claims its mail. It searches the daily and one-time shop price
    /// lists together for the first entry whose first item matches the mail's item.
    /// </summary>
    void EH_btn_pack_item(stMailInfo sMailInfo)
    {
        var shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

        List<stShopPrice> lstPriceInfo0 = shopControl.GetShopPriceList(stShopPrice.e_EtcType.daily);
        lstPriceInfo0.AddRange(shopControl.GetShopPriceList(stShopPrice.e_EtcType.onlyone));

        for (int i = 0; i < lstPriceInfo0.Count; i++)
        {
            if (lstPriceInfo0[i].lstItem[0].iItemIndex == sMailInfo.iItemIndex)
            {
                // The mail's count is converted through its string form into an int. This is the
                // count passed to GetDailyItem.
                var iCount = int.Parse(sMailInfo.iItemCount.ToString());

                if (sMailInfo.iItemIndex == ITEMINDEX_DAILY7)
                {
                    // ITEMINDEX_DAILY7 grants every package listed in CDefine.dicPackageItemDay.
                    // Any other match grants only the price entry's own index.
                    foreach (var e in CDefine.dicPackageItemDay.Keys)
                    {
                        m_CUI.GetDailyItem(e, iCount, true);
                    }
                }
                else
                {
                    m_CUI.GetDailyItem(lstPriceInfo0[i].iIndex, iCount, true);
                }
                break;
            }
        }

        // Runs whether or not a matching shop entry was found, so the mail is always marked
        // claimed.
        receive_Item(sMailInfo);
    }

    /// <summary>
    /// Claims one mail and pays out its rewards. The mail is marked claimed and timestamped first.
    /// Then the reward goes through GoArtifact, is credited to the user and the server hook, and is
    /// revealed. Finally the list is rebuilt and the game is saved.
    /// </summary>
    void receive_Item(stMailInfo sMailInfo)
    {
        sMailInfo.bReceive = true;

        DateTime dtDate = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        sMailInfo.dtReceiveDate = dtDate;

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        var charControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        var lstGachaRewardItem = new List<cGachaRewardItem>();
        var lstNewCharacter = new List<stNewCharacter>();

        // 0 == first mail , 1 == pay mail
        if (sMailInfo.btItemType == 0)
        {
            lstGachaRewardItem.Add(new cGachaRewardItem(sMailInfo.iItemIndex, sMailInfo.iItemCount));
            cGachaRewardItem sGachaRewardItem = lstGachaRewardItem[0];

            var eItemType = itemControl.GetItemType(sMailInfo.iItemIndex);
            if (eItemType == CItem.e_Type.character)
            {
                stItemChaInfo sItemChaInfo = itemControl.GetItemChaInfo(sGachaRewardItem.iItemIndex);
                // bAutoApply is true when the user already owns the character. The tutorial
                // control gets this flag for its new-character sequence.
                var bAutoApply = (CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(sItemChaInfo.iCharacterIndex) == null) ? false : true;
                lstNewCharacter.Add(new stNewCharacter(sItemChaInfo.iCharacterIndex, bAutoApply));
            }
        }
        else
        {
            // Pay-mail rewards go through m_CUI.BuySuccessProcess with the mail item's shop entry
            // and a new GUID string. They are not added to lstGachaRewardItem, so nothing below
            // credits them again.
            var shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
            var priceInfo = shopControl.GetShopCash(sMailInfo.iItemIndex);

            m_CUI.BuySuccessProcess(priceInfo, System.Guid.NewGuid().ToString(), false);
        }

        // 선물받은 메일 서버세이브가 필요하면 수령했다고 보내주기
        if (sMailInfo.lMailSeq > 0)
        {
            // Only mail with a positive lMailSeq is reported. It sends a form with cmd, userseq
            // and mailseq to CDefine.ACCOUNT_URL through a coroutine on CWebManager.
            var wwwForm = new WWWForm();
            wwwForm.AddField("cmd", "mailitemok");
            wwwForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
            wwwForm.AddField("mailseq", sMailInfo.lMailSeq.ToString());

            CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(
                CDefine.ACCOUNT_URL, wwwForm.data,
                ResponseMailItemOK,
                false,
                MAIL_ITEM_GET_PROTOCOL,
                0f));
        }

        if (lstNewCharacter.Count != 0)
        {
            var tutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
            m_CUI.StartCoroutine(tutorialControl.GetNewCharacter(0.5f, lstNewCharacter));
        }

        Dictionary<int, int> dicGachaItem = null;
        // GoArtifact changes lstGachaRewardItem in place, removing the entries it expands. It
        // returns the ultra pack draws and leaves dicGachaItem null if nothing was expanded, which
        // is why the null checks below are needed.
        var dicRelic = GoArtifact(ref lstGachaRewardItem, ref dicGachaItem);
        Dictionary<int, BigInteger> dicInvenItem = new Dictionary<int, BigInteger>();

        // Merges the direct rewards and then the draws into one total per item index. Example: two
        // entries of 100 and 50 for the same index become 150.
        for (int i = 0; i < lstGachaRewardItem.Count; i++)
        {
            if (dicInvenItem.ContainsKey(lstGachaRewardItem[i].iItemIndex) == true)
                dicInvenItem[lstGachaRewardItem[i].iItemIndex] += lstGachaRewardItem[i].iItemCount;
            else
                dicInvenItem.Add(lstGachaRewardItem[i].iItemIndex, lstGachaRewardItem[i].iItemCount);
        }

        foreach (var itemIndex in dicRelic.Keys)
        {
            if (dicInvenItem.ContainsKey(itemIndex) == true)
                dicInvenItem[itemIndex] += dicRelic[itemIndex];
            else
                dicInvenItem.Add(itemIndex, dicRelic[itemIndex]);
        }

        var userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        if (dicGachaItem != null)
        {
            foreach (var iItemIndex in dicGachaItem.Keys)
            {
                // Ultra packs that come out of packages are not credited here. Each unit becomes
                // its own mail of count 1 that expires MAIL_LIMIT_DATE days after dtDate. For
                // example, a total of 3 sends three mails.
                if (iItemIndex == ITEMINDEX_ULTRAPACK)
                {
                    for (int i = 0; i < dicGachaItem[iItemIndex]; i++)
                        userInfo.SendMail(0, string.Empty, iItemIndex, 1, dtDate.AddDays(MAIL_LIMIT_DATE));
                }
                else
                {
                    if (dicInvenItem.ContainsKey(iItemIndex) == true)
                        dicInvenItem[iItemIndex] += dicGachaItem[iItemIndex];
                    else
                        dicInvenItem.Add(iItemIndex, dicGachaItem[iItemIndex]);
                }
            }
        }

        // A single ART_400010_ULTRAPACK reveal is queued when any draw was made, however many
        // draws there were.
        if (dicRelic.Count > 0)
        {
            m_CUI.m_lstGachaIndex.Add(CDefine.ART_400010_ULTRAPACK);
            m_CUI.m_lstGachaCount.Add(1);
        }

        // These two indexes are never credited through this loop. ART_400011_ULTRAPACK is the
        // marker GoArtifact returns after it has already written that balance itself with
        // SetItemCount.
        if (dicInvenItem.ContainsKey(ITEMINDEX_HIDDEN)) dicInvenItem.Remove(ITEMINDEX_HIDDEN);
        if (dicInvenItem.ContainsKey(CDefine.ART_400011_ULTRAPACK)) dicInvenItem.Remove(CDefine.ART_400011_ULTRAPACK);

        bool bRubyGet = false;

        foreach (var iIndex in dicInvenItem.Keys)
        {
            var eItemType = itemControl.GetItemType(iIndex);
            if (eItemType == CItem.e_Type.emblem)
            {
                m_CUI.m_lstGachaIndex.Add(iIndex);
                m_CUI.m_lstGachaCount.Add(1);
            }

            if (iIndex == ITEMINDEX_RUBY)
            {
                bRubyGet = true;
            }

            // An ultra pack received directly by mail resets the fifth ad timer, turns game speed
            // on, applies the new Time.timeScale, and saves the account right away.
            if (iIndex == ITEMINDEX_ULTRAPACK)
            {
                userInfo.InitAdTime5();

                var optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
                optionControl.bGameSpeed = true;
                Time.timeScale = optionControl.GetGameSpeed();

                CSingleton<CFileControl>.Instance.SaveAccount();
            }

            // Every remaining total is added locally and also passed to AddServerItem with the
            // same amount.
            userInfo.AddItem(iIndex, dicInvenItem[iIndex]);
            
            AddServerItem(iIndex, dicInvenItem[iIndex]);
        }

        // 가차 인출
        if (m_CUI.m_lstGachaIndex.Count > 0)
            m_CUI.GachaEffectInvoke();

        // Ultra packs from packages are added back only after the crediting loop. The reveal popup
        // then lists them, but they were not added to inventory. Moving this earlier would also
        // credit them and run the game speed branch.
        if (dicGachaItem != null)
        {
            foreach (var iItemIndex in dicGachaItem.Keys)
            {
                if (iItemIndex == ITEMINDEX_ULTRAPACK)
                {
                    if (dicInvenItem.ContainsKey(iItemIndex))
                        dicInvenItem[iItemIndex] += dicGachaItem[iItemIndex];
                    else
                        dicInvenItem.Add(iItemIndex, dicGachaItem[iItemIndex]);
                }
            }
        }

        // 여기서 표시해주기
        if (dicInvenItem.Count > 0)
        {
            // The reveal runs on this component's coroutine and gets the merged totals. InitScroll
            // then re-sorts the list so the claimed mail moves to the bottom.
            StartCoroutine(InitScrollinvenGacha(0f, dicInvenItem));
        }

        m_CUI.StartCoroutine(InitScroll(0f));

        if (bRubyGet == true)
        {
            var uiManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            // 프라이빗 매치에서도 CGamePlayUI유아이가 로드안되있어서 공유중인 메인UI 에서 로직 진행
            uiManager.pGamePlayUI.AddImpactUI("Icon_game_ruby", 0f, 0.5f, true, false, false);
        }

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        // The main UI is reset and the save file written only after every change above.
        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }

    void ResponseMailItemOK(string data)
    {
    }

    /// <summary>
    /// Claims every eligible mail in one pass and then pays out the combined rewards through the
    /// same steps as receive_Item. The differences are separate ruby accounting and ultra pack mail
    /// applied during the pass. It does nothing when GetMail(true) returns no mail.
    /// </summary>
    void EH_btn_receive_all()
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        var lstMailInfo = pUserInfo.GetMail(true);

        if (lstMailInfo.Count == 0) return;

        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        var charControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        var lstGachaRewardItem = new List<cGachaRewardItem>();
        var lstNewCharacter = new List<stNewCharacter>();

        // Read once before the loop, so an ultra pack applied to an earlier mail in this pass does
        // not change bUltra for later ones.
        var bUltra = (pUserInfo.GetBoostTime(stLiveItem.e_LiveType.ultra_pack, false) > 0) ? true : false;

        var dtDate = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

        for (int i = 0; i < lstMailInfo.Count; i++)
        {
            if (lstMailInfo[i].bReceive == true) continue;
            if (IsNotReceiveAllItem(lstMailInfo[i].iItemIndex)) continue;
            if (lstMailInfo[i].iItemIndex == ITEMINDEX_ULTRAPACK)
            {
                if (bUltra == true) continue;

                // Uses the same remaining-count arithmetic as InitScroll, but recomputes it for
                // each ultra pack mail, after any InitAdTime5 call made for an earlier one. With a
                // count of 0 the mail is skipped and stays unclaimed.
                var iAdSecond3 = pUserInfo.LimitAdTime3();
                if (iAdSecond3 < 0) iAdSecond3 = 0;
                iAdSecond3 += pUserInfo.LimitAdTime5();
                var i3XRestCount = 0;
                if (iAdSecond3 > 10800)
                {
                }
                else
                {
                    i3XRestCount = 4 - ((iAdSecond3 - 1) / 3600) - 1;

                    if (iAdSecond3 == 0) i3XRestCount++;
                }
                // 3x 무제한이 적용될때는 울트라팩을 꺼냈을때 필드를 제외하고 적용되어지지만
                // 보유중일때는 두개가 보인다.
                // 보유중이어도 받을 수 있는 횟수원 제한되므로 3x 3회 소비한 상황에서 울트리팩을 받을 수 없다.
                if (i3XRestCount > 0)
                {
                    pUserInfo.InitAdTime5();

                    var optionControl = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);
                    optionControl.bGameSpeed = true;
                    Time.timeScale = optionControl.GetGameSpeed();

                    CSingleton<CFileControl>.Instance.SaveAccount();
                }
                else
                {
                    continue;
                }
            }

            // Only mail that passed every check is marked claimed and given the same receive date.
            lstMailInfo[i].bReceive = true;
            lstMailInfo[i].dtReceiveDate = dtDate;

            // 0 == first mail , 1 == pay mail
            if (lstMailInfo[i].btItemType == 0)
            {
                lstGachaRewardItem.Add(new cGachaRewardItem(lstMailInfo[i].iItemIndex, lstMailInfo[i].iItemCount));
                cGachaRewardItem sGachaRewardItem = lstGachaRewardItem[lstGachaRewardItem.Count - 1];

                var eItemType = itemControl.GetItemType(sGachaRewardItem.iItemIndex);
                if (eItemType == CItem.e_Type.character)
                {
                    stItemChaInfo sItemChaInfo = itemControl.GetItemChaInfo(sGachaRewardItem.iItemIndex);
                    var bAutoApply = (pUserInfo.GetCharacter(sItemChaInfo.iCharacterIndex) == null) ? false : true;
                    lstNewCharacter.Add(new stNewCharacter(sItemChaInfo.iCharacterIndex, bAutoApply));
                }
            }
            else
            {
                var shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
                var priceInfo = shopControl.GetShopCash(lstMailInfo[i].iItemIndex);

                m_CUI.BuySuccessProcess(priceInfo, System.Guid.NewGuid().ToString(), false);
            }

            // 선물받은 메일 서버세이브가 필요하면 수령했다고 보내주기
            if (lstMailInfo[i].lMailSeq > 0)
            {
                var wwwForm = new WWWForm();
                wwwForm.AddField("cmd", "mailitemok");
                wwwForm.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
                wwwForm.AddField("mailseq", lstMailInfo[i].lMailSeq.ToString());

                CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(
                    CDefine.ACCOUNT_URL, wwwForm.data,
                    ResponseMailItemOK,
                    false,
                    MAIL_ITEM_GET_PROTOCOL,
                    0f));
            }
        }

        if (lstNewCharacter.Count != 0)
        {
            var tutorialControl = (CTutorialControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_TUTORIAL_CONTROL);
            m_CUI.StartCoroutine(tutorialControl.GetNewCharacter(0.5f, lstNewCharacter));
        }

        Dictionary<int, int> dicGachaItem = null;
        // Total of rubies credited straight from mail. Example: mails with 100 and 50 rubies add
        // 150 here. If a package adds 30 more, the merged total is 180, so the loop below adds
        // only 180 - 150 = 30.
        BigInteger biRubyAdded = 0;
        var dicRelic = GoArtifact(ref lstGachaRewardItem, ref dicGachaItem);
        Dictionary<int, BigInteger> dicInvenItem = new Dictionary<int, BigInteger>();

        for (int i = 0; i < lstGachaRewardItem.Count; i++)
        {
            if (dicInvenItem.ContainsKey(lstGachaRewardItem[i].iItemIndex) == true)
                dicInvenItem[lstGachaRewardItem[i].iItemIndex] += lstGachaRewardItem[i].iItemCount;
            else
                dicInvenItem.Add(lstGachaRewardItem[i].iItemIndex, lstGachaRewardItem[i].iItemCount);

            if (lstGachaRewardItem[i].iItemIndex == ITEMINDEX_RUBY)
            {
                pUserInfo.AddItem(lstGachaRewardItem[i].iItemIndex, lstGachaRewardItem[i].iItemCount);
                biRubyAdded += lstGachaRewardItem[i].iItemCount;
            }
        }

        foreach (var itemIndex in dicRelic.Keys)
        {
            if (dicInvenItem.ContainsKey(itemIndex) == true)
                dicInvenItem[itemIndex] += dicRelic[itemIndex];
            else
                dicInvenItem.Add(itemIndex, dicRelic[itemIndex]);
        }

        if (dicGachaItem != null)
        {
            foreach (var iItemIndex in dicGachaItem.Keys)
            {
                if (iItemIndex == ITEMINDEX_ULTRAPACK)
                {
                    for (int i = 0; i < dicGachaItem[iItemIndex]; i++)
                        pUserInfo.SendMail(0, string.Empty, iItemIndex, 1, dtDate.AddDays(MAIL_LIMIT_DATE));
                }
                else
                {
                    if (dicInvenItem.ContainsKey(iItemIndex) == true)
                        dicInvenItem[iItemIndex] += dicGachaItem[iItemIndex];
                    else
                        dicInvenItem.Add(iItemIndex, dicGachaItem[iItemIndex]);
                }
            }
        }

        if (dicRelic.Count > 0)
        {
            m_CUI.m_lstGachaIndex.Add(CDefine.ART_400010_ULTRAPACK);
            m_CUI.m_lstGachaCount.Add(1);
        }

        if (dicInvenItem.ContainsKey(ITEMINDEX_HIDDEN)) dicInvenItem.Remove(ITEMINDEX_HIDDEN);
        if (dicInvenItem.ContainsKey(CDefine.ART_400011_ULTRAPACK)) dicInvenItem.Remove(CDefine.ART_400011_ULTRAPACK);

        bool bRubyGet = false;

        foreach (var iIndex in dicInvenItem.Keys)
        {
            var eItemType = itemControl.GetItemType(iIndex);
            if (eItemType == CItem.e_Type.emblem)
            {
                m_CUI.m_lstGachaIndex.Add(iIndex);
                m_CUI.m_lstGachaCount.Add(1);
            }

            if (iIndex == ITEMINDEX_RUBY)
            {
                bRubyGet = true;
            }

            // Unlike receive_Item, ultra packs are not passed to AddItem or AddServerItem here.
            // Their effect was already applied when the mail was picked in the first loop.
            if (iIndex == ITEMINDEX_ULTRAPACK)
            {
                continue;
            }

            // Rubies already added above are left out; only the rest of the ruby total is added
            // here. AddServerItem still receives the total ruby count.
            if (iIndex != ITEMINDEX_RUBY)
            {
                pUserInfo.AddItem(iIndex, dicInvenItem[iIndex]);
            }
            else if (dicInvenItem[iIndex] > biRubyAdded)
            {
                pUserInfo.AddItem(iIndex, dicInvenItem[iIndex] - biRubyAdded);
            }
            AddServerItem(iIndex, dicInvenItem[iIndex]);
        }

        // 가차 인출
        if (m_CUI.m_lstGachaIndex.Count > 0)
            m_CUI.GachaEffectInvoke();

        // Ultra packs from packages are added back for display only. Unlike receive_Item, the
        // reveal below is started even if the totals are empty.
        if (dicGachaItem != null)
        {
            foreach (var iItemIndex in dicGachaItem.Keys)
            {
                if (iItemIndex == ITEMINDEX_ULTRAPACK)
                {
                    if (dicInvenItem.ContainsKey(iItemIndex))
                        dicInvenItem[iItemIndex] += dicGachaItem[iItemIndex];
                    else
                        dicInvenItem.Add(iItemIndex, dicGachaItem[iItemIndex]);
                }
            }
        }

        // 여기서 표시해주기
        StartCoroutine(InitScrollinvenGacha(0f, dicInvenItem));

        m_CUI.StartCoroutine(InitScroll(0f));

        if (bRubyGet == true)
        {
            var uiManager = (CUIManager)Manager(CManager.EManagerID.MI_UI_MANAGER);
            // 프라이빗 매치에서도 CGamePlayUI유아이가 로드안되있어서 공유중인 메인UI 에서 로직 진행
            uiManager.pGamePlayUI.AddImpactUI("Icon_game_ruby", 0f, 0.5f, true, false, false);
        }

        CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
        pSoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);

        CSingleton<CFileControl>.Instance.SaveFile(false, false);
    }

    /// <summary>
    /// Expands reward entries. Ultra pack tokens are counted and removed. Item packages are opened
    /// once per unit, shop gacha is rolled, and group items are expanded into dicItemPackage, which
    /// is created on first use. Expanded entries are removed from the list. The counted ultra pack
    /// tokens are then drawn from the gacha table, and the draws are returned as a total per item
    /// index.
    /// </summary>
    Dictionary<int, int> GoArtifact(ref List<cGachaRewardItem> lstGachaRewardItem, ref Dictionary<int, int> dicItemPackage)
    {
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        cShopSaveInfo shopSaveInfo = pUserInfo.pShopSaveInfo;
        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);

        BigInteger bigCount = 0;

        int i = 0;
        // The index moves forward only when an entry stays in the list, because RemoveAt shifts
        // the next entry into position i.
        while (i < lstGachaRewardItem.Count)
        {
            if (lstGachaRewardItem[i].iItemIndex == CDefine.ART_400010_ULTRAPACK)
            {
                bigCount += lstGachaRewardItem[i].iItemCount;
                lstGachaRewardItem.RemoveAt(i);
                continue;
            }

            var eItemType = pItemControl.GetItemType(lstGachaRewardItem[i].iItemIndex);

            if (eItemType == CItem.e_Type.etc)
            {
                stEtcInfo sEtcInfo = pItemControl.GetEtcInfo(lstGachaRewardItem[i].iItemIndex);
                // Each unit of a package calls GetStageItem again. Ultra pack tokens inside a
                // package go to bigCount and are not added to the dictionary.
                if (sEtcInfo.eSubType == stEtcInfo.e_SubType.item_package)
                {
                    for (int j = 0; j < lstGachaRewardItem[i].iItemCount; j++)
                    {
                        var dicGroupTemp = pItemControl.GetStageItem(sEtcInfo.iItemPackage, stMapInfo.e_Type.none);

                        if (dicItemPackage == null)
                            dicItemPackage = new Dictionary<int, int>();

                        foreach (var iTemIndex in dicGroupTemp.Keys)
                        {
                            if (iTemIndex == CDefine.ART_400010_ULTRAPACK)
                            {
                                bigCount += dicGroupTemp[iTemIndex];
                            }
                            else if (dicItemPackage.ContainsKey(iTemIndex) == true)
                                dicItemPackage[iTemIndex] += dicGroupTemp[iTemIndex];
                            else
                                dicItemPackage.Add(iTemIndex, dicGroupTemp[iTemIndex]);
                        }
                    }

                    lstGachaRewardItem.RemoveAt(i);
                }
                else if (sEtcInfo.eSubType == stEtcInfo.e_SubType.shop_gacha)
                {
                    // Each unit of shop gacha rolls how many draws to make, then draws that many
                    // items with the random stream keyed by the item index. Group results are
                    // expanded, and any other result is added by count.
                    int iRandomIndex = sEtcInfo.iIndex;

                    for (int j = 0; j < lstGachaRewardItem[i].iItemCount; j++)
                    {
                        // The draw count falls between fEtcValue and iEtcTime for a non-negative
                        // random value. Example: fEtcValue 2 and iEtcTime 5 give random % 4 + 2,
                        // so 2 to 5 draws.
                        int iDrawCount = shopSaveInfo.GetRandom(iRandomIndex) % (sEtcInfo.iEtcTime - (int)sEtcInfo.fEtcValue + 1);
                        iDrawCount += (int)sEtcInfo.fEtcValue;

                        for (int k = 0; k < iDrawCount; k++)
                        {
                            int iRandom = shopSaveInfo.GetRandom(iRandomIndex);
                            stGachaItem sDrawItem = pItemControl.GetEtcPercentItem(sEtcInfo.iIndex, iRandom);
                            // A draw that returns item index 0 ends this unit's draws. Later units
                            // still roll their own.
                            if (sDrawItem.iItemIndex == 0) break;

                            eItemType = pItemControl.GetItemType(sDrawItem.iItemIndex);

                            if (eItemType == CItem.e_Type.group)
                            {
                                dicItemPackage = pItemControl.GetGroupItem(
                                    dicItemPackage,
                                    sDrawItem.iItemIndex,
                                    sDrawItem.iItemIndex,
                                    sDrawItem.iItemCount,
                                    false);
                            }
                            else
                            {
                                if (dicItemPackage == null)
                                    dicItemPackage = new Dictionary<int, int>();

                                if (!dicItemPackage.ContainsKey(sDrawItem.iItemIndex))
                                    dicItemPackage.Add(sDrawItem.iItemIndex, 0);

                                dicItemPackage[sDrawItem.iItemIndex] += sDrawItem.iItemCount;
                            }
                        }
                    }

                    lstGachaRewardItem.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            else if (eItemType == CItem.e_Type.group)
            {
                dicItemPackage = pItemControl.GetGroupItem(
                    dicItemPackage,
                    lstGachaRewardItem[i].iItemIndex,
                    lstGachaRewardItem[i].iItemIndex,
                    lstGachaRewardItem[i].iItemCount,
                    false);
                lstGachaRewardItem.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }

        var shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);

        List<stGachaItem> lstCheckImport = new List<stGachaItem>();

        // A negative ART_400011_ULTRAPACK balance is paid off first from the tokens. Example:
        // balance -3 with 5 tokens leaves 2 to draw and a stored balance of 0. Balance -3 with 2
        // tokens stores -1 and draws nothing. In both cases a marker entry with count 1 is added
        // to the result.
        var iPrevCount = pUserInfo.GetItemCount(CDefine.ART_400011_ULTRAPACK);

        if (iPrevCount < 0)
        {
            iPrevCount += (int)BigInteger.ToInt32(bigCount);
            bigCount = 0;

            if (iPrevCount > 0)
            {
                bigCount = iPrevCount;
                iPrevCount = 0;
            }

            pUserInfo.SetItemCount(CDefine.ART_400011_ULTRAPACK, iPrevCount);

            stGachaItem sUltraPackItem = new stGachaItem();
            sUltraPackItem.iItemIndex = CDefine.ART_400011_ULTRAPACK;
            sUltraPackItem.iItemCount = 1;
            lstCheckImport.Add(sUltraPackItem);
        }

        // One gacha draw per token at level 0. A zero item index stops all the remaining draws.
        for (int n = 0; n < bigCount; n++)
        {
            byte btGachaLevel = 0;
            var iRandom = shopSaveInfo.GetRandom(CDefine.ART_400010_ULTRAPACK);
            var sGachaItem = shopControl.GetGachaItem(btGachaLevel, iRandom);
            if (sGachaItem.iItemIndex == 0) break;

            var eItemType = pItemControl.GetItemType(sGachaItem.iItemIndex);

            // Parts and characters are redrawn until the drawn item is not already in
            // lstCheckImport. A single claim therefore yields each such item at most once.
            if (eItemType == CItem.e_Type.part || eItemType == CItem.e_Type.character)
            {
                while (lstCheckImport.Exists((_sGachaItem) => _sGachaItem.iItemIndex == sGachaItem.iItemIndex))
                {
                    iRandom = shopSaveInfo.GetRandom(CDefine.ART_400010_ULTRAPACK);
                    sGachaItem = shopControl.GetGachaItem(btGachaLevel, iRandom);
                }
            }
            else if (eItemType == CItem.e_Type.relic)
            {
                stRelicInfo sRelicInfo = pItemControl.GetRelicInfo(sGachaItem.iItemIndex);

                // listCount adds the current draw's iItemCount once for each matching entry
                // already in the result. The cap test compares this total plus the owned count
                // with iMaxCount.
                int listCount = 0;
                for (int j = 0; j < lstCheckImport.Count; j++)
                {
                    if (lstCheckImport[j].iItemIndex == sGachaItem.iItemIndex)
                    {
                        listCount += sGachaItem.iItemCount;
                    }
                }

                // A relic is redrawn while its iMaxCount is nonzero and the owned count plus the
                // pending count reaches it. Example: cap 3, 2 owned, and one pending with count 1
                // gives 3 <= 3, so it is redrawn.
                int iRetry = 0;
                while (sRelicInfo.iMaxCount != 0 && sRelicInfo.iMaxCount <= pUserInfo.GetItemCount(sGachaItem.iItemIndex) + listCount)
                {
                    if (++iRetry > 1000)
                        break;
                    iRandom = shopSaveInfo.GetRandom(CDefine.ART_400010_ULTRAPACK);
                    sGachaItem = shopControl.GetGachaItem(btGachaLevel, iRandom);
                    sRelicInfo = pItemControl.GetRelicInfo(sGachaItem.iItemIndex);

                    listCount = 0;
                    for (int j = 0; j < lstCheckImport.Count; j++)
                    {
                        if (lstCheckImport[j].iItemIndex == sGachaItem.iItemIndex)
                        {
                            listCount += sGachaItem.iItemCount;
                        }
                    }
                }
                // If no relic under its cap appears within 1000 redraws, the draw that failed and
                // every token after it are dropped.
                if (iRetry > 1000)
                    break;
            }

            lstCheckImport.Add(sGachaItem);
        }

        // Totals the draws per item index. Repeated relic draws stack here.
        Dictionary<int, int> dicInvenItem = new Dictionary<int, int>();
        for (int n = 0; n < lstCheckImport.Count; n++)
        {
            if (!dicInvenItem.ContainsKey(lstCheckImport[n].iItemIndex))
            {
                dicInvenItem.Add(lstCheckImport[n].iItemIndex, 0);
            }

            dicInvenItem[lstCheckImport[n].iItemIndex] += lstCheckImport[n].iItemCount;
        }

        return dicInvenItem;
    }

    /// <summary>
    /// Opens the hunter picker for a character selector mail, creating the popup only once. It
    /// resets the selection to the ruby row before the list is built.
    /// </summary>
    void EH_btn_hero_select(object data)
    {
        var strIndex = "_hunter_select";

        if (m_CUI.GetUI("popup_hunter_select_panel(Clone)" + strIndex) == null)
        {
            var objPopupUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_hunter_select_panel"));

            m_CUI.AddDynamicUI(objPopupUI.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(objPopupUI.name, CChildUI.EChildID.none);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_iSelectHunter = ITEMINDEX_RUBY;

        InitScrollHunterSelect();
    }

    /// <summary>
    /// Sorts ascending by the character's iOrder times LIST_ORDER_SORT, then by item index, and
    /// moves the ruby entry ahead. Example: A with order 2 and index 100 against B with order 1 and
    /// index 500 gives 10000000 - 400 &gt; 0, so B comes first.
    /// </summary>
    public static int SortByOrderChar(int a, int b)
    {
        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        stItemChaInfo sItemDataA = itemControl.GetItemChaInfo(a);
        stItemChaInfo sItemDataB = itemControl.GetItemChaInfo(b);

        var charControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        stCharacterInfo sInfoA = charControl.GetCharacterInfo(sItemDataA.iCharacterIndex);
        stCharacterInfo sInfoB = charControl.GetCharacterInfo(sItemDataB.iCharacterIndex);

        int iAOrder = sInfoA.iOrder * LIST_ORDER_SORT;
        int iBOrder = sInfoB.iOrder * LIST_ORDER_SORT;

        int iAPoint = 0;
        int iBPoint = 0;
        if (a == ITEMINDEX_RUBY) { iAPoint = LIST_ORDER_TOP; }
        if (b == ITEMINDEX_RUBY) { iBPoint = LIST_ORDER_TOP; }

        return (iAOrder - iBOrder) + (a - b) - (iAPoint - iBPoint);
    }

    /// <summary>
    /// Rebuilds the hunter picker from the ruby entry plus every character item. It marks owned
    /// characters grey, highlights the selection, and updates the OK button, the name label and the
    /// 3D preview. Every row click calls it again.
    /// </summary>
    private void InitScrollHunterSelect()
    {
        var strIndex = "_hunter_select";

        var strUIGrid = m_CUI.SbString("select_hunter_select_grid", strIndex);

        if (m_CUI.GetUI(strUIGrid) == null) return;

        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;

        GameObject objPrefeb = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_hunter_select");
        GameObject objItem = null;

        var langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        var charControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        var lstCharacter = new List<int>();

        lstCharacter.Add(ITEMINDEX_RUBY);
        lstCharacter.AddRange(itemControl.dicCharInfo.Keys);
        lstCharacter.Sort(SortByOrderChar);

        // iIndex counts only the rows actually shown, so element names stay continuous when
        // characters are skipped.
        int iIndex = 0;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            int eItemType = lstCharacter[i];
            var eItemType2 = itemControl.GetItemType(eItemType);

            switch (eItemType2)
            {
                // The ruby entry is an etc item. It shows the cash icon and the " x3,000" label
                // and is never greyed.
                case CItem.e_Type.etc:
                    {
                        var sItemInfo = itemControl.GetEtcInfo(eItemType);

                        if (m_CUI.GetUI(m_CUI.SbString("element_hunter_select(Clone)", iIndex)) == null)
                        {
                            objItem = (GameObject)GameObject.Instantiate(objPrefeb);

                            m_CUI.AddDynamicUI(objItem.transform, m_CUI.SbString("select_hunter_select_grid", strIndex), iIndex.ToString());
                        }

                        m_CUI.EditUILabelText(
                            m_CUI.SbString("txt_hunter_select_name", iIndex),
                            m_CUI.SbString(langControl.GetText(sItemInfo.iCodeName), " x3,000"));

                        m_CUI.ActiveUI(m_CUI.SbString("image_cash_select", iIndex), (eItemType2 == CItem.e_Type.etc), false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_hunter_select", iIndex), (eItemType2 == CItem.e_Type.character), false);
                        m_CUI.RevertOriginalColor(m_CUI.SbString("element_hunter_select(Clone)", iIndex), true);
                        m_CUI.EditUISprite(m_CUI.SbString("image_cash_select", iIndex), "cash02");
                    }
                    break;
                case CItem.e_Type.character:
                    {
                        var sItemInfo = itemControl.GetItemChaInfo(eItemType);
                        var sChaInfo = charControl.GetCharacterInfo(sItemInfo.iCharacterIndex);
                        // Inside the switch, continue moves on to the next list entry. The row's
                        // highlight, click binding and iIndex++ are skipped with it.
                        if (sChaInfo == null) continue;

                        if (sChaInfo.bActive == false) continue;

                        if (m_CUI.GetUI(m_CUI.SbString("element_hunter_select(Clone)", iIndex)) == null)
                        {
                            objItem = (GameObject)GameObject.Instantiate(objPrefeb);

                            m_CUI.AddDynamicUI(objItem.transform, m_CUI.SbString("select_hunter_select_grid", strIndex), iIndex.ToString());
                        }

                        m_CUI.EditUILabelText(m_CUI.SbString("txt_hunter_select_name", iIndex), sChaInfo.iCodeName);

                        m_CUI.ActiveUI(m_CUI.SbString("image_cash_select", iIndex), (eItemType2 == CItem.e_Type.etc), false);
                        m_CUI.ActiveUI(m_CUI.SbString("image_hunter_select", iIndex), (eItemType2 == CItem.e_Type.character), false);

                        // Owned characters stay in the list, but they are greyed. The OK button
                        // below stays hidden for them.
                        if (pUser.CheckCharacter(sItemInfo.iCharacterIndex) == true)
                        {
                            m_CUI.SetColor(m_CUI.SbString("element_hunter_select(Clone)", iIndex), Color.gray, true);
                        }
                        else
                        {
                            m_CUI.RevertOriginalColor(m_CUI.SbString("element_hunter_select(Clone)", iIndex), true);
                        }

                        m_CUI.EditUISprite(m_CUI.SbString("image_hunter_select", iIndex), sChaInfo.strIcon);
                    }
                    break;
            }


            m_CUI.ActiveUI(m_CUI.SbString("select_hunter_select", iIndex), (m_iSelectHunter == eItemType));

            m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_hunter_select", iIndex), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_hunter_select", iIndex), "select_hunter", UIButtonMessage.Trigger.OnClick);

            // The row's click data is the item index that select_hunter reads back.
            m_CUI.SetUIData(m_CUI.SbString("btt_hunter_select", iIndex), eItemType, UIButtonMessage.Trigger.OnClick);

            iIndex++;
        }

        var sItemCharInfo = itemControl.GetItemChaInfo(m_iSelectHunter);
        stCharacterInfo sCharInfo = null;

        sCharInfo = charControl.GetCharacterInfo(sItemCharInfo.iCharacterIndex);

        // OK is shown for the ruby option, or for a character item whose info resolves and which
        // the user does not own. The button carries the selected index for EH_btn_UseSelectHunter.
        m_CUI.ActiveUI(
            m_CUI.SbString("Btt_hunter_select_ok", strIndex),
            (m_iSelectHunter == ITEMINDEX_RUBY) || (sItemCharInfo != null && sCharInfo != null && pUser.CheckCharacter(sItemCharInfo.iCharacterIndex) == false));

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_hunter_select_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_hunter_select_ok", strIndex), "EH_btn_UseSelectHunter", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_hunter_select_ok", strIndex), m_iSelectHunter, UIButtonMessage.Trigger.OnClick);

        m_CUI.ActiveUI(
            m_CUI.SbString("hunter_select_cash_image", strIndex),
            (m_iSelectHunter == ITEMINDEX_RUBY));

        // The preview slot is emptied first. Only a character selection loads a model into it,
        // using that character's first skin entry.
        var objectContIcon = m_CUI.GetUI(m_CUI.SbString("hunter_select_char_pos_1", strIndex));

        if (objectContIcon != null)
        {
            NGUITools.DestroyChildren(objectContIcon.transform);
        }

        var eItemType3 = itemControl.GetItemType(m_iSelectHunter);
        switch (eItemType3)
        {
            case CItem.e_Type.etc:
                {
                    var sItemInfo = itemControl.GetEtcInfo(m_iSelectHunter);

                    m_CUI.EditUILabelText(
                        m_CUI.SbString("txt_item_name", strIndex),
                        m_CUI.SbString(langControl.GetText(sItemInfo.iCodeName), " x3,000"));
                }
                break;
            case CItem.e_Type.character:
                {
                    var sItemInfo = itemControl.GetItemChaInfo(m_iSelectHunter);

                    m_CUI.EditUILabelText(
                        m_CUI.SbString("txt_item_name", strIndex),
                        sItemCharInfo.iCodeName);

                    if (m_CUI.GetUI(m_CUI.SbString("hunter_select_char_pos_1", strIndex)) != null)
                    {
                        StartCoroutine(m_CUI.LoadCharacter(0f, m_CUI.SbString("hunter_select_char_pos_1", strIndex), sItemCharInfo.iCharacterIndex, sCharInfo.dicSkin[0].strModel));
                    }
                }
                break;
        }

        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_hunter_select_panel", strIndex), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_hunter_select_grid", strIndex), true);
    }

    /// <summary>
    /// Row click handler. A click on the already selected row is ignored. Any other click stores
    /// the new index and rebuilds the list to move the highlight and preview.
    /// </summary>
    void select_hunter(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        var iSelectHunter = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (m_iSelectHunter == iSelectHunter) return;

        m_iSelectHunter = iSelectHunter;

        InitScrollHunterSelect();
    }

    /// <summary>
    /// Confirms the hunter picker. The ruby option sends a new mail of HERO_CHANGE_RUBY_COUNT of
    /// that item, expiring 10 days after server time, and shows a notice. A character is added
    /// straight to the user. Either way the selector mail is then claimed and the popup closed.
    /// </summary>
    void EH_btn_UseSelectHunter(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        var iSelectHunter = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        var iCount = 1;
        var iCodeInfo = 0;
        var bPossibleHas = false;
        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        switch (itemControl.GetItemType(iSelectHunter))
        {
            case CItem.e_Type.etc:
                {
                    var sItemInfo = itemControl.GetEtcInfo(iSelectHunter);
                    iCount = HERO_CHANGE_RUBY_COUNT;
                    iCodeInfo = sItemInfo.iCodeName;
                    bPossibleHas = true;
                }
                break;
            case CItem.e_Type.character:
                {
                    var sItemInfo = itemControl.GetItemChaInfo(iSelectHunter);
                    iCodeInfo = sItemInfo.iCodeName;
                    bPossibleHas = false;
                }
                break;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        if (bPossibleHas == true)
        {
            var dtDate = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

            pUserInfo.SendMail(0, string.Empty, iSelectHunter, iCount, dtDate.AddDays(10));

            var langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            var systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            systemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(langControl.GetText(iCodeInfo), "\n", langControl.GetText(20001628), "\n", langControl.GetText(20001629)));
        }
        else
        {
            pUserInfo.AddItem(iSelectHunter, iCount);
        }

        {
            // receive_Item also runs the selector mail's own item through the normal reward steps,
            // then rebuilds the list and saves.
            receive_Item(m_sSelectMailInfo);

            var soundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            soundControl.Play("fx_ui_button3");

            CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        }

        var strIndex = "_hunter_select";

        m_CUI.RemovePopupUI("popup_hunter_select_panel(Clone)" + strIndex, true);
    }


    //하티 후보 업그레이드(3성, 6성)
    void EH_btn_hero_3upgrade_3(object data)
    {
        // Opens the star upgrade picker for grade 3 and grade 6 selector mails. It clears the
        // selection so the OK button starts from the reset value.
        var strIndex = "_hunter_grade3_select";

        if (m_CUI.GetUI("popup_hunter_grade3_select_panel(Clone)" + strIndex) == null)
        {
            var objPopupUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_hunter_grade3_select_panel"));

            m_CUI.AddDynamicUI(objPopupUI.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(objPopupUI.name, CChildUI.EChildID.none);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_iSelectHunterGrade = SELECT_HUNTER_GRADE_NONE;

        InitScrollHunerGrade3Select();
    }

    /// <summary>
    /// Rebuilds the star upgrade picker from every active character item. Characters not owned or
    /// already at the target grade are greyed, and the OK button shows only for an owned character
    /// below that grade. The title comes from the selector mail's own item.
    /// </summary>
    private void InitScrollHunerGrade3Select()
    {
        var strIndex = "_hunter_grade3_select";

        var strUIGrid = m_CUI.SbString("select_hunter_grade3_select_grid", strIndex);

        if (m_CUI.GetUI(strUIGrid) == null) return;

        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;

        GameObject objPrefeb = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_hunter_select_star");
        GameObject objItem = null;

        var langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        var charControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        var lstCharacter = new List<int>();

        lstCharacter.AddRange(itemControl.dicCharInfo.Keys);
        lstCharacter.Sort(SortByOrderChar);

        // The target grade is 6 only for MAIL_ITEMINDEX_CHARACTER_GRADE6; every other mail here
        // uses 3.
        var iGradeMax = 3;
        if (m_sSelectMailInfo.iItemIndex == MAIL_ITEMINDEX_CHARACTER_GRADE6) iGradeMax = 6;

        int iIndex = 0;
        for (int i = 0; i < lstCharacter.Count; i++)
        {
            int eItemType = lstCharacter[i];
            var sItemInfo = itemControl.GetItemChaInfo(eItemType);
            var sChaInfo = charControl.GetCharacterInfo(sItemInfo.iCharacterIndex);
            if (sChaInfo == null) continue;

            if (sChaInfo.bActive == false) continue;

            if (m_CUI.GetUI(m_CUI.SbString("element_hunter_select_star(Clone)", iIndex)) == null)
            {
                objItem = (GameObject)GameObject.Instantiate(objPrefeb);

                m_CUI.AddDynamicUI(objItem.transform, m_CUI.SbString("select_hunter_grade3_select_grid", strIndex), iIndex.ToString());
            }

            m_CUI.EditUILabelText(m_CUI.SbString("txt_hunter_select_name", iIndex), sChaInfo.iCodeName);

            CCharacter pCharacter = pUser.GetCharacter(sItemInfo.iCharacterIndex);

            if (pCharacter == null || pCharacter.btGrade >= iGradeMax)
            {
                m_CUI.SetColor(m_CUI.SbString("element_hunter_select_star(Clone)", iIndex), Color.gray, true);
            }
            else
            {
                m_CUI.RevertOriginalColor(m_CUI.SbString("element_hunter_select_star(Clone)", iIndex), true);
            }

            m_CUI.ActiveUI(m_CUI.SbString("select_hunter_select", iIndex), (m_iSelectHunterGrade == eItemType));

            m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_hunter_select", iIndex), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_hunter_select", iIndex), "select_hunter_grade3", UIButtonMessage.Trigger.OnClick);

            m_CUI.SetUIData(m_CUI.SbString("btt_hunter_select", iIndex), eItemType, UIButtonMessage.Trigger.OnClick);

            m_CUI.EditUISprite(m_CUI.SbString("image_hunter_select", iIndex), sChaInfo.strIcon);

            iIndex++;
        }

        var sItemCharInfo = itemControl.GetItemChaInfo(m_iSelectHunterGrade);
        stCharacterInfo sCharInfo = null;

        sCharInfo = charControl.GetCharacterInfo(sItemCharInfo.iCharacterIndex);

        CCharacter pCharacterSelected = pUser.GetCharacter(sItemCharInfo.iCharacterIndex);

        m_CUI.ActiveUI(
            m_CUI.SbString("Btt_hunter_grade3_select_ok", strIndex),
            (sItemCharInfo != null && sCharInfo != null && pCharacterSelected != null && pCharacterSelected.btGrade < iGradeMax));

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_hunter_grade3_select_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_hunter_grade3_select_ok", strIndex), "EH_btn_UseSelectHunterGrade3", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_hunter_grade3_select_ok", strIndex), m_iSelectHunterGrade, UIButtonMessage.Trigger.OnClick);


        var sItemMailInfo = itemControl.GetEtcInfo(m_sSelectMailInfo.iItemIndex);
        m_CUI.EditUILabelText(m_CUI.SbString("txt_hunter_grade3_select_title", strIndex), langControl.GetText(sItemMailInfo.iCodeName));

        var objectContIcon = m_CUI.GetUI(m_CUI.SbString("hunter_grade3_select_char_pos_1", strIndex));

        if (objectContIcon != null)
        {
            NGUITools.DestroyChildren(objectContIcon.transform);
        }

        m_CUI.EditUILabelText(m_CUI.SbString("txt_item_name", strIndex), sItemCharInfo.iCodeName);

        if (m_CUI.GetUI(m_CUI.SbString("hunter_grade3_select_char_pos_1", strIndex)) != null)
        {
            StartCoroutine(m_CUI.LoadCharacter(0f, m_CUI.SbString("hunter_grade3_select_char_pos_1", strIndex), sItemCharInfo.iCharacterIndex, sCharInfo.dicSkin[0].strModel));
        }

        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_hunter_grade3_select_panel", strIndex), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_hunter_grade3_select_grid", strIndex), true);
    }

    /// <summary>
    /// Row click handler for the star picker. It ignores the current selection and otherwise
    /// rebuilds the picker.
    /// </summary>
    void select_hunter_grade3(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        var iSelectHunterGrade = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (m_iSelectHunterGrade == iSelectHunterGrade) return;

        m_iSelectHunterGrade = iSelectHunterGrade;

        InitScrollHunerGrade3Select();
    }

    /// <summary>
    /// Applies the star upgrade to the selected character. It saves the before values, sets skills
    /// to at least power 10, sets the grade, runs the quest hook and stat reset, saves, claims the
    /// mail, and plays the rank-up effect. The OK button is shown only for an owned character, so
    /// pCharacterSelected is expected to be present.
    /// </summary>
    void EH_btn_UseSelectHunterGrade3(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        var iSelectHunterGrade = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        var iUpgradeCount = 3;
        if (m_sSelectMailInfo.iItemIndex == MAIL_ITEMINDEX_CHARACTER_GRADE6) iUpgradeCount = 6;
        var iCodeInfo = 0;
        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        var type = itemControl.GetItemType(iSelectHunterGrade);

        var sItemInfo = itemControl.GetItemChaInfo(iSelectHunterGrade);
        iCodeInfo = sItemInfo.iCodeName;

        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
        var charControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo sCharacterInfoGrade = charControl.GetCharacterInfo(sItemInfo.iCharacterIndex);

        CCharacter pCharacterSelected = pUser.GetCharacter(sItemInfo.iCharacterIndex);

        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);

        // These values are captured before any change, so the effect and the result popup can show
        // the old grade, mastery and stats.
        m_iCharacter = sItemInfo.iCharacterIndex;
        m_btPrevGrade = pCharacterSelected.btGrade;
        m_btPrevMastery = pCharacterSelected.btMastery;
        m_btPrevMasterRank = pCharacterSelected.btMasterRank;
        m_biPrevAttack = pCharacterSelected.pPlayerInfo.biDispAttack;
        m_biPrevDeffence = pCharacterSelected.pPlayerInfo.biDeffence;
        m_biPrevMaxHP = pCharacterSelected.pPlayerInfo.biMaxHP;

        var lstSkill = new List<string>();

        var iGradeMax = 3;
        if (m_sSelectMailInfo.iItemIndex == MAIL_ITEMINDEX_CHARACTER_GRADE6) iGradeMax = 6;

        // Covers four skill slots per grade step below the target. Grade 3 covers entries 0 to 7,
        // and grade 6 covers entries 0 to 19. Indexes past the end of lstSkill are skipped.
        for (int i = iGradeMax - 1, j = 0; j < i; j++) //3성 진급을 받을예정이면 2, 6성진급이면 5
        {
            for (int t = j * 4; t < ((j * 4) + 4); t++)
            {
                if (t < sCharacterInfoGrade.lstSkill.Count)
                {
                    lstSkill.Add(sCharacterInfoGrade.lstSkill[t]);
                }
            }
        }

        for (int z = 0; z < lstSkill.Count; z++)
        {
            string strSkill = lstSkill[z];

            // An entry that starts with 'a' is an active skill, and its id is the text after that
            // letter. Any other entry is parsed whole as a passive skill id.
            if (strSkill[0] == 'a')
            {
                stSkillInfo sActiveSkillInfo = pSkillControl.GetSkillInfo(int.Parse(strSkill.Substring(1, strSkill.Length - 1)));

                // Power is only raised to 10 and never lowered, so skills already above 10 keep
                // their value.
                if (pCharacterSelected.GetSkillPower(CCharacter.cSkillInfo.e_Active.active, sActiveSkillInfo.iIndex) < 10)
                {
                    pCharacterSelected.SetSkillPower(CCharacter.cSkillInfo.e_Active.active, sActiveSkillInfo.iIndex, 10);
                }
            }
            else
            {
                stSkillPassive sPassiveSkillInfo = pSkillControl.GetSkillPassive(int.Parse(strSkill));

                if (pCharacterSelected.GetSkillPower(CCharacter.cSkillInfo.e_Active.passive, sPassiveSkillInfo.iIndex) < 10)
                {
                    pCharacterSelected.SetSkillPower(CCharacter.cSkillInfo.e_Active.passive, sPassiveSkillInfo.iIndex, 10);
                }
            }
        }

        // The grade is set directly to 3 or 6, not increased by a step.
        pCharacterSelected.btGrade = (byte)iUpgradeCount;

        pUser.QuestProcess(CQuestControl.e_Action.starCharacter, pCharacterSelected.btGrade, 0, pCharacterSelected.iCharacterIndex, 0, 0, 0, 0, 0);

        // ResetStatsPoint runs before the save and before RankUp_popup reads the current stats two
        // seconds later.
        pUser.ResetStatsPoint(true, true, e_TeamType.none, false, false);

        CSingleton<CFileControl>.Instance.SaveFile(false, false);

        receive_Item(m_sSelectMailInfo);

        Rankup_Effect(sItemInfo.iCharacterIndex);

        itemControl.CheckEmblemList(cEmblem.e_Type.character);

        var strIndex = "_hunter_grade3_select";

        m_CUI.RemovePopupUI("popup_hunter_grade3_select_panel(Clone)" + strIndex, true);
    }

    /// <summary>
    /// Shows the rank-up effect with the old grade and mastery from the saved fields next to the
    /// character's current values. Any pending result popup is cancelled and a new one is scheduled
    /// two seconds later, so repeated calls open only one.
    /// </summary>
    void Rankup_Effect(int iCharacterIndex)
    {
        if (m_CUI.GetUI("Rank_up_set(Clone)") == null)
        {
            GameObject objReward = (GameObject)GameObject.Instantiate(ResourceSwitcher.Load("Prefabs/FX/Rank_up_set"));

            m_CUI.AddDynamicUI(objReward.transform, "Anchor", string.Empty);
        }

        CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(iCharacterIndex);

        m_CUI.EditUISprite("cha01_item_image", pCharacter.sSkin.strIcon);
        m_CUI.EditUISprite("cha02_item_image", pCharacter.sSkin.strIcon);

        m_CUI.EditUILabelText("cha01_item_txt_rank_num", m_CUI.InsertComma(m_btPrevGrade.ToString()));
        m_CUI.EditUILabelText("cha02_item_txt_rank_num", m_CUI.InsertComma(pCharacter.btGrade.ToString()));

        var advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        Color color = advanceControl.GetMasteryColor(m_btPrevMastery);
        m_CUI.SetColor("cha01_item_mastery", color, false);
        m_CUI.ActiveUI("cha01_item_txt_mastery", (m_btPrevMasterRank > 0));
        m_CUI.SetColor("cha01_item_txt_mastery", color, false);
        m_CUI.EditUILabelText("cha01_item_txt_mastery", m_CUI.SbString("+", m_btPrevMasterRank));

        color = advanceControl.GetMasteryColor(pCharacter.btMastery);
        m_CUI.SetColor("cha02_item_mastery", color, false);
        m_CUI.ActiveUI("cha02_item_txt_mastery", (pCharacter.btMasterRank > 0));
        m_CUI.SetColor("cha02_item_txt_mastery", color, false);
        m_CUI.EditUILabelText("cha02_item_txt_mastery", m_CUI.SbString("+", pCharacter.btMasterRank));

        CancelInvoke("RankUp_popup");
        Invoke("RankUp_popup", 2f);
    }

    /// <summary>
    /// Removes the effect and opens the result popup for m_iCharacter. It compares the saved grade
    /// and stats with the character's current values.
    /// </summary>
    void RankUp_popup()
    {
        m_CUI.RemoveDynamicUI("Rank_up_set(Clone)", true);

        CCharacter pCharacter = CSingleton<CClient>.Instance.pUser.pUserInfo.GetCharacter(m_iCharacter);

        var strIndex = "_rank";

        if (m_CUI.GetUI("popup_star_rank_upgrade_result_Panel(Clone)" + strIndex) == null)
        {
            var objPopupUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_star_rank_upgrade_result_Panel"));

            m_CUI.AddDynamicUI(objPopupUI.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(objPopupUI.name, CChildUI.EChildID.none);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_star_rank_upgrade_result", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_star_rank_upgrade_result", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        m_CUI.EditUISprite(m_CUI.SbString("cha01_item_image", strIndex), pCharacter.sSkin.strIcon);
        m_CUI.EditUISprite(m_CUI.SbString("cha02_item_image", strIndex), pCharacter.sSkin.strIcon);

        m_CUI.EditUILabelText(m_CUI.SbString("cha01_item_txt_rank_num", strIndex), m_CUI.InsertComma(m_btPrevGrade.ToString()));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_item_txt_rank_num", strIndex), m_CUI.InsertComma(pCharacter.btGrade.ToString()));

        m_CUI.ActiveUI(m_CUI.SbString("txt_time_spiritup", strIndex), (m_btPrevGrade < pCharacter.btGrade));

        // When the grade did not increase, the grade-up text is hidden and item_slot is moved to
        // (15, 15, 15).
        if (m_btPrevGrade >= pCharacter.btGrade)
        {
            Vector3 vecPos = Vector3.zero;
            vecPos.x = vecPos.y = vecPos.z = 15f;

            m_CUI.SetLocalPosition(m_CUI.SbString("item_slot", strIndex), vecPos);
        }

        var advanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        Color color = advanceControl.GetMasteryColor(pCharacter.btMastery);
        m_CUI.SetColor(m_CUI.SbString("cha01_item_mastery", strIndex), color, false);
        m_CUI.ActiveUI(m_CUI.SbString("cha01_item_txt_mastery", strIndex), (pCharacter.btMasterRank > 0));
        m_CUI.SetColor(m_CUI.SbString("cha01_item_txt_mastery", strIndex), color, false);
        m_CUI.EditUILabelText(m_CUI.SbString("cha01_item_txt_mastery", strIndex), m_CUI.SbString("+", pCharacter.btMasterRank));

        var charControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        stSkin sSkinInfo = charControl.GetSkinInfo(pCharacter.iCharacterIndex, pCharacter.iReservSkin);

        m_CUI.EditUILabelText(m_CUI.SbString("cha01_change_name", strIndex), sSkinInfo.iNameCode);

        // The skill result widgets show when the grade is unchanged, and the star rank widgets
        // show when it rose. The two pairs are never shown together.
        m_CUI.ActiveUI(m_CUI.SbString("txt_skill_upgrade_result_name", strIndex), (m_btPrevGrade == pCharacter.btGrade));
        m_CUI.ActiveUI(m_CUI.SbString("cha01_change_exp", strIndex), (m_btPrevGrade == pCharacter.btGrade));
        m_CUI.ActiveUI(m_CUI.SbString("txt_star_rank_upgrade_result_name", strIndex), (m_btPrevGrade < pCharacter.btGrade));
        m_CUI.ActiveUI(m_CUI.SbString("cha01_change_exp20", strIndex), (m_btPrevGrade < pCharacter.btGrade));

        // Old stats come from the saved BigIntegers and new ones from the character's player info.
        // All of them are formatted with InsertAlphabet(…, 2, false).
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_change_offenceup", strIndex), m_CUI.InsertAlphabet(m_biPrevAttack.ToString(), 2, false));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_change_defenceup", strIndex), m_CUI.InsertAlphabet(m_biPrevDeffence.ToString(), 2, false));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_change_HPup", strIndex), m_CUI.InsertAlphabet(m_biPrevMaxHP.ToString(), 2, false));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_rank_offenceup", strIndex), m_CUI.InsertAlphabet(pCharacter.pPlayerInfo.biDispAttack.ToString(), 2, false));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_rank_defenceup", strIndex), m_CUI.InsertAlphabet(pCharacter.pPlayerInfo.biDeffence.ToString(), 2, false));
        m_CUI.EditUILabelText(m_CUI.SbString("cha02_rank_hpup", strIndex), m_CUI.InsertAlphabet(pCharacter.pPlayerInfo.biMaxHP.ToString(), 2, false));
    }

    /// <summary>
    /// Opens the costume picker with the selector mail's title and the ruby row as the starting
    /// selection. For MAIL_ITEMINDEX_COSTUME_1000 it then picks the first row.
    /// </summary>
    void EH_btn_costume(object data)
    {
        var strIndex = "_costume_select";

        if (m_CUI.GetUI("popup_costume_select_panel(Clone)" + strIndex) == null)
        {
            var objPopupUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_costume_select_panel"));

            m_CUI.AddDynamicUI(objPopupUI.transform, "Anchor", strIndex);
            m_CUI.AddPopupUI(objPopupUI.name, CChildUI.EChildID.none);
        }

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        var sItemInfo = itemControl.GetEtcInfo(m_sSelectMailInfo.iItemIndex);

        m_CUI.EditUILabelText(m_CUI.SbString("txt_costume_title", strIndex), sItemInfo.iCodeName);

        m_iSelectSkin = ITEMINDEX_RUBY;

        InitScrollCostume();

        // That mail type has no ruby row, so row 0 is a skin. It is selected through the same
        // handler a click would use, which rebuilds the list with the skin highlighted and
        // previewed.
        if (m_sSelectMailInfo.iItemIndex == MAIL_ITEMINDEX_COSTUME_1000)
        {
            select_skin(m_CUI.GetUI(m_CUI.SbString("btt_costume", 0)).gameObject);
        }
    }

    /// <summary>
    /// Same order as SortByOrderChar, but the character is found through the skin info: character
    /// iOrder first, then item index, with ruby pulled to the front.
    /// </summary>
    public static int SortByOrderCostume(int a, int b)
    {
        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        stSkinInfo sItemDataA = itemControl.GetSkinInfo(a);
        stSkinInfo sItemDataB = itemControl.GetSkinInfo(b);

        var charControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        stCharacterInfo sInfoA = charControl.GetCharacterInfo(sItemDataA.iCharacterIndex);
        stCharacterInfo sInfoB = charControl.GetCharacterInfo(sItemDataB.iCharacterIndex);

        int iAOrder = sInfoA.iOrder * LIST_ORDER_SORT;
        int iBOrder = sInfoB.iOrder * LIST_ORDER_SORT;

        int iAPoint = 0;
        int iBPoint = 0;
        if (a == ITEMINDEX_RUBY) { iAPoint = LIST_ORDER_TOP; }
        if (b == ITEMINDEX_RUBY) { iBPoint = LIST_ORDER_TOP; }

        return (iAOrder - iBOrder) + (a - b) - (iAPoint - iBPoint);
    }

    /// <summary>
    /// Rebuilds the costume picker. It adds a ruby row only for MAIL_ITEMINDEX_COSTUME, filters
    /// skins by their shop entry, greys skins the user owns, and updates the OK button, name label
    /// and model preview.
    /// </summary>
    private void InitScrollCostume()
    {
        var strIndex = "_costume_select";

        var strUIGrid = m_CUI.SbString("select_costume_grid", strIndex);

        if (m_CUI.GetUI(strUIGrid) == null) return;

        CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;

        GameObject objPrefeb = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_costume_select");
        GameObject objItem = null;

        var langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        var shopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        var charControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

        var lstCostume = new List<int>();

        if (m_sSelectMailInfo.iItemIndex == MAIL_ITEMINDEX_COSTUME)
        {
            lstCostume.Add(ITEMINDEX_RUBY);
        }

        lstCostume.AddRange(itemControl.dicSkinInfo.Keys);
        lstCostume.Sort(SortByOrderCostume);

        int iIndex = 0;
        for (int i = 0; i < lstCostume.Count; i++)
        {
            int eItemType = lstCostume[i];
            switch (itemControl.GetItemType(eItemType))
            {
                case CItem.e_Type.etc:
                    {
                        var sItemInfo = itemControl.GetEtcInfo(eItemType);

                        if (m_CUI.GetUI("element_costume_select(Clone)" + iIndex) == null)
                        {
                            objItem = (GameObject)GameObject.Instantiate(objPrefeb);

                            m_CUI.AddDynamicUI(objItem.transform, m_CUI.SbString("select_costume_grid", strIndex), iIndex.ToString());
                        }

                        m_CUI.EditUILabelText(
                            m_CUI.SbString("txt_costume_name", iIndex),
                            m_CUI.SbString(langControl.GetText(sItemInfo.iCodeName), " x2,000"));

                        m_CUI.RevertOriginalColor(m_CUI.SbString("element_costume_select(Clone)", iIndex), true);
                        m_CUI.EditUISprite(m_CUI.SbString("image_costume", iIndex), "cash02");
                    }
                    break;
                case CItem.e_Type.skin:
                    {
                        var sItemInfo = itemControl.GetSkinInfo(eItemType);
                        var sShopInfo = shopControl.GetShopCash(sItemInfo.iSkinIndex);

                        // A skin is listed only if it has an active shop entry.
                        // MAIL_ITEMINDEX_COSTUME also drops entries flagged bCouponNo, and
                        // MAIL_ITEMINDEX_COSTUME_1000 drops entries whose caption is
                        // COUPON_CODE_CAPTION_ID.
                        if (sShopInfo == null) continue;

                        if (sShopInfo.bActiveItem == false) continue;

                        if (m_sSelectMailInfo.iItemIndex == MAIL_ITEMINDEX_COSTUME && sShopInfo.bCouponNo == true) continue;
                        if (m_sSelectMailInfo.iItemIndex == MAIL_ITEMINDEX_COSTUME_1000 && sShopInfo.iCodeCaption == COUPON_CODE_CAPTION_ID) continue;

                        if (m_CUI.GetUI("element_costume_select(Clone)" + iIndex) == null)
                        {
                            objItem = (GameObject)GameObject.Instantiate(objPrefeb);

                            m_CUI.AddDynamicUI(objItem.transform, m_CUI.SbString("select_costume_grid", strIndex), iIndex.ToString());
                        }

                        m_CUI.EditUILabelText(m_CUI.SbString("txt_costume_name", iIndex), sItemInfo.iCodeName);

                        // Ownership is checked with the shop entry's iBonus and iIndex. The OK
                        // button test below uses the same pair.
                        if (pUser.CheckHaveSkin(sShopInfo.iBonus, sShopInfo.iIndex) == true)
                        {
                            m_CUI.SetColor(m_CUI.SbString("element_costume_select(Clone)", iIndex), Color.gray, true);
                        }
                        else
                        {
                            m_CUI.RevertOriginalColor(m_CUI.SbString("element_costume_select(Clone)", iIndex), true);
                        }

                        var sCharInfo = charControl.GetCharacterInfo(sItemInfo.iCharacterIndex);

                        // Gender2 decides whether this skin uses the character's second gender.
                        // Gender 0 and male use "skin_no_m", and any other value uses "skin_no_w".
                        var eGender = sCharInfo.eGender;
                        if (stCharacterInfo.Gender2(sCharInfo.eCharacter, sItemInfo.iSkinIndex) == true)
                            eGender = sCharInfo.eGender2;

                        if ((int)eGender == 0 ||
                            eGender == stCharacterInfo.e_Gender.male)
                        {
                            m_CUI.EditUISprite(m_CUI.SbString("image_costume", iIndex), "skin_no_m");
                        }
                        else
                        {
                            m_CUI.EditUISprite(m_CUI.SbString("image_costume", iIndex), "skin_no_w");
                        }
                    }
                    break;
            }

            m_CUI.ActiveUI(m_CUI.SbString("select_costume", iIndex), (m_iSelectSkin == eItemType));

            m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_costume", iIndex), this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_costume", iIndex), "select_skin", UIButtonMessage.Trigger.OnClick);

            m_CUI.SetUIData(m_CUI.SbString("btt_costume", iIndex), eItemType, UIButtonMessage.Trigger.OnClick);

            iIndex++;
        }

        var sSkinInfo = itemControl.GetSkinInfo(m_iSelectSkin);
        stShopPrice sShopPriceSelected = null;

        sShopPriceSelected = shopControl.GetShopCash(sSkinInfo.iSkinIndex);


        // OK is shown for the ruby row, or for a skin whose shop entry resolves and which the user
        // does not own. It carries m_iSelectSkin for EH_btn_UseSkin.
        m_CUI.ActiveUI(
            m_CUI.SbString("Btt_costume_ok", strIndex),
            (m_iSelectSkin == ITEMINDEX_RUBY || (sSkinInfo != null && sShopPriceSelected != null && pUser.CheckHaveSkin(sShopPriceSelected.iBonus, sShopPriceSelected.iIndex) == false)));

        m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_costume_ok", strIndex), this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_costume_ok", strIndex), "EH_btn_UseSkin", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData(m_CUI.SbString("Btt_costume_ok", strIndex), m_iSelectSkin, UIButtonMessage.Trigger.OnClick);

        m_CUI.ActiveUI(
            m_CUI.SbString("skin_cash_image", strIndex),
            (m_iSelectSkin == ITEMINDEX_RUBY));

        var objectContIcon = m_CUI.GetUI(m_CUI.SbString("skin_char_pos_1", strIndex));

        if (objectContIcon != null)
        {
            NGUITools.DestroyChildren(objectContIcon.transform);
        }

        switch (itemControl.GetItemType(m_iSelectSkin))
        {
            case CItem.e_Type.etc:
                {
                    var sItemInfo = itemControl.GetEtcInfo(m_iSelectSkin);

                    m_CUI.EditUILabelText(
                        m_CUI.SbString("txt_item_name", strIndex),
                        m_CUI.SbString(langControl.GetText(sItemInfo.iCodeName), " x2,000"));
                }
                break;
            case CItem.e_Type.skin:
                {
                    var sItemInfo = itemControl.GetSkinInfo(m_iSelectSkin);

                    m_CUI.EditUILabelText(
                        m_CUI.SbString("txt_item_name", strIndex),
                        sItemInfo.iCodeName);

                    var sSkin = charControl.GetSkinInfo(sItemInfo.iCharacterIndex, sItemInfo.iSkinIndex);

                    if (m_CUI.GetUI(m_CUI.SbString("skin_char_pos_1", strIndex)) != null)
                    {
                        StartCoroutine(m_CUI.LoadCharacter(0f, m_CUI.SbString("skin_char_pos_1", strIndex), sSkin.iCharacterIndex, sSkin.strModel));
                    }
                }
                break;
        }

        m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_costume_panel", strIndex), 0f));
        m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_costume_grid", strIndex), true);
    }

    /// <summary>
    /// Costume row click handler. It ignores the current selection and otherwise rebuilds the
    /// picker. EH_btn_costume also calls it directly with row 0's button.
    /// </summary>
    void select_skin(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        var iSelectSkin = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        if (m_iSelectSkin == iSelectSkin) return;

        m_iSelectSkin = iSelectSkin;

        InitScrollCostume();
    }

    /// <summary>
    /// Confirms the costume picker. Ruby sends a mail of COSTUME_CHANGE_RUBY_COUNT that expires in
    /// 10 days and shows a notice. A skin is added and revealed through the daily gacha effect.
    /// Either way the selector mail is then claimed and the popup closed.
    /// </summary>
    void EH_btn_UseSkin(object data)
    {
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null) return;

        var iSelectSkin = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
        var iCount = 1;
        var iCodeInfo = 0;
        var bPossibleHas = false;
        var itemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        switch (itemControl.GetItemType(iSelectSkin))
        {
            case CItem.e_Type.etc:
                {
                    var sItemInfo = itemControl.GetEtcInfo(iSelectSkin);
                    iCount = COSTUME_CHANGE_RUBY_COUNT;
                    iCodeInfo = sItemInfo.iCodeName;
                    bPossibleHas = true;
                }
                break;
            case CItem.e_Type.skin:
                {
                    var sItemInfo = itemControl.GetSkinInfo(iSelectSkin);
                    iCodeInfo = sItemInfo.iCodeName;
                    bPossibleHas = false;
                }
                break;
        }

        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        if (bPossibleHas == true)
        {
            var dtDate = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

            pUserInfo.SendMail(0, string.Empty, iSelectSkin, iCount, dtDate.AddDays(10));

            var langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
            var systemMessageControl = (CSystemMessageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
            systemMessageControl.Add(E_SYS_MESSAGE.centerItem, 2f, m_CUI.SbString(langControl.GetText(iCodeInfo), "\n", langControl.GetText(20001628), "\n", langControl.GetText(20001629)));
        }
        else
        {
            // Pending gacha reveals are cleared before this skin's reveal starts.
            pUserInfo.AddItem(iSelectSkin, iCount);

            m_CUI.ClearGachaInvoke();
            m_CUI.StartCoroutine(m_CUI.DailyGachaInvoke(0f, iSelectSkin, iCount));
        }

        {
            receive_Item(m_sSelectMailInfo);

            var soundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
            soundControl.Play("fx_ui_button3");

            CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);
        }

        var strIndex = "_costume_select";

        m_CUI.RemovePopupUI("popup_costume_select_panel(Clone)" + strIndex, true);
    }

    /// <summary>
    /// True for selector mail indexes and day packs, which are left out of both the receive-all
    /// button check and EH_btn_receive_all. EH_btn_receive_item has no picker for
    /// MAIL_ITEMINDEX_WayaSkin or MAIL_ITEMINDEX_SopoSkin, so a single click sends those straight
    /// to receive_Item.
    /// </summary>
    bool IsNotReceiveAllItem(int iItemIndex)
    {
        bool bCheck = true;

        return (iItemIndex == MAIL_ITEMINDEX_COSTUME ||
                iItemIndex == MAIL_ITEMINDEX_COSTUME_1000 ||
                iItemIndex == MAIL_ITEMINDEX_CHARACTER_GRADE3 ||
                iItemIndex == MAIL_ITEMINDEX_CHARACTER_GRADE6 ||
                iItemIndex == MAIL_ITEMINDEX_CHARACTER ||
                iItemIndex == MAIL_ITEMINDEX_WayaSkin ||
                iItemIndex == MAIL_ITEMINDEX_SopoSkin ||
                CDefine.IsDayPack(iItemIndex) == bCheck
            );
    }
}

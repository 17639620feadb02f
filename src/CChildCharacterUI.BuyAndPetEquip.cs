/*
 * Builds the text and widget state for a character screen's pet and purchase views. TextAttribute
 * turns a skill index and its level data into localized attribute text. BuyAfterProcess keeps the
 * current character's unit visuals alive and shows a purchase-complete popup. UpdatePlayTime
 * refreshes the play-time and reset-countdown labels at most once per second. EH_btn_EquipPet
 * marks one pet as equipped, saves, and calls swap_pet, which redraws the whole pet view. swap_pet
 * reads and writes m_eSwapPet, m_ePrevSwapPet and m_bPrevHavePet, and compares them with the
 * previous call to decide whether open popups are closed and the skill panel is reopened.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ScottGarland;

public partial class CChildCharacterUI:CChildUI
{
    #region 스킬강화텍스트
    /// <summary>
    /// Returns string.Empty for any index without a case. Most cases build two lines: the attack
    /// delay followed by unit text 20000417, then a stat label with fAttackAddDamage and a "%"
    /// sign. Each number is rounded by ToHalfAdjust to the given number of decimals, converted to a
    /// string and passed through InsertComma.
    /// </summary>
    string TextAttribute(int iSkillIndex, stSkillLevel sSkillLevel)
    {
        // The language control is fetched again on each call, and every label below is looked up
        // through it by numeric text code.
        CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        string txt = string.Empty;
        switch (iSkillIndex)
        {
            // Several cases are identical apart from the second-line label code, so a new skill
            // index needs its own case with the right label and rounding digits.
            case 7:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(20000407), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 17:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(20000408), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 27:
                // Here the damage value is rounded to 0 decimals, where most neighbouring cases
                // use 1.
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(20000411), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
                    , "%");
                break;
            case 37:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 47:
                // Unlike the other delay-plus-damage cases, the second value comes from
                // fAttackInterval rather than fAttackAddDamage, but it still ends with "%".
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackInterval, 1).ToString())
                    , "%");
                break;
            case 57:
                // The damage value is followed by text 10011071 instead of "%"; case 187 builds
                // the same string.
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(20000409), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
                    , pLC.GetText(10011071));
                break;
            case 67:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 77:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10000010), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 87:
                // No delay line here: the first line is btAttackCount rounded to 0 decimals, and
                // the second line is damage rounded to 0 decimals. Case 137 has the same layout
                // with a different label.
                txt = m_CUI.SbString(pLC.GetText(20000412), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.btAttackCount, 0).ToString())
                    , "\n", pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString()), "%");
                break;
            case 97:
                // The first line shows fAttackDistance to 1 decimal instead of the delay; case 127
                // builds an identical string.
                txt = m_CUI.SbString(pLC.GetText(20000415), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDistance, 1).ToString())
                    , "\n", pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString()), "%");
                break;
            case 107:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(20000238), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 117:
                // A single line holding only the damage percentage; cases 177, 317 and 337 also
                // produce one line, with different labels or rounding.
                txt = m_CUI.SbString(pLC.GetText(20001236), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
                    , "%");
                break;
            case 127:
                txt = m_CUI.SbString(pLC.GetText(20000415), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDistance, 1).ToString())
                    , "\n", pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString()), "%");
                break;
            case 137:
                txt = m_CUI.SbString(pLC.GetText(20001237), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.btAttackCount, 0).ToString())
                    , "\n", pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString()), "%");
                break;
            case 147:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(20000238), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 157:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10000010), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 167:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(20000407), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 177:
                txt = m_CUI.SbString(pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
                    , "%");
                break;
            case 187:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(20000409), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
                    , pLC.GetText(10011071));
                break;
            case 197:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(20000411), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 0).ToString())
                    , "%");
                break;
            case 207:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(20000408), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 217:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10008523), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 277:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10000010), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 287:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10000008), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 297:
                // The second line gets a comma-separated extra part: text 10000084 with
                // fEffectScale to 1 decimal and "%".
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10000010), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%", ", ", pLC.GetText(10000084), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fEffectScale, 1).ToString()), "%");
                break;
            case 307:
                // The second line is a localized template whose "[value]" placeholder is replaced
                // with the rounded damage, so the unit and word order come from the template text.
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n"
                    , pLC.GetText(20001778).Replace("[value]", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())));
                break;
            case 317:
                txt = m_CUI.SbString(pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 327:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10000008), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 337:
                txt = m_CUI.SbString(pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
            case 347:
                txt = m_CUI.SbString(pLC.GetText(20000406), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackDelay, 1).ToString())
                    , pLC.GetText(20000417), "\n", pLC.GetText(10000006), " ", m_CUI.InsertComma(CDefine.ToHalfAdjust(sSkillLevel.fAttackAddDamage, 1).ToString())
                    , "%");
                break;
        }
        // Callers receive an empty string when the skill index matched no case.
        return txt;
    }
    #endregion //스킬강화텍스트
#region 구매
    /// <summary>
    /// iItemIndex is not read in this method.
    /// </summary>
    public void BuyAfterProcess(stShopPrice sShopPrice, int iItemIndex = 0)
    {
        // Each unit visual of the current character gets DontDestroyOnLoad, so those GameObjects
        // survive the next scene load.
        foreach (int iIndex in m_DicUnit[this.m_iCharacter].Keys)
        {
            DontDestroyOnLoad(m_DicUnit[this.m_iCharacter][iIndex].pVisual.pGameObject);
        }
        // The popup shows the purchase-complete text, a blank line, and the bought entry's name
        // from sShopPrice.iCodeName. Its OK button calls EH_btn_GoMain on m_CUI.
        CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        //구매완료
        CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(m_CUI.SbString(pLC.GetText(10006043), "\n\n", pLC.GetText(sShopPrice.iCodeName)), 0
                                                    , "EH_btn_GoMain", m_CUI);
    }
#endregion //구매
    void UpdatePetPlayTime(bool bForce = false)
    {
        if (m_fUpdatePetPlayTime >= Time.unscaledTime)
            return;
        if (bForce == false)
            return;
    }

    /// <summary>
    /// Unscaled time keeps the one-second throttle running while Time.timeScale is zero. bForce
    /// skips the throttle.
    /// </summary>
    void UpdatePlayTime(bool bForce = false)
    {
        //캐릭터 플레이 타임
        if (m_fUpdatePlayTime < Time.unscaledTime || bForce)
        {
            // The next refresh time is set before the null check below, so a missing character
            // also waits a full second before the next try.
            m_fUpdatePlayTime = Time.unscaledTime + 1f;
            CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
            CCharacter cCC = userInfo.GetCharacter(this.m_iCharacter);

            // With no character for m_iCharacter, no label is changed.
            if (cCC == null)
                return;
            // The cast applies to dPlayTime before the multiply, so fractional seconds are
            // dropped: 3725.8 becomes 3725 seconds of ticks.
            long lPlayTime = (long)cCC.dPlayTime * CDefine.s_lTicksPerSecond;
            TimeSpan pPlayTime = new TimeSpan(lPlayTime);

            // TimeSpan.Hours, Minutes and Seconds are components, not totals: Hours runs 0 to 23,
            // and whole days go to Days.
            string szStrHour = pPlayTime.Hours.ToString();
            // Pads one-digit values with a leading zero, so 5 becomes "05".
            if (szStrHour.Length == 1) { szStrHour = "0" + szStrHour; }
            string szStrMin = pPlayTime.Minutes.ToString();
            if (szStrMin.Length == 1) { szStrMin = "0" + szStrMin; }
            string szStrSec = pPlayTime.Seconds.ToString();
            if (szStrSec.Length == 1) { szStrSec = "0" + szStrSec; }

            // Picks the shortest form. 90061 s shows as "1d 01:01:01", 3725 s as "01:02:05", and
            // 125 s as "02:05".
            if (pPlayTime.Days != 0)
                m_CUI.EditUILabelText("txt_party_playtime_num", m_CUI.SbString(pPlayTime.Days , "d " , szStrHour , ":" , szStrMin , ":" , szStrSec));
            else if (pPlayTime.Hours != 0)
                m_CUI.EditUILabelText("txt_party_playtime_num", m_CUI.SbString(szStrHour , ":" , szStrMin , ":" , szStrSec));
            else
                m_CUI.EditUILabelText("txt_party_playtime_num", m_CUI.SbString(szStrMin , ":" , szStrSec));

            // The reset countdown is only refreshed while this button is active; swap_pet hides
            // it.
            if (m_CUI.GetActiveUI("Btt_mago_reset"))
            {
                System.DateTime dtRealServerTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
                // The time left until one day after dtMagoReset, measured against the server time
                // rather than the device clock. A zero or negative value means the day has passed.
                TimeSpan timeSp = userInfo.dtMagoReset.AddDays(1) - dtRealServerTime;

                // The countdown label is visible only while time is left.
                m_CUI.ActiveUI("label_mago_reset", (timeSp.TotalSeconds > 0), false);

                // The countdown uses the same padding and shortest-form rules as the play time
                // above.
                if (timeSp.TotalSeconds > 0)
                {
                    szStrHour = timeSp.Hours.ToString();
                    if (szStrHour.Length == 1) { szStrHour = "0" + szStrHour; }
                    szStrMin = timeSp.Minutes.ToString();
                    if (szStrMin.Length == 1) { szStrMin = "0" + szStrMin; }
                    szStrSec = timeSp.Seconds.ToString();
                    if (szStrSec.Length == 1) { szStrSec = "0" + szStrSec; }

                    if (timeSp.Days != 0)
                        m_CUI.EditUILabelText("label_mago_reset", m_CUI.SbString(timeSp.Days , "d " , szStrHour , ":" , szStrMin , ":" , szStrSec));
                    else if (timeSp.Hours != 0)
                        m_CUI.EditUILabelText("label_mago_reset", m_CUI.SbString(szStrHour , ":" , szStrMin , ":" , szStrSec));
                    else
                        m_CUI.EditUILabelText("label_mago_reset", m_CUI.SbString(szStrMin , ":" , szStrSec));

                    // While counting down, the button background is gray; once time is up, the
                    // original color is restored.
                    m_CUI.SetColor("Background_mago_reset", Color.gray, true);
                }
                else
                {
                    m_CUI.RevertOriginalColor("Background_mago_reset", true);
                }

                // Widgets in the reset popup share the base names with this suffix appended, so
                // the popup shows its own copy of the countdown.
                string postfix = "_mago_reset";
                // The name checked is "popup_mago_reset_panel(Clone)_mago_reset"; the popup labels
                // are only updated while that object is active.
                if (m_CUI.GetActiveUI(m_CUI.SbString("popup_mago_reset_panel(Clone)" + postfix)))
                {
                    m_CUI.ActiveUI(m_CUI.SbString("label_mago_reset" + postfix), (timeSp.TotalSeconds > 0), false);

                    if (timeSp.Days != 0)
                        m_CUI.EditUILabelText(m_CUI.SbString("label_mago_reset" + postfix), m_CUI.SbString(timeSp.Days , "d " , szStrHour , ":" , szStrMin , ":" , szStrSec));
                    else if (timeSp.Hours != 0)
                        m_CUI.EditUILabelText(m_CUI.SbString("label_mago_reset" + postfix), m_CUI.SbString(szStrHour , ":" , szStrMin , ":" , szStrSec));
                    else
                        m_CUI.EditUILabelText(m_CUI.SbString("label_mago_reset" + postfix), m_CUI.SbString(szStrMin , ":" , szStrSec));

                    // The popup OK button is enabled only if the character has a mago count above
                    // zero and the one-day wait has run out.
                    m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_ok" , postfix), (cCC.GetAllMago() > 0 && timeSp.TotalSeconds <= 0), false);
                }
            }
        }
    }
    /// <summary>
    /// data is the clicked button GameObject; the pet bound to it by swap_pet is looked up by the
    /// object's name.
    /// </summary>
    private void EH_btn_EquipPet(object data)
    {
        // Buttons without bound data are ignored, so the cast below never sees null.
        if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
            return;

        CPet pet = (CPet)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

        List<CPet> list = CSingleton<CClient>.Instance.pUser.pUserInfo.lstPet;
        // Every pet in the user's list is rewritten: those whose iPetIndex matches the clicked pet
        // get bEquip true and all others false, which unequips the previously equipped pet.
        for (int i = 0; i < list.Count; i++)
            list[i].bEquip = (pet.iPetIndex == list[i].iPetIndex);

        // The equip change is written to file before the view is rebuilt.
        CSingleton<CFileControl>.Instance.SaveFile();

        // Redraws the pet view so the equip button and checkmark reflect the new state.
        swap_pet();
    }

#region 필살
    /// <summary>
    /// Redraws the pet view for m_iPet in the current m_eDisplayUI mode. It shows the pet model,
    /// ownership, currency, level, stars and buy or equip buttons, then fills either the info panel
    /// or the skill panel.
    /// </summary>
    void swap_pet()
    {
        //이중체크를 막기 위해서 눈에 보일필요가 없어보이네.
        m_CUI.ActiveUI("checkmark_leader_set", false, false);

        // The mastery point widget is hidden and the pet point widget shown, because this view
        // shows pet currency.
        m_CUI.ActiveUI("Btt_Mastery_point_num_set", false, false);
        m_CUI.ActiveUI("Btt_Pet_point_num_set", true, false);

        // pi is the pet's static data from the pet control; pCP, fetched below, is the user's
        // owned copy and is null when the pet is not owned.
        CPetControl pPetControl = (CPetControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_PET_CONTROL);
        stPetInfo pi = pPetControl.GetPetInfo(m_iPet);

        CLanguageControl pLC = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        COptionControl pOC = (COptionControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_OPTION_CONTROL);

        // The checkbox shows the saved sort option. Clicking it sends e_SortChar.have to
        // EH_btn_CheckSortPet.
        m_CUI.SetUICheckbox("checkbox_have", pOC.bSortPetPower, false);
        m_CUI.ActiveUI("sort_set_have", true, false);
        m_CUI.ActiveUI("sort_set_power", false, false);

        //가진 순서#4
        m_CUI.EditUILabelText("Label_Info", pLC.GetText(32202126));
        m_CUI.EditUILabelText("txt_sort_have", pLC.GetText(10000055));
        m_CUI.EditButtonLinkScript("checkbox_have", this, UIButtonMessage.Trigger.OnClick);
        m_CUI.EditButtonLinkFunction("checkbox_have", "EH_btn_CheckSortPet", UIButtonMessage.Trigger.OnClick);
        m_CUI.SetUIData("checkbox_have", COptionControl.e_SortChar.have, UIButtonMessage.Trigger.OnClick);

        m_CUI.ActiveUI("Btt_skill_star_6", false, false);

        // Any running LoadPet coroutine is stopped first, so at most one string-started load is in
        // progress after this call.
        StopCoroutine("LoadPet");

        // The model is loaded only when m_DicPet has an entry for the pet with no visual yet.
        // Otherwise the layer-update flag is cleared.
        if (m_DicPet.ContainsKey(pi.iIndex) && m_DicPet[pi.iIndex].pVisual == null)
            StartCoroutine("LoadPet", 0f);
        else
            this.m_bPetLayerUpdate = false;

        CUserInfo userInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
    
        CPet pCP = userInfo.GetPet(m_iPet);

        // The previous mode is remembered before m_eSwapPet takes the current display mode. That
        // pair, with m_bPrevHavePet, tells later steps whether the view changed.
        m_ePrevSwapPet = m_eSwapPet;
        m_eSwapPet = m_eDisplayUI;

        // Open popups are closed only on a mode change, or when the previous redraw had no owned
        // pet. Re-equipping in the same mode keeps them open.
        if(m_ePrevSwapPet != m_eSwapPet || !m_bPrevHavePet)
        {
            Close_All_UI(); //모든팝업창 ui 닫기
        }


        // The equip button is shown only for an owned pet that is not already equipped.
        m_CUI.ActiveUI("pet_Equip_button_set", (pCP != null && pCP.bEquip == false), false);
        if (pCP != null)
        {
            m_CUI.ActiveUI("checkmark_pet_equip_set", pCP.bEquip);

            // The owned pet is bound to the equip button as click data; EH_btn_EquipPet reads it
            // back by button name.
            m_CUI.EditButtonLinkScript("btt_pet_equip_set", this, UIButtonMessage.Trigger.OnClick);
            m_CUI.EditButtonLinkFunction("btt_pet_equip_set", "EH_btn_EquipPet", UIButtonMessage.Trigger.OnClick);
            m_CUI.SetUIData("btt_pet_equip_set", pCP, UIButtonMessage.Trigger.OnClick);
        }

        // The not-owned text and buy button start visible only when the pet is not owned. The buy
        // button is hidden again below if no shop entry matches.
        m_CUI.ActiveUI("txt_have_no_hero", (pCP == null), false);
        m_CUI.ActiveUI("Btt_buy_hero", (pCP == null), false);
        m_CUI.ActiveUI("Btt_mago_reset", false, false); //마고탑 초기화 버튼

        // bIsHave records ownership for the rest of the class.
        bIsHave = (pCP != null);

        UpdatePetPlayTime(true);

        // Character-only widgets are hidden because they do not apply to pets.
        m_CUI.ActiveUI("character_uitype", false, false);
        m_CUI.ActiveUI("character_sex", false, false);
        m_CUI.ActiveUI("character_sex_back", false, false);
        m_CUI.ActiveUI("txt_hero_type", false, false);
        m_CUI.ActiveUI("leader_set_button", false, false);
        m_CUI.ActiveUI("Btt_char_ui_type", false, false);

        m_CUI.EditUILabelText("txt_character", pi.iNameCode);

        CPetControl.e_PetCostType echarcostType = pi.iBuytype;

        // The default amount comes from biReturn via ReturnToLong, and the default icon is
        // "cash02". The default case leaves txt_pet_point unchanged.
        long lHave = ReturnToLong(userInfo.biReturn.ToString());
        string szItemIconname = "cash02";
        // For guild medal, honor stone and marble costs, the amount is the user's item count,
        // shown with commas.
        switch (echarcostType)
        {
            case CPetControl.e_PetCostType.guildmedal:
                lHave = userInfo.GetItemCount((int)stShopPrice.e_Item.guildmedal);
                m_CUI.EditUILabelText("txt_pet_point", m_CUI.InsertComma(lHave.ToString()));
                szItemIconname = "decoration_small";
                break;
            case CPetControl.e_PetCostType.honorstone:
                lHave = userInfo.GetItemCount((int)stShopPrice.e_Item.honorstone);
                m_CUI.EditUILabelText("txt_pet_point", m_CUI.InsertComma(lHave.ToString()));
                szItemIconname = "material_image00";
                break;
            case CPetControl.e_PetCostType.magomarble:
                lHave = userInfo.GetItemCount((int)stShopPrice.e_Item.magomarble);
                m_CUI.EditUILabelText("txt_pet_point", m_CUI.InsertComma(lHave.ToString()));
                szItemIconname = "material_image300";
                break;
            // Tear and ruby costs share one icon and show the biReturn amount through
            // InsertAlphabet instead of InsertComma.
            case CPetControl.e_PetCostType.magotear:
            case CPetControl.e_PetCostType.ruby:
                szItemIconname = "material_image103";
                m_CUI.EditUILabelText("txt_pet_point", m_CUI.InsertAlphabet(lHave.ToString()));
                break;
            default:
                break;
        }
        // The icon is set in every case, including the default "cash02".
        m_CUI.EditUISprite("pet_point_image", szItemIconname);
        if (pCP != null)
        {
            m_CUI.EditUILabelText("txt_level", m_CUI.SbString("Lv.",m_CUI.InsertComma(pCP.iLevel.ToString())));

            // Stars are one per ten levels plus one, capped at 6: level 27 gives 3, while level 55
            // and level 70 both give 6.
            int iStar = (pCP.iLevel / 10) + 1;
            if (iStar > 6)
                iStar = 6;

            m_CUI.EditUILabelText("txt_stars_num", m_CUI.InsertComma(iStar.ToString()));

            // Both branches start InitScrollPetSlot, so the slot list is rebuilt whether or not
            // the pet is owned.
            StartCoroutine(InitScrollPetSlot());
        }
        else
        {
            m_CUI.ActiveUI("UI_character_buy", true, false);

            // pCP is null here, so this stores false; the same field is set again at the end of
            // the method.
            m_bPrevHavePet = (pCP != null);

            m_CUI.EditUILabelText("txt_level", m_CUI.SbString("Lv.0"));
            m_CUI.EditUILabelText("txt_stars_num", "1");

            StartCoroutine(InitScrollPetSlot());

            //구매LinkCheck

            m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_buy_hero"), this, UIButtonMessage.Trigger.OnClick);
            // Clicks on the buy button go to EH_btn_BuyPet, which receives the shop entry bound
            // below.
            m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_buy_hero"), "EH_btn_BuyPet", UIButtonMessage.Trigger.OnClick);

            CShopControl pCS = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
            // Pet shop entries are matched to the pet through iBonus, which holds the pet's
            // iIndex.
            List<stShopPrice> listShopPrice = pCS.GetShopPriceList(stShopPrice.e_EtcType.pet);
            bool bFound = false;

            for (int i = 0; i < listShopPrice.Count; i++)
            {
                // The first matching entry wins. Its cash price is shown on the button and the
                // entry is bound as click data.
                if (listShopPrice[i].iBonus == pi.iIndex)
                {
                    bFound = true;
                    m_CUI.SetUIData(m_CUI.SbString("Btt_buy_hero"), listShopPrice[i], UIButtonMessage.Trigger.OnClick);
                    m_CUI.EditUILabelText(m_CUI.SbString("ruby_Btt_buy_hero_num"), m_CUI.InsertComma(listShopPrice[i].iPriceCash.ToString()));
                    break;
                }
            }

            // With no matching shop entry, the buy button stays hidden.
            m_CUI.ActiveUI("Btt_buy_hero", bFound, false);
        }

        // The inventory new marks are hidden in this view.
        m_CUI.ActiveUI("new_mark_inven_rune", false);
        m_CUI.ActiveUI("new_mark_inven_material", false);
        m_CUI.ActiveUI("new_mark_inven_etc", false);

        // Only the info and skill modes fill a panel here; any other m_eDisplayUI value changes
        // nothing in this switch.
        switch (m_eDisplayUI)
        {
            // The info panel is filled by disp_petinfo from both the static data and the owned
            // copy, which may be null.
            case e_DisplayUI.characterinfo:
                m_CUI.ActiveUI("UI_pet_info", true, false); //펫정보창 열기 
                m_CUI.ActiveUI("label_char_Levelup", false, false);
                disp_petinfo(pi , pCP);
                CLanguageControl pLC2 = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
                break;
            case e_DisplayUI.skill:
                // UI_Skill is reopened only on a mode change, or when no pet was owned before;
                // this matches the rule that decides Close_All_UI above.
                if (m_ePrevSwapPet != m_eSwapPet || !m_bPrevHavePet )
                {
                    m_CUI.ActiveUI("UI_Skill", true, false);
                }

                // Covers each menu value from select_0 up to but not including select_7. Each
                // button is rewired to EH_btn_select_petskill_menu with its own enum value as
                // click data.
                for (e_SkillMenu ieSel = e_SkillMenu.select_0; ieSel < e_SkillMenu.select_7; ++ieSel)
                {
                    m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_skill_star_" , (byte)ieSel), this, UIButtonMessage.Trigger.OnClick);
                    m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_skill_star_" , (byte)ieSel), "EH_btn_select_petskill_menu", UIButtonMessage.Trigger.OnClick);
                    m_CUI.SetUIData(m_CUI.SbString("Btt_skill_star_" , (byte)ieSel), ieSel, UIButtonMessage.Trigger.OnClick);

                    // A star back keeps its color when its number is below the unlocked count
                    // (iLevel/10 + 1) and is grayed otherwise. At level 27, stars 0 to 2 stay
                    // colored. Unlike iStar, this count is not capped at 6.
                    if (pCP != null && (byte)ieSel < (byte)Mathf.FloorToInt(pCP.iLevel / 10) + 1)
                        m_CUI.RevertOriginalColor(m_CUI.SbString("skill_star_back" , (byte)ieSel), true);
                    else
                        m_CUI.SetColor(m_CUI.SbString("skill_star_back" , (byte)ieSel), Color.gray, true);

                    // Only the star matching the global eSkillMenu shows its selection line.
                    m_CUI.ActiveUI(m_CUI.SbString("skill_star_select_line" , (byte)ieSel), (ieSel == CSingleton<CGlobalUI>.Instance.eSkillMenu));
                }
                disp_petskill();

                break;
        }
        
        // Ownership is stored for the next call, where it decides closing popups and reopening the
        // skill panel.
        m_bPrevHavePet = (pCP != null);

        // The account is saved after each redraw.
        CSingleton<CFileControl>.Instance.SaveAccount();
    }
#endregion //필살
}

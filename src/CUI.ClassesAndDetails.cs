/*
 * Holds the small data classes and enums that CUI's UI effects use, the press and release button
 * handlers that open and close tooltip popups, text builders for rune and relic options, and
 * coroutines that queue gacha rewards. Each press handler reads the payload attached to the
 * pressed button with GetUIData and looks for an open popup by its clone name plus a depth string.
 * If none is found, it loads and instantiates the prefab, then registers it through AddDynamicUI
 * and AddPopupUI. Some handlers also place the popup just above the button, clamped inside the
 * half-resolution bounds, and every handler then fills its labels. The matching release handler
 * removes the popup by its clone name. The gacha coroutines wait, append one entry to four
 * parallel lists, then call GachaEffectInvoke.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using ScottGarland;

/*
 * This class is for universal function
 */

public partial class CUI : MonoBehaviour
{
	#region UI_class

    /// <summary>
    /// Bundles a position, a scale and a colour that are captured together through the constructor.
    /// </summary>
    private class COriginalUIInfo
    {
        public Vector3 v3Position;
        public Vector3 v3Scale;
        public Color color;
 
        public COriginalUIInfo(Vector3 position, Vector3 scale, Color col)
        {
            v3Position = position;
            v3Scale = scale;
            color = col;
        }
    }

    /// <summary>
    /// Pairs the name of a UI element with the name of an animation, both set only through the
    /// constructor.
    /// </summary>
    private class CAnimationUI
    {
        public string strUIName;
        public string strAnimationName;

        public CAnimationUI(string strUI, string strAnimation)
        {
             strUIName = strUI;
             strAnimationName = strAnimation;
        }
    }

    /// <summary>
    /// Per-element state for a timed fade: the target component, its colour, a start and end time,
    /// the fade direction, and a flag for whether the fade has begun.
    /// </summary>
    private class CFadeUI
    {
        public Component pComponent;
        public Color color = new Color();
        public float fStartTime;
        public float fEndTime;
        public bool bFadeIn;
        public bool bStart;
    }

    /// <summary>
    /// Per-element state for a timed scale effect, with a mode byte, a scale difference and a
    /// stored scale that starts at zero.
    /// </summary>
    private class CImpactUI
    {
        public Component pComponent;
        public float fStartTime;
        public float fEndTime;
        public byte btImpactMode;
        public bool bStartWithActive;
        public bool bStart;
        public float fScaleDifference;

        public Vector3 v3Scale = Vector3.zero;
    }

    /// <summary>
    /// Per-element state for a timed move: a distance, a from/to flag, a direction chosen from
    /// E_MOVING_UI_POSITION (E_MID_CENTER by default), and the stored position and target, both
    /// zero at start.
    /// </summary>
    private class CMovingUI
    {
        public Component pComponent;
        public float fStartTime;
        public float fEndTime;
        public float fMovingDistance;
        public bool bIsMovingFrom;
        public bool bStartWithActive;
        public bool bStart;
        public E_MOVING_UI_POSITION eMovingDirection = E_MOVING_UI_POSITION.E_MID_CENTER;

        public Vector3 v3Position = Vector3.zero;
        public Vector3 v3Target = Vector3.zero;
    }

    /// <summary>
    /// Per-element state for a timed rotation, with a turn count and a clockwise flag for each of
    /// the X, Y and Z axes, plus a flip flag.
    /// </summary>
    private class CRotatingUI
    {
        public Component pComponent;
        public float fStartTime;
        public float fEndTime;
        public byte btRotatingCount_X;
        public byte btRotatingCount_Y;
        public byte btRotatingCount_Z;
        public bool bRotatingClockwise_X;
        public bool bRotatingClockwise_Y;
        public bool bRotatingClockwise_Z;
        public bool bFlip;
        public bool bStartWithActive;

        public Vector3 v3Rotation = Vector3.zero;
    }

    /// <summary>
    /// Per-element state for moving a sprite's fill amount from a start value to an end value over
    /// a time window.
    /// </summary>
    private class CUISpriteFillAmount
    {
        public Component pComponent;
        public float fStartTime;
        public float fEndTime;
        public float fStartValue;
        public float fEndValue;
    }

    /// <summary>
    /// Per-element state for counting a label's number from a start value to an end value, held
    /// both as doubles and as BigIntegers, with text added before and after the number.
    /// </summary>
    private class CEditUILabelTextNumber
    {
        public Component pComponent;
        public float fStartTime;
        public float fEndTime;
        public double dStartValue;
        public double dEndValue;
        public double dPointDigits;
        public string strAddHead = string.Empty;
        public string strAddTail = string.Empty;
        public BigInteger biStartValue = 0;
        public BigInteger biEndValue = 0;
    }

    /// <summary>
    /// Timed activation entry: a start time, a flag for whether it applies to children, and the
    /// active state to set.
    /// </summary>
    private class CActiveUI
    {
        public float fStartTime;
        public bool bChild;
        public bool bActive;
    }

    /// <summary>
    /// The first nine members form a 3x3 grid in row-major order, so a value is row*3+column:
    /// E_MID_RIGHT is 1*3+2 = 5 and E_BOT_LEFT is 2*3+0 = 6. E_TARGET follows at 9.
    /// </summary>
    public enum E_MOVING_UI_POSITION
    {
        E_TOP_LEFT = 0,
        E_TOP_CENTER,
        E_TOP_RIGHT,
        E_MID_LEFT,
        E_MID_CENTER,
        E_MID_RIGHT,
        E_BOT_LEFT,
        E_BOT_CENTER,
        E_BOT_RIGHT,
        E_TARGET,
    }

    /// <summary>
    /// Values run none = 0, review = 1, cancel = 2, ad = 3, INFORMATION = 4.
    /// </summary>
    public enum e_Review
    {
        none = 0,
        review,
        cancel,
        ad,
        // Where the review flow of a new screen begins.
        INFORMATION,
    }

    /// <summary>
    /// Records a popup's name, its child ID and a count. dicDepth starts as an empty map from
    /// string keys to int values.
    /// </summary>
    public class cPopupUI
    {
        public CChildUI.EChildID eChildID = CChildUI.EChildID.none;
        public string strName = string.Empty;
        public int iCount = 0;
        public Dictionary<string, int> dicDepth = new Dictionary<string, int>();

        public cPopupUI(string name, CChildUI.EChildID id, int _iCount)
        {
            strName = name;
            eChildID = id;
            iCount = _iCount;
        }
    }
    #endregion

    #region Magotears 정보 매마다

    /// <summary>
    /// Closes the stats popup by its clone name, because Unity's Instantiate gives clones the
    /// prefab name plus "(Clone)".
    /// </summary>
    public void EH_btn_ReleaseCharStats(object data)
    {
        RemovePopupUI("popup_stats_info(Clone)");
    }

    /// <summary>
    /// The button's OnPress payload must be a boxed int stage number. A payload of any other type
    /// makes the unboxing cast throw. GetUIData is called twice: once to reject a null payload,
    /// once to read the value.
    /// </summary>
    public void EH_btn_PressReserveMagoTears(object data)
    {
        string strDepth = "ItemDetail";

        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        int iStageNum = (int)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        // The lookup key is the clone name plus the depth string given to AddDynamicUI. A second
        // press while the popup is open skips creation and only rewrites the content label.
        if (GetUI("popup_mago_tears_info(Clone)" + strDepth) == null)
        {
            GameObject prefab = (GameObject)ResourceSwitcher.Load("Prefabs/UI/popup_mago_tears_info");
            GameObject Temp = (GameObject)Instantiate(prefab);
            AddDynamicUI(Temp.transform, "Anchor", strDepth);
            AddPopupUI(Temp.name, CChildUI.EChildID.none);
            // Moves the popup onto the button in world space first, then works in local space for
            // the offset and the clamp.
            Vector3 v3Position = GetGlobalPosition(((GameObject)data).name);
            SetGlobalPosition(Temp.name, v3Position);
            Vector2 v2Size = GetUIWidgetSize("damage_info_back" + strDepth);
            v3Position = GetLocalPosition(Temp.name, false);
            // Raises the popup by half its own height plus half the height of the button's child
            // label, so the two sit edge to edge. Example: popup height 200 and label height 40
            // give y += 100 + 20 = 120.
            v3Position.y += v2Size.y * 0.5f + ((UIWidget)((GameObject)data).transform.GetComponentInChildren(typeof(UILabel))).localSize.y * 0.5f;
            SetLocalPosition(Temp.name, v3Position, null);
            v3Position = GetLocalPosition(Temp.name, false);
            // Clamps the popup's edges inside ±v2ResolutionHalf. Example: half width 640, popup
            // width 400, x = 500 gives a right edge of 700 > 640, so x becomes 640 - 200 = 440.
            // The y check that follows works the same way.
            if (v3Position.x - v2Size.x * 0.5f < -CDefine.v2ResolutionHalf.x)
                v3Position.x = -CDefine.v2ResolutionHalf.x + v2Size.x * 0.5f;
            else if (v3Position.x + v2Size.x * 0.5f > CDefine.v2ResolutionHalf.x)
                v3Position.x = CDefine.v2ResolutionHalf.x - v2Size.x * 0.5f;
            if (v3Position.y - v2Size.y * 0.5f < -CDefine.v2ResolutionHalf.y)
                v3Position.y = -CDefine.v2ResolutionHalf.y + v2Size.y * 0.5f;
            else if (v3Position.y + v2Size.y * 0.5f > CDefine.v2ResolutionHalf.y)
                v3Position.y = CDefine.v2ResolutionHalf.y - v2Size.y * 0.5f;

            // Fixed offset applied after the clamp: 200 units left and 60 up in local space.
            v3Position.x -= 200f;
            v3Position.y += 60.0f;

            SetLocalPosition(Temp.name, v3Position, null);
        }

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);

        // The first line shows the stageReturnPoint formula evaluated for the stage number from
        // the payload, with the BigInteger passed to InsertAlphabet as a string.
        BigInteger biTears = pUnitControl.GetFormulaValue(e_FormulaType.stageReturnPoint, iStageNum);

        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        string strContents = pLanguageControl.GetText(30400001) + " : " + InsertAlphabet(biTears.ToString(), 0, false);

        // 마고 조각
        float fTearsUp = pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointIncrease);

        if (!string.IsNullOrEmpty(strContents))
            strContents += "\n";

        // The option stat is already a percentage and is shown without scaling, rounded to 2
        // decimals with ToHalfAdjust and grouped by InsertComma.
        strContents += "x " + pLanguageControl.GetText(10000004) + "+" + pLanguageControl.GetText(10008530) + "+" + pLanguageControl.GetText(20000196) + "+" + pLanguageControl.GetText(30501100) +
        " (" + InsertComma(CDefine.ToHalfAdjust(fTearsUp, 2).ToString()) + "%)";

        // 마고 눈물
        float fMagoTearsBonus = 0;

        int iMagoTears = pUserInfo.GetItemCount(410004); // 마고 눈물
        int iMagoTearsCheatingEventCount = pUserInfo.GetSkinCount();
        float fMagoTearsFromPet = pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);

        if (iMagoTears > 0 || iMagoTearsCheatingEventCount > 0 || fMagoTearsFromPet > 0)
        {
            // Reads the per-item value of item 410004 only when at least one bonus term is
            // positive; otherwise the bonus stays 0 and shows as "0%".
            stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(410004);

            // Bonus percent = item count × fEtcValue + skin count + pet option. Example: 3 items
            // with fEtcValue 10, 2 skins and a pet option of 5 give 30 + 2 + 5 = 37, shown as
            // "(37%)".
            fMagoTearsBonus = (iMagoTears * stEtcInfo.fEtcValue) + iMagoTearsCheatingEventCount + fMagoTearsFromPet;
        }

        if (!string.IsNullOrEmpty(strContents))
            strContents += "\n";

        strContents += "x " + pLanguageControl.GetText(30008007) + "+" + pLanguageControl.GetText(32202109) + "+" + pLanguageControl.GetText(30501053) +
        " (" + InsertComma(CDefine.ToHalfAdjust(fMagoTearsBonus, 2).ToString()) + "%)";

        // Boosts are fractions, so they are multiplied by 100 for display: a boost of 0.25 is
        // shown as "25%". Each boost line appears only when its boost is positive.
        float fTearsup = pUserInfo.GetBoost(stLiveItem.e_LiveType.tearsup);

        if (fTearsup > 0)
        {
            if (!string.IsNullOrEmpty(strContents))
                strContents += "\n";

            strContents += "x " + pLanguageControl.GetText(32100786) + " (" + InsertComma(CDefine.ToHalfAdjust(fTearsup * 100.0f, 2).ToString()) + "%)";
        }

        // 울트라 팩
        float fcometearsup = pUserInfo.GetBoost(stLiveItem.e_LiveType.ultra_pack);

        if (fcometearsup > 0)
        {
            if (!string.IsNullOrEmpty(strContents))
                strContents += "\n";

            strContents += "x " + pLanguageControl.GetText(32202081) + " (" + InsertComma(CDefine.ToHalfAdjust(fcometearsup * 100.0f, 2).ToString()) + "%)";
        }

        if (string.IsNullOrEmpty(strContents))
            strContents = pLanguageControl.GetText(30100038);

        EditUILabelText("txt_mago_tears_info_content" + strDepth, strContents);
    }

    public void EH_btn_ReleaseReserveMagoTears(object data)
    {
        RemovePopupUI("popup_mago_tears_info(Clone)");
    }

    /// <summary>
    /// Builds the same content as the reserve handler, but for the player's iNowMaxStage, so it
    /// needs no payload. It also leaves the new popup wherever AddDynamicUI puts it.
    /// </summary>
    public void EH_btn_PressMagoTears(object data)
    {
        string strDepth = "ItemDetail";

        if (GetUI("popup_mago_tears_info(Clone)" + strDepth) == null)
        {
            GameObject prefab = (GameObject)ResourceSwitcher.Load("Prefabs/UI/popup_mago_tears_info");
            GameObject Temp = (GameObject)Instantiate(prefab);
            AddDynamicUI(Temp.transform, "Anchor", strDepth);
            AddPopupUI(Temp.name, CChildUI.EChildID.none);
        }

        CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        CUnitControl pUnitControl = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);

        // iNowMaxStage stands in for the payload stage number used by the reserve handler.
        BigInteger biTears = pUnitControl.GetFormulaValue(e_FormulaType.stageReturnPoint, pUserInfo.iNowMaxStage);

        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        string strContents = pLanguageControl.GetText(30400001) + " : " + InsertAlphabet(biTears.ToString(), 0, false);

        // 마고 조각
        float fTearsUp = pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointIncrease);

        if (!string.IsNullOrEmpty(strContents))
            strContents += "\n";

        strContents += "x " + pLanguageControl.GetText(10000004) + "+" + pLanguageControl.GetText(10008530) + "+" + pLanguageControl.GetText(20000196) + "+" + pLanguageControl.GetText(30501100) +
        " (" + InsertComma(CDefine.ToHalfAdjust(fTearsUp, 2).ToString()) + "%)";

        // 마고 눈물
        float fMagoTearsBonus = 0;

        int iMagoTears = pUserInfo.GetItemCount(410004); // 마고 눈물
        int iMagoTearsCheatingEventCount = pUserInfo.GetSkinCount();
        float fMagoTearsFromPet = pUserInfo.GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);

        if (iMagoTears > 0 || iMagoTearsCheatingEventCount > 0 || fMagoTearsFromPet > 0)
        {
            stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(410004);

            fMagoTearsBonus = (iMagoTears * stEtcInfo.fEtcValue) + iMagoTearsCheatingEventCount + fMagoTearsFromPet;
        }

        if (!string.IsNullOrEmpty(strContents))
            strContents += "\n";

        strContents += "x " + pLanguageControl.GetText(30008007) + "+" + pLanguageControl.GetText(32202109) + "+" + pLanguageControl.GetText(30501053) +
        " (" + InsertComma(CDefine.ToHalfAdjust(fMagoTearsBonus, 2).ToString()) + "%)";

        float fTearsup = pUserInfo.GetBoost(stLiveItem.e_LiveType.tearsup);

        if (fTearsup > 0)
        {
            if (!string.IsNullOrEmpty(strContents))
                strContents += "\n";

            strContents += "x " + pLanguageControl.GetText(32100786) + " (" + InsertComma(CDefine.ToHalfAdjust(fTearsup * 100.0f, 2).ToString()) + "%)";
        }

        // 울트라 팩
        float fcometearsup = pUserInfo.GetBoost(stLiveItem.e_LiveType.ultra_pack);

        if (fcometearsup > 0)
        {
            if (!string.IsNullOrEmpty(strContents))
                strContents += "\n";

            strContents += "x " + pLanguageControl.GetText(32202081) + " (" + InsertComma(CDefine.ToHalfAdjust(fcometearsup * 100.0f, 2).ToString()) + "%)";
        }

        if (string.IsNullOrEmpty(strContents))
            strContents = pLanguageControl.GetText(30100038);

        EditUILabelText("txt_mago_tears_info_content" + strDepth, strContents);
    }

    /// <summary>
    /// Removes the same popup that both mago tears press handlers open.
    /// </summary>
    public void EH_btn_ReleaseMagoTears(object data)
    {
        RemovePopupUI("popup_mago_tears_info(Clone)");
    }

    #endregion

    #region 넉백 데미지 정보
    /// <summary>
    /// Cancels pending Invoke calls of CheckChallengeAutoPlay on this MonoBehaviour before any
    /// other check, so a press stops them even when the payload is missing.
    /// </summary>
    public void EH_btn_PressDamage(object data)
    {
        CancelInvoke("CheckChallengeAutoPlay");

        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
            return;

        // The payload is cast directly to cCoopRank, so a payload of another type throws here.
        cCoopRank pRoomData = (cCoopRank)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if (pRoomData == null)
            return;

        string strDepth = "ItemDetail";

        if (GetUI("popup_damage_info(Clone)" + strDepth) == null)
        {
            GameObject prefab = (GameObject)ResourceSwitcher.Load("Prefabs/UI/popup_damage_info");
            GameObject Temp = (GameObject)Instantiate(prefab);
            AddDynamicUI(Temp.transform, "Anchor", strDepth);
            AddPopupUI(Temp.name, CChildUI.EChildID.none);
            Vector3 v3Position = GetGlobalPosition(((GameObject)data).name);
            SetGlobalPosition(Temp.name, v3Position);
            Vector2 v2Size = GetUIWidgetSize("damage_info_back" + strDepth);
            v3Position = GetLocalPosition(Temp.name, false);
            v3Position.y += v2Size.y * 0.5f + ((UIWidget)((GameObject)data).transform.GetComponentInChildren(typeof(UILabel))).localSize.y * 0.5f;
            SetLocalPosition(Temp.name, v3Position, null);
            v3Position = GetLocalPosition(Temp.name, false);
            if (v3Position.x - v2Size.x * 0.5f < -CDefine.v2ResolutionHalf.x)
                v3Position.x = -CDefine.v2ResolutionHalf.x + v2Size.x * 0.5f;
            else if (v3Position.x + v2Size.x * 0.5f > CDefine.v2ResolutionHalf.x)
                v3Position.x = CDefine.v2ResolutionHalf.x - v2Size.x * 0.5f;
            if (v3Position.y - v2Size.y * 0.5f < -CDefine.v2ResolutionHalf.y)
                v3Position.y = -CDefine.v2ResolutionHalf.y + v2Size.y * 0.5f;
            else if (v3Position.y + v2Size.y * 0.5f > CDefine.v2ResolutionHalf.y)
                v3Position.y = CDefine.v2ResolutionHalf.y - v2Size.y * 0.5f;

            // Unlike the mago tears popup, this one also sets z to -2000, then shifts 100 left and
            // 40 down after the clamp.
            v3Position.z = -2000f;
            v3Position.x -= 100f;
            v3Position.y -= 40.0f;
            SetLocalPosition(Temp.name, v3Position, null);
        }

        // Zero damage shows a fixed text code. Any other value is divided by 100 with BigInteger
        // integer division, which truncates: 12345 becomes 123 before commas are added.
        if (pRoomData.biDamage == 0)
            EditUILabelText("txt_damage_info_content" + strDepth, 10000519);
        else
            EditUILabelText("txt_damage_info_content" + strDepth, InsertComma((pRoomData.biDamage / 100).ToString()));
    }

    public void EH_btn_ReleaseDamage(object data)
    {
        RemovePopupUI("popup_damage_info(Clone)");
    }
    #endregion

    #region Rune 정보 매마다
    /// <summary>
    /// Describes only the first entry of lstRuneOption, so the list must hold at least one option.
    /// A null item counts as level 0, which leaves just the base fValue. Option types not listed in
    /// the switch return an empty string.
    /// </summary>
    public string strRuneOption(CItem pItem, stRuneInfo sRuneInfo)
    {
        byte btLevel = 0;

        if (pItem != null)
            btLevel = pItem.btRuneLevel;

        CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

        switch (sRuneInfo.lstRuneOption[0].eType)
        {
            case CItem.e_OptionType.attackUp:
                // Value = level × fUpgradeState + base value. Example: level 3, fUpgradeState 1.5
                // and base 10 give 14.5. Flat stats are rounded to 0 decimals, and the two percent
                // stats to 2 decimals with "%" added.
                return pLanguageControl.GetText(10000006) + " +" + CDefine.ToHalfAdjust(btLevel * sRuneInfo.fUpgradeState + sRuneInfo.lstRuneOption[0].fValue, 0);
            case CItem.e_OptionType.criticalPercentIncrease:
                return pLanguageControl.GetText(10000010) + " +" + CDefine.ToHalfAdjust(btLevel * sRuneInfo.fUpgradeState + sRuneInfo.lstRuneOption[0].fValue, 2) + "%";
            case CItem.e_OptionType.defenceUp:
                return pLanguageControl.GetText(10000007) + " +" + CDefine.ToHalfAdjust(btLevel * sRuneInfo.fUpgradeState + sRuneInfo.lstRuneOption[0].fValue, 0);
            case CItem.e_OptionType.hpUp:
                return pLanguageControl.GetText(10000005) + " +" + CDefine.ToHalfAdjust(btLevel * sRuneInfo.fUpgradeState + sRuneInfo.lstRuneOption[0].fValue, 0);
            case CItem.e_OptionType.avoidPercent:
                return pLanguageControl.GetText(20000238) + " +" + CDefine.ToHalfAdjust(btLevel * sRuneInfo.fUpgradeState + sRuneInfo.lstRuneOption[0].fValue, 2) + "%";
            default:
                return string.Empty;
        }
    }
#endregion

#region guildRelic 정보 매마다
    /// <summary>
    /// Fills the [value1] placeholder in the relic's stat text from the player's owned copy of the
    /// relic. An unowned relic counts as level 0.
    /// </summary>
    public string strGuildRelicOption(stGuildRelicInfo sGuildRelicInfo)
    {
        CLanguageControl pLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        CItem pItem = pUserInfo.GetItem(sGuildRelicInfo.iIndex);
        int iLevel = 0;

        if (pItem != null)
            iLevel = pItem.RelricLevelStats();

        string strStat = pLanguage.GetText(sGuildRelicInfo.iCodeStats);
        // For indices 900042 and 900046, the raw level is inserted with commas and the rest of the
        // text is kept.
        if ((sGuildRelicInfo.iIndex == 900042) || (sGuildRelicInfo.iIndex == 900046))
        {
            strStat = strStat.Replace("[value1]", InsertComma(iLevel.ToString()));
        }
        else
        {
            // Every other relic shows level × fOptionValue1 rounded to 2 decimals, and the text is
            // cut before the first "->". Example: level 5 and 1.5 give "7.5", and "Atk +[value1]%
            // -> next" becomes "Atk +7.5% " with its trailing space.
            strStat = strStat.Replace("[value1]", CDefine.ToHalfAdjust(iLevel * sGuildRelicInfo.fOptionValue1,2).ToString());
            if (strStat.Contains("->"))
                strStat = strStat.Substring(0, strStat.IndexOf("->"));
        }

        return strStat;
    }
 #endregion
 
#region relic 정보 매마다
    /// <summary>
    /// Same algorithm as strGuildRelicOption, applied to an stRelicInfo: the same two special
    /// indices, the same scaling and the same cut at "-&gt;".
    /// </summary>
    public string strRelricOption(stRelicInfo sRelicInfo)
    {
        CLanguageControl pLanguage = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        
        CItem pItem = pUserInfo.GetItem(sRelicInfo.iIndex);
        int iLevel = 0;

        if (pItem != null)
            iLevel = pItem.RelricLevelStats();

        string strStat = pLanguage.GetText(sRelicInfo.iCodeStats);

        if ((sRelicInfo.iIndex == 900042) || (sRelicInfo.iIndex == 900046))
        {
            strStat = strStat.Replace("[value1]", InsertComma(iLevel.ToString()));
        }
        else
        {
            strStat = strStat.Replace("[value1]", CDefine.ToHalfAdjust(iLevel * sRelicInfo.fOptionValue1,2).ToString());
            if (strStat.Contains("->"))
                strStat = strStat.Substring(0, strStat.IndexOf("->"));
        }

        return strStat;
    }
#endregion 

	#region 대화체 다음으로 진행

    /// <summary>
    /// Only sets bNextTalk on the CInput singleton and does nothing else.
    /// </summary>
    void EH_btn_next_talk()
    {
        CSingleton<CInput>.Instance.bNextTalk = true;
    }
	#endregion

	#region 마스터리

	/// <summary>
	/// The payload must be a boxed byte state. A value of 1 adds an extra text after each mastery
	/// name. The popup is created without any repositioning.
	/// </summary>
	void press_mastery_info(object data)
	{
		if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
			return;

		// 데이터 셋팅
		byte btState = (byte)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

		// 팝업셋팅
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		string strDepth = "_simple";

		if (GetUI("popup_mastery_info(Clone)" + strDepth) == null)
		{
			GameObject prefab = (GameObject)ResourceSwitcher.Load("Prefabs/UI/popup_mastery_info");
			GameObject Temp = (GameObject)Instantiate(prefab);
			AddDynamicUI(Temp.transform, "Anchor", strDepth);
			AddPopupUI(Temp.name, CChildUI.EChildID.none);
		}

		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		// Fills seven labels, numbered 1 to 7, colouring each by mastery level i and using text
		// code 20000291 + i - 1, so i = 1 uses 20000291 and i = 7 uses 20000297.
		for (byte i = 1; i < 8; ++i)
		{
			SetColor("txt_mastery_" + i + strDepth, pAdvanceControl.GetMasteryColor(i));
			if (btState == 1)
				EditUILabelText("txt_mastery_" + i + strDepth, pLanguageControl.GetText(20000291 + i - 1) + " " + pLanguageControl.GetText(20001794));
			else
				EditUILabelText("txt_mastery_" + i + strDepth, 20000291 + i - 1);
		}
	}

	void release_mastery_info(object data)
	{
        RemovePopupUI("popup_mastery_info(Clone)");
	}
	#endregion

    #region PVP 랭크 디테일 팝업

	/// <summary>
	/// The button can carry up to three payload slots. The handler returns only when all three are
	/// null, or when the room character is present but inactive.
	/// </summary>
	public void EH_btn_PressPvpRankDetail(object data)
	{
        if (GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null && GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null && GetUIData3(((GameObject)data).name, UIButtonMessage.Trigger.OnPress) == null)
			return;

        cPvpRank.cPvpChar pRankData = (cPvpRank.cPvpChar)GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        CCharacter pRoomData = (CCharacter)GetUIData2(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);
        cPVPChar pCharData = (cPVPChar)GetUIData3(((GameObject)data).name, UIButtonMessage.Trigger.OnPress);

        if ((pRankData == null && pRoomData == null && pCharData == null) || (pRoomData != null && pRoomData.sCharacterInfo.bActive == false))
            return;

        string strDepth = "masteryDetail";

        if (GetUI("popup_mastery_list_info(Clone)" + strDepth) == null)
        {
            GameObject prefab = (GameObject)ResourceSwitcher.Load("Prefabs/UI/popup_mastery_list_info");
            GameObject Temp = (GameObject)Instantiate(prefab);
            AddDynamicUI(Temp.transform, "Anchor", strDepth);
            AddPopupUI(Temp.name, CChildUI.EChildID.none);
            Vector3 v3Position = GetGlobalPosition(((GameObject)data).name);
            SetGlobalPosition(Temp.name, v3Position);
            Vector2 v2Size = GetUIWidgetSize("mastery_list_info_back" + strDepth);
            v3Position = GetLocalPosition(Temp.name, false);
            // Same placement and clamp as the other popups, but it offsets by the height of the
            // button's child UISprite instead of a UILabel.
            v3Position.y += v2Size.y * 0.5f + ((UIWidget)((GameObject)data).transform.GetComponentInChildren(typeof(UISprite))).localSize.y * 0.5f;
            SetLocalPosition(Temp.name, v3Position, null);
            v3Position = GetLocalPosition(Temp.name, false);
            if (v3Position.x - v2Size.x * 0.5f < -CDefine.v2ResolutionHalf.x)
                v3Position.x = -CDefine.v2ResolutionHalf.x + v2Size.x * 0.5f;
            else if (v3Position.x + v2Size.x * 0.5f > CDefine.v2ResolutionHalf.x)
                v3Position.x = CDefine.v2ResolutionHalf.x - v2Size.x * 0.5f;
            if (v3Position.y - v2Size.y * 0.5f < -CDefine.v2ResolutionHalf.y)
                v3Position.y = -CDefine.v2ResolutionHalf.y + v2Size.y * 0.5f;
            else if (v3Position.y + v2Size.y * 0.5f > CDefine.v2ResolutionHalf.y)
                v3Position.y = CDefine.v2ResolutionHalf.y - v2Size.y * 0.5f;

            v3Position.z = -2000f;
            SetLocalPosition(Temp.name, v3Position, null);
        }

        int iCharacter = 0;
        int iSkin = 0;
        byte btGrade = 1;
        byte btMastery = 1;
        byte btMasterRank = 0;

        // Takes the character fields from the first non-null source in this order: rank entry,
        // room character, PVP character. The defaults of grade 1, mastery 1 and rank 0 apply only
        // if none of them is set.
        if (pRankData != null)
        {
            iCharacter = pRankData.iCharacter;
            iSkin = pRankData.iSkin;
            btGrade = pRankData.btGrade;
            btMastery = pRankData.btMastery;
            btMasterRank = pRankData.btMasterRank;
        }
        else if (pRoomData != null)
        {
            iCharacter = pRoomData.iCharacterIndex;
            iSkin = pRoomData.iSkin;
            btGrade = pRoomData.btGrade;
            btMastery = pRoomData.btMastery;
            btMasterRank = pRoomData.btMasterRank;
        }
        else if (pCharData != null)
        {
            iCharacter = pCharData.iCharacterIndex;
            iSkin = pCharData.iSkinIndex;
            btGrade = pCharData.btGrade;
            btMastery = pCharData.btMastery;
            btMasterRank = pCharData.btMasterRank;
        }

        CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SKILL_CONTROL);
        CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CCharacterControl pCharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        stCharacterInfo stOriCharacterInfo = pCharacterControl.GetCharacterInfo(iCharacter);
        stSkin stSkinInfo = pCharacterControl.GetSkinInfo(iCharacter, iSkin);

        EditUISprite("mastery_list_info_char" + strDepth, stSkinInfo.strIcon);
        EditUILabelText("mastery_list_info_char_name" + strDepth, stSkinInfo.iNameCode);
        EditUILabelText("mastery_list_info_star_num" + strDepth, InsertComma(btGrade.ToString()));
        // 진급 강화 색상
        SetColor("mastery_list_info_mastery_line" + strDepth, pAdvanceControl.GetMasteryColor(btMastery));

        // Hides the rank label when the master rank is 0, but still colours it and sets its text
        // to "+0".
        ActiveUI("mastery_list_info_mastery_num" + strDepth, btMasterRank > 0);
        SetColor("mastery_list_info_mastery_num" + strDepth, pAdvanceControl.GetMasteryColor(btMastery));
        EditUILabelText("mastery_list_info_mastery_num" + strDepth, "+" + btMasterRank);

        // Looks up the mastery text by the pair of mastery level and master rank.
        stMastery sMasteryInfo = pSkillControl.GetMasteryInfo(btMastery, btMasterRank);

        SetColor("mastery_list_info_mastery_count" + strDepth, pAdvanceControl.GetMasteryColor(btMastery));
        EditUILabelText("mastery_list_info_mastery_count" + strDepth, sMasteryInfo.iCodeMastery);
	}

	public void EH_btn_ReleasePvpRankDetail(object data)
	{
        RemovePopupUI("popup_mastery_list_info(Clone)");
	}
    #endregion

	#region Daily 보상 Invoke

    /// <summary>
    /// Clears all four gacha lists together so that their entries stay aligned. m_lstGachaDelay
    /// grows only for positive delays, so it can hold fewer entries than the other three lists.
    /// </summary>
    public void ClearGachaInvoke()
    {
        m_lstGachaIndex.Clear();
        m_lstGachaCount.Clear();
        m_lstGachaType.Clear();
        m_lstGachaDelay.Clear();
    }

    /// <summary>
    /// Must be run with StartCoroutine. It waits fDelay seconds of scaled time, queues one reward,
    /// then calls GachaEffectInvoke. A delay of 0 or less adds no entry to m_lstGachaDelay.
    /// </summary>
    public IEnumerator DailyGachaInvoke(float fDelay, int iItemIndex, BigInteger iItemCount, int iType = 0, float fGachaDelay = 0)
    {
        yield return new WaitForSeconds(fDelay);

        m_lstGachaIndex.Add(iItemIndex);
        m_lstGachaCount.Add(iItemCount);
        m_lstGachaType.Add(iType);

        if (fGachaDelay > 0)
        {
            m_lstGachaDelay.Add(fGachaDelay);
        }

        GachaEffectInvoke();
    }

    /// <summary>
    /// Queues a daily-login reward the same way as DailyGachaInvoke, then plays the "fx_Get_item"
    /// sound and registers this CUI as the main UI on CGlobalUI.
    /// </summary>
    public IEnumerator DailyEffect(float fDelay, stDailyLogin sDailyLogin, int iType, float fGachaDelay = 0)
    {
        yield return new WaitForSeconds(fDelay);

        m_lstGachaIndex.Add(sDailyLogin.iItemIndex);
        m_lstGachaCount.Add(sDailyLogin.iItemCount);
        m_lstGachaType.Add(iType);

        if (fGachaDelay > 0)
        {
            m_lstGachaDelay.Add(fGachaDelay);
        }

        GachaEffectInvoke();

		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SOUND_CONTROL);
		pSoundControl.Play("fx_Get_item");

        CSingleton<CGlobalUI>.Instance.SetMainUI(this);
    }

    #endregion
}

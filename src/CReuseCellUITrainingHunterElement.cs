/// <summary>
/// Fills one slot of the training hunter list from a cTrainingHunter record and wires its buttons.
/// The slot's data index is compared with the user's btMaxTrainingHunter to choose between the
/// open-slot widgets and the add button. Within an open slot, a null record shows the "in" button,
/// and a filled record shows the hunter's icon, grade, mastery, gold and remaining time. Widget
/// names are built from the prefab name plus GetIndex(), while the data index goes into the
/// buttons, so CChildTrainingUI's handlers know which slot was pressed.
/// </summary>
public class CReuseCellUITrainingHunterElement : UIReuseScrollViewCell
{
    // CTor
    public CReuseCellUITrainingHunterElement() : base()
    {
    }



    // Method
    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData Celldata = CellData as CReuseCellData;

        if (Celldata == null)
            return;

        m_CellData = Celldata;
        // The data position in the list, not GetIndex(). The widget suffix and the slot number are
        // kept apart because reused cells may show any slot.
        int iIndex = (int) Celldata.Index;
        cTrainingHunter stData = (cTrainingHunter) Celldata.data;

        CAdvanceControl pAdvanceControl = (CAdvanceControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CUI pUI = pAdvanceControl.pUI;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        // These two calls use opposite conditions, so exactly one of the slot body and the add
        // button is active. Example: with btMaxTrainingHunter 3, slots 0 to 2 show the body and
        // slot 3 shows the add button.
        pUI.ActiveUI(pUI.SbString(new object[] { "set_training_hunter_slot", GetIndex() }), iIndex < pUserInfo.btMaxTrainingHunter, false);
        pUI.ActiveUI(pUI.SbString(new object[] { "btt_training_hunter_slot_add", GetIndex() }), iIndex >= pUserInfo.btMaxTrainingHunter, false);

        // Locked slots skip the content update, so their hidden widgets keep whatever an earlier
        // record left in them.
        if (iIndex < pUserInfo.btMaxTrainingHunter)
        {
            // A null record means an open but empty slot. Only the "in" button is shown, and the
            // gold, hunter and "out" widgets are hidden.
            pUI.ActiveUI(pUI.SbString(new object[] { "traning_hunter_gold_set", GetIndex() }), stData != null, false);
            pUI.ActiveUI(pUI.SbString(new object[] { "training_hunter_slot_set", GetIndex() }), stData != null, false);
            pUI.ActiveUI(pUI.SbString(new object[] { "btt_training_hunter_slot_in", GetIndex() }), stData == null, false);
            pUI.ActiveUI(pUI.SbString(new object[] { "btt_training_hunter_slot_out", GetIndex() }), stData != null, false);

            if (stData != null)
            {
                // Looks up the trained hunter by its character index to get the icon, grade and
                // mastery values.
                CCharacter pCharacter = pUserInfo.GetCharacter(stData.iCharacterIndex, 0);

                pUI.EditUISprite(pUI.SbString(new object[] { "ui_training_hunter_icon", GetIndex() }), pCharacter.sSkin.strIcon);
                pUI.EditUILabelText(pUI.SbString(new object[] { "ui_training_star_num", GetIndex() }), pUI.InsertComma(pCharacter.btGrade.ToString()));
                pUI.SetColor(pUI.SbString(new object[] { "ui_training_icon_mastery", GetIndex() }), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
                // The master rank label is shown only when btMasterRank is above 0. Its colour and
                // "+N" text are still written either way.
                pUI.ActiveUI(pUI.SbString(new object[] { "ui_training_mastery_num", GetIndex() }), pCharacter.btMasterRank > 0, false);
                pUI.SetColor(pUI.SbString(new object[] {"ui_training_mastery_num", GetIndex()}), pAdvanceControl.GetMasteryColor(pCharacter.btMastery));
                pUI.EditUILabelText(pUI.SbString(new object[] {"ui_training_mastery_num", GetIndex()}), pUI.SbString(new object[] { "+", pCharacter.btMasterRank }));
                pUI.EditUILabelText(pUI.SbString(new object[] {"txt_training_hunter_slot_gold", GetIndex()}), pUI.InsertAlphabet(stData.biGetGold.ToString(), 0, false));

                // Without training info, the time label and fill bar are not written and keep
                // their earlier values.
                if (stData.pTrainingInfo != null)
                {
                    // The training record's fTime minus the hunter's fTime is the value shown as
                    // minutes and seconds.
                    float fTime = stData.pTrainingInfo.fTime - stData.fTime;
                    string strMin = CDefine.FloorPoint(fTime / 60f, 0f).ToString();
                    string strSec = CDefine.FloorPoint(fTime % 60f, 0f).ToString();

                    // Pads single-digit seconds. Example: 125 gives 125 % 60 = 5, shown as "05"
                    // after the minutes.
                    if (strSec.Length == 1)
                        strSec = "0" + strSec;

                    pUI.EditUILabelText(pUI.SbString(new object[] {"txt_training_hunter_slot_time", GetIndex()}), pUI.SbString(new object[] {strMin, ":", strSec}));
                    // The fill amount comes from CalPercent over the training's fTime and the
                    // hunter's fTime.
                    pUI.EditUISpriteFillAmount(pUI.SbString(new object[] {"image_training_hunter_fill", GetIndex()}), CDefine.CalPercent(stData.pTrainingInfo.fTime, stData.fTime));
                }
            }
        }

        // The buttons are relinked on every update because a reused cell may now show a different
        // slot. The SetUIData lines pass iIndex to each handler.
        pUI.EditButtonLinkScript(pUI.SbString(new object[] { "btt_training_hunter_slot_add", GetIndex() }), CSingletonMono<CChildTrainingUI>.Instance, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction(pUI.SbString(new object[] { "btt_training_hunter_slot_add", GetIndex() }), "EH_btn_training_hunter_slot_add");
        pUI.SetUIData(pUI.SbString(new object[] { "btt_training_hunter_slot_add", GetIndex() }), iIndex);
        pUI.EditButtonLinkScript(pUI.SbString(new object[] { "btt_training_hunter_slot_in", GetIndex() }), CSingletonMono<CChildTrainingUI>.Instance, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction(pUI.SbString(new object[] { "btt_training_hunter_slot_in", GetIndex() }), "EH_btn_training_hunter_slot_in");
        pUI.SetUIData(pUI.SbString(new object[] {"btt_training_hunter_slot_in", GetIndex()}), iIndex);
        pUI.EditButtonLinkScript(pUI.SbString(new object[] {"btt_training_hunter_slot_out", GetIndex()}), CSingletonMono<CChildTrainingUI>.Instance, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction(pUI.SbString(new object[] { "btt_training_hunter_slot_out", GetIndex() }), "EH_btn_training_hunter_slot_out");
        pUI.SetUIData(pUI.SbString(new object[] {"btt_training_hunter_slot_out", GetIndex()}), iIndex);
    }
}

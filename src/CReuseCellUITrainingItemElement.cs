/// <summary>
/// Fills one row of the training item list with the item's icon, name and count from the etc-item
/// table. It also links the row's receive button to CChildTrainingUI's single-receive handler.
/// </summary>
public class CReuseCellUITrainingItemElement : UIReuseScrollViewCell
{
    // CTor
    public CReuseCellUITrainingItemElement() : base()
    {
    }



    // Method
    public override void UpdateData(IReuseCellData CellData)
    {
        CReuseCellData Celldata = CellData as CReuseCellData;

        if (Celldata == null)
            return;

        m_CellData = Celldata;
        cTrainingItem stData = (cTrainingItem) Celldata.data;

        // A null record stops after m_CellData is stored, so the row's widgets keep their previous
        // contents.
        if (stData == null)
            return;

        CItemControl pItemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
        CUI pUI = pItemControl.pUI;
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
        // The item index is resolved through the etc-item table only, and that lookup supplies the
        // icon and the name code.
        stEtcInfo stEtcInfo = pItemControl.GetEtcInfo(stData.iItemIndex);

        pUI.EditUISprite(pUI.SbString(new object[] {"image_training_item", GetIndex()}), stEtcInfo.strIcon);
        pUI.EditUILabelText(pUI.SbString(new object[] {"txt_training_item_name", GetIndex()}), stEtcInfo.iCodeName);
        pUI.EditUILabelText(pUI.SbString(new object[] {"txt_training_item_count", GetIndex()}), pUI.InsertAlphabet(stData.biItemCount.ToString(), 0, false));
        pUI.EditButtonLinkScript(pUI.SbString(new object[] {"btt_training_receive", GetIndex()}), CSingletonMono<CChildTrainingUI>.Instance, UIButtonMessage.Trigger.OnClick);
        pUI.EditButtonLinkFunction(pUI.SbString(new object[] { "btt_training_receive", GetIndex() }), "EH_btn_training_receive_one");
        // The whole cTrainingItem record is attached, so the handler receives the item itself
        // rather than a row number.
        pUI.SetUIData(pUI.SbString(new object[] {"btt_training_receive", GetIndex()}), stData);
    }
}

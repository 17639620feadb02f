/*
 * Fills one row of an equipment help list from the stGachaItem in the cell data. A row whose
 * iPercent is zero becomes a header with three fixed text ids; any other row shows the item
 * group's name, percentage, mileage, icon and grade colour, and wires its reward button. Every
 * widget name is suffixed with GetIndex() through SbString, so each reused cell edits only its own
 * widgets.
 */
using UnityEngine;

public class CReuseCellUIEquipHelpListElement : UIReuseScrollViewCell
{
	public override void UpdateData()
  {
    // Replays the stored m_CellData, so this works only after the overload below has stored data
    // once.
    this.UpdateData((IReuseCellData) this.m_CellData);
  }

  public override void UpdateData(IReuseCellData CellData)
  {
    // Input that is not a CReuseCellData is ignored and the cell keeps whatever it showed before.
    CReuseCellData creuseCellData = CellData as CReuseCellData;
    if (creuseCellData == null)
      return;
    // Stored so the parameterless UpdateData can redraw the same row later.
    this.m_CellData = creuseCellData;
    stGachaItem data = (stGachaItem) creuseCellData.data;
    CAdvanceControl advanceControl = (CAdvanceControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
    CItemControl itemControl = (CItemControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
    CUI pUi = ((CLanguageControl) CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL)).pUI;
    stGroupInfo groupInfo = itemControl.GetGroupInfo(data.iItemIndex);
    // Zero percent marks a header row: its header backgrounds are shown and the item backgrounds
    // and reward button are hidden.
    bool bTitle = (int) data.iPercent == 0;
    pUi.ActiveUI(pUi.SbString((object) "Background_equip_help_list_title_0", (object) this.GetIndex()), bTitle);
    pUi.ActiveUI(pUi.SbString((object) "Background_equip_help_list_title_1", (object) this.GetIndex()), bTitle);
    pUi.ActiveUI(pUi.SbString((object) "Background_equip_help_list_title_2", (object) this.GetIndex()), bTitle);
    pUi.ActiveUI(pUi.SbString((object) "Background_equip_help_list_0", (object) this.GetIndex()), !bTitle);
    pUi.ActiveUI(pUi.SbString((object) "Background_equip_help_list_1", (object) this.GetIndex()), !bTitle);
    pUi.ActiveUI(pUi.SbString((object) "Background_equip_help_list_2", (object) this.GetIndex()), !bTitle);
    pUi.ActiveUI(pUi.SbString((object) "btt_equip_help_reward", (object) this.GetIndex()), !bTitle);
    if (bTitle)
    {
      pUi.RevertOriginalColor(pUi.SbString((object) "label_equip_help_list_0", (object) this.GetIndex()));
      pUi.EditUILabelText(pUi.SbString((object) "label_equip_help_list_0", (object) this.GetIndex()), 32201440);
      pUi.EditUILabelText(pUi.SbString((object) "label_equip_help_list_1", (object) this.GetIndex()), 10000085);
      pUi.EditUILabelText(pUi.SbString((object) "label_equip_help_list_2", (object) this.GetIndex()), 32201443);
    }
    else
    {
      pUi.EditUILabelText(pUi.SbString((object) "label_equip_help_list_0", (object) this.GetIndex()), groupInfo.iCodeName);
      // iPercent is read as hundredths of a percent and truncated by integer division, e.g. 2550
      // gives "25%" and 99 gives "0%".
      pUi.EditUILabelText(pUi.SbString((object) "label_equip_help_list_1", (object) this.GetIndex()), pUi.SbString((object) ((int) data.iPercent / 100).ToString(), (object) "%"));
      pUi.EditUILabelText(pUi.SbString((object) "label_equip_help_list_2", (object) this.GetIndex()), data.iMileage.ToString());
      pUi.EditUISprite(pUi.SbString((object) "image_equip_help_reward", (object) this.GetIndex()), groupInfo.strIcon);
      // The grade colour comes from the advance control's mastery colour for the group's btGrade.
      Color gradeColor = advanceControl.GetMasteryColor(groupInfo.btGrade);
      pUi.SetColor(pUi.SbString((object) "rarity_equip_help_reward", (object) this.GetIndex()), gradeColor);
      // Press and release both go to handlers on pUi and carry groupInfo.iIndex, so the detail
      // view opens on press and closes on release for the same item.
      pUi.EditButtonLinkScript(pUi.SbString((object) "btt_equip_help_reward", (object) this.GetIndex()), (object) pUi, UIButtonMessage.Trigger.OnPress);
      pUi.EditButtonLinkFunction(pUi.SbString((object) "btt_equip_help_reward", (object) this.GetIndex()), "EH_btn_PressItemDetail", UIButtonMessage.Trigger.OnPress);
      pUi.SetUIData(pUi.SbString((object) "btt_equip_help_reward", (object) this.GetIndex()), (object) groupInfo.iIndex, UIButtonMessage.Trigger.OnPress);
      pUi.EditButtonLinkScript(pUi.SbString((object) "btt_equip_help_reward", (object) this.GetIndex()), (object) pUi, UIButtonMessage.Trigger.OnRelease);
      pUi.EditButtonLinkFunction(pUi.SbString((object) "btt_equip_help_reward", (object) this.GetIndex()), "EH_btn_ReleaseItemDetail", UIButtonMessage.Trigger.OnRelease);
      pUi.SetUIData(pUi.SbString((object) "btt_equip_help_reward", (object) this.GetIndex()), (object) groupInfo.iIndex, UIButtonMessage.Trigger.OnRelease);
    }
  }
}

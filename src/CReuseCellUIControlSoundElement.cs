/*
 * Fills one row of a sound editor list from a stControlSource, drawing with the CUI passed as
 * data2. The name button and the loop checkbox both call CChildSoundEditorUI, each carrying the
 * sound's name as data.
 */
using UnityEngine;


public class CReuseCellUIControlSoundElement : UIReuseScrollViewCell {
	public CReuseCellUIControlSoundElement()
	{
	}
	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData data = CellData as CReuseCellData;
		if (data == null)
			return;

		m_CellData = data;

		stControlSource cInfo = (stControlSource)data.data;
		CUI cUI = (CUI)data.data2;

		cUI.EditUILabelText(cUI.SbString("txt_control_sound_file", GetIndex()), cInfo.strName);
		cUI.EditButtonLinkScript(cUI.SbString("btt_control_sound_file", GetIndex()), CSingletonMono<CChildSoundEditorUI>.Instance, UIButtonMessage.Trigger.OnClick);
		cUI.EditButtonLinkFunction(cUI.SbString("btt_control_sound_file", GetIndex()), "EH_btn_control_sound_file", UIButtonMessage.Trigger.OnClick);
		cUI.SetUIData(cUI.SbString("btt_control_sound_file", GetIndex()), cInfo.strName);
		cUI.ActiveUI(cUI.SbString("background_control_sound_file_selected", GetIndex()), cInfo.bSelected);
		// Playing state and loop flag are read from the AudioSource at the moment of this call, so
		// the row shows them as of the last UpdateData.
		cUI.ActiveUI(cUI.SbString("control_sound_play_image", GetIndex()), cInfo.asSource.isPlaying);

		cUI.EditButtonLinkScript(cUI.SbString("checkbox_control_sound_loop", GetIndex()), CSingletonMono<CChildSoundEditorUI>.Instance, UIButtonMessage.Trigger.OnClick);
		cUI.EditButtonLinkFunction(cUI.SbString("checkbox_control_sound_loop", GetIndex()), "EH_btn_set_sound_loop", UIButtonMessage.Trigger.OnClick);
		cUI.SetUIData(cUI.SbString("checkbox_control_sound_loop", GetIndex()), cInfo.strName);
		cUI.SetUICheckbox(cUI.SbString("checkbox_control_sound_loop", GetIndex()), cInfo.asSource.loop);
	}
}

/*
 * Fills one row of a sound-file list from three values held in the cell data: the file name, the
 * UI object to draw with, and whether the row is selected. The button is linked to the
 * sound-editor UI singleton and carries the file name as its click data.
 */
using UnityEngine;

public class CReuseCellUISoundFileElement : UIReuseScrollViewCell
{
	public override void UpdateData( IReuseCellData CellData )
	{
		CReuseCellData tData = CellData as CReuseCellData;

		if ( null == tData )
			return;

		m_CellData = tData;
		string sFileName = (string)tData.data;

		// The UI object comes from the cell data instead of a control lookup, so the list's owner
		// decides which UI instance is edited.
		CUI pUi = (CUI)tData.data2;

		// The selected state is supplied by the caller and shown as given; this cell does not
		// compare file names.
		bool bCheck = (bool)tData.data3;
		
		pUi.EditUILabelText( pUi.SbString( "txt_select_sound_file" , GetIndex() ) , sFileName );

		pUi.EditButtonLinkScript( pUi.SbString( "btt_select_sound_file" , GetIndex() ) , CSingletonMono<CChildSoundEditorUI>.Instance , UIButtonMessage.Trigger.OnClick );
		pUi.EditButtonLinkFunction( pUi.SbString( "btt_select_sound_file" , GetIndex() ) , "EH_btn_select_sound_file" , UIButtonMessage.Trigger.OnClick );

		pUi.SetUIData( pUi.SbString( "btt_select_sound_file" , GetIndex() ) ,sFileName , UIButtonMessage.Trigger.OnClick );
		pUi.ActiveUI( pUi.SbString( "background_select_sound_file_selected" , GetIndex() ) , bCheck );

	}
}

/*
 * Fills one row of the new raid ranking from a cRankStatInfo in data and its zero-based position
 * in data2. It shows the emblem, rank number, nickname and damage, then one portrait per entry in
 * the character list.
 */
using UnityEngine;
using ScottGarland;


public class CReuseCellUINewRaidRankElement : UIReuseScrollViewCell
{
	public CReuseCellUINewRaidRankElement()
	{

	}

	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData cell = CellData as CReuseCellData;
		
		if(cell == null)
			return;
		
		m_CellData = cell;
		
		CLanguageControl langControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

		CItemControl ItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CCharacterControl Chacontrol = (CCharacterControl)CSingleton<CClient>.Instance.Control( CControl.EControlID.CI_CHARACTER_CONTROL );

		CUI uiClass = langControl.pUI;

		cRankStatInfo rank = (cRankStatInfo)cell.data;
		
		int rankIndex = (int)cell.data2;

		cEmblem emblem = ItemControl.GetEmblem(rank.iEmblem);

		uiClass.EditUISprite(uiClass.SbString("image_newraid_emblem", GetIndex()), emblem.strIcon);
		
		// data2 must hold an int, and position 0 shows rank "1".
		uiClass.EditUILabelText(uiClass.SbString("txt_newraid_rank", GetIndex()), (rankIndex + 1).ToString());
		uiClass.EditUILabelText(uiClass.SbString("txt_newraid_name", GetIndex()), rank.strNick);
		// Damage is formatted by InsertAlphabet with 2 as its second argument.
		uiClass.EditUILabelText(uiClass.SbString("txt_newraid_no", GetIndex()), uiClass.InsertAlphabet(rank.biDamage.ToString(), 2));

		// Only as many slots as the list has entries are updated. An entry of 99 shows the default
		// placeholder and hides the button, and any other value is a character index whose icon is
		// shown.
		for(int i = 0; i < rank.lstCharacter.Count; i ++)
		{
			bool isCharacter = rank.lstCharacter[i] != 99;

			uiClass.ActiveUI(uiClass.SbString("char_newraid_default", i.ToString(), GetIndex()), !isCharacter);
			uiClass.ActiveUI(uiClass.SbString("Btt_newraid_rank_element", i.ToString(), GetIndex()), isCharacter);


			if(isCharacter)
			{
				stCharacterInfo charInfo = Chacontrol.GetCharacterInfo(rank.lstCharacter[i]);

				uiClass.EditUISprite(uiClass.SbString("char_newraid_image", i.ToString(), GetIndex()), charInfo.strIcon);
			}
		}
	}
}

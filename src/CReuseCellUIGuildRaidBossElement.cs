/*
 * Fills one boss entry of a guild raid boss picker from the stMapInfo in the cell data. It sets
 * the boss name and image, a lock state, and a select button that calls EH_btn_SelectBoss on
 * CChildGuildRaidBossUI with the same stMapInfo. A boss is locked when iCondition names a
 * prerequisite stage that CheckStageClear reports as not cleared. Locked entries show a gray
 * image, a lock icon and the prerequisite stage's name and area.
 */
using UnityEngine;

public class CReuseCellUIGuildRaidBossElement : UIReuseScrollViewCell
{
	public override void UpdateData(IReuseCellData CellData)
	{
		CReuseCellData cReuseCellData = CellData as CReuseCellData;
		if (cReuseCellData == null)
		{
			return;
		}
		this.m_CellData = cReuseCellData;
		stMapInfo stMapInfo = (stMapInfo)cReuseCellData.data;
		CLanguageControl cLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CMapControl cMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		CUI pUI = cMapControl.pUI;
		pUI.EditUILabelText(pUI.SbString(new object[]
		{
			"label_boss_name",
			GetIndex()
		}), stMapInfo.iCodeName);
		for (int i = 0; i < stMapInfo.lstMonsterBoss.Count; i++)
		{
			pUI.EditUISprite(pUI.SbString(new object[]
			{
				"image_boss_cha",
				GetIndex()
			}), stMapInfo.lstMonsterBoss[i], null);
		}
		bool bUnlocked = true;
		// iCondition 0 means no prerequisite, so the boss counts as unlocked without asking the
		// map control.
		if (stMapInfo.iCondition != 0)
		{
			bUnlocked = cMapControl.CheckStageClear(stMapInfo.iCondition);
		}
		pUI.EditButtonLinkScript(pUI.SbString(new object[]
		{
			"Btt_select_boss",
			GetIndex()
		}), CSingletonMono<CChildGuildRaidBossUI>.Instance, UIButtonMessage.Trigger.OnClick);
		pUI.EditButtonLinkFunction(pUI.SbString(new object[]
		{
			"Btt_select_boss",
			GetIndex()
		}), "EH_btn_SelectBoss", UIButtonMessage.Trigger.OnClick);
		pUI.SetUIData(pUI.SbString(new object[]
		{
			"Btt_select_boss",
			GetIndex()
		}), stMapInfo, UIButtonMessage.Trigger.OnClick);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"txt_monster_clear",
			GetIndex()
		}), !bUnlocked, false);
		pUI.ActiveUI(pUI.SbString(new object[]
		{
			"image_boss_lock",
			GetIndex()
		}), !bUnlocked, false);
		// Both branches set the image color because the cell is reused. A cell grayed for a locked
		// boss must be restored when it later shows an unlocked one.
		if (bUnlocked)
		{
			pUI.RevertOriginalColor(pUI.SbString(new object[]
			{
				"image_boss_cha",
				GetIndex()
			}), false);
		}
		else
		{
			pUI.SetColor(pUI.SbString(new object[]
			{
				"image_boss_cha",
				GetIndex()
			}), Color.gray, false);
		}
		if (!bUnlocked)
		{
			stMapInfo mapInfo = cMapControl.GetMapInfo(stMapInfo.iCondition);
			// Builds "stage name (area)" from the prerequisite map's texts, then places it above a
			// fixed line of text in the clear label.
			string strStage = pUI.SbString(new object[]
			{
				cLanguageControl.GetText(mapInfo.iCodeName),
				" (",
				cLanguageControl.GetText(mapInfo.iCodeArea),
				")"
			});
			pUI.EditUILabelText(pUI.SbString(new object[]
			{
				"txt_monster_clear",
				GetIndex()
			}), pUI.SbString(new object[]
			{
				strStage,
				"\n",
				cLanguageControl.GetText(32100311)
			}));
		}
	}
}

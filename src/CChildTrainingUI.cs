/*
 * Runs the training panel, where open slots take hunters and the items they earn are collected.
 * Start opens the panel, and ResetDisplayAll fills the slot grid and the item sack grid through
 * FillGrid. An empty slot's button opens a hunter picker and stores the slot in m_iSelectSlot.
 * Picking a hero stores it in m_iSelectHunter, and the OK button writes the pair into the user
 * info. Every change to slots or items saves the file right away and then redraws the affected
 * grid.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Training (apprentice hunter) panel: one row per open slot, a hunter put in through the hunter
/// picker popup, and the sack of items the azit's UpdateTraining fills, received one by one.
/// </summary>
public class CChildTrainingUI : CChildUI
{
	/// <summary>
	/// Suffix on the training panel's UI names, keeping them apart from the picker's names, which
	/// use m_strSelect.
	/// </summary>
	private string	m_strIndex			= "_training";
	private string	m_strSelect			= "_training_select";
	private int		m_iSelectSlot		= -1;		// slot the picker fills
	private int		m_iSelectHunter		= -1;		// hero chosen in the picker
	/// <summary>
	/// Next unscaled time for a slot refresh; starting at 0 makes the first Update refresh at once.
	/// </summary>
	private float	m_fUpdateTime		= 0f;

	void Start()
	{
		// The panel is built only once; later Starts reuse the registered panel and only relink
		// its close button.
		if (m_CUI.GetUI(m_CUI.SbString("popup_training_panel(Clone)", m_strIndex)) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_training_panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", m_strIndex);
			m_CUI.AddPopupUI(go.name, EChildID.training);
		}

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", m_strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", m_strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		ResetDisplayAll();
	}

	void Update()
	{
		// The slot timers count down about once a second.
		if (m_fUpdateTime < Time.unscaledTime)
		{
			m_fUpdateTime = Time.unscaledTime + 1f;
			m_CUI.UIReuseGridUpdateAllCellData(m_CUI.SbString("select_training_hunter_grid", m_strIndex));
		}
	}

	/// <summary>Redraws the slots (one per open slot, null when empty) and the item sack.</summary>
	public void ResetDisplayAll()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// The list has exactly btMaxTrainingHunter entries, with null for an empty slot, so the
		// grid shows one row per open slot.
		List<object> lstSlot = new List<object>();
		for (int i = 0; i < pUserInfo.btMaxTrainingHunter; i++)
			lstSlot.Add(pUserInfo.GetTrainingHunterSlot(i));

		FillGrid("select_training_hunter_grid", "training_hunter_element(Clone)", lstSlot);
		ResetDisplayItem();
	}

	/// <summary>Redraws the item sack.</summary>
	public void ResetDisplayItem()
	{
		// A new list is built from the sack's entries, so the grid's data does not change when an
		// entry is later removed from the sack.
		FillGrid("select_training_item_grid", "training_item_element(Clone)", new List<object>(CSingleton<CClient>.Instance.pUser.pUserInfo.lstTrainingItem.ToArray()));
	}

	void FillGrid(string strGrid, string strElement, List<object> lstData)
	{
		string strUIGrid = m_CUI.SbString(strGrid, m_strIndex);
		// A panel without this grid just skips the fill.
		if (m_CUI.GetUI(strUIGrid) == null) return;

		// The cell count is read before the items are cleared.
		int iCellCount = m_CUI.GetUIReuseGridCellCount(strUIGrid);
		m_CUI.UIReuseGridClearItem(strUIGrid);

		for (int i = 0; i < lstData.Count; i++)
		{
			// Only the first iCellCount rows get a registered cell, once each. For example, with 5
			// cells and 8 entries, cells 0–4 are registered and all 8 entries are added for the
			// grid to cycle through.
			if (i < iCellCount && m_CUI.GetUI(m_CUI.SbString(strElement, i)) == null)
			{
				UIReuseScrollViewCell cell = m_CUI.UIReuseGridGetScrollViewCell(strUIGrid, i);
				m_CUI.AddDynamicUI(cell, strUIGrid, i.ToString());
				cell.SetIndex(i.ToString());
			}
			m_CUI.UIReuseGridAddItem(strUIGrid, new CReuseCellData(i, lstData[i]));
		}
	}

	/// <summary>An empty slot's put-in button: opens the hunter picker for that slot.</summary>
	void EH_btn_training_hunter_slot_in(GameObject data)
	{
		if (m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick) == null) return;

		// The button's data is the slot index set on it elsewhere; any earlier pick is dropped.
		m_iSelectSlot = (int)m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick);
		m_iSelectHunter = -1;

		if (m_CUI.GetUI("popup_hunter_select_panel(Clone)" + m_strSelect) == null)
		{
			GameObject go = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_hunter_select_panel"));
			m_CUI.AddDynamicUI(go.transform, "Anchor", m_strSelect);
			m_CUI.AddPopupUI(go.name, EChildID.none);
		}

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", m_strSelect), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", m_strSelect), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);
		// OK is linked to this panel rather than to m_CUI, so the choice comes back to
		// EH_btn_training_hunter_select_ok.
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_hunter_select_ok", m_strSelect), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_hunter_select_ok", m_strSelect), "EH_btn_training_hunter_select_ok", UIButtonMessage.Trigger.OnClick);

		InitScrollHunterSelect();
	}

	/// <summary>Lists the owned heroes that are not training (the azit never trains).</summary>
	void InitScrollHunterSelect()
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		GameObject objPrefab = (GameObject)ResourceSwitcher.Load("Prefabs/UI/element_hunter_select");

		// iIndex counts only the listed heroes, so element names run 0, 1, 2… even when heroes are
		// skipped, while the button data keeps the real character index.
		int iIndex = 0;
		for (int i = 0; i < pUserInfo.lstCharacter.Count; i++)
		{
			CCharacter pCharacter = pUserInfo.lstCharacter[i];
			if (pCharacter == null || pCharacter.sCharacterInfo.eCharacter == stCharacterInfo.e_Character.azit) continue;
			if (pUserInfo.GetTrainingHunterCharacter(pCharacter.iCharacterIndex) != null) continue;

			if (m_CUI.GetUI(m_CUI.SbString("element_hunter_select(Clone)", iIndex)) == null)
				m_CUI.AddDynamicUI(((GameObject)Instantiate(objPrefab)).transform, m_CUI.SbString("select_hunter_select_grid", m_strSelect), iIndex.ToString());

			m_CUI.EditUILabelText(m_CUI.SbString("txt_hunter_select_name", iIndex), pCharacter.sCharacterInfo.iCodeName);
			m_CUI.EditUISprite(m_CUI.SbString("image_hunter_select", iIndex), pCharacter.sSkin.strIcon);
			// Only the picked hero's highlight is on; no hero is highlighted at -1.
			m_CUI.ActiveUI(m_CUI.SbString("select_hunter_select", iIndex), m_iSelectHunter == pCharacter.iCharacterIndex);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("btt_hunter_select", iIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("btt_hunter_select", iIndex), "EH_btn_training_hunter_select", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("btt_hunter_select", iIndex), pCharacter.iCharacterIndex, UIButtonMessage.Trigger.OnClick);
			iIndex++;
		}

		// OK appears only after a hero has been picked.
		m_CUI.ActiveUI(m_CUI.SbString("Btt_hunter_select_ok", m_strSelect), m_iSelectHunter >= 0);
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_hunter_select_grid", m_strSelect), true);
	}

	void EH_btn_training_hunter_select(GameObject data)
	{
		if (m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick) == null) return;

		m_iSelectHunter = (int)m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick);
		// The whole list is redrawn so the highlight moves to the new pick.
		InitScrollHunterSelect();
	}

	/// <summary>Puts the chosen hero into the slot; its training starts from zero.</summary>
	void EH_btn_training_hunter_select_ok(GameObject data)
	{
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Nothing is added if no hero is picked, the slot is already filled, or the hero is
		// already training in another slot.
		if (m_iSelectHunter < 0 || pUserInfo.GetTrainingHunterSlot(m_iSelectSlot) != null || pUserInfo.GetTrainingHunterCharacter(m_iSelectHunter) != null) return;

		cTrainingHunter pTrainingHunter = new cTrainingHunter();
		pTrainingHunter.iSlot = m_iSelectSlot;
		pTrainingHunter.iCharacterIndex = m_iSelectHunter;
		pUserInfo.AddTrainingHunter(pTrainingHunter);
		// The save happens before the picker closes and the panel redraws.
		CSingleton<CFileControl>.Instance.SaveFile();

		m_CUI.RemovePopupUI("popup_hunter_select_panel(Clone)" + m_strSelect, true);
		ResetDisplayAll();
	}

	/// <summary>Takes the hero out of its slot; what it already earned stays in the sack.</summary>
	void EH_btn_training_hunter_slot_out(GameObject data)
	{
		if (m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick) == null) return;

		// The button's data is the slot index to clear.
		CSingleton<CClient>.Instance.pUser.pUserInfo.RemoveTrainingHunterSlot((int)m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick));
		CSingleton<CFileControl>.Instance.SaveFile();
		ResetDisplayAll();
	}

	/// <summary>Moves one sack entry into the wallet or inventory; a count that fails its check copy is not paid.</summary>
	void EH_btn_training_receive_one(GameObject data)
	{
		// The button's data is the sack entry itself; entries whose count fails SameItemCount are
		// left in the sack.
		cTrainingItem pTrainingItem = m_CUI.GetUIData(data.name, UIButtonMessage.Trigger.OnClick) as cTrainingItem;
		if (pTrainingItem == null || !pTrainingItem.SameItemCount()) return;

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// The item is granted first, then its entry is removed from the sack by item index.
		pUserInfo.AddItem(pTrainingItem.iItemIndex, pTrainingItem.biItemCount);
		pUserInfo.RemoveTrainingItem(pTrainingItem.iItemIndex);
		CSingleton<CFileControl>.Instance.SaveFile();
		CSingleton<CGlobalUI>.Instance.SetMainUI(m_CUI);   // the lobby's wallet labels
		// Only the sack grid is redrawn, since the slots are unchanged.
		ResetDisplayItem();
	}
}

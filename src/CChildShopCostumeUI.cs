/*
 * Runs the costume tab of the shop. It builds a grid of purchasable skins, shows a rotatable 3D
 * preview of the selected one, and sets up its buy button, message and sale-period label. Start
 * opens or reuses the shop popup and starts InitScroll, which gathers shop entries from active
 * characters, sorts them and lays them out six per row. The selected skin and the per-character
 * filter are kept on the CGlobalUI singleton (m_iSelectShopCostume, m_iSortSlotShopCostume), so
 * they survive rebuilds; cell and filter clicks change that state and rerun InitScroll or
 * ResetDisplay. Update turns drag, axis and arrow-key input into a decaying spin of the unit
 * passed to SetUnit.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class CChildShopCostumeUI : CChildUI
{
	/// <summary>
	/// Preview unit set through SetUnit; Update rotates it only while the unit, its visual and that
	/// visual's game object are all non-null.
	/// </summary>
	private CUnit m_pUnit;
	/// <summary>
	/// Only the x component is read, as the multiplier for every rotation input.
	/// </summary>
	private Vector2 speed = new Vector2(1.0f, 1.0f);

	/// <summary>
	/// Start position of the last press seen by Update; the raycast is repeated only when this
	/// changes, so each press is hit-tested once.
	/// </summary>
	private Vector2 m_v2DragCharacter = Vector2.zero;
	/// <summary>
	/// True while the current press began on an object whose name contains "costume_model_pos";
	/// only then does mouse movement spin the model.
	/// </summary>
	private bool m_bDragCharacter = false;
	/// <summary>
	/// Placeholder entry put first in the filter popup as the "show all" slot; Awake gives it
	/// iIndex -1, the same value m_iSortSlotShopCostume uses for no filter.
	/// </summary>
	stCharacterInfo m_sTempCharacterInfo = new stCharacterInfo();
	/// <summary>
	/// Scroll position applied whenever a character filter is active, instead of scrolling to the
	/// selected row.
	/// </summary>
	Vector3 m_v3PanelPos = new Vector3(5f, 2f, 0);

	/// <summary>
	/// Spin speed in degrees per frame, added to by input and divided by 1.2 every frame.
	/// </summary>
	private float x = 0;

	/// <summary>
	/// Largest number of cells any build has needed. It never shrinks, so a shorter rebuild still
	/// visits the old indices and hides their leftover cells.
	/// </summary>
	private int m_iMaxCount;

	/// <summary>
	/// Entries shown in the grid, refilled on every InitScroll; position in this list is the cell
	/// index.
	/// </summary>
	private List<stShopPrice> m_lstShopPrice = new List<stShopPrice>();

	public CChildShopCostumeUI()
	{

	}

	/// <summary>
	/// Runs the same visual-manager reset that ShowModel performs before each model load, so it
	/// also happens when this UI is destroyed.
	/// </summary>
	void OnDestroy()
	{

		CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
		pVisualManager.OffSetUseVisual();

	}

	/// <summary>
	/// Sets up the placeholder before Start and InitScrollSlot use it; InitScrollSlot treats iIndex
	/// -1 as the "all" slot and skips its skin checks.
	/// </summary>
	private void Awake()
	{

		m_sTempCharacterInfo.iIndex = -1;
		m_sTempCharacterInfo.iCodeName = 10000509;
	}

    

    private void Start()
	{
		// The shop set prefab is instantiated only when no clone exists; otherwise the existing
		// popup is re-tagged with this child ID.
		if (m_CUI.GetUI(CDefine.DEMONG_SHOP_SET + "(Clone)") == null)
		{
			GameObject obj =
				Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/" + CDefine.DEMONG_SHOP_SET)) as GameObject;
			m_CUI.AddDynamicUI(obj.transform, "Anchor", string.Empty);
			m_CUI.AddPopupUI(obj.name, EChildID.shopCostume);

			// Asks the manager to show its store content; the returned flag does not change what
			// follows.
			if (CSingletonMono<TapjoyManager>.newInstance.ShowContent(TapjoyManager.e_TapjoyMenu.Store) == false)
			{
			}

			// The shop banner is refreshed only on the branch that creates the popup.
			CShopControl _ShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
			_ShopControl.UpdateShopBanner(true);
		}
		else
		{
			m_CUI.SetPopupChildID(CDefine.DEMONG_SHOP_SET + "(Clone)", EChildID.shopCostume);
		}
        
		// Marks costume as the current shop tab and saves the account data before the common shop
		// UI is applied for that tab.
		CSingleton<CGlobalUI>.Instance.eShopTab = CGlobalUI.e_ShopTab.costume;
		CSingleton<CFileControl>.Instance.SaveAccount();

		CommonShopUI(CSingleton<CGlobalUI>.Instance.eShopTab);

		// 버튼들을 비활성화 시켰다가
		m_CUI.ActiveUI("Btt_costume_cash01", false);
		// Buy button, message and info panel start hidden; ShowModel turns on the ones that fit
		// the selected skin.
		m_CUI.ActiveUI("txt_costume_message", false);
		m_CUI.ActiveUI("costume_info", false);

		// The sort button opens the character filter popup through EH_btn_sort.
		m_CUI.EditButtonLinkScript("Btt_costume_sort", this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction("Btt_costume_sort", "EH_btn_sort", UIButtonMessage.Trigger.OnClick);
		// First build passes bInit true, so the preview is loaded and the list is scrolled to the
		// selected row.
		StartCoroutine(InitScroll(0, true));
	}

	public override bool Escape()
	{
		return false;
	}

	void Update()
	{
		// Press-and-drag rotation is checked only while CInput allows screen input; the axis and
		// arrow-key input below apply either way.
		if (CSingleton<CInput>.Instance.IsCanScreen())
		{
			Vector2 v2StartPos = CSingleton<CInput>.Instance.GetStartPosition();
			if (m_v2DragCharacter != v2StartPos)
			{
				RaycastHit hit;
				Physics.Raycast(UICamera.currentCamera.ScreenPointToRay(new Vector3(v2StartPos.x, v2StartPos.y)), out hit);
				// A press counts as a model drag only if the ray hit something whose name contains
				// "costume_model_pos", the anchor ShowModel loads the model into.
				m_bDragCharacter = (hit.transform != null) && (hit.transform.name.Contains("costume_model_pos"));
			}

			if (m_bDragCharacter)
			{
				x += Input.GetAxis("Mouse X") * speed.x;
			}

			m_v2DragCharacter = v2StartPos;
		}

		// Adds the "3rd axis" input axis.
		x += Input.GetAxis("3rd axis") * speed.x;

		if (Input.GetKey(KeyCode.RightArrow))
		{
			x += speed.x * 0.1f;
		}
		else if (Input.GetKey(KeyCode.LeftArrow))
		{
			x -= speed.x * 0.1f;
		}

		// Decay: with x at 0 and an input of 1, x becomes 0.83 this frame, then 0.69 and 0.58 on
		// later frames without input, so the spin eases out.
		x /= 1.2f;

		if (m_pUnit != null && m_pUnit.pVisual != null && m_pUnit.pVisual.pGameObject != null)
			m_pUnit.pVisual.pGameObject.transform.Rotate(Vector3.up * -x);
	}
    /// <summary>
    /// Comparison for List.Sort: orders entries by the iOrder of the character found through
    /// iBonus, and within the same order by iIndex ascending. Example: equal iOrder, a.iIndex 5,
    /// b.iIndex 3 gives 0 - (3 - 5) = 2, so a sorts after b; a one-step iOrder difference outweighs
    /// any iIndex difference under 100000.
    /// </summary>
    public static int SortByOrder(stShopPrice a, stShopPrice b)
		{
			CCharacterControl _CharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
			stCharacterInfo charA = _CharacterControl.GetCharacterInfo(a.iBonus);
			stCharacterInfo charB = _CharacterControl.GetCharacterInfo(b.iBonus);
			return charA.iOrder * 100000 - charB.iOrder * 100000 - (b.iIndex - a.iIndex);
		}
    /// <summary>
    /// Rebuilds with bInit true, so the model is shown again and the view scrolls to the selection;
    /// used after a purchase and after a filter change.
    /// </summary>
    public void ResetDisplay()
    {
		CommonShopUI(CSingleton<CGlobalUI>.Instance.eShopTab);
		StartCoroutine(InitScroll(0, true));
	}

    /// <summary>
    /// Coroutine that waits fDelay seconds, stops if the grid is missing, then rebuilds the cell
    /// list, the filter label, the cells, the model and the scroll position in that order.
    /// </summary>
    IEnumerator InitScroll(float fDelay,bool bInit = false)
    {
		yield return new WaitForSeconds(fDelay);

        if (m_CUI.GetUI("shop_costume_set_grid") == null)
        {
            yield break;
        }

        GameObject go = ResourceSwitcher.Load("Prefabs/demong_ui/demong_costume_element") as GameObject;
        GameObject newColume = null;
        CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
        CCharacterControl _CharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
        CAdvanceControl _AdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
        CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

        	// Cleared so each call rebuilds from the current character and shop data.
        	m_lstShopPrice.Clear();

        foreach (int iCharacterIndex in _CharacterControl.dicActiveCharacter.Keys)
		{
			stCharacterInfo sChraacterInfo = _CharacterControl.dicActiveCharacter[iCharacterIndex];
			if (!sChraacterInfo.bActive)
			{
				continue;
			}

			// When a filter is set (value above -1), only the character with that iIndex
			// contributes skins.
			if (CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume > -1)
			{
				if (CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume != sChraacterInfo.iIndex)
				{
					continue;
				}
			}

			foreach (int iSkinIndex in sChraacterInfo.dicSkin.Keys)
			{
				// Skins with iIndex 0 are skipped, positive ones need a nonzero iShopSkin, and any
				// skin reaching the lookup must have iShopSkin above 0.
				if (sChraacterInfo.dicSkin[iSkinIndex].iIndex == 0)
				{
					continue;
				}

				if (sChraacterInfo.dicSkin[iSkinIndex].iIndex > 0)
				{
					if (sChraacterInfo.dicSkin[iSkinIndex].iShopSkin == 0)
						continue;
				}

				if (sChraacterInfo.dicSkin[iSkinIndex].iShopSkin > 0)
				{
					stShopPrice shopItem = pShopControl.GetShopCash(sChraacterInfo.dicSkin[iSkinIndex].iShopSkin);

					// Entries missing from the cash shop or not marked active are left out.
					if (shopItem == null)
						continue;

					if (!shopItem.bActiveItem)
						continue;

					m_lstShopPrice.Add(shopItem);
				}
			}
		}

        m_lstShopPrice.Sort(SortByOrder);

		// -1 means no filter, so the label shows the placeholder's text code; otherwise it shows
		// the filtered character's code name.
		if (CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume == -1)
		{
			m_CUI.EditUILabelText("txt_item_sort_costume", m_sTempCharacterInfo.iCodeName);
		}
		else
		{
			stCharacterInfo sChraacterInfo = _CharacterControl.GetCharacterInfo(CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume);
			m_CUI.EditUILabelText("txt_item_sort_costume", sChraacterInfo.iCodeName);
		}

		if(m_iMaxCount < m_lstShopPrice.Count)
		{
			m_iMaxCount = m_lstShopPrice.Count;
		}

		// The model is reloaded on a full build or when nothing is selected yet; EH_btn_select
		// already calls ShowModel before its non-init rebuild.
		bool bShowModel = bInit || (CSingleton<CGlobalUI>.Instance.m_iSelectShopCostume == 0);
		int iTotalCount = 0;
		int iRecordCount = 0;
		int iColumCount = 0;
		int iSelectCharacterRecordIndex = 0;

        for (int i = 0; i < m_iMaxCount; i++)
        {
            string strIndex = i.ToString();
			stShopPrice shopItem = null;
			// Indices past the current list hide any cell left from a larger build and are not
			// counted, so rows are laid out only for real entries.
			if (i < m_lstShopPrice.Count)
			{
				shopItem = m_lstShopPrice[i];
			}
			else
			{
				if (m_CUI.GetUI(m_CUI.SbString("demong_costume_element(Clone)", strIndex)) != null)
				{
					m_CUI.ActiveUI(m_CUI.SbString("demong_costume_element(Clone)", strIndex), false);
				}
				continue;
			}



			// A new row starts every six entries: entry 0 goes to row 1, entry 6 to row 2, and
			// each cell is parented to "cha_slot" plus its column (0–5) and row. Rows are created
			// once and found by name on later builds.
			if (iTotalCount % 6 == 0)
			{
				iRecordCount++;
				iColumCount = 0;

				if (m_CUI.GetUI(m_CUI.SbString("demong_costume_cha_slot(Clone)", iRecordCount)) == null)
				{
					GameObject goRow = Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_costume_cha_slot")) as GameObject;
					m_CUI.AddDynamicUI(goRow.transform, "shop_costume_set_grid", iRecordCount.ToString());
				}
			}

			iTotalCount++;
			iColumCount++;
			int iskinIndex = shopItem.iIndex;
			// Cells are named by index, so later builds reactivate the existing cell instead of
			// instantiating a new one.
			if (m_CUI.GetUI(m_CUI.SbString("demong_costume_element(Clone)", strIndex)) == null)
			{
				newColume = Instantiate(go) as GameObject;
				m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("cha_slot", iColumCount - 1, iRecordCount), strIndex);
			}
			else
			{
				m_CUI.ActiveUI(m_CUI.SbString("demong_costume_element(Clone)", strIndex));
			}

			
			Component btt = m_CUI.GetUIButton(m_CUI.SbString("Btt_Character", strIndex));
			if (btt != null)
			{
				// Dragging on a cell scrolls the list only when unfiltered, matching the scroll
				// bar, which is shown only in that mode.
				UIDragScrollView btt_dc = (UIDragScrollView)btt.GetComponent(typeof(UIDragScrollView));
				if (btt_dc != null)
					btt_dc.enabled = CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume == -1;
			}

			// With no selection (0), the first entry in sorted order becomes the selected skin.
			if (CSingleton<CGlobalUI>.Instance.m_iSelectShopCostume == 0)
			{
				CSingleton<CGlobalUI>.Instance.m_iSelectShopCostume = iskinIndex;
			}
			m_CUI.ActiveUI(m_CUI.SbString("icon_selected", strIndex), iskinIndex == CSingleton<CGlobalUI>.Instance.m_iSelectShopCostume);
			
			if (iskinIndex == CSingleton<CGlobalUI>.Instance.m_iSelectShopCostume)
			{
				// Zero-based row of the selected entry, used for the initial scroll.
				iSelectCharacterRecordIndex = iRecordCount - 1;
			}

			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_Character", strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_Character", strIndex), "EH_btn_select", UIButtonMessage.Trigger.OnClick);
			// The entry's iIndex is stored on the button; EH_btn_select reads it back and
			// ShowModel looks it up with GetShopInfo.
			m_CUI.SetUIData(m_CUI.SbString("Btt_Character", strIndex), iskinIndex);

			stSkin sSkinInfo = _CharacterControl.GetSkinInfo(shopItem.iBonus, shopItem.iIndex);
			m_CUI.EditUISprite(m_CUI.SbString("icon_character", strIndex), sSkinInfo.strIcon);

			// Owned skins are grayed out; the else branch restores colors because cells are reused
			// between builds.
			if (pUserInfo.CheckHaveSkin(shopItem.iBonus, shopItem.iIndex))
			{
				m_CUI.SetColor(m_CUI.SbString("icon_character", strIndex), Color.gray);
				m_CUI.SetColor(m_CUI.SbString("icon_mastery", strIndex), Color.gray);
			}
			else
			{
				m_CUI.RevertOriginalColor(m_CUI.SbString("icon_character", strIndex));
				m_CUI.RevertOriginalColor(m_CUI.SbString("icon_mastery", strIndex));
			}
		}
		if (bShowModel)
		{
			ShowModel(CSingleton<CGlobalUI>.Instance.m_iSelectShopCostume);
		}

		m_CUI.SetUIGridRepositionNow("shop_costume_set_grid", true);

		// On a full unfiltered build the panel scrolls to the selected row, clamped to (rows - 4)
		// row heights. Example: row height 100, selected row 7 of 10 gives y 700, clamped to 1000
		// - 400 = 600.
		if (bInit && CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume == -1)
		{
			int iRecordHight = (int)m_CUI.GetUIGridCellHeight("shop_costume_set_grid");
			Vector3 v3PanelPos = m_CUI.GetUIScrollViewLastPos("shop_costume_set_panel");
			v3PanelPos.y = iSelectCharacterRecordIndex * iRecordHight;
			int iMaxY = (iRecordHight * iRecordCount) - (iRecordHight * 4);
			if (v3PanelPos.y > iMaxY)
			{
				v3PanelPos.y = iMaxY;
			}
			m_CUI.SetUIScrollViewLastPos("shop_costume_set_panel", v3PanelPos);
		}
		else if (CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume > -1)
		{
			m_CUI.SetUIScrollViewLastPos("shop_costume_set_panel", m_v3PanelPos);
		}
		// Forces the panel back inside its bounds after the position is set.
		StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce("shop_costume_set_panel", 0));

		m_CUI.ActiveUI("select_costume_Scroll Bar", CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume == -1);
	}
    /// <summary>
    /// Ignores buttons without data and clicks on the skin already selected. Otherwise it stores
    /// the new selection, loads its model, and rebuilds without bInit, so the scroll position is
    /// kept and only the selection markers move.
    /// </summary>
    private void EH_btn_select(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		int iskinIndex = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);
		if (CSingleton<CGlobalUI>.Instance.m_iSelectShopCostume == iskinIndex)
		{
			return;
		}

		CSingleton<CGlobalUI>.Instance.m_iSelectShopCostume = iskinIndex;

		ShowModel(iskinIndex);
		// 리스트 항목들을 업데이트 시켜준다.(선택 표시 이미지 움직인다.)
		StartCoroutine(InitScroll(0));
	}

    /// <summary>
    /// Fills the preview and purchase area for the shop entry with the given index. The skin comes
    /// from the entry's iBonus (character) and iIndex, and the model is loaded into
    /// "costume_model_pos".
    /// </summary>
    private void ShowModel(int iIndex)
	{
		bool bSellItem = true; // 현재 판매중인 상품인가?

		CLanguageControl _LangControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		CCharacterControl _CharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		stShopPrice shopItem = pShopControl.GetShopInfo(iIndex);
		stSkin sSkin = _CharacterControl.GetSkinInfo(shopItem.iBonus, shopItem.iIndex);

		CVisualManager pVisualManager = CSingleton<CVisualManager>.Instance;
		pVisualManager.OffSetUseVisual();

		StartCoroutine(m_CUI.LoadCharacter(0, "costume_model_pos", sSkin.iCharacterIndex, sSkin.strModel, this));
		m_CUI.ActiveUI("costume_info", true);

		stCharacterInfo sChraacterInfo = _CharacterControl.GetCharacterInfo(shopItem.iBonus);

		stCharacterInfo.e_Gender eGender = sChraacterInfo.eGender;
		// The placeholder image follows the character's gender, or eGender2 when Gender2 reports
		// it for this skin.
		if (stCharacterInfo.Gender2(sChraacterInfo.eCharacter, sSkin.iIndex))
			eGender = sChraacterInfo.eGender2;

		if (eGender == stCharacterInfo.e_Gender.none || eGender == stCharacterInfo.e_Gender.male)
		{
			m_CUI.EditUISprite("image_costume", "skin_no_m");
		}
		else
		{
			m_CUI.EditUISprite("image_costume", "skin_no_w");
		}
		m_CUI.EditUILabelText("txt_costume_name", sSkin.iNameCode);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

		bool bCharacter = pUserInfo.CheckCharacter(sChraacterInfo.iIndex);
		bool bHaveSkin = pUserInfo.CheckHaveSkin(sChraacterInfo.iIndex, sSkin.iIndex);

		m_CUI.ActiveUI("txt_costume_peorid", false);

		// Three cases: character not owned shows message 10000067 and no buy button; skin owned
		// shows message 10000026; otherwise the buy button appears if the entry is for sale.
		if (bCharacter)
		{
			if (bHaveSkin)
			{
				m_CUI.ActiveUI("Btt_costume_cash01", false);

				m_CUI.ActiveUI("txt_costume_message", true);
				m_CUI.EditUILabelText("txt_costume_message", 10000026);
			}
			else
			{
				m_CUI.ActiveUI("Btt_costume_cash01", shopItem.bSellItem == bSellItem);
				m_CUI.EditButtonLinkScript("Btt_costume_cash01", this, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction("Btt_costume_cash01", "EH_btn_BuySkin", UIButtonMessage.Trigger.OnClick);
				// The whole entry is attached to the buy button for the EH_btn_BuySkin handler.
				m_CUI.SetUIData("Btt_costume_cash01", shopItem);

				m_CUI.EditUILabelText("txt_item_price_costume", m_CUI.InsertComma(shopItem.iPriceCash.ToString()));

				// The message shows only for entries not on sale, using iCodeCaption when it is
				// above 0.
				m_CUI.ActiveUI("txt_costume_message", !shopItem.bSellItem);
				if (shopItem.iCodeCaption > 0)
				{
					m_CUI.EditUILabelText("txt_costume_message", shopItem.iCodeCaption);
				}

				// lStartTime and lEndTime are read as yyyyMMddHHmmss digit strings whose first
				// four digits are replaced by the server's year, so the sale window is checked
				// within the current year. If parsing throws, start and end keep the server times
				// read before parsing.
				if (shopItem.lStartTime > 0)
				{
					DateTime startTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

					DateTime endTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

					DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();

					string startStr = shopItem.lStartTime.ToString();
					string endStr = shopItem.lEndTime.ToString();

					string serverTimeStr = serverTime.ToString("yyyyMMddHHmmss");
					startStr = serverTimeStr.Substring(0, 4) + startStr.Substring(4, startStr.Length - 4);
					endStr = serverTimeStr.Substring(0, 4) + endStr.Substring(4, endStr.Length - 4);
					try
					{
						startTime = DateTime.ParseExact(startStr, "yyyyMMddHHmmss", null);
						endTime = DateTime.ParseExact(endStr, "yyyyMMddHHmmss", null);
					}
					catch (Exception)
					{

					}

					// Characters 4–7 are month and day, shown as "MM.dd" in the period label.
					startStr = startStr.Substring(4, 4);
					startStr = startStr.Insert(2, ".");

					endStr = endStr.Substring(4, 4);
					endStr = endStr.Insert(2, ".");

					// Inside the window, an entry that is on sale gets the period label and the
					// buy button and the message is hidden; outside it, the buy button is hidden
					// and the message shown.
					if (shopItem.bSellItem && startTime <= serverTime && serverTime <= endTime)
					{
						m_CUI.EditUILabelText("txt_costume_peorid", m_CUI.SbString(_LangControl.GetText(32100363), "\n", startStr, " ~ ", endStr));
						m_CUI.ActiveUI("Btt_costume_cash01", true);
						m_CUI.ActiveUI("txt_costume_message", false);

						m_CUI.ActiveUI("txt_costume_peorid");
					}
					else
					{
						m_CUI.ActiveUI("Btt_costume_cash01", false);
						m_CUI.ActiveUI("txt_costume_message", true);
					}
				}
			}
		}
		else
		{
			m_CUI.ActiveUI("Btt_costume_cash01", false);
			m_CUI.ActiveUI("txt_costume_message", true);

			m_CUI.EditUILabelText("txt_costume_message", 10000067);
		}
	}
	/// <summary>
	/// Rebuilds the grid after a purchase so the bought skin appears grayed out.
	/// </summary>
	public void BuyAfterProcess(stShopPrice sShopPrice)
	{
		ResetDisplay();
	}


	/// <summary>
	/// Stores the unit that Update rotates.
	/// </summary>
	public void SetUnit(CUnit pUnit)
	{
		m_pUnit = pUnit;
	}
	/// <summary>
	/// Opens the filter popup, identified by the "_costume_sort_slot" suffix; it is instantiated
	/// only if not already present. Its close button is wired to m_CUI.RemovePopupUI, and the slots
	/// are built by InitScrollSlot.
	/// </summary>
	private void EH_btn_sort(object data)
	{
		string strIndex = "_costume_sort_slot";
		if (m_CUI.GetUI("popup_costume_sort_select_set(Clone)" + strIndex) == null)
		{
			// 여기서 같은 타입의 popup ui 는 한개만 떠야한다.
			GameObject obj = Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/popup_costume_sort_select_set")) as GameObject;

			m_CUI.AddDynamicUI(obj.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(obj.name, EChildID.none);
		}
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close", strIndex), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close", strIndex), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		StartCoroutine(InitScrollSlot(0));
	}
	/// <summary>
	/// Builds the filter popup: the "all" placeholder first, then active characters sorted by
	/// CReuseCellUIRecommandHunterElement.SortByOrder. A character gets a slot only if its dicSkin
	/// has more than one entry and at least one skin passes the same shop checks InitScroll uses.
	/// </summary>
	IEnumerator InitScrollSlot(float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		string strIndex = "_costume_sort_slot";
		if (m_CUI.GetUI(m_CUI.SbString("select_costume_sort_grid", strIndex)) == null)
		{
			yield break;
		}

		GameObject go = ResourceSwitcher.Load("Prefabs/demong_ui/element_costume_sort_slot_cha") as GameObject;
		GameObject newColume = null;
		CAdvanceControl pAdvanceControl = (CAdvanceControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ADVANCE_CONTROL);
		CCharacterControl _CharacterControl = (CCharacterControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_CHARACTER_CONTROL);

		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_SHOP_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// 캐릭터들

		List<stCharacterInfo> lstCharacterInfo = new List<stCharacterInfo>();
		lstCharacterInfo.AddRange(_CharacterControl.dicActiveCharacter.Values);

		lstCharacterInfo.Sort(CReuseCellUIRecommandHunterElement.SortByOrder);

		lstCharacterInfo.Insert(0, m_sTempCharacterInfo);

		// 모두 보기 버튼과 캐릭터별로 몇개가 있는지 체크해서 갯수 없으면 풀 시키기

		int iTotalCount = 0;
		int iRecordCount = 0;
		int iColumCount = 0;
		for (int i = 0; i < lstCharacterInfo.Count; i++)
		{
			stCharacterInfo sChraacterInfo = lstCharacterInfo[i];

			if (sChraacterInfo.iIndex != -1)
			{
				if (sChraacterInfo.dicSkin == null || sChraacterInfo.dicSkin.Count == 1)
				{
					continue;
				}

				bool bHHaveList = false;

				foreach (int iSkinIndex in sChraacterInfo.dicSkin.Keys)
				{
					if (sChraacterInfo.dicSkin[iSkinIndex].iIndex == 0)
					{
						continue;
					}

					if (sChraacterInfo.dicSkin[iSkinIndex].iIndex > 0)
					{
						if (sChraacterInfo.dicSkin[iSkinIndex].iShopSkin == 0)
							continue;
					}

					if (sChraacterInfo.dicSkin[iSkinIndex].iShopSkin > 0)
					{
						stShopPrice shopItem = pShopControl.GetShopCash(sChraacterInfo.dicSkin[iSkinIndex].iShopSkin);

						if (shopItem == null)
							continue;

						if (!shopItem.bActiveItem)
							continue;

							
						bHHaveList = true;



						break;
					}
				}

				if(!bHHaveList)
				{
					continue;
				}
			}

			// Four slots per row, parented to "cha_slot" plus column, row and the popup suffix.
			if (iTotalCount % 4 == 0)
			{
				iRecordCount++;
				iColumCount = 0;

				if (m_CUI.GetUI(m_CUI.SbString("element_costume_sort_slot(Clone)", iRecordCount, strIndex)) == null)
				{
					GameObject goRow = Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/element_costume_sort_slot")) as GameObject;
					m_CUI.AddDynamicUI(goRow.transform, m_CUI.SbString("select_costume_sort_grid", strIndex), m_CUI.SbString(iRecordCount, strIndex));
				}
			}

			iTotalCount++;
			iColumCount++;

			// Slot cells are named by character index, -1 for "all", so reopening the popup reuses
			// them.
			int iSortNum = sChraacterInfo.iIndex;
			if (m_CUI.GetUI(m_CUI.SbString("element_costume_sort_slot_cha(Clone)", iSortNum)) == null)
			{
				newColume = Instantiate(go) as GameObject;
				m_CUI.AddDynamicUI(newColume.transform, m_CUI.SbString("cha_slot", iColumCount - 1, iRecordCount, strIndex), iSortNum.ToString());
			}

			m_CUI.EditUISprite(m_CUI.SbString("costume_sort_character", iSortNum), sChraacterInfo.strIcon);
			// Character slots show their icon, the -1 slot shows the "all" image, and the current
			// filter gets the selected marker.
			m_CUI.ActiveUI(m_CUI.SbString("costume_sort_character", iSortNum), iSortNum > -1);
			m_CUI.ActiveUI(m_CUI.SbString("costume_sort_character_all", iSortNum), iSortNum == -1);
			m_CUI.ActiveUI(m_CUI.SbString("costume_sort_selected", iSortNum), CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume == iSortNum);

			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_costume_sort_slot", iSortNum), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_costume_sort_slot", iSortNum), "EH_btn_select_sort", UIButtonMessage.Trigger.OnClick);
			// The character index stored here is what EH_btn_select_sort reads back.
			m_CUI.SetUIData(m_CUI.SbString("Btt_costume_sort_slot", iSortNum), iSortNum);
		}

		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_costume_sort_Panel", strIndex), 0));
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_costume_sort_grid", strIndex), true);

	}
	/// <summary>
	/// Closes the popup. Only when the chosen filter differs does it store the filter, reset the
	/// selection to 0 so InitScroll selects the first entry of the filtered list, and rebuild
	/// through ResetDisplay.
	/// </summary>
	private void EH_btn_select_sort(object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		int iSortNum = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		m_CUI.RemovePopupUI("popup_costume_sort_select_set(Clone)", true);

		if (CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume != iSortNum)
		{
			CSingleton<CGlobalUI>.Instance.m_iSortSlotShopCostume = iSortNum;
			CSingleton<CGlobalUI>.Instance.m_iSelectShopCostume = 0;
			ResetDisplay();
			
		}
	}
}

/*
 * Shows the emblem collection tab: a detail area for the selected emblem and a grid of all
 * emblems, four to a row. Start creates or reuses the popup, records the tab, picks a starting
 * selection and draws. ResetEmblem grants any emblem that CheckEmblem approves, queues it for the
 * gacha effect, fills the detail labels and wires every grid button to EH_btn_select_emblem. The
 * change button posts "setemblem" to the account server, and ResponseChangeEmblem applies the
 * result to user info, the guild entry, the game play UI and chat. Update drives UpdateEmblemTime,
 * which refreshes a countdown for timed conqueror emblems at most once per second.
 */
using UnityEngine;
using System.Collections.Generic;
using ScottGarland;

public class CChildCollectionEmblemUI : CChildUI {

	/// <summary>
	/// True while a conqueror countdown is running, so the expiry branch of UpdateEmblemTime calls
	/// ResetEmblem only once when the time runs out.
	/// </summary>
	private bool m_bPrevEmblemTime;
	/// <summary>
	/// Unscaled time after which UpdateEmblemTime may refresh again; it is set one second ahead
	/// after each refresh.
	/// </summary>
	private float m_fUpdateEmblemTime;
	/// <summary>
	/// Emblem index shown in the detail area; it starts at 200000, the same index ResetEmblem
	/// grants when the user owns none.
	/// </summary>
	private int m_iSelectEmblem = 200000;

	public CChildCollectionEmblemUI() { }

	void OnDestroy()
	{
	}

	// Use this for initialization
	void Awake() {
	}

	// Use this for initialization
	void Start() {
		string strIndex = "_collection";

		// The popup is instantiated only the first time; when the tab is reopened, the existing
		// instance is reused and only its child ID is rebound.
		if(m_CUI.GetUI("demong_collection_set(Clone)" + strIndex) == null)
		{
			GameObject goPrefabCell1 = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_collection_set"));
			m_CUI.AddDynamicUI(goPrefabCell1.transform, "Anchor", strIndex);
			m_CUI.AddPopupUI(goPrefabCell1.name, CChildUI.EChildID.collectionEmblem);
		}
		else
		{
			m_CUI.SetPopupChildID("demong_collection_set(Clone)" + strIndex, CChildUI.EChildID.collectionEmblem);
		}

		CSingleton<CGlobalUI>.Instance.eCollectionTab = CGlobalUI.e_CollectionTab.emblem;
		CSingleton<CFileControl>.Instance.SaveAccount();

		CommonCollectionUI(CSingleton<CGlobalUI>.Instance.eCollectionTab);

		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Zero means no emblem is equipped, so user info is set to 200000 here without a server
		// call, and the selection then follows the equipped emblem.
		if(pUserInfo.iEmblem == 0)
		{
			pUserInfo.iEmblem = m_iSelectEmblem;
		}
		m_iSelectEmblem = pUserInfo.iEmblem;

		ResetDisplay();
	}

	public override bool Escape()
	{
		return false;
	}

	void Update()
	{
		UpdateEmblemTime(false);
	}

	public void ResetDisplay()
	{
		ResetEmblem();
		// Forced so the countdown label is filled at once instead of waiting up to a second for
		// Update.
		UpdateEmblemTime(true);
	}

	/// <summary>
	/// Comparison for List.Sort that orders by ascending iOrder, e.g. iOrder 3 against 5 gives -2,
	/// so a comes first.
	/// </summary>
	public static int SortEmblem(cEmblem a, cEmblem b)
	{
		return a.iOrder - b.iOrder;
	}

	void ResetEmblem()
	{
		// Always true, so "== bOr" tests for true and "== !bOr" tests for false in the checks
		// below.
		bool bOr = true;
		string strIndex = "_collection";
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		System.DateTime currentTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
		//디폴트
		if(pUserInfo.GetItemCount(200000) == 0)
		{
			// Makes sure the default emblem is owned and moves the selection back to it.
			m_iSelectEmblem = 200000;
			pUserInfo.AddItem(200000, new BigInteger(1));
		}
		cEmblem pEmblem = null;
		List<cEmblem> lstEmblem = pItemControl.GetEmblemList();
		// Sorted in place; the grant loop and the grid below both use this order.
		lstEmblem.Sort(SortEmblem);
		#region 가챠
		for(int i=0;i<lstEmblem.Count;i++)
		{
			pEmblem = lstEmblem[i];
			if(pEmblem == null)
				continue;
			// Each emblem that CheckEmblem approves gets a count of one, and its index and count
			// are added to the parallel gacha lists on m_CUI.
			bool bCheck = pUserInfo.CheckEmblem(pEmblem);
			if(bCheck)
			{
				pUserInfo.AddItem(pEmblem.iIndex, new BigInteger(1));
				m_CUI.m_lstGachaIndex.Add(pEmblem.iIndex);
				m_CUI.m_lstGachaCount.Add(new BigInteger(1));
			}
		}
		#region 가챠 이펙트
		// The effect and save run whenever the shared gacha lists hold any entry after the loop.
		if(m_CUI.m_lstGachaIndex.Count > 0)
		{
			m_CUI.GachaEffectInvoke();
			//가챠한 데이터를 저장한다.
			CSingleton<CFileControl>.Instance.SaveFile(false, false);
		}
		#endregion
		#endregion
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_emblem_change", strIndex), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_emblem_change", strIndex), "EH_btn_EmblemChange", UIButtonMessage.Trigger.OnClick);
		// The button's data is the selection at the time of this redraw, which EH_btn_EmblemChange
		// reads back on click.
		m_CUI.SetUIData(m_CUI.SbString("Btt_emblem_change", strIndex), m_iSelectEmblem, UIButtonMessage.Trigger.OnClick);
		// Enabled when the emblem is owned or GetEmblemTime reports true at server time; the "no"
		// mark below shows only when neither holds.
		m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_emblem_change", strIndex), pUserInfo.GetItemCount(m_iSelectEmblem) > 0 || pUserInfo.GetEmblemTime(m_iSelectEmblem, currentTime) == bOr, false) ;
		m_CUI.ActiveUI(m_CUI.SbString("image_have_no", strIndex), pUserInfo.GetItemCount(m_iSelectEmblem) == 0 && pUserInfo.GetEmblemTime(m_iSelectEmblem, currentTime) == !bOr, false);
		//데이터를 갱신
		pEmblem = pItemControl.GetEmblem(m_iSelectEmblem);
		if(pEmblem != null)
		{
			CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			string strName = pLang.GetText(pEmblem.iCodeName);
			// For relric and stage types the name's [value] takes iSubCount; every other type puts
			// lCount into [value1].
			if(pEmblem.eType == cEmblem.e_Type.relric || pEmblem.eType == cEmblem.e_Type.stage)
			{
				if(strName.Contains("[value]"))
				{
					strName = strName.Replace("[value]", pEmblem.iSubCount.ToString());
				}
			}
			else
			{
				if(strName.Contains("[value1]"))
				{
					strName = strName.Replace("[value1]", pEmblem.lCount.ToString());
				}
			}
			string strExplain = pLang.GetText(pEmblem.iCodeCaption);
			// Caption rules: relric and stage put lCount with commas into [value]; mastery puts
			// text 32100235 (for indices 200710 and 200711) or the emblem's own name into [value],
			// plus iSubCount into [value2]; other types fill [value] with the name, or, only when
			// [value] is absent, [value1] with lCount.
			if(pEmblem.eType == cEmblem.e_Type.relric || pEmblem.eType == cEmblem.e_Type.stage)
			{
				if(strExplain.Contains("[value]"))
				{
					strExplain = strExplain.Replace("[value]", m_CUI.InsertComma(pEmblem.lCount.ToString()));
				}
			}	
			else if(pEmblem.eType == cEmblem.e_Type.mastery)
			{
				if(pEmblem.iIndex == 200710 || pEmblem.iIndex == 200711)
				{
					if(strExplain.Contains("[value]"))
					{
						strExplain = strExplain.Replace("[value]", pLang.GetText(32100235));
					}
				}
				else
				{
					if(strExplain.Contains("[value]"))
					{
						strExplain = strExplain.Replace("[value]", pLang.GetText(pEmblem.iCodeName));
					}
				}
				if(strExplain.Contains("[value2]"))
				{
					strExplain = strExplain.Replace("[value2]", pEmblem.iSubCount.ToString());
				}
			}
			else
			{
				if(strExplain.Contains("[value]"))
				{
					strExplain = strExplain.Replace("[value]", pLang.GetText(pEmblem.iCodeName));
				}
				else if(strExplain.Contains("[value1]"))
				{
					strExplain = strExplain.Replace("[value1]", m_CUI.InsertComma(pEmblem.lCount.ToString()));
				}
			}
			m_CUI.EditUILabelText(m_CUI.SbString("Label_emblem_name", strIndex), strName);
			m_CUI.EditUILabelText(m_CUI.SbString("Label_emblem_get_ex", strIndex), strExplain);
			m_CUI.EditUISprite(m_CUI.SbString("image_emblem", strIndex), pEmblem.strIcon);
			// The check marks show when the selection is the equipped emblem; the change button
			// shows only when it is not.
			m_CUI.ActiveUI(m_CUI.SbString("image_emblem_check", strIndex), pUserInfo.iEmblem == m_iSelectEmblem, false);
			m_CUI.ActiveUI(m_CUI.SbString("Label_emblem_check_use", strIndex), pUserInfo.iEmblem == m_iSelectEmblem, false);
			m_CUI.ActiveUI(m_CUI.SbString("Btt_emblem_change", strIndex), pUserInfo.iEmblem != m_iSelectEmblem, false);
			m_CUI.ActiveUI(m_CUI.SbString("Label_emblem_effect", strIndex), pEmblem.iCodeStats > 0, false);
			if(pEmblem.iCodeStats > 0)
			{
				string strEffect = pLang.GetText(pEmblem.iCodeStats);
				// fValue is rounded to two decimals and given commas, and anything from "->" on is
				// dropped, e.g. "Atk 1.5 -> 2.0" becomes "Atk 1.5 ".
				strEffect = strEffect.Replace("[value1]", m_CUI.InsertComma(CDefine.ToHalfAdjust(pEmblem.fValue, 2).ToString()));
				if(strEffect.Contains("->"))
				{
					strEffect = strEffect.Substring(0, strEffect.IndexOf("->"));
				}
				m_CUI.EditUILabelText(m_CUI.SbString("Label_emblem_effect", strIndex), strEffect);
			}
		}

		// Without the grid only the grant step and the detail area are drawn.
		if(m_CUI.GetUI(m_CUI.SbString("select_emblem_grid", strIndex)) == null)
			return;
		GameObject goPrefab1 = (GameObject)ResourceSwitcher.Load("Prefabs/demong_ui/element_emblem");
		GameObject goPrefabCell1 = null;

		int iAddSlot = 0;
		int iSubSlot = 0;
		int iAddGrid = 0;
		// Every fourth emblem starts a new row: i=0 opens row 1 at slot 0, and i=4 opens row 2 at
		// slot 0; rows and cells are named by row number and emblem index, so later redraws reuse
		// them.
		for(int i=0;i<lstEmblem.Count;i++)
		{
			if(iAddSlot % 4 == 0)
			{
				iAddGrid ++;
				iSubSlot = 0;
				if(m_CUI.GetUI(m_CUI.SbString("demong_emblem_slot(Clone)", iAddGrid, strIndex)) == null)
				{
					GameObject goPrefabSlot = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_emblem_slot"));
					m_CUI.AddDynamicUI(goPrefabSlot.transform, m_CUI.SbString("select_emblem_grid", strIndex), m_CUI.SbString(iAddGrid, strIndex));
				}
			}
			iAddSlot ++;
			iSubSlot ++;
			pEmblem = lstEmblem[i];
			int iEmblem = pEmblem.iIndex;
			if(m_CUI.GetUI(m_CUI.SbString("element_emblem(Clone)", iEmblem, strIndex)) == null)
			{
				goPrefabCell1 = (GameObject)Instantiate(goPrefab1);
				m_CUI.AddDynamicUI(goPrefabCell1.transform, m_CUI.SbString("slot", iSubSlot-1, iAddGrid, strIndex), m_CUI.SbString(iEmblem, strIndex));
			}
			// Icon, marks and button wiring are rewritten for every cell on each redraw, including
			// reused cells.
			m_CUI.EditUISprite(m_CUI.SbString("image_emblem", iEmblem, strIndex), pEmblem.strIcon);
			m_CUI.ActiveUI(m_CUI.SbString("image_have_no", iEmblem, strIndex), pUserInfo.GetItemCount(pEmblem.iIndex) == 0 && pUserInfo.GetEmblemTime(pEmblem.iIndex, currentTime) == !bOr, false);
			m_CUI.ActiveUI(m_CUI.SbString("emblem_item_image_check", iEmblem, strIndex), pEmblem.iIndex == pUserInfo.iEmblem, false);
			m_CUI.ActiveUI(m_CUI.SbString("emblem_item_select", iEmblem, strIndex), pEmblem.iIndex == m_iSelectEmblem, false);
			m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_emblem", iEmblem, strIndex), this, UIButtonMessage.Trigger.OnClick);
			m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_emblem", iEmblem, strIndex), "EH_btn_select_emblem", UIButtonMessage.Trigger.OnClick);
			m_CUI.SetUIData(m_CUI.SbString("Btt_emblem", iEmblem, strIndex), iEmblem, UIButtonMessage.Trigger.OnClick);
		}
		// The scroll bounds are clamped and the grid repositioned only after all cells exist.
		m_CUI.StartCoroutine(m_CUI.UIScrollViewRestrictWithinBoundsForce(m_CUI.SbString("select_emblem_panel", strIndex), 0f));
		m_CUI.SetUIGridRepositionNow(m_CUI.SbString("select_emblem_grid", strIndex), true);
	}

	void EH_btn_select_emblem(object data)
	{
		// Button data is looked up by the clicked object's name; without data the click is
		// ignored.
		if(m_CUI.GetUIData(((GameObject)data).name) == null)
			return;
		int iEmblem = (int)m_CUI.GetUIData(((GameObject)data).name);
		//그안에서 지금 누른것이 선택이 됐으면 스킵..
		if(m_iSelectEmblem == iEmblem)
		{
			return;
		}
		
		// A new selection redraws the whole tab and forces the timer so the countdown matches the
		// new emblem.
		m_iSelectEmblem = iEmblem;
		ResetEmblem();
		UpdateEmblemTime(true);
	}

	void EH_btn_EmblemChange(object data)
	{
		if(m_CUI.GetUIData(((GameObject)data).name) == null)
			return;
		int iEmblem = (int)m_CUI.GetUIData(((GameObject)data).name);
		CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		System.DateTime currentTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
		// Emblems that are neither owned nor active by time cannot be equipped, so the click does
		// nothing.
		if(pUserInfo.GetItemCount(iEmblem) == 0 && pUserInfo.GetEmblemTime(iEmblem, currentTime) == false)
		{
			return;
		}
		m_iSelectEmblem = iEmblem;

		int iSelectEmblem = m_iSelectEmblem;

		// The request goes to the account URL, and its reply is handled by ResponseChangeEmblem.
		WWWForm form = new WWWForm();
		form.AddField("cmd", "setemblem");
		form.AddField("userseq", CSingleton<CClient>.Instance.pUser.lUserSeq.ToString());
		form.AddField("emblem", iSelectEmblem);
		form.AddField("platform", (int)Application.platform);
		form.AddField("version", ResourceSwitcher.GetCurrentVersionCode());
		form.AddField("count", CSingleton<CGlobalUI>.Instance.lLogger.ToString());
		form.AddField("storetype", (int)CDefine.STORETYPE);
		CSingletonMono<CWebManager>.newInstance.StartCoroutine(CSingletonMono<CWebManager>.newInstance.Send(CDefine.ACCOUNT_URL, form.data, ResponseChangeEmblem, false, 60001, 0));
		
		// An empty popup covers the UI while waiting; ResponseChangeEmblem closes it first.
		CSingleton<CGlobalUI>.Instance.NGUIPopupSetEmpty(string.Empty, m_CUI);
	}

	void ResponseChangeEmblem(string data)
	{
		m_CUI.EH_btn_popup_empty();
		SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(data);
		int iResultCode = 0;
		int iEmblem = 0, iPrevEmblem = 0;
		// The reply is walked as nested arrays, so the values of the last inner entry are the ones
		// kept.
		for(int i=0;i<jsonData.Count;i++)
		{
			for(int j=0;j<jsonData[i].Count;j++)
			{
				iResultCode = int.Parse(jsonData[i][j]["iResultCode"]);
				iEmblem = int.Parse(jsonData[i][j]["iEmblem"]);
				iPrevEmblem = int.Parse(jsonData[i][j]["iPrevEmblem"]);
			}
		}
		// Only result code 1 applies the change: the equipped and previous emblems come from the
		// server, not from the local selection.
		if(iResultCode == 1)
		{
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			pUserInfo.iEmblem = iEmblem;
			pUserInfo.iPrevEmblem = iPrevEmblem;
			if(pUserInfo.pGuild != null)
			{
				// The user's own entry in the guild list is updated too, so guild views match
				// without a reload.
				cFriend pGuildUser = pUserInfo.pGuild.GetFriend(CSingleton<CClient>.Instance.pUser.lUserSeq);
				if(pGuildUser != null)
				{
					pGuildUser.iEmblem = pUserInfo.iEmblem;
				}
			}
			ResetEmblem();
			UpdateEmblemTime(true);
			CGamePlayUI pGamePlayUI = CSingletonMono<CGamePlayUI>.Instance;
			if(pGamePlayUI != null)
			{
				pGamePlayUI.ResetBaseEmblem();
			}
			// Friends and guild are told of the new emblem through the chat client.
			ChatServer.CChatClient pChatClient = (ChatServer.CChatClient)CSingleton<CNetClient>.Instance.GetClient(CNetClient.E_CLIENT.CLIENT_CHAT);
			//길드, 친구 업데이트
			pChatClient.SendC_CS_FRIEND_EMBLEM(iEmblem);
		}
		else
		{
			// On any other result, an OK popup shows text 10006028 and then calls RemovePopupUI.
			CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
			CSingleton<CGlobalUI>.Instance.NGUIPopupSetOk(pLang.GetText(10006028), null, "RemovePopupUI", m_CUI);
		}
	}

	public void UpdateEmblemTime(bool bForce=false)
	{
		// Runs when the one-second interval has passed or when forced.
		if(m_fUpdateEmblemTime < Time.unscaledTime || bForce)
		{
			m_fUpdateEmblemTime = Time.unscaledTime + 1;

			string strIndex = "_collection";

			CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
			CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			cEmblem pEmblem = pItemControl.GetEmblem(m_iSelectEmblem);
			if(pEmblem != null)
			{
				// Only conqueror emblems with an entry in dicEmblemTime get a countdown; the value
				// is their expiry time.
				if(pEmblem.eType == cEmblem.e_Type.conqueror)
				{
					if(pUserInfo.dicEmblemTime.ContainsKey(pEmblem.iIndex))
					{
						//시간을 갱신한다.
						System.DateTime currentTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
						// Remaining time is expiry minus server time; a negative value means the
						// emblem has expired.
						System.TimeSpan dur = pUserInfo.dicEmblemTime[pEmblem.iIndex] - currentTime;
						if(dur.TotalSeconds >= 0)
						{
							// Fields are zero-padded to two digits, e.g. 1 day 3:04:05 shows "1d
							// 03:04:05", and with no days and no hours only "04:05" is shown.
							string strHour = dur.Hours.ToString();
							if(strHour.Length == 1)
								strHour = "0" + strHour;
							string strMin = dur.Minutes.ToString();
							if(strMin.Length == 1)
								strMin = "0" + strMin;
							string strSec = dur.Seconds.ToString();
							if(strSec.Length == 1)
								strSec = "0" + strSec;
							
							CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
							if(dur.Days != 0) {
								m_CUI.EditUILabelText(m_CUI.SbString("Label_emblem_effect", strIndex), m_CUI.SbString(pLang.GetText(20001806), " ", dur.Days, "d ", strHour, ":", strMin, ":", strSec));
							} else if(dur.Hours != 0) {
								m_CUI.EditUILabelText(m_CUI.SbString("Label_emblem_effect", strIndex), m_CUI.SbString(pLang.GetText(20001806), " ", strHour, ":", strMin, ":", strSec));
							} else {
								m_CUI.EditUILabelText(m_CUI.SbString("Label_emblem_effect", strIndex), m_CUI.SbString(pLang.GetText(20001806), " ", strMin, ":", strSec));
							}
							m_bPrevEmblemTime = true;
						}
						else
						{
							// After expiry the label falls back to the stats text, and ResetEmblem
							// runs once to redraw ownership marks.
							m_CUI.EditUILabelText(m_CUI.SbString("Label_emblem_effect", strIndex), pEmblem.iCodeStats);
							//시간이 끝났으면 갱신한다. 한번만..!
							if(m_bPrevEmblemTime)
							{
								m_bPrevEmblemTime = false;
								ResetEmblem();
							}
						}
					}
				}
			}
		}
	}

}

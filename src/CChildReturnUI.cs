/*
 * Runs the main return popup. It shows the reward for returning from the current highest stage,
 * the 2x cost in cash, the time since the last return, and the reservation state. Start creates or
 * reuses the popup and binds its buttons. UpdatePlayTime redraws everything once a second, or at
 * once when forced by ResetDisplay, Start or a reservation cancel. A reservation is read from
 * CGlobalUI's iReserveReturn, which CChildReturnReserveUI sets. The return buttons store an
 * e_return in m_eReturn and then ask CWebManager to re-sync time for the return.
 */
using System;
using ScottGarland;
using UnityEngine;

public class CChildReturnUI : CChildUI
{
	/// <summary>
	/// Unscaled time after which Update redraws again; starting at 0 makes the first Update redraw.
	/// </summary>
	float m_fUpdatePlayTime = 0;

	/// <summary>
	/// Stored as data on the two return buttons and copied into m_eReturn when one of them is
	/// clicked.
	/// </summary>
	public enum e_return
	{
		normal,
		cash,
	}

	public e_return	m_eReturn;

	void OnDestroy()
	{
	}

	void Awake()
	{

	}

	void Start()
	{
		string sPopupName = "_return";

		// Reuses a popup already registered under the suffixed clone name and only re-registers
		// its child ID.
		if (m_CUI.GetUI("demong_return_set(Clone)" + sPopupName) == null)
		{
			GameObject obj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/demong_ui/demong_return_set"));
			m_CUI.AddDynamicUI(obj.transform, "Anchor", sPopupName);
			m_CUI.AddPopupUI(obj.name, CChildUI.EChildID.goReturn);
		}
		else
		{
			m_CUI.SetPopupChildID("demong_return_set(Clone)" + sPopupName, CChildUI.EChildID.goReturn);
		}

		CUserInfo userinfo = CSingleton<CClient>.Instance.pUser.pUserInfo;


		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_team", sPopupName), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_team", sPopupName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);


		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_return", sPopupName), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_return", sPopupName), "EH_btn_Return", UIButtonMessage.Trigger.OnClick);
		// The normal and cash values set on the two buttons are how EH_btn_Return tells them
		// apart.
		m_CUI.SetUIData(m_CUI.SbString("Btt_return", sPopupName), e_return.normal, UIButtonMessage.Trigger.OnClick);
	
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_return_ruby", sPopupName), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_return_ruby", sPopupName), "EH_btn_Return", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("Btt_return_ruby", sPopupName), e_return.cash, UIButtonMessage.Trigger.OnClick);

		m_CUI.SetTweenerEnable("btt_tears_tween_set", false, true, null);
		m_CUI.RevertOriginalScale("btt_tears_tween_set", true);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_mago_tears_view", sPopupName), m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_mago_tears_view", sPopupName), "EH_btn_PressMagoTears", UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_mago_tears_view", sPopupName), m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_mago_tears_view", sPopupName), "EH_btn_ReleaseMagoTears", UIButtonMessage.Trigger.OnRelease);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_return_reserve_upgrade", sPopupName), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_return_reserve_upgrade", sPopupName), "EH_btn_return_reserve_upgrade", UIButtonMessage.Trigger.OnClick);

		// The return-to-stage checkbox group is shown only when the returnStageGo option stat is
		// positive, and only then is its state loaded from the user flag.
		m_CUI.ActiveUI(m_CUI.SbString("sort_set_return_go_stage_checkbox", sPopupName), userinfo.GetOptionStats(CItem.e_OptionType.returnStageGo) > 0);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("shop_return_go_stage_checkbox", sPopupName), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("shop_return_go_stage_checkbox", sPopupName), "EH_btn_CheckReturnStageGo", UIButtonMessage.Trigger.OnClick);

		if (userinfo.GetOptionStats(CItem.e_OptionType.returnStageGo) > 0)
		{
			m_CUI.SetUICheckbox(m_CUI.SbString("shop_return_go_stage_checkbox", sPopupName), userinfo.bReturnStageGo);
		}

		UpdatePlayTime(true);
	}

	/// <summary>
	/// Clears the stored reservation and hides its icon. The forced refresh then rebinds
	/// Btt_return_reserve to EH_btn_Return_Reserve on m_CUI.
	/// </summary>
	void EH_btn_Return_Reserve_Cancle()
	{
        CSingleton<CGlobalUI>.Instance.b2xReturn = false;
        CSingleton<CGlobalUI>.Instance.iReserveReturn = 0;

        m_CUI.ActiveUI("Icon_return_reserve", false);
        UpdatePlayTime(true);
	} 

	/// <summary>
	/// Flips the stored flag and pushes it back to the checkbox so the two stay in step.
	/// </summary>
	void EH_btn_CheckReturnStageGo(System.Object data)
	{
		CUserInfo userinfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		userinfo.bReturnStageGo = !userinfo.bReturnStageGo;

		string sPopupName = "_return";
		m_CUI.SetUICheckbox(m_CUI.SbString("shop_return_go_stage_checkbox",sPopupName),userinfo.bReturnStageGo);
	}


	/// <summary>
	/// Returning false here overrides CChildUI's Escape.
	/// </summary>
	public override bool Escape()
	{
		return false;
	}

	void Update()
	{
		UpdatePlayTime();
	}

	/// <summary>
	/// Public entry used by CChildReturnReserveUI after a reservation is confirmed, so the reserve
	/// labels update without waiting for the next tick.
	/// </summary>
	public void ResetDisplay()
	{
		UpdatePlayTime(true);
	}

	void UpdatePlayTime(bool bForce = false)
	{
		// Throttles redraws to once per second of unscaled time; bForce bypasses the check and
		// restarts the interval.
		if (m_fUpdatePlayTime < Time.unscaledTime || bForce)
		{
			m_fUpdatePlayTime = Time.unscaledTime + 1.0f;
			string sPopupName = "_return";

			CUserInfo userinfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

			CLanguageControl languageLogic = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);

			m_CUI.EditUILabelText(m_CUI.SbString("Label_return_level_txt", sPopupName), languageLogic.GetText(30600002).Replace("[value]", m_CUI.InsertComma((30).ToString())));
			m_CUI.EditUILabelText(m_CUI.SbString("Label_return_level_num", sPopupName), m_CUI.InsertComma(userinfo.iNowMaxStage.ToString()));


			CUnitControl unitcontroll = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
			BigInteger iMago = unitcontroll.GetFormulaValue(e_FormulaType.stageReturnPoint, userinfo.iNowMaxStage);

			// Same compounding chain as the reserve popup, but based on the current highest stage
			// instead of a chosen target.
			iMago += iMago * (int)CDefine.ToHalfAdjust(userinfo.GetOptionStats(CItem.e_OptionType.rebirthPointIncrease) * 100, 0) / 10000;

			int iItemCount = userinfo.GetItemCount(410004);
			int iSkinCount = userinfo.GetSkinCount();
			float fSkinRebirth = userinfo.GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);
			if (iItemCount > 0 || iSkinCount > 0 || fSkinRebirth > 0)
			{
				CItemControl m_itemControlLogic = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
				stEtcInfo Info = m_itemControlLogic.GetEtcInfo(410004);

				float fTotal = (iItemCount * Info.fEtcValue) + (iSkinCount * 1) + fSkinRebirth;

				iMago += iMago * (int)CDefine.ToHalfAdjust(fTotal * 100, 0) / 10000;
			}


			float fTearsUp = userinfo.GetBoost(stLiveItem.e_LiveType.tearsup, false);
			fTearsUp += userinfo.GetBoost(stLiveItem.e_LiveType.ultra_pack, false);
			if (fTearsUp > 0.0f)
			{
				iMago += iMago * (int)CDefine.ToHalfAdjust(fTearsUp * 100, 2) / 100;
			}

			m_CUI.EditUILabelText(m_CUI.SbString("Label_return_mago_num", sPopupName), m_CUI.SbString("+", m_CUI.InsertAlphabet(iMago.ToString())));


			// Example: stage 130 gives 2 + 100/50 = 4; stage 1000 gives 2 + 19 = 21, capped to 20.
			// Below stage 80 it stays 2.
			int iAdNum = 2 + (userinfo.iNowMaxStage - 30)/50;
			if (iAdNum > 20)
			{
				iAdNum = 20;
			}

			m_CUI.EditUILabelText(m_CUI.SbString("Label_gacha_01_num", sPopupName), m_CUI.SbString("+", m_CUI.InsertComma(iAdNum.ToString())));

			BigInteger iRuby = unitcontroll.GetFormulaValue(e_FormulaType.stageReturn2xRuby, userinfo.iNowMaxStage);
			m_CUI.EditUILabelText(m_CUI.SbString("txt_return_ruby_num", sPopupName), m_CUI.InsertComma(iRuby.ToString()));

			m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_return", sPopupName), userinfo.iNowMaxStage >= 30);
			// The 2x button needs both the stage 30 minimum and enough cash to pay iRuby.
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_return_ruby", sPopupName), userinfo.iNowMaxStage >= 30 && userinfo.GetCash() >= iRuby);

			// A cost the player cannot afford is shown in red; otherwise the label's original
			// color is restored, because the same label is redrawn every second.
			if (userinfo.GetCash() < iRuby)
            {
				m_CUI.SetColor(m_CUI.SbString("txt_return_ruby_num", sPopupName), Color.red);
			}
            else
            {
				m_CUI.RevertOriginalColor(m_CUI.SbString("txt_return_ruby_num", sPopupName));
            }

			DateTime realTime = CSingletonMono<CWebManager>.newInstance.GetRealTime();
			// Fallback of five days ago, kept only if the stored return key cannot be parsed.
			DateTime returnTime = realTime.AddDays(-5);

			try
			{
				// The key must read as a 14-digit yyyyMMddHHmmss number; a parse failure is
				// swallowed by the empty catch.
				returnTime = DateTime.ParseExact(userinfo.lReturnDateKey.ToString(),"yyyyMMddHHmmss", null);
			}
			catch
			{

			}

			TimeSpan diffTime = (realTime - returnTime);

            // Each part is padded to two digits: 3 hours becomes "03".
            string sHours = diffTime.Hours.ToString();
			if (sHours.Length == 1)
            {
				sHours = "0" + sHours;
            }

			string sMinute = diffTime.Minutes.ToString();
			if (sMinute.Length == 1)
			{
				sMinute = "0" + sMinute;
			}

			string sSec = diffTime.Seconds.ToString();
			if (sSec.Length == 1)
			{
				sSec = "0" + sSec;
			}


			// The label shrinks with the span: 1 day 2 h 3 m 4 s shows "1d 02:03:04", 2 h 3 m
			// shows "02:03:xx", and under an hour shows only minutes and seconds.
			if (diffTime.Days != 0)
			{
				m_CUI.EditUILabelText(m_CUI.SbString("Label_return_time_num", sPopupName), m_CUI.SbString(diffTime.Days, "d ", sHours, ":", sMinute, ":", sSec));
			}
			else if (diffTime.Hours != 0)
			{
				m_CUI.EditUILabelText(m_CUI.SbString("Label_return_time_num", sPopupName), m_CUI.SbString(sHours, ":", sMinute, ":", sSec));
			}
			else
			{
				m_CUI.EditUILabelText(m_CUI.SbString("Label_return_time_num", sPopupName), m_CUI.SbString(sMinute, ":", sSec));
			}


			m_CUI.EditUILabelText(m_CUI.SbString("ui_return_reserve_ticket_num", sPopupName), userinfo.GetItemCount(899978).ToString());

			// A positive stored stage means a reservation exists, so the button is bound to this
			// popup's cancel handler instead of the handler on m_CUI.
			if(CSingleton<CGlobalUI>.Instance.iReserveReturn > 0)
            {
				m_CUI.EditUILabelText(m_CUI.SbString("txt_return_reserve", sPopupName),languageLogic.GetText(32202301));
				m_CUI.EditUILabelText(m_CUI.SbString("txt_return_reserve_stage", sPopupName), m_CUI.InsertComma(CSingleton<CGlobalUI>.Instance.iReserveReturn.ToString()));

				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_return_reserve", sPopupName), this, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_return_reserve", sPopupName), "EH_btn_Return_Reserve_Cancle", UIButtonMessage.Trigger.OnClick);
			}
			else
            {
				m_CUI.EditUILabelText(m_CUI.SbString("txt_return_reserve", sPopupName), languageLogic.GetText(32202300));
				m_CUI.EditUILabelText(m_CUI.SbString("txt_return_reserve_stage", sPopupName), languageLogic.GetText(10000519));

				m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_return_reserve", sPopupName), m_CUI, UIButtonMessage.Trigger.OnClick);
				m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_return_reserve", sPopupName), "EH_btn_Return_Reserve", UIButtonMessage.Trigger.OnClick);

				// Without a reservation, the button is enabled only while the player holds at
				// least one item 899978, whose count is shown above.
				m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_return_reserve", sPopupName), userinfo.GetItemCount(899978) > 0);
            }
		}
	}

	void EH_btn_Return(System.Object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		// Ignores clicks on the same button that come within 0.1 seconds of the last recorded
		// press.
		if (Time.unscaledTime <= m_CUI.GetUserPressedTime(((GameObject)data).name) + 0.1f)
		{
			return;
		}

		m_CUI.SetUserPressedTime(((GameObject)data).name);

		// The stored data is the e_return value set in Start, so the buttons decide between normal
		// and cash.
		m_eReturn = (e_return)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick);

		CSingletonMono<CWebManager>.newInstance.ReTimeServerForReturn();
	}

}

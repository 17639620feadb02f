/*
 * Builds and drives the return-reservation popup, where the player picks a target stage and
 * previews the reward for returning from it. Start creates or reuses the popup, binds its buttons,
 * and starts the target at the highest stage reached. The slider and the plus and minus buttons
 * change m_iTargetStage. Each change goes through SetMagoCount, which rebinds the press data and
 * forces UpdatePlayTime to recompute the labels; Update also refreshes them about once a second.
 * Confirming stores the target and the 2x choice on CGlobalUI, refreshes the goReturn child, and
 * closes the popup.
 */
using ScottGarland;
using UnityEngine;

public class CChildReturnReserveUI : CChildUI
{
	/// <summary>
	/// Unscaled time of the next periodic refresh; starting at 0 makes the first Update refresh at
	/// once.
	/// </summary>
	float m_fUpdatePlayTime = 0;
	UISlider m_slider;

	/// <summary>
	/// Stage the reservation targets; every reward label and button gate reads it.
	/// </summary>
	int m_iTargetStage = 0;

	void OnDestroy()
	{
	}

	void Awake()
	{

	}

	void Start()
	{
		string sPopupName = "_reserve";


		// Instantiate adds "(Clone)" to the name and AddDynamicUI is given the suffix, so this
		// lookup finds a popup left from an earlier opening and only re-registers its child ID.
		if (m_CUI.GetUI("popup_return_reserve_panel(Clone)" + sPopupName) == null)
		{
			GameObject obj = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_return_reserve_panel"));
			m_CUI.AddDynamicUI(obj.transform, "Anchor", sPopupName);
			m_CUI.AddPopupUI(obj.name, CChildUI.EChildID.returnreserve);
		}
		else
		{
			m_CUI.SetPopupChildID("popup_return_reserve_panel(Clone)" + sPopupName, CChildUI.EChildID.returnreserve);
		}

		CUserInfo userinfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// The target starts at the highest stage reached, which matches the slider being set to 1
		// further down.
		m_iTargetStage = userinfo.iTotalMaxStage;

		m_slider = m_CUI.GetUI(m_CUI.SbString("stage_slider", sPopupName)).GetComponent<UISlider>();
		// Dragging the slider maps its 0 to 1 value onto a stage in SetReserveChangeValue.
		EventDelegate.Add(m_slider.onChange, SetReserveChangeValue);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_close_team", sPopupName), m_CUI, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_close_team", sPopupName), "RemovePopupUI", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditUILabelText(m_CUI.SbString("Label_now_stage_num", sPopupName), m_CUI.InsertComma(userinfo.iNowStage.ToString()));
		m_CUI.EditUILabelText(m_CUI.SbString("Label_target_stage_num", sPopupName), m_CUI.InsertComma(m_iTargetStage.ToString()));

		m_slider.value = 1;

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_return_stage_minus", sPopupName), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_return_stage_minus", sPopupName), "EH_btn_ResrveMinus", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_return_stage_plus", sPopupName), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_return_stage_plus", sPopupName), "EH_btn_ReservePlus", UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_return", sPopupName), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_return", sPopupName), "EH_btn_ReserveReturn", UIButtonMessage.Trigger.OnClick);
		// The 0 here and the 1 on Btt_return_ruby are read back by EH_btn_ReserveReturn to tell a
		// plain reservation from a 2x one.
		m_CUI.SetUIData(m_CUI.SbString("Btt_return", sPopupName), 0, UIButtonMessage.Trigger.OnClick);

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_return_ruby", sPopupName), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_return_ruby", sPopupName), "EH_btn_ReserveReturn", UIButtonMessage.Trigger.OnClick);
		m_CUI.SetUIData(m_CUI.SbString("Btt_return_ruby", sPopupName), 1, UIButtonMessage.Trigger.OnClick);

		SetMagoCount();

	}

	/// <summary>
	/// Records the reservation from whichever return button was clicked. It returns early if the
	/// button carries no data.
	/// </summary>
	void EH_btn_ReserveReturn(System.Object data)
	{
		if (m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == null)
		{
			return;
		}

		bool bRuby2x = (int)m_CUI.GetUIData(((GameObject)data).name, UIButtonMessage.Trigger.OnClick) == 1 ? true : false;

		CSingleton<CGlobalUI>.Instance.b2xReturn = bRuby2x;
        CSingleton<CGlobalUI>.Instance.iReserveReturn = m_iTargetStage;

        m_CUI.ActiveUI("Icon_return_reserve", true, false);

		// The goReturn popup may already be open underneath, so it is forced to redraw its reserve
		// section before this popup closes.
		CChildUI childUI = m_CUI.GetChildUI(CChildUI.EChildID.goReturn);
		if (childUI != null)
		{
			((CChildReturnUI)childUI).ResetDisplay();
		}

		m_CUI.RemovePopupUI();

    }

	/// <summary>
	/// Rebinds the press and release data with the current target, so handlers on m_CUI always see
	/// the latest stage. It then forces a refresh.
	/// </summary>
	void SetMagoCount()
	{
		string sPopupName = "_reserve";

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_mago_tears_view", sPopupName), m_CUI, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_mago_tears_view", sPopupName), "EH_btn_PressReserveMagoTears", UIButtonMessage.Trigger.OnPress);
		m_CUI.SetUIData(m_CUI.SbString("Btt_mago_tears_view", sPopupName), m_iTargetStage, UIButtonMessage.Trigger.OnPress);
		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_mago_tears_view", sPopupName), m_CUI, UIButtonMessage.Trigger.OnRelease);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_mago_tears_view", sPopupName), "EH_btn_ReleaseReserveMagoTears", UIButtonMessage.Trigger.OnRelease);
		m_CUI.SetUIData(m_CUI.SbString("Btt_mago_tears_view", sPopupName), m_iTargetStage, UIButtonMessage.Trigger.OnRelease);

		UpdatePlayTime(true);
	}


	void Update()
	{
		UpdatePlayTime();
	}

	void UpdatePlayTime(bool bForce = false)
	{
		// Runs at most once a second from Update unless bForce is set; unscaled time keeps the
		// timer running when the game's time scale changes.
		if (m_fUpdatePlayTime < Time.unscaledTime || bForce)
		{
			m_fUpdatePlayTime = Time.unscaledTime + 1.0f;
			string sPopupName = "_reserve";

			CUserInfo userinfo = CSingleton<CClient>.Instance.pUser.pUserInfo;


			CUnitControl unitcontroll = (CUnitControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_UNIT_CONTROL);
			BigInteger iMago = unitcontroll.GetFormulaValue(e_FormulaType.stageReturnPoint, m_iTargetStage);

			// Percentage bonus in hundredths: a stat of 25 gives 2500, so a base of 1000 gains
			// 1000*2500/10000 = 250. BigInteger division truncates.
			iMago += iMago * (int)CDefine.ToHalfAdjust(userinfo.GetOptionStats(CItem.e_OptionType.rebirthPointIncrease) * 100, 0) / 10000;

			int iItemCount = userinfo.GetItemCount(410004);
			int iSkinCount = userinfo.GetSkinCount();
			float fSkinRebirth = userinfo.GetOptionStats(CItem.e_OptionType.rebirthPointPetIncrease);
			if(iItemCount > 0 || iSkinCount > 0 || fSkinRebirth > 0)
			{
				CItemControl m_itemControlLogic = (CItemControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL);
				stEtcInfo Info = m_itemControlLogic.GetEtcInfo(410004);

				// Example: 2 items with fEtcValue 5, 3 skins and 0 pet bonus give 13, so
				// 1300/10000 adds 13% to the already-raised value; the bonuses compound.
				float fTotal = (iItemCount* Info.fEtcValue) + (iSkinCount * 1) + fSkinRebirth;

				iMago += iMago * (int)CDefine.ToHalfAdjust(fTotal * 100, 0) / 10000;
			}

			float fTearsUp = userinfo.GetBoost(stLiveItem.e_LiveType.tearsup, false);
			fTearsUp += userinfo.GetBoost(stLiveItem.e_LiveType.ultra_pack, false);
			if(fTearsUp > 0.0f)
			{
				// This boost uses a divisor of 100 instead of 10000: a boost of 1.5 gives 150, so
				// 1250 gains 1250*150/100 = 1875.
				iMago += iMago * (int)CDefine.ToHalfAdjust(fTearsUp * 100, 2) / 100;
			}

			m_CUI.EditUILabelText(m_CUI.SbString("Label_return_mago_num", sPopupName), m_CUI.SbString("+", m_CUI.InsertAlphabet(iMago.ToString())));

            BigInteger iRuby2xPoint = unitcontroll.GetFormulaValue(e_FormulaType.stageReturn2xRuby, m_iTargetStage);
            m_CUI.EditUILabelText(m_CUI.SbString("txt_return_ruby_num", sPopupName), m_CUI.InsertComma(iRuby2xPoint.ToString()));

            m_CUI.EditUILabelText(m_CUI.SbString("Label_now_stage_num", sPopupName), m_CUI.InsertComma(userinfo.iNowStage.ToString()));

			// Both return buttons stay disabled while the target is below stage 30.
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_return_ruby", sPopupName), m_iTargetStage >= 30);
			m_CUI.SetUIButtonEnabled(m_CUI.SbString("Btt_return", sPopupName), m_iTargetStage >= 30);
		}
	}

	public void SetReserveChangeValue()
	{
		string sPopupName = "_reserve";

		if (m_slider != null)
		{
			CUserInfo userinfo = CSingleton<CClient>.Instance.pUser.pUserInfo;
			// The result is truncated: a slider at 0.5 with a highest stage of 301 gives 150.
			m_iTargetStage = (int)(m_slider.value * userinfo.iTotalMaxStage);
			m_CUI.EditUILabelText(m_CUI.SbString("Label_target_stage_num", sPopupName), m_CUI.InsertComma(m_iTargetStage.ToString()));

			SetMagoCount();
		}
	}

	void EH_btn_ResrveMinus()
	{
		string sPopupName = "_reserve";

		if (m_slider != null)
		{
			CUserInfo userinfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

			// The plus and minus buttons change the target without moving the slider; only plus is
			// capped, at the highest stage reached.
			m_iTargetStage--;

			m_CUI.EditUILabelText(m_CUI.SbString("Label_target_stage_num", sPopupName), m_CUI.InsertComma(m_iTargetStage.ToString()));

			SetMagoCount();
		}
	}


	void EH_btn_ReservePlus()
	{
		string sPopupName = "_reserve";

		if (m_slider != null)
		{
			CUserInfo userinfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

			m_iTargetStage = Mathf.Min(m_iTargetStage + 1, userinfo.iTotalMaxStage);

			m_CUI.EditUILabelText(m_CUI.SbString("Label_target_stage_num", sPopupName), m_CUI.InsertComma(m_iTargetStage.ToString()));

			SetMagoCount();

		}
	}
}

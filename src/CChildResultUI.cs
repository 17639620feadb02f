using UnityEngine;

/// <summary>Battle result panel: won or lost, the stage's clear gold, and the way back to the main field.</summary>
public class CChildResultUI : CChildUI
{
	private bool m_bPVPPointSet = false;
	const string RESULT = "_result";

	/// <summary>Shows the panel; a won stage pays its clear gold (stage table 획득골드) once and saves.</summary>
	public void Start()
	{
		if (m_CUI.GetUI("popup_result_panel(Clone)" + RESULT) == null)
		{
			GameObject objUI = (GameObject)Instantiate(ResourceSwitcher.Load("Prefabs/UI/popup_result_panel"));
			m_CUI.AddDynamicUI(objUI.transform, "Anchor", RESULT);
		}

		CGameMode pGameMode = CSingleton<CClient>.Instance.pGameMode;
		CMapControl pMapControl = (CMapControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT);
		stMapInfo sMapInfo = pMapControl.GetMapInfo(pGameMode.iSelectMap);
		bool bWin = pGameMode.bWin && pGameMode.bLose == false;

		m_CUI.EditUILabelText(m_CUI.SbString("txt_result_title", RESULT), sMapInfo.strName + (bWin ? " Clear" : " Fail"));
		m_CUI.EditUILabelText(m_CUI.SbString("txt_result_gold", RESULT), bWin ? sMapInfo.iStageGold.ToString() : "0");
		if (bWin && sMapInfo.iStageGold > 0)
		{
			CSingleton<CClient>.Instance.pUser.pUserInfo.AddGold(sMapInfo.iStageGold);
			CSingleton<CFileControl>.Instance.SaveFile(false, false);
		}

		m_CUI.EditButtonLinkScript(m_CUI.SbString("Btt_result_ok", RESULT), this, UIButtonMessage.Trigger.OnClick);
		m_CUI.EditButtonLinkFunction(m_CUI.SbString("Btt_result_ok", RESULT), "EH_btn_ResultOK", UIButtonMessage.Trigger.OnClick);
	}

	void EH_btn_ResultOK()
	{
		Escape();
	}

	/// <summary>Back to the main field (as the OK button).</summary>
	public override bool Escape()
	{
		m_CUI.EH_btn_PlayGoMain();
		return true;
	}

	/// <summary>Marks that the server's PvP points for this result have arrived.</summary>
	public void SetPVPPointSet()
	{
		m_bPVPPointSet = true;
	}

	/// <summary>In auto play, once the points are in, the result closes by itself (as Escape does).</summary>
	public void ResultAutoPopup()
	{
		if (m_bPVPPointSet)
			Escape();
	}
}

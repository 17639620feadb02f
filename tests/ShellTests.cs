using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestSetup;

// The shell's jobs, played from the start through the host as a player would.
public class ShellTests : IDisposable
{
	static string SaveDir => CSingleton<CFileControl>.Instance.GetAndroidFilePath();

	static bool On(string strName) => GameHost.FindActive(strName).GetComponent<UIToggle>().value;

	public void Dispose()
	{
		Time.timeScale = 1f;
		try { Directory.Delete(GameHost.RunDir, true); } catch (IOException) { }
	}

	[Fact]
	public void Boot_ShowsPlayOnTheTitle()
	{
		Boot();
		Assert.Equal("Title", GameHost.Scene);
		Assert.True(Shows("Btt_langage") && Shows("Btt_cloud"));
		Assert.NotEqual(0L, CSingleton<CClient>.Instance.pUser.lUserSeq);
	}

	[Fact] // on a phone whose language writes decimal commas (de-DE): the tables' decimals read as on any other phone
	public void Boot_CommaDecimalPhone_ReadsTheTablesAlike()
	{
		Func<float[]> cards = () => Control<CCardControl>(CControl.EControlID.CI_CARD_CONTROL).dicCardInfo.Values.SelectMany(c => new[] { c.fGoldUp, c.fModelSize, c.fSpeedMS, c.fAttackRange }).ToArray();
		Boot();
		float[] arrCards = cards();
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Boot();
			Assert.Equal(arrCards, cards());
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void Play_FirstAccountGetsHeroesAndSeesTheOpening()
	{
		Boot();
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => GameHost.Scene == "Opening"), GameHost.Screen());
		Assert.True(User.CheckCharacter(0) && User.CheckCharacter(1));
		Assert.Equal(10, User.iLife);
		Assert.True(User.bFlagOpening);
		Assert.NotEmpty(Directory.GetFiles(SaveDir, "link*.lkt"));
	}

	[Fact]
	public void Opening_TapFlushesThenAdvances_SkipLoadsTheGame()
	{
		Boot();	// the tables are read (with WWW, as on the phone) at the title
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => GameHost.Scene == "Opening"), GameHost.Screen());
		Assert.Equal("Lucy", Label("txt_opening_name_ex"));
		GameHost.Run("tap");
		Assert.Contains("Hunters, the monsters are coming!", GameHost.Screen());
		Assert.Equal("Lucy", Label("txt_opening_name_ex"));
		GameHost.Run("tap");
		Assert.Equal("Crow", Label("txt_opening_name_ex"));
		GameHost.Run("click Btt_opening_skip");
		Assert.True(Until(() => GameHost.Scene == "Loading"), GameHost.Screen());
		Assert.True(Until(() => Shows("Loading_set_txt_loading") && Label("Loading_set_txt_loading").StartsWith("Loading...")));
		Assert.True(Until(() => GameHost.Scene == "GamePlay"), GameHost.Screen());
	}

	[Fact] // a player's ending credits scroll (a tap toggles 4x speed), then the game goes on to the main map
	public void Ending_TapTogglesFourTimesSpeed_TheEndLeadsToTheMainMap()
	{
		Lobby();
		Control<CMapControl>(CControl.EControlID.CI_START_INIT).SetClearMap(new stClearMapInfo { iMapIndex = 10490, iClearCount = 1 });
		GameHost.Run("quit");
		Restart("Ending");
		GameHost.Frames(3);
		Assert.False(Shows("Btt_skip"));   // one clear of the last map: no skip
		float fStart = GameHost.FindActive("txt_staff").transform.localPosition.y;
		GameHost.Run("tap");
		Assert.Equal(4f, Time.timeScale);
		GameHost.Run("tap");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Until(() => GameHost.Scene != "Ending" || GameHost.FindActive("txt_staff").transform.localPosition.y > fStart));
		Assert.True(Until(() => GameHost.Scene == "GamePlay" && Shows("Btt_option"), 3000), GameHost.Screen());
		Assert.Equal(1010, CSingleton<CClient>.Instance.pGameMode.iSelectMap);
	}

	[Fact] // a pick of the language in use keeps it but still saves; another pick relabels.
	public void Language_PickRelabelsAndSaves()
	{
		Boot();
		Assert.Equal(COptionControl.E_LANG.LANG_KOR, Option.eLang);
		string strAccount = Path.Combine(SaveDir, "account.lkt");
		File.Delete(strAccount);
		GameHost.Run("click Btt_langage");
		GameHost.Run("click Btt_langage_kor_lang");
		Assert.Equal(COptionControl.E_LANG.LANG_KOR, Option.eLang);
		Assert.True(File.Exists(strAccount));
		GameHost.Run("click Btt_langage");
		GameHost.Run("click Btt_langage_eng_lang");
		Assert.Equal(COptionControl.E_LANG.LANG_ENG, Option.eLang);
		Assert.False(Shows("Btt_langage_eng_lang"));
		Assert.True(Shows("title_bg_eng") && !Shows("title_bg"));
		Assert.Equal("English", Label("Label_flag"));
	}

	[Fact] // every row of the lobby's options changes its option, and the next run's options show it
	public void Options_EveryRowChangesItsOption_TheNextRunKeepsIt()
	{
		Lobby();
		GameHost.Run("click Btt_option");
		Assert.True(Until(() => Shows("BGM_Checkbox01") && On("BGM_Checkbox01") && On("control_Checkbox02")), GameHost.Screen());
		foreach (string strRow in new[] { "BGM_Checkbox02", "event_Checkbox02", "graphic_Checkbox03", "control_Checkbox01", "Vibration_Checkbox01", "text_effect_Checkbox01", "camera_effect_Checkbox01" })
		{
			GameHost.Run("click " + strRow);
			// Each pair (the graphic row: three) shows one box on.
			foreach (string strPair in new[] { "BGM", "FXS", "event", "graphic", "control", "Vibration", "text_effect", "camera_effect" })
				Assert.Single(new[] { "1", "2", "3" }, i => Shows(strPair + "_Checkbox0" + i) && On(strPair + "_Checkbox0" + i));
		}
		// Music off also turns the effects off.
		Assert.Equal(COptionControl.E_FX.FX_OFF, Option.eFx);
		GameHost.Run("click Btt_close");
		Assert.False(Shows("BGM_Checkbox01"));

		Title();
		EnterField();
		GameHost.Run("click Btt_option");
		string[] arrOn = { "BGM_Checkbox02", "FXS_Checkbox02", "event_Checkbox02", "graphic_Checkbox03", "control_Checkbox01", "Vibration_Checkbox01", "text_effect_Checkbox02", "camera_effect_Checkbox02" };
		Assert.True(Until(() => Shows("BGM_Checkbox02") && Array.TrueForAll(arrOn, On)), GameHost.Screen());
		Assert.False(On("BGM_Checkbox01") || On("graphic_Checkbox02") || On("control_Checkbox02") || On("text_effect_Checkbox01") || On("camera_effect_Checkbox01"));
		Assert.Equal(COptionControl.E_VIBRATE.VIBRATE_ON, Option.eVibrate);
		Assert.Equal(COptionControl.E_CAMERA_SHAKE.CAMERA_SHAKE_OFF, Option.eCameraShake);
	}

	[Fact] // a language and the music chosen in one run show on the next run's title (its flag label, its art, no title music)
	public void Account_LanguageAndMusicChosenShowOnTheNextTitle()
	{
		Boot();
		GameHost.Run("click Btt_langage");
		GameHost.Run("click Btt_langage_eng_lang");
		EnterField();
		GameHost.Run("click Btt_option");
		Assert.True(Until(() => Shows("BGM_Checkbox02")), GameHost.Screen());
		GameHost.Run("click BGM_Checkbox02");

		Title();
		Assert.Equal("English", Label("Label_flag"));
		Assert.True(Shows("title_bg_eng") && !Shows("title_bg"));
		Assert.DoesNotContain("plays bgm_title", GameHost.Screen());
	}

	[Fact] // the options' cloud save signs in and uploads, cloud load brings it back; logout asks OK or No; a new install on this device gets the save back
	public void Cloud_SaveSignsInAndUploads_LoadBringsItBack_LogoutAsks_NewInstallGetsItBack()
	{
		// A device of its own, a new account on the shared servers.
		string strDevice = Guid.NewGuid().ToString("N");
		Start();
		CSingleton<CGlobalUI>.Instance.m_strDeviceID = strDevice;
		Assert.True(Until(() => Shows("Btt_play")), GameHost.Screen());
		long lSeq = CSingleton<CClient>.Instance.pUser.lUserSeq;
		EnterField();
		Assert.True(Until(() => User.iNowStage >= 5, 3000), GameHost.Screen());   // progress the player has made
		GameHost.Run("click Btt_option");
		Assert.True(Until(() => Shows("Btt_cloud_save_menu")), GameHost.Screen());
		GameHost.Run("click Btt_cloud_save_menu");
		Assert.True(Until(() => Shows("txt_popup_set_ok_contents9999")), GameHost.Screen());
		Assert.Equal("Cloud save complete.", Label("txt_popup_set_ok_contents9999"));
		string strStage = Label("txt_stage_number"), strGold = User.biGold.ToString();
		int iStage = User.iNowStage;
		Assert.Contains("iNowStage=\"" + User.iNowStage + "\"", StandInServers.State.GetUser(lSeq).strSave);
		GameHost.Run("click Btt_popup_set_ok9999");
		GameHost.Run("click Btt_cloud_close");   // the cloud panel with the save's time
		GameHost.Run("click Btt_close");   // no wait popup is left on the stack: one click closes the options
		Assert.False(Shows("Btt_cloud_save_menu"));
		// Play goes on; the cloud load brings the saved stage and gold back, kept locally, however long the popup stays.
		Assert.True(Until(() => User.iNowStage >= 12, 3000), GameHost.Screen());
		GameHost.Run("click Btt_option");
		GameHost.Run("click Btt_cloud_load_menu");
		Assert.True(Until(() => Shows("txt_popup_set_ok_contents9999")), GameHost.Screen());
		Assert.Equal("Cloud load complete.", Label("txt_popup_set_ok_contents9999"));
		GameHost.Frames(300);
		GameHost.Run("click Btt_popup_set_ok9999");
		Assert.True(Until(() => Shows("Btt_play")), GameHost.Screen());
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => GameHost.Scene == "GamePlay" && Shows("txt_stage_number") && Label("txt_stage_number") != ""), GameHost.Screen());
		Assert.Equal(strStage, Label("txt_stage_number"));
		Assert.Equal(strGold, Label("gold_game_count"));
		Restart();
		CSingleton<CGlobalUI>.Instance.m_strDeviceID = strDevice;
		Assert.True(Until(() => Shows("Btt_play")), GameHost.Screen());
		Assert.Equal(iStage, User.iNowStage);   // the save the load wrote, read again at the title
		EnterField();
		GameHost.Frames(300);	// the loaded line-up takes the field at the next stage
		GameHost.Run("click Btt_option");
		Assert.True(Until(() => Shows("Label_login_google")), GameHost.Screen());
		// A new game signs in again: the first click signs in, the next asks.
		Assert.Equal("Log in", Label("Label_login_google"));
		GameHost.Run("click Btt_google_logout");
		Assert.Equal("Log out", Label("Label_login_google"));

		GameHost.Run("click Btt_google_logout");
		Assert.Equal("Do you want to log out?", Label("txt_popup_set_ok_no_contents9999"));
		GameHost.Run("click Btt_popup_set_ok_no_no9999");
		Assert.True(CSingleton<CClient>.Instance.IsSociallocalUserauthenticated());
		GameHost.Run("click Btt_google_logout");
		GameHost.Run("click Btt_popup_set_ok_no_ok9999");
		Assert.False(CSingleton<CClient>.Instance.IsSociallocalUserauthenticated());
		Assert.Equal("Log in", Label("Label_login_google"));
		// Facebook: the first click signs in, the next asks.
		GameHost.Run("click Btt_facebook_logout");
		Assert.Equal("Log out", Label("Label_login_facebook"));
		GameHost.Run("click Btt_facebook_logout");
		GameHost.Run("click Btt_popup_set_ok_no_ok9999");
		Assert.Equal("Log in", Label("Label_login_facebook"));

		Start();
		CSingleton<CGlobalUI>.Instance.m_strDeviceID = strDevice;
		Assert.True(Until(() => "Stage " + User.iNowStage == strStage), GameHost.Screen());
		Assert.Equal(lSeq, CSingleton<CClient>.Instance.pUser.lUserSeq);
	}

	[Fact]
	public void Tutorial_HintShowsOnceSavedWithTheUserThenExpires()
	{
		Boot();
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => GameHost.Scene == "Opening"));
		int iSaves = Directory.GetFiles(SaveDir, "link*.lkt").Length;
		var pTutorial = Control<CTutorialControl>(CControl.EControlID.CI_TUTORIAL_CONTROL);
		var eHint = stSimpleTutorial.e_Type.ui_exp_quest;
		pTutorial.ProcessSimpleTutorial(eHint);
		Assert.True(pTutorial.CheckSimpleTutorialProcess(eHint));
		Assert.True(User.CheckSimpleTutorial((int)eHint));
		Assert.True(Directory.GetFiles(SaveDir, "link*.lkt").Length > iSaves);
		Assert.True(Until(() => !pTutorial.CheckSimpleTutorialProcess(eHint)));
		pTutorial.ProcessSimpleTutorial(eHint);
		Assert.False(pTutorial.CheckSimpleTutorialProcess(eHint));
	}

	[Fact] // a talk tutorial starts on a screen once its condition holds (a hero at level 10), taps advance it, the end saves it with the user
	public void Tutorial_TalkStartsWhenDue_TapsAdvance_EndSavesIt()
	{
		Boot();
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => GameHost.Scene == "Opening"));
		GameHost.Run("click Btt_opening_skip");
		Assert.True(Until(() => GameHost.Scene == "GamePlay" && Shows("Btt_option")), GameHost.Screen());
		var pTutorial = Control<CTutorialControl>(CControl.EControlID.CI_TUTORIAL_CONTROL);
		Assert.Equal(0, pTutorial.CheckTutorialEvent(true));
		User.GetCharacter(0).iLevel = 10;
		GameHost.Run("click Btt_option");   // the screen changes: its tutorials are checked
		Assert.True(Until(() => Shows("Btt_next_talktalkBox")), GameHost.Screen());
		Assert.Equal(0f, Time.timeScale);
		GameHost.Run("click Btt_next_talktalkBox");   // flushes the typing line
		Assert.Contains("Level 10!", GameHost.Screen());
		GameHost.Run("click Btt_next_talktalkBox");
		GameHost.Run("click Btt_next_talktalkBox");
		Assert.Contains("Then let us hunt", GameHost.Screen());
		GameHost.Run("click Btt_next_talktalkBox");
		Assert.False(Shows("Btt_next_talktalkBox"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains(30001, User.lstTutorial[stTutorial.e_Type.char_level]);
		Assert.True(pTutorial.CheckDoneTutorial(30001));
		Assert.Equal(0, pTutorial.CheckTutorialEvent(true));
	}

	[Fact] // the pause panel's community button opens the notice, its close button closes it
	public void Notice_OpensAndCloses()
	{
		Lobby();
		Click("Btt_stop");
		Click("Btt_stop_Communitystop");
		Assert.True(Shows("Btt_notice_close"));
		Click("Btt_notice_close");
		Assert.False(Shows("Btt_notice_close"));
		Assert.Equal(1, UI.PopupUICount());   // the pause panel
	}

	[Fact]
	public void SystemMessages_ShowThenGo_MaintenanceCountdownStopsTheGame()
	{
		Boot();
		var pMessage = Control<CSystemMessageControl>(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
		pMessage.Add(E_SYS_MESSAGE.centerItem, 0.5f, "Hello hunters");
		Assert.True(Until(() => GameHost.Screen().Contains("Hello hunters")));
		Assert.True(Until(() => !GameHost.Screen().Contains("Hello hunters")));
		pMessage.SetServerCheckTime(true, DateTime.Now, 2, "Maintenance now", (byte)E_SERVERCHECK_STATE.kServerCheck);
		Assert.True(Until(() => Time.timeScale == 0f, 3000), GameHost.Screen());
		Assert.Equal("Maintenance now", Label("txt_popup_set_ok_contents9999"));
	}

	[Fact] // `ui` lists what plays: the title's music, then the field's music and its fight's effects
	public void Sound_UiShowsEachScenesMusicAndTheFightsEffects()
	{
		Boot();
		Assert.True(Until(() => GameHost.Screen().Contains(" plays bgm_title_0")), GameHost.Screen());
		EnterField();
		Assert.True(Until(() => GameHost.Screen().Contains("bgm_stage1 plays bgm_stage1")), GameHost.Screen());
		Assert.True(Until(() => System.Text.RegularExpressions.Regex.IsMatch(GameHost.Screen(), @"_(shoot|hit|die|attack) plays")), GameHost.Screen());
	}

	[Fact] // the host starts the Editor scene with the client ready; its sound files load, play, stop and go
	public void SoundEditor_LoadPlayStopDelete()
	{
		Start("Editor");
		Assert.True(Until(() => Shows("txt_select_sound_file1")), GameHost.Screen());
		Assert.Equal("bgm_title_01", Label("txt_select_sound_file1"));
		GameHost.Run("click btt_select_sound_file1");
		GameHost.Run("click btt_load_sound_soundeditor");
		Assert.Equal("bgm_title_01", Label("txt_control_sound_file0"));
		GameHost.Run("click btt_play_sound_soundeditor");
		Assert.True(Until(() => Shows("control_sound_play_image0")));
		Assert.Contains("plays bgm_title_01", GameHost.Screen());
		GameHost.Run("click btt_stop_sound_soundeditor");
		Assert.True(Until(() => !Shows("control_sound_play_image0")));
		GameHost.Run("click btt_delete_sound_soundeditor");
		Assert.True(Until(() => !Shows("txt_control_sound_file0")));
	}

	[Fact]
	public void Popups_StackAndClose()
	{
		Boot();
		CGlobalUI pGlobal = CSingleton<CGlobalUI>.Instance;
		string strOk = pGlobal.NGUIPopupSetOk("First", null, "EH_btn_popup_set_ok_OK", UI);
		string strOkNo = pGlobal.NGUIPopupSetOkNo("Sure?", null, "EH_btn_popup_set_ok_no_OK", "EH_btn_popup_set_ok_no_NO", UI, UI, UI);
		Assert.Equal(-300f, UI.GetUI(strOk).transform.localPosition.z);
		Assert.Equal(-600f, UI.GetUI(strOkNo).transform.localPosition.z);
		Assert.Equal(20, UI.GetUI(strOkNo).GetComponent<UIPanel>().depth);
		Assert.Equal("Sure?", Label("txt_popup_set_ok_no_contents9999"));
		GameHost.Run("click Btt_popup_set_ok_no_no9999");
		Assert.Equal(1, UI.PopupUICount());
		// The OK popup is one instance: asking again relabels it and stays one popup.
		Assert.Equal(strOk, pGlobal.NGUIPopupSetOk("Second", null, "EH_btn_popup_set_ok_OK", UI));
		Assert.Equal("Second", Label("txt_popup_set_ok_contents9999"));
		Assert.Equal(1, UI.PopupUICount());
		GameHost.Run("click Btt_popup_set_ok9999");
		Assert.Equal(0, UI.PopupUICount());
		Assert.False(Shows("txt_popup_set_ok_contents9999"));
	}

	// Rules the jobs rest on.

	[Fact] // CEndingUI.Start: the skip button only for a player whose save (read before the scene starts) has the last map (10490) cleared twice; it goes on to the main map.
	public void Ending_SkipShownAfterTheSecondClear_AndLeaves()
	{
		Lobby();
		Control<CMapControl>(CControl.EControlID.CI_START_INIT).SetClearMap(new stClearMapInfo { iMapIndex = 10490, iClearCount = 2 });
		GameHost.Run("quit");
		Restart("Ending");
		GameHost.Frames(2);
		Assert.True(Shows("Btt_skip"));
		GameHost.Run("click Btt_skip");
		Assert.True(Until(() => GameHost.Scene == "GamePlay" && Shows("Btt_option"), 3000), GameHost.Screen());
	}

	[Fact] // CTitleUI.NextScene: the first account is set up once and sees the opening once; later plays go to the game.
	public void Play_SecondTimeSkipsTheOpening()
	{
		Boot();
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => GameHost.Scene == "Opening"));
		User.SetLife(3);
		UI.StartCoroutine(UI.LoadScene(CDefine.strSceneTitle));
		Assert.True(Until(() => GameHost.Scene == "Title" && Shows("Btt_play")), GameHost.Screen());
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => GameHost.Scene == "Loading"), GameHost.Screen());
		Assert.Equal(3, User.iLife);
	}

	[Fact] // CSystemMessageControl.Add: the same centre text again extends the shown message instead of stacking a second.
	public void SystemMessage_RepeatedTextDoesNotStack()
	{
		Boot();
		var pMessage = Control<CSystemMessageControl>(CControl.EControlID.CI_SYSTEM_MESSAGE_CONTROL);
		pMessage.Add(E_SYS_MESSAGE.centerItem, 1f, "Gold +100");
		Assert.True(Until(() => GameHost.Screen().Contains("Gold +100")));
		pMessage.Add(E_SYS_MESSAGE.centerItem, 1f, "Gold +100");
		GameHost.Frames(10);
		string strScreen = GameHost.Screen();
		Assert.Equal(strScreen.IndexOf("Gold +100"), strScreen.LastIndexOf("Gold +100"));
	}

	[Fact] // CUI.AddChildUI: one panel per ID, and a second request within 0.1 s is dropped.
	public void ChildPanel_OpensOnce()
	{
		Boot();
		UI.AddChildUI(CChildUI.EChildID.selectLanguage);
		UI.AddChildUI(CChildUI.EChildID.selectLanguage);
		GameHost.Frames(10);
		UI.AddChildUI(CChildUI.EChildID.selectLanguage);
		GameHost.Frames(2);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(CChildSelectLanguageUI)));
		Assert.Equal(1, UI.PopupUICount());
		GameHost.Run("click Btt_close_lang");
		Assert.Equal(0, UI.PopupUICount());
		Assert.Null(UI.GetChildUI(CChildUI.EChildID.selectLanguage));
	}
}

using System;
using System.IO;
using Xunit;
using static TestSetup;

// The lobby (the GamePlay scene on the main field), reached from the start through the host as a player would.
public class LobbyTests : IDisposable
{
	public void Dispose()
	{
		try { Directory.Delete(GameHost.RunDir, true); } catch (IOException) { }
	}

	[Fact] // the wallet, the stage and the team slots follow the play; a lobby button opens its panel and its close button closes it
	public void Lobby_WalletStageAndLevelsFollowThePlay_OptionOpensAndCloses()
	{
		Lobby();
		string strGold = Label("gold_game_count"), strStage = Label("txt_stage_number");
		Assert.Equal(User.GetCash().ToString(), Label("ruby_game_count"));
		Assert.Equal(User.iLife + "/10", Label("life_count"));
		Assert.Equal("Lv.1", Label("ui_btt_Lv_num0"));
		Assert.Equal("Lv.1", Label("ui_btt_Lv_num1"));

		GameHost.Run("frames 600");
		Assert.NotEqual(strGold, Label("gold_game_count"));
		Assert.NotEqual(strStage, Label("txt_stage_number"));
		Assert.Equal("Stage " + User.iNowStage, Label("txt_stage_number"));
		// The first slot's level bought with the gold the play brought in (not while a boss makes its entrance).
		Assert.True(Until(() => CSingleton<CState>.Instance.EventState == CState.E_EVENT_STATES.ESTATE_PLAYING), GameHost.Screen());
		GameHost.Run("press btt_lvup_set0");
		GameHost.Run("release btt_lvup_set0");
		Assert.Equal("Lv." + User.GetCharacter(0).iLevel, Label("ui_btt_Lv_num0"));
		Assert.NotEqual("Lv.1", Label("ui_btt_Lv_num0"));

		GameHost.Run("click Btt_option");
		Assert.True(Shows("Btt_close") && Shows("Btt_langage"), GameHost.Screen());
		GameHost.Run("click Btt_close");
		Assert.False(Shows("Btt_langage"), GameHost.Screen());
	}
}

using System;
using System.IO;
using ScottGarland;
using UnityEngine;
using Xunit;

// The economy jobs (M3-M25), played through the game's own panels from a loaded game:
// each panel is opened as the lobby opens it (CUI.AddChildUI) and driven by typed clicks.
public class EconomyTests : IDisposable
{
	public void Dispose() { StandInServers.TestClockShift = TimeSpan.Zero; }

	static CClient Client => CSingleton<CClient>.Instance;
	static CUserInfo User => Client.pUser.pUserInfo;
	static CUI UI => Client.Control(CControl.EControlID.CI_OPTION_CONTROL).pUI;
	static string s_strDir;

	static bool Until(Func<bool> done, int iFrames = 600) => Wait.Until(done, iFrames, () => GameHost.Frames(1));

	// The game from the start: the title loads (tables, save, the title's checks), Play logs in
	// and leads through the opening to the lobby (the GamePlay scene), whose CUI opens the panels.
	static void Lobby()
	{
		s_strDir = Path.Combine(Path.GetTempPath(), "econtests", Guid.NewGuid().ToString("N"));
		Title();
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => GameHost.Scene == "GamePlay" && UI is CGamePlayUI, 3000), GameHost.Screen());
	}

	static void Title()
	{
		GameHost.Start(s_strDir);
		Assert.True(Until(() => GameHost.FindActive("Btt_play") != null), GameHost.Screen());
	}

	// What the next run of the game reads back from the save.
	static T Saved<T>(Func<T> read)
	{
		Title();
		return read();
	}

	static T Open<T>(CChildUI.EChildID e) where T : CChildUI
	{
		UI.AddChildUI(e);
		GameHost.Frames(5);
		return (T)UI.GetChildUI(e);
	}

	// The dungeon list of zone 0 (open every day), as the dungeon panel opens it.
	static void OpenDungeons()
	{
		UI.AddChildUI(CChildUI.EChildID.goDungeonDetail);
		((CChildGoDungeonDetailUI)UI.GetChildUI(CChildUI.EChildID.goDungeonDetail)).SetUsZoneNo(0);
		GameHost.Frames(5);
	}

	// A return (rebirth) from stage 60 through the return panel.
	static void ReturnFromStage60()
	{
		User.iNowMaxStage = 60;
		User.iNowStage = 60;
		Open<CChildReturnUI>(CChildUI.EChildID.goReturn);
		int iCount = User.iReturnCount;
		Click("Btt_return_return");
		Assert.True(Until(() => User.iReturnCount == iCount + 1, 200));
		UI.DestroyChildUI(CChildUI.EChildID.goReturn);
		GameHost.Frames(5);
	}

	static void Click(string strName)
	{
		string s = GameHost.Run("click " + strName);
		Assert.True(s == string.Empty, s + GameHost.Screen());
	}

	[Fact] // M3: a hero, a PvP life, a return ticket and a special item bought with ruby
	public void BuyWithRuby_TakesThePriceAndGrants()
	{
		Lobby();
		User.AddCash(2000 - User.GetCash());
		Open<CChildShopHeroUI>(CChildUI.EChildID.shopHero);
		Click("Btt_hero_cash01");
		Click("Btt_shop_buy_item_item");
		Assert.Equal(1000, User.GetCash());
		Assert.True(User.CheckCharacter(2));

		int iLife = User.iLife;
		Open<CChildChargeTicketUI>(CChildUI.EChildID.chargeTicket);
		Click("Btt_charge_pvp_pvpCharge");
		Assert.Equal((700, iLife + 1), (User.GetCash(), User.iLife));

		Open<CChildReserveReturnTicketUI>(CChildUI.EChildID.returnreserveticket);
		Click("Btt_charge_return_reserve_reserveTicket");
		Assert.Equal((400, 1), (User.GetCash(), User.GetItemCount(899978)));

		Open<CChildShopSpecialUI>(CChildUI.EChildID.shopSpecial);   // a life stone: 100 ruby, +100 per stone held
		Click("btt_buy_special0");
		Click("Btt_shop_buy_item_item");
		Assert.Equal((300, 1, iLife + 2), (User.GetCash(), User.GetItemCount(410003), User.iLife));
		Click("btt_buy_special0");
		Click("Btt_shop_buy_item_item");
		Assert.Equal((100, 2), (User.GetCash(), User.GetItemCount(410003)));
		Assert.Equal((100, 1, 2, true), Saved(() => (User.GetCash(), User.GetItemCount(899978), User.GetItemCount(410003), User.CheckCharacter(2))));
	}

	[Fact] // M4: the free pull first, then one for ruby with its mileage
	public void EquipGacha_FreePullThenRuby()
	{
		Lobby();
		User.AddCash(500 - User.GetCash());
		Open<CChildShopEquipUI>(CChildUI.EChildID.shopEquip);
		int iItems = User.GetItemCount(510001) + User.GetItemCount(510002);
		Click("Btt_equip_cash_free");
		Assert.Equal(500, User.GetCash());
		Assert.Equal(iItems + 1, User.GetItemCount(510001) + User.GetItemCount(510002));
		Assert.Equal(0, User.GetItemCount(431007));

		Click("Btt_equip_cash01");
		Click("Btt_shop_buy_item_item");
		Assert.Equal(400, User.GetCash());
		Assert.Equal(iItems + 2, User.GetItemCount(510001) + User.GetItemCount(510002));
		Assert.Equal(1, User.GetItemCount(431007));
		Assert.Equal((400, 1), Saved(() => (User.GetCash(), User.GetItemCount(431007))));
	}

	[Fact] // M5: the free relic pull, then ten for ruby
	public void RelicGacha_FreePullThenTenForRuby()
	{
		Lobby();
		User.AddCash(1000 - User.GetCash());
		Open<CChildCollectionArtifactUI>(CChildUI.EChildID.collectionArtifact);
		Func<int> relics = () => User.GetItemCount(110001) + User.GetItemCount(110002);
		Click("Btt_shop_cash_free_collection");
		Assert.Equal((1000, 1), (User.GetCash(), relics()));

		Click("Btt_shop_cash02_collection");
		Click("Btt_shop_buy_item_item");
		Assert.Equal((100, 11), (User.GetCash(), relics()));
		Assert.Equal((100, 11), Saved(() => (User.GetCash(), relics())));
	}

	[Fact] // M6: boxes opened with tickets; a medal purchase the server refuses is rolled back
	public void EquipBox_OpensTicketsAndRollsBackARefusedBuy()
	{
		Lobby();
		User.SummonFree("equip");
		User.AddItem(431006, 3);
		var biGold = User.biGold;
		Open<CChildShopEquipUI>(CChildUI.EChildID.shopEquip);
		Click("Btt_equip_cash_ticket");
		GameHost.Run("press Btt_max_sell");
		Click("Btt_shop_sell_item_sell");
		Assert.Equal(0, User.GetItemCount(431006));
		Assert.Equal(3, User.GetItemCount(510001) + User.GetItemCount(510002));
		// Three mileage against a bar of one (the table's): two bars pay out the 431005 set (100 gold each).
		Assert.Equal(1, User.GetItemCount(431007));
		Assert.Equal(biGold + 200, User.biGold);
		Assert.Null(UI.GetChildUI(CChildUI.EChildID.equipBox));

		// The server holds no medals for this player, so itemremove fails.
		User.AddItem(899993, 30);
		UI.AddChildUI(CChildUI.EChildID.equipBox);
		((CChildEquipBoxUI)UI.GetChildUI(CChildUI.EChildID.equipBox)).SetData(1001, "equip");
		GameHost.Frames(3);
		GameHost.Run("press Btt_max_sell");
		Click("Btt_shop_sell_item_sell");
		Assert.True(Until(() => UI.GetUI("popup_set_ok(Clone)") != null || User.GetItemCount(899993) == 30, 200));
		Assert.Equal(30, User.GetItemCount(899993));
		Assert.Equal((0, 30), Saved(() => (User.GetItemCount(431006), User.GetItemCount(899993))));
	}

	[Fact] // M7: one mail claimed from its row, the rest with "receive all" but the hero chooser, which grants the hero picked
	public void Mail_ReceiveOneThenAll()
	{
		Lobby();
		DateTime dtEnd = DateTime.Now.AddDays(7);
		var biGold = User.biGold;
		int iStones = User.GetItemCount(410003);
		User.SendMail(0, "hero", 470002, 1, dtEnd);   // a hero chooser
		User.SendMail(0, "gold", 899998, 500, dtEnd);
		User.SendMail(0, "stones", 410003, 2, dtEnd);
		User.SendMail(0, "ruby", 899999, 30, dtEnd);
		int iCash = User.GetCash();
		Func<int> open = () => User.GetMail(true).FindAll(m => !m.bReceive && Array.IndexOf(new[] { "hero", "gold", "stones", "ruby" }, m.strTitle) >= 0).Count;
		Open<CChildMailUI>(CChildUI.EChildID.mail);
		Click("Btt_get_ok0");
		Assert.Equal(3, open());

		Click("Btt_mail_receive_mail");   // all but the chooser
		Assert.False(User.GetMail(true).Find(m => m.strTitle == "hero").bReceive);
		Assert.Equal((biGold + 500, iStones + 2, iCash + 30), (User.biGold, User.GetItemCount(410003), User.GetCash()));

		Click("Btt_get_ok0");             // the chooser: pick Freyja
		Click("btt_hunter_select1");     // row 0 is the ruby choice
		Click("Btt_hunter_select_ok_hunter_select");
		Assert.True(User.CheckCharacter(2));
		Assert.Equal(0, open());
		Assert.Equal((iStones + 2, iCash + 30, true), Saved(() => (User.GetItemCount(410003), User.GetCash(), User.CheckCharacter(2))));
	}

	[Fact] // M8: the first check-in of a server day mails that day's reward once
	public void DailyCheck_MailsTheDaysRewardOnce()
	{
		Lobby();
		int iToday = int.Parse(CSingletonMono<CWebManager>.newInstance.GetServerTime2().ToString("yyyyMMdd"));
		Func<int> dailyMails = () => User.GetMail(true).FindAll(m => m.iDateKey == iToday && m.btDateType == 100).Count;
		if (UI.GetChildUI(CChildUI.EChildID.dailyCheck) == null)
			Open<CChildDailyCheckUI>(CChildUI.EChildID.dailyCheck);
		Assert.Equal((1, 1, iToday), (dailyMails(), (int)User.btLoginReward, User.iDateKey));
		Assert.Equal("100", User.GetMail(true).Find(m => m.btDateType == 100).iItemCount.ToString());

		UI.DestroyChildUI(CChildUI.EChildID.dailyCheck);
		GameHost.Frames(5);
		Open<CChildDailyCheckUI>(CChildUI.EChildID.dailyCheck);
		Assert.Equal((1, 1), (dailyMails(), (int)User.btLoginReward));
		Assert.Equal((1, 1, iToday), Saved(() => (dailyMails(), (int)User.btLoginReward, User.iDateKey)));
	}

	[Fact] // M9: the reward popup grants the cleared quest's reward
	public void QuestReward_GrantsTheClearedQuestsReward()
	{
		Lobby();
		var quests = (CQuestControl)Client.Control(CControl.EControlID.CI_QUEST_CONTROL);
		Open<CChildCollectionArtifactUI>(CChildUI.EChildID.collectionArtifact);
		Click("Btt_shop_cash_free_collection");   // a ruby pull clears quest 5 (gachaCash x1: 20 ruby)
		while (quests.GetReservReward() != null && quests.GetReservReward().iIndex != 5)
			quests.RemoveReservReward();
		Assert.NotNull(quests.GetReservReward());
		int iCash = User.GetCash();
		Open<CChildQuestRewrd>(CChildUI.EChildID.questReward);
		Click("Btt_quest_reward_getreservReward");
		Assert.Equal(iCash + 20, User.GetCash());
		Assert.True(User.QuestProcessInfo(5).bReward);
		Assert.Equal(iCash + 20, Saved(() => User.GetCash()));
	}

	[Fact] // M10: once signed in to Google Play, the refresh unlocks the hunter-rank achievement that is reached
	public void Achievements_SignedInReportsTheReachedRank()
	{
		Lobby();
		User.sHunterRank = 10;
		AndroidManager.Instance.SetGoogleApiClientLogin();	// the sign-in service signs the device's account in
		Assert.True(Until(() => AndroidPlatform.Activity.Achievements.Contains("achieve_hunter_rank_10")));
	}

	[Fact] // M11: today's newbie reward is mailed once and its slot marked claimed
	public void EventClaim_NewbieRewardMailedOnce()
	{
		Lobby();
		cShopTab slot = User.pShopSaveInfo.dicShopTab[3].Find(t => t.btSlot == 1);
		Assert.Equal(1, slot.iItemIndex);
		Func<int> rewards = () => User.GetMail(true).FindAll(m => m.iItemIndex == 899999 && m.iItemCount.ToString() == "100").Count;
		int iMails = rewards();
		Open<CChildEventNewbieUI>(CChildUI.EChildID.eventNewbie);
		Click("Btt_item_ok1_total");
		Assert.Equal(2, slot.iItemIndex);
		Assert.Equal(iMails + 1, rewards());
		Assert.Null(GameHost.FindActive("Btt_item_ok1_total"));
		Assert.Equal(2, Saved(() => User.pShopSaveInfo.dicShopTab[3].Find(t => t.btSlot == 1).iItemIndex));
	}

	[Fact] // M12: 3000 Xiao pieces are traded for the hero mail (the event opens past hunter rank 10)
	public void EventTrade_XiaoPiecesForTheHero()
	{
		Lobby();
		User.sHunterRank = 11;
		CSingletonMono<CWebManager>.newInstance.RefreshResetDayTime();
		User.AddItem(450006, 3100);
		Open<CChildEventXiaoPieceUI>(CChildUI.EChildID.eventXiaoPiece);
		Click("Btt_event_ticket_xiaopiece_total");
		Assert.Equal(100, User.GetItemCount(450006));
		Assert.Equal(2, User.pShopSaveInfo.dicShopTab[7][0].iItemIndex);
		Assert.Single(User.GetMail(true).FindAll(m => m.iItemIndex == 301082));
		Click("Btt_event_ticket_xiaopiece_total");   // 100 left: nothing more
		Assert.Equal(100, User.GetItemCount(450006));
		Assert.Equal((100, 1), Saved(() => (User.GetItemCount(450006), User.GetMail(true).FindAll(m => m.iItemIndex == 301082).Count)));
	}

	// The lobby at an hour of today's server time (the chance games open in the hours 10-22).
	static void LobbyAt(int iHour)
	{
		StandInServers.TestClockShift = DateTime.Now.Date.AddHours(iHour) - DateTime.Now;
		Lobby();
	}

	// Today's chance game set to one game and its preset prize, then its panel opened from the lobby.
	static cShopTab Accident(byte btGame, int iPrize)
	{
		cShopTab tab = User.GetCurrentAccidentEvent();
		(tab.btSlot, tab.iItemCount, tab.iItemIndex) = (btGame, iPrize, 0);
		if (UI.GetChildUI(CChildUI.EChildID.eventAccident) != null)
			Click("Btt_close_total");
		UI.EH_btn_GoEventAccidentUI();
		GameHost.Frames(5);
		return tab;
	}

	static int Mails(int iItem, string strCount) => User.GetMail(true).FindAll(m => m.iItemIndex == iItem && m.iItemCount.ToString() == strCount).Count;

	[Fact] // M13: rock-paper-scissors (replayed on a draw), the roulette and the select box each mail their preset prize, once a day
	public void ChanceEvents_PayThePresetPrizeOnceADay()
	{
		LobbyAt(5);   // before the games open
		var daily = (CDailyControl)Client.Control(CControl.EControlID.CI_DAILY_CONTROL);
		Assert.False(daily.GetTotalEventList().ContainsKey(CGlobalUI.e_EventTab.accident));
		Assert.Null(User.GetCurrentAccidentEvent());

		LobbyAt(12);
		daily = (CDailyControl)Client.Control(CControl.EControlID.CI_DAILY_CONTROL);
		Assert.True(daily.GetTotalEventList().ContainsKey(CGlobalUI.e_EventTab.accident));
		cShopTab tab = Accident(0, 2);   // rock-paper-scissors, prize row 2: 30 ruby
		for (int i = 0; i < 20 && tab.iItemIndex == 0; ++i)
		{
			Click("Btt_start_accident0_total");
			Click("Btt_rock_accident0_total");
			Until(() => tab.iItemIndex != 0 || GameHost.FindActive("Btt_start_accident0_total") != null, 30);   // a draw: the start button is back after 0.2 s
		}
		Assert.Equal((1, 1), (tab.iItemIndex, Mails(899999, "30")));
		Assert.False(daily.GetTotalEventList().ContainsKey(CGlobalUI.e_EventTab.accident));   // its tab leaves the lobby
		Accident(2, 1);   // even re-armed the same day, a second prize is not mailed (the mail's day key)
		Click("Btt_start_accident2_total");
		GameHost.Frames(60);
		Click("Btt_accident2_item0_total");
		Assert.Equal((1, 0), (tab.iItemIndex, Mails(899999, "10")));

		LobbyAt(12);
		tab = Accident(1, 3);   // the roulette, prize row 3: 1000 gold
		Click("Btt_start_accident1_total");
		Assert.True(Until(() => tab.iItemIndex != 0, 600));
		Assert.Equal((1, 1), (tab.iItemIndex, Mails(899998, "1000")));

		LobbyAt(12);
		tab = Accident(2, 1);   // the select box, prize row 1: 10 ruby, whichever box is picked
		Click("Btt_start_accident2_total");
		GameHost.Frames(60);   // the boxes shuffle for 1.2 s
		Click("Btt_accident2_item2_total");
		Assert.Equal((1, 1), (tab.iItemIndex, Mails(899999, "10")));
		Assert.Equal(1, Saved(() => Mails(899999, "10")));
	}

	[Fact] // M13: a return earns a dice roll; the roll moves the token and mails the reward of the square it lands on
	public void Dice_ReturnEarnsARollThatPaysTheSquare()
	{
		Lobby();
		UI.EH_btn_GoEventDiceUI();
		GameHost.Frames(5);
		cEvent dice = ((CItemControl)Client.Control(CControl.EControlID.CI_ITEM_CONTROL)).GetEvent(cEvent.e_Type.dice);
		Func<cShopTab> board = () => User.GetDiceResultShopTab(dice);
		Assert.False(GameHost.FindActive("btt_event_dice_mission_go_total").GetComponent<UIButton>().isEnabled);   // no roll yet
		UI.DestroyChildUI(CChildUI.EChildID.eventDice);

		ReturnFromStage60();
		UI.EH_btn_GoEventDiceUI();
		GameHost.Frames(5);
		Click("btt_event_dice_mission_go_total");
		Assert.True(Until(() => board().iItemIndex != 0, 300));
		int iSquare = board().iItemIndex;
		Assert.InRange(iSquare, 1, 6);
		Assert.Equal(1, board().iItemCount);   // rolls used
		cEvent.cEventItem square = dice.lstEventItem.Find(e => e.btType == 1 && e.iPrice == iSquare);
		stMailInfo mail = User.GetMail(true).Find(m => m.iTitle == 32100801);   // the dice reward's mail
		Assert.Equal((square.iItemIndex, square.iItemCount.ToString()), (mail.iItemIndex, mail.iItemCount.ToString()));
		Assert.False(GameHost.FindActive("btt_event_dice_mission_go_total").GetComponent<UIButton>().isEnabled);   // the one roll is spent
		Assert.Equal(iSquare, Saved(() => User.GetDiceResultShopTab(dice).iItemIndex));
	}
}

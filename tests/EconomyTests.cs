using System;
using System.IO;
using System.Linq;
using ScottGarland;
using UnityEngine;
using Xunit;
using static TestSetup;

// The economy jobs played as a user plays them: from the start to the lobby, then the
// lobby's button that opens each job's panel, its panel's buttons, and the screen, the save or the
// server read back.
public class EconomyTests : IDisposable
{
	public void Dispose() { StandInServers.TestClockShift = TimeSpan.Zero; }

	// The day's first entry up to its check-in: the notice closed, the check-in's reward effect shows.
	static void EnterToCheckIn()
	{
		Boot();
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => Shows("Btt_attention_ok")), GameHost.Screen());
		Click("Btt_attention_ok");
		Assert.True(Until(() => Shows("Btt_skip_core_mix")), GameHost.Screen());
	}

	[Fact] // the shop's hero tab sells a hero for ruby and the special tab a life stone; a second stone short of ruby opens the need-cash popup and takes nothing
	public void BuyWithRuby_HeroAndStone_ThenShortOfRuby()
	{
		Lobby();
		User.AddCash(1200 - User.GetCash());
		int iLife = User.iLife;
		Click("Btt_shop_gold");
		Click("Btt_shop_tab_hero");
		Assert.Equal("Freyja", Label("txt_hero_name"));
		Click("Btt_hero_cash01");
		Click("Btt_shop_buy_item_item");
		Assert.Equal((200, true), (User.GetCash(), User.CheckCharacter(2)));
		Assert.Equal("200", Label("txt_ruby_image002"));
		Click("Btt_shop_tab_special");   // a life stone: 100 ruby (+100 per stone held)
		Click("btt_buy_special0");
		Click("Btt_shop_buy_item_item");
		Assert.Equal((100, 1, iLife + 1), (User.GetCash(), User.GetItemCount(410003), User.iLife));

		Click("btt_buy_special0");       // the second stone: 200 ruby
		Click("Btt_shop_buy_item_item");
		Assert.Contains("  Btt_buy_cash_ok", GameHost.Screen());   // the need-cash popup
		Assert.Equal((100, 1), (User.GetCash(), User.GetItemCount(410003)));
		foreach (string s in new[] { "Btt_need_cash_cancel", "Btt_close_shop_set", "Btt_skip", "Btt_popup_set_ok" })   // the popups and the shop closed
			Click(GameHost.Screen().Split('\n').Select(l => l.Trim().Split(' ')[0]).First(n => n.StartsWith(s)));
		Click("Btt_select_character");   // the character panel's hero slots: Lucy, Crow and now Freyja
		Assert.Equal(3, GameHost.Screen().Split('\n').Count(l => l.Trim().StartsWith("Pet_slot(Clone)")));
		Assert.Equal((100, 1, true), Saved(() => (User.GetCash(), User.GetItemCount(410003), User.CheckCharacter(2))));
	}

	[Fact] // the shop's equipment tab: the free pull, then one for ruby with its mileage
	public void EquipGacha_FreePullThenRuby()
	{
		Lobby();
		User.AddCash(500 - User.GetCash());
		int iItems = User.GetItemCount(510001) + User.GetItemCount(510002);
		Click("Btt_shop_gold");
		Click("Btt_shop_tab_equip");
		Click("Btt_equip_cash_free");
		Assert.Equal((500, iItems + 1, 0), (User.GetCash(), User.GetItemCount(510001) + User.GetItemCount(510002), User.GetItemCount(431007)));

		Click("Btt_equip_cash01");
		Click("Btt_shop_buy_item_item");
		Assert.Equal((400, iItems + 2, 1), (User.GetCash(), User.GetItemCount(510001) + User.GetItemCount(510002), User.GetItemCount(431007)));
		Assert.Equal("400", Label("txt_ruby_image002"));
		Assert.Equal((400, 1), Saved(() => (User.GetCash(), User.GetItemCount(431007))));
	}

	[Fact] // after the free pull, ruby pulls in a row, the results left open: each full mileage bar pays its 100 gold once
	public void EquipGacha_MileageBarsPaidOnceEach()
	{
		Lobby();
		User.AddCash(300 - User.GetCash());
		var biGold = User.biGold;
		Click("Btt_shop_gold");
		Click("Btt_shop_tab_equip");
		Click("Btt_equip_cash_free");
		for (int i = 0; i < 3; i++)
		{
			Click("Btt_equip_cash01");
			Click("Btt_shop_buy_item_item");
		}
		Assert.Equal((0, 1), (User.GetCash(), User.GetItemCount(431007)));
		Assert.InRange(BigInteger.ToInt32(User.biGold - biGold), 200, 299);   // two bars (kills may add a little)
	}

	[Fact] // the lobby's collection opens the relic draw: the free pull, then ten for ruby
	public void RelicGacha_FreePullThenTenForRuby()
	{
		Lobby();
		User.AddCash(1000 - User.GetCash());
		Func<int> relics = () => User.GetItemCount(110001) + User.GetItemCount(110002);
		Click("Btt_collection");
		Click("Btt_shop_cash_free_collection");
		Assert.Equal((1000, 1), (User.GetCash(), relics()));

		Click("Btt_shop_cash02_collection");
		Click("Btt_shop_buy_item_item");
		Assert.Equal((100, 11), (User.GetCash(), relics()));
		Assert.Equal((100, 11), Saved(() => (User.GetCash(), relics())));
	}

	[Fact] // boxes held show the lobby's box button; its popup opens them all and shows the items they held
	public void EquipBox_LobbyButtonOpensTheBoxes()
	{
		Lobby();
		Func<int> materials = () => User.GetItemList(CItem.e_Type.material).Sum(m => m.iItemCount);
		int iItems = materials();
		User.AddItem(420001, 1);   // a weapon box, as a return pays it: the first shows the box hint (3 s)
		GameHost.Frames(150);
		User.AddItem(420001, 1);   // the next shows the box button
		Assert.NotNull(GameHost.FindActive("Btt_equip_gacha_set"));
		Click("Btt_equip_gacha_set");
		Assert.Equal("2", Label("sprite_equipbox_element_num_0_sell"));
		Click("Btt_shop_sell_item_sell");
		Assert.Equal((0, iItems + 2), (User.GetItemCount(420001), materials()));   // a material each
		Assert.Null(GameHost.FindActive("Btt_equip_gacha_set"));
		Assert.True(Until(() => GameHost.FindActive("Btt_receive_item_invenGacha") != null));   // what they held
		Click("Btt_receive_item_invenGacha");
	}

	[Fact] // the lobby's mail: one mail claimed from its row, then "receive all" takes the rest (the check-in's gold among them) but the hero chooser, whose pick grants the hero
	public void Mail_ReceiveOneThenAll()
	{
		Lobby();
		DateTime dtEnd = DateTime.Now.AddDays(7);
		var biGold = User.biGold;
		(int iStones, int iCash) = (User.GetItemCount(410003), User.GetCash());
		User.SendMail(0, "hero", 470002, 1, dtEnd);   // a hero chooser
		User.SendMail(0, "stones", 410003, 2, dtEnd);
		User.SendMail(0, "ruby", 899999, 30, dtEnd);
		Click("Btt_mail_set");
		Assert.Equal("x30", Label("reward_count0"));   // the newest first
		Click("Btt_get_ok0");
		Assert.Equal((iStones, iCash + 30), (User.GetItemCount(410003), User.GetCash()));

		Click("Btt_mail_receive_mail");
		Click("Btt_mail_receive_mail");   // nothing is paid twice
		Assert.Equal((iStones + 2, iCash + 30), (User.GetItemCount(410003), User.GetCash()));
		Assert.InRange(BigInteger.ToInt32(User.biGold - biGold), 100, 199);   // (kills may add a little)

		Click("Btt_get_ok0");             // the chooser, left unclaimed: pick Freyja
		Assert.Equal("Ruby x3,000", Label("txt_hunter_select_name0"));   // or 3,000 ruby
		Click("btt_hunter_select1");
		Click("Btt_hunter_select_ok_hunter_select");
		Assert.True(User.CheckCharacter(2));
		Assert.Equal((iStones + 2, iCash + 30, true), Saved(() => (User.GetItemCount(410003), User.GetCash(), User.CheckCharacter(2))));
	}

	[Fact] // a fresh player's first entry shows the check-in with slot 1 checked; its reward waits in the mail; the next entry that day shows none
	public void DailyCheck_FirstEntryChecksSlotOneAndMailsItsReward()
	{
		EnterToCheckIn();
		Assert.NotNull(GameHost.FindActive("popup_login_check1_daily"));
		Assert.Null(GameHost.FindActive("popup_login_check2_daily"));
		Assert.Equal(("x100", "x10"), (Label("popup_item_num1_daily"), Label("popup_item_num2_daily")));
		Click("Btt_skip_core_mix");
		Click("Btt_close_daily");
		Click("Btt_mail_set");
		Assert.Equal("x100", Label("reward_count0"));
		var biGold = User.biGold;
		Click("Btt_get_ok0");
		Assert.InRange(BigInteger.ToInt32(User.biGold - biGold), 100, 199);   // (kills may add a little)

		Title();   // the same day again
		GameHost.Run("click Btt_play");
		Assert.True(Until(() => GameHost.FindActive("Btt_attention_ok") != null, 3000));
		Click("Btt_attention_ok");
		GameHost.Frames(90);
		Assert.Null(GameHost.FindActive("Btt_close_daily"));
	}

	[Fact] // a relic pull clears its quest; the lobby's quest button lists it and its row pays the reward once
	public void QuestReward_ClearedQuestPaidFromItsRow()
	{
		Lobby();
		Click("Btt_collection");
		Click("Btt_shop_cash_free_collection");   // quest 5: one relic pull, 20 ruby
		Click("Btt_close_team_collection");
		int iCash = User.GetCash();
		Click("Btt_quest");
		int iRow = Enumerable.Range(0, 20).First(i => GameHost.FindActive("Btt_get_ok" + i) is GameObject go && go.GetComponent<UIButton>().isEnabled);
		Click("Btt_get_ok" + iRow);
		Assert.Equal(iCash + 20, User.GetCash());
		Assert.True(User.QuestProcessInfo(5).bReward);
		Assert.False(GameHost.FindActive("Btt_get_ok" + iRow).GetComponent<UIButton>().isEnabled);   // claimed
		Assert.Equal(iCash + 20, Saved(() => User.GetCash()));
	}

	[Fact] // the lobby's Google Play button asks to sign in; once signed in, the refresh unlocks the hunter-rank achievement that is reached
	public void Achievements_SignedInReportsTheReachedRank()
	{
		Lobby();
		User.sHunterRank = 10;
		Click("Btt_show_googleplay_menu");   // asks the sign-in service, which signs the device's account in
		Assert.True(Until(() => AndroidPlatform.Activity.Achievements.Contains("achieve_hunter_rank_10")));
	}

	[Fact] // the lobby's event button, newbie tab: today's reward is mailed once and its slot marked claimed
	public void EventClaim_NewbieRewardMailedOnce()
	{
		Lobby();
		Func<int> rewards = () => User.GetMail(true).FindAll(m => m.iItemIndex == 899999 && m.iItemCount.ToString() == "100").Count;
		int iMails = rewards();
		Click("Btt_event_item_set");
		Click("event_tab_newbie_total");
		Click("Btt_item_ok1_total");
		Assert.Equal(iMails + 1, rewards());
		Assert.Null(GameHost.FindActive("Btt_item_ok1_total"));
		Assert.Equal((2, iMails + 1), Saved(() => (User.pShopSaveInfo.dicShopTab[3].Find(t => t.btSlot == 1).iItemIndex, rewards())));
	}

	[Fact] // the event button's Xiao tab (open past hunter rank 10): 3000 pieces traded for the hero mail, once
	public void EventTrade_XiaoPiecesForTheHero()
	{
		Lobby();
		User.sHunterRank = 11;
		User.AddItem(450006, 3100);
		GameHost.Frames(45);   // the day's checks (once a second) open the Xiao event
		Click("Btt_event_item_set");
		Click("event_tab_xiaopiece_total");
		Click("Btt_event_ticket_xiaopiece_total");
		Assert.Equal(100, User.GetItemCount(450006));
		Assert.Single(User.GetMail(true).FindAll(m => m.iItemIndex == 301082));
		Click("Btt_event_ticket_xiaopiece_total");   // 100 left: nothing more
		Assert.Equal((100, 1), Saved(() => (User.GetItemCount(450006), User.GetMail(true).FindAll(m => m.iItemIndex == 301082).Count)));
	}

	// The lobby at an hour of today's server time (the chance games open in the hours 10-22).
	static void LobbyAt(int iHour)
	{
		StandInServers.TestClockShift = DateTime.Now.Date.AddHours(iHour) - DateTime.Now;
		Lobby();
	}

	// Today's chance game set to one game and its preset prize, then its tab opened from the lobby's event button.
	static cShopTab Accident(byte btGame, int iPrize)
	{
		cShopTab tab = User.GetCurrentAccidentEvent();
		(tab.btSlot, tab.iItemCount, tab.iItemIndex) = (btGame, iPrize, 0);
		if (UI.GetChildUI(CChildUI.EChildID.eventAccident) != null)
			Click("Btt_close_total");
		Click("Btt_event_item_set");
		Click("event_tab_accident_total");
		return tab;
	}

	static int Mails(int iItem, string strCount) => User.GetMail(true).FindAll(m => m.iItemIndex == iItem && m.iItemCount.ToString() == strCount).Count;

	[Fact] // rock-paper-scissors (replayed on a draw), the roulette and the select box each mail their preset prize, once a day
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
		Assert.Equal("RockPaperScissors02", GameHost.FindActive("Background_enemy_rock_accident0_total")?.GetComponent<UISprite>().spriteName);   // rock won: the opponent shows scissors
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

	[Fact] // a return earns a dice roll; the roll moves the token and mails the reward of the square it lands on
	public void Dice_ReturnEarnsARollThatPaysTheSquare()
	{
		Lobby();
		Click("Btt_event_item_set");
		Click("event_tab_dice_total");
		cEvent dice = ((CItemControl)Client.Control(CControl.EControlID.CI_ITEM_CONTROL)).GetEvent(cEvent.e_Type.dice);
		Func<cShopTab> board = () => User.GetDiceResultShopTab(dice);
		Assert.False(GameHost.FindActive("btt_event_dice_mission_go_total").GetComponent<UIButton>().isEnabled);   // no roll yet
		Click("Btt_close_total");

		User.iNowMaxStage = User.iNowStage = 60;   // a return, from the lobby's tears button
		Click("Btt_tears");
		Click("Btt_return_return");
		Assert.True(Until(() => User.iReturnCount == 1, 200));
		Click("Btt_event_item_set");
		Click("event_tab_dice_total");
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

	[Fact] // CUI.InsertAlphabet: the lobby's gold (rewritten when the gold panel opens, here in a pause) takes K for the first group of three digits, M for the next
	public void GoldDisplay_EachGroupTakesItsSuffix()
	{
		Lobby();
		Click("Btt_stop");   // paused: no kill's gold changes the sum
		User.AddGold(16450 - User.biGold);
		Click("Btt_gold");
		Assert.Equal("16.45K", Label("gold_game_count"));
		Click("Btt_buy_point_close");
		User.AddGold(1234567 - User.biGold);
		Click("Btt_gold");
		Assert.Equal("1.23M", Label("gold_game_count"));
	}

	[Fact] // the day's offer (package 775), a ruby pack (ruby tab) and a 30-day pack (30-day tab) each go to the store, which answers unpaid: nothing is granted, nothing throws; the package tab names its packages
	public void RealMoneyPacks_OfferRubyAndDay_StoreAnswersUnpaid()
	{
		TextWriter stderr = Console.Error;
		var errors = new StringWriter();
		Console.SetError(errors);
		try
		{
			EnterToCheckIn();
			Click("Btt_skip_core_mix");
			Click("Btt_close_daily");
			Assert.True(Until(() => GameHost.FindActive("Btt_close_total") != null));
			Click("Btt_close_total");
			Assert.True(Until(() => GameHost.FindActive("Btt_event_package_ads") != null), GameHost.Screen());
			Assert.Equal("11,000", Label("txt_event_package_price_num_ads"));
			Click("Btt_event_package_ads");
			Assert.Equal("The purchase failed.", StoreAnswer());
			Click("Btt_close_event_package_set_ads");
			Click("Btt_shop_gold");
			Assert.Equal(("Returner package", "Diamond package"), (Label("txt_package_S_name0"), Label("txt_package_S_name1")));   // the package tab
			Click("Btt_shop_tab_ruby");
			GameHost.Frames(40);   // (the tab's once-a-second refresh runs)
			Assert.Equal(("100", "1,100"), (Label("txt_ruby_num0"), Label("txt_item_price_num0")));
			Click("btt_buy_ruby0");
			Assert.Equal("The purchase failed.", StoreAnswer());
			Click("Btt_shop_tab_30day");
			Assert.Equal(("Sweep pass", "3,300"), (Label("txt_package_30day_name0"), Label("txt_package_30day_price_num0")));
			Click("btt_buy_package_30day0");
			Assert.Equal("The purchase failed.", StoreAnswer());
			Assert.Equal(0, User.GetCash());
			Assert.False(User.dicBuyPackageDayItem.ContainsKey(810) || User.dicBuyPackageOnlyOneItem.ContainsKey(775));
		}
		finally { Console.SetError(stderr); }
		Assert.DoesNotContain("Exception", errors.ToString());
	}

	// The store's answer, as its popup shows it; the popup closed.
	static string StoreAnswer()
	{
		Assert.True(Until(() => GameHost.FindActive("txt_popup_set_ok_contents9999") != null), GameHost.Screen());
		string strAnswer = Label("txt_popup_set_ok_contents9999");
		Click("Btt_popup_set_ok9999");
		return strAnswer;
	}

	[Fact] // the Valentine event (running today): its tickets drop in play; its tab trades one for the first prize, then one for the next each time; with none the trade is refused
	public void EventTrade_DroppedTicketsTradedTwice()
	{
		Lobby();
		Click("Btt_event_item_set");
		Click("event_tab_valentine_total");
		int iTrades = 0;
		for (; Label("txt_event_valentine_ticket_num_total") != "0"; iTrades++)   // what the first kills dropped
		{
			Click("btt_event_valentine_go_total");
			Click("Btt_popup_set_ok_no_ok9999");
		}
		Click("btt_event_valentine_go_total");   // no ticket: the button is off
		Assert.Null(GameHost.FindActive("Btt_popup_set_ok_no_ok9999"));
		Click("Btt_close_total");

		Assert.True(Until(() => User.GetItemCount(450020) >= 2, 3000), GameHost.Screen());
		int iTickets = User.GetItemCount(450020);
		Click("Btt_event_item_set");
		Click("event_tab_valentine_total");
		for (int i = 0; i < 2; i++, iTrades++)
		{
			Click("btt_event_valentine_go_total");
			Click("Btt_popup_set_ok_no_ok9999");
		}
		Func<string> prizes = () => string.Join(",", User.GetMail(true).Where(m => m.iTitle == 32101055).Select(m => m.iItemIndex + "x" + m.iItemCount).OrderBy(x => x));
		string strPrizes = string.Join(",", Enumerable.Repeat("899998x1000", iTrades - 1).Append("899999x100"));
		Assert.Equal((iTickets - 2, strPrizes), (User.GetItemCount(450020), prizes()));
		Assert.Equal(strPrizes, Saved(prizes));
	}
}

using System;
using System.IO;
using System.Linq;
using ScottGarland;
using Xunit;
using static TestSetup;

// The progression jobs, each from the lobby button that opens its panel, by typed clicks;
// results read from the screen, the save (a new start on the same folder) or the server stand-in.
public class ProgressionTests : IDisposable
{
	public void Dispose()
	{
		StandInServers.TestClockShift = TimeSpan.Zero;
		AndroidPlatform.Activity.TestPurchaseResult = null;
		StandInServers.TestBillingPaid = false;
	}

	// The game saved and started again: the lobby as the save left it (its buttons follow the saved progress).
	static void Relaunch()
	{
		CSingleton<CFileControl>.Instance.SaveFile();
		Title();
		EnterField();
	}

	// The i-th of the character panel's hero (or pet) slots, as the screen lists them.
	static string Slot(int i) => GameHost.Screen().Split('\n').Select(l => l.Trim().Split(' ')[0]).Where(n => n.StartsWith("Pet_slot(Clone)")).ElementAt(i);

	// A return (rebirth) from stage 60 through the lobby's return button.
	static void ReturnFromStage60()
	{
		User.iNowMaxStage = User.iNowStage = 60;
		int iCount = User.iReturnCount;
		Click("Btt_tears");
		Click("Btt_return_return");
		Assert.True(Until(() => User.iReturnCount == iCount + 1, 200));
	}

	static long Cost(string strLink, int iLevel) => ((CSkillControl)Client.Control(CControl.EControlID.CI_SKILL_CONTROL)).GetSkillCost(strLink, iLevel);

	[Fact] // a hero skill level is paid in tears at the cost of its current level, above level 5 too; one tear short of the next, it is refused
	public void HeroSkill_UpForTears_RefusedOneShort()
	{
		Lobby();
		long lCosts = Enumerable.Range(1, 6).Sum(i => Cost("c1", i));   // levels 1 -> 7
		User.AddReturn(lCosts + Cost("c1", 7) - 1);
		var biTears = User.biReturn;
		Click("Btt_select_character");
		Click("Btt_Skill");
		Assert.Equal("Lv.1", Label("txt_skill_lv0"));
		for (int i = 0; i < 7; i++)
			Click("Btt_upgrade_skill0");
		Assert.Equal("Lv.7", Label("txt_skill_lv0"));
		Assert.Equal(biTears - lCosts, User.biReturn);
		Assert.Equal(Cost("c1", 7).ToString(), Label("label_upgrade_skill_num0"));
	}

	[Fact] // the 40th star of a grade raises the hero's grade (star), shown in its result popup and saved
	public void HeroStar_FortiethStarRaisesTheGrade()
	{
		Lobby();
		User.AddReturn(1000000);
		Click("Btt_select_character");
		Click("Btt_mastery");
		Click("Btt_upgrade_mastery");   // mastery 2 lets each skill reach level 20
		Click("Btt_Skill");
		for (int i = 0; i < 19; i++)
			Click("Btt_upgrade_skill0");
		for (int i = 0; i < 18; i++)
			Click("Btt_upgrade_skill1");
		Assert.Equal("39 / 60", Label("txt_skill_star_count"));
		Assert.Equal("1", Label("txt_stars_num"));
		Click("Btt_upgrade_skill1");
		Assert.Equal("40 / 60", Label("txt_skill_star_count"));
		Assert.Equal("2", Label("txt_stars_num"));
		Assert.Equal("2", Label("cha02_item_txt_rank_num"));   // the rank-up effect: grade 1 -> 2
		Assert.True(Until(() => Shows("Btt_star_rank_upgrade_result_rank"), 120), GameHost.Screen());
		Assert.Equal(2, Saved(() => (int)User.GetCharacter(0).btGrade));
	}

	[Fact] // the pet tab sells the pet at its shop price in ruby (one ruby short, its buy button is off); bought, equipped and
	       // its skill raised for ruby (this pet's currency), all kept after a restart
	public void Pet_BoughtEquippedAndSkilled()
	{
		Lobby();
		User.AddCash(999 - User.GetCash());
		Click("Btt_select_character");
		Click("Btt_view_pet_menu");
		Assert.Equal("1,000", Label("ruby_Btt_buy_hero_num"));
		Click("Btt_buy_hero");
		Click("Btt_shop_buy_item_pet");
		Assert.False(User.CheckPet(1));
		Click("Btt_close_pet");
		User.AddCash(501);
		Click("Btt_buy_hero");
		Click("Btt_shop_buy_item_pet");
		Assert.Equal((true, 500), (User.CheckPet(1), User.GetCash()));

		Click("btt_pet_equip_set");
		Assert.True(User.GetPet(1).bEquip);
		Click("Btt_Skill");
		Assert.Equal("Lv.0", Label("txt_skill_lv0"));
		Click("Btt_upgrade_skill0");
		Click("Btt_upgrade_skill0");
		Assert.Equal(("Lv.2", "2 / 60"), (Label("txt_skill_lv0"), Label("txt_skill_star_count")));
		long lCash = 500 - Cost("c1", 0) - Cost("c1", 1);
		Assert.Equal(lCash, User.GetCash());
		Relaunch();
		Assert.Equal((true, 2, lCash), (User.GetPet(1).bEquip, User.GetPet(1).iLevel, (long)User.GetCash()));
	}

	[Fact] // tears grown past the long range (a late player's) do not stop the pet's purchase for ruby
	public void Pet_BoughtWithTearsPastLongRange()
	{
		Lobby();
		User.AddReturn(new BigInteger("100000000000000000000"));
		User.AddCash(1000 - User.GetCash());
		Click("Btt_select_character");
		Click("Btt_view_pet_menu");
		Click("Btt_buy_hero");
		Click("Btt_shop_buy_item_pet");
		Assert.Equal((true, 0), (User.CheckPet(1), User.GetCash()));
	}

	[Fact] // mastery up is paid in tears; the mastery tab and its result popup show the new mastery
	public void Mastery_UpForTears()
	{
		Lobby();
		User.AddReturn(500);
		var biTears = User.biReturn;
		Click("Btt_select_character");
		Click("Btt_mastery");
		Assert.Equal("200", Label("popup_txt_cost_num"));
		string strNow = Label("txt_mastery_level_now_1"), strNext = Label("txt_mastery_level_next_1");
		Click("Btt_upgrade_mastery");
		Assert.Equal(strNext, Label("txt_mastery_level_now_1"));
		Assert.Equal(2, (int)User.GetCharacter(0).btMastery);
		Assert.Equal(biTears - 200, User.biReturn);
		Assert.True(Until(() => Shows("Btt_mastery_upgrade_result_mastery"), 120), GameHost.Screen());
		Assert.Equal((strNow, strNext), (Label("cha01_item_txt_mastery_title_mastery"), Label("cha02_item_txt_mastery_title_mastery")));
	}

	[Fact] // an equipment level is paid in its material at the cost of its current level; two levels bought
	public void EquipUpgrade_SpendsMaterial()
	{
		Lobby();
		User.AddItem(510001, 5);
		var items = (CItemControl)Client.Control(CControl.EControlID.CI_ITEM_CONTROL);
		string strCost = items.GetEquipInfo(0, CItem.e_ItemPart.weapon).strCountUpgrade;
		int iCost = (int)items.GetMaterialCost(strCost, 0) + (int)items.GetMaterialCost(strCost, 1);
		Click("Btt_select_character");
		Click("Btt_Upgrade");
		Assert.Equal("Lv.0", Label("txt_equip_detail_0"));
		Click("Btt_upgrade_item0");
		Click("Btt_upgrade_item0");
		Assert.Equal("Lv.2", Label("txt_equip_detail_0"));
		Assert.Equal(2, (int)User.GetItemUpgrade(0, CItem.e_ItemPart.weapon).sLevel);
		Assert.Equal(5 - iCost, User.GetItemCount(510001));
		Assert.Equal((5 - iCost) + " / " + (int)items.GetMaterialCost(strCost, 2), Label("txt_equip_material_count_0"));
	}

	[Fact] // an owned skin is chosen, the second hero becomes the leader (kept by the server; the pet's equip: Pet_BoughtEquippedAndSkilled)
	public void Equip_SkinAndLeader()
	{
		Lobby();
		User.AddSkin(0, 1);
		Click("Btt_select_character");
		Click("Btt_costume");
		Click("btt_costume1");
		Click("Btt_costume_ok");
		Assert.Equal(1, User.GetCharacter(0).iReservSkin);   // Lucy fights: the skin waits for her (CChildCharacterUI.Costume.cs)
		Assert.False(Shows("Btt_costume_ok"));   // the chosen skin needs no button

		Click(Slot(1));                          // Crow
		Assert.Equal("Crow", Label("txt_character"));
		Click("btt_leader_set");
		Assert.Equal(1, User.iLeaderIndex);
		Assert.True(Shows("checkmark_leader_set"));
		Relaunch();
		Assert.Equal(1, User.iLeaderIndex);
	}

	[Fact] // the emblem earned by the first return (its name shown) is worn (the server records it); a new nickname is checked (a refusal tells its reason), confirmed and saved
	public void EmblemAndNickname_ChangedAndSaved()
	{
		Lobby();
		ReturnFromStage60();
		Click("Btt_collection");
		Click("Tab_team_emblem_collection");
		Click("Btt_emblem1_collection");
		Assert.Equal(("Returner", "Return 1 time."), (Label("Label_emblem_name_collection"), Label("Label_emblem_get_ex_collection")));
		Click("Btt_emblem_change_collection");
		Assert.True(Until(() => User.iEmblem == 1, 200));
		Assert.True(Shows("image_emblem_check_collection"));
		Click("Btt_close_team_collection");

		Click("Btt_team_name_back");
		Click("Btt_nick_change_teamInfo");
		Func<bool> confirm = () => GameHost.FindActive("Btt_confirm").GetComponent<UIButton>().isEnabled;
		GameHost.Run("type UILabelNick Hunter7");
		Assert.True(Until(confirm, 200));   // the server finds the name free
		GameHost.Run("type UILabelNick a");
		Assert.False(confirm());            // too short
		Assert.Equal("The nickname needs at least 2 characters.", Label("popup_txt_check_help"));
		GameHost.Run("type UILabelNick Hunter7");
		Assert.True(Until(confirm, 200));
		Click("Btt_confirm");
		Click("Btt_popup_set_ok_no_ok9999");
		Assert.True(Until(() => Label("Label_nicnname_num_teamInfo") == "Hunter7", 200), GameHost.Screen());
		Assert.Equal(("Hunter7", 1), Saved(() => (User.strName, User.iEmblem)));
	}

	[Fact] // a hero taken out of the team is saved out of it (to the buffer the team in play waits in), the panel shows it so,
	       // the field plays without it from the next stage, and the save keeps it out
	public void Formation_SavedTeamHasTheHeroOut()
	{
		Lobby();
		Assert.True(User.GetTeam(e_TeamType.pve, true).CheckTeam(1));
		Click("Btt_formation_set");
		Assert.Equal("icon_crow", GameHost.FindActive("slot_image02formationUI").GetComponent<UISprite>().spriteName);
		Click("Btt_Character1formationUI");
		Assert.False(Shows("slot_image02formationUI"));
		Click("Btt_save_formationformationUI");
		Assert.False(Shows("Btt_save_formationformationUI"));
		Assert.False(User.GetTeam(e_TeamType.pveBuffer, true).CheckTeam(1));
		Assert.True(User.GetTeam(e_TeamType.pveBuffer, true).CheckTeam(0));
		Click("Btt_formation_set");
		Assert.True(Shows("slot_image01formationUI") && !Shows("slot_image02formationUI"));
		Assert.True(Until(() => Heroes() == "0", 3600), Heroes() + GameHost.Screen());
		Assert.False(Saved(() => User.GetTeam(e_TeamType.pve, true).CheckTeam(1)));
	}

	// The heroes on the field, by character.
	static string Heroes() => string.Join(",", ((CUnitManager)CManager.Manager(CManager.EManagerID.MI_UNIT_MANAGER))?.lstUnit
		.Where(u => u != null && u.eUnitType == CUnit.e_UnitType.user).Select(u => u.pCharacter.iCharacterIndex) ?? new int[0]);

	// The dungeon list of zone 0 (open every day), from the lobby's dungeon button (shown after two returns).
	static CMapControl Dungeons()
	{
		Click("Btt_dungeon");
		Click("Btt_dungeon_element0");
		return (CMapControl)Client.Control(CControl.EControlID.CI_START_INIT);
	}

	[Fact] // a sweep needs the sweep pass (810, bought in the shop's 30-day tab: the store paid by the test's hook) and a solo clear; each clear costs energy and pays drops
	public void Sweep_NeedsTheTicketThenClearsForDrops()
	{
		Lobby();
		User.iReturnCount = 2;
		((CMapControl)Client.Control(CControl.EControlID.CI_START_INIT)).SetClearMap(new stClearMapInfo { iMapIndex = 2010, bMapClear = true, bSoloPlay = true, iClearCount = 1 });
		Relaunch();
		Dungeons();
		Assert.False(Shows("Btt_dungeon_detail_sweep0"));   // no ticket, no sweep
		Click("Btt_detail_close_dungeon_detail");
		Click("Btt_close_dungeon");

		AndroidPlatform.Activity.TestPurchaseResult = "{\"orderId\":\"GPA.810-1\",\"packageName\":\"pkg\",\"productId\":\"package_810\",\"purchaseTime\":\"1\",\"purchaseState\":\"0\",\"purchaseToken\":\"t\"}|sig";
		StandInServers.TestBillingPaid = true;
		Click("Btt_shop_gold");
		Click("Btt_shop_tab_30day");
		Click("btt_buy_package_30day0");
		Assert.True(Until(() => Shows("Btt_popup_set_ok9999")), GameHost.Screen());
		Assert.StartsWith("Purchase complete!", Label("txt_popup_set_ok_contents9999"));
		Click("Btt_popup_set_ok9999");
		Click("Btt_close_shop_set");
		CMapControl maps = Dungeons();
		stMapInfo map = maps.GetMapInfo(2010);
		int iLife = User.iLife;
		var biGold = User.biGold;
		Click("Btt_dungeon_detail_sweep0");   // the sweep panel opens and clears once
		Assert.Equal("Dungeon 1", Label("txt_result_map_num_sweep"));
		Click("Btt_ok_sweep");                // and once more
		Assert.Equal(3, maps.dicClearMapInfo[2010].iClearCount);
		Assert.Equal(iLife - 2 * (map.btWinEnergy - map.btLoseEnergy), User.iLife);
		Assert.True(User.biGold - biGold >= 20);   // 10-20 gold a clear (and the lobby's kills)
		Assert.StartsWith("x ", Label("txt_reward_item_slot_sweep0"));
	}

	[Fact] // entering a dungeon needs its energy; with it the map is chosen and the dungeon loads
	public void Dungeon_EntersWithEnergyOnly()
	{
		Lobby();
		User.iReturnCount = 2;
		Relaunch();
		int iLife = User.iLife;
		User.AddLife(-iLife);
		Dungeons();
		Click("Btt_dungeon_detail_entrance0");
		Assert.NotNull(Client.Control(CControl.EControlID.CI_OPTION_CONTROL).pUI.GetChildUI(CChildUI.EChildID.chargeTicket));
		Assert.NotEqual(2010, Client.pGameMode.iSelectMap);

		User.AddLife(iLife);
		Click("Btt_dungeon_detail_entrance0");
		Assert.True(Until(() => Client.pGameMode.iSelectMap == 2010, 300));
		Assert.True(Until(() => GameHost.Scene == "GamePlay" && Label("txt_stage_number") == "Dungeon 1", 900), GameHost.Screen());
	}

	[Fact] // back after an hour away the offline reward shows: gold x3 for ruby, items x1; closing it pays gold x1
	public void OfflineReward_RubyTriplesTheGoldNotTheItems()
	{
		Lobby();
		User.iNowStage = 20;
		User.iTotalMaxStage = 40;
		User.AddCash(1000 - User.GetCash());
		StandInServers.TestClockShift = TimeSpan.FromHours(1);
		Relaunch();
		Assert.True(Until(() => Shows("Btt_get_X3_offline"), 300), GameHost.Screen());
		Assert.EndsWith(" 20", Label("popup_offline_stage_offline"));   // from stage 20 to the best stage 40
		long lOffline = long.Parse(Label("popup_item_num1_offline").Replace(",", ""));
		int iPrice = int.Parse(Label("txt_get_X3_num_offline"));
		int iItems = int.Parse(Label("popup_item_num2_offline")) + int.Parse(Label("popup_event_item_num_offline"));   // and the drop event's tickets
		Assert.True(lOffline > 0 && iPrice > 0);
		var biGold = User.biGold;
		long lItems = User.lstItem.Sum(i => (long)i.iItemCount);
		Click("Btt_get_X3_offline");
		Assert.Equal(biGold + lOffline * 3, User.biGold);
		Assert.Equal(1000 - iPrice, User.GetCash());
		Assert.Equal(lItems + iItems, User.lstItem.Sum(i => (long)i.iItemCount));
		Assert.False(Shows("Btt_get_X3_offline"));

		StandInServers.TestClockShift = TimeSpan.FromHours(2);
		Relaunch();
		Assert.True(Until(() => Shows("Btt_close_offline"), 300), GameHost.Screen());
		lOffline = long.Parse(Label("popup_item_num1_offline").Replace(",", ""));
		biGold = User.biGold;
		Click("Btt_close_offline");
		Assert.Equal(biGold + lOffline, User.biGold);
		Assert.Equal(1000 - iPrice, Saved(() => User.GetCash()));
	}

	[Fact] // a return from stage 30+ resets the stage and gold and pays tears and boxes; saved
	public void Return_ResetsTheRunAndPaysTears()
	{
		Lobby();
		User.AddGold(5000);
		var biTears = User.biReturn;
		int iBoxes = User.GetItemCount(420001);
		ReturnFromStage60();
		Assert.Equal(1, User.iNowStage);
		Assert.True(User.iNowMaxStage <= 1);
		Assert.True(User.biGold < 5000);   // reset to 0 (the new run may have earned a little since)
		Assert.True(User.biReturn > biTears);
		Assert.Equal(iBoxes + 2, User.GetItemCount(420001));
		Assert.True(Shows("Btt_city"));   // the first return opens the azit
		Assert.Equal((1, iBoxes + 2), Saved(() => (User.iReturnCount, User.GetItemCount(420001))));
	}

	[Fact] // a return booked with a return ticket from the return panel fires when the run gets past the chosen stage
	public void ReturnReserve_FiresAtTheStageForATicket()
	{
		Lobby();
		User.AddItem(899978, 1);
		User.iNowMaxStage = User.iTotalMaxStage = 40;
		User.iNowStage = 39;   // a run that has got to stage 39 (minutes of play)
		Relaunch();
		Click("Btt_tears");
		Assert.Equal("1", Label("ui_return_reserve_ticket_num_return"));
		Click("Btt_return_reserve_return");
		Assert.Equal("40", Label("Label_target_stage_num_reserve"));   // the best stage at first
		for (int i = 0; i < 10; i++)
			Click("Btt_return_stage_minus_reserve");
		Click("Btt_return_reserve");   // the reserve popup's return button: stage 30
		Click("Btt_close_team_return");
		Assert.True(Shows("Icon_return_reserve"));
		Assert.Equal(0, User.iReturnCount);
		// The next stage, won (40) or lost (37), is past 30.
		Assert.True(Until(() => User.iReturnCount == 1, 3600), GameHost.Screen());
		Assert.Equal((0, false, 1), (User.GetItemCount(899978), Shows("Icon_return_reserve"), User.iNowStage));
	}

	[Fact] // an azit skill level is paid in tears (the azit opens with the first return, its skills at hunter rank 3); the azit pays gold each cool time
	public void Azit_SkillForTearsAndAutoGold()
	{
		Lobby();
		User.iTotalMaxStage = 250;   // hunter rank 3
		ReturnFromStage60();
		User.AddReturn(500);
		var biTears = User.biReturn;
		CCharacter azit = User.GetCharacter(stCharacterInfo.e_Character.azit);
		Click("Btt_city");
		Assert.Equal("Lv.1", Label("txt_skill_lv0"));
		Click("Btt_upgrade_skill0");
		Click("Btt_upgrade_skill0");
		Assert.Equal("Lv.3", Label("txt_skill_lv0"));
		Assert.Equal(biTears - Cost("c1", 1) - Cost("c1", 2), User.biReturn);
		Click("Btt_close_azit");

		// Auto gold: each time the azit's cool time (10 s) runs out its skill pays gold.
		BigInteger biBefore = User.biTotalGold;
		GameHost.Frames(600);
		var autoGold = (CPlayerSkill_AzitGold)azit.pPlayerInfo.lstPlayerSkill.Find(k => k is CPlayerSkill_AzitGold);
		Assert.True(User.biTotalGold - biBefore >= autoGold.GetGold(false));   // (kills may add more)
	}
}

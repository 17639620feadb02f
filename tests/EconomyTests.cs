using System;
using System.IO;
using UnityEngine;
using Xunit;

// The economy jobs (M3-M25), played through the game's own panels from a loaded game:
// each panel is opened as the lobby opens it (CUI.AddChildUI) and driven by typed clicks.
public class EconomyTests
{
	static CClient Client => CSingleton<CClient>.Instance;
	static CUserInfo User => Client.pUser.pUserInfo;
	static CUI UI => Client.Control(CControl.EControlID.CI_OPTION_CONTROL).pUI;
	static string s_strDir;

	static bool Until(Func<bool> done, int iFrames = 600)
	{
		for (int i = 0; i < iFrames && !done(); ++i)
			GameHost.Frames(1);
		return done();
	}

	// A loaded game (tables and save in); bNew starts a new player folder, else the same one again.
	static void Lobby(bool bNew = true)
	{
		if (bNew)
			s_strDir = Path.Combine(Path.GetTempPath(), "econtests", Guid.NewGuid().ToString("N"));
		Console.SetError(new StreamWriter("/tmp/econ/err.txt", true) { AutoFlush = true }); // DEBUG
		GameHost.Start(s_strDir);
		Assert.True(Until(() => Client.IsFileLoadComplete()));
	}

	// What the next run of the game reads back from the save.
	static T Saved<T>(Func<T> read)
	{
		Lobby(false);
		return read();
	}

	static T Open<T>(CChildUI.EChildID e) where T : CChildUI
	{
		UI.AddChildUI(e);
		GameHost.Frames(3);
		return (T)UI.GetChildUI(e);
	}

	static void Click(string strName)
	{
		string s = GameHost.Run("click " + strName);
		Assert.True(s == string.Empty, s + GameHost.Screen());
	}

	[Fact] // M3: a hero, a PvP life and a return ticket bought with ruby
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
		Assert.Equal((400, iLife + 1, 1, true), Saved(() => (User.GetCash(), User.iLife, User.GetItemCount(899978), User.CheckCharacter(2))));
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
}

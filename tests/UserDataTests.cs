using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Xunit;
using static TestSetup;

// Saves and account settings across runs of the game: a second GameHost.Start on the same folder is the next run.
public class UserDataTests
{
	static CFileControl Files => CSingleton<CFileControl>.Instance;
	static string Dir => Files.GetAndroidFilePath();
	static long[] Saves => Directory.GetFiles(Dir, "link*.lkt").Select(f => long.Parse(Path.GetFileName(f)[4..^4])).OrderBy(n => n).ToArray();

	static string NewFolder() => Path.Combine(Path.GetTempPath(), "userdatatests", Guid.NewGuid().ToString("N"));

	// One run of the game up to the title with account and save read.
	static void Run(string strFolder)
	{
		GameHost.Start(strFolder);
		for (int i = 0; i < 900 && !(Client.IsFileLoadComplete() && GameHost.FindActive("Btt_play") != null); ++i)
			GameHost.Frames(1);
		Assert.True(Client.IsFileLoadComplete(), GameHost.Screen());
	}

	// A first account (made and saved by the play button) that then gains 777 gold and is saved again (on another device if given).
	static void PlayAndSave(string strFolder, string strDeviceID = null)
	{
		Run(strFolder);
		Wait.Until(() => GameHost.FindActive("Btt_play") != null, 0, () => GameHost.Frames(1));	// after the login's answer
		GameHost.Run("click Btt_play");
		for (int i = 0; i < 300 && GameHost.Scene == "Title"; ++i)
			GameHost.Frames(1);
		User.AddGold(777);
		if (strDeviceID != null)
			CSingleton<CGlobalUI>.Instance.m_strDeviceID = strDeviceID; // as if this save were made on that device
		Files.SaveFile();
	}

	[Fact]
	public void SaveFile_IsReadBackInTheNextRun()
	{
		string strFolder = NewFolder();
		PlayAndSave(strFolder);
		long lUserSeq = Client.pUser.lUserSeq;
		Run(strFolder);
		Assert.Equal((lUserSeq, "777", true, true), (Client.pUser.lUserSeq, User.biGold.ToString(), User.CheckCharacter(0), User.CheckCharacter(1)));
	}

	[Fact]
	public void AccountSettings_AreKeptInTheNextRun()
	{
		string strFolder = NewFolder();
		Run(strFolder);
		Option.eGraphic = COptionControl.E_GRAPHIC.GRAPHIC_LOW;
		Option.eSound = COptionControl.E_SOUND.SOUND_OFF;
		Option.eLang = COptionControl.E_LANG.LANG_JAP;
		Files.SaveAccount();
		Run(strFolder);
		Assert.Equal((COptionControl.E_GRAPHIC.GRAPHIC_LOW, COptionControl.E_SOUND.SOUND_OFF, COptionControl.E_LANG.LANG_JAP), (Option.eGraphic, Option.eSound, Option.eLang));
	}

	[Fact] // CFileControl.SaveFile keeps the last 10 files; LoadFile passes over a newer save under 5000 bytes.
	public void Saves_LastTenKept_SmallNewestSkipped()
	{
		string strFolder = NewFolder();
		PlayAndSave(strFolder);
		for (int i = 0; i < 12; ++i)
			Files.SaveFile();
		long lLast = Saves.Last();
		Assert.Equal(Enumerable.Range(0, 10).Select(i => lLast - 9 + i), Saves);

		// A valid save with less in it (no quests, 5 gold) under a newer number.
		string strKey = (string)typeof(CFileControl).GetField("SAVE_CRYPT_PREFIX", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		string strSmall = "link" + (lLast + 1) + ".lkt";
		var xml = new XmlDocument();
		xml.Load(new MemoryStream(CBitcryptor.DecryptFileToByte(Path.Combine(Dir, "link" + lLast + ".lkt"), strKey + "link" + lLast + ".lkt")));
		xml.SelectSingleNode("root/quests").RemoveAll();
		((XmlElement)xml.SelectSingleNode("root/userinfo")).SetAttribute("biGold", "5");
		CBitcryptor.EncryptByteToFile(Encoding.UTF8.GetBytes(xml.OuterXml), Path.Combine(Dir, strSmall), strKey + strSmall);
		Assert.InRange(new FileInfo(Path.Combine(Dir, strSmall)).Length, 1, 4999);

		Run(strFolder);
		Assert.Equal("777", User.biGold.ToString());
	}

	[Fact] // CFileControl.LoadFile: another device's save is refused (popup 10000285) and the user stays as it was.
	public void LoadFile_RefusesAnotherDevicesSave()
	{
		string strFolder = NewFolder();
		PlayAndSave(strFolder, "another-phone");
		Run(strFolder);
		Assert.Contains("This save belongs to another device.", GameHost.Screen());
		Assert.Equal(("0", false), (User.biGold.ToString(), User.CheckCharacter(0)));
	}

	[Fact] // CFileControl.LoadAccount with no account file writes one with the defaults.
	public void LoadAccount_NoFile_WritesDefaults()
	{
		string strFolder = NewFolder();
		Run(strFolder);
		Option.eGraphic = COptionControl.E_GRAPHIC.GRAPHIC_LOW;
		Files.SaveAccount();
		File.Delete(Path.Combine(Dir, "account.lkt"));
		Run(strFolder);
		Assert.Equal(COptionControl.E_GRAPHIC.GRAPHIC_NORMAL, Option.eGraphic);
		Assert.True(File.Exists(Path.Combine(Dir, "account.lkt")));
	}

	[Fact] // training: a sixth hero bought in the shop shows the lobby's training button (a return made); a hero put into a slot through the hunter picker earns into the sack while the azit runs; received and saved
	public void Training_HunterEarnsIntoTheSack_ReceivedAndSaved()
	{
		string strFolder = NewFolder();
		PlayAndSave(strFolder);
		Assert.True(Wait.Until(() => GameHost.Scene == "GamePlay", 3000, () => GameHost.Frames(1)));
		Popups.CloseAll();
		foreach (int i in new[] { 2, 3, 4 })   // what hours of play bring: three heroes, ruby for a fourth and a stage to return from
			User.NewCharacter(i);
		User.AddCash(1000 - User.GetCash());
		User.iNowMaxStage = User.iNowStage = User.iTotalMaxStage = 60;
		foreach (string s in new[] { "Btt_tears", "Btt_return_return" })   // the first return brings the azit, whose gold skill runs training
			Assert.Equal(string.Empty, GameHost.Run("click " + s));
		Assert.True(Wait.Until(() => User.iReturnCount == 1, 200, () => GameHost.Frames(1)));
		Assert.Null(GameHost.FindActive("Btt_training_set"));   // five heroes
		foreach (string s in new[] { "Btt_shop_gold", "Btt_shop_tab_hero", "Btt_hero_Character3", "Btt_hero_cash01", "Btt_shop_buy_item_item", "Btt_popup_set_ok9999", "Btt_close_shop_set" })   // Irene, the fourth on sale
			Assert.Equal(string.Empty, GameHost.Run("click " + s));
		Assert.Equal((0, 6), (User.GetCash(), User.GetCharacterCount()));

		foreach (string s in new[] { "Btt_training_set", "btt_training_hunter_slot_in0", "btt_hunter_select0", "Btt_hunter_select_ok_training_select" })
			Assert.Equal(string.Empty, GameHost.Run("click " + s));
		cTrainingHunter pHunter = User.GetTrainingHunterSlot(0);
		Assert.True(pHunter != null && User.GetTrainingHunterCharacter(pHunter.iCharacterIndex) == pHunter);

		Assert.True(Wait.Until(() => User.lstTrainingItem.Count > 0, 900, () => GameHost.Frames(1)), GameHost.Screen());
		cTrainingItem pItem = User.lstTrainingItem[0];
		Func<ScottGarland.BigInteger> wallet = pItem.iItemIndex switch { 899998 => () => User.biGold, 899994 => () => User.biReturn, _ => () => User.GetCash() };
		ScottGarland.BigInteger biBefore = wallet(), biCount = pItem.biItemCount;
		Assert.True(biCount > 0);
		Assert.Equal(string.Empty, GameHost.Run("click btt_training_receive0"));
		Assert.True(wallet() - biBefore >= biCount && !User.lstTrainingItem.Contains(pItem));
		int iHero = pHunter.iCharacterIndex;

		Run(strFolder);
		Assert.Equal((iHero, true), (User.GetTrainingHunterSlot(0)?.iCharacterIndex, User.CheckCharacter(5)));
		Assert.True(wallet() >= biBefore + biCount);
	}
}

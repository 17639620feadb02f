using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestSetup;

// The comic panel, opened from the lobby's options: its page comes from the stand-in server's cdn/ folder.
public class FixupsTests : IDisposable
{
	readonly string m_strDir = Path.Combine(Path.GetTempPath(), "fixupstests", Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_CDN_DIR", null);
		try { Directory.Delete(m_strDir, true); } catch (IOException) { }
	}

	[Fact] // The comic panel shows the title episode's page in the game's language (Korean or else English), fetched once
	public void Comic_PageComesFromTheStandInServer()
	{
		// The cdn folder holds a blank 4x3 page of the title episode in each language the server lists.
		string strCdn = Path.Combine(m_strDir, "cdn");
		foreach (string strFolder in new[] { "kor", "eng" })
		{
			Directory.CreateDirectory(Path.Combine(strCdn, "comic", strFolder));
			File.WriteAllBytes(Path.Combine(strCdn, "comic", strFolder, "0.png"), new Texture2D(4, 3).EncodeToPNG());
		}
		Environment.SetEnvironmentVariable("GAME_CDN_DIR", strCdn);

		Lobby();
		CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
		string strPage = pLang.GetDefaultLang() == COptionControl.E_LANG.LANG_KOR ? "kor" : "eng";
		int iAsked = StandInServers.Count("/cdn/comic/" + strPage + "/0.png");
		GameHost.Run("click Btt_option");
		GameHost.Run("click Btt_comic_menu");

		Assert.True(Until(() => GameHost.FindActive("sprite_murai_title_comic")?.GetComponent<UITexture>().mainTexture != null), GameHost.Screen());
		Assert.Equal(4, GameHost.FindActive("sprite_murai_title_comic").GetComponent<UITexture>().mainTexture.width);
		Assert.Equal(iAsked + 1, StandInServers.Count("/cdn/comic/" + strPage + "/0.png"));
		// The page is kept: the next opening reads it from the device, not the server.
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, strPage, "0.png")));
	}
}

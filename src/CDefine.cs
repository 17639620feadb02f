using System;
using System.Collections.Generic;
using ScottGarland;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The game's constants, shared scratch values and small maths helpers. The server addresses
/// come from settings (environment variables, see Setting) whose defaults point at this machine;
/// the host sets them to its stand-in servers.
/// </summary>
public class CDefine
{
	public enum ESTORE
	{
		google,
		onestore,
		appstore,
	}

	/// <summary>Unit kinds by their game names.</summary>
	public static class E_UNIT_TYPE
	{
		public const CUnit.e_UnitType UNIT_TYPE_CHARACTER = CUnit.e_UnitType.user;
	}

	/// <summary>The tutorial table's name for ResourceSwitcher's Android table mode.</summary>
	public static class eXMLResourceMode
	{
		public const ResourceSwitcher.eMode NonCompress = ResourceSwitcher.eMode.eAssetbundle;
	}

	/// <summary>The value of environment variable strName, or strDefault when it is not set.</summary>
	public static string Setting(string strName, string strDefault)
	{
		string strValue = Environment.GetEnvironmentVariable(strName);
		return string.IsNullOrEmpty(strValue) ? strDefault : strValue;
	}

	// ---- servers (settings GAME_SERVER_HOST, GAME_HTTP_PORT, GAME_CHAT_PORT, GAME_TIME_URL1, GAME_TIME_URL11-13; SetServers) ----
	public static string SERVER_URL;
	public static string ACCOUNT_URL;
	public static string TIME_URL1;
	public static string TIME_URL11;
	public static string TIME_URL12;
	public static string TIME_URL13;
	/// <summary>The patch / cdn files (ResourceSwitcher's "patch" entry).</summary>
	public static string PATCH_SERVER_URL;
	public static string VERSION_SERVER_ADDRESS;
	public static ushort VERSION_SERVER_PORT;
	public static string CHAT_SERVER_ADDRESS;
	public static ushort CHAT_SERVER_PORT;
	/// <summary>The web portal (billing pages, notices).</summary>
	public static string PORTAL_URL;

	static CDefine()
	{
		SetServers(Setting("GAME_SERVER_HOST", "127.0.0.1"), ushort.Parse(Setting("GAME_HTTP_PORT", "18080")), ushort.Parse(Setting("GAME_CHAT_PORT", "18801")));
	}

	/// <summary>Points every server address at the HTTP server and the chat server of that host.</summary>
	public static void SetServers(string strHost, ushort usHttpPort, ushort usChatPort)
	{
		SERVER_URL = "http://" + strHost + ":" + usHttpPort + "/";
		ACCOUNT_URL = SERVER_URL + "index.php";
		TIME_URL1 = Setting("GAME_TIME_URL1", SERVER_URL + "servertime.php");
		TIME_URL11 = Setting("GAME_TIME_URL11", SERVER_URL + "time1");
		TIME_URL12 = Setting("GAME_TIME_URL12", SERVER_URL + "time2");
		TIME_URL13 = Setting("GAME_TIME_URL13", SERVER_URL + "time3");
		PATCH_SERVER_URL = SERVER_URL + "cdn";
		PORTAL_URL = SERVER_URL + "portal";
		VERSION_SERVER_ADDRESS = strHost;
		VERSION_SERVER_PORT = usHttpPort;
		CHAT_SERVER_ADDRESS = strHost;
		CHAT_SERVER_PORT = usChatPort;
	}

	// ---- platform and store ----
	public const int PLATFORM = 0;
	public static ESTORE STORETYPE = ESTORE.google;
	public static string APP_PACKAGE_NAME = "com.example.huntersquad";
	public static string RSA_KEY = Setting("GAME_RSA_KEY", string.Empty);
	public static string ADMOB_APP_ID = "YOUR_ADMOB_APP_ID";
	public static string ADMOB_BANNER_ID = "YOUR_ADMOB_BANNER_ID";
	public static string ADMOB_INTERSTITIAL_ID = "YOUR_ADMOB_INTERSTITIAL_ID";
	public static string ADMOB_VIDEO_ID = "YOUR_ADMOB_VIDEO_ID";
	public static string ADCOLONY_ZONE_ID = "YOUR_ADCOLONY_ZONE_ID";
	/// <summary>Kind of account the cloud save is kept under (sent as "type").</summary>
	public static int iCloudType = 0;

	// ---- scenes ----
	public static string strScenePatch = "Patch";
	public static string strSceneTitle = "Title";
	public static string strSceneOpening = "Opening";
	public static string strSceneLoading = "Loading";
	public static string strSceneGamePlay = "GamePlay";
	public static string strSceneEnding = "Ending";
	public static string strSceneMain = "Main";
	public static string strSceneCharacter = "Character";
	public static string strSceneCharacterStart = "CharacterStart";
	public static string strSceneStatue = "Statue";
	public static string strSceneResult = "Result";
	public static string strSceneResultMuhan = "ResultMuhan";
	public static string strSceneResultPVP = "ResultPVP";

	// ---- prefabs and atlases ----
	public const string GUILD_PANEL_NAME = "popup_guild_Panel";
	public const string DEMONG_SHOP_SET = "demong_shop_set";
	public static string[] strListCharIconAtlas = { "popup_friend_cha_set", "popup_friend_cha_set2" };
	public static string[] strListEventBannerAtlas = { "event_banner", "event_banner2" };
	/// <summary>Game-play buttons that are held down; they get released when the game resumes.</summary>
	public static string[] strListPressButton =
	{
		"Joystick_attack0", "btt_attack1_set", "Btt_fury_all_set", "Btt_levelup_all_set", "Btt_click_monster",
		"btt_skill_set0", "btt_skill_set1", "btt_skill_set2",
		"btt_lvup_set0", "btt_lvup_set1", "btt_lvup_set2", "btt_lvup_set3", "btt_lvup_set4", "btt_lvup_set5",
	};

	// ---- music (sound keys, played in turn) ----
	public static string[] strListTitleBGM = { "bgm_title_01", "bgm_title_02" };
	public static string[] strListMainBGM = { "bgm_main_01", "bgm_main_02", "bgm_main_03" };
	public static string[] strListResultBGM = { "bgm_result_01", "bgm_result_02" };
	public static string[] strListEndingBGM = { "bgm_ending_01" };
	public static string[] strListOpeningBGM_mago = { "bgm_opening_mago" };
	public static string[] strListOpeningBGM_cave = { "bgm_opening_cave" };
	public static string[] strListOpeningBGM_final_battle = { "bgm_opening_final_battle" };
	public static string[] strListOpeningBGM_pursuit = { "bgm_opening_pursuit" };

	// ---- texts ----
	public static string[] strListAlphabet = { "K", "M", "B", "T", "aa", "ab", "ac", "ad", "ae", "af", "ag", "ah", "ai", "aj", "ak", "al", "am", "an", "ao", "ap", "aq", "ar", "as", "at", "au", "av", "aw", "ax", "ay", "az" };
	public static string[] strListAlphabetUpper = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J" };
	/// <summary>Language text codes of the mastery difficulties 1, 2, 3, ...</summary>
	public static int[] iDifficultName = { 20000101, 20000102, 20000103, 20000104, 20000105 };

	// ---- shop ----
	public const int ART_400010_ULTRAPACK = 400010;
	public const int ART_400011_ULTRAPACK = 400011;
	/// <summary>The day packs that shop entry 700 holds: shop index -> days (807 counts uses instead of days).</summary>
	public static Dictionary<int, int> dicPackageItemDay = new Dictionary<int, int>
	{
		{ 801, 30 }, { 802, 30 }, { 803, 30 }, { 807, 7 },
	};
	/// <summary>Equipment mileage: grade * 10 + smelt -> etc-table index of its point.</summary>
	public static Dictionary<int, int> dicEquipPointKey = new Dictionary<int, int>
	{
		{ 30, 600030 }, { 31, 600031 }, { 40, 600040 }, { 41, 600041 }, { 50, 600050 }, { 51, 600051 },
	};
	/// <summary>Core-mix experience multiplier by number of mixes (index 0 is the default).</summary>
	public static float[] fPotentialExp = { 1.0f, 1.5f, 2.0f };

	/// <summary>
	/// An item that hands out day packs: the first item of a daily shop entry, or of entry 700 that
	/// holds every day pack (the mail and the event lists show it as a pack and grant its days).
	/// </summary>
	public static bool IsDayPack(int iItemIndex)
	{
		CShopControl pShopControl = (CShopControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SHOP_CONTROL);
		if (pShopControl == null)
			return false;
		List<stShopPrice> lstPack = pShopControl.GetShopPriceList(stShopPrice.e_EtcType.daily);
		lstPack.Add(pShopControl.GetShopInfo(700));
		return lstPack.Exists(s => s != null && s.lstItem.Count > 0 && s.lstItem[0].iItemIndex == iItemIndex);
	}

	public static bool IsUltraPackage(int iShopIndex)
	{
		return iShopIndex == 780 || iShopIndex == 781;
	}

	public static bool IsSuperPackage(int iShopIndex)
	{
		return iShopIndex == 782 || iShopIndex == 783;
	}

	/// <summary>Adjust event token of an analytics category; empty when none is registered.</summary>
	public static string GetAdjust(string strCategory)
	{
		if (string.IsNullOrEmpty(strCategory))
			return string.Empty;
		if (strCategory == "IAP" || strCategory.StartsWith("purchase_") || strCategory.StartsWith("flow_") || strCategory == "repeat_return")
			return strCategory;
		return string.Empty;
	}

	// ---- sprites ----
	public static string GetArenaRank(byte btArenaRank)
	{
		return "arena_rank_" + btArenaRank;
	}

	public static string GetLeagueMark(byte btArenaRank)
	{
		return "league_mark_" + btArenaRank;
	}

	public static string GetGradeAura(byte btGrade)
	{
		return "grade_aura_" + btGrade;
	}

	// ---- anti-cheat: values are kept shifted by these offsets in memory ----
	// The byte offset equals the low byte of the others, since a field may be set with one and
	// read with another. Floats are not shifted: a shift would change the value read back.
	public const int ANTI_CHEAT_I = 0x2B5A;
	public const long ANTI_CHEAT_L = 0x2B5A;
	public const short ANTI_CHEAT_S = 0x2B5A;
	public const ushort ANTI_CHEAT_US = 0x2B5A;
	public const byte ANTI_CHEAT_BT = 0x5A;
	public const float ANTI_CHEAT_F = 0f;
	public static readonly BigInteger ANTI_CHEAT_BI = new BigInteger(0x2B5A);

	// ---- colours ----
	public static Color colorDamage = new Color(1f, 0.2f, 0.2f, 1f);
	public static Color colorOnline = new Color(0.3f, 1f, 0.3f, 1f);
	public static Color colorOffline = new Color(0.6f, 0.6f, 0.6f, 1f);
	public static Color colorSleep = new Color(1f, 0.8f, 0.2f, 1f);

	// ---- maths ----
	public const float DEGREE = Mathf.PI / 180f;
	public const float ANGLE_TO_RADIAN = Mathf.PI / 180f;
	public const float ToRadianMutiplier = Mathf.PI / 180f;
	public const float fDeg2Rad = Mathf.PI / 180f;
	public const float fDegToRad = Mathf.PI / 180f;
	/// <summary>Gravity of the thrown objects.</summary>
	public const float GT = 9.8f;
	public const long s_lTicksPerSecond = TimeSpan.TicksPerSecond;
	public static System.Random randSeed = new System.Random();
	public static Vector2 v2Resolution = new Vector2(1280f, 720f);
	public static Vector2 v2ResolutionHalf = new Vector2(640f, 360f);
	public static Vector3 v3NotVisiblePos = new Vector3(0f, -10000f, 0f);

	// ---- shared scratch values (one thread, reused to save allocations) ----
	public static float fTemp;
	public static float fTemp3;
	public static string strTemp;
	public static Vector2 v2Temp;
	public static Vector3 v3Temp;
	public static Vector3 v3Temp2;
	public static Vector3 v3Temp3;
	public static Vector3 v3Temp4;
	public static List<int> lstTemp = new List<int>();
	public static List<int> lstTemp2 = new List<int>();
	public static NavMeshHit pNavMeshHit;
	public static CPlayerInfo pTempPlayerInfo = new CPlayerInfo();
	public static CMonsterInfo pTempMonsterInfo = new CMonsterInfo();
	public static stCharacterInfo m_sEmptyCharacterInfo = new stCharacterInfo();
	public static stCardInfo m_sEmptyCardInfo = new stCardInfo();
	public static stSkin m_sEmptySkin = new stSkin();
	public static cPvpRank.cPvpChar m_pEmptyPvpChar = new cPvpRank.cPvpChar();
	public static CUnit.e_UnitType ekUnittype_Hero = CUnit.e_UnitType.user;

	/// <summary>
	/// Angle in degrees (0..360) of the direction from (x2, z2) back to (x1, z1). Callers turn
	/// 360 - angle into a step (-cos, sin) that points from (x1, z1) toward (x2, z2).
	/// </summary>
	public static float CalDegree(float fX1, float fZ1, float fX2, float fZ2)
	{
		float fDegree = Mathf.Atan2(fZ1 - fZ2, fX1 - fX2) * Mathf.Rad2Deg;
		return fDegree < 0f ? fDegree + 360f : fDegree;
	}

	/// <summary>fValue as a share of fMax (0 when fMax is 0).</summary>
	public static float CalPercent(float fMax, float fValue)
	{
		return fMax == 0f ? 0f : fValue / fMax;
	}

	public static float CalPercent(long lMax, long lValue)
	{
		return lMax == 0 ? 0f : (float)((double)lValue / lMax);
	}

	/// <summary>biValue as a share of biMax, held within a million times the whole either way (an overkill hit leaves HP far below 0).</summary>
	public static float CalPercent(BigInteger biMax, BigInteger biValue)
	{
		if (biMax == 0)
			return 0f;
		BigInteger biShare = biValue * 1000000 / biMax;
		BigInteger biLimit = 1000000000000L;
		if (biShare > biLimit)
			biShare = biLimit;
		else if (biShare < -biLimit)
			biShare = -biLimit;
		return (float)(BigInteger.ToInt64(biShare) / 1000000.0);
	}

	/// <summary>Rounds half away from zero to iDigits decimals.</summary>
	public static double ToHalfAdjust(double dValue, double iDigits = 0)
	{
		return Math.Round(dValue, (int)iDigits, MidpointRounding.AwayFromZero);
	}

	public static double ToRoundDown(double dValue, int iDigits = 0)
	{
		double dScale = Math.Pow(10, iDigits);
		return Math.Floor(dValue * dScale) / dScale;
	}

	public static double ToRoundUp(double dValue, int iDigits = 0)
	{
		double dScale = Math.Pow(10, iDigits);
		return Math.Ceiling(dValue * dScale) / dScale;
	}

	/// <summary>fValue cut down to fDigits decimals.</summary>
	public static float FloorPoint(float fValue, float fDigits)
	{
		float fScale = Mathf.Pow(10f, fDigits);
		return Mathf.Floor(fValue * fScale) / fScale;
	}

	/// <summary>Distance on the ground plane (x, z).</summary>
	public static float GetDistance2D(Vector3 v3A, Vector3 v3B)
	{
		float fX = v3A.x - v3B.x;
		float fZ = v3A.z - v3B.z;
		return Mathf.Sqrt(fX * fX + fZ * fZ);
	}

	public static bool IsSame2D(Vector3 v3A, Vector3 v3B)
	{
		return v3A.x == v3B.x && v3A.z == v3B.z;
	}

	/// <summary>Rotation (y in degrees) that faces from v3From toward v3To on the ground plane.</summary>
	public static Vector3 GetRotation2D(Vector3 v3From, Vector3 v3To)
	{
		return new Vector3(0f, Mathf.Atan2(v3To.x - v3From.x, v3To.z - v3From.z) * Mathf.Rad2Deg, 0f);
	}

	/// <summary>Replaces a NaN with 0; true when it was NaN.</summary>
	public static bool IsNanFloat(ref float fValue)
	{
		if (float.IsNaN(fValue) == false)
			return false;
		fValue = 0f;
		return true;
	}

	/// <summary>UI position (centre origin, v2Resolution units) to screen pixels.</summary>
	public static Vector3 ConvertPosUItoScreen(Vector3 v3Pos)
	{
		return new Vector3((v3Pos.x + v2ResolutionHalf.x) * Screen.width / v2Resolution.x,
			(v3Pos.y + v2ResolutionHalf.y) * Screen.height / v2Resolution.y, v3Pos.z);
	}

	static long s_lGUIDCount;

	/// <summary>A unit id unique in this run: the server number in the top byte, then a counter.</summary>
	public static void CreateGUID(ref long lGUID, byte btServerNo)
	{
		lGUID = ((long)btServerNo << 56) | (++s_lGUIDCount & 0x00FFFFFFFFFFFFFFL);
	}

	public static void DebugLog(object pMessage)
	{
		Debug.Log(pMessage);
	}

	public static void DebugLogError(string strMessage)
	{
		Debug.LogError(strMessage);
	}
}

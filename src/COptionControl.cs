/*
 * Holds the client's option and preference state: sound, effects, language, graphics, sort and
 * auto-speed flags, ranking tab choices, shop banner hiding and the chosen video ad provider. Most
 * members are plain get/set properties over private fields. A few Set methods push the stored
 * state outward: sound and FX mutes go to the sound control and the pUI audio sources, the
 * language goes to the language control, and the alarm goes to Tapjoy push settings. GetGameSpeed
 * combines this state with user info and server time to pick a play-speed multiplier.
 * GetSelectVideoAds picks a ready ad provider and saves the account when that choice changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;

/// <summary>
/// Registered as a CControl; LoadFromFile runs its load at most once, and pUI is null-checked in
/// most methods before labels or audio sources are touched.
/// </summary>
public class COptionControl : CControl
{
	public enum E_GRAPHIC
	{
		GRAPHIC_HIGH,
		GRAPHIC_NORMAL,
		GRAPHIC_LOW,
	};

	public enum E_CONTROL
	{
		CONTROL_FIX,
		CONTROL_FREE,
	};

	public enum E_SOUND
	{
		SOUND_ON,
		SOUND_OFF,
		/// <summary>
		/// Sentinel after the two real states; the switch in SetOption has no case for it.
		/// </summary>
		MAX_SOUND,
	};

	public enum E_VIBRATE
	{
		VIBRATE_ON,
		VIBRATE_OFF,
	}

	public enum E_FX
	{
		FX_ON,
		FX_OFF,
		MAX_FX,
	};

	/// <summary>
	/// Message setting toggled by SetMessage, which uses MAX_MESSAGE as its wrap point.
	/// </summary>
	public enum E_MESSAGE
	{
		MESSAGE_ON,
		MESSAGE_OFF,
		MAX_MESSAGE,
	};

	public enum E_TEXT
	{
		TEXT_ON,
		TEXT_OFF,
	}

	public enum E_CAMERA_SHAKE
	{
		CAMERA_SHAKE_ON,
		CAMERA_SHAKE_OFF,
	}

	public enum E_GCM
	{
		GCM_ON,
		GCM_OFF,
	}

	public enum E_LANG
	{
		LANG_ENG,
		LANG_KOR,
		LANG_JAP,
		LANG_CHI,
		LANG_THA,
		LANG_FRA,
		LANG_RUS,
		LANG_GER,
		LANG_IND,
		LANG_TAI,
		LANG_ESP,
		LANG_POR,
		LANG_ITA,
		LANG_VTN,
		LANG_ARB,
	}

	public enum E_ALARM
	{
		ALARM_ON,
		ALARM_OFF,
		MAX_ALARM,
	}

	/// <summary>
	/// User sound choice; GetBGMSoundOn reads it, and SetSound applies the result to the BGM.
	/// </summary>
	private E_SOUND m_eSound;
	/// <summary>
	/// Set only by SetEarphone from a "YES" or other reply string.
	/// </summary>
	private E_SOUND m_eEarphone;
	/// <summary>
	/// Set only by SetRingerMode from a "YES" or other reply string.
	/// </summary>
	private E_SOUND m_eRingerMode;
	private E_FX m_eFx;
	private E_ALARM m_eAlarm;
	private E_MESSAGE m_eMessage;
	private E_TEXT m_eText;
	private E_CAMERA_SHAKE m_eCameraShake;
	/// <summary>
	/// Passed with m_strLanguageCode to the language control by SetLang.
	/// </summary>
	private E_LANG m_eLang = E_LANG.LANG_KOR;
	private E_GRAPHIC m_eGraphic = E_GRAPHIC.GRAPHIC_NORMAL;
	private E_CONTROL m_eControl = E_CONTROL.CONTROL_FREE;
	private E_VIBRATE m_eVibrate = E_VIBRATE.VIBRATE_OFF;
	private E_GCM m_eGcmReceive = E_GCM.GCM_OFF;
	/// <summary>
	/// Sent alongside m_eLang in SetLang, so the enum and the code string should describe the same
	/// language.
	/// </summary>
	private string m_strLanguageCode = "en";		// 언어 코드
	private bool m_bSortPetPower;					// 펫 정렬 내림차순
	private bool m_bGameSpeed;						// 게임 속도

	private bool m_bSortCharHave;					// 캐릭 몇개 가지고 있나
	private bool m_bSortCharPower;					// 캐릭 전투력
	private bool m_bSortArtifactLevel;				// 아티팩트 레벨 정렬
	private bool m_bSortAdsAlarm;
	private bool m_bSortAdsSpeed;

	private bool m_bAutoDungeon;					// 게임속도 자동 설정 - 던전
	private bool m_bAutoArena;						// 게임속도 자동 설정  - 아레나
	private bool m_bAutoChaos;						// 게임속도 자동 설정 - 챠오스
	private bool m_bAutoHellGate;					// 게임속도 자동 설정 - 지옥문
	private bool m_bAutoGuildRaid;					// 게임속도 자동 설정 - 레이드
	private bool m_bAutoGuildCoop;					// 게임속도 자동 설정 - 공동 토벌

	/// <summary>
	/// Keyed by shop index; a missing key reads as shown (false) through GetPackCheck.
	/// </summary>
	Dictionary<int, bool> m_dicPackCheck			// 특정패키지 상점버튼 숨김상태 true 숨김, false 표시
		= new Dictionary<int, bool>();

	/// <summary>
	/// Volumes are stored as given; no setter here clamps them to any range.
	/// </summary>
	private float m_fBGMVolume = 0.5f;              // 배경음 볼륨 (기본)
	private float m_fFXVolume = 1.0f;               // 효과음 볼륨 (기본)
	private float m_fENVVolume = 0.5f;              // 중로드 볼륨 (기본)
	private float m_fBroadCastVolume = 0.5f;		// 방송 볼륨 (기본)

	private bool m_bTodayMail;						// 오늘 메일 확인함
	private bool m_bCheckLevelUpPack;               // 레벨 찜 패키지 확인함

	private bool m_bGuildWarToggle;					// 토글
	private bool m_bGuildWarMy = true;				// 내가 길드장일때 길드전 상황 받아보기
	private bool m_bGuildWarEnemy = true;			// 길드장 타겟 일때 길드전 상황 받아보기

	/// <summary>
	/// Set to true whenever SetEarphone is called, even with an empty message, so it records that a
	/// reply arrived, not what it said.
	/// </summary>
	private bool m_bResponseEarphone;
	private bool m_bResponseRingerMode;

	/// <summary>
	/// Defaults to false.
	/// </summary>
	private bool m_bAccountTerm = false;

	private bool m_bDefaultLanguage = false;

	private bool m_bShowAttentionPanel;

	public bool bShowAttentionPanel {
		get { return m_bShowAttentionPanel; }
		set { m_bShowAttentionPanel = value; }
	}


	/// <summary>
	/// Seeds seven shop indices as hidden before any load, so those banners stay hidden unless a
	/// later SetPackCheck or a dicPackCheck assignment changes them.
	/// </summary>
	public COptionControl(CControl.EControlID eControlID, float fUpdateTime)
		: base(eControlID, fUpdateTime)
	{
		SetPackCheck(804, true);
		SetPackCheck(805, true);
		SetPackCheck(806, true);
		SetPackCheck(8040, true);
		SetPackCheck(8041, true);
		SetPackCheck(8080, true);
		SetPackCheck(8081, true);
	}

	/// <summary>
	/// 객체 소멸
	/// </summary>
	override public void OnDestroy()
	{

	}

	/// <summary>
	/// 초기화
	/// </summary>
	override public void Init()
	{
	}

	/// <summary>
	/// Coroutine that finishes in its first step: once the complete flag is set it exits at once;
	/// otherwise it loads and then marks completion, with no yield in between.
	/// </summary>
	override public IEnumerator LoadFromFile()
	{
		if (GetLoadFromFileComplete())
			yield break;

		TryLoadFromFile();
		LoadFromFileComplete();
	}

	/// <summary>
	/// 갱신
	/// </summary>
	override public void Update()
	{
	}

	public void InitVolume()
	{
	}

	/// <summary>
	/// Writes the Korean on/off text for sound and message into the "txt_sound" and "txt_message"
	/// labels; with pUI null or a MAX value the labels are left as they are.
	/// </summary>
	public void SetOption()
	{
		switch (m_eSound)
		{
			case E_SOUND.SOUND_ON:
				if (pUI != null)
					pUI.EditUILabelText("txt_sound", "켜짐");
				break;
			case E_SOUND.SOUND_OFF:
				if (pUI != null)
					pUI.EditUILabelText("txt_sound", "꺼짐");
				break;
		}

		switch (m_eMessage)
		{
			case E_MESSAGE.MESSAGE_ON:
				if (pUI != null)
					pUI.EditUILabelText("txt_message", "켜짐");
				break;
			case E_MESSAGE.MESSAGE_OFF:
				if (pUI != null)
					pUI.EditUILabelText("txt_message", "꺼짐");
				break;
		}
	}

	/// <summary>
	/// 설정 완료
	/// 그래픽 설정
	/// </summary>
	public void SetGraphic()
	{
	}

	/// <summary>
	/// 사운드 설정 완료
	/// </summary>
	public void SetSound()
	{
		// Mutes the BGM when GetBGMSoundOn is false, which also covers the sleep-mode panel being
		// active.
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SOUND_CONTROL);
		pSoundControl.BGMMute(!GetBGMSoundOn());
	}

	/// <summary>
	/// 효과음 설정 완료
	/// </summary>
	public void SetFX()
	{
		// Mutes the sound control's FX and, when pUI exists, every audio source it holds, both
		// from the same GetFXSoundOn result.
		CSoundControl pSoundControl = (CSoundControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SOUND_CONTROL);
		pSoundControl.FXMute(!GetFXSoundOn());

		if (pUI != null)
		{
			pUI.SetAllAudioSourceMute(!GetFXSoundOn());
		}
	}

	/// <summary>
	/// Marks the reply as received before the empty check, so an empty message still counts for
	/// GetResponseEarphoneANDRingerMode but leaves m_eEarphone unchanged.
	/// </summary>
	public void SetEarphone(string strMessage)
	{
		m_bResponseEarphone = true;
		if (string.IsNullOrEmpty(strMessage))
			return;

		// Exact, case-sensitive match: "YES" gives SOUND_ON, and any other non-empty text such as
		// "yes" gives SOUND_OFF.
		if (strMessage == "YES")
		{
			m_eEarphone = E_SOUND.SOUND_ON;
		}
		else
		{
			m_eEarphone = E_SOUND.SOUND_OFF;
		}
		// Reapplies BGM and FX mutes after the setting changes.
		SetSound();
		SetFX();
	}

	/// <summary>
	/// Works like SetEarphone but for m_eRingerMode and m_bResponseRingerMode.
	/// </summary>
	public void SetRingerMode(string strMessage)
	{
		m_bResponseRingerMode = true;
		if (string.IsNullOrEmpty(strMessage))
			return;

		if (strMessage == "YES")
		{
			m_eRingerMode = E_SOUND.SOUND_ON;
		}
		else
		{
			m_eRingerMode = E_SOUND.SOUND_OFF;
		}
		SetSound();
		SetFX();
	}

	/// <summary>
	/// 언어 설정 완료
	/// </summary>
	public void SetLang()
	{
		// Pushes the stored language enum and code to the language control before any label is
		// rewritten.
		CLanguageControl pLanguageControl = (CLanguageControl)CSingleton<CClient>.Instance.Control(EControlID.CI_LANG_CONTROL);
		pLanguageControl.SetDefaultLang(m_eLang, m_strLanguageCode);
			
		if (pUI != null)
		{
            // 폰트 변경해서, 해상도에 따라 텍스츠 바뀌어야한다. 고로, 이런방식으로 변경
            pUI.EditLanguageText();

            // After the texts are rewritten, the same UI is handed to the global UI as its main
            // UI.
            CSingleton<CGlobalUI>.Instance.SetMainUI(pUI);
        }
    }

	/// <summary>
	/// 메시지 설정 완료
	/// </summary>
	public void SetMessage()
	{
		// Cycles the value. MESSAGE_ON (0) becomes MESSAGE_OFF (1), and MESSAGE_OFF becomes
		// MAX_MESSAGE (2), which is reset to MESSAGE_ON.
		m_eMessage++;
		if (m_eMessage == E_MESSAGE.MAX_MESSAGE)
			m_eMessage = E_MESSAGE.MESSAGE_ON;
	}

	/// <summary>
	/// BGM 볼륨 설정 완료
	/// </summary>
	public void SetBGMVolume(float fVolume)
	{
		// Stores the value read back through fBGMVolume, then calls InitVolume.
		m_fBGMVolume = fVolume;
		InitVolume();
	}

	/// <summary>
	/// FX 볼륨 설정 완료
	/// </summary>
	public void SetFXVolume(float fVolume)
	{
		m_fFXVolume = fVolume;
		InitVolume();
	}

	/// <summary>
	/// 알림 설정 완료
	/// </summary>
	public void SetAlarm()
	{
        // Push notifications are disabled only for ALARM_OFF; ALARM_ON and MAX_ALARM both leave
        // them enabled.
        TapjoyUnity.Tapjoy.SetPushNotificationDisabled(m_eAlarm == E_ALARM.ALARM_OFF);
	}

	/// <summary>
	/// requestAd, requestAd2 and requestAd3 forward directly to the matching AndroidManager calls.
	/// </summary>
	public void requestAd()
	{
		AndroidManager.Instance.requestAd();
	}
	public void requestAd2()
	{
		AndroidManager.Instance.requestAd2();
	}
	public void requestAd3()
	{
		AndroidManager.Instance.requestAd3();
	}

	#region Option
	/// <summary>
	/// Any active sleep-mode panel forces false regardless of m_eSound, so SetSound mutes the BGM
	/// while it is shown.
	/// </summary>
	public bool GetBGMSoundOn()
	{
		// 수면모드 활성화 상태면, Mute상태로 변경한다.
		if (pUI != null && pUI.GetActiveUI("sleep_set(Clone)_sleep"))
		{
			return false;
		}

		if (m_eSound == E_SOUND.SOUND_ON)
			return true;

		return false;
	}

	/// <summary>
	/// Same sleep-mode override as GetBGMSoundOn, applied to m_eFx.
	/// </summary>
	public bool GetFXSoundOn()
	{
		// 수면모드 활성화 상태면, Mute상태로 변경한다.
		if (pUI != null && pUI.GetActiveUI("sleep_set(Clone)_sleep"))
		{
			return false;
		}

		if (m_eFx == E_FX.FX_ON)
			return true;

		return false;
	}

	/// <summary>
	/// True only after both SetEarphone and SetRingerMode have been called at least once.
	/// </summary>
	public bool GetResponseEarphoneANDRingerMode()
	{
		return m_bResponseEarphone && m_bResponseRingerMode;
	}

	/// <summary>
	/// A null or empty country returns false. Otherwise it is a substring test on the comma-joined
	/// list: "FR" is found and gives true, while "US" gives false.
	/// </summary>
	public bool isEuropeanUnion()
	{
		if (string.IsNullOrEmpty(CSingleton<CGlobalUI>.Instance.m_strCountry))
			return false;

		string strEUCountry = @"GR,NL,DK,DE,LV,RO,LU,LT,MT,BE,BG,SE,ES,SK,SI,IE,EE,GB,AT,IT,CZ,HR,CY,PT,PL,FR,FI,HU";

		if (strEUCountry.Contains(CSingleton<CGlobalUI>.Instance.m_strCountry))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	#endregion

	#region GET/SET
	/// <summary>
	/// 소리 유무 얻기
	/// </summary>
	public E_SOUND eSound
	{
		get { return m_eSound; }
		set { m_eSound = value; }
	}

	/// <summary>
	/// 이어폰 유무 얻기
	/// </summary>
	public E_SOUND eEarphone
	{
		get { return m_eEarphone; }
		set { m_eEarphone = value; }
	}

	/// <summary>
	/// 링거모드 유무 얻기
	/// </summary>
	public E_SOUND eRingerMode
	{
		get { return m_eRingerMode; }
		set { m_eRingerMode = value; }
	}

	/// <summary>
	/// FX 유무 얻기
	/// </summary>
	public E_FX eFx
	{
		get { return m_eFx; }
		set { m_eFx = value; }
	}

	/// <summary>
	/// 메시지 유무 얻기
	/// </summary>
	public E_MESSAGE eMessage
	{
		get { return m_eMessage; }
		set { m_eMessage = value; }
	}

	/// <summary>
	/// 그래픽 설정 얻기
	/// </summary>
	public E_GRAPHIC eGraphic
	{
		get { return m_eGraphic; }
		set { m_eGraphic = value; }
	}

	/// <summary>
	/// 조이스틱 설정 얻기
	/// </summary>
	public E_CONTROL eControl
	{
		get { return m_eControl; }
		set { m_eControl = value; }
	}

	/// <summary>
	/// 진동 설정 얻기
	/// </summary>
	public E_VIBRATE eVibrate
	{
		get { return m_eVibrate; }
		set { m_eVibrate = value; }
	}

	/// <summary>
	/// 글자수 제한 설정 얻기
	/// </summary>
	public E_TEXT eText
	{
		get { return m_eText; }
		set { m_eText = value; }
	}

	/// <summary>
	/// 카메라 흔들림 유무 얻기
	/// </summary>
	public E_CAMERA_SHAKE eCameraShake
	{
		get { return m_eCameraShake; }
		set { m_eCameraShake = value; }
	}

	/// <summary>
	/// 푸시 알림 설정 얻기
	/// </summary>
	public E_GCM eGcmReceive
	{
		get { return m_eGcmReceive; }
		set { m_eGcmReceive = value; }
	}

	/// <summary>
	/// 배경음 볼륨 얻기
	/// </summary>
	public float fBGMVolume
	{
		get { return m_fBGMVolume; }
		set { m_fBGMVolume = value; }
	}

	/// <summary>
	/// 효과음 볼륨 얻기
	/// </summary>
	public float fFXVolume
	{
		get { return m_fFXVolume; }
		set { m_fFXVolume = value; }
	}

	/// <summary>
	/// 중로드 볼륨 얻기
	/// </summary>
	public float fENVVolume
	{
		get { return m_fENVVolume; }
		set { m_fENVVolume = value; }
	}

	/// <summary>
	/// 방송 볼륨 얻기
	/// </summary>
	public float fBroadCastVolume
	{
		get { return m_fBroadCastVolume; }
		set { m_fBroadCastVolume = value; }
	}

	/// <summary>
	/// 알림 설정 얻기
	/// </summary>
	public E_ALARM eAlaram
	{
		get { return m_eAlarm; }
		set { m_eAlarm = value; }
	}

	/// <summary>
	/// 언어유무 얻기
	/// </summary>
	public E_LANG eLang
	{
		get { return m_eLang; }
		set { m_eLang = value; }
	}

	/// <summary>
	/// 언어코드 얻기
	/// </summary>
	public string strLanguageCode
	{
		get { return m_strLanguageCode; }
		set { m_strLanguageCode = value; }
	}

	/// <summary>
	/// 게임 속도
	/// </summary>
	public bool bGameSpeed
	{
		get { return m_bGameSpeed; }
		set { m_bGameSpeed = value; }
	}

	/// <summary>
	/// 펫 정렬 내림차순
	/// </summary>
	public bool bSortPetPower
	{
		get { return m_bSortPetPower; }
		set { m_bSortPetPower = value; }
	}

	/// <summary>
	/// 캐릭 몇개 가지고 있나 정렬
	/// true 내림차순, false 오름차순
	/// </summary>
	public bool bSortCharHave
	{
		get { return m_bSortCharHave; }
		set { m_bSortCharHave = value; }
	}

	/// <summary>
	/// 캐릭 전투력 정렬
	/// </summary>
	public bool bSortCharPower
	{
		get { return m_bSortCharPower; }
		set { m_bSortCharPower = value; }
	}

	/// <summary>
	/// 아티팩트 레벨 정렬
	/// </summary>
	public bool bSortArtifactLevel
	{
		get { return m_bSortArtifactLevel; }
		set { m_bSortArtifactLevel = value; }
	}

	public bool bSortAdsAlarm
	{
		get { return m_bSortAdsAlarm; }
		set { m_bSortAdsAlarm = value; }
	}

	public bool bSortAdsSpeed
	{
		get { return m_bSortAdsSpeed; }
		set { m_bSortAdsSpeed = value; }
	}

	/// <summary>
	/// 게임속도 자동 설정 - 던전
	/// </summary>
	public bool bAutoDungeon
	{
		get { return m_bAutoDungeon; }
		set { m_bAutoDungeon = value; }
	}

	/// <summary>
	/// 게임속도 자동 설정  - 아레나
	/// </summary>
	public bool bAutoArena
	{
		get { return m_bAutoArena; }
		set { m_bAutoArena = value; }
	}

	/// <summary>
	/// 게임속도 자동 설정 - 챠오스
	/// </summary>
	public bool bAutoChaos
	{
		get { return m_bAutoChaos; }
		set { m_bAutoChaos = value; }
	}

	/// <summary>
	/// 게임속도 자동 설정 - 지옥문
	/// </summary>
	public bool bAutoHellGate
	{
		get { return m_bAutoHellGate; }
		set { m_bAutoHellGate = value; }
	}

	public bool bAutoGuildRaid
	{
		get { return m_bAutoGuildRaid; }
		set { m_bAutoGuildRaid = value; }
	}

	public bool bAutoGuildCoop
	{
		get { return m_bAutoGuildCoop; }
		set { m_bAutoGuildCoop = value; }
	}

	/// <summary>
	/// 길드장일때 길드전 상황 받아보기
	/// </summary>
	public bool bGuildWarMy
	{
		get { return m_bGuildWarMy; }
		set { m_bGuildWarMy = value; }
	}

	/// <summary>
	/// 길드장 타겟 일때 길드전 상황 받아보기
	/// </summary>
	public bool bGuildWarEnemy
	{
		get { return m_bGuildWarEnemy; }
		set { m_bGuildWarEnemy = value; }
	}

	/// <summary>
	/// 길드전 토글
	/// </summary>
	public bool bGuildWarToggle
	{
		get { return m_bGuildWarToggle; }
		set { m_bGuildWarToggle = value; }
	}

	/// <summary>
	/// 오늘 메일 여부
	/// </summary>
	public bool bTodayMail
	{
		get { return m_bTodayMail; }
		set { m_bTodayMail = value; }
	}

	/// <summary>
	/// 레벨 찜 체크 여부
	/// </summary>
	public bool bCheckLevelUpPack
	{
		get { return m_bCheckLevelUpPack; }
		set { m_bCheckLevelUpPack = value; }
	}

	/// <summary>
	/// Returns 0 while the app is disconnected, and 1 outside play, while the result panel is open
	/// or while m_bGameSpeed is off. With speed on, the order is: 2.0 for any 3/5 ad timer or ultra
	/// pack time, then 1.5 for a live package 803, 802 or 809, then 1.5 for a 2/4 ad timer,
	/// otherwise 1.
	/// </summary>
	public float GetGameSpeed()
	{
		// 통신 끊김
		if (CSingleton<CGlobalUI>.Instance.bDissconnectionApp)
			return 0;

		if (CSingleton<CState>.Instance.GameState == CState.GAME_STATE.GAME_STATE_PLAY)
		{
			// 결과 창이 나오면 2배속 사용 불가
			if (pUI.GetActiveUI("demong_result_set(Clone)"))
				return 1.0f;

			if (m_bGameSpeed)
			{
				CUserInfo pUserInfo = CSingleton<CClient>.Instance.pUser.pUserInfo;

				int iValue3 = pUserInfo.LimitAdTime3();
				int iValue5 = pUserInfo.LimitAdTime5();
				int iUltraTime = pUserInfo.GetBoostTime(stLiveItem.e_LiveType.ultra_pack, false);

				// 게임 3배속 광고
				if (iValue3 > 0 || iValue5 > 0 || iUltraTime > 0)
					return 2.0f;


				// 게임 2배속 광고 - 패키지
				if (pUserInfo.dicBuyPackageDayItem.ContainsKey(803) && pUserInfo.dicBuyPackageDayItem[803] > 0)
				{
					// 남은 시간
					System.DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
					// AplayTime starts as serverTime, so a value that fails to parse gives a
					// 0-second difference and the package counts as expired.
					System.DateTime AplayTime = serverTime;
					try
					{
						// The stored value is read as a yyyyMMddHHmmss end time; one hour past
						// server time gives 3600 seconds remaining, which yields 1.5.
						AplayTime = System.DateTime.ParseExact(pUserInfo.dicBuyPackageDayItem[803].ToString(), "yyyyMMddHHmmss", null);
					}
					catch
					{ }
					double dPlayTime = (AplayTime - serverTime).TotalSeconds;
					// The cast truncates, so less than one remaining second (0.9 s becomes 0) is
					// treated as expired.
					if ((int)dPlayTime > 0)
					{
						return 1.5f;
					}
				}
				// Same end-time check as package 803.
				if (pUserInfo.dicBuyPackageDayItem.ContainsKey(802) && pUserInfo.dicBuyPackageDayItem[802] > 0)
				{
					// 남은 시간
					System.DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
					System.DateTime AplayTime = serverTime;
					try
					{
						AplayTime = System.DateTime.ParseExact(pUserInfo.dicBuyPackageDayItem[802].ToString(), "yyyyMMddHHmmss", null);
					}
					catch
					{ }
					double dPlayTime = (AplayTime - serverTime).TotalSeconds;
					if ((int)dPlayTime > 0)
					{
						return 1.5f;
					}
				}
				// Same end-time check as packages 803 and 802.
				if (pUserInfo.dicBuyPackageDayItem.ContainsKey(809) && pUserInfo.dicBuyPackageDayItem[809] > 0)
				{
					// 남은 시간
					System.DateTime serverTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
					System.DateTime AplayTime = serverTime;
					try
					{
						AplayTime = System.DateTime.ParseExact(pUserInfo.dicBuyPackageDayItem[809].ToString(), "yyyyMMddHHmmss", null);
					}
					catch
					{ }
					double dPlayTime = (AplayTime - serverTime).TotalSeconds;
					if ((int)dPlayTime > 0)
					{
						return 1.5f;
					}
				}

				// 추가 시간 - 2배속
				int iValue2 = pUserInfo.LimitAdTime2();
				int iValue4 = pUserInfo.LimitAdTime4();
				// Ad timers checked last, so a live package already returned 1.5 before these are
				// read.
				if(iValue2 > 0 || iValue4 > 0)
					return 1.5f;
			}
		}

		return 1f;
	}

	/// <summary>
	/// 특정 상점 패키지의 상점배너 숨김 여부
	/// bValue == true
	/// 숨김
	/// </summary>
	public void SetPackCheck(int iShopIndex, bool bValue)
	{
		// Adds a missing key first, then overwrites, so repeated calls keep the last value rather
		// than throwing on a duplicate.
		if (false == m_dicPackCheck.ContainsKey(iShopIndex))
			m_dicPackCheck.Add(iShopIndex, false);

		m_dicPackCheck[iShopIndex] = bValue;
	}

	/// <summary>
	/// 특정 상점 패키지의 상점배너 숨김 여부
	/// bValue == true
	/// 숨김
	/// </summary>
	public bool GetPackCheck(int iShopIndex)
	{
		// Indices never set report false (shown), apart from the seven seeded in the constructor.
		if (false == m_dicPackCheck.ContainsKey(iShopIndex))
			return false;

		return m_dicPackCheck[iShopIndex];
	}

	protected CManager Manager(CManager.EManagerID eManagerID)
	{
		// Returns null when no CGamePlay instance exists, so callers must handle a null manager.
		if (CSingletonMono<CGamePlay>.Instance == null)
			return null;

		return CSingletonMono<CGamePlay>.Instance.Manager(eManagerID);
	}

	public Dictionary<int, bool> dicPackCheck
	{
		get { return m_dicPackCheck; }
		// Replacing the dictionary drops the constructor's seeded entries unless the new one
		// contains them.
		set { m_dicPackCheck = value; }
	}

	public bool bAccountTerm
	{
		get { return m_bAccountTerm; }
		set { m_bAccountTerm = value; }
	}

	public bool bDefaultLanguage
	{
		get { return m_bDefaultLanguage; }
		set { m_bDefaultLanguage = value; }
	}
	#endregion

	/// <summary>
	/// Selected arena ranking filter; stored only.
	/// </summary>
	e_ArenaRank m_eArenaRank;
	public e_ArenaRank eArenaRank {
		get { return m_eArenaRank; }
		set { m_eArenaRank = value; }
	}

	public enum e_PvpRankWeek {
		this_week,
		last_week,
		max,
	}

	/// <summary>
	/// Defaults to this_week, the first member.
	/// </summary>
	e_PvpRankWeek m_ePvpRankWeek;
	public e_PvpRankWeek ePvpRankWeek {
		get { return m_ePvpRankWeek; }
		set { m_ePvpRankWeek = value; }
	}

	public enum e_RankWorld {
		world,
		nation,

		max,
	}

	/// <summary>
	/// Defaults to world, the first member.
	/// </summary>
	e_RankWorld m_eRankWorld;

	public e_RankWorld eRankWorld {
		get { return m_eRankWorld; }
		set { m_eRankWorld = value; }
	}

	public enum e_RankWeek {
		all,
		this_week,
		last_week,

		max,
	}

	/// <summary>
	/// Unlike the other week selectors, it defaults explicitly to this_week rather than the first
	/// member (all).
	/// </summary>
	e_RankWeek m_eRankWeek = e_RankWeek.this_week;
	public e_RankWeek eRankWeek {
		get { return m_eRankWeek; }
		set { m_eRankWeek = value; }
	}

	/// <summary>
	/// Values are partly fixed. stage is 0 and time_attack is 4, so time_attack_1 to time_attack_20
	/// are 5 to 24, and time_attack_max is an alias of 24. Then guild_level is 100,
	/// team_power_basic 101 and team_power_level 102, and hell_gate_damage is 110, hell_gate_clear
	/// 111, hell_gate_clear_0 to hell_gate_clear_6 112 to 118, and max 119.
	/// </summary>
	public enum e_RankType {
		stage,
		team_power,
		connect_time,
		hell_gate,

		time_attack,
		time_attack_1,
		time_attack_2,
		time_attack_3,
		time_attack_4,
		time_attack_5,
		time_attack_6,
		time_attack_7,
		time_attack_8,
		time_attack_9,
		time_attack_10,
		time_attack_11,
		time_attack_12,
		time_attack_13,
		time_attack_14,
		time_attack_15,
		time_attack_16,
		time_attack_17,
		time_attack_18,
		time_attack_19,
		time_attack_20,

		time_attack_max = time_attack_20,

		guild_level = 100,
		team_power_basic,
		team_power_level,

		hell_gate_damage = 110,
		hell_gate_clear,
		hell_gate_clear_0,
		hell_gate_clear_1,
		hell_gate_clear_2,
		hell_gate_clear_3,
		hell_gate_clear_4,
		hell_gate_clear_5,
		hell_gate_clear_6,

		max,
	}

	/// <summary>
	/// Each ranking tab keeps its own e_RankType selection, with defaults stage, time_attack_1,
	/// team_power_level, hell_gate_damage and hell_gate_clear_0.
	/// </summary>
	public e_RankType eRankType { get { return m_eRankType; } set { m_eRankType = value; } }
	e_RankType m_eRankType = e_RankType.stage;
	public e_RankType eTimeAttack { get { return m_eTimeAttack; } set { m_eTimeAttack = value; } }
	e_RankType m_eTimeAttack = e_RankType.time_attack_1;
	public e_RankType eTeamPower { get { return m_eTeamPower; } set { m_eTeamPower = value; } }
	e_RankType m_eTeamPower = e_RankType.team_power_level;
	public e_RankType eHellGate { get { return m_eHellGate; } set { m_eHellGate = value; } }
	e_RankType m_eHellGate = e_RankType.hell_gate_damage;
	public e_RankType eHellClear { get { return m_eHellClear; } set { m_eHellClear = value; } }
	e_RankType m_eHellClear = e_RankType.hell_gate_clear_0;

	public enum e_CoopRank {
		solo,
		guild,

		max,
	}
	public e_CoopRank eCoopRank { get { return m_eCoopRank; } set { m_eCoopRank = value; } }
	/// <summary>
	/// Defaults to solo.
	/// </summary>
	e_CoopRank m_eCoopRank = e_CoopRank.solo;

	public e_SelectVideoAds eSelectVideoAds { get { return m_eSelectVideoAds; } set { m_eSelectVideoAds = value; } }
	/// <summary>
	/// Last provider stored by GetSelectVideoAds; starts at none.
	/// </summary>
	e_SelectVideoAds m_eSelectVideoAds = e_SelectVideoAds.none;

	/// <summary>
	/// True when any provider reports ready, checked in the order Unity Ads, AdMob, AdColony,
	/// AppLovin, Tapjoy; it does not change the stored choice.
	/// </summary>
	public bool CanSelectVideoAds()
	{
		if (Advertisement.IsReady("rewardedVideoZone"))
			return true;
		if (CSingletonMono<AdMobManager>.newInstance.IsReadyVideo())
			return true;

		if (AdColony.IsVideoAvailable(CDefine.ADCOLONY_ZONE_ID))
			return true;

		if (AppLovin.HasPreloadedInterstitial(null))
			return true;

		if (CSingletonMono<TapjoyManager>.newInstance.IsContentReady(TapjoyManager.e_TapjoyMenu.AutoPlayVideo))
			return true;

		return false;
	}

	/// <summary>
	/// Picks the first ready provider and returns none if none is ready. The account is saved only
	/// when the result differs from the stored choice, so repeated calls with the same result do
	/// not save.
	/// </summary>
	public e_SelectVideoAds GetSelectVideoAds()
	{
		// The search starts from none on every call, so the first candidate is always admob and
		// the previous choice does not shift the order.
		e_SelectVideoAds eSelectVideo = e_SelectVideoAds.none;
		int iRepeat = 0;
		bool bFindFirst = false;
		// The bound is total (6). Passes 1 to 5 try admob, unityAds, tapjoy, adColony and appLovin
		// in that order, and pass 6 reaches total, which matches no branch.
		while (iRepeat < (int)e_SelectVideoAds.total)
		{
			iRepeat ++;
			eSelectVideo++;

			// Wraps to admob on none or past total; starting from none, the increment never
			// reaches either case.
			if (eSelectVideo == e_SelectVideoAds.none || e_SelectVideoAds.total < eSelectVideo)
				eSelectVideo = e_SelectVideoAds.admob;

			if(eSelectVideo == e_SelectVideoAds.unityAds)
			{
				if (!Advertisement.IsReady("rewardedVideoZone"))
					continue;

				bFindFirst = true;
				break;
			}
			else if (eSelectVideo == e_SelectVideoAds.admob)
			{
				if (!CSingletonMono<AdMobManager>.newInstance.IsReadyVideo())
					continue;

				bFindFirst = true;
				break;
			}
			else if (eSelectVideo == e_SelectVideoAds.adColony)
			{
				if (!AdColony.IsVideoAvailable(CDefine.ADCOLONY_ZONE_ID))
					continue;

				bFindFirst = true;
				break;
			}
			else if (eSelectVideo == e_SelectVideoAds.appLovin)
			{
				if (!AppLovin.HasPreloadedInterstitial(null))
					continue;

				bFindFirst = true;
				break;
			}
			else if (eSelectVideo == e_SelectVideoAds.tapjoy)
			{
				if (!CSingletonMono<TapjoyManager>.newInstance.IsContentReady(TapjoyManager.e_TapjoyMenu.AutoPlayVideo))
					continue;

				bFindFirst = true;
				break;
			}
		}

		// Without a ready provider, eSelectVideo may be total after the loop, so it is reset to
		// none here.
		if (!bFindFirst)
			eSelectVideo = e_SelectVideoAds.none;

		if (m_eSelectVideoAds != eSelectVideo)
		{
			m_eSelectVideoAds = eSelectVideo;
			CSingleton<CFileControl>.Instance.SaveAccount();
		}

		return m_eSelectVideoAds;
	}

	/// <summary>
	/// Member order sets the order GetSelectVideoAds tries providers in, and total is its loop
	/// bound; inserting a member changes both.
	/// </summary>
	public enum e_SelectVideoAds
	{
		none,
		admob,
		unityAds,
		tapjoy,
		adColony,
		appLovin,

		total,

	}

	public enum e_SortChar
	{
		have,
		power,
	}
}

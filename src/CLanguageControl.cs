using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System;

public class CLanguageControl : CControl {
	// 코드로 찾는 시스템 문구 (언어 테이블 코드)
	public enum eText {
		lastUpgrade = 10000800,		// 최대 강화
		lessMaterial = 10000801,	// 재료 부족
	}

	private stLinkAddress m_sTempLinkAddress;
	private System.Text.StringBuilder sb;
	private List<stLinkAddress> m_lstLinkAddress;
	private Dictionary<string, COptionControl.E_LANG> m_dicLangCode;
	private Dictionary<COptionControl.E_LANG, Dictionary<int, string>> m_dicText;
	private COptionControl.E_LANG m_eLang;
	private bool m_bSwitch;
	private string m_strLanguageCode;

	private List<string> m_lstFlag = new List<string>(new string[] { "AE", "AR", "AT", "AU", "BE", "BG", "BR", "CA", "CH", "CI", "CL", "CM", "CN", "CO", "CU", "CZ", "DE", "DK", "DZ",
																			"EG", "ES", "FI", "FR", "GA", "GB", "GG", "GH", "GM", "GP", "GR", "GY", "HK", "HR", "HU",
																			"ID", "IL", "IN", "IQ", "IR", "IS", "IT", "JM", "JP", "KR", "KW", "LB", "LI", "LU", "MA",
																			"MC", "MX", "MY", "NG", "NL", "NO", "NZ", "PE", "PH", "PK", "PL", "PT", "PY", "QA", "RO",
																			"RU", "SA", "SE", "SG", "TH", "TR", "TW", "UA", "US", "UY", "UZ", "VN", "ZA" });
	private List<cArab> m_lstArab = new List<cArab>();

	public class cArab {
		public int iStart;
		public int iEnd;
	}

	public CLanguageControl(EControlID eControlID, float fUpdateTime) 
		: base(eControlID, fUpdateTime) { 
		m_sTempLinkAddress = new stLinkAddress();
		sb = new System.Text.StringBuilder();
		m_lstLinkAddress = new List<stLinkAddress>();
		m_dicLangCode = new Dictionary<string, COptionControl.E_LANG>();
		m_dicText = new Dictionary<COptionControl.E_LANG, Dictionary<int, string>>();
		m_strLanguageCode = "en";
	}

	#region override
	public override void OnDestroy()
	{

	}

	public override void Init()
	{

	}

	public override IEnumerator LoadFromFile()
	{
		if (GetLoadFromFileComplete())
			yield break;

		TryLoadFromFile();

		// 리소스 스위칭
		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "language_table.lkt";
		string strFile = System.IO.Path.GetFileNameWithoutExtension(strFilePath);

		XElement Xmldoc = null;

#if UNITY_IPHONE || UNITY_ANDROID || UNITY_WP8 || UNITY_IOS || UNITY_EDITOR_WIN || UNITY_WEBGL
		if (((Application.platform == RuntimePlatform.Android) &&
			(ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.eXMLResourceType.STREAMING_IN_APK)) ||
			((Application.platform == RuntimePlatform.WSAPlayerX86) || (Application.platform == RuntimePlatform.WSAPlayerX64) || (Application.platform == RuntimePlatform.WSAPlayerARM)))
		{
			using (WWW wwwUrl = new WWW(strFilePath))
			{
				yield return wwwUrl;

				if (wwwUrl.error != null)
				{
					CDefine.DebugLog("error : " + wwwUrl.error.ToString());
				}

				System.IO.Stream unCompressedStream = new System.IO.MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "KEY_PREFIX_PLACEHOLDER" + System.IO.Path.GetFileName(strFile)));
				System.Xml.XmlReader reader = XmlReader.Create(unCompressedStream);
				Xmldoc = XElement.Load(reader);
			}
		}
		else
		{
			System.IO.Stream unCompressedStream = new System.IO.MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "KEY_PREFIX_PLACEHOLDER" + System.IO.Path.GetFileName(strFile)));
			System.Xml.XmlReader reader = XmlReader.Create(unCompressedStream);
			Xmldoc = XElement.Load(reader);
		}
#else
		System.IO.Stream unCompressedStream = new System.IO.MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "KEY_PREFIX_PLACEHOLDER" + System.IO.Path.GetFileName(strFile)));
		System.Xml.XmlReader reader = XmlReader.Create(unCompressedStream);
		Xmldoc = XElement.Load(reader);
#endif
		if (Xmldoc != null)
		{
			LoadLanguageTable(Xmldoc);
		}

		LoadFromFileComplete();
	}

	private void LoadLanguageTable(XElement Xmldoc)
	{
		string strProductName = string.Empty;

		IEnumerable<XElement> eleRoot = Xmldoc.Elements();

		foreach (XElement eleElements in eleRoot)
		{
			switch (eleElements.Name.ToString())
			{
				case "metadata":
					IEnumerable<XElement> elemetadata = eleElements.Elements();
					foreach (XElement elecurrentElements in elemetadata)
					{
						IEnumerable<XAttribute> attribute = elecurrentElements.Attributes();
						foreach (XAttribute atr in attribute)
						{
							if (string.IsNullOrEmpty(atr.Value))
								continue;

							switch (atr.Name.ToString())
							{
								case "productName":
									strProductName = atr.Value;
									break;
							}
						}
					}
					break;

				case "link":
					IEnumerable<XElement> elelink = eleElements.Elements();
					foreach (XElement elecurrentElements in elelink)
					{
						stLinkAddress tempLink = new stLinkAddress();

						IEnumerable<XAttribute> attribute = elecurrentElements.Attributes();
						foreach (XAttribute atr in attribute)
						{
							if (string.IsNullOrEmpty(atr.Value))
								continue;

							switch (atr.Name.ToString())
							{
								case "index":
									tempLink.iIndex = int.Parse(atr.Value);
									break;
								case "type":
									tempLink.btType = byte.Parse(atr.Value);
									break;
								case "code":
									tempLink.strCode = atr.Value;
									break;
								case "icon":
									tempLink.strIcon = atr.Value;
									break;
								case "address":
									tempLink.strAddress = atr.Value;
									break;
							}
						}
						m_lstLinkAddress.Add(tempLink);
					}
					break;

				case "code":
					IEnumerable<XElement> elecode = eleElements.Elements();
					foreach (XElement elecurrentElements in elecode)
					{
						string strCode = string.Empty;
						COptionControl.E_LANG eLang = COptionControl.E_LANG.LANG_ENG;

						IEnumerable<XAttribute> attributecode = elecurrentElements.Attributes();
						foreach (XAttribute atrcode in attributecode)
						{
							switch (atrcode.Name.ToString())
							{
								case "code":
									strCode = atrcode.Value;
									break;
								case "language":
									eLang = (COptionControl.E_LANG)byte.Parse(atrcode.Value);
									break;
							}
						}
						// 여기까지 오면 code 한 항목 완료
						if (!m_dicLangCode.ContainsKey(strCode))
							m_dicLangCode.Add(strCode, eLang);
					}
					break;

				default:
					int nCode = 0;
					string strValue = string.Empty;
					COptionControl.E_LANG eLang2 = COptionControl.E_LANG.LANG_ENG;
					Dictionary<int, string> dicLang = new Dictionary<int, string>();

					switch(eleElements.Name.ToString())
					{
						case "eng":
							eLang2 = COptionControl.E_LANG.LANG_ENG;
							break;
						case "kor":
							eLang2 = COptionControl.E_LANG.LANG_KOR;
							break;
						case "jap":
							eLang2 = COptionControl.E_LANG.LANG_JAP;
							break;
						case "chi":
							eLang2 = COptionControl.E_LANG.LANG_CHI;
							break;
						case "tha":
							eLang2 = COptionControl.E_LANG.LANG_THA;
							break;
						case "fra":
							eLang2 = COptionControl.E_LANG.LANG_FRA;
							break;
						case "rus":
							eLang2 = COptionControl.E_LANG.LANG_RUS;
							break;
						case "ger":
							eLang2 = COptionControl.E_LANG.LANG_GER;
							break;
						case "indo":
							eLang2 = COptionControl.E_LANG.LANG_IND;
							break;
						case "tai":
							eLang2 = COptionControl.E_LANG.LANG_TAI;
							break;
						case "esp":
							eLang2 = COptionControl.E_LANG.LANG_ESP;
							break;
						// 2012.12.28 - 포루투갈어 추가
						case "por":
							eLang2 = COptionControl.E_LANG.LANG_POR;
							break;
						// 2015.06.16 - 이탈리아어 추가
						case "ita":
							eLang2 = COptionControl.E_LANG.LANG_ITA;
							break;
						// 2015.02.25 - 베트남어 추가
						case "vtn":
							eLang2 = COptionControl.E_LANG.LANG_VTN;
							break;
						// 2015.03.27 - 아랍어 추가
						case "arab":
							eLang2 = COptionControl.E_LANG.LANG_ARB;
							break;
					}

					IEnumerable<XElement> elecurrent = eleElements.Elements();
					foreach (XElement elecurrentElements in elecurrent)
					{
						IEnumerable<XAttribute> attribute = elecurrentElements.Attributes();
						foreach (XAttribute atr in attribute)
						{
							switch (atr.Name.ToString())
							{
								case "code":
									nCode = int.Parse(atr.Value);
									break;
								case "text":
									strValue = atr.Value;
									break;
							}
						}

						if (!dicLang.ContainsKey(nCode))
						{
							for (int i = 0; i < strValue.Length; i++)
							{
								if (strValue[i] == ' ' && (i + 1 < strValue.Length) && strValue[i + 1] == ' ')
								{
									strValue = strValue.Remove(i, 1);
									i--;
								}
								else if (strValue[i] == '\\' && (i + 2 < strValue.Length) && strValue[i + 1] == 'n' && strValue[i + 2] == ' ')
								{
									strValue = strValue.Remove(i + 2, 1);
									i--;
								}
							}

							// 2015.03.26 Arab
							if (eLang2 == COptionControl.E_LANG.LANG_ARB)
							{
								bool bArab = false;
								m_lstArab.Clear();
								for (int i = 0; i < strValue.Length; i++)
								{
									// 2014.01.20 - 아랍어
									if (bArab == false)
									{
										if (IsArab(strValue[i]) ||
											(strValue[i] == ' ' && 0 <= i - 1 && IsArab(strValue[i - 1]) && i + 1 < strValue.Length && IsArab(strValue[i + 1])))
										{
											bArab = true;

											cArab arab = new cArab();
											arab.iStart = i;
											arab.iEnd = strValue.Length;
											m_lstArab.Add(arab);
										}
									}
									else
									{
										if (IsArab(strValue[i]) == false)
										{
											if (strValue[i] == ' ' && (i + 1 < strValue.Length && IsArab(strValue[i + 1]) == false) ||
												strValue[i] != ' ')
											{
												bArab = false;

												if (m_lstArab.Count > 0)
													m_lstArab[m_lstArab.Count - 1].iEnd = i;
											}
										}
									}
								}

								// 2014.01.28 - 거꾸로 한다.
								for (int i = 0; i < m_lstArab.Count; i++)
								{
									cArab arab = m_lstArab[i];
									
									string substring = strValue.Substring(arab.iStart, arab.iEnd - arab.iStart);
									substring = Reverse(substring);
									
									strValue = strValue.Remove(arab.iStart, arab.iEnd - arab.iStart);
									strValue = strValue.Insert(arab.iStart, substring);
								}
							}

							dicLang.Add(nCode, strValue);
						}
					}

					if (!m_dicText.ContainsKey(eLang2))
						m_dicText.Add(eLang2, dicLang);
					break;
				
			}
		}
		
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}

	private bool IsHanJa(char c)
	{
		if ((0x3400 <= c && c <= 0x4DB5) 
		||	(0x4E00 <= c && c <= 0x9FFF)
		||	(0xF900 <= c && c <= 0xFAFF)
		||	(0x3400 <= c && c <= 0x3DBF)
		||	(0x4e00 <= c && c <= 0x9faf))
			return true;
		return false;
	}

	private bool IsArab(char c)
	{
		if (0x0600 <= c && c <= 0x06FF)
			return true;
		return false;
	}

	public override void Update()
	{
	}
	#endregion

	public void SetDefaultLang(COptionControl.E_LANG eLang, string strCode)
	{
		// 태국어를 벗어난 것은 TRUE고 태국어가 아니가 벗어난 것은 TRUE
		m_bSwitch = (eLang == COptionControl.E_LANG.LANG_THA && m_eLang != COptionControl.E_LANG.LANG_THA) || 
			(eLang != COptionControl.E_LANG.LANG_THA && m_eLang == COptionControl.E_LANG.LANG_THA);

		m_eLang = eLang;
		m_strLanguageCode = strCode;
	}
	
	public string GetLanguageCode(COptionControl.E_LANG _eLang)
	{
		foreach(string str in m_dicLangCode.Keys)
		{
			if(m_dicLangCode[str] == _eLang)
				return str;
		}

		return "en";
	}

	public COptionControl.E_LANG GetDefaultLang()
	{
		return this.m_eLang;
	}

	public string GetKorean(int iCode)
	{
		if (m_dicText.ContainsKey(COptionControl.E_LANG.LANG_KOR))
		{
			if (m_dicText[COptionControl.E_LANG.LANG_KOR].ContainsKey(iCode))
			{
				return m_dicText[COptionControl.E_LANG.LANG_KOR][iCode];
			}
		}
		return string.Empty;
	}

	public string GetEnglish(int iCode)
	{
		if (m_dicText.ContainsKey(COptionControl.E_LANG.LANG_ENG))
		{
			if (m_dicText[COptionControl.E_LANG.LANG_ENG].ContainsKey(iCode))
			{
				return m_dicText[COptionControl.E_LANG.LANG_ENG][iCode];
			}
		}
		return string.Empty;
	}

	public string GetText(int iCode)
	{
		if (m_dicText.ContainsKey(m_eLang))
		{
			if (m_dicText[m_eLang].ContainsKey(iCode))
			{
				return m_dicText[m_eLang][iCode];
			}
		}
		return string.Empty;
	}

	public COptionControl.E_LANG GetLanguageCode(string strCode)
	{
		if (m_dicLangCode.ContainsKey(strCode))
		{
			return m_dicLangCode[strCode];
		}
		return COptionControl.E_LANG.LANG_ENG;
	}

	public bool CheckFontSwitch()
	{
		return m_bSwitch;
	}

	// 2016.09.28 - 폰트 변경
	// 언어에 따른 폰트 리소스 찾기 및 폰트 설정
	public void SetLanFont(UIFont uiFont)
	{
		if(GetDefaultLang() == COptionControl.E_LANG.LANG_THA)
		{
			if (uiFont != null)
			{
				uiFont.replacement = ResourceSwitcher.Load("font/GarudaBoldDynamic", typeof(UIFont)) as UIFont;
			}
		}
		else if(GetDefaultLang() == COptionControl.E_LANG.LANG_JAP)
		{
			if (uiFont != null)
			{
				uiFont.replacement = ResourceSwitcher.Load("font/SpoqaHanSansJP", typeof(UIFont)) as UIFont;
			}
		}
		else if (GetDefaultLang() == COptionControl.E_LANG.LANG_CHI || GetDefaultLang() == COptionControl.E_LANG.LANG_TAI)
		{
			if (uiFont != null)
			{
				uiFont.replacement = ResourceSwitcher.Load("font/NanumGothicBoldDynamic", typeof(UIFont)) as UIFont;
			}
		}
		else if (GetDefaultLang() == COptionControl.E_LANG.LANG_KOR)
		{
			if (uiFont != null)
			{
				uiFont.replacement = ResourceSwitcher.Load("font/GODOB", typeof(UIFont)) as UIFont;
			}
		}
		// 2015.03.27 Arab
		// NotoKufiArabic-Regular
		else if (GetDefaultLang() == COptionControl.E_LANG.LANG_ARB)
		{
			if (uiFont != null)
			{
				uiFont.replacement = ResourceSwitcher.Load("font/NotoKufiArabic", typeof(UIFont)) as UIFont;
			}
		}
		else
		{
			if (uiFont != null)
			{
				uiFont.replacement = ResourceSwitcher.Load("font/NotoSansBold", typeof(UIFont)) as UIFont;
			}
		}
	}

	public string GetLanguageString()
	{
		return m_strLanguageCode;
	}

	public bool CheckFlag(string strCode)
	{
		if (string.IsNullOrEmpty(strCode))
			return false;

		strCode = strCode.ToUpper();

		bool bfind = false;
		for (int i = 0; i < m_lstFlag.Count; i++)
		{
			if (m_lstFlag[i] == strCode)
			{
				bfind = true;
				break;
			}
		}
		return bfind;
	}

	public List<string> GetFlag()
	{
		return m_lstFlag;
	}

	public stLinkAddress GetLinkAddress(byte btType, string strCode)
	{
		for (int i = 0; i < m_lstLinkAddress.Count; i++)
		{
			if (m_lstLinkAddress[i].btType == btType)
			{
				if (m_lstLinkAddress[i].strCode.Contains(strCode))
				{
					return m_lstLinkAddress[i];
				}
			}
		}

		if (btType == 0)
			return m_lstLinkAddress[0];

		return m_sTempLinkAddress;
	}

	public string Reverse(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}

		sb.Remove(0, sb.Length);
		for (int i = text.Length - 1; i >= 0; i--)
		{
			sb.Append(text[i]);
		}
		return sb.ToString();
	}
}

/*
 * Loads an encrypted XML table of pet definitions once, parses each pet record into an stPetInfo,
 * and serves lookups by pet index. LoadFromFile must run first: it reads and decrypts the file,
 * either through WWW or straight from disk depending on platform, then hands the parsed XML root
 * to LoadPetTable. LoadPetTable fills two dictionaries that share the same record objects: every
 * pet, and only the pets flagged active. GetPetInfo and the dictionary properties read those
 * tables without copying them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using System.Xml.Linq;
using System.IO;
using System.Globalization;
using System.Xml;


/// <summary>
/// Control that owns the pet tables; the constructor, Init, OnDestroy and Update do nothing, so the
/// tables are only filled by LoadFromFile.
/// </summary>
public class CPetControl : CControl
{

    /// <summary>
    /// Currency kinds for buying and ranking up a pet. The table stores them as byte numbers cast
    /// straight to this enum, so a number above 5 becomes a value with no named member.
    /// </summary>
    public enum e_PetCostType : int
    {
        none = 0,
        magomarble,		//마고의 돌
        honorstone,		//명예의 증표
        guildmedal,		//길드 포인트
        magotear,		//마고의 눈물
        ruby            //루비
    }

    /// <summary>
    /// Shared fallback that GetPetInfo returns for an unknown index; its lstSkill is null and
    /// lBuycost reads 0, and every caller gets the same instance.
    /// </summary>
    private stPetInfo m_sTempPetInfo = new stPetInfo();
    private Dictionary<int, stPetInfo> m_dicPetInfo = new Dictionary<int, stPetInfo>();
    /// <summary>
    /// Returns the same dictionary object as dicPetInfo, so changes made through either property
    /// are visible through both.
    /// </summary>
    public Dictionary<int, stPetInfo> DicTable { get { return m_dicPetInfo; } }
    /// <summary>
    /// Holds only the records whose active flag was 1; they are the same objects stored in
    /// m_dicPetInfo.
    /// </summary>
    private Dictionary<int, stPetInfo> m_dicActivePet = new Dictionary<int, stPetInfo>();

    public CPetControl(CControl.EControlID eControID, float fUpdateTime) : base(eControID, fUpdateTime)
	{
    }

    public override void OnDestroy()
    {

    }

    public override void Init()
    {
		
    }

	public override IEnumerator LoadFromFile()
    {
        // Once loading has completed, later calls end at once and the tables are not parsed again.
        if (GetLoadFromFileComplete())
            yield break;

        TryLoadFromFile();

		// The decryption key is built from a fixed prefix plus the file name without its
		// extension, here "demong_pet_table".
		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_pet_table.lkt";
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);
		XElement Xmldoc = null;
		
		// Android in WWW resource mode and the Windows Store players read the file through WWW;
		// every other platform decrypts the file directly from its path.
		if ((Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.eXML_FILE_RESOURCE_MODE.eXML_RESOURCE_MODE_USE_WWW) ||
			(Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM))
		{				
			using (WWW wwwUrl = new WWW(strFilePath))
			{
				yield return wwwUrl;
				// A WWW error is only logged; decryption and parsing still run on whatever bytes
				// were returned.
				if(wwwUrl.error != null)
				{
					CDefine.DebugLog("error : " + wwwUrl.error.ToString());	
				}
				Stream streamSource = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes,"calmetro" + Path.GetFileName(strFile)));
				XmlReader xmlReader = XmlReader.Create(streamSource);
				Xmldoc = XElement.Load(xmlReader);
			}									
		}
		else
		{	
			Stream streamSource = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "calmetro" + Path.GetFileName(strFile)));
			XmlReader xmlReader = XmlReader.Create(streamSource);
			Xmldoc = XElement.Load(xmlReader);			
		}
		
        // LoadFromFileComplete is called even when parsing is skipped, so the tables can stay
        // empty without a second attempt.
        if (Xmldoc != null) // xml 파일 로드 성공
        {
            LoadPetTable(Xmldoc);
        }

        LoadFromFileComplete();


    }

    /// <summary>
    /// Only top-level elements named "pet" are read, and each child of such an element is one pet
    /// record. Unknown attribute names are ignored. Malformed numbers make the Parse calls throw.
    /// </summary>
    private void LoadPetTable(XElement Xmldoc)
    {
        string strTemp = string.Empty;
        IEnumerable<XElement> xList_Top = Xmldoc.Elements();

        foreach (XElement xElement_Child_Top in xList_Top)
        {
            switch (xElement_Child_Top.Name.ToString())
            {
                case "pet":
                    IEnumerable<XElement> xList_child_1 = xElement_Child_Top.Elements();

                    foreach (XElement xElement_Child_1 in xList_child_1)
                    {
                        stPetInfo sPetInfo = new stPetInfo();
                        sPetInfo.lstSkill = new List<string>();

                        IEnumerable<XAttribute> xAttriList = xElement_Child_1.Attributes();
                        foreach (XAttribute xAttriElement in xAttriList)
                        {
                            // An empty attribute is skipped, so its field keeps the default: 0,
                            // null, false, or the zero shown by lBuycost.
                            if (String.IsNullOrEmpty(xAttriElement.Value))
                                continue;

                            switch (xAttriElement.Name.ToString())
                            {
                                case "index":
                                    // The index becomes the dictionary key; a record without one
                                    // is stored under 0.
                                    sPetInfo.iIndex = int.Parse(xAttriElement.Value);
                                    break;
                                case "순서":
                                    sPetInfo.iOrder = int.Parse(xAttriElement.Value);
                                    break;
                                case "buytype":
                                    // Byte.Parse rejects values outside 0 to 255 before the cast
                                    // to the currency enum.
                                    sPetInfo.iBuytype = (e_PetCostType)Byte.Parse(xAttriElement.Value);
                                    break;
                                case "buycost":
                                    sPetInfo.lBuycost = Int64.Parse(xAttriElement.Value);
                                    break;
                                case "lvuptype":
                                    sPetInfo.iLvuptype = (e_PetCostType)Byte.Parse(xAttriElement.Value);
                                    break;
                                case "get_code":
                                    sPetInfo.iGetcode = int.Parse(xAttriElement.Value);
                                    break;
                                case "passivetype":
                                    sPetInfo.iPassiveType = int.Parse(xAttriElement.Value);
                                    break;
                                case "passive1lv":
                                    // Floats use the invariant culture, so "1.5" parses the same
                                    // on every device locale.
                                    sPetInfo.fPassive1lv = float.Parse(xAttriElement.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "passive2lv":
                                    sPetInfo.fPassive2lv = float.Parse(xAttriElement.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "passive3lv":
                                    sPetInfo.fPassive3lv = float.Parse(xAttriElement.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "passive4lv":
                                    sPetInfo.fPassive4lv = float.Parse(xAttriElement.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "passive5lv":
                                    sPetInfo.fPassive5lv = float.Parse(xAttriElement.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "passive6lv":
                                    sPetInfo.fPassive6lv = float.Parse(xAttriElement.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "활성_retail":
                                    // Only the exact value 1 marks a pet active; any other byte,
                                    // or a missing attribute, leaves it inactive.
                                    sPetInfo.bActive = Byte.Parse(xAttriElement.Value) == 1 ? true : false;
                                    break;
                                case "icon":
                                    sPetInfo.sIcon = xAttriElement.Value;
                                    break;
                                case "iconMap":
                                    sPetInfo.sIconMap = xAttriElement.Value;
                                    break;
                                case "name_code":
                                    sPetInfo.iNameCode = int.Parse(xAttriElement.Value);
                                    break;
                                case "scale":
                                    sPetInfo.fScale = float.Parse(xAttriElement.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "shadowScale":
                                    sPetInfo.fShadowScale = float.Parse(xAttriElement.Value, CultureInfo.InvariantCulture);
                                    break;
                                case "minimun_rank":
                                    sPetInfo.iMinimum_rank = int.Parse(xAttriElement.Value);
                                    break;
                                case "max_rank":
                                    sPetInfo.iMax_rank = int.Parse(xAttriElement.Value);
                                    break;
                                case "LC_비용":
                                    sPetInfo.sLinkCost = xAttriElement.Value;
                                    break;
                                case "fury_sound":
                                    sPetInfo.sFurySound = xAttriElement.Value;
                                    break;
                                case "strModel":
                                    sPetInfo.sModel = xAttriElement.Value;
                                    break;
                                case "flypoint":
                                    sPetInfo.fFlypoint = float.Parse(xAttriElement.Value, CultureInfo.InvariantCulture);
                                    break;

                            }

                        } // 하나의 펫에 대한 정보
                        // A missing, empty or zero shadowScale falls back to 1.0, so a shadow is
                        // never sized to nothing by default.
                        if (sPetInfo.fShadowScale == 0.0f)
                            sPetInfo.fShadowScale = 1.0f;

                        // Skills come from consecutive attributes s1, s2, s3 and so on, stopping
                        // at the first gap; with s1, s2 and s4 only two skills are kept. Unlike
                        // the loop above, empty skill values are still added.
                        byte iCount = 1;
                        strTemp = "s" + iCount;
                        while (xElement_Child_1.Attribute(strTemp) != null)
                        {
                            sPetInfo.lstSkill.Add(xElement_Child_1.Attribute(strTemp).Value);
                            strTemp = "s" + (++iCount);
                        }

                        // A repeated index makes Dictionary.Add throw, which stops loading of the
                        // rest of the table.
                        m_dicPetInfo.Add(sPetInfo.iIndex, sPetInfo);

                        if (sPetInfo.bActive)
                            m_dicActivePet.Add(sPetInfo.iIndex, sPetInfo);

                    }
                    break;
            }
        } // 펫 테이블 전체정보

        // Clears the parsed XML tree once its data has been copied into the records.
        Xmldoc.RemoveAll();
        Xmldoc = null;		
    }




    /// <summary>
    /// Unknown indices get the shared m_sTempPetInfo rather than null, so callers must not change
    /// fields on the result without checking the index first.
    /// </summary>
    public stPetInfo GetPetInfo(int iIndex)
    {
        if (m_dicPetInfo.ContainsKey(iIndex))
        {
            return m_dicPetInfo[iIndex];
        }
        else
        {
            return m_sTempPetInfo;
        }
    }

    public Dictionary<int, stPetInfo> dicPetInfo
    {
        get { return m_dicPetInfo; }
    }

    public Dictionary<int, stPetInfo> dicActivePet
    {
        get { return m_dicActivePet; }
    }



    public override void Update()
    {
    }


}


/// <summary>
/// One pet row from the table. All fields are public and assigned during parsing, except the
/// purchase cost, which is only set and read through lBuycost.
/// </summary>
public class stPetInfo
{
    public int iIndex;                      // 펫인덱스
    public int iOrder;                      //순서
    public CPetControl.e_PetCostType iBuytype;    // 구매할때 필요한 비용
    /// <summary>
    /// Holds the cost plus CDefine.ANTI_CHEAT_L, so a record that is never assigned a cost reads
    /// back as 0.
    /// </summary>
    private long m_lBuycost = CDefine.ANTI_CHEAT_L;       // 구매할때 필요한 비용

    /// <summary>
    /// The setter adds the offset and the getter removes it: setting 500 stores ANTI_CHEAT_L + 500,
    /// and reading returns 500.
    /// </summary>
    public long lBuycost
    { 
        get { return m_lBuycost - CDefine.ANTI_CHEAT_L; }
        set { m_lBuycost = CDefine.ANTI_CHEAT_L + value; }
    }

    public CPetControl.e_PetCostType iLvuptype;   //랭크업할때 필요한 비용
    public int iGetcode;                    //획득할 경우 코드
    public string sModel;

    /// <summary>
    /// Filled in s1, s2 order during parsing; it stays null on the fallback instance.
    /// </summary>
    public List<string> lstSkill;           // 스킬 정보

    public bool bActive;                    // 액티브 펫인지
    public string sIcon;                    // 아이콘 이름
    public string sIconMap;
    public int iNameCode;                   // 펫이 이름
    public float fScale;                    // 펫의 스케일값
    public float fShadowScale;              // 펫에 그림자값

    public int iMinimum_rank;               // 펫이 얻을 수 있는 최소의 랭크
    public int iMax_rank;                   // 펫이 얻을 수 있는 최대의 랭크

    public string sLinkCost;                // 충성도 Link에 대한 세부 내역 링크
    public string sFurySound;               // 광폭화 사운드

    public int iPassiveType;                //패시브 데미지/회복계열 타입
    /// <summary>
    /// The six per-level passive values are read from passive1lv to passive6lv; missing ones stay
    /// 0.
    /// </summary>
    public float fPassive1lv;               //레벨별 패시브 증가치
    public float fPassive2lv;
    public float fPassive3lv;
    public float fPassive4lv;
    public float fPassive5lv;
    public float fPassive6lv;
    public float fFlypoint;

}

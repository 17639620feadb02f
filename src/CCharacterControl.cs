/*
 * Loads the encrypted player table and answers character lookups and stat calculations from it.
 * LoadFromFile is a coroutine that fetches or reads the file, decrypts it into XML and hands the
 * root element to LoadPlayerTable. LoadPlayerTable first builds one stCharacterInfo per character
 * row, then in a second pass attaches skins and stats to those entries by character index.
 * Characters are kept in a master dictionary plus active, tank and dealer subsets that hold the
 * same objects. GetStats and GetStats2 combine a character's table stats with the user's option
 * stats, relics, guild relics and equipment values taken from the item control.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using ScottGarland;

/// <summary>
/// Every query method here reads dictionaries that stay empty until LoadFromFile has run to
/// completion.
/// </summary>
public class CCharacterControl : CControl
{	
	static Dictionary<string, int> m_dicTier;
	static Dictionary<string, int> m_dicRank;
	static Dictionary<string, int> m_dicGen;

	stCharacterInfo m_sTempCharacterInfo = new stCharacterInfo();
	/// <summary>
	/// Keyed by the row's iIndex; a second row with the same index makes Dictionary.Add throw
	/// during loading.
	/// </summary>
	Dictionary<int, stCharacterInfo> m_dicCharacterInfo = new Dictionary<int, stCharacterInfo>();//모든캐릭터
	/// <summary>
	/// Returns the live master dictionary, the same object dicCharacterInfo returns, so callers
	/// that change it change the table.
	/// </summary>
	public Dictionary<int, stCharacterInfo> DicTable { get { return m_dicCharacterInfo; } }
	/// <summary>
	/// Holds only rows whose active flag parsed as 1; tank and dealer dictionaries below are
	/// further subsets of this one.
	/// </summary>
	Dictionary<int, stCharacterInfo> m_dicActiveCharacter = new Dictionary<int, stCharacterInfo>();//사용하는 캐릭터들
	Dictionary<int, stCharacterInfo> m_dicTankCharacter = new Dictionary<int, stCharacterInfo>();//탱커인 캐릭터들
	Dictionary<int, stCharacterInfo> m_dicDealerCharacter = new Dictionary<int, stCharacterInfo>();//딜러인 캐릭터들

	enum GETTYPE
	{
		NONE,
		PRICE,
		GOLD,
	}
	public Dictionary<int, stCharacterInfo> dicCharacterInfo
	{
		get{return m_dicCharacterInfo;}
	}
	public Dictionary<int, stCharacterInfo> dicActiveCharacter
	{
		get{return m_dicActiveCharacter;}
	}
	public Dictionary<int, stCharacterInfo> dicTankCharacter
	{
		get{return m_dicTankCharacter;}
	}
	public Dictionary<int, stCharacterInfo> dicDealerCharacter
	{
		get{return m_dicDealerCharacter;}
	}
	public CCharacterControl( EControlID eControlID, float fUpdateTime ) : base( eControlID, fUpdateTime ){}
	public override void 	OnDestroy(){}

	public override void				Init(){}
	public override IEnumerator			LoadFromFile()
	{
		// A second call after a finished load exits at once, so the dictionaries are never filled
		// twice, which would make every Add throw on duplicate keys.
		if( GetLoadFromFileComplete() == true ) yield break;
		TryLoadFromFile();
		
		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_player_table.lkt";
		
		string strFile = Path.GetFileNameWithoutExtension(strFilePath);
		XElement Xmldoc = null;

		// On Android in streaming XML mode and on the Windows Store players the file is fetched
		// with WWW and awaited; every other platform decrypts straight from the path.
		if(((Application.platform == RuntimePlatform.Android) && ( ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.eXML_RESOURCE_MODE.STREAMING )) //안드로이드 이면서... 스트리밍이면...
		   || (Application.platform == RuntimePlatform.WSAPlayerX86) || (Application.platform == RuntimePlatform.WSAPlayerX64) || (Application.platform == RuntimePlatform.WSAPlayerARM))
		{
			using( WWW wwwUrl = new WWW( strFilePath ))
			{
				yield return wwwUrl;

				if (wwwUrl.error != null)
				{
					CDefine.DebugLog(("error : " + wwwUrl.error).ToString());
				}

				// The decryption key is a fixed seed followed by the table's file name without its
				// extension, so renaming the file changes the key it is decrypted with.
				Stream stream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "KEY_SEED_PLACEHOLDER" + Path.GetFileName(strFile)));
				XmlReader xmlreader = XmlReader.Create(stream);

				Xmldoc = XElement.Load(xmlreader);
			}
		}
		else
		{
			Stream stream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "KEY_SEED_PLACEHOLDER" + Path.GetFileName(strFile)));
			XmlReader xmlreader = XmlReader.Create(stream);
			
			Xmldoc = XElement.Load(xmlreader);
		}


		if (null != Xmldoc)
		{
			LoadPlayerTable(Xmldoc);
		}
		
		// Completion is flagged even when no document was parsed, so a failed load still counts as
		// done for the guard above.
		LoadFromFileComplete();
	}

	/// <summary>
	/// Works in two passes over the root's children so skins and stats can appear anywhere in the
	/// file: the first pass creates all characters, the second attaches skins and stats only to
	/// characters that already exist.
	/// </summary>
	void LoadPlayerTable(XElement Xmldoc)
	{
		string strTemp = string.Empty;
		string strName = string.Empty;
		
		IEnumerable<XElement> childList = Xmldoc.Elements();
		
		foreach(XElement child in childList)
		{
			switch(child.Name.ToString())
			{
			case "metadata":
				IEnumerable<XElement> childList1 = child.Elements();
				foreach(XElement child1 in childList1)
				{
					
					IEnumerable<XAttribute> attList2 = child1.Attributes();
					foreach(XAttribute att in attList2)
					{
						// Empty attribute values are skipped, so the matching field keeps its
						// default instead of failing a parse on an empty string.
						if( string.IsNullOrEmpty(att.Value) == true ) continue;
						switch(att.Name.ToString())
						{
						case "productName" :{ strName = att.Value; break;}
						}
					}
				}
				break;

			case "character":
				IEnumerable<XElement> childList4 = child.Elements();
				foreach(XElement child4 in childList4)
				{
					
					// Each row gets its own skill list and skin dictionary; the second pass adds
					// skins into this dictionary, so it must not be null.
					stCharacterInfo sCharacterInfo = new stCharacterInfo();
					sCharacterInfo.lstSkill = new List<string>();
					sCharacterInfo.dicSkin = new Dictionary<int, stSkin>();
					
					IEnumerable<XAttribute> attList = child4.Attributes();
					foreach(XAttribute att in attList)
					{
						if( string.IsNullOrEmpty(att.Value) == true ) continue;
						switch(att.Name.ToString())
						{
						case "index" : 
						{
							// int.Parse, byte.Parse and float.Parse throw on malformed values,
							// which aborts the whole load; floats use the invariant culture so a
							// dot is always the decimal separator.
							sCharacterInfo.iIndex = int.Parse(att.Value);
							break;
						}
						case "순서" : 
						{
							sCharacterInfo.iOrder = int.Parse(att.Value);
							break;
						}
						case "name" : 
						{
							sCharacterInfo.strName = att.Value;
							break;
						}
						case "타입" : 
						{
							sCharacterInfo.eAttackType = (stCardInfo.e_AttackType)byte.Parse(att.Value);
							break;	
						}
						case "성별" : 
						{
							sCharacterInfo.eGender = (stCharacterInfo.e_Gender)byte.Parse(att.Value);
							break;	
						}
						case "성별2" : 
						{
							sCharacterInfo.eGender2 = (stCharacterInfo.e_Gender)byte.Parse(att.Value);
							break;	
						}
						case "UI타입" : 
						{
							sCharacterInfo.eUIType = (stCardInfo.e_AttackType)byte.Parse(att.Value);
							break;	
						}
						case "탱딜" : 
						{
							sCharacterInfo.eTankDeal = (stCardInfo.e_TankDeal)byte.Parse(att.Value);
							break;	
						}
						case "탱딜_code" : 
						{
							sCharacterInfo.iCodeTankDeal = int.Parse(att.Value);
							break;
						}
						case "get_code" : 
						{
							sCharacterInfo.iCodeGet = int.Parse(att.Value);
							break;
						}
						case "활성_retail" : 
						{
							sCharacterInfo.bActive = byte.Parse(att.Value)==1;
							break;
						}
						case "후딜" : 
						{
							sCharacterInfo.fAttackAfterDelay = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "icon" : 
						{
							sCharacterInfo.strIcon = att.Value;
							break;
						}
						case "iconMap" : 
						{
							sCharacterInfo.strIMapcon = att.Value;
							break;
						}
						case "name_code" : 
						{
							sCharacterInfo.iCodeName = int.Parse(att.Value);
							break;
						}
						case "scale" : 
						{
							sCharacterInfo.fScale = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "shadowScale" : 
						{
							sCharacterInfo.fShadowScale = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "dashAttack" : 
						{
							sCharacterInfo.bDashAttack = byte.Parse(att.Value) == 1;
							break;
						}
						case "dashRange" : 
						{
							sCharacterInfo.fDashRange = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "comboCount" : 
						{
							sCharacterInfo.btComboCount = byte.Parse(att.Value);
							break;
						}
						case "chargetype" : 
						{
							sCharacterInfo.eChargeType = (stCharacterInfo.e_ChargeType)byte.Parse(att.Value);
							break;
						}
						
						//충전횟수
						case "chargecount" : 
						{
							sCharacterInfo.btChargeMax = byte.Parse(att.Value);
							break;
						}
						//차지 쿨타임
						case "chargecool" : 
						{
							sCharacterInfo.fChargeCoolTime = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						
						case "missile" : 
						{
							sCharacterInfo.iMissileIndex = int.Parse(att.Value);
							break;
						}
						
						case "missile2" : 
						{
							sCharacterInfo.iMissileIndex2 = int.Parse(att.Value);
							break;
						}
						case "missile3" : 
						{
							sCharacterInfo.iMissileIndex3 = int.Parse(att.Value);
							break;
						}
						case "missile4" : 
						{
							sCharacterInfo.iMissileIndex4 = int.Parse(att.Value);
							break;
						}
						case "missile5" : 
						{
							sCharacterInfo.iMissileIndex5 = int.Parse(att.Value);
							break;
						}
						case "missile6" : 
						{
							sCharacterInfo.iMissileIndex6 = int.Parse(att.Value);
							break;
						}
						case "missile7" : 
						{
							sCharacterInfo.iMissileIndex7 = int.Parse(att.Value);
							break;
						}
						case "missile8" : 
						{
							sCharacterInfo.iMissileIndex8 = int.Parse(att.Value);
							break;
						}
						case "minimun_rank" : 
						{
							sCharacterInfo.btMinimunRank = byte.Parse(att.Value);
							break;
						}
						case "max_rank" : 
						{
							sCharacterInfo.btMaxRank = byte.Parse(att.Value);
							break;
						}
						case "LC_비용" : 
						{
							sCharacterInfo.strLinkCost = att.Value;
							break;
						}

						case "fury_sound":{sCharacterInfo.strFurySound = att.Value;break;}
						case "fury_sound2":{sCharacterInfo.strFurySound2 = att.Value;break;}
						case "iCharacterItem":{sCharacterInfo.iCharacterItem = int.Parse(att.Value);break;}

						case "iCharacterPart":{
							sCharacterInfo.iCharacterPart = int.Parse(att.Value);
							break;
						}
						case "luckItem1":{
							sCharacterInfo.iLuckyItem1 = int.Parse(att.Value);
							break;
						}
						case "luckItem2":{
							sCharacterInfo.iLuckyItem2 = int.Parse(att.Value);
							break;
						}
						
						case "분노공격" : {sCharacterInfo.fChargeFuryAttack = float.Parse(att.Value, CultureInfo.InvariantCulture);break;}
						case "분노피격" : {sCharacterInfo.fChargeFuryHit = float.Parse(att.Value, CultureInfo.InvariantCulture);break;}
						case "분노스킬" : {sCharacterInfo.fChargeFurySkill = float.Parse(att.Value, CultureInfo.InvariantCulture);break;}
						}
					}

					// A missing or zero shadow scale falls back to 1, so a shadow is never scaled
					// to nothing by omission.
					if( 0 == sCharacterInfo.fShadowScale) sCharacterInfo.fShadowScale = 1f;

					// Skill names come from consecutive attributes s1, s2, s3 and so on; the first
					// missing number ends the list, so with s1, s2 and s4 only two skills are
					// read.
					byte btIndex = 1;
					strTemp = "s" + btIndex;
					while( null != child4.Attribute(strTemp))
					{
						sCharacterInfo.lstSkill.Add(child4.Attribute(strTemp).Value);
						strTemp = "s" + (btIndex+=1);
					}

					btIndex = 1;
					strTemp = "공격판정시작" + btIndex;
					// The attack timing lists are only created when their first numbered attribute
					// exists, so a row without them leaves the lists null rather than empty.
					if( null != child4.Attribute(strTemp))
					{
						sCharacterInfo.lstAttackStartDecisionTime = new List<float>();
						while( null != child4.Attribute(strTemp))
						{
							sCharacterInfo.lstAttackStartDecisionTime.Add(float.Parse(child4.Attribute(strTemp).Value, CultureInfo.InvariantCulture));
							strTemp = "공격판정시작" + (btIndex+=1);
						}
					}
					

					btIndex = 1;
					strTemp = "공격판정끝" + btIndex;
					if( null != child4.Attribute(strTemp))
					{
						sCharacterInfo.lstAttackEndDecisionTime = new List<float>();
						while( null != child4.Attribute(strTemp))
						{
							sCharacterInfo.lstAttackEndDecisionTime.Add(float.Parse(child4.Attribute(strTemp).Value, CultureInfo.InvariantCulture));
							strTemp = "공격판정끝" + (btIndex+=1);
						}
					}

					// The character enum is taken directly from the numeric index, so index values
					// must match e_Character's values.
					sCharacterInfo.eCharacter = (stCharacterInfo.e_Character)sCharacterInfo.iIndex;
					m_dicCharacterInfo.Add(sCharacterInfo.iIndex, sCharacterInfo);

					//캐릭터가 활성화 되어있을때만 리스트를 ...
					if( true == sCharacterInfo.bActive)
					{
						//atcive 는 따로관리해준다 만일에 대비해서 ..
						m_dicActiveCharacter.Add(sCharacterInfo.iIndex, sCharacterInfo);	

						// The azit character is counted as active but placed in neither the tank
						// nor the dealer dictionary; a tank/deal value outside the four listed
						// also lands in neither.
						if( sCharacterInfo.eCharacter != stCharacterInfo.e_Character.azit)
						{
							if( sCharacterInfo.eTankDeal == stCardInfo.e_TankDeal.tankPhysics || sCharacterInfo.eTankDeal == stCardInfo.e_TankDeal.tankMagic)
							{
								m_dicTankCharacter.Add(sCharacterInfo.iIndex, sCharacterInfo);	
							}
							else if(sCharacterInfo.eTankDeal == stCardInfo.e_TankDeal.dealerPhysics || sCharacterInfo.eTankDeal == stCardInfo.e_TankDeal.dealerMagic)
							{
								m_dicDealerCharacter.Add(sCharacterInfo.iIndex, sCharacterInfo);	
							}
						}
					}
					
					
				}
				break;
			}			
		}

		// Second pass: character elements are skipped here because they were handled above, and
		// skins and stats are attached to those existing entries.
		foreach(XElement child in childList)
		{
			switch(child.Name.ToString())
			{
			case "metadata":
				IEnumerable<XElement> childList1 = child.Elements();
				foreach(XElement child1 in childList1)
				{
					
					IEnumerable<XAttribute> attList2 = child1.Attributes();
					foreach(XAttribute att in attList2)
					{
						if( string.IsNullOrEmpty(att.Value) == true ) continue;
						switch(att.Name.ToString())
						{
						case "productName" :{ strName = att.Value; break;}
						}
					}
				}
				break;
				
			case "character":
				break;
			case "skin":
				IEnumerable<XElement> childList2 = child.Elements();
				foreach(XElement child2 in childList2)
				{
					stSkin sSkin = new stSkin();
					
					IEnumerable<XAttribute> attList = child2.Attributes();
					foreach(XAttribute att in attList)
					{
						if( string.IsNullOrEmpty(att.Value) == true ) continue;
						switch(att.Name.ToString())
						{
						case "index" : 
						{
							sSkin.iIndex = int.Parse(att.Value);
							break;
						}
						case "character" : 
						{
							sSkin.iCharacterIndex = int.Parse(att.Value);
							break;
						}
						case "strModel" : 
						{
							sSkin.strModel = att.Value;
							break;
						}
						case "shopSkin" : 
						{
							sSkin.iShopSkin = int.Parse(att.Value);
							break;
						}
						case "nameCode" : 
						{
							sSkin.iNameCode = int.Parse(att.Value);
							break;
						}
						case "icon" : 
						{
							sSkin.strIcon = att.Value;
							break;
						}
						
						case "skin_type" : 
						{
							sSkin.eSkinType = (e_SkinType)byte.Parse(att.Value);
							break;
						}
						}
					}
					
					// A skin whose character index is not in the table is dropped silently; two
					// skins with the same index for one character make Add throw.
					if( m_dicCharacterInfo.ContainsKey(sSkin.iCharacterIndex) == true)
					{
						m_dicCharacterInfo[sSkin.iCharacterIndex].dicSkin.Add(sSkin.iIndex, sSkin);
					}
				}
				break;
			case "stats":
				IEnumerable<XElement> childList3 = child.Elements();
				foreach(XElement child3 in childList3)
				{
					stStatus sStatus = new stStatus();
					
					IEnumerable<XAttribute> attList = child3.Attributes();
					foreach(XAttribute att in attList)
					{
						if( string.IsNullOrEmpty(att.Value) == true ) continue;
						switch(att.Name.ToString())
						{
						case "Character" : 
						{
							sStatus.iIndex = int.Parse(att.Value);
							break;
						}
						case "Level" : 
						{
							sStatus.sLevel = Int16.Parse(att.Value);
							break;
						}
						case "체력" : 
						{
							sStatus.fBaseHP = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "체증" : 
						{
							sStatus.fBaseHPUp = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "공격력" : 
						{
							sStatus.fBaseAttack = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "공증" : 
						{
							sStatus.fBaseAttackUp = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "방어력" : 
						{
							sStatus.fBaseDeffence = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "방증" : 
						{
							sStatus.fBaseDeffenceUp = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "공퍼" :
						{
							sStatus.fBaseAttackPer = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "공격속도" : 
						{
							sStatus.fAttackSpeed = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "이동속도" : 
						{
							sStatus.fMoveSpeed = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						
						case "공속증가": 
						{
							sStatus.fAttackSpeedIncrease = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "이속증가": 
						{
							sStatus.fMoveSpeedIncrease = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "치명타율": 
						{
							sStatus.fCritical = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "치명타피해량": 
						{
							sStatus.fCriticalDamage = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "피하기거리": 
						{
							sStatus.fAvoidDistance = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "피하기쿨타임": 
						{
							sStatus.fAvoidCoolTime = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "회피율": 
						{
							sStatus.fAvoidPercent = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "탐색범위": 
						{
							sStatus.fSearchRange = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						case "오토범위":
						{
							sStatus.fAutoRange = float.Parse(att.Value, CultureInfo.InvariantCulture);
							break;
						}
						}
					}
					
					// Stats are matched by character index only, with the level ignored, so when
					// several rows name the same character the last one read replaces the earlier
					// ones.
					if( m_dicCharacterInfo.ContainsKey(sStatus.iIndex) == true)
					{
						m_dicCharacterInfo[sStatus.iIndex].sStatus = sStatus;
					}
				}
				
				break;
			}			
		}

		// Clears the parsed element's children and attributes after loading, so the caller's
		// XElement is empty once this returns.
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}
	
	public override void 				Update()
	{
		
	}
	public int GetCharacterCount()
	{
		return m_dicCharacterInfo.Count;
	}

	public int GetActiveCount()
	{
		return m_dicActiveCharacter.Count;
	}
	public stCharacterInfo GetCharacterInfo(int iIndex)
	{
		// Unknown indexes get the single shared default instance, so every miss returns the same
		// empty character with zeroed stats.
		if( m_dicCharacterInfo.ContainsKey(iIndex) == true) return m_dicCharacterInfo[iIndex];
		
		return m_sTempCharacterInfo;
	}
	public string GetStringModelFile(int iCharacterIndex, int iSkinIdex)
	{
		// Returns an empty string when either the character or the skin index is unknown, instead
		// of throwing.
		if( m_dicCharacterInfo.ContainsKey(iCharacterIndex) == true && m_dicCharacterInfo[iCharacterIndex].dicSkin.ContainsKey(iSkinIdex) == true)
			return m_dicCharacterInfo[iCharacterIndex].dicSkin[iSkinIdex].strModel;
		
		return string.Empty;
	}

	public void FillCard(byte btServerNo, stCharacterInfo sCharacterInfo, stSkin sSkin, CPlayerInfo pPlayerInfo)
	{
		CDefine.CreateGUID(ref pPlayerInfo.lGUID, btServerNo);
		pPlayerInfo.sCharacterInfo = sCharacterInfo;
		pPlayerInfo.sSkin = sSkin;
	}

	public stSkin GetSkinInfo(int iCharacter, int iSkinIndex)
	{
		// Looks through the character's skin keys for an exact match; an unknown character or skin
		// yields default(stSkin).
		if(m_dicCharacterInfo.ContainsKey(iCharacter))
		{
			foreach(int iSkin in m_dicCharacterInfo[iCharacter].dicSkin.Keys)
			{
				if(iSkin == iSkinIndex)
				{
					return m_dicCharacterInfo[iCharacter].dicSkin[iSkin];
				}
			}
		}
		return default(stSkin);
	}

	//스텟들을 불러와서 계산해준다. 유물은 중복 적용 가능하도록 처리
	public BigInteger GetStats(CUserInfo pUserInfo, int iCharacter, int iLevel, Int16 sEquipLevel, CItem.e_OptionType eOptionType, float fAddStatsUp = 0f, float fAddStatsIncrease = 0f, CItem.e_ItemPart eItemPart = CItem.e_ItemPart.none, byte btUpgradeSmeltType = 0)
	{
		// Builds a stat in hundredths for attack, defence or HP: the table base and per-level
		// growth, then flat user bonuses, then percentage bonuses from options, relics and
		// equipment, each stage applied to the running total.
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(EControlID.CI_ITEM_CONTROL);
		
		stCharacterInfo sCharacterInfo = GetCharacterInfo(iCharacter);

		CItem.e_OptionType eEquipOption = CItem.e_OptionType.none;

		List<CItem> lstItem = pUserInfo.GetItemList(CItem.e_Type.relic);
		// Any option type other than the three checked below keeps the attack relic option, though
		// the final switch then returns 0 for it.
		CItem.e_OptionType eOptionGrade = CItem.e_OptionType.multiRelricAttackIncrease;	
		if(eOptionType == CItem.e_OptionType.attackIncrease)
		{
			eOptionGrade = CItem.e_OptionType.multiRelricAttackIncrease;
		}
		else if(eOptionType == CItem.e_OptionType.defenceIncrease)
		{
			eOptionGrade = CItem.e_OptionType.multiRelricDefenceIncrease;
		}
		else if(eOptionType == CItem.e_OptionType.hpIncrease)
		{
			eOptionGrade = CItem.e_OptionType.multiRelricHPIncrease;
		}

		float fAddStatsUpByRelic = 0f;
		// Personal relics count only when they name a tank/deal type equal to the character's and
		// carry the relic option matching the requested stat; their level stat times the first
		// option value is summed as a percentage.
		for(int i=0; i<lstItem.Count; ++i)
		{
			CItem pItem = lstItem[i];
			if( pItem == null) continue;

			//모든 캐릭터에게 다 적용이면 그냥 패스
			if( pItem.sRelicInfo.eTankDeal == stCardInfo.e_TankDeal.none  ) continue;
			//내 캐릭터 성향에 맞지 않으면 패스
			if( pItem.sRelicInfo.eTankDeal != stCardInfo.e_TankDeal.none && pItem.sRelicInfo.eTankDeal != sCharacterInfo.eTankDeal) continue;

			if( pItem.sRelicInfo.eOption == eOptionGrade) fAddStatsUpByRelic += pItem.RelricLevelStats() * pItem.sRelicInfo.fOptionValue1;
		}
		
		//길드 overlap
		lstItem = pUserInfo.GetItemList(CItem.e_Type.guildrelic);

		CSkillControl pSkillControl = (CSkillControl)CSingleton<CClient>.Instance.Control(EControlID.CI_SKILL_CONTROL);
		cGuild.cSkill pGuildSkillInfo = null;
		cGuildSkillLevelInfo pGuildSkillLevelInfo = null;
		
		if(pUserInfo.pGuild != null && pUserInfo.pGuild.pGSkill != null)
		{
			pGuildSkillInfo = pUserInfo.pGuild.pGSkill.GetGuildSkill(cGuildSkillInfo.e_Type.skill_guildreliceffect);
		}
		
		if(pGuildSkillInfo != null)
		{
			pGuildSkillLevelInfo = pSkillControl.GetGuildSkillLevelInfo(cGuildSkillInfo.e_Type.skill_guildreliceffect, pGuildSkillInfo.iLevel);
		}

		// Guild relics pass the same tank/deal filter but are not filtered by option; equipped
		// ones add in full, others only when the guild relic effect skill is known, scaled by its
		// iValue1 as a percent, e.g. 40 → 40%.
		for(int i=0; i<lstItem.Count; ++i)
		{
			CItem pItem = lstItem[i];
			if( pItem == null) continue;
			//모든 캐릭터에게 다 적용이면 그냥 패스
			if( pItem.sRelicInfo.eTankDeal == stCardInfo.e_TankDeal.none  ) continue;
			//내 캐릭터 성향에 맞지 않으면 패스
			if( pItem.sRelicInfo.eTankDeal != stCardInfo.e_TankDeal.none && pItem.sRelicInfo.eTankDeal != sCharacterInfo.eTankDeal) continue;

			if( pItem.bEquipGuildRelic == true ) 
			{
				fAddStatsUpByRelic += pItem.RelricLevelStats() * pItem.sRelicInfo.fOptionValue1;
			}
			else
			{
				if( pGuildSkillLevelInfo != null)	fAddStatsUpByRelic += pItem.RelricLevelStats() * pItem.sRelicInfo.fOptionValue1 * (pGuildSkillLevelInfo.iValue1 / 100f); 
			}
		}

		// lstItem was switched to guild relics above, so the personal relic list is reloaded
		// before the equipment loop reuses it.
		lstItem = pUserInfo.GetItemList(CItem.e_Type.relic);

		float fRelicExtra = 0f;
		List<stEquipInfo> lstEquipInfo = pItemControl.GetCharEquipList(iCharacter);
		for(int i=0; i<lstEquipInfo.Count; ++i)
		{
			stEquipInfo sEquipInfo = lstEquipInfo[i];
			
			short sCostEquipLevel = sEquipLevel;
			// When a part is given, every other part is priced at level 1, so only the chosen part
			// is evaluated at sEquipLevel.
			if( eItemPart != CItem.e_ItemPart.none && sEquipInfo.eItemPart != eItemPart) sCostEquipLevel = 1;

			if( sEquipInfo.eOptionType1 == eOptionType)
			{
				// btUpgradeSmeltType 0 counts both upgrade and smelt values, 1 only upgrade, 2
				// only smelt; any other value adds nothing from equipment.
				if( btUpgradeSmeltType == 0 || btUpgradeSmeltType == 1)
				{
					fRelicExtra += pItemControl.GetMaterialCost(sEquipInfo.strValueUpgrade1, sCostEquipLevel);

					//업그레이드 추가 2연에서도 2연으로 적용해줘야 한다
					switch(sEquipInfo.eItemT_Part)
					{
					case CItem.e_ItemPart.weapon:
						eEquipOption = CItem.e_OptionType.weaponGradeValueUp;
						break;
					case CItem.e_ItemPart.armor:
						eEquipOption = CItem.e_OptionType.armorGradeValueUp;
						break;
					case CItem.e_ItemPart.glove:
						eEquipOption = CItem.e_OptionType.gloveGradeValueUp;
						break;
					case CItem.e_ItemPart.shoes:
						eEquipOption = CItem.e_OptionType.shoesGradeValueUp;
						break;
					}
					// eEquipOption is not reset per item, so if the part is not one of the four
					// cases it keeps the previous item's option, or none on the first.
					fRelicExtra += pUserInfo.GetOptionStats(eEquipOption);

					//유물효과
					for(int j=0; j<lstItem.Count; ++j)
					{
						CItem pItem = lstItem[j];
						if( pItem == null) continue;
						//모든 캐릭터에게 다 적용이면 그냥 패스
						if( pItem.sRelicInfo.eTankDeal == stCardInfo.e_TankDeal.none  ) continue;
						//내 캐릭터 성향에 맞지 않으면 패스
						if( pItem.sRelicInfo.eTankDeal != stCardInfo.e_TankDeal.none && pItem.sRelicInfo.eTankDeal != sCharacterInfo.eTankDeal) continue;
						
						if( pItem.sRelicInfo.eOption == eEquipOption) fRelicExtra += pItem.RelricLevelStats() * pItem.sRelicInfo.fOptionValue1;
					}
				}
				// The smelt value uses the same cost level as the upgrade value, so a level-1
				// override applies to both.
				if( btUpgradeSmeltType == 0 || btUpgradeSmeltType == 2) fRelicExtra += pItemControl.GetMaterialCost(sEquipInfo.strValueSmelt1, sCostEquipLevel);
			}

			// The second option slot is handled exactly like the first, so an item whose both
			// slots match the requested stat contributes twice.
			if( sEquipInfo.eOptionType2 == eOptionType)
			{
				if( btUpgradeSmeltType == 0 || btUpgradeSmeltType == 1)
				{
					fRelicExtra += pItemControl.GetMaterialCost(sEquipInfo.strValueUpgrade2, sCostEquipLevel);

					switch(sEquipInfo.eItemT_Part)
					{
						case CItem.e_ItemPart.weapon:
						eEquipOption = CItem.e_OptionType.weaponGradeValueUp;
						break;
					case CItem.e_ItemPart.armor:
						eEquipOption = CItem.e_OptionType.armorGradeValueUp;
						break;
					case CItem.e_ItemPart.glove:
						eEquipOption = CItem.e_OptionType.gloveGradeValueUp;
						break;
					case CItem.e_ItemPart.shoes:
						eEquipOption = CItem.e_OptionType.shoesGradeValueUp;
						break;
					}
					fRelicExtra += pUserInfo.GetOptionStats(eEquipOption);

					//유물효과
					for(int j=0; j<lstItem.Count; ++j)
					{
						CItem pItem = lstItem[j];
						if( pItem == null) continue;
						//모든 캐릭터에게 다 적용이면 그냥 패스
						if( pItem.sRelicInfo.eTankDeal == stCardInfo.e_TankDeal.none  ) continue;
						//내 캐릭터 성향에 맞지 않으면 패스
						if( pItem.sRelicInfo.eTankDeal != stCardInfo.e_TankDeal.none && pItem.sRelicInfo.eTankDeal != sCharacterInfo.eTankDeal) continue;
						
						if( pItem.sRelicInfo.eOption == eEquipOption) fRelicExtra += pItem.RelricLevelStats() * pItem.sRelicInfo.fOptionValue1;
					}
				}
				if( btUpgradeSmeltType == 0 || btUpgradeSmeltType == 2) fRelicExtra += pItemControl.GetMaterialCost(sEquipInfo.strValueSmelt2, sCostEquipLevel);
			}
		}

		
		// All stages work in hundredths and percentages are divided by 10000 with integer division
		// that drops the remainder.
		BigInteger fStatsResult = 0;
		if(eOptionType == CItem.e_OptionType.attackIncrease)
		{
			// Trace, if ToHalfAdjust returns whole inputs unchanged: growth 1.5 at level 10 gives
			// 1500, plus base 20 gives 3500; a flat bonus of 5 gives 4000; a 10% increase adds
			// 400; a 5% relic bonus adds 220, giving 4620.
			fStatsResult = (long)CDefine.ToHalfAdjust(sCharacterInfo.sStatus.fBaseAttackUp * 100);
			fStatsResult = fStatsResult * (BigInteger)iLevel + (BigInteger)((long)CDefine.ToHalfAdjust(sCharacterInfo.sStatus.fBaseAttack * 100));
			fStatsResult += (BigInteger)(long)CDefine.ToHalfAdjust( (pUserInfo.GetOptionStats(CItem.e_OptionType.attackUp) + fAddStatsUp) * 100f);
			fStatsResult += (fStatsResult * (BigInteger)((long)CDefine.ToHalfAdjust((pUserInfo.GetOptionStats(CItem.e_OptionType.attackIncrease) + fAddStatsIncrease + fRelicExtra) * 100f))) / 10000;

			fStatsResult += (fStatsResult * (BigInteger)((long)CDefine.ToHalfAdjust(fAddStatsUpByRelic * 100f))) / 10000;

			// The attack result is finally scaled by 203 divided by the character's
			// fBaseAttackPer; with fBaseAttackPer 203 the factor is 100/100 and 4620 stays 4620,
			// with 101.5 it doubles.
			fStatsResult = (fStatsResult * (BigInteger)((long)CDefine.ToHalfAdjust((203f / sCharacterInfo.sStatus.fBaseAttackPer)*100f))) / 100;
		}
		else if(eOptionType == CItem.e_OptionType.defenceIncrease)
		{
			fStatsResult = (long)CDefine.ToHalfAdjust(sCharacterInfo.sStatus.fBaseDeffenceUp * 100);
			fStatsResult = fStatsResult * (BigInteger)iLevel + (BigInteger)((long)CDefine.ToHalfAdjust(sCharacterInfo.sStatus.fBaseDeffence * 100));
			fStatsResult += (BigInteger)(long)CDefine.ToHalfAdjust((pUserInfo.GetOptionStats(CItem.e_OptionType.defenceUp) + fAddStatsUp) * 100f);
			fStatsResult += (fStatsResult * (BigInteger)((long)CDefine.ToHalfAdjust((pUserInfo.GetOptionStats(CItem.e_OptionType.defenceIncrease) + fAddStatsIncrease + fRelicExtra) * 100f))) / 10000;
			
			fStatsResult += (fStatsResult * (BigInteger)((long)CDefine.ToHalfAdjust(fAddStatsUpByRelic * 100f))) / 10000;
		}
		else if(eOptionType == CItem.e_OptionType.hpIncrease)
		{
			fStatsResult = (long)CDefine.ToHalfAdjust(sCharacterInfo.sStatus.fBaseHPUp * 100);
			fStatsResult = fStatsResult * (BigInteger)iLevel + (BigInteger)((long)CDefine.ToHalfAdjust(sCharacterInfo.sStatus.fBaseHP * 100));
			fStatsResult += (BigInteger)(long)CDefine.ToHalfAdjust((pUserInfo.GetOptionStats(CItem.e_OptionType.hpUp) + fAddStatsUp) * 100f);
			fStatsResult += (fStatsResult * (BigInteger)((long)CDefine.ToHalfAdjust((pUserInfo.GetOptionStats(CItem.e_OptionType.hpIncrease) + fAddStatsIncrease + fRelicExtra) * 100f))) / 10000;
			
			fStatsResult += (fStatsResult * (BigInteger)((long)CDefine.ToHalfAdjust(fAddStatsUpByRelic * 100f))) / 10000;
		}

		// Any option type other than attack, defence or HP increase returns 0, though all relic
		// and equipment loops above still run.
		return fStatsResult;
	}
	
	public float GetStats2(CUserInfo pUserInfo, int iCharacter, CItem.e_OptionType eOptionType, float fAddStats = 0f)
	{
		// Returns a plain float, not scaled by 100: the table value for critical and speed stats,
		// or glove and shoes second-slot equipment values for penetration and mastery, plus relic
		// and user option bonuses.
		CItemControl pItemControl = (CItemControl)CSingleton<CClient>.Instance.Control(EControlID.CI_ITEM_CONTROL);
		stCharacterInfo sCharacterInfo = GetCharacterInfo(iCharacter);
		
		float fStatsResult = 0;
		if(eOptionType == CItem.e_OptionType.criticalPercentIncrease)
		{
			fStatsResult = sCharacterInfo.sStatus.fCritical;
		}
		else if(eOptionType == CItem.e_OptionType.criticalAttackIncrease)
		{
			fStatsResult = sCharacterInfo.sStatus.fCriticalDamage;
		}
		else if(eOptionType == CItem.e_OptionType.attackSpeedIncrease)
		{
			fStatsResult = sCharacterInfo.sStatus.fAttackSpeedIncrease;
		}
		else if(eOptionType == CItem.e_OptionType.moveSpeedIncrease)
		{
			fStatsResult = sCharacterInfo.sStatus.fMoveSpeedIncrease;
		}
		else if(eOptionType == CItem.e_OptionType.defencePenetrateIncrease)
		{
			// Defence penetration is read only from the glove's second upgrade and smelt values,
			// and defence mastery only from the shoes'; other parts are not consulted.
			stEquipInfo sEquipInfo = pItemControl.GetEquipInfo(iCharacter, CItem.e_ItemPart.glove); 
			fStatsResult = pItemControl.GetMaterialCost(sEquipInfo.strValueUpgrade2);
			fStatsResult += pItemControl.GetMaterialCost(sEquipInfo.strValueSmelt2);
		}
		else if(eOptionType == CItem.e_OptionType.defenceMasteryIncrease)
		{
			stEquipInfo sEquipInfo = pItemControl.GetEquipInfo(iCharacter, CItem.e_ItemPart.shoes);
			fStatsResult = pItemControl.GetMaterialCost(sEquipInfo.strValueUpgrade2);
			fStatsResult += pItemControl.GetMaterialCost(sEquipInfo.strValueSmelt2);
		}

		List<CItem> lstItem = pUserInfo.GetItemList(CItem.e_Type.relic);

		float fAddStatsUpByRelic = 0f;
		for(int i=0; i<lstItem.Count; ++i)
		{
			CItem pItem = lstItem[i];
			if( pItem == null) continue;

			//모든 캐릭터에게 다 적용이면 그냥 패스
			if( pItem.sRelicInfo.eTankDeal == stCardInfo.e_TankDeal.none  ) continue;
			//내 캐릭터 성향에 맞지 않으면 패스
			if( pItem.sRelicInfo.eTankDeal != stCardInfo.e_TankDeal.none && pItem.sRelicInfo.eTankDeal != sCharacterInfo.eTankDeal) continue;

			// A relic whose option matches the requested stat adds its level stat times the first
			// option value; glove or shoes grade relics also add their second option value to
			// penetration or mastery respectively.
			if( pItem.sRelicInfo.eOption == eOptionType) fAddStatsUpByRelic += pItem.RelricLevelStats() * pItem.sRelicInfo.fOptionValue1;
			if( pItem.sRelicInfo.eOption == CItem.e_OptionType.gloveGradeValueUp && eOptionType == CItem.e_OptionType.defencePenetrateIncrease) fAddStatsUpByRelic += pItem.RelricLevelStats() * pItem.sRelicInfo.fOptionValue2;
			else if( pItem.sRelicInfo.eOption == CItem.e_OptionType.shoesGradeValueUp && eOptionType == CItem.e_OptionType.defenceMasteryIncrease) fAddStatsUpByRelic += pItem.RelricLevelStats() * pItem.sRelicInfo.fOptionValue2;
		}
		// User option stats, the caller's extra amount and the relic sum are added last, so for a
		// critical rate of 5 with 2 from options and 1 from relics the result is 8.
		fStatsResult += pUserInfo.GetOptionStats(eOptionType) + fAddStats + fAddStatsUpByRelic;
		return fStatsResult;
	}
	
}

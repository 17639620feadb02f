/*
 * Loads an encrypted XML table of unit definitions, monster skills and monster skill sets into
 * in-memory dictionaries, then answers lookups on them. LoadFromFile runs as a coroutine.
 * Depending on platform it reads the file bytes through WWW or straight from disk, decrypts them,
 * parses them as XML and hands the root element to LoadCardTable. LoadCardTable walks each section
 * of the document and fills the four dictionaries. Lookups return a newly constructed default
 * instance instead of failing when a key is absent. GetLastCardInfo reorders the card dictionary
 * in place, which also changes what GetFirstCardInfo returns afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using System.Globalization;
using ScottGarland;

//--------------------------------------------------------------
// Card Control
//--------------------------------------------------------------
public class CCardControl : CControl
{	
	/// <summary>
	/// Filled by LoadCardTable from the monster, mercenary, object and player sections; when two
	/// rows share an index the first row read is kept. The dicCardInfo setter and GetLastCardInfo
	/// can replace this instance.
	/// </summary>
	private Dictionary<int, stCardInfo>														m_dicCardInfo			 = new Dictionary<int, stCardInfo>();					// Key : Index
	/// <summary>
	/// Holds the same cards regrouped by their set and slot values. A row is added here even when
	/// its index was already taken, as long as its set/slot pair is new; the first row with a given
	/// pair wins.
	/// </summary>
	private Dictionary<int, Dictionary<int, stCardInfo>>									m_dicSortSetSlotCardInfo = new Dictionary<int, Dictionary<int, stCardInfo>>();	// Key : Set,  key Slot
	/// <summary>
	/// Filled from the mon_skill section, plus one extra entry of type delay stored under
	/// int.MaxValue.
	/// </summary>
	private Dictionary<int, stMonsterSkill>													m_dicMonsterSkill		 = new Dictionary<int, stMonsterSkill>();				// Key : Index
	/// <summary>
	/// Filled from the skill_set section; a repeated index/page pair is logged as an error and the
	/// later row is dropped.
	/// </summary>
	private Dictionary<int, Dictionary<int, stMonsterSkillSet>>								m_dicMonsterSkillSet	 = new Dictionary<int, Dictionary<int, stMonsterSkillSet>>();		// Key : Index, Page

	//--------------------------------------------------------------
	// Constructor
	//--------------------------------------------------------------
	public CCardControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)
	{
	}
	
	//--------------------------------------------------------------
	// Destroy
	//--------------------------------------------------------------
	public override void OnDestroy()
	{
		// Empties the card dictionary before dropping the reference, so the card lookups must not
		// be called after this because they dereference the field. The set/slot, skill and
		// skill-set dictionaries are left untouched.
		ClearCardInfo();
		
		m_dicCardInfo = null;
	}
	
	//--------------------------------------------------------------
	// Clear Card Info
	//--------------------------------------------------------------
	void ClearCardInfo()
	{
		// Keys are copied out first because removing entries while enumerating the dictionary's
		// own Keys collection would invalidate the enumerator and throw.
		List<int>	lstKey = new List<int>();
		
		foreach ( int iKey in m_dicCardInfo.Keys )
		{
			lstKey.Add(iKey);
		}
		
		for ( int i = 0; i < lstKey.Count; ++i )
		{
			m_dicCardInfo.Remove(lstKey[i]);
		}
		
		m_dicCardInfo.Clear();
		lstKey.Clear();
		
		lstKey = null;
	}
	
	//--------------------------------------------------------------
	// Init
	//--------------------------------------------------------------
	public override void Init()
	{
	}
	
	//--------------------------------------------------------------
	// Load From File
	//--------------------------------------------------------------
	public override IEnumerator LoadFromFile()
	{
        // Coroutine guard: a control whose load has already finished does not parse the table
        // again.
        if (GetLoadFromFileComplete() == true)
            yield break;

        TryLoadFromFile();

        //##### table xml load ######//
	
		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "monster_table.lkt";
        // strFile is the name without extension, "monster_table" for monster_table.lkt.
        // Path.GetFileName on it below returns the same text, so the decryption key is the fixed
        // prefix followed by that name.
        string strFile = Path.GetFileNameWithoutExtension(strFilePath);
		XElement Xmldoc = null;
		
		// && binds tighter than ||, so Android needs the streaming-assets-only mode while any of
		// the three Windows Store player targets qualifies alone. Those cases fetch the file with
		// WWW; every other case decrypts straight from the file path.
		if(Application.platform == RuntimePlatform.Android && ResourceSwitcher.eXMLResourceMode== ResourceSwitcher.eXMLResourceType.OnlyStreamingAssets 
        || Application.platform == RuntimePlatform.WSAPlayerX86 
        || Application.platform == RuntimePlatform.WSAPlayerX64
        || Application.platform == RuntimePlatform.WSAPlayerARM)  
		{
			// The XML is loaded inside the using block, so the downloaded bytes are consumed
			// before the WWW object is disposed.
			using (WWW	wwwUrl = new WWW(strFilePath))
			{
	            // Yielding the WWW suspends the coroutine until the request finishes, so bytes is
	            // complete before decryption.
	            yield return wwwUrl;
	
	            // A download error is only logged; execution continues into decryption with
	            // whatever bytes the request returned.
	            if(wwwUrl.error != null) { CDefine.DebugLog("error : " + wwwUrl.error); }
	            
	            // The decrypted bytes are wrapped in a MemoryStream so XmlReader can read them;
	            // the key is the shared prefix plus the file name computed above.
	            Stream stream = new MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "ENCRYPT_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
	            XmlReader _reader1 = XmlReader.Create(stream);
	            // XElement.Load reads the whole document into memory and returns its root, whose
	            // children are the sections LoadCardTable switches on.
	            Xmldoc = XElement.Load(_reader1);
			}
		}
		else
		{
            // Same decrypt-and-parse path as the WWW branch, but here CBitcryptor reads the
            // encrypted file itself from strFilePath.
            Stream stream = new MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "ENCRYPT_KEY_PLACEHOLDER" + Path.GetFileName(strFile)));
            XmlReader _reader1 = XmlReader.Create(stream);
            Xmldoc = XElement.Load(_reader1);
		}		
		
		// Completion is signalled below whether or not a document was parsed.
		if (Xmldoc != null)
		{
			LoadCardTable(Xmldoc);
		}

        // Marks the load finished; the guard at the top checks this on the next start.
        LoadFromFileComplete();
	}
	
	//--------------------------------------------------------------
	// Load card table
	//--------------------------------------------------------------
	void LoadCardTable(XElement Xmldoc)
	{
		// Scratch buffer reused for every numbered attribute name built below: texture parts,
		// skill lists and skill-set lists.
		string	strName = string.Empty;
		
		IEnumerable<XElement>	rootElements = Xmldoc.Elements();
		
		foreach (XElement element in rootElements)
		{	
			// Each root child is a section. The four unit sections share one parser, mon_skill and
			// skill_set each have their own, and any other section name is ignored.
			switch(element.Name.ToString())
			{
			case "monster" :
			case "mercenary" :
			case "object" :
			case "player" :
				// Each child of a unit section is one row, and its attributes become the fields of
				// a new stCardInfo.
				IEnumerable<XElement>	childElements = element.Elements();
				foreach(XElement childElement in childElements)
	            {
					stCardInfo	sCardInfo = new stCardInfo();
					
					IEnumerable<XAttribute>	attributes = childElement.Attributes();
	                foreach (XAttribute attribute in attributes)
					{
						// Empty values are skipped, leaving that field at its default instead of
						// making Parse throw. A non-empty value that fails to parse still throws,
						// which ends the coroutine before completion is signalled.
						if ( string.IsNullOrEmpty(attribute.Value) == true )
							continue;
						
                        // Attribute names without a case here are ignored, so a new table column
                        // needs a case added before it reaches stCardInfo.
                        switch (attribute.Name.ToString())
                        {
							case "인덱스" :
								sCardInfo.iIndex = int.Parse(attribute.Value);
								break;
							case "캐릭터" :
								// Flags are stored as bytes and only the value 1 means true; 0, 2
								// or any other byte yields false.
								sCardInfo.bCharacter = byte.Parse(attribute.Value) == 1;
								break;
							case "캐릭번호" :
								sCardInfo.iCharacterIndex = int.Parse(attribute.Value);
								break;
							case "스킨번호" :
								sCardInfo.iSkinIndex = int.Parse(attribute.Value);
								break;
							case "이벤트번호" :
								sCardInfo.iEventIndex = int.Parse(attribute.Value);
								break;
							case "skill_set" :
								sCardInfo.iSkillSet = int.Parse(attribute.Value);
								break;
							case "도감인덱스" :
								sCardInfo.iMonster = int.Parse(attribute.Value);
								break;
							case "타입" :
								sCardInfo.eAttackType = (stCardInfo.e_AttackType)byte.Parse(attribute.Value);
								break;
							case "등급" :
								sCardInfo.eGrade = (stCardInfo.e_Grade)byte.Parse(attribute.Value);
								break;
							case "세트" :
								sCardInfo.iSet = int.Parse(attribute.Value);
								break;
							case "슬롯" :
								sCardInfo.iSlot = int.Parse(attribute.Value);
								break;
							case "탱딜" :
								sCardInfo.eTankDeal = (stCardInfo.e_TankDeal)byte.Parse(attribute.Value);
								break;
							case "선공" :
								sCardInfo.ePreAttack = (stCardInfo.e_PreAttack)byte.Parse(attribute.Value);
								break;
							case "골증" :
								// Floats use the invariant culture so a decimal point is read the
								// same way on devices whose locale uses a comma.
								sCardInfo.fGoldUp = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "Ob타입" :
								sCardInfo.eObType = (stCardInfo.e_ObType)byte.Parse(attribute.Value);
								break;
							case "우호" :
								sCardInfo.eObAttackType = (stCardInfo.e_ObType)byte.Parse(attribute.Value);
								break;
							case "돌진통과" :
								sCardInfo.bRushSkillPass = byte.Parse(attribute.Value) == 1;
								break;
							case "몸충돌" :
								sCardInfo.bBodyHit = byte.Parse(attribute.Value) == 1;
								break;
							case "이름" :
								sCardInfo.strName = attribute.Value;
								break;
							case "레벨" :
								sCardInfo.sLevel = short.Parse(attribute.Value);
								break;
							case "경험치" :
								sCardInfo.iExperience = int.Parse(attribute.Value);                            
								break;
							case "점수" :
								sCardInfo.iPoint = int.Parse(attribute.Value);
								break;
							case "모델No" :
								sCardInfo.strModelFile = attribute.Value;
								break;
							case "방향검사안함" :
								sCardInfo.btDirectionCheck = byte.Parse(attribute.Value);
								break;
							case "모델Size" :
								sCardInfo.fModelSize = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "shadowScale" :
								sCardInfo.fShadowScale = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "애니No" :
								sCardInfo.iAniNo = int.Parse(attribute.Value);
								break;
							case "약점uiSize" :
								sCardInfo.fWeekUISize = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "사망이펙트" :
								sCardInfo.strDieEffect = attribute.Value;
								break;
							case "이동속도m_s" :
								sCardInfo.fSpeedMS = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "뛰기속도m_s" :
								sCardInfo.fRunSpeedMS = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "장애물" :
								sCardInfo.eObstacle = (stCardInfo.e_Obstacle)byte.Parse(attribute.Value);
								break;
							case "방어력" :
								// Stat values are built as ScottGarland BigInteger values from the
								// attribute text, so they are not limited to the range of long.
								sCardInfo.biDefence = new BigInteger(attribute.Value);
								break;
							case "체력" :
								sCardInfo.biHP = new BigInteger(attribute.Value);
								break;
							case "공격력" :
								sCardInfo.biAttack = new BigInteger(attribute.Value);
								break;
							case "방증" :
								sCardInfo.fDefenceUp = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "체증" :
								sCardInfo.fHPUp = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "공증" :
								sCardInfo.fAttackUp = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "공격속도s" :
								sCardInfo.fAttackSpeed = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "AI체크타임s" :
								sCardInfo.fAICheckTime = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "공격AI" :
								sCardInfo.eAttackAI = (stCardInfo.e_AttackAI)byte.Parse(attribute.Value);
								break;
							case "미사일Index" :
								sCardInfo.iMissileIndex = int.Parse(attribute.Value);
								break;
							case "퀵타임이벤트" :
								sCardInfo.eQTE = (stCardInfo.e_QTE)byte.Parse(attribute.Value);
								break;
							case "사정거리m" :
								sCardInfo.fAttackRange = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "탐색범위m" :
								sCardInfo.fSearchRange = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "피격시간" :
								sCardInfo.fHittedMotionSpeed = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "링크" :
								sCardInfo.usLink = ushort.Parse(attribute.Value);
								break;
							case "공격판정시작" :
								sCardInfo.fAttackStartDecisionTime = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "공격판정끝" :
								sCardInfo.fAttackEndDecisionTime = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "골드확률" :
								sCardInfo.btGoldPer = byte.Parse(attribute.Value);
								break;
							case "골드min" :
								sCardInfo.sGoldMin = short.Parse(attribute.Value);
								break;
							case "골드max" :
								sCardInfo.sGoldMax = short.Parse(attribute.Value);
								break;
							case "code_name" :
								sCardInfo.iCodeName = int.Parse(attribute.Value);
								break;
							case "자폭안함":
								sCardInfo.bRegistDestruct = byte.Parse(attribute.Value) == 1;
								break;
							case "클릭" :
								sCardInfo.bClick = byte.Parse(attribute.Value) == 1;
								break;
							case "색고정" :
								sCardInfo.eColor = (stCardInfo.e_Color)byte.Parse(attribute.Value);
								break;
						}
	                }
					
					// Texture parts are numbered attribute groups: 텍스쳐PartN gives a part key and
					// 텍스쳐PartNNoM its entries, both counted from 1 and stopping at the first
					// missing number. Example: Part1 with No1 and No2 and no Part2 yields one key
					// mapped to two strings. dicTexturePart stays unset when Part1 is absent.
					byte	bPartCount = 1;
					
					strName = "텍스쳐Part" + bPartCount;
					if ( childElement.Attribute(strName) != null )
					{
						sCardInfo.dicTexturePart = new Dictionary<string, List<string>>();
						while(childElement.Attribute(strName) != null )
						{							
							string	strKey = childElement.Attribute(strName).Value.ToString();
							
							// Part keys must be distinct within a row, because Dictionary.Add
							// throws on a repeated key.
							sCardInfo.dicTexturePart.Add(strKey, new List<string>());
							
							byte	bPartNumCount = 1;
							
							strName = "텍스쳐Part" + bPartCount + "No" + bPartNumCount;
							while(childElement.Attribute(strName) != null)
							{
								sCardInfo.dicTexturePart[strKey].Add(childElement.Attribute(strName).Value.ToString());
								
								// The pre-increment makes the next name use the new number, so No1
								// is followed by No2 rather than by No1 again.
								strName = "텍스쳐Part" + bPartCount + "No" + ++bPartNumCount;
							}
							strName = "텍스쳐Part" + ++bPartCount;
						}
					}
					
					// The section name decides the unit type. Rows from the player section match
					// no case and keep stCardInfo's default eType.
					switch(element.Name.ToString())
					{
					case "monster" :
						sCardInfo.eType = stCardInfo.e_Type.monster;
						break;
					case "mercenary" :
						sCardInfo.eType = stCardInfo.e_Type.mercenary;
						break;
					case "object" :
						sCardInfo.eType = stCardInfo.e_Type.Object;
						break;
					default :
						break;
					}
					
					// Both maps keep the first row for a key; later duplicates are dropped
					// silently, not replaced.
					if(m_dicCardInfo.ContainsKey(sCardInfo.iIndex) == false ) { m_dicCardInfo.Add(sCardInfo.iIndex, sCardInfo); }
					
					// The inner set dictionary is created on first use, so the slot insert below
					// always has a target.
					if(m_dicSortSetSlotCardInfo.ContainsKey(sCardInfo.iSet) == false) { m_dicSortSetSlotCardInfo.Add(sCardInfo.iSet, new Dictionary<int, stCardInfo>()); }
					
					if(m_dicSortSetSlotCardInfo[sCardInfo.iSet].ContainsKey(sCardInfo.iSlot) == false) { m_dicSortSetSlotCardInfo[sCardInfo.iSet].Add(sCardInfo.iSlot, sCardInfo); }				
				}			
			break;
			case "mon_skill" :
				IEnumerable<XElement>	mon_skill_child_Elements = element.Elements();
				foreach(XElement childElement in mon_skill_child_Elements)
	            {
					// Each mon_skill row becomes one stMonsterSkill keyed by its skill_index
					// value.
					stMonsterSkill	sMonsterSkill	= new stMonsterSkill();
					
					IEnumerable<XAttribute>	attributes = childElement.Attributes();
	                foreach (XAttribute attribute in attributes)
					{
						if ( string.IsNullOrEmpty(attribute.Value) == true )
							continue;
						
                        switch (attribute.Name.ToString())
                        {
							case "skill_index" :
								sMonsterSkill.iIndex = int.Parse(attribute.Value);
								break;
							case "type" :
								// type is parsed as int while the other enum columns use byte, so
								// values above 255 are accepted here.
								sMonsterSkill.eType = (stMonsterSkill.e_Type)int.Parse(attribute.Value);
								break;
							case "keep" :
								sMonsterSkill.bKeep = byte.Parse(attribute.Value) == 1;
								break;
							case "save_radius" :
								sMonsterSkill.bSaveRadius = byte.Parse(attribute.Value) == 1;
								break;
							case "child" :
								sMonsterSkill.iChild = int.Parse(attribute.Value);
								break;
							case "name" :
								sMonsterSkill.strName = attribute.Value;
								break;
							case "comment" :
								sMonsterSkill.strComment = attribute.Value;
								break;
							case "수치" :
								sMonsterSkill.strValue = attribute.Value;
								break;
							case "time" :
								sMonsterSkill.fTime = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "jump_height" :
								sMonsterSkill.fJumpHeight = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "jump_distance" :
								sMonsterSkill.fJumpDistance = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "jump_count" :
								sMonsterSkill.iJumpCount = int.Parse(attribute.Value);
								break;
							case "jump_camera" :
								sMonsterSkill.btJumpCamera = byte.Parse(attribute.Value);
								break;
							case "jump_attck" :
								sMonsterSkill.btJumpAttack = byte.Parse(attribute.Value);
								break;
							case "damage_per" :
								sMonsterSkill.fDamagePercent = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "hit_count" :
								sMonsterSkill.iHitCount = int.Parse(attribute.Value);
								break;
							case "regen_index" :
								sMonsterSkill.strRegenPoint = attribute.Value;
								break;
							case "미사일발사수" :
								sMonsterSkill.btMissileCount = byte.Parse(attribute.Value);
								break;
							case "스킬후딜레이" :
								sMonsterSkill.fLastDelay = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "사운드" :
								sMonsterSkill.strSound = attribute.Value;
								break;
							case "사운드선딜" :
								sMonsterSkill.fSoundFirstDelay = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "애니메이션" :
								sMonsterSkill.strAnimation = attribute.Value;
								break;
							case "애니_속도" :
								sMonsterSkill.fMotionSpeed = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "사정거리m" :
								sMonsterSkill.fAttackRange = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "사정거리on" :
								sMonsterSkill.btRangeOn = byte.Parse(attribute.Value);
								break;
							case "사거리까지" :
								sMonsterSkill.btAtCloseRangeTo = byte.Parse(attribute.Value);
								break;
							case "돌진유도" :
								sMonsterSkill.btRushLead = byte.Parse(attribute.Value);
								break;
							case "돌진타입" :
								sMonsterSkill.btRushType = byte.Parse(attribute.Value);
								break;
							case "돌진m" :
								sMonsterSkill.fRushDistance = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "슈퍼아머" :
								sMonsterSkill.btSuperArmor = byte.Parse(attribute.Value);
								break;
							case "점멸색" :
								sMonsterSkill.strColor = attribute.Value;
								break;
							case "link_type" :
								sMonsterSkill.eLinkType = (stMonsterSkill.e_LinkType)byte.Parse(attribute.Value);
								break;
							case "link_range" :
								sMonsterSkill.fLinkRange = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "link_delay" :
								sMonsterSkill.fLinkDelay = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "이동AI" :
								sMonsterSkill.eMoveAI = (stMapRegen.e_MoveAI)byte.Parse(attribute.Value);
								break;
							case "배회범위" :
								sMonsterSkill.fRoamingRange = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "변신모델인덱스" :
								sMonsterSkill.iMetamorIndex = int.Parse(attribute.Value);
								break;
							case "변신깜빡임" :
								sMonsterSkill.bMetamorAlpha = byte.Parse(attribute.Value) == 1;
								break;
							case "이펙트" :
								sMonsterSkill.strEffect = attribute.Value;
								break;
							case "그룹인덱스" :
								sMonsterSkill.strGroup = attribute.Value;
								break;
                        }
	                }
					
					// The numbered list columns below share one pattern: read Name1, Name2 and so
					// on until the first missing number, creating the list only when Name1 exists.
					// An absent column leaves its list unset, and a gap such as 1, 2, 4 keeps only
					// 1 and 2. The counters are bytes, so they wrap after 255.
					byte	bCount = 1;
					
					strName = "summon_wave_index" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstWaveIndex = new List<int>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstWaveIndex.Add(int.Parse(childElement.Attribute(strName).Value));
							strName = "summon_wave_index" + ++bCount;
						}
					}
					
					bCount = 1;
					
					strName = "미사일Index" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstMissileIndex = new List<int>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstMissileIndex.Add(int.Parse(childElement.Attribute(strName).Value));
							strName = "미사일Index" + ++bCount;
						}
					}
					
					bCount = 1;
					
					strName = "헤엄y" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstSwimHeight = new List<float>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstSwimHeight.Add(float.Parse(childElement.Attribute(strName).Value, CultureInfo.InvariantCulture));
							strName = "헤엄y" + ++bCount;
						}
					}
					
					bCount = 1;
					
					strName = "스탯" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstStats = new List<stMonsterSkill.e_Stats>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstStats.Add((stMonsterSkill.e_Stats)byte.Parse(childElement.Attribute(strName).Value));
							strName = "스탯" + ++bCount;
						}
					}
					
					bCount = 1;
					
					strName = "link_monster" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstLinkMonster = new List<int>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstLinkMonster.Add(int.Parse(childElement.Attribute(strName).Value));
							strName = "link_monster" + ++bCount;
						}
					}
					
					bCount = 1;
					
					strName = "효과종류" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						// When effect kinds exist, all four effect lists are created together, so
						// the time, value and percent lists are non-null even if their own columns
						// are missing. The following blocks replace them with filled lists when
						// their first numbered column exists.
						sMonsterSkill.lstOption = new List<stMonsterSkill.e_Option>();
						sMonsterSkill.lstOptionTime = new List<float>();
						sMonsterSkill.lstOptionValue = new List<float>();
						sMonsterSkill.lstOptionPercent = new List<byte>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstOption.Add((stMonsterSkill.e_Option)byte.Parse(childElement.Attribute(strName).Value));
							strName = "효과종류" + ++bCount;
						}
					}
					
					bCount = 1;
					
					// Effect columns are matched by number: effect kind N goes with the Nth time,
					// value and percent, and the list lengths come only from how many numbered
					// columns each has.
					strName = "효과시간" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstOptionTime = new List<float>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstOptionTime.Add(float.Parse(childElement.Attribute(strName).Value, CultureInfo.InvariantCulture));
							strName = "효과시간" + ++bCount;
						}
					}
					
					bCount = 1;
					
					strName = "효과값" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstOptionValue = new List<float>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstOptionValue.Add(float.Parse(childElement.Attribute(strName).Value, CultureInfo.InvariantCulture));
							strName = "효과값" + ++bCount;
						}
					}
					
					bCount = 1;
					
					strName = "효과확률" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstOptionPercent = new List<byte>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstOptionPercent.Add(byte.Parse(childElement.Attribute(strName).Value));
							strName = "효과확률" + ++bCount;
						}
					}
					
					bCount = 1;
					
					strName = "공격판정시작" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstAttackStartDecisionTime = new List<float>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstAttackStartDecisionTime.Add(float.Parse(childElement.Attribute(strName).Value, CultureInfo.InvariantCulture));
							strName = "공격판정시작" + ++bCount;
						}
					}
										
					bCount = 1;
					
					strName = "공격판정끝" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstAttackEndDecisionTime = new List<float>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstAttackEndDecisionTime.Add(float.Parse(childElement.Attribute(strName).Value, CultureInfo.InvariantCulture));
							strName = "공격판정끝" + ++bCount;
						}
					}
					
					bCount = 1;
					
					strName = "공격슬롯" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkill.lstAttackDecisionSlot = new List<string>();
						while(childElement.Attribute(strName) != null )
						{
							sMonsterSkill.lstAttackDecisionSlot.Add(childElement.Attribute(strName).Value);
							strName = "공격슬롯" + ++bCount;
						}
					}
					
					// The first row for a skill index wins; a duplicate is dropped.
					if ( m_dicMonsterSkill.ContainsKey(sMonsterSkill.iIndex) == false )
						m_dicMonsterSkill.Add(sMonsterSkill.iIndex, sMonsterSkill);
				}
				
				// After all rows, a synthetic delay skill is registered under int.MaxValue, so
				// lookups by that index or by the delay type find an entry even without a table
				// row. Table rows must not use that index, because Add throws on an existing key.
				stMonsterSkill	sDelayMonsterSkill = new stMonsterSkill();
				
				sDelayMonsterSkill.iIndex = int.MaxValue;
				sDelayMonsterSkill.eType = stMonsterSkill.e_Type.delay;
				m_dicMonsterSkill.Add(sDelayMonsterSkill.iIndex, sDelayMonsterSkill);
			break;
			case "skill_set" :
				IEnumerable<XElement>	skill_set_child_Elements = element.Elements();
				foreach(XElement childElement in skill_set_child_Elements)
	            {
					// The hit-skill array and the passive, create-use and active lists are created
					// up front, so every loaded skill set has them non-null, possibly empty. The
					// time and HP skill lists are created only when their first column exists.
					stMonsterSkillSet	sMonsterSkillSet	= new stMonsterSkillSet();
					
					sMonsterSkillSet.sHittedSkill			= new stHittedSkill[3];									
					sMonsterSkillSet.lstPassive				= new List<int>();
					sMonsterSkillSet.lstCreateUseSkill		= new List<int>();
					sMonsterSkillSet.lstActive				= new List<stMonsterSkillSet.stActive>();
					
					IEnumerable<XAttribute>	attributes = childElement.Attributes();
	                foreach (XAttribute attribute in attributes)
					{
						if ( string.IsNullOrEmpty(attribute.Value) == true )
							continue;
						
                        switch (attribute.Name.ToString())
                        {
							case "mon_index" :
								sMonsterSkillSet.iIndex = int.Parse(attribute.Value);
								break;
							case "page" :
								sMonsterSkillSet.iPage = int.Parse(attribute.Value);
								break;
							case "cycle_mode" :
								sMonsterSkillSet.eCycleMode = (stMonsterSkillSet.e_CycleMode)byte.Parse(attribute.Value);
								break;
							case "hit_use_skill" :
								sMonsterSkillSet.iHitUseSkill = int.Parse(attribute.Value);
								break;
							case "die_use_skill" :
								sMonsterSkillSet.iDieUseSkill = int.Parse(attribute.Value);
								break;
							case "critical_use_skill" :
								sMonsterSkillSet.iCriticalUseSkill = int.Parse(attribute.Value);
								break;
							case "normal_att_use_skill" :
								// sHittedSkill is indexed by casting stHittedSkill.e_Type, so the
								// three type values must fall in 0 to 2 to fit the three-slot
								// array.
								sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_Type.normal_att].iAttackUseSkill = int.Parse(attribute.Value);
								break;
							case "normal_att_count" :
								sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_Type.normal_att].iAttackCount = int.Parse(attribute.Value);
								break;
							case "normal_att_per" :
								sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_Type.normal_att].fAttackPercent = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "skill_att_use_skill" :
								sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_Type.skill_att].iAttackUseSkill = int.Parse(attribute.Value);
								break;
							case "skill_att_count" :
								sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_Type.skill_att].iAttackCount = int.Parse(attribute.Value);
								break;
							case "skill_att_per" :
								sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_Type.skill_att].fAttackPercent = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "weak_att_use_skill" :
								sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_Type.weak_att].iAttackUseSkill = int.Parse(attribute.Value);
								break;
							case "weak_att_count" :
								sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_Type.weak_att].iAttackCount = int.Parse(attribute.Value);
								break;
							case "weak_att_per" :
								sMonsterSkillSet.sHittedSkill[(int)stHittedSkill.e_Type.weak_att].fAttackPercent = float.Parse(attribute.Value, CultureInfo.InvariantCulture);
								break;
							case "link_skill" :
								sMonsterSkillSet.iLinkSkill = int.Parse(attribute.Value);
								break;
							case "count_use_skill" :
								sMonsterSkillSet.iCountUseSkill = int.Parse(attribute.Value);
								break;
							case "count_use_count" :
								sMonsterSkillSet.iCountUseCount = int.Parse(attribute.Value);
								break;
							case "count_use_target" :
								sMonsterSkillSet.iCountUseTarget = int.Parse(attribute.Value);
								break;
							case "fury_att_skill" :
								sMonsterSkillSet.iFuryAttSkill = int.Parse(attribute.Value);
								break;
                        }
	                }
					
					byte	bCount = 1;
					
					strName = "time_skill" + bCount;
					if ( childElement.Attribute(strName) != null )
					{
						sMonsterSkillSet.lstTimeSkill = new List<stMonsterSkillSet.stTimeSkill>();
						while(childElement.Attribute(strName) != null )
						{
							// Each time_skillN pairs with timeN; when timeN is missing, that skill
							// gets a time of 0.
							float fTime = 0.0f;
							
							if ( childElement.Attribute("time" + bCount) != null )
                            {
                                fTime = float.Parse(childElement.Attribute("time" + bCount).Value, CultureInfo.InvariantCulture);
                            }
							sMonsterSkillSet.lstTimeSkill.Add(new stMonsterSkillSet.stTimeSkill(int.Parse(childElement.Attribute(strName).Value), fTime));
							
							strName = "time_skill" + ++bCount;
						}
					}
					
					bCount = 1;
					
					strName = "passive_" + bCount;
					while(childElement.Attribute(strName) != null )
					{
						sMonsterSkillSet.lstPassive.Add(int.Parse(childElement.Attribute(strName).Value));
						strName = "passive_" + ++bCount;
					}
					
					bCount = 1;
					
					strName = "create_use_skill" + bCount;
					while(childElement.Attribute(strName) != null )
					{
						sMonsterSkillSet.lstCreateUseSkill.Add(int.Parse(childElement.Attribute(strName).Value));
						strName = "create_use_skill" + ++bCount;
					}
					
					bCount = 1;
					
					// Active cycles: set_cycle_N gives the cycle value and skill_NM lists its
					// skills. For example, set_cycle_2 with skill_21 and skill_22 yields one
					// stActive holding those two skill ids. Cycles end at the first missing
					// set_cycle_N, and each skill list ends at its first missing M.
					strName = "set_cycle_" + bCount;
					while(childElement.Attribute(strName) != null )
					{
						stMonsterSkillSet.stActive		sSet	= new stMonsterSkillSet.stActive();
						sSet.lstSkill		= new List<int>();
						sSet.fCycle		= float.Parse(childElement.Attribute(strName).Value, CultureInfo.InvariantCulture);
						
						byte bCount2 = 1;
						
						// The name is built by concatenating the two byte counters, so cycle 1,
						// skill 2 reads the attribute "skill_12".
						string	strName2 = "skill_" + bCount + bCount2;
						while(childElement.Attribute(strName2) != null )
						{
							sSet.lstSkill.Add(int.Parse(childElement.Attribute(strName2).Value));
							strName2 = "skill_" + bCount + ++bCount2;
						}
						
						sMonsterSkillSet.lstActive.Add(sSet);						
						strName = "set_cycle_" + ++bCount;
					}
					
					bCount = 1;
					
					strName = "hp_skill" + bCount;
					if ( childElement.Attribute(strName) != null )
					{						
						sMonsterSkillSet.lstHPSkill			= new List<stMonsterSkillSet.stHPSkill>();
						
						while(childElement.Attribute(strName) != null )
						{
							// hp_skillN pairs with hpN, defaulting to 0 when hpN is missing.
							float fHP = 0.0f;
							
							if ( childElement.Attribute("hp" + bCount) != null )
                            {
                                fHP = float.Parse(childElement.Attribute("hp" + bCount).Value, CultureInfo.InvariantCulture);
                            }
							sMonsterSkillSet.lstHPSkill.Add(new stMonsterSkillSet.stHPSkill(int.Parse(childElement.Attribute(strName).Value), fHP));
							strName = "hp_skill" + ++bCount;
						}
					}
					
					// Skill sets are stored by monster index, then by page. The first row for a
					// page wins; a repeated index/page pair is logged as an error and dropped.
					if ( m_dicMonsterSkillSet.ContainsKey(sMonsterSkillSet.iIndex) == false )
					{
						Dictionary<int, stMonsterSkillSet>	dicSkillSet = new Dictionary<int, stMonsterSkillSet>();
						dicSkillSet.Add(sMonsterSkillSet.iPage, sMonsterSkillSet);
						m_dicMonsterSkillSet.Add(sMonsterSkillSet.iIndex, dicSkillSet);
					}
					else
					{
						if ( m_dicMonsterSkillSet[sMonsterSkillSet.iIndex].ContainsKey(sMonsterSkillSet.iPage) == false )
							m_dicMonsterSkillSet[sMonsterSkillSet.iIndex].Add(sMonsterSkillSet.iPage, sMonsterSkillSet);
						else
							CDefine.DebugLogError("Error MonsterSkillSet index : " + sMonsterSkillSet.iIndex + " page :" + sMonsterSkillSet.iPage);
					}
				}
			break;
			}
		}

        //Destroy Xml
        Xmldoc.RemoveAll();
        Xmldoc = null;
	}	
	
	//--------------------------------------------------------------
	// Update
	//--------------------------------------------------------------
	public override void Update()
	{
	}
	
	//--------------------------------------------------------------
	// Card Info Get/Set
	//--------------------------------------------------------------
	public Dictionary<int, stCardInfo> dicCardInfo
	{
		get { return m_dicCardInfo; }
		// Replacing the dictionary changes what every card-index lookup reads.
		// m_dicSortSetSlotCardInfo is not rebuilt, so set/slot lookups still see the loaded rows.
		set { m_dicCardInfo = value; }
	}
	
	public stCardInfo GetCardInfo(int iIndex)
	{
		// A missing index yields a newly constructed stCardInfo rather than an exception; callers
		// can only tell it apart by its default field values.
		if(m_dicCardInfo.ContainsKey(iIndex) == true ) { return m_dicCardInfo[iIndex]; }
		
		return new stCardInfo();
	}
	
	public stCardInfo GetCardInfoAtSortSetSlot(int iSet, int iSlot)
	{
		// Both levels must exist. A known set without the requested slot also falls through to the
		// default instance.
		if ( m_dicSortSetSlotCardInfo.ContainsKey(iSet) == true && m_dicSortSetSlotCardInfo[iSet].ContainsKey(iSlot) == true )
			return m_dicSortSetSlotCardInfo[iSet][iSlot];
		
		return new stCardInfo();
	}
	
	/// <summary>
	/// Descending wrapper over OrderBy, used by GetLastCardInfo.
	/// </summary>
	Dictionary<int, stCardInfo> OrderByDesc( Dictionary<int, stCardInfo> dic)  
	{
		return OrderBy( dic, true );
	}

    /// <summary>
    /// Builds a new dictionary holding the same entries with keys inserted in sorted order, leaving
    /// the input unchanged. The exchange sort compares each position with every later one and swaps
    /// pairs that are out of order, which takes O(n²) comparisons.
    /// </summary>
    Dictionary<int, stCardInfo> OrderBy(Dictionary<int, stCardInfo> dic, bool bDesc = false)
    {
        List<int>	lstName = new List<int>();
		Dictionary<int, stCardInfo>	dicName = new Dictionary<int, stCardInfo>();
		
		foreach ( int iKey in dic.Keys )
		{
			lstName.Add(iKey);
		}
		
		int	iTemp = 0;
		
		for ( int i = 0; i < lstName.Count; ++i )
		{
			for ( int j = i + 1; j < lstName.Count; ++j )
			{
				// Ascending example with keys 5, 2, 9: at i=0, 5 and 2 swap to give 2, 5, 9, and 2
				// against 9 stays; at i=1, 5 and 9 stay, so the result is 2, 5, 9. Descending on
				// 5, 2, 9: at i=0, 5 and 9 swap to give 9, 2, 5; at i=1, 2 and 5 swap to give 9,
				// 5, 2.
				if ( (bDesc == false && lstName[i] > lstName[j]) || 
                    (bDesc == true && lstName[i] < lstName[j]) )
				{
					iTemp = lstName[j];
					lstName[j] = lstName[i];
					lstName[i] = iTemp;					
				}
			}
		}
		
		for ( int i = 0; i < lstName.Count; ++i )
		{
			// Values are looked up in the input by key, so each key keeps its card and only the
			// insertion order changes.
			dicName.Add(lstName[i], dic[lstName[i]]);	
		}
		
		return dicName;
    }
	
	/// <summary>
	/// Returns the entry enumerated first, or a default stCardInfo when the dictionary is empty.
	/// Which card that is depends on the dictionary's order, which GetLastCardInfo changes.
	/// </summary>
	public stCardInfo GetFirstCardInfo()
	{
		foreach ( int iKey in m_dicCardInfo.Keys )
		{
			return m_dicCardInfo[iKey];
		}
		
		return new stCardInfo();
	}
	
	public stCardInfo GetLastCardInfo()
	{
		// The card dictionary is replaced by its descending copy, so this call reorders shared
		// state; afterwards GetFirstCardInfo also returns the highest-index card. Every call
		// re-sorts the whole table.
		m_dicCardInfo = OrderByDesc(m_dicCardInfo);	
		
		// The loop returns on its first iteration with the largest index and only runs to the end
		// when the dictionary is empty.
		foreach ( int iKey in m_dicCardInfo.Keys )
		{
			return m_dicCardInfo[iKey];
		}
		
		return new stCardInfo();
	}
	
	//--------------------------------------------------------------
	// Monster Skill Get/Set
	//--------------------------------------------------------------
	public stMonsterSkill GetMonsterSkill(int iIndex)
	{
		// A missing index gives a default stMonsterSkill.
		if(m_dicMonsterSkill.ContainsKey(iIndex) == true ) { return m_dicMonsterSkill[iIndex]; }

		return new stMonsterSkill();
	}
	
	/// <summary>
	/// Linear scan that returns the first enumerated skill of the requested type; when several
	/// skills share a type, which one comes back depends on enumeration order. Once loaded, a delay
	/// lookup always matches, because the int.MaxValue entry has that type.
	/// </summary>
	public stMonsterSkill GetMonsterSkill(stMonsterSkill.e_Type eType)
	{
		foreach ( int iIndex in m_dicMonsterSkill.Keys )
		{
			if ( m_dicMonsterSkill.ContainsKey(iIndex) == true )
			{
				if ( m_dicMonsterSkill[iIndex].eType == eType )
					return m_dicMonsterSkill[iIndex];
			}
		}
		
		return new stMonsterSkill();
	}
	
	//--------------------------------------------------------------
	// Monster Skill Set Get/Set
	//--------------------------------------------------------------
	public Dictionary<int, Dictionary<int, stMonsterSkillSet>> dicMonsterSkillSet
	{
		// Returns the live nested dictionary rather than a copy, so callers see and can change the
		// loaded skill sets directly.
		get { return m_dicMonsterSkillSet; }
	}

	public stMonsterSkillSet GetMonsterSkillSet(int iIndex, int iPage)
	{
		// Same two-level check as the set/slot lookup; a missing index or page yields a default
		// stMonsterSkillSet.
		if ( m_dicMonsterSkillSet.ContainsKey(iIndex) == true && m_dicMonsterSkillSet[iIndex].ContainsKey(iPage) == true )
			return m_dicMonsterSkillSet[iIndex][iPage];

		return new stMonsterSkillSet();
	}

	public void FillCard(byte btServerNo, stCardInfo sCardInfo, CMonsterInfo pMonsterInfo )
	{	
		// CreateGUID writes into pMonsterInfo.lGUID by reference, given the server number, before
		// the card is attached.
		CDefine.CreateGUID(ref pMonsterInfo.lGUID, btServerNo);
			
		// The monster info takes the card passed in rather than one looked up here, so callers
		// supply it, for example from GetCardInfo.
		pMonsterInfo.sCardInfo = sCardInfo;
	}
}

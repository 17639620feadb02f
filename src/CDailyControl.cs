/*
 * Loads an encrypted XML table of daily-login rewards, timed daily events, scheduled special
 * events, purchase packages and mini-game rewards into in-memory lists and dictionaries, then
 * answers queries against them using the server clock. LoadFromFile decrypts and parses the table
 * once and passes the document to LoadItemTable, which fills the collections, so the query methods
 * depend on that having run. Date checks compare integer keys in yyyyMMdd form built from
 * GetServerTime2, so schedule rows, shop-tab prices and today's key are compared as plain numbers.
 * Several methods read and write the current user's info and shop save data. GetTotalEventList and
 * GetEventNewMark refill and return collections held in fields rather than new ones.
 */
using UnityEngine;
using System;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;

using SimpleJSON;
using System.Globalization;


public class CDailyControl : CControl
{
	/// <summary>
	/// Highest login group number seen while loading the login rows; DailyLoginSetting wraps the
	/// user back to group 1 when the group goes above it. It starts at 0, so with no login rows
	/// every group above 0 counts as over.
	/// </summary>
	byte	m_btDailyGroupMax = 0;



	/// <summary>
	/// Returned by GetDailyLogin when no row matches both the group and the day, so callers get a
	/// default value rather than a failure.
	/// </summary>
	stDailyLogin	sDailyLoginTemp			= new stDailyLogin();

	/// <summary>
	/// Default values returned by GetRockPaperScissors, GetRoulette and GetSelectBox when no row
	/// has the requested index.
	/// </summary>
	stRockPaperScissors	m_sTempRockPaperScissors			= new stRockPaperScissors();
	stRoulette			m_sTempRoulette						= new stRoulette();
	stSelectBox			m_sTempSelectBox					= new stSelectBox();


	/// <summary>
	/// Working dictionary that GetTotalEventList clears and refills on every call and returns
	/// directly; a caller that keeps the reference sees it change on the next call.
	/// </summary>
	private Dictionary<CGlobalUI.e_EventTab, stTotalEvent>	m_dicTotalEventList		= new Dictionary<CGlobalUI.e_EventTab, stTotalEvent>();
	/// <summary>
	/// Working list that GetEventNewMark clears and refills on every call and returns directly,
	/// with the same sharing as the dictionary above.
	/// </summary>
	List<CGlobalUI.e_EventTab>		m_lstEventTabNewMark	= new List<CGlobalUI.e_EventTab>();


	/// <summary>
	/// Defaults returned by the comeback-growup, newbie-growup, newbie and total-event lookups when
	/// nothing matches.
	/// </summary>
	stComebackGrowupEvent	m_sEmptyCombackGrowupEvent 	= new stComebackGrowupEvent();
	stNewbieGrowupEvent		m_sEmptyNewbieGrowupEvent		= new stNewbieGrowupEvent();
	stNewbieEvent			m_sEmptyNewbieEvent				= new stNewbieEvent();
	stTotalEvent			m_sEmptyTotalEvent				= new stTotalEvent();

	/// <summary>
	/// Rows of the "login" section in file order; searched linearly by group and day.
	/// </summary>
	List<stDailyLogin>									m_lstDailyLogin				= new List<stDailyLogin>();
	/// <summary>
	/// Rows of the "daily" section; GetDailyEvent filters these by date key and hour.
	/// </summary>
	List<stDailyEvent>									m_lstDailyEvent				= new List<stDailyEvent>();
	/// <summary>
	/// Rows of the "schedule" section with full yyyyMMdd start and end keys; every date-window
	/// query in this class walks this list.
	/// </summary>
	List<stScheduleEvnet>								m_lstDailySchedule			= new List<stScheduleEvnet>();
	public Dictionary<int, List <stSpecialEventGroup>>	dicSpecialEvent				{	get { return m_dicSpecialEvent; }			}
	/// <summary>
	/// Special-event rows grouped by indexgroup, each list in file order; most lookups read the
	/// event type, subtype and value from the first row of a group.
	/// </summary>
	Dictionary<int, List <stSpecialEventGroup>>			m_dicSpecialEvent			= new Dictionary<int, List <stSpecialEventGroup>>();

	public Dictionary<int, stFirstBuyEvent>						dicFirstBuyEvent	{	get { return m_dicFirstBuyEvent; }		}
	/// <summary>
	/// Purchase packages keyed by row index, one dictionary per section: "firstbuy", "limited" and
	/// "donate".
	/// </summary>
	Dictionary<int, stFirstBuyEvent>						m_dicFirstBuyEvent			= new Dictionary<int, stFirstBuyEvent>();
	public Dictionary<int, stFirstBuyEvent>						dicLimitBuyEvent	{	get { return m_dicLimitBuyEvent; }		}
	Dictionary<int, stFirstBuyEvent>						m_dicLimitBuyEvent			= new Dictionary<int, stFirstBuyEvent>();
	public Dictionary<int, stFirstBuyEvent>						dicDonateBuyEvent	{	get { return m_dicDonateBuyEvent; }		}
	Dictionary<int, stFirstBuyEvent>						m_dicDonateBuyEvent			= new Dictionary<int, stFirstBuyEvent>();

	public Dictionary<CGlobalUI.e_EventTab, stTotalEvent>	dicTotalEvent		{	get { return m_dicTotalEvent; }			}
	/// <summary>
	/// Event-tab definitions from the "eventList" section, keyed by tab type; GetTotalEvent reads
	/// from here.
	/// </summary>
	Dictionary<CGlobalUI.e_EventTab, stTotalEvent>	m_dicTotalEvent				= new Dictionary<CGlobalUI.e_EventTab, stTotalEvent>();

	public List<stNewbieEvent>			lstNewbieEvent								{	get { return m_lstNewbieEvent;	}	}
	List<stNewbieEvent>					m_lstNewbieEvent							= new List<stNewbieEvent>();
	public List<stComebackEvent>		lstComebackEvent							{	get { return m_lstComebackEvent;	}	}
	List<stComebackEvent>				m_lstComebackEvent							= new List<stComebackEvent>();
	public List<stNormalEvent>			lstNormalEvent								{	get { return m_lstNormalEvent;	}	}
	List<stNormalEvent>					m_lstNormalEvent							= new List<stNormalEvent>();
	public List<stNewbieGrowupEvent>	lstNewbieGrowupEvent						{	get { return m_lstNewbieGrowupEvent;	}	}
	List<stNewbieGrowupEvent>			m_lstNewbieGrowupEvent						= new List<stNewbieGrowupEvent>();
	public List<stComebackGrowupEvent>	lstCombackGrowupEvent						{	get { return m_lstCombackGrowupEvent;		}	}
	List<stComebackGrowupEvent>			m_lstCombackGrowupEvent						= new List<stComebackGrowupEvent>();
	public List<stRockPaperScissors>	lstRockPaperScissors						{	get { return m_lstRockPaperScissors;		}	}
	List<stRockPaperScissors>			m_lstRockPaperScissors						= new List<stRockPaperScissors>();
	public List<stRoulette>				lstRoulette									{	get { return m_lstRoulette;		}	}
	List<stRoulette>					m_lstRoulette								= new List<stRoulette>();
	public List<stSelectBox>			lstSelectBox								{	get { return m_lstSelectBox;		}	}
	List<stSelectBox>					m_lstSelectBox								= new List<stSelectBox>();





	// Constructor
	public CDailyControl(EControlID eControlID, float fUpdateTime) : base(eControlID, fUpdateTime)							{}



	// Destroy
	public override void OnDestroy()
	{}



	// Initialize
	public override void Init()
	{}



	// Loading file
	public override IEnumerator LoadFromFile ()
	{
		// A second call after a finished load does nothing, so the collections are filled once and
		// rows are not appended twice.
		if (GetLoadFromFileComplete() == true)						yield break;
		TryLoadFromFile();


		string strFilePath = ResourceSwitcher.STREAMING_ASSETS_PATH + "demong_daily_table.lkt";
		string strFile = System.IO.Path.GetFileNameWithoutExtension(strFilePath);
		XElement Xmldoc = null;
		// On Android in XML read mode and on the Windows Store players the streaming-assets file
		// is fetched through WWW, because it may not be reachable as a plain file path there;
		// every other case decrypts straight from the file path.
		if (((Application.platform == RuntimePlatform.Android) && (ResourceSwitcher.eXMLResourceMode == ResourceSwitcher.e_XMLReadMode.ReadXML)) ||
			Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
		{
			using(WWW wwwUrl = new WWW (strFilePath))
			{
				// Suspends the coroutine until the request finishes.
				yield return wwwUrl;

				// A failed request is only logged; the code still goes on to decrypt whatever
				// bytes the request returned.
				if (wwwUrl.error != null)
				{
					CDefine.DebugLog("error : " + wwwUrl.error);
				}

				// The decryption key is a fixed prefix followed by the table's file name without
				// extension; the decrypted bytes are parsed as XML from memory.
				System.IO.Stream xmlStream = new System.IO.MemoryStream(CBitcryptor.DecryptByteToByte(wwwUrl.bytes, "<TABLE_KEY_PREFIX>" + System.IO.Path.GetFileName(strFile)));
				System.Xml.XmlReader templateReader = System.Xml.XmlReader.Create(xmlStream);
				Xmldoc = XElement.Load(templateReader);
			}
		}
		else
		{
			// Same decryption and parsing as the WWW branch, but reading the file directly and
			// without yielding.
			System.IO.Stream xmlStream = new System.IO.MemoryStream(CBitcryptor.DecryptFileToByte(strFilePath, "<TABLE_KEY_PREFIX>" + System.IO.Path.GetFileName(strFile)));
			System.Xml.XmlReader templateReader = System.Xml.XmlReader.Create(xmlStream);
			Xmldoc = XElement.Load(templateReader);
		}


		if (Xmldoc != null)
		{
			LoadItemTable(Xmldoc);
		}

		// Marks the load finished whether or not a document was parsed, so a later call to this
		// coroutine returns at once.
		LoadFromFileComplete();
		yield break;
	}



	// Load item table
	private void LoadItemTable (XElement Xmldoc)
	{
		// Scratch attribute names built for numbered attributes such as itemindex1 and itemcount1,
		// reused across sections.
		string	strMarking			= string.Empty;
		string	strstrMarkingCount	= string.Empty;
		string	strProduct			= string.Empty;

		// Each top-level element is a section chosen by name, each of its child elements is one
		// row, and each attribute of a row sets one field. Unknown section or attribute names are
		// ignored.
		foreach (XElement element in Xmldoc.Elements())
		{
			switch (element.Name.ToString())
			{
			case "metadata":
				foreach (XElement ChildElement in element.Elements())
				{
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						// Empty attributes are skipped, so the field keeps its default. A
						// non-empty value that does not parse makes Parse throw, and byte fields
						// also throw on values outside 0 to 255.
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "productName":			strProduct		= Attrib.Value;			break;
						}
					}
				}
				break;



			case "login":
				foreach (XElement ChildElement in element.Elements())
				{
					stDailyLogin sData = new stDailyLogin();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "group":		sData.btGroup		= byte.Parse(Attrib.Value);			break;
						case "day":			sData.btDaily		= byte.Parse(Attrib.Value);			break;
						case "itemindex":	sData.iItemIndex	= int.Parse(Attrib.Value);			break;
						case "itemcount":	sData.iItemCount	= int.Parse(Attrib.Value);			break;
						}
					}

					// Keeps the highest group for DailyLoginSetting's wrap check.
					if (m_btDailyGroupMax < sData.btGroup)		m_btDailyGroupMax = sData.btGroup;
					m_lstDailyLogin.Add(sData);
				}
				break;



			case "daily":
				foreach (XElement ChildElement in element.Elements())
				{
					stDailyEvent sData = new stDailyEvent();
					// The dictionary is created before reading, so a row with no reward pairs
					// still has an empty dictionary.
					sData.dicReward = new Dictionary<int, int>();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "index":		sData.iIndex		= int.Parse(Attrib.Value);			break;
						case "datekey":		sData.iDateKey		= int.Parse(Attrib.Value);			break;
						case "starttime":	sData.btStartTime	= byte.Parse(Attrib.Value);			break;
						case "endtime":		sData.btEndTime		= byte.Parse(Attrib.Value);			break;
						case "livetime":	sData.btLiveTime	= byte.Parse(Attrib.Value);			break;
						case "commentcode":	sData.iCommentCode	= int.Parse(Attrib.Value);			break;
						}
					}

					// Reads numbered reward pairs itemindex1/itemcount1, itemindex2/itemcount2 and
					// so on, and stops at the first number where either attribute of the pair is
					// missing; a row with pairs 1, 2 and 4 yields only the first two.
					byte btCardOrder = 1;
					strMarking				= "itemindex" + btCardOrder;
					strstrMarkingCount		= "itemcount" + btCardOrder;
					while (ChildElement.Attribute(strMarking) != null && ChildElement.Attribute(strstrMarkingCount) != null)
					{
						int iKey	= int.Parse(ChildElement.Attribute(strMarking).Value);
						int iValue	= int.Parse(ChildElement.Attribute(strstrMarkingCount).Value);
						// A repeated item index keeps the count from its first pair.
						if (sData.dicReward.ContainsKey(iKey) == false)		sData.dicReward.Add(iKey, iValue);

						++btCardOrder;
						strMarking				= "itemindex" + btCardOrder;
						strstrMarkingCount		= "itemcount" + btCardOrder;
					}

					m_lstDailyEvent.Add(sData);
				}
				break;



			case "event":
				foreach (XElement ChildElement in element.Elements())
				{
					stSpecialEventGroup sData = new stSpecialEventGroup();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "indexgroup":		sData.iGroupIndex		= int.Parse(Attrib.Value);				break;
						case "indexsub":		sData.iElemIndex		= int.Parse(Attrib.Value);				break;
						case "eventtype":		sData.eEvent			= (e_EventSpecial)byte.Parse(Attrib.Value);				break;
						case "subtype":			sData.btSubType			= byte.Parse(Attrib.Value);				break;
						case "condition1":		sData.iCondition1		= int.Parse(Attrib.Value);				break;
						case "condition2":		sData.iCondition2		= int.Parse(Attrib.Value);				break;
						// Parsed with the invariant culture so a value such as 1.5 reads the same
						// whatever the device culture is; the other numbers use the default int
						// and byte parsing.
						case "value":			sData.fValue			= float.Parse(Attrib.Value, CultureInfo.InvariantCulture);			break;
						case "rewardindex1":	sData.iRewardIndex1		= int.Parse(Attrib.Value);				break;
						case "rewardcount1":	sData.iRewardCount1		= int.Parse(Attrib.Value);				break;
						case "rewardindex2":	sData.iRewardIndex2		= int.Parse(Attrib.Value);				break;
						case "rewardcount2":	sData.iRewardCount2		= int.Parse(Attrib.Value);				break;
						case "rewardindex3":	sData.iRewardIndex3		= int.Parse(Attrib.Value);				break;
						case "rewardcount3":	sData.iRewardCount3		= int.Parse(Attrib.Value);				break;
						case "iCodeName":		sData.iCodeName			= int.Parse(Attrib.Value);				break;
						case "iCodeContent":	sData.iCodeContent		= int.Parse(Attrib.Value);				break;
						case "iCodeSub":		sData.iCodeSub			= int.Parse(Attrib.Value);				break;
						}
					}

					// Rows are grouped by indexgroup. Each group's list keeps file order, so its
					// first row is the one the lookup methods treat as the group's header.
					if (m_dicSpecialEvent.ContainsKey(sData.iGroupIndex) == false)
					{
						m_dicSpecialEvent.Add(sData.iGroupIndex, new List <stSpecialEventGroup>());
					}
					m_dicSpecialEvent[sData.iGroupIndex].Add(sData);
				}
				break;



			case "schedule":
				// The server year is read once here, so all schedule keys belong to the year that
				// is current at load time.
				DateTime dtServerDateYear = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
				// Schedule keys in the file carry no year. Multiplying the year by 10000 and
				// adding the file's MMdd value gives a yyyyMMdd key: year Y becomes Y*10000, plus
				// the month-day number.
				int iServerYear = dtServerDateYear.Year * 10000;
				foreach (XElement ChildElement in element.Elements())
				{
					stScheduleEvnet sData = new stScheduleEvnet();
					sData.lstGroup = new List<int>();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "sdatekey":		sData.iDateKeyStart		= int.Parse(Attrib.Value) + iServerYear;			break;
						case "edatekey":		sData.iDateKeyEnd		= int.Parse(Attrib.Value) + iServerYear;			break;
						}
					}

					// When the end comes before the start, one year (10000) is added to the end,
					// which keeps the window ordered so that start is no greater than end.
					if (sData.iDateKeyStart > sData.iDateKeyEnd) {
						sData.iDateKeyEnd += 10000;
					}

					// Reads group ids from attributes event1, event2 and so on, in order, until
					// one is missing.
					byte btCardOrder = 1;
					strMarking				= "event" + btCardOrder;
					while (ChildElement.Attribute(strMarking) != null)
					{
						int iKey	= int.Parse(ChildElement.Attribute(strMarking).Value);
						sData.lstGroup.Add(iKey);

						++btCardOrder;
						// At most ten groups are read per schedule row: after event10 the counter
						// reaches 11 and the loop stops even if event11 exists.
						if (btCardOrder == 11)
						{
							break;
						}
						strMarking				= "event" + btCardOrder;
					}

					m_lstDailySchedule.Add(sData);
				}
				break;



			case "firstbuy":
			case "limited":
			case "donate":
				foreach (XElement ChildElement in element.Elements())
				{
					stFirstBuyEvent sData = new stFirstBuyEvent();
					// lstReward starts empty, so a row with no reward pairs still has a list.
					sData.lstReward = new List<CItem>();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "index":			sData.iIndex		= int.Parse(Attrib.Value);				break;
						case "codename":		sData.iCodeName		= int.Parse(Attrib.Value);				break;
						case "rubycount":		sData.iRubyCount	= int.Parse(Attrib.Value);				break;
						}
					}

					// Up to six reward pairs, itemindex1/itemcount1 through itemindex6/itemcount6,
					// stopping at the first pair with a missing attribute.
					for (int i = 1; i < 7; ++i)
					{
						strMarking			= "itemindex" + i;
						strstrMarkingCount		= "itemcount" + i;
						if (ChildElement.Attribute(strMarking) == null)		break;
						if (ChildElement.Attribute(strstrMarkingCount) == null)		break;

						CItem item	= new CItem();
						item.iItemIndex		= int.Parse(ChildElement.Attribute(strMarking).Value);
						item.SetItemCount(int.Parse(ChildElement.Attribute(strstrMarkingCount).Value));

						sData.lstReward.Add(item);
					}

					// One row parser serves all three sections, and the section name picks the
					// dictionary. Add throws if two rows in one section share an index.
					if (element.Name == "limited")	m_dicLimitBuyEvent.Add(sData.iIndex, sData);
					else if (element.Name == "donate")	m_dicDonateBuyEvent.Add(sData.iIndex, sData);
					else m_dicFirstBuyEvent.Add(sData.iIndex, sData);
				}
				break;



			case "eventList":
				foreach (XElement ChildElement in element.Elements())
				{
					stTotalEvent sData = new stTotalEvent();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "iIndex":				sData.iIndex			= int.Parse(Attrib.Value);			break;
						case "type":				sData.eEventTab			= (CGlobalUI.e_EventTab)byte.Parse(Attrib.Value);			break;
						case "function":	sData.strFunc			= Attrib.Value;						break;
						}
					}

					// Keyed by tab type, so two rows with the same type make Add throw; a row
					// without a type attribute gets the enum's default value.
					m_dicTotalEvent.Add(sData.eEventTab, sData);
				}
				break;



			case "normal":
				foreach (XElement ChildElement in element.Elements())
				{
					stNormalEvent sData = new stNormalEvent();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "day":					sData.btDaily		= byte.Parse(Attrib.Value);			break;
						case "type":				sData.btType		= byte.Parse(Attrib.Value);			break;
						case "itemindex":			sData.iItemIndex	= int.Parse(Attrib.Value);			break;
						case "itemcount":			sData.iItemCount	= int.Parse(Attrib.Value);			break;
						}
					}

					m_lstNormalEvent.Add(sData);
				}
				break;



			case "newbiegrowup":
				foreach (XElement ChildElement in element.Elements())
				{
					stNewbieGrowupEvent sData = new stNewbieGrowupEvent();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "index":				sData.btIndex				= byte.Parse(Attrib.Value);			break;
						case "type":				sData.btType				= byte.Parse(Attrib.Value);			break;
						case "itemindex":			sData.iItemIndex			= int.Parse(Attrib.Value);			break;
						case "itemcount":			sData.iItemCount			= int.Parse(Attrib.Value);			break;
						case "datatype":			sData.btDataType			= byte.Parse(Attrib.Value);			break;
						case "datacount":			sData.btDataCount			= byte.Parse(Attrib.Value);			break;
						}
					}

					m_lstNewbieGrowupEvent.Add(sData);
				}
				break;

			case "comebackgrowup":
				foreach (XElement ChildElement in element.Elements())
				{
					stComebackGrowupEvent sData = new stComebackGrowupEvent();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "index":				sData.btIndex				= byte.Parse(Attrib.Value);			break;
						case "type":				sData.btType				= byte.Parse(Attrib.Value);			break;
						case "itemindex":			sData.iItemIndex			= int.Parse(Attrib.Value);			break;
						case "itemcount":			sData.iItemCount			= int.Parse(Attrib.Value);			break;
						case "datatype":			sData.btDataType			= byte.Parse(Attrib.Value);			break;
						case "datacount":			sData.btDataCount			= byte.Parse(Attrib.Value);			break;
						}
					}

					m_lstCombackGrowupEvent.Add(sData);
				}
				break;



			case "newbie":
				foreach (XElement ChildElement in element.Elements())
				{
					stNewbieEvent sData = new stNewbieEvent();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "index":				sData.btIndex				= byte.Parse(Attrib.Value);			break;
						case "type":				sData.btType				= byte.Parse(Attrib.Value);			break;
						case "itemindex":			sData.iItemIndex			= int.Parse(Attrib.Value);			break;
						case "itemcount":			sData.iItemCount			= int.Parse(Attrib.Value);			break;
						case "datatype":			sData.btDataType			= byte.Parse(Attrib.Value);			break;
						case "datacount":			sData.btDataCount			= byte.Parse(Attrib.Value);			break;
						}
					}

					m_lstNewbieEvent.Add(sData);
				}
				break;



			case "comeback":
				foreach (XElement ChildElement in element.Elements())
				{
					stComebackEvent sData = new stComebackEvent();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "day":					sData.btDaily		= byte.Parse(Attrib.Value);			break;
						case "type":				sData.btType		= byte.Parse(Attrib.Value);			break;
						case "itemindex":			sData.iItemIndex	= int.Parse(Attrib.Value);			break;
						case "itemcount":			sData.iItemCount	= int.Parse(Attrib.Value);			break;
						}
					}

					m_lstComebackEvent.Add(sData);
				}
				break;



			case "r_p_s":
				foreach (XElement ChildElement in element.Elements())
				{
					stRockPaperScissors sData = new stRockPaperScissors();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "index":				sData.btIndex		= byte.Parse(Attrib.Value);			break;
						case "itemindex":			sData.iItemIndex	= int.Parse(Attrib.Value);			break;
						case "itemcount":			sData.iItemCount	= int.Parse(Attrib.Value);			break;
						}
					}

					m_lstRockPaperScissors.Add(sData);
				}
				break;



			case "roulette":
				foreach (XElement ChildElement in element.Elements())
				{
					stRoulette sData = new stRoulette();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "index":				sData.btIndex		= byte.Parse(Attrib.Value);			break;
						case "itemindex":			sData.iItemIndex	= int.Parse(Attrib.Value);			break;
						case "itemcount":			sData.iItemCount	= int.Parse(Attrib.Value);			break;
						}
					}

					m_lstRoulette.Add(sData);
				}
				break;



			case "selectbox":
				foreach (XElement ChildElement in element.Elements())
				{
					stSelectBox sData = new stSelectBox();
					foreach (XAttribute Attrib in ChildElement.Attributes())
					{
						if (string.IsNullOrEmpty(Attrib.Value) == true)						continue;

						switch (Attrib.Name.ToString())
						{
						case "index":				sData.btIndex		= byte.Parse(Attrib.Value);			break;
						case "itemindex":			sData.iItemIndex	= int.Parse(Attrib.Value);			break;
						case "itemcount":			sData.iItemCount	= int.Parse(Attrib.Value);			break;
						}
					}

					m_lstSelectBox.Add(sData);
				}
				break;
			}
		}

		// Clears the parsed document once its data has been copied into the collections.
		Xmldoc.RemoveAll();
		Xmldoc = null;
	}



	// Update
	public override void Update()
	{}



	// Check daily login group
	private bool CheckGroupMaxOver (byte btGroup)
	{
		// True when the group is above the highest group in the login table.
		return btGroup > m_btDailyGroupMax;
	}



	// Check daliy login
	private bool CheckDailyLogin (byte btGroup)
	{
		// True when at least one login row belongs to the group. A number within range can still
		// be absent, for example group 2 when only groups 1 and 3 have rows.
		bool bCheck = false;
		for (int i = 0; i < m_lstDailyLogin.Count; ++i)
		{
			if (m_lstDailyLogin[i].btGroup == btGroup)
			{
				bCheck	= true;
				break;
			}
		}

		return bCheck;
	}



	// Daily login setting
	public bool DailyLoginSetting ()
	{
		// Advances the user's login-reward day and group for today's server date and returns
		// whether today is a new day compared with the user's stored date key. Only btLoginReward
		// and btLoginGroup change here; the stored date key is left as it is.
		DateTime dtServerDate = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		int iDateKey = int.Parse(dtServerDate.ToString("yyyyMMdd"));


		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Both values are yyyyMMdd integers, so a later day always compares greater.
		bool bDailyNext = (pUser.iDateKey < iDateKey);

		// Group 0 means no group yet, so counting starts at group 1.
		if (pUser.btLoginGroup == 0)	++pUser.btLoginGroup;

		if (bDailyNext)		++pUser.btLoginReward;
		// After ten reward days the counter restarts in the next group, at 1 on a new day so today
		// counts as day one, otherwise at 0. Trace: group 2, reward 10, new day gives reward 11,
		// which resets to reward 1 in group 3.
		if (pUser.btLoginReward > 10)
		{
			byte btReward = 0;
			if (bDailyNext)		btReward = 1;

			pUser.btLoginReward		= btReward;
			++pUser.btLoginGroup;
		}

		// A group past the table's maximum, or one missing from the table, wraps to 1. With groups
		// 1 to 3, moving from group 3 to 4 lands back on 1.
		if (CheckGroupMaxOver(pUser.btLoginGroup) || CheckDailyLogin(pUser.btLoginGroup) == false)		pUser.btLoginGroup	= 1;

		return bDailyNext;
	}



	// Get daliy login
	public stDailyLogin GetDailyLogin (byte btGroup, byte btDaily)
	{
		// Returns the first row that matches both group and day, or the shared default.
		for (int i = 0; i < m_lstDailyLogin.Count; ++i)
		{
			if (m_lstDailyLogin[i].btGroup == btGroup)
			{
				if (m_lstDailyLogin[i].btDaily == btDaily)
				{
					return m_lstDailyLogin[i];
				}
			}
		}
		return sDailyLoginTemp;
	}



	// Get daily event
	public List<stDailyEvent> GetDailyEvent(DateTime dtServerDate)
	{
		List<stDailyEvent> lstEvent = new List<stDailyEvent>();

		// Today's yyyyMMdd key and the current hour, 0 to 23.
		int iDateKey = int.Parse(dtServerDate.ToString("yyyyMMdd"));
		byte btTime = byte.Parse(dtServerDate.ToString("HH"));
		for (int i = 0; i < m_lstDailyEvent.Count; ++i)
		{
			// A row date key of 0 applies to every day; any other value must equal today's key.
			if ((m_lstDailyEvent[i].iDateKey == 0) || (m_lstDailyEvent[i].iDateKey == iDateKey))
			{
				// The hour window includes the start hour and excludes the end hour: start 12 and
				// end 14 match hours 12 and 13 only. A window whose start is at or after its end
				// never matches.
				if ((m_lstDailyEvent[i].btStartTime <= btTime) && (m_lstDailyEvent[i].btEndTime > btTime))
				{
					lstEvent.Add(m_lstDailyEvent[i]);
				}
			}
		}

		return lstEvent;
	}



	// Get Event Shudele
	public stScheduleEvnet GetEventSchedule (int iGroupKey)
	{
		DateTime dtServerDate	= CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		int iDateKey			= int.Parse(dtServerDate.ToString("yyyyMMdd"));


		// A fresh default is returned when no schedule active today lists the group.
		stScheduleEvnet sData = new stScheduleEvnet();
		for (int i = 0; i < m_lstDailySchedule.Count; ++i)
		{
			// A schedule is active when today's key lies between its start and end keys, both
			// inclusive.
			if (m_lstDailySchedule[i].iDateKeyStart > iDateKey)				continue;
			if (m_lstDailySchedule[i].iDateKeyEnd < iDateKey)				continue;

			for (int j = 0; j < m_lstDailySchedule[i].lstGroup.Count; ++j)
			{
				if (m_lstDailySchedule[i].lstGroup[j] == iGroupKey)
				{
					sData	= m_lstDailySchedule[i];
					// This break leaves only the inner group loop and the outer loop goes on, so
					// when several active schedules list the group, the last one in the list is
					// returned.
					break;
				}
			}
		}

		return sData;
	}



	// Get EventEndDate
	public int GetEventEndDate (int iGroupKey)
	{
		DateTime dtServerDate	= CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		int iDateKey			= int.Parse(dtServerDate.ToString("yyyyMMdd"));

		// Returns the end key of the first active schedule that lists the group, or 0 when none
		// does.
		int iEndDate	= 0;
		for (int i = 0; i < m_lstDailySchedule.Count; ++i)
		{
			if (m_lstDailySchedule[i].iDateKeyStart > iDateKey)				continue;
			if (m_lstDailySchedule[i].iDateKeyEnd < iDateKey)				continue;

			for (int j = 0; j < m_lstDailySchedule[i].lstGroup.Count; ++j)
			{
				if (m_lstDailySchedule[i].lstGroup[j] == iGroupKey)
				{
					return m_lstDailySchedule[i].iDateKeyEnd;
				}
			}
		}

		return iEndDate;
	}



	// Get Event List
	public Dictionary<int, List <stSpecialEventGroup>> GetListEventGroup ()
	{
		DateTime dtServerDate	= CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		int iDateKey			= int.Parse(dtServerDate.ToString("yyyyMMdd"));

		// Collects the special-event groups of every schedule active today, keyed by group id.
		// Groups absent from the special-event table are skipped, and a group listed by several
		// active schedules is added once.
		Dictionary<int, List <stSpecialEventGroup>> m_dicEventTemp = new Dictionary<int, List<stSpecialEventGroup>>();
		for (int i = 0; i < m_lstDailySchedule.Count; ++i)
		{
			if (m_lstDailySchedule[i].iDateKeyStart > iDateKey)				continue;
			if (m_lstDailySchedule[i].iDateKeyEnd < iDateKey)				continue;

			for (int j = 0; j < m_lstDailySchedule[i].lstGroup.Count; ++j)
			{
				if (dicSpecialEvent.ContainsKey(m_lstDailySchedule[i].lstGroup[j]) == false)			continue;
				if (m_dicEventTemp.ContainsKey(m_lstDailySchedule[i].lstGroup[j]))						continue;

				// The value stored is the same list object held in dicSpecialEvent, so changing it
				// through the result changes the loaded table.
				m_dicEventTemp.Add(m_lstDailySchedule[i].lstGroup[j], dicSpecialEvent[m_lstDailySchedule[i].lstGroup[j]]);
			}
		}

		return m_dicEventTemp;
	}



	// Check Special Event
	public bool CheckSpecialEvent (e_EventSpecial eEventType)
	{
		Dictionary<int, List <stSpecialEventGroup>> m_dicEventTemp = GetListEventGroup();
		// True when any group active today has the given event type on its first row.
		bool bCheck = false;
		foreach (int iGroup in m_dicEventTemp.Keys)
		{
			if (m_dicEventTemp[iGroup].Count == 0)			continue;
			if (m_dicEventTemp[iGroup][0].eEvent != eEventType)		continue;

			bCheck = true;
			break;
		}

		return bCheck;
	}

	// Get Special Event Index
	public int GetSpecialEventIndex (e_EventSpecial eEventType, byte btSubType = 0)
	{
		Dictionary<int, List <stSpecialEventGroup>> m_dicEventTemp = GetListEventGroup();
		// Returns the id of a matching active group, or 0 when none matches. With several matches,
		// the one the dictionary enumerates first wins.
		int iCheck = 0;
		foreach (int iGroup in m_dicEventTemp.Keys)
		{
			if (m_dicEventTemp[iGroup].Count == 0)			continue;
			if (m_dicEventTemp[iGroup][0].eEvent != eEventType)		continue;
			// A group whose first row has subtype 0 matches any requested subtype; a nonzero
			// subtype must equal the request. A group with subtype 2 is skipped for a request of 0
			// or 3, while a subtype-0 group matches both.
			if ((m_dicEventTemp[iGroup][0].btSubType > 0) && (m_dicEventTemp[iGroup][0].btSubType != btSubType)) continue;

			iCheck = iGroup;
			break;
		}

		return iCheck;
	}

	// Get Special Event List
	public List<int> GetSpecialEventList (e_EventSpecial eEventType, byte btSubType = 0)
	{
		Dictionary<int, List <stSpecialEventGroup>> m_dicEventTemp = GetListEventGroup();
		// Applies the same filter as GetSpecialEventIndex, but collects every matching active
		// group id instead of the first.
		List<int> lstGroup = new List<int>();
		foreach (int iGroup in m_dicEventTemp.Keys)
		{
			if (m_dicEventTemp[iGroup].Count == 0)			continue;
			if (m_dicEventTemp[iGroup][0].eEvent != eEventType)		continue;
			if ((m_dicEventTemp[iGroup][0].btSubType > 0) && (m_dicEventTemp[iGroup][0].btSubType != btSubType)) continue;

			lstGroup.Add(iGroup);
		}

		return lstGroup;
	}

	// Check Special Map Event
	public bool CheckSpecialEventMap (e_EventSpecial eEventType, int iIndex)
	{
		Dictionary<int, List <stSpecialEventGroup>> m_dicEventTemp = GetListEventGroup();
		CMapControl pControl		= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_START_INIT) as CMapControl;
		stMapInfo dtSpecialData		= pControl.GetMapInfo(iIndex);
		// The map's type from the map table is compared as a byte against each row's subtype.
		byte btSpecialType			= (byte)dtSpecialData.eType;

		bool bCheck = false;
		foreach (int iGroup in m_dicEventTemp.Keys)
		{
			if (m_dicEventTemp[iGroup].Count == 0)			continue;
			if (m_dicEventTemp[iGroup][0].eEvent != eEventType)		continue;


			// Unlike the other lookups, every row of the group is checked, not just the first. A
			// row matches when its condition1 equals the map index or is 0 (any map), and its
			// subtype is 0 (any type) or equals the map's type; a row with condition1 0 and
			// subtype 0 matches every map.
			for (int i = 0; i < m_dicEventTemp[iGroup].Count; ++i)
			{
				if (((m_dicEventTemp[iGroup][i].iCondition1 == iIndex) || (m_dicEventTemp[iGroup][i].iCondition1 == 0)) && 
					(m_dicEventTemp[iGroup][i].btSubType == 0 || (m_dicEventTemp[iGroup][i].btSubType == btSpecialType)))
				{
					bCheck = true;
					// Only the row loop is left; bCheck stays true while the remaining groups are
					// still visited.
					break;
				}
			}
		}

		return bCheck;
	}

	// Get Special Event Value
	public float GetSpecialEventValue (e_EventSpecial eEventType, byte btSubType = 0)
	{
		Dictionary<int, List <stSpecialEventGroup>> m_dicEventTemp = GetListEventGroup();
		float fValue = 0f;
		foreach (int iGroup in m_dicEventTemp.Keys)
		{
			if (m_dicEventTemp[iGroup].Count == 0)			continue;
			if (m_dicEventTemp[iGroup][0].eEvent != eEventType)		continue;
			if ((m_dicEventTemp[iGroup][0].btSubType > 0) && (m_dicEventTemp[iGroup][0].btSubType != btSubType)) continue;

			// The value comes from the first row of the first matching group; 0 is returned when
			// no active group matches.
			fValue	= m_dicEventTemp[iGroup][0].fValue;
			break;
		}

		return fValue;
	}



	public bool CheckSpecialEventLive (int iKey)
	{
		Dictionary<int, List <stSpecialEventGroup>> m_dicEventTemp = GetListEventGroup();
		// True only when the key is a group active today with at least one row.
		if (m_dicEventTemp.ContainsKey(iKey))
		{
			if (m_dicEventTemp[iKey].Count == 0)					return false;
			return true;
		}

		return false;
	}



	// First Event SLot Save
	public void SaveSpecialEvent (int iKey)
	{
		DateTime dtServerDate	= CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		int iDateKey			= int.Parse(dtServerDate.ToString("yyyyMMdd"));
		// Records the group under the end key of each active schedule that lists it, in the user's
		// shop save data, so CheckSavedSpecialEvent can later tell that it was saved for that
		// window.
		cShopSaveInfo pSave		= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;

		// Nothing is recorded unless the user's save data already has an entry for this group.
		if (pSave.dicSpecialEvent.ContainsKey(iKey) == false) return;
		for (int i = 0; i < m_lstDailySchedule.Count; ++i)
		{
			if (m_lstDailySchedule[i].iDateKeyStart > iDateKey)				continue;
			if (m_lstDailySchedule[i].iDateKeyEnd < iDateKey)				continue;

			for (int j = 0; j < m_lstDailySchedule[i].lstGroup.Count; ++j)
			{
				if (dicSpecialEvent.ContainsKey(m_lstDailySchedule[i].lstGroup[j]) == false)			continue;
				if (dicSpecialEvent[m_lstDailySchedule[i].lstGroup[j]].Count == 0)						continue;
				if (m_lstDailySchedule[i].lstGroup[j] != iKey)											continue;
				// A group already recorded under this end key is not added again, so repeated
				// calls do not create duplicates.
				if (CheckSavedSpecialEvent(iKey, m_lstDailySchedule[i].iDateKeyEnd))					continue;

				// Creates the list for this end key the first time it is used.
				if (pSave.dicSpecialDate.ContainsKey(m_lstDailySchedule[i].iDateKeyEnd) == false)		pSave.dicSpecialDate.Add(m_lstDailySchedule[i].iDateKeyEnd, new List<int>());
				pSave.dicSpecialDate[m_lstDailySchedule[i].iDateKeyEnd].Add(iKey);
			}
		}
	}



	// Check Saved Special Event
	public bool CheckSavedSpecialEvent (int iKey, int iEndDate)
	{
		cShopSaveInfo pSave		= CSingleton<CClient>.Instance.pUser.pUserInfo.pShopSaveInfo;
		// True when the group id is listed under the given end key in the user's shop save data;
		// false when that key has no list.
		if (pSave.dicSpecialDate.ContainsKey(iEndDate) == false) return false;

		bool bCheck = false;
		for (int i = 0; i < pSave.dicSpecialDate[iEndDate].Count; ++i)
		{
			if (pSave.dicSpecialDate[iEndDate][i] != iKey)						continue;

			bCheck = true;
			break;
		}

		return bCheck;
	}



	// Event Shop Day Open
	public List<int> GetDayOpenEvent ()
	{
		// Group ids of schedules whose start key equals today, in schedule order; a group listed
		// by two such schedules appears twice.
		List<int> lstGroup = new List<int>();

		DateTime dtServerDate	= CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		int iDateKey			= int.Parse(dtServerDate.ToString("yyyyMMdd"));

		for (int i = 0; i < m_lstDailySchedule.Count; ++i)
		{
			if (m_lstDailySchedule[i].iDateKeyStart != iDateKey)				continue;

			for (int j = 0; j < m_lstDailySchedule[i].lstGroup.Count; ++j)
			{
				lstGroup.Add(m_lstDailySchedule[i].lstGroup[j]);
			}
		}
		return lstGroup;
	}



	// Limit Index
	public int GetLimitedKey ()
	{
		// Returns the yyyyMMdd key of the first day of the current seven-day block, counted from a
		// fixed reference date.
		DateTime dtServerDate	= CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		DateTime dtChangeDate	= new DateTime(2016, 6, 27);
		TimeSpan difDate		= dtServerDate-dtChangeDate;

		// difDate.Days/7 is integer division, so the week count is already truncated before
		// FloorToInt. 20 days after the reference gives 2 weeks, 14 days, and the key of the
		// reference plus 14 days. Times before the reference truncate toward zero.
		int iWeek	= Mathf.FloorToInt((float)(difDate.Days/7)) * 7;
		DateTime dtWeekCal	= dtChangeDate.AddDays(iWeek);

		int iKey = int.Parse(dtWeekCal.ToString("yyyyMMdd"));
		return iKey;
	}



	// Limit Event
	public stFirstBuyEvent GetLimitedEvent ()
	{
		DateTime dtServerDate	= CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		DateTime dtChangeDate	= new DateTime(2016, 6, 27);
		TimeSpan difDate		= dtServerDate-dtChangeDate;

		// Rotates through 19 weekly entries: the whole-week count modulo 19, plus 1, is added to
		// 700, giving keys 701 to 719. Twenty days after the reference is week 2 and key 703, and
		// week 19 wraps to 701.
		int iWeek	= Mathf.FloorToInt((float)(difDate.Days/7)) % 19;
		int iKey	= 700 + (iWeek+1);

		if (m_dicLimitBuyEvent.ContainsKey(iKey))
		{
			return m_dicLimitBuyEvent[iKey];
		}

		// A new default is returned when the limited table lacks the key.
		return new stFirstBuyEvent();
	}



	// Donate Event
	public stFirstBuyEvent GetDonateEvent (int iKey)
	{
		// Returns the donate package for the key, or a new default when it is absent.
		if (m_dicDonateBuyEvent.ContainsKey(iKey))
		{
			return m_dicDonateBuyEvent[iKey];
		}

		return new stFirstBuyEvent();
	}



	// Get EventTab Mark
	public List<CGlobalUI.e_EventTab> GetEventNewMark (Dictionary<CGlobalUI.e_EventTab, stTotalEvent> dicTotalEventList)
	{
		// Clears the shared result list first; a null argument returns it empty.
		m_lstEventTabNewMark.Clear();
		if (dicTotalEventList == null)	return m_lstEventTabNewMark;

		CUserInfo pUser		= CSingleton<CClient>.Instance.pUser.pUserInfo;
		cShopSaveInfo pSave	= pUser.pShopSaveInfo;
		// Adds a tab to the result when it should show a new mark. Holiday and buy never get one,
		// accident always does, and tabs without a case are skipped.
		foreach( CGlobalUI.e_EventTab eTab in dicTotalEventList.Keys)
		{
			stTotalEvent pTotal	= dicTotalEventList[eTab];
			// The switch reads eEventTab from the value, not from the dictionary key.
			switch (pTotal.eEventTab)
			{
			case CGlobalUI.e_EventTab.holiday:
				break;



			case CGlobalUI.e_EventTab.accident:
				m_lstEventTabNewMark.Add(pTotal.eEventTab);
				break;



			case CGlobalUI.e_EventTab.comebackgrowup:
				List <cShopTab> lstComebackGrowupTemp = null;
				// Shop-tab list 5 in the user's save data: any non-null entry with iItemIndex 1
				// marks the tab. The newbiegrowup, comeback, newbie and normal cases below follow
				// the same rule with lists 6, 2, 3 and 4.
				if (pSave.dicShopTab.ContainsKey(5))		lstComebackGrowupTemp = pSave.dicShopTab[5];
				if (lstComebackGrowupTemp != null)
				{
					cShopTab pShopTabTemp = null;
					for (int i = 0; i < lstComebackGrowupTemp.Count; ++i)
					{
						pShopTabTemp		= lstComebackGrowupTemp[i];
						if (pShopTabTemp == null)						continue;

						if (pShopTabTemp.iItemIndex == 1)
						{
							m_lstEventTabNewMark.Add(pTotal.eEventTab);
							break;
						}
					}
				}
				break;



			case CGlobalUI.e_EventTab.newbiegrowup:
				List <cShopTab> lstNewbieGrowupTemp = null;
				if (pSave.dicShopTab.ContainsKey(6))		lstNewbieGrowupTemp = pSave.dicShopTab[6];
				if (lstNewbieGrowupTemp != null)
				{
					cShopTab pShopTabTemp = null;
					for (int i = 0; i < lstNewbieGrowupTemp.Count; ++i)
					{
						pShopTabTemp		= lstNewbieGrowupTemp[i];
						if (pShopTabTemp == null)						continue;

						if (pShopTabTemp.iItemIndex == 1)
						{
							m_lstEventTabNewMark.Add(pTotal.eEventTab);
							break;
						}
					}
				}
				break;



			case CGlobalUI.e_EventTab.comeback:
				List <cShopTab> lstComebackTemp = null;
				if (pSave.dicShopTab.ContainsKey(2))		lstComebackTemp = pSave.dicShopTab[2];
				if (lstComebackTemp != null)
				{
					cShopTab pShopTabTemp = null;
					for (int i = 0; i < lstComebackTemp.Count; ++i)
					{
						pShopTabTemp		= lstComebackTemp[i];
						if (pShopTabTemp == null)						continue;

						if (pShopTabTemp.iItemIndex == 1)
						{
							m_lstEventTabNewMark.Add(pTotal.eEventTab);
							break;
						}
					}
				}
				break;



			case CGlobalUI.e_EventTab.newbie:
				List <cShopTab> lstNewbieTemp = null;
				if (pSave.dicShopTab.ContainsKey(3))		lstNewbieTemp = pSave.dicShopTab[3];
				if (lstNewbieTemp != null)
				{
					cShopTab pShopTabTemp = null;
					for (int i = 0; i < lstNewbieTemp.Count; ++i)
					{
						pShopTabTemp		= lstNewbieTemp[i];
						if (pShopTabTemp == null)						continue;

						if (pShopTabTemp.iItemIndex == 1)
						{
							m_lstEventTabNewMark.Add(pTotal.eEventTab);
							break;
						}
					}
				}
				break;



			case CGlobalUI.e_EventTab.xiaopiece:
				List <cShopTab> lstXiaopieceTemp = null;
				if (pSave.dicShopTab.ContainsKey(7))		lstXiaopieceTemp = pSave.dicShopTab[7];
				if (lstXiaopieceTemp != null)
				{
					cShopTab pShopTabTemp = null;
					for (int i = 0; i < lstXiaopieceTemp.Count; ++i)
					{
						pShopTabTemp		= lstXiaopieceTemp[i];
						if (pShopTabTemp == null)						continue;

						// Besides iItemIndex 1, an entry also marks the tab when its iItemCount is
						// below the user's count of item 450006. The dubhepiece case applies the
						// same rule to list 8 with item 450014.
						if (pShopTabTemp.iItemIndex == 1 || pShopTabTemp.iItemCount < pUser.GetItemCount(450006))
						{
							m_lstEventTabNewMark.Add(pTotal.eEventTab);
							break;
						}
					}
				}
				break;



			case CGlobalUI.e_EventTab.dubhepiece:
				List <cShopTab> lstDubhepieceTemp = null;
				if (pSave.dicShopTab.ContainsKey(8))		lstDubhepieceTemp = pSave.dicShopTab[8];
				if (lstDubhepieceTemp != null)
				{
					cShopTab pShopTabTemp = null;
					for (int i = 0; i < lstDubhepieceTemp.Count; ++i)
					{
						pShopTabTemp		= lstDubhepieceTemp[i];
						if (pShopTabTemp == null)						continue;

						if (pShopTabTemp.iItemIndex == 1 || pShopTabTemp.iItemCount < pUser.GetItemCount(450014))
						{
							m_lstEventTabNewMark.Add(pTotal.eEventTab);
							break;
						}
					}
				}
				break;



			case CGlobalUI.e_EventTab.normal:
				List <cShopTab> lstNormalTemp = null;
				if (pSave.dicShopTab.ContainsKey(4))		lstNormalTemp = pSave.dicShopTab[4];
				if (lstNormalTemp != null)
				{
					cShopTab pShopTabTemp = null;
					for (int i = 0; i < lstNormalTemp.Count; ++i)
					{
						pShopTabTemp		= lstNormalTemp[i];
						if (pShopTabTemp == null)						continue;

						if (pShopTabTemp.iItemIndex == 1)
						{
							m_lstEventTabNewMark.Add(pTotal.eEventTab);
							break;
						}
					}
				}
				break;



			case CGlobalUI.e_EventTab.buy:
				break;

			case CGlobalUI.e_EventTab.goldenweek:
				// Looks up the running event of this type, and with no such event the tab gets no
				// mark. Its shop-tab list is found under the event's iItemIndex rather than a
				// fixed key; the worldcup, skin, loginseven, quest and dice cases do the same.
				CItemControl pItemControlTemp1		= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
				cEvent pEventTemp1					= pItemControlTemp1.GetCurrentEvent(cEvent.e_Type.week);

				if (pEventTemp1 != null)
				{
					List <cShopTab> pWeekShopTabTemp = null;
					if (pSave.dicShopTab.ContainsKey(pEventTemp1.iItemIndex))		pWeekShopTabTemp = pSave.dicShopTab[pEventTemp1.iItemIndex];
					if (pWeekShopTabTemp != null)
					{
						cShopTab pShopTabTemp = null;
						for (int i = 0; i < pWeekShopTabTemp.Count; ++i)
						{
							pShopTabTemp		= pWeekShopTabTemp[i];
							if (pShopTabTemp == null)						continue;

							if (pShopTabTemp.iItemIndex == 1)
							{
								m_lstEventTabNewMark.Add(pTotal.eEventTab);
								break;
							}
						}
					}
				}
				break;

			case CGlobalUI.e_EventTab.worldcup:
				CItemControl pItemControlTemp2		= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
				cEvent pEventTemp2					= pItemControlTemp2.GetCurrentEvent(cEvent.e_Type.worldcup);

				if (pEventTemp2 != null)
				{
					List <cShopTab> pWeekShopTabTemp = null;
					if (pSave.dicShopTab.ContainsKey(pEventTemp2.iItemIndex))		pWeekShopTabTemp = pSave.dicShopTab[pEventTemp2.iItemIndex];
					if (pWeekShopTabTemp != null)
					{
						DateTime dtNowServerTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
						cShopTab pShopTabTemp = null;
						for (int i = 0; i < pWeekShopTabTemp.Count; ++i)
						{
							pShopTabTemp		= pWeekShopTabTemp[i];
							if (pShopTabTemp == null)						continue;

							// Each shop tab is matched to the event's entry for the same slot, and
							// tabs without an entry are skipped.
							cEvent.cWorldCupItem pWorldItemTemp = pEventTemp2.GetWorldCupItem(pShopTabTemp.btSlot);
							if (pWorldItemTemp == null)	continue;

							if (pWorldItemTemp.btProgress == 1)
							{
								DateTime dtDelayTime = CSingletonMono<CWebManager>.newInstance.GetRealServerTime();
								// Progress 1: the mark shows while the entry's date is not yet
								// past by real server time and the tab's iPrice is 0.
								if (((pWorldItemTemp.dtDate - dtDelayTime).TotalSeconds >= 0) && pShopTabTemp.iPrice == 0)
								{
									m_lstEventTabNewMark.Add(pTotal.eEventTab);
									break;
								}
							}
							else if (pWorldItemTemp.btProgress == 2 && pShopTabTemp.iPrice == 1)
							{
								// Progress 2 with tab iPrice 1: the tab's iItemIndex and
								// iItemCount are compared with the two scores. bCheckSame needs
								// both to be equal; bCheckRight needs the same outcome, so scores
								// 2 and 1 match a tab of 3 and 0 because in both the first number
								// is higher.
								bool bCheckSame	= ((pWorldItemTemp.btScore1 == pShopTabTemp.iItemIndex) && (pWorldItemTemp.btScore2 == pShopTabTemp.iItemCount));
								bool bCheckRight	= (((pWorldItemTemp.btScore1 > pWorldItemTemp.btScore2) && (pShopTabTemp.iItemIndex > pShopTabTemp.iItemCount))
									||((pWorldItemTemp.btScore1 == pWorldItemTemp.btScore2) && (pShopTabTemp.iItemIndex == pShopTabTemp.iItemCount))
									||((pWorldItemTemp.btScore1 < pWorldItemTemp.btScore2) && (pShopTabTemp.iItemIndex < pShopTabTemp.iItemCount)));

								if (bCheckSame || bCheckRight)
								{
									m_lstEventTabNewMark.Add(pTotal.eEventTab);
									break;
								}
							}
						}
					}
				}
				break;

			case CGlobalUI.e_EventTab.skin:
				CItemControl pItemControlTemp3		= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
				cEvent pEventTemp3					= pItemControlTemp3.GetCurrentEvent(cEvent.e_Type.skin);

				if (pEventTemp3 != null)
				{
					List <cShopTab> pWeekShopTabTemp = null;
					if (pSave.dicShopTab.ContainsKey(pEventTemp3.iItemIndex))		pWeekShopTabTemp = pSave.dicShopTab[pEventTemp3.iItemIndex];
					if (pWeekShopTabTemp != null)
					{
						cShopTab pShopTabTemp = null;
						for (int i = 0; i < pWeekShopTabTemp.Count; ++i)
						{
							pShopTabTemp		= pWeekShopTabTemp[i];
							if (pShopTabTemp == null)						continue;
							if (pShopTabTemp.iItemIndex == 1)
							{
								m_lstEventTabNewMark.Add(pTotal.eEventTab);
								break;
							}
						}
					}
				}
				break;
			case CGlobalUI.e_EventTab.loginseven:
				CItemControl pItemControlTemp5		= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
				cEvent pEventTemp5					= pItemControlTemp5.GetCurrentEvent(cEvent.e_Type.loginseven);

				if (pEventTemp5 != null)
				{
					List <cShopTab> pWeekShopTabTemp = null;
					if (pSave.dicShopTab.ContainsKey(pEventTemp5.iItemIndex))		pWeekShopTabTemp = pSave.dicShopTab[pEventTemp5.iItemIndex];
					if (pWeekShopTabTemp != null)
					{
						cShopTab pShopTabTemp = null;
						for (int i = 0; i < pWeekShopTabTemp.Count; ++i)
						{
							pShopTabTemp		= pWeekShopTabTemp[i];
							if (pShopTabTemp == null)						continue;
							if (pShopTabTemp.iItemIndex == 1)
							{
								m_lstEventTabNewMark.Add(pTotal.eEventTab);
								break;
							}
						}
					}
				}
				break;
			case CGlobalUI.e_EventTab.quest:
				CItemControl pItemControlTemp4		= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
				cEvent pEventTemp4					= pItemControlTemp4.GetCurrentEvent(cEvent.e_Type.quest);

				if (pEventTemp4 != null)
				{
					List <cShopTab> pWeekShopTabTemp = null;
					if (pSave.dicShopTab.ContainsKey(pEventTemp4.iItemIndex))		pWeekShopTabTemp = pSave.dicShopTab[pEventTemp4.iItemIndex];
					if (pWeekShopTabTemp != null)
					{
						cShopTab pShopTabTemp = null;
						for (int i = 0; i < pWeekShopTabTemp.Count; ++i)
						{
							pShopTabTemp		= pWeekShopTabTemp[i];
							if (pShopTabTemp == null)						continue;
							if (pShopTabTemp.iItemIndex == 1)
							{
								m_lstEventTabNewMark.Add(pTotal.eEventTab);
								break;
							}
						}
					}
				}
				break;

			case CGlobalUI.e_EventTab.dice:
				CItemControl pItemControlTemp6		= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
				cEvent pEventTemp6					= pItemControlTemp6.GetCurrentEvent(cEvent.e_Type.dice);

				if (pEventTemp6 != null)
				{
					// Entries in slots other than 0 add their iItemIndex to a total, and the
					// slot-0 entry's iItemCount is subtracted; a positive remainder marks the tab.
					// Slots 1 to 3 holding 1, 1 and 2, with slot 0 holding 3, leave 1, so the mark
					// is set.
					int iAllCount	= 0;
					int iPickCount	= 0;
					int iCheckCount	= 0;

					List <cShopTab> pWeekShopTabTemp = null;
					if (pUser.pShopSaveInfo.dicShopTab.ContainsKey(pEventTemp6.iItemIndex))		pWeekShopTabTemp = pUser.pShopSaveInfo.dicShopTab[pEventTemp6.iItemIndex];
					cShopTab pShopTabTemp = null;
					if (pWeekShopTabTemp != null)
					{
						for (int i = 0; i < pWeekShopTabTemp.Count; ++i)
						{
							pShopTabTemp = pWeekShopTabTemp[i];
							if (pShopTabTemp == null)					continue;
							if (pShopTabTemp.btSlot == 0)
							{
								iPickCount = pShopTabTemp.iItemCount;
								continue;
							}

							iAllCount += pShopTabTemp.iItemIndex;
						}
					}

					iCheckCount = iAllCount - iPickCount;
					if (iCheckCount > 0)
					{
						m_lstEventTabNewMark.Add(pTotal.eEventTab);
						// This break leaves the switch, as the one after it does.
						break;
					}
				}
				break;

			case CGlobalUI.e_EventTab.valentine:
				CItemControl pItemControlTemp7		= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
				cEvent pEventTemp7					= pItemControlTemp7.GetCurrentEvent(cEvent.e_Type.valentine);

				if (pEventTemp7 != null)
				{
					// Marks the tab when the user holds at least as many of the event's item as
					// the price of event item 1.
					if (pEventTemp7.GetEventItem(1).iPrice <= pUser.GetItemCount(pEventTemp7.iItemIndex))
					{
						m_lstEventTabNewMark.Add(pTotal.eEventTab);
						break;
					}
				}
				break;
			}
		}

		return m_lstEventTabNewMark;
	}



	// Get Total Event List
	public Dictionary<CGlobalUI.e_EventTab, stTotalEvent> GetTotalEventList ()
	{
		// Rebuilds the shared tab dictionary from scratch for the current server day and returns
		// it.
		m_dicTotalEventList.Clear();

		CUserInfo pUser		= CSingleton<CClient>.Instance.pUser.pUserInfo;
		cShopSaveInfo pSave	= pUser.pShopSaveInfo;
		List <cShopTab> lstShopTabTemp = null;
		cShopTab pShopTabTemp = null;

		DateTime dtNowServerTime = CSingletonMono<CWebManager>.newInstance.GetServerTime2();
		int iDateKey = int.Parse(dtNowServerTime.ToString("yyyyMMdd"));

		CItemControl pItemControlTemp	= CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_ITEM_CONTROL) as CItemControl;
		// Each current event adds its tab, and types without a case add nothing. Dictionary.Add
		// throws on a repeated key, so each event type may appear only once in this list.
		List<cEvent> lstEventTemp		= pItemControlTemp.GetEvent();
		for (int i = 0; i < lstEventTemp.Count; ++i)
		{
			cEvent pEventTemp = lstEventTemp[i];
			if (pEventTemp != null)
			{
				switch (pEventTemp.eType)
				{
				case cEvent.e_Type.item:
					m_dicTotalEventList.Add(CGlobalUI.e_EventTab.holiday, GetTotalEvent(CGlobalUI.e_EventTab.holiday));
					break;

				case cEvent.e_Type.week:
					m_dicTotalEventList.Add(CGlobalUI.e_EventTab.goldenweek, GetTotalEvent(CGlobalUI.e_EventTab.goldenweek));
					break;

				case cEvent.e_Type.worldcup:
					m_dicTotalEventList.Add(CGlobalUI.e_EventTab.worldcup, GetTotalEvent(CGlobalUI.e_EventTab.worldcup));
					break;

				case cEvent.e_Type.skin:
					m_dicTotalEventList.Add(CGlobalUI.e_EventTab.skin, GetTotalEvent(CGlobalUI.e_EventTab.skin));
					break;

				case cEvent.e_Type.quest:
					m_dicTotalEventList.Add(CGlobalUI.e_EventTab.quest, GetTotalEvent(CGlobalUI.e_EventTab.quest));
					break;

				case cEvent.e_Type.dice:
					m_dicTotalEventList.Add(CGlobalUI.e_EventTab.dice, GetTotalEvent(CGlobalUI.e_EventTab.dice));
					break;

				case cEvent.e_Type.valentine:
					m_dicTotalEventList.Add(CGlobalUI.e_EventTab.valentine, GetTotalEvent(CGlobalUI.e_EventTab.valentine));
					break;

				case cEvent.e_Type.halloween:
					m_dicTotalEventList.Add(CGlobalUI.e_EventTab.halloween, GetTotalEvent(CGlobalUI.e_EventTab.halloween));
					break;

				case cEvent.e_Type.loginseven:
					m_dicTotalEventList.Add(CGlobalUI.e_EventTab.loginseven, GetTotalEvent(CGlobalUI.e_EventTab.loginseven));
					break;
				}
					
				// Registers the event on the user by type. For skin, quest and loginseven it then
				// removes the tab again when the shop tabs show the event is finished.
				if (pEventTemp.eType == cEvent.e_Type.week)
				{
					pUser.SetWeekEvent(pEventTemp);
				}
				else if (pEventTemp.eType == cEvent.e_Type.worldcup)
				{
					pUser.SetWorldCupEvent(pEventTemp);
				}
				else if (pEventTemp.eType == cEvent.e_Type.skin)
				{
					pUser.SetSkinEvent(pEventTemp);

					List <cShopTab> pWeekShopTabTemp = null;
					cShopTab pSkinShopTabTemp = null;
					if (pSave.dicShopTab.ContainsKey(pEventTemp.iItemIndex))	pWeekShopTabTemp = pSave.dicShopTab[pEventTemp.iItemIndex];
					if (pWeekShopTabTemp != null)
					{
						// The skin tab is removed when every non-null shop tab has iItemIndex of 2
						// or more and the largest iPrice, compared as a yyyyMMdd key, is before
						// today. A single tab with iItemIndex below 2 keeps it.
						bool bCheckEnded	= true;
						int iMaximumItemPrice = 0;
						pSkinShopTabTemp = null;
						for (int j = 0; j < pWeekShopTabTemp.Count; ++j)
						{
							pSkinShopTabTemp = pWeekShopTabTemp[j];
							if (pSkinShopTabTemp == null)				continue;
							if (pSkinShopTabTemp.iItemIndex < 2)
							{
								bCheckEnded = false;
								break;
							}

							if (iMaximumItemPrice < pSkinShopTabTemp.iPrice)		iMaximumItemPrice = pSkinShopTabTemp.iPrice;
						}

						if (bCheckEnded && (iMaximumItemPrice < iDateKey))	m_dicTotalEventList.Remove(CGlobalUI.e_EventTab.skin);
					}

				}
				else if (pEventTemp.eType == cEvent.e_Type.quest)
				{
					pUser.SetQuestEvent(pEventTemp);

					List <cShopTab> pWeekShopTabTemp = null;
					cShopTab pQuestShopTabTemp = null;
					if (pSave.dicShopTab.ContainsKey(pEventTemp.iItemIndex))			pWeekShopTabTemp = pSave.dicShopTab[pEventTemp.iItemIndex];
					if (pWeekShopTabTemp != null)
					{
						pQuestShopTabTemp = null;
						// The quest tab stays only while some shop tab has iPrice equal to today's
						// key and iItemIndex below 2 and a current quest event exists; otherwise
						// it is removed. A missing shop-tab list leaves the tab in place.
						bool bCheckEnded = true;
						for (int j = 0; j < pWeekShopTabTemp.Count; ++j)
						{
							pQuestShopTabTemp = pWeekShopTabTemp[j];
							if (pQuestShopTabTemp == null)						continue;
							if ((pQuestShopTabTemp.iPrice == iDateKey) && (pQuestShopTabTemp.iItemIndex < 2))
							{
								bCheckEnded = false;
								break;
							}
						}

						if (bCheckEnded || (pItemControlTemp.GetCurrentEvent(cEvent.e_Type.quest) == null)) 	m_dicTotalEventList.Remove(CGlobalUI.e_EventTab.quest);
					}
				}
				else if (pEventTemp.eType == cEvent.e_Type.dice)
				{
					pUser.SetDiceEvent(pEventTemp);
				}
				else if (pEventTemp.eType == cEvent.e_Type.loginseven)
				{
					pUser.SetLoginSevenEvent(pEventTemp);

					List <cShopTab> pWeekShopTabTemp = null;
					cShopTab pLoginSevenShopTabTemp = null;
					if (pSave.dicShopTab.ContainsKey(pEventTemp.iItemIndex))	pWeekShopTabTemp = pSave.dicShopTab[pEventTemp.iItemIndex];
					if (pWeekShopTabTemp != null)
					{
						// Applies the same end test as the skin event, here to the login-seven
						// tab.
						bool bCheckEnded	= true;
						int iMaximumItemPrice = 0;
						pLoginSevenShopTabTemp = null;
						for (int j = 0; j < pWeekShopTabTemp.Count; ++j)
						{
							pLoginSevenShopTabTemp = pWeekShopTabTemp[j];
							if (pLoginSevenShopTabTemp == null)				continue;
							if (pLoginSevenShopTabTemp.iItemIndex < 2)
							{
								bCheckEnded = false;
								break;
							}

							if (iMaximumItemPrice < pLoginSevenShopTabTemp.iPrice)		iMaximumItemPrice = pLoginSevenShopTabTemp.iPrice;
						}

						if (bCheckEnded && (iMaximumItemPrice < iDateKey))	m_dicTotalEventList.Remove(CGlobalUI.e_EventTab.loginseven);
					}
				}

				// The double-buy tab is shown while at least one of the two package items is
				// unbought. It is added once even if several current events qualify.
				if ((pEventTemp.iShopItem > 0) && (pEventTemp.iShopItem2 > 0))
				{
					if (pUser.dicBuyPackageOnlyOneItem.ContainsKey(pEventTemp.iShopItem) == false || pUser.dicBuyPackageOnlyOneItem.ContainsKey(pEventTemp.iShopItem2) == false)
					{
						if (m_dicTotalEventList.ContainsKey(CGlobalUI.e_EventTab.buy_double) == false)
							m_dicTotalEventList.Add(CGlobalUI.e_EventTab.buy_double, GetTotalEvent(CGlobalUI.e_EventTab.buy_double));
					}
				}
			}
		}



		// The remaining tabs come from the user's shop save lists rather than from events. List 7
		// keeps the xiaopiece tab while any entry has iItemIndex below 2, and list 8 does the same
		// for dubhepiece below.
		lstShopTabTemp = null;
		pShopTabTemp = null;
		bool bCheckXiaopieceExist = false;
		if (pSave.dicShopTab.ContainsKey(7))			lstShopTabTemp = pSave.dicShopTab[7];
		if (lstShopTabTemp != null)
		{
			for (int i = 0; i < lstShopTabTemp.Count; ++i)
			{
				pShopTabTemp = lstShopTabTemp[i];
				if (pShopTabTemp == null)						continue;
				if (pShopTabTemp.iItemIndex < 2)
				{
					bCheckXiaopieceExist = true;
					break;
				}
			}
		}

		if (bCheckXiaopieceExist) m_dicTotalEventList.Add(CGlobalUI.e_EventTab.xiaopiece, GetTotalEvent(CGlobalUI.e_EventTab.xiaopiece));



		bool bCheckDubhepieceExist = false;
		lstShopTabTemp = null;
		pShopTabTemp = null;
		if (pSave.dicShopTab.ContainsKey(8))			lstShopTabTemp = pSave.dicShopTab[8];
		if (lstShopTabTemp != null)
		{
			for (int i = 0; i < lstShopTabTemp.Count; ++i)
			{
				pShopTabTemp = lstShopTabTemp[i];
				if (pShopTabTemp == null)						continue;
				if (pShopTabTemp.iItemIndex < 2)
				{
					bCheckDubhepieceExist = true;
					break;
				}
			}
		}

		if (bCheckDubhepieceExist) m_dicTotalEventList.Add(CGlobalUI.e_EventTab.dubhepiece, GetTotalEvent(CGlobalUI.e_EventTab.dubhepiece));



		bool bCheckComebackExist = false;
		lstShopTabTemp = null;
		pShopTabTemp = null;
		if (pSave.dicShopTab.ContainsKey(2))			lstShopTabTemp = pSave.dicShopTab[2];
		if (lstShopTabTemp != null)
		{
			for (int i = 0; i < lstShopTabTemp.Count; ++i)
			{
				pShopTabTemp = lstShopTabTemp[i];
				if (pShopTabTemp == null)						continue;

				if (pShopTabTemp.iItemIndex < 2)
				{
					bCheckComebackExist = true;
					break;
				}

				// Lists 2 (comeback) and 3 (newbie) also keep their tab while an entry's iPrice
				// plus 1 is at least today's key. With iPrice equal to K, the tab still shows when
				// today's key is K or K+1, and not when it is K+2.
				if ((pShopTabTemp.iPrice + 1) >= iDateKey)
				{
					bCheckComebackExist = true;
					break;
				}
			}
		}

		if (bCheckComebackExist) m_dicTotalEventList.Add(CGlobalUI.e_EventTab.comeback, GetTotalEvent(CGlobalUI.e_EventTab.comeback));


		lstShopTabTemp = null;
		pShopTabTemp = null;
		bool bComebackGrowupExist = false;
		if (pSave.dicShopTab.ContainsKey(5))			lstShopTabTemp = pSave.dicShopTab[5];
		if (lstShopTabTemp != null)
		{
			for (int i = 0; i < lstShopTabTemp.Count; ++i)
			{
				pShopTabTemp = lstShopTabTemp[i];
				if (pShopTabTemp == null)						continue;

				if (pShopTabTemp.iItemIndex < 2)
				{
					bComebackGrowupExist = true;
					break;
				}

				// Growup lists 5 and 6 apply that date rule only to entries whose iItemCount is 1.
				if ((pShopTabTemp.iItemCount == 1) && (pShopTabTemp.iPrice + 1 >= iDateKey))
				{
					bComebackGrowupExist = true;
					break;
				}
			}
		}

		if (bComebackGrowupExist) m_dicTotalEventList.Add(CGlobalUI.e_EventTab.comebackgrowup, GetTotalEvent(CGlobalUI.e_EventTab.comebackgrowup));



		lstShopTabTemp = null;
		pShopTabTemp = null;
		bool bNewbieExist = false;
		if (pSave.dicShopTab.ContainsKey(3))			lstShopTabTemp = pSave.dicShopTab[3];
		if (lstShopTabTemp != null)
		{
			for (int i = 0; i < lstShopTabTemp.Count; ++i)
			{
				pShopTabTemp = lstShopTabTemp[i];
				if (pShopTabTemp == null)						continue;

				if (pShopTabTemp.iItemIndex < 2)
				{
					bNewbieExist = true;
					break;
				}

				if ((pShopTabTemp.iPrice + 1) >= iDateKey)
				{
					bNewbieExist = true;
					break;
				}
			}
		}

		if (bNewbieExist) m_dicTotalEventList.Add(CGlobalUI.e_EventTab.newbie, GetTotalEvent(CGlobalUI.e_EventTab.newbie));



		lstShopTabTemp = null;
		pShopTabTemp = null;
		bool bNewbieGrowupExist = false;
		if (pSave.dicShopTab.ContainsKey(6))			lstShopTabTemp = pSave.dicShopTab[6];
		if (lstShopTabTemp != null)
		{
			for (int i = 0; i < lstShopTabTemp.Count; ++i)
			{
				pShopTabTemp = lstShopTabTemp[i];
				if (pShopTabTemp == null)						continue;

				if (pShopTabTemp.iItemIndex < 2)
				{
					bNewbieGrowupExist = true;
					break;
				}

				if ((pShopTabTemp.iItemCount == 1) && (pShopTabTemp.iPrice + 1 >= iDateKey))
				{
					bNewbieGrowupExist = true;
					break;
				}
			}
		}

		if (bNewbieGrowupExist) m_dicTotalEventList.Add(CGlobalUI.e_EventTab.newbiegrowup, GetTotalEvent(CGlobalUI.e_EventTab.newbiegrowup));


		// accident

		pShopTabTemp = pUser.GetAccidentEvent(dtNowServerTime);
		// The accident tab shows only for a returned entry with iItemIndex 0, and only until one
		// hour after the end time stored in its iPrice.
		if (pShopTabTemp != null)
		{
			bool bCheckAccident		= false;
			if (pShopTabTemp.iItemIndex == 0)
			{
				DateTime dtEndTime = dtNowServerTime;
				try
				{
					// iPrice holds an MMddHHmm value, and a month below 10 prints as seven digits,
					// so a leading zero restores the eight characters ParseExact needs. With no
					// year in the format, the parsed value takes the current year; the null
					// provider means the current culture.
					string strTemp = pShopTabTemp.iPrice.ToString();
					if (strTemp.Length == 7)	strTemp = "0" + strTemp;
					dtEndTime = DateTime.ParseExact(strTemp, "MMddHHmm", null);
				}
				catch
				{}

				// If parsing failed, dtEndTime is still the current server time, so adding an hour
				// leaves the tab shown.
				dtEndTime = dtEndTime.AddHours(1);
				if (dtNowServerTime < dtEndTime)		bCheckAccident	= true;
			}

			if (bCheckAccident) m_dicTotalEventList.Add(CGlobalUI.e_EventTab.accident, GetTotalEvent(CGlobalUI.e_EventTab.accident));
		}

		return m_dicTotalEventList;
	}



	public stComebackGrowupEvent getCombackGrowupEvent(byte btIndex)
	{
		// Returns the first row with this index, or the shared empty default. GetNewbieGrowupEvent
		// and GetNewbieEvent below work the same way on their own lists.
		for(int i=0;i< m_lstCombackGrowupEvent.Count;i++){
			if(m_lstCombackGrowupEvent[i].btIndex == btIndex)
				return m_lstCombackGrowupEvent[i];
		}
		return m_sEmptyCombackGrowupEvent;
	}

	public stNewbieGrowupEvent getNewbieGrowupEvent(byte btIndex)
	{
		for(int i=0;i< m_lstNewbieGrowupEvent.Count;i++){
			if(m_lstNewbieGrowupEvent[i].btIndex == btIndex)
				return m_lstNewbieGrowupEvent[i];
		}
		return m_sEmptyNewbieGrowupEvent;
	}

	public stNewbieEvent GetNewbieEvent(byte btIndex){
		for(int i=0;i< m_lstNewbieEvent.Count;i++){
			if(m_lstNewbieEvent[i].btIndex == btIndex)
				return m_lstNewbieEvent[i];
		}
		return m_sEmptyNewbieEvent;
	}



	public stTotalEvent GetTotalEvent(CGlobalUI.e_EventTab eEventTab)
	{
		// Returns the tab definition from the eventList section, or the shared empty default when
		// the type has no row.
		if (m_dicTotalEvent.ContainsKey(eEventTab))
		{
			return m_dicTotalEvent[eEventTab];
		}

		return m_sEmptyTotalEvent;
	}

	public stRockPaperScissors GetRockPaperScissors (byte btIndex)
	{
		// Returns the first row with this index, or the field default; GetRoulette and
		// GetSelectBox below work the same way.
		for(int i=0;i< m_lstRockPaperScissors.Count;i++){
			if(m_lstRockPaperScissors[i].btIndex == btIndex)
				return m_lstRockPaperScissors[i];
		}
		return m_sTempRockPaperScissors;
	}

	public byte GetRandomRockPaperScissors ()
	{
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		// Picks a row at random: the user's saved random value for key 1700001 feeds the random
		// table, and the result modulo the row count gives the list index. The list must be
		// non-empty, since modulo by zero throws. GetRandomRoulette and GetRandomSelectBox use
		// 1700002 and 1700003 in the same way.
		int iIndex = CSingleton<CRandomTable>.Instance.GetRandomNumber(pUser.pShopSaveInfo.GetRandom(1700001)) % m_lstRockPaperScissors.Count;

		return m_lstRockPaperScissors[iIndex].btIndex;
	}

	public stRoulette GetRoulette (byte btIndex)
	{
		for(int i=0;i< m_lstRoulette.Count;i++){
			if(m_lstRoulette[i].btIndex == btIndex)
				return m_lstRoulette[i];
		}
		return m_sTempRoulette;
	}

	public byte GetRandomRoulette ()
	{
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iIndex = CSingleton<CRandomTable>.Instance.GetRandomNumber(pUser.pShopSaveInfo.GetRandom(1700002)) % m_lstRoulette.Count;

		return m_lstRoulette[iIndex].btIndex;
	}

	public stSelectBox GetSelectBox (byte btIndex)
	{
		for(int i=0;i< m_lstSelectBox.Count;i++){
			if(m_lstSelectBox[i].btIndex == btIndex)
				return m_lstSelectBox[i];
		}
		return m_sTempSelectBox;
	}

	public byte GetRandomSelectBox ()
	{
		CUserInfo pUser = CSingleton<CClient>.Instance.pUser.pUserInfo;
		int iIndex = CSingleton<CRandomTable>.Instance.GetRandomNumber(pUser.pShopSaveInfo.GetRandom(1700003)) % m_lstSelectBox.Count;

		return m_lstSelectBox[iIndex].btIndex;
	}
}

/*
 * Holds one event's data, plus its reward items and match entries, keeping most numeric values in
 * private fields offset by constants from CDefine. Each public property adds the matching constant
 * on set and subtracts it on get, so callers read and write plain values while the stored field
 * differs from them. Entries are appended to the public lists directly and found later by
 * GetEventItem or GetWorldCupItem, which scan those lists by iIndex. The two nested classes repeat
 * the same offset pattern for their own fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class cEvent {
	// 주사위 이벤트 상품 종류 (btType)
	public enum E_EVENT_ITEM_TYPE
	{
		DICE_DAILY = 1,
		DICE_RESET = 2,
		DICE_COMPLETE = 3,
	}

	// 완주 보상이 반복되기 시작하는 바퀴 수
	public enum E_EVENT_MAX_COUNT
	{
		DICE_COMPLETE = 5,
	}


	/// <summary>
	/// Unlike the offset fields below, eType and the banner strings are stored exactly as assigned,
	/// with no constant applied.
	/// </summary>
	public cEvent.e_Type eType;
	/// <summary>
	/// Each offset field starts at its constant, so the matching property reads 0 until a value is
	/// assigned.
	/// </summary>
	private int m_iIndex = CDefine.ANTI_CHEAT_I;
	private int m_iNameCode = CDefine.ANTI_CHEAT_I;
	private int m_iItemIndex = CDefine.ANTI_CHEAT_I;
	private long m_lStartTime = CDefine.ANTI_CHEAT_L;
	private long m_lEndTime = CDefine.ANTI_CHEAT_L;
	private int m_iShopItem = CDefine.ANTI_CHEAT_I;
	private int m_iShopItem2 = CDefine.ANTI_CHEAT_I;
	public string strBannerUI_1;
	public string strBannerUI_2;
	public string strBannerUI_1_en;
	public string strBannerUI_2_en;
	public string strBannerUI_1_jp;
	public string strBannerUI_2_jp;
	/// <summary>
	/// Both lists start empty and have no add method here, so callers fill them directly; the
	/// lookups below return null while a list is empty.
	/// </summary>
	public List<cEvent.cEventItem> lstEventItem = new List<cEvent.cEventItem>();
	public List<cEvent.cWorldCupItem> lstWorldCupItem = new List<cEvent.cWorldCupItem>();
	// 2019.09.20 - 태국 음력 - item
	public bool bNeedConvertLunar = false;
	public bool bConvertedLunar = false;

	#region property
	/// <summary>
	/// Example: setting iIndex to 7 stores CDefine.ANTI_CHEAT_I + 7 in m_iIndex, and the getter
	/// subtracts the same constant to return 7; every property in this file follows this shape with
	/// the constant of its own type.
	/// </summary>
	public int iIndex {
		get { return this.m_iIndex - CDefine.ANTI_CHEAT_I; }
		set { this.m_iIndex = CDefine.ANTI_CHEAT_I + value; }
	}
	
	public int iNameCode {
		get { return this.m_iNameCode - CDefine.ANTI_CHEAT_I; }
		set { this.m_iNameCode = CDefine.ANTI_CHEAT_I + value; }
	}
	
	public int iItemIndex {
		get { return this.m_iItemIndex - CDefine.ANTI_CHEAT_I; }
		set { this.m_iItemIndex = CDefine.ANTI_CHEAT_I + value; }
	}
	
	public long lStartTime {
		get { return this.m_lStartTime - CDefine.ANTI_CHEAT_L; }
		set { this.m_lStartTime = CDefine.ANTI_CHEAT_L + value; }
	}
	
	public long lEndTime {
		get { return this.m_lEndTime - CDefine.ANTI_CHEAT_L; }
		set { this.m_lEndTime = CDefine.ANTI_CHEAT_L + value; }
	}
	
	public int iShopItem {
		get { return this.m_iShopItem - CDefine.ANTI_CHEAT_I; }
		set { this.m_iShopItem = CDefine.ANTI_CHEAT_I + value; }
	}
	
	public int iShopItem2 {
		get { return this.m_iShopItem2 - CDefine.ANTI_CHEAT_I; }
		set { this.m_iShopItem2 = CDefine.ANTI_CHEAT_I + value; }
	}
	#endregion

	/// <summary>
	/// Scans lstEventItem in list order and returns the first entry whose iIndex matches, so with
	/// duplicate indexes the earliest added entry wins; returns null when nothing matches, so
	/// callers must check the result.
	/// </summary>
	public cEventItem GetEventItem(int iIndex)
	{
		for (int i = 0; i < this.lstEventItem.Count; i++)
		{
			if (this.lstEventItem[i].iIndex == iIndex)
			{
				return this.lstEventItem[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same linear search over lstWorldCupItem: the first match by iIndex, or null when none
	/// matches.
	/// </summary>
	public cWorldCupItem GetWorldCupItem(int iIndex)
	{
		for (int i = 0; i < this.lstWorldCupItem.Count; i++)
		{
			if (this.lstWorldCupItem[i].iIndex == iIndex)
			{
				return this.lstWorldCupItem[i];
			}
		}
		return null;
	}

	/// <summary>
	/// item is the first value, so a new cEvent's eType, which has no initializer, reads as item
	/// until it is set.
	/// </summary>
	public enum e_Type
	{
		item,
		week,
		worldcup,
		skin,
		quest,
		dice,
		valentine,
		ultrapackage,
		alarm,
		cashdouble,
		halloween,
		loginseven,
		none,
	}

	/// <summary>
	/// One reward entry of an event; its int fields use CDefine.ANTI_CHEAT_I, and the byte field
	/// uses CDefine.ANTI_CHEAT_BT.
	/// </summary>
	public class cEventItem
	{
		private int m_iGroup = CDefine.ANTI_CHEAT_I;
		private int m_iIndex = CDefine.ANTI_CHEAT_I;
		private byte m_btType = CDefine.ANTI_CHEAT_BT;
		private int m_iItemIndex = CDefine.ANTI_CHEAT_I;
		private int m_iItemCount = CDefine.ANTI_CHEAT_I;
		private int m_iPrice = CDefine.ANTI_CHEAT_I;
		private int m_iMaxCount = CDefine.ANTI_CHEAT_I;
		private int m_iSendCode = CDefine.ANTI_CHEAT_I;

		#region property
		public int iGroup {
			get { return this.m_iGroup - CDefine.ANTI_CHEAT_I; }
			set { this.m_iGroup = CDefine.ANTI_CHEAT_I + value; }
		}
		
		public int iIndex {
			get { return this.m_iIndex - CDefine.ANTI_CHEAT_I; }
			set { this.m_iIndex = CDefine.ANTI_CHEAT_I + value; }
		}
		
		/// <summary>
		/// The sum and the difference are computed as int and cast back to byte, so the stored byte
		/// differs from the assigned value by the constant, wrapped to the 0 to 255 range.
		/// </summary>
		public byte btType {
			get { return (byte)(this.m_btType - CDefine.ANTI_CHEAT_BT); }
			set { this.m_btType = (byte)(CDefine.ANTI_CHEAT_BT + value); }
		}
		
		public int iItemIndex {
			get { return this.m_iItemIndex - CDefine.ANTI_CHEAT_I; }
			set { this.m_iItemIndex = CDefine.ANTI_CHEAT_I + value; }
		}
		
		public int iItemCount {
			get { return this.m_iItemCount - CDefine.ANTI_CHEAT_I; }
			set { this.m_iItemCount = CDefine.ANTI_CHEAT_I + value; }
		}
		
		public int iPrice {
			get { return this.m_iPrice - CDefine.ANTI_CHEAT_I; }
			set { this.m_iPrice = CDefine.ANTI_CHEAT_I + value; }
		}
		
		public int iMaxCount {
			get { return this.m_iMaxCount - CDefine.ANTI_CHEAT_I; }
			set { this.m_iMaxCount = CDefine.ANTI_CHEAT_I + value; }
		}
		
		public int iSendCode {
			get { return this.m_iSendCode - CDefine.ANTI_CHEAT_I; }
			set { this.m_iSendCode = CDefine.ANTI_CHEAT_I + value; }
		}
		#endregion
	}

	/// <summary>
	/// One match entry: the two country names, the order string and the date are stored as
	/// assigned, while the group, index, both scores, progress and up to three item index and count
	/// pairs use the offset pattern.
	/// </summary>
	public class cWorldCupItem
	{
		public string strCountry1;
		public string strCountry2;
		public string strOrder;
		public DateTime dtDate;
		private int m_iGroup = CDefine.ANTI_CHEAT_I;
		private int m_iIndex = CDefine.ANTI_CHEAT_I;
		private byte m_btScore1 = CDefine.ANTI_CHEAT_BT;
		private byte m_btScore2 = CDefine.ANTI_CHEAT_BT;
		private byte m_btProgress = CDefine.ANTI_CHEAT_BT;
		private int m_iItemIndex1 = CDefine.ANTI_CHEAT_I;
		private int m_iItemIndex2 = CDefine.ANTI_CHEAT_I;
		private int m_iItemIndex3 = CDefine.ANTI_CHEAT_I;
		private int m_iItemCount1 = CDefine.ANTI_CHEAT_I;
		private int m_iItemCount2 = CDefine.ANTI_CHEAT_I;
		private int m_iItemCount3 = CDefine.ANTI_CHEAT_I;

		#region property
		public int iGroup
		{
			get { return this.m_iGroup - CDefine.ANTI_CHEAT_I; }
			set { this.m_iGroup = CDefine.ANTI_CHEAT_I + value; }
		}

		public int iIndex
		{
			get { return this.m_iIndex - CDefine.ANTI_CHEAT_I; }
			set { this.m_iIndex = CDefine.ANTI_CHEAT_I + value; }
		}

		public byte btScore1
		{
			get { return (byte)(this.m_btScore1 - CDefine.ANTI_CHEAT_BT); }
			set { this.m_btScore1 = (byte)(CDefine.ANTI_CHEAT_BT + value); }
		}

		public byte btScore2
		{
			get { return (byte)(this.m_btScore2 - CDefine.ANTI_CHEAT_BT); }
			set { this.m_btScore2 = (byte)(CDefine.ANTI_CHEAT_BT + value); }
		}

		public byte btProgress {
			get { return (byte)(this.m_btProgress - CDefine.ANTI_CHEAT_BT); }
			set { this.m_btProgress = (byte)(CDefine.ANTI_CHEAT_BT + value); }
		}

		public int iItemIndex1
		{
			get { return this.m_iItemIndex1 - CDefine.ANTI_CHEAT_I; }
			set { this.m_iItemIndex1 = CDefine.ANTI_CHEAT_I + value; }
		}

		public int iItemIndex2
		{
			get { return this.m_iItemIndex2 - CDefine.ANTI_CHEAT_I; }
			set { this.m_iItemIndex2 = CDefine.ANTI_CHEAT_I + value; }
		}

		public int iItemIndex3
		{
			get { return this.m_iItemIndex3 - CDefine.ANTI_CHEAT_I; }
			set { this.m_iItemIndex3 = CDefine.ANTI_CHEAT_I + value; }
		}

		public int iItemCount1
		{
			get { return this.m_iItemCount1 - CDefine.ANTI_CHEAT_I; }
			set { this.m_iItemCount1 = CDefine.ANTI_CHEAT_I + value; }
		}

		public int iItemCount2
		{
			get { return this.m_iItemCount2 - CDefine.ANTI_CHEAT_I; }
			set { this.m_iItemCount2 = CDefine.ANTI_CHEAT_I + value; }
		}

		public int iItemCount3
		{
			get { return this.m_iItemCount3 - CDefine.ANTI_CHEAT_I; }
			set { this.m_iItemCount3 = CDefine.ANTI_CHEAT_I + value; }
		}
		#endregion
	}
}

/*
 * Holds shop, price and gacha data records for the game, and keeps many of their numeric fields in
 * memory shifted by a constant from CDefine instead of as their real value. Each shifted property
 * pairs a private backing field with a setter that adds the constant and a getter that subtracts
 * it, so callers read and write plain values while the stored number differs. Each backing field
 * starts at the constant itself, so a new object reads zero until it is set. stGachaElement maps
 * gacha reward kinds onto equipment parts, and stShopPrice turns backslashes in its price strings
 * into won signs when they are read.
 */
using System.Collections.Generic;
using ScottGarland;

public struct stGachaElement
{
    public enum e_GachaItemType
    {
        itempack_all,
        itempack_bow,
        itempack_armor
    }

    /// <summary>
    /// True for exactly weapon, armor, glove and shoes, the same four types GetItemPart maps; helm,
    /// necklace, ring and earring return false. Check this first, because GetItemPart cannot signal
    /// a type it does not map.
    /// </summary>
    public static bool IsPartType(e_GachaRewardType eGachaRewardType)
    {
        return eGachaRewardType == e_GachaRewardType.weapon ||
                eGachaRewardType == e_GachaRewardType.armor ||
                eGachaRewardType == e_GachaRewardType.glove ||
                eGachaRewardType == e_GachaRewardType.shoes;
    }

    public static CItem.e_ItemPart GetItemPart(e_GachaRewardType eGachaRewardType)
    {
        if (eGachaRewardType == e_GachaRewardType.weapon)
            return CItem.e_ItemPart.weapon;
        else if (eGachaRewardType == e_GachaRewardType.armor)
            return CItem.e_ItemPart.armor;
        else if (eGachaRewardType == e_GachaRewardType.glove)
            return CItem.e_ItemPart.glove;
        else if (eGachaRewardType == e_GachaRewardType.shoes)
            return CItem.e_ItemPart.shoes;

        // Any type other than the four part types lands here, so for example gold or helm returns
        // weapon, the same as a real weapon reward.
        return CItem.e_ItemPart.weapon;
    }

    public enum e_GachaRewardType
    {
        life,
        expPercent,
        exp,
        goldPercent,
        gold,
        cash,
        equipItem,
        rune,
        presentPoint,
        bluePrint,
        couponNormal,
        couponPremium,
        material,
        costumeWeapon,
        costumeArmor,
        weapon,
        armor,
        helm,
        glove,
        shoes,
        necklace,
        ring,
        earring,
        couponCustom
    }

    /// <summary>
    /// In a default instance of this struct, fValue is 0 and dicValue is null, so the dictionary
    /// must be created before anything is added to it.
    /// </summary>
    public float fValue;
    public int iPriceGold;
    public Dictionary<string, float> dicValue;  
}

public class stShopPrice
{
    /// <summary>
    /// Each backing field holds the real value plus the constant, so a field initialised to the
    /// constant reads back as 0.
    /// </summary>
    private int m_iBonus = CDefine.ANTI_CHEAT_I;
    private int m_iBonusNaver = CDefine.ANTI_CHEAT_I;
    private int m_iPresentPoint = CDefine.ANTI_CHEAT_I;

    private int m_iPricePoint = CDefine.ANTI_CHEAT_I;
    private int m_iPriceGold = CDefine.ANTI_CHEAT_I;
    private int m_iPriceCash = CDefine.ANTI_CHEAT_I;

    private int m_iSalePoint = CDefine.ANTI_CHEAT_I;
    private int m_iSaleGold = CDefine.ANTI_CHEAT_I;
    private int m_iSaleCash = CDefine.ANTI_CHEAT_I;

    private int m_iPriceKCoin = CDefine.ANTI_CHEAT_I;

    public int iBonus
    {
        get
        {
            // With the constant written as K, setting iBonus to 5 stores K+5 and this getter
            // returns (K+5)-K = 5. In C#'s default unchecked context, an addition that wraps past
            // int.MaxValue wraps back on the subtraction, so the value survives the round trip.
            return m_iBonus - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iBonus = CDefine.ANTI_CHEAT_I + value;
        }
    }
    public int iBonusNaver
    {
        get
        {
            return m_iBonusNaver - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iBonusNaver = CDefine.ANTI_CHEAT_I + value;
        }
    }
    public int iPresentPoint
    {
        get { return m_iPresentPoint - CDefine.ANTI_CHEAT_I; }
        set { m_iPresentPoint = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iPricePoint
    {
        get { return m_iPricePoint - CDefine.ANTI_CHEAT_I; }
        set { m_iPricePoint = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iPriceGold
    {
        get { return m_iPriceGold - CDefine.ANTI_CHEAT_I; }
        set { m_iPriceGold = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iPriceCash
    {
        get { return m_iPriceCash - CDefine.ANTI_CHEAT_I; }
        set { m_iPriceCash = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iSalePoint
    {
        get { return m_iSalePoint - CDefine.ANTI_CHEAT_I; }
        set { m_iSalePoint = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iSaleGold
    {
        get { return m_iSaleGold - CDefine.ANTI_CHEAT_I; }
        set { m_iSaleGold = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iSaleCash
    {
        get { return m_iSaleCash - CDefine.ANTI_CHEAT_I; }
        set { m_iSaleCash = CDefine.ANTI_CHEAT_I + value; }
    }
    public int iPriceKCoin
    {
        get { return m_iPriceKCoin - CDefine.ANTI_CHEAT_I; }
        set { m_iPriceKCoin = CDefine.ANTI_CHEAT_I + value; }
    }

    /// <summary>
    /// Times use the separate long constant and the same add-on-set, subtract-on-get scheme, so a
    /// fresh object reports 0 for both start and end.
    /// </summary>
    private long m_lStartTime = CDefine.ANTI_CHEAT_L;
    private long m_lEndTime = CDefine.ANTI_CHEAT_L;
    public long lStartTime
    {
        get { return m_lStartTime - CDefine.ANTI_CHEAT_L; }
        set { m_lStartTime = CDefine.ANTI_CHEAT_L + value; }
    }
    public long lEndTime
    {
        get { return m_lEndTime - CDefine.ANTI_CHEAT_L; }
        set { m_lEndTime = CDefine.ANTI_CHEAT_L + value; }
    }

    /// <summary>
    /// Null or empty returns string.Empty, never null. Otherwise each backslash is replaced with
    /// the full-width won sign, so "\1,000" reads as "￦1,000".
    /// </summary>
    public string strPriceMoney
    {
        get {
            if (string.IsNullOrEmpty(m_strPriceMoney))
            {
                return string.Empty;
            }
            return m_strPriceMoney.Replace('\\', '￦');
        }
        set { m_strPriceMoney = value; }
    }
    /// <summary>
    /// Same null handling and backslash replacement as strPriceMoney, applied to its own backing
    /// field.
    /// </summary>
    public string strPriceMoneyPayRaiz
    {
        get
        {
            if (string.IsNullOrEmpty(m_strPriceMoneyPayRaiz))
            {
                return string.Empty;
            }
            return m_strPriceMoneyPayRaiz.Replace('\\', '￦');
        }
        set { m_strPriceMoneyPayRaiz = value; }
    }
    /// <summary>
    /// Same null handling and backslash replacement as strPriceMoney, applied to the Kor backing
    /// field.
    /// </summary>
    public string strPriceMoneyKor
    {
        get
        {
            if (string.IsNullOrEmpty(m_strPriceMoneyKor))
            {
                return string.Empty;
            }
            return m_strPriceMoneyKor.Replace('\\', '￦');
        }
        set { m_strPriceMoneyKor = value; }
    }

    public int iIndex;
    // 재화 아이템 번호
    public enum e_Item
    {
        guildmedal = 899988,
        honorstone = 899992,
        magomarble = 899993,
    }
    public enum e_EtcType
    {
        none,
        character,
        cash,
        special,
        daily,
        limited,
        skin,
        onlyone,
        diamond,
        eventOnlyone,
        oblivion,
        notlimitpackage,
        pet
    }
    public e_EtcType eEtcType;

    public string strName;
    public string strCaption;
    public string strItemPackSprite;

    /// <summary>
    /// This backing field is public, so reading it directly gives the unconverted text with
    /// backslashes. The strPriceMoney setter stores its value as given; the replacement happens
    /// only in the getter.
    /// </summary>
    public string m_strPriceMoney;
    public string strPriceCode;
    public string strSkuCode;
    public string m_strPriceMoneyPayRaiz;
    public string strPriceCodePayRaiz;
    public string strSkuCodePayRaiz;
    public string m_strPriceMoneyKor;
    public string strPriceCodeKor;
    public e_EventType eItemEvent;

    public string strIcon;
    public string strOption;
    public short sMaxLevel;

    public bool bDisplay;
    /// <summary>
    /// Created with the object, so a new stShopPrice has an empty list rather than null unless a
    /// caller assigns null.
    /// </summary>
    public List<cGachaRewardItem> lstItem = new List<cGachaRewardItem>();


    public int iCodeName;
    public int iCodeCaption;
    public int iCodeOption;

    public bool bProductInfo;
    public bool bOneItem;
    public bool bSellItem;
    public bool bDiamondItem;
    public bool bActiveItem;
    public byte btOrder;

    public bool bCouponNo;

    public int iEventNo;
}

public class stShopItem
{
    /// <summary>
    /// Same offset scheme as stShopPrice: these five fields start at the constant and read as 0
    /// until set.
    /// </summary>
    private int m_iPriceCash = CDefine.ANTI_CHEAT_I;
    private int m_iPriceUp = CDefine.ANTI_CHEAT_I;
    private int m_iPriceGold = CDefine.ANTI_CHEAT_I;
    private int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    private int m_iItemCount = CDefine.ANTI_CHEAT_I;

    public int iPriceCash
    {
        get
        {
            return m_iPriceCash - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iPriceCash = CDefine.ANTI_CHEAT_I + value;
        }
    }
    public int iPriceUp
    {
        get
        {
            return m_iPriceUp - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iPriceUp = CDefine.ANTI_CHEAT_I + value;
        }
    }
    public int iPriceGold
    {
        get
        {
            return m_iPriceGold - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iPriceGold = CDefine.ANTI_CHEAT_I + value;
        }
    }
    public int iItemIndex
    {
        get
        {
            return m_iItemIndex - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iItemIndex = CDefine.ANTI_CHEAT_I + value;
        }
    }
    public int iItemCount
    {
        get
        {
            return m_iItemCount - CDefine.ANTI_CHEAT_I;
        }
        set
        {
            m_iItemCount = CDefine.ANTI_CHEAT_I + value;
        }
    }

    public enum e_Type
    {
        none,
        equip,
        special,
        equip_sub,
        guild_shop
    }

    public enum e_GuildShop
    {
        none,
        relric,
        equip_weapon,
        equip_glove,
        smelt_weapon,
        smelt_glove,
        mago_tear,
        all_medal,
        smelt_hero,
        guildrelic1,
        guildrelic2,
        guildrelic3
    }

    public int iIndex;
    public e_Type eType;

    public string strName;
    public string strExplain;
    public int iNameCode;
    public int iExplainCode;
    public int iOptionCode;
    public byte btDailyLimit;

    public int iValue;

    public bool bDisplay;
    public bool bServer;

    public e_PriceType ePriceType;

    public string strItemText;
    public e_GuildShop eGuildShop;
}

public class cShopTab
{
    private int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    private int m_iItemCount = CDefine.ANTI_CHEAT_I;
    private int m_iPrice = CDefine.ANTI_CHEAT_I;
    private byte m_btSlot = CDefine.ANTI_CHEAT_BT;
    private int m_iSection = CDefine.ANTI_CHEAT_I;

    /// <summary>
    /// Leaves every shifted field at the constant, so every property reads 0.
    /// </summary>
    public cShopTab()
    {

    }

    /// <summary>
    /// Sets only the section through its property, so the stored value is shifted. Item index,
    /// count, price and slot still read 0.
    /// </summary>
    public cShopTab(int _iSection)
    {
        iSection = _iSection;
    }

    public int iItemIndex { get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; } set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; } }
    public int iItemCount { get { return m_iItemCount - CDefine.ANTI_CHEAT_I; } set { m_iItemCount = CDefine.ANTI_CHEAT_I + value; } }
    public int iPrice { get { return m_iPrice - CDefine.ANTI_CHEAT_I; } set { m_iPrice = CDefine.ANTI_CHEAT_I + value; } }
    /// <summary>
    /// The sum and difference are computed as int and cast back to byte, so they wrap modulo 256.
    /// The round trip still returns the original byte, for example K+250 stored as a truncated byte
    /// gives back 250 after subtracting K and casting.
    /// </summary>
    public byte btSlot { get { return (byte)(m_btSlot - CDefine.ANTI_CHEAT_BT); } set { m_btSlot = (byte)(CDefine.ANTI_CHEAT_BT + value); } }
    public int iSection { get { return m_iSection - CDefine.ANTI_CHEAT_I; } set { m_iSection = CDefine.ANTI_CHEAT_I + value; } }
}

/// <summary>
/// The five shifted fields use the int offset scheme. iType is a plain field and is stored as is.
/// </summary>
public class stGachaItem
{
    private int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    private int m_iItemCount = CDefine.ANTI_CHEAT_I;
    private int m_iPercent = CDefine.ANTI_CHEAT_I;
    private int m_iPercentSum = CDefine.ANTI_CHEAT_I;
    private int m_iMileage = CDefine.ANTI_CHEAT_I;

    public int iType;
    public int iItemIndex { get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; } set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; } }
    public int iItemCount { get { return m_iItemCount - CDefine.ANTI_CHEAT_I; } set { m_iItemCount = CDefine.ANTI_CHEAT_I + value; } }
    public int iPercent { get { return m_iPercent - CDefine.ANTI_CHEAT_I; } set { m_iPercent = CDefine.ANTI_CHEAT_I + value; } }
    public int iPercentSum { get { return m_iPercentSum - CDefine.ANTI_CHEAT_I; } set { m_iPercentSum = CDefine.ANTI_CHEAT_I + value; } }
    public int iMileage { get { return m_iMileage - CDefine.ANTI_CHEAT_I; } set { m_iMileage = CDefine.ANTI_CHEAT_I + value; } }
} 

/// <summary>
/// Reward entry whose count is a ScottGarland BigInteger, with the index and count shifted by
/// separate constants.
/// </summary>
public class cGachaRewardItem
{
    private int m_iItemIndex = CDefine.ANTI_CHEAT_I;
    /// <summary>
    /// The count is shifted by the BigInteger constant. BigInteger arithmetic does not wrap, so any
    /// count, however large, reads back exactly.
    /// </summary>
    private BigInteger m_iItemCount = CDefine.ANTI_CHEAT_BI;
    public cGachaRewardItem()
    {

    }
    /// <summary>
    /// Assigns through the properties so both values are stored shifted, the same as setting them
    /// one by one.
    /// </summary>
    public cGachaRewardItem(int _iItemIndex, BigInteger _iItemCount)
    {
        iItemIndex = _iItemIndex;
        iItemCount = _iItemCount;
    }
    /// <summary>
    /// Overwrites both index and count in place with the same shifted assignment as the
    /// constructor, so an existing entry can be reused instead of replaced.
    /// </summary>
    public void ModifyItem(int _iItemIndex, BigInteger _iItemCount)
    {
        iItemIndex = _iItemIndex;
        iItemCount = _iItemCount;
    }
    public int iItemIndex { get { return m_iItemIndex - CDefine.ANTI_CHEAT_I; } set { m_iItemIndex = CDefine.ANTI_CHEAT_I + value; } }
    /// <summary>
    /// Subtracting the BigInteger constant undoes the shift the setter applied.
    /// </summary>
    public BigInteger iItemCount { get { return m_iItemCount - CDefine.ANTI_CHEAT_BI; } set { m_iItemCount = CDefine.ANTI_CHEAT_BI + value; } }
}

// 장비 테이블 한 줄. 문구는 언어 테이블의 코드 구간(아래 LAN_*)에서 옵션/등급/부위 값으로 찾는다
public class stEquipInfo
{
    /// <summary>
    /// Each constant starts a code range, and adding an option, grade or part value picks the text,
    /// so option value 3 reads code 10020003.
    /// </summary>
    const int LAN_OPTION = 10020000;
    const int LAN_OPTION_INCREASE = 10021000;
    const int LAN_GRADE = 10022000;
    const int LAN_PART = 10023000;

    public int iIndex;
    public int iCharacter;
    public CItem.e_ItemPart eItemPart;
    public CItem.e_ItemPart eItemT_Part;
    public byte btGrade;
    public CItem.e_OptionType eOptionType1;
    public CItem.e_OptionType eOptionType2;
    public string strCountUpgrade;
    public string strCountSmelt;
    public string strValueUpgrade1;
    public string strValueUpgrade2;
    public string strValueSmelt1;
    public string strValueSmelt2;
    public string strValueSpirit;
    public int iMaterialUpgrade;
    public int iMaterialSmelt;
    public short sMaxLevel;
    public string strIcon;
    public int iCodeName;

    /// <summary>
    /// Fetches the language control from the CClient singleton on every call and returns its text
    /// for iCode.
    /// </summary>
    static string Text(int iCode)
    {
        CLanguageControl pLang = (CLanguageControl)CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL);
        return pLang.GetText(iCode);
    }

    public static string GetLanCodeOption(CItem.e_OptionType eOption)
    {
        return Text(LAN_OPTION + (int)eOption);
    }

    /// <summary>
    /// Unlike the other helpers, this returns the code rather than its text, so the caller does the
    /// lookup.
    /// </summary>
    public static int GetLanCodeOptionIncrease(CItem.e_OptionType eOption)
    {
        return LAN_OPTION_INCREASE + (int)eOption;
    }

    /// <summary>
    /// The byte grade widens to int before the add, so grade 2 reads code 10022002.
    /// </summary>
    public static string GetLanCodeGrade(byte btGrade)
    {
        return Text(LAN_GRADE + btGrade);
    }

    public static string GetLangCodePart(CItem.e_ItemPart ePart)
    {
        return Text(LAN_PART + (int)ePart);
    }

    /// <summary>
    /// The sprite name is built from the enum member's name, so renaming a member changes the icon
    /// asked for.
    /// </summary>
    public static string GetEquipMarkOption(CItem.e_OptionType eOption)
    {
        return "icon_option_" + eOption.ToString();
    }

    public static string GetEquipMarkType(CItem.e_ItemPart ePart)
    {
        return "icon_equip_" + ePart.ToString();
    }
}

// 룬(핵) 옵션
public class stRuneOption
{
    public CItem.e_OptionType eType;
    public float fValue;
}

// 캐릭터 스킨 (없는 스킨은 기본값)
public struct stSkin
{
    public int iIndex;
    public int iCharacterIndex;
    public string strModel;
    public int iShopSkin;
    public int iNameCode;
    public string strIcon;
    public e_SkinType eSkinType;
}

// 승급(등급) 테이블 한 줄
public class stRank
{
    public byte btGrade;
    public int iPartCount;
    public int iMinimumCount;
    public int iMaterial;
    public int iMaterialCount;
    public int iGold;
    public int iAttackPer;
    public int iDeffencePer;
    public int iHpPer;
    public int iAttackPlus;
    public int iDeffencePlus;
    public int iHpPlus;
    /// <summary>
    /// Each field ending in Part mirrors the like-named field above it, so a grade row carries two
    /// parallel sets of part count, material count and stat values.
    /// </summary>
    public int iPartCountPart;
    public int iMaterialCountPart;
    public int iAttackPerPart;
    public int iDeffencePerPart;
    public int iHpPerPart;
    public int iAttackPlusPart;
    public int iDeffencePlusPart;
    public int iHpPlusPart;
}

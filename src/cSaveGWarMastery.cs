/// <summary>A character's mastery as it was before a guild war fight, restored after it.</summary>
public class cSaveGWarMastery
{
	public int iCharacterIndex;
	public byte btMastery;
	public byte btMasterRank;
}

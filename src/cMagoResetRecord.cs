/*
 * Holds one reset entry as public fields with no logic; biMago keeps amounts beyond long range.
 */
using System;
using ScottGarland;

public class cMagoResetRecord
{
	public int iCharacterIndex;
	public byte btGrade;
	public byte btMastery;
	public byte btMasterRank;
	public int iOblivion;
	public int iPriceOblivion;
	public int iAfterOblivion;
	public BigInteger biMago;
	public int iVersion;
	public DateTime dtDate;

	public cMagoResetRecord() {}
}

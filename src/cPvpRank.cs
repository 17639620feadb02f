/*
 * Holds one player's PvP ranking entry and the characters on their team, keyed by slot byte.
 * AddCharacter fills or overwrites slots, GetCharacter finds one by character id, and
 * GetTeamGradeImage reads every slot's grade to pick a badge image name.
 */
using System.Collections.Generic;

public class cPvpRank
{
    public long lUserSeq;
    public int iRank;
    public int iTotalUser;
    public int iPoint;
    public string strNick;
    public string strCountry;
    public int iEmblem;
    public e_ArenaRank eArenaRank;
    public bool bDataLoad;
    public Dictionary<byte, cPvpChar> dicCharacter = new Dictionary<byte, cPvpChar>();
    /// <summary>
    /// Scratch tally of characters per grade, cleared and rebuilt on each GetTeamGradeImage call.
    /// </summary>
    private Dictionary<byte, byte> dicTeamGradeCount = new Dictionary<byte, byte>();

    public cPvpRank()
    {

    }

    /// <summary>
    /// For a slot that is already filled, only the character id changes; skin, grade and mastery
    /// keep their old values.
    /// </summary>
    public void AddCharacter(byte btSlot, int iCharacter)
    {
        cPvpChar pvpChar = null;

        if (!dicCharacter.ContainsKey(btSlot))
        {
            pvpChar = new cPvpChar();
            pvpChar.iCharacter = iCharacter;
            dicCharacter.Add(btSlot, pvpChar);
        }
        else
        {
            pvpChar = dicCharacter[btSlot];
            pvpChar.iCharacter = iCharacter;
        }
    }

    /// <summary>
    /// Linear scan that returns the first match in key order; on a miss it returns
    /// CDefine.m_pEmptyPvpChar instead of null.
    /// </summary>
    public cPvpChar GetCharacter(int iCharacter)
    {
        foreach (byte btSlot in dicCharacter.Keys)
        {
            if (dicCharacter[btSlot].iCharacter == iCharacter)
            {
                return dicCharacter[btSlot];
            }
        }

        return CDefine.m_pEmptyPvpChar;
    }

    /// <summary>
    /// Returns the badge for the highest grade from 2 to 6 held by any character. For example,
    /// grades {2, 5, 3} skip the grade-6 check, then count one at grade 5 and return
    /// "image_class_05". With no characters, or only grades outside 2–6, the result is
    /// "image_class_01".
    /// </summary>
    public string GetTeamGradeImage()
    {
        byte iCount = 0;

        dicTeamGradeCount.Clear();

        foreach (byte btSlot in dicCharacter.Keys)
        {
            if (!dicTeamGradeCount.ContainsKey(dicCharacter[btSlot].btGrade))
            {
                dicTeamGradeCount.Add(dicCharacter[btSlot].btGrade, 0);
            }

            dicTeamGradeCount[dicCharacter[btSlot].btGrade]++;
        }

        iCount = 0;
        // Each block sums the counts from its threshold up to 6, so the first nonzero block marks
        // the highest grade present.
        for (byte i = 6; i <= 6; i++)
        {
            if (dicTeamGradeCount.ContainsKey(i))
            {
                iCount += dicTeamGradeCount[i];
            }
        }
        if (iCount >= 1)
            return "image_class_06";

        iCount = 0;
        for (byte i = 5; i <= 6; i++)
        {
            if (dicTeamGradeCount.ContainsKey(i))
            {
                iCount += dicTeamGradeCount[i];
            }
        }
        if (iCount >= 1)
            return "image_class_05";

        iCount = 0;
        for (byte i = 4; i <= 6; i++)
        {
            if (dicTeamGradeCount.ContainsKey(i))
            {
                iCount += dicTeamGradeCount[i];
            }
        }
        if (iCount >= 1)
            return "image_class_04";

        iCount = 0;
        for (byte i = 3; i <= 6; i++)
        {
            if (dicTeamGradeCount.ContainsKey(i))
            {
                iCount += dicTeamGradeCount[i];
            }
        }
        if (iCount >= 1)
            return "image_class_03";

        iCount = 0;
        for (byte i = 2; i <= 6; i++)
        {
            if (dicTeamGradeCount.ContainsKey(i))
            {
                iCount += dicTeamGradeCount[i];
            }
        }
        if (iCount >= 1)
            return "image_class_02";

        return "image_class_01";
    }

    /// <summary>
    /// Per-slot character data; btGrade is the field that drives the team badge.
    /// </summary>
    public class cPvpChar
    {
        public int iCharacter;
        public int iSkin;
        public byte btGrade;
        public byte btMastery;
        public byte btMasterRank;

        public cPvpChar()
        {

        }
    }
}

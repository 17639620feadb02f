/*
 * Holds one ranking entry (rank, user, damage as a BigInteger, display details) whose fields Clear
 * resets to defaults.
 */
using System.Collections.Generic;
using ScottGarland;

public class cCoopRank {
    public int iRank;
    public long lUserSeq;
    public string strNick;
    public string strMark;
    public BigInteger biDamage;
    public string strCountry;
    public int iEmblem;
    public List<int> lstCharacter;
    public long lGuildSeq;

    public cCoopRank() {
        Clear();
    }

    public void Clear() {
        iRank = 0;
        lUserSeq = 0;
        strNick = string.Empty;
        strMark = "00";
        biDamage = 0;
        strCountry = string.Empty;
        iEmblem = 0;
        // The list is never created here, so it stays null after construction; an assigned list is
        // emptied in place rather than replaced.
        if (lstCharacter != null) {
            lstCharacter.Clear();
        }
        lGuildSeq = 0;
    }
}

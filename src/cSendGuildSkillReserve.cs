using System;

/// <summary>A guild-skill reservation start already sent to the server (skill index and start time).</summary>
public class cSendGuildSkillReserve
{
	public int iIndex;
	public DateTime dtTime;
}

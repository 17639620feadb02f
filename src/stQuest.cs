using System.Collections.Generic;

/// <summary>Table row of a quest: what it counts (eAction and its conditions), how many, and its rewards.</summary>
public class stQuest
{
	public int iIndex;
	public CQuestControl.e_Action eAction;
	public CQuestControl.e_QuestType eQuestType;
	public int iLevel;
	public int iCodeName;
	public int iCodeExplain1;
	public string strIcon;
	public int iConditionIndex;
	public int iConditionArea;
	public int iConditionCount;
	public int iConditionClear1;
	public int iConditionClear2;
	public int iConditionClear3;
	public int iConditionClear4;
	public int iConditionClear5;
	public int iConditionClear6;
	public int iConditionClear7;
	public List<cReward> lstReward = new List<cReward>();

	public class cReward
	{
		public int iRewardIndex;
		public int iRewardCount;
	}
}

/// <summary>Formula table kinds (CUnitControl keeps one value list per kind up to count).</summary>
public enum e_FormulaType
{
	azitNeedUpgradeGold,
	azitPlusGold,
	characterLevelUpGold,
	skillLevelStatsIncrease,
	stageMonsterHP,
	stageMonsterAttack,
	stageMonsterDefence,
	stageMonsterGold,
	stageReturnPoint,
	stageReturn2xRuby,
	count,
}

/*
 * Holds one monster skill set: skill indices grouped by how they start (by time, by repeating
 * cycle, by HP value, or by a single event), plus passive skill indices and a page number. It only
 * stores data and has no logic.
 */
using System.Collections.Generic;

public struct stMonsterSkillSet
{
	public enum e_CycleMode
		{
		plus_delta_time =0,
		diff_time,
		}
	

	public int iIndex;
	public int iPage;
	public List<stTimeSkill> lstTimeSkill;
	public List<int> lstPassive;
	public e_CycleMode eCycleMode;

	public struct stTimeSkill
	{
		public stTimeSkill(int _iSkill, float _fTime)
		{
			iSkill = _iSkill;
			fTime=_fTime;
		}
		public int iSkill;
		public float fTime;
	};

	public List<stActive> lstActive;
	/// <summary>
	/// Pairs one cycle value with the list of skill indices it covers. lstActive can hold several
	/// such groups, each with its own cycle.
	/// </summary>
	public struct stActive
	{
		public float fCycle;
		public List<int> lstSkill;
	}

	public List<stHPSkill> lstHPSkill;
	public struct stHPSkill
	{
		public stHPSkill(int _iSkill, float _fHP)
		{
			iSkill = _iSkill;
			fHP=_fHP;
		}
		public int iSkill;
		public float fHP;
	};

	public List<int>	lstCreateUseSkill;
	public int 	iHitUseSkill;
	public int iDieUseSkill;
	public int iCriticalUseSkill;
	public stHittedSkill[] sHittedSkill;
	public int iLinkSkill;
	public int iCountUseSkill;
	public int iCountUseCount;
	public int iCountUseTarget;
	public int iFuryAttSkill;
}

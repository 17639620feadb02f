using UnityEngine;
using System;

public struct stMapRegen
{
	public enum e_MoveAI
	{
		none,			//없음
		moveDown,		//아래로 일직선으로 내려감.
		path,			//정해진 기본 경로.
		patrol,			//정해진 지형 안에서 정해진 포인터 사이를 왔다갔다함.
		roaming,		//정해진 지형 안에서 왔다갔다함.
		reTarget,		//리젠지역에서 일정 범위 내에 적이 진입하면 적을 따라 움직여다가 일정 시간 후에 원래 위치로 복귀.
		escape,			//타겟지점 안에 들어와도 진행 방향을 유지하고, return위치까지 오면 초기 위치로 돌아감.
	}

	public enum e_PathAction
	{
		none,			//추가 액션 없음
		stop,			//이동 멈춤.
		attack,			//가장 가까이 있는 적을 공격.
		remove,			//몬스터 사라짐.
		skill,			//타겟팅 스킬 작동.
		moveAIChange,	//몬스터함수 호출 :By Insert Stop
		moveRegenPoint,	//리젠 위치로 복귀. :By Insert Stop
		etc,			//Action 몬스터함수 호출 :By Insert Stop
	}

	public enum e_RegenType
	{
		reSpawn,			//몬스터 죽으면 다시 등장
		spawn,				//다 잡으면 다시 등장
		once,				//한번만등장
		// reSpawn's rule: the next monster comes regenTime after the last one is gone or dead.
		wave = reSpawn,
	}

	public string strIndex;
	public bool bWave;
	public string strChild;
	public e_MoveAI eMoveAI;
	public Vector3 v3Position;	//시작위치
	public float fRange;		//이동 길이.
	public float fRoamingRange;	//이동 범위.
	public e_PathAction ePathAction;
	public float fPathActionTime;	//ePathAction을 할때 계속 머물러있을 수 있는 시간. 이후에 destroy처리
	/// <summary>
	/// Read differently depending on eMoveAI, so check the move type before changing how this is
	/// used.
	/// </summary>
	public float fReTargetTime;//path일때 : fPathActionTime동안 타겟을 따라다님. reTarget일때 : 리타겟지점으로 되돌아옴.
	public e_MoveAI eMoveAIChange;
	public string strRetargetIndex;
	public int iSkillIndex;
	public Vector3 v3CreateRotation;
	public string strRegenEffect;

	/// <summary>
	/// Copies every field one by one; a field added to the struct must be added here too or copies
	/// will keep their old value.
	/// </summary>
	public void Copy(stMapRegen _stMapRegen)
	{
		strIndex = _stMapRegen.strIndex;
		bWave = _stMapRegen.bWave;
		strChild = _stMapRegen.strChild;
		eMoveAI = _stMapRegen.eMoveAI;
		v3Position = _stMapRegen.v3Position;
		fRange = _stMapRegen.fRange;
		fRoamingRange = _stMapRegen.fRoamingRange;
		ePathAction = _stMapRegen.ePathAction;
		fPathActionTime = _stMapRegen.fPathActionTime;
		fReTargetTime = _stMapRegen.fReTargetTime;
		eMoveAIChange = _stMapRegen.eMoveAIChange;
		strRetargetIndex = _stMapRegen.strRetargetIndex;
		iSkillIndex = _stMapRegen.iSkillIndex;
		v3CreateRotation = _stMapRegen.v3CreateRotation;
		strRegenEffect = _stMapRegen.strRegenEffect;
	}
}

public struct stSetMonster
{
	public int iIndex;
	public int iSet;
	public int iRotationRound;
	public int iStart;
	public int iMulti;

	/// <summary>
	/// Decides whether this monster group takes part in the given round.
	/// </summary>
	public bool IsNowProcess(int iRound)
	{
		// Zero in either field turns the group off for every round; a zero iMulti would also throw
		// on the modulo below.
		if (iStart == 0 || iMulti == 0)
		{
			return false;
		}

		if (iRound < iStart)
		{
			return false;
		}

		// Active on iStart and every iMulti-th round after it: iStart 3, iMulti 2 gives rounds 3,
		// 5, 7. A negative iMulti still works, since the remainder's sign follows the dividend.
		return ((iRound - iStart) % iMulti == 0);
	}
}

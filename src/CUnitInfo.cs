using UnityEngine;
using ScottGarland;

/// <summary>
/// 유닛 정보: what every unit (hero, pet, monster) carries in battle: stats, HP, state flags,
/// who it hits and who hits it, and the times of its invincibility windows.
/// </summary>
public class CUnitInfo
{
    // 능력치
    public BigInteger biAttack = BigInteger.Zero;
    public BigInteger biDeffence = BigInteger.Zero;
    public BigInteger biHP = BigInteger.Zero;
    public BigInteger biMaxHP = BigInteger.Zero;
    public BigInteger biTargetHP = BigInteger.Zero;
    public float fFlyPos;
    public long lGUID;

    // 상태
    public bool bAttacked;
    public bool bCyonicGrip;
    public bool bDieEvent;
    public bool bDied;
    public bool bHitted;
    public bool bMotionStop;
    public bool bNet;
    public bool bRevival;
    public bool bRevivalIng;
    public bool bRoll;
    public bool bSilence;
    public bool bSkillUnbeatAble;
    public int iBlindAttack;
    public float fDieTime;

    // 공격 / 피격 대상
    public int iAttackUnitIndex;
    public int iAttackedUnitIndex;
    public int iAttackedMissileIndex;
    public int iAttackedSkillIndex;
    public int iTargetUnitIndex;
    public float fAttackUnitTime;
    public float fAttackedUnitTime;
    public float fTargetUnitTime;

    // 무적 시간
    public float fUnBeatableTime;
    public float fUnBeatableFinalShot;
    public float fUnBeatableHanjoRoll;
    public float fUnBeatableHanjoRollInvisible;

    /// <summary>
    /// Clears the per-battle state (flags, targets, invincibility windows); stats and HP stay.
    /// </summary>
    public void OnDestroy()
    {
        bAttacked = false;
        bCyonicGrip = false;
        bHitted = false;
        bMotionStop = false;
        bNet = false;
        bRoll = false;
        bSilence = false;
        bSkillUnbeatAble = false;
        iBlindAttack = 0;

        iAttackUnitIndex = 0;
        iAttackedUnitIndex = 0;
        iAttackedMissileIndex = 0;
        iAttackedSkillIndex = 0;
        iTargetUnitIndex = 0;
        fAttackUnitTime = 0f;
        fAttackedUnitTime = 0f;
        fTargetUnitTime = 0f;

        fUnBeatableTime = 0f;
        fUnBeatableFinalShot = 0f;
        fUnBeatableHanjoRoll = 0f;
        fUnBeatableHanjoRollInvisible = 0f;
    }
}

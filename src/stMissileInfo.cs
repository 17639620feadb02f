using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A row of the missile table: how a missile flies, what it looks and sounds like, how it hits
/// and what it sets off.
/// </summary>
public struct stMissileInfo
{
    public enum e_Type
    {
        straight = 0,
        straight_down,
        trajectory,
        guided,
        turnguided,
        follow,
        bezier,
        bezierTrajectory,
        boomerang,
        cluster,
        spriral,
        laser,
        arrowShower,
    }

    public enum e_Direction
    {
        front = 0,
        target,
        targetPosition,
        player,
        selfPosition,
        worldPosition,
    }

    public enum e_Destroy
    {
        impossible = 0,
        ground,
        ground_creash,
    }

    public enum e_KeepType
    {
        none = 0,
        ground,
        keep2x,
    }

    public enum e_damageType
    {
        NONE = 0,
        DOT,
        POISON,
    }

    public enum e_SpecialType
    {
        none = 0,
        forceField,
        summonWave,
    }

    public enum e_SpecialInvoke
    {
        none = 0,
        foceField_start,
        foceField_duration,
        summonWave_parabolicGround,
        summonWave_parabolicGroundAndHit,
    }

    /// <summary>
    /// How the flight time maps onto the path: even, speeding up or slowing down.
    /// </summary>
    public enum MISSILEVELTYPE
    {
        NORMAL = 0,
        ADD,
        SUB,
        ADD2,
        SUB2,
    }

    public int iIndex;
    public string strName;
    public e_Type eType;
    public e_Direction eDirection;
    public e_Destroy eDestroy;
    public e_KeepType eKeepType;
    public e_damageType eDamageType;
    public e_SpecialType eSpecialType;
    public e_SpecialInvoke eSpecialInvoke;
    public MISSILEVELTYPE eMissileLevelType;

    // 비행
    public bool bGuid;
    public bool bDirectAttack;
    public float fGroundPosition;
    public float fFirstAccel;
    public float fFirstUnAccel;
    public float fDistance;
    public float fSpeedS;
    public float fSpeedMS;
    public float fRandPos;
    public float fDegree;
    public float fOffSet;
    public Vector3 v3AddRotation;
    public Vector3 v3Target;
    public Vector3 v3StartPosition;
    public string strStartBipPosition;

    // 여러 발
    public byte btCount;
    public byte btIntervalType;
    public Vector3 v3Interval;
    public float fDiffDelayTime;
    public float fFirstDelayTime;
    public byte btFirstDelayPos;
    public float fEndDelayTime;

    // 타격
    public float fAttackFactor;
    public float fHitRange;
    public float fHitTime;
    public int iMaxHit;

    // 외형, 소리
    public string strModelFile;
    public float fModelSize;
    public string strTextureFile;
    public float fShadowScale;
    public string strColor;
    public string strWarningFile;
    public float fWarningTime;
    public float fWarningScale;
    public string strExplosionFile;
    public float fExplosionTime;
    public float fExplosionScale;
    public string strLaunchSound;
    public string strExplosionSound;

    // 폭발, 특수
    public List<int> lstExplosionMissile;
    public List<float> lstExplosionTime;
    public float fSpecialInterval;
    public string strSpecialEffect;
    public List<float> lstSpecialValue;

    /// <summary>
    /// The offset of missile i of a volley: interval type 0 spreads the volley evenly around the
    /// middle, any other type lines it up one interval after another.
    /// </summary>
    public Vector3 CalcInterval(byte i)
    {
        if (btIntervalType == 0)
            return v3Interval * (i - (btCount - 1) * 0.5f);

        return v3Interval * i;
    }
}

/*
 * Holds the base state and shared motion helpers for a projectile whose position lives in a CMove
 * and whose look lives in a CVisual. Subclasses implement Update to place pMove for the current
 * m_fScaledTime; CMissileStraightXZ does this by straight interpolation on x and z. pMove,
 * pVisual, lstManager, v3EndPos and fDurationTime must be set before CalcTime, which reads them.
 * CalcTime places the missile at its start, derives m_fPower from distance over duration and faces
 * the missile toward the end. Per-frame helpers then adjust orientation, outline and tint, navmesh
 * height or a bounce path, and the collision processes attached here can be toggled together.
 */
using System.Collections.Generic;
using UnityEngine;
//=================================================================================== 
public abstract class CMissile
{
    /// <summary>
    /// Half period of the color flash in seconds. One full fade cycle takes twice this value.
    /// </summary>
    private  float                       m_fChangeTime = 0.5f;
    /// <summary>
    /// Seconds accumulated within the current flash cycle, reset once it passes 2 * m_fChangeTime.
    /// </summary>
    private  float                       m_fColorTime;
    //=================================================================================== 
    protected  float                     m_fStartTime;
    protected  float                     m_fEndTime;
    protected  float                     m_fMoveEndTime;
    protected  float                     m_fDurationTime;
    protected  float                     m_fUpdateTime;
    /// <summary>
    /// Progress value read by Update, GetVelocity and UpdateRotation. StraightXZ reaches v3EndPos
    /// at 1 and does not clamp, so values above 1 overshoot.
    /// </summary>
    protected  float                     m_fScaledTime;

    protected  int                       m_iIndex;                  // 인덱스 ( 어디서든지 셋팅 가능 하도록! )
    protected  int                       m_iMissileIndex;
    //======= 이펙트 ==========================
    protected  Vector3                    m_v3RelativePosition;
    protected  Vector3                    m_v3AbsolutePosition;
    //======= 미사일 ==========================
    protected  float                     m_fPower;
    protected  int                       m_iSkillIndex;

    /// <summary>
    /// Visual index passed to the visual manager when CalcTime resets and sets the rotation.
    /// </summary>
    protected  short                     m_sVisualIndex;
    protected  CMove                     m_pMove;
    protected  CVisual                   m_pVisual;
    protected  CVisual                   m_pObjectShadowVisual;

    /// <summary>
    /// Missile definition read here for keep type, move type, color name, level curve, spin and
    /// target offset.
    /// </summary>
    protected  stMissileInfo             m_sMissileInfo;   // 미사일 정보
    protected  CUnit                     m_pUnit;          // 미사일 소유 유닛

    // 미사일이 날라 가기 까지 대기 시간 
    protected  float                     m_fHitTime;

    protected  float                     m_fWarningTime;
    private    CVisual                   m_pDangerMark;

    protected  Vector3                    m_v3StartPos;
    protected  Vector3                    m_v3EndPos;
    protected  float                     m_fDistance;	
    private    List<CManager>            m_lstManager;

    private    bool                      m_bLaunchSound;
    private    bool                      m_bLaunchEnable;
    // 미사일 바운드 여부
    private    bool                      m_bBounding;
    /// <summary>
    /// When set, the missile stays where it starts. CalcTime puts the end 0.001 above the start,
    /// and UpdateRotation does not derive facing from movement.
    /// </summary>
    private    bool                      m_bSelfPosition;
    private    bool                      m_bWarning;

    // 미사일로 소환된 몬스터인지 여부
    private    bool                      m_bSummonWaveMonster;
    private    bool                      m_bParentMissile;
    private    bool                      m_bThePause;
    private    bool                      m_bCalcFirstDelayPos;
    // 미사일 삭제 예약
    private    bool                      m_bRemove;
    // 미사일 폭발 여부 ( 다발성 )
    private    List<bool>                m_lstLaunchExplosion;

    private    CMissile                  m_pParentMissile;

    protected  string                    m_strLaunchSound = string.Empty;
    protected  string                    m_strStartPosition = string.Empty;
    protected  Vector3                   m_v3Interval;
    private    Vector3                   m_v3Target;
    private    short                     m_sWarningVisualIndex;

    protected  Vector2                   m_v2RandPos;

    protected  float                     m_fFirstAccel;

    /// <summary>
    /// Created together with the missile, so AddCollisionProcess and EnableAllCollision never see a
    /// null list.
    /// </summary>
    protected  List<CCollisionProcess>   m_lstCollisionProcess = new List<CCollisionProcess>();

    /// <summary>
    /// Once set, CalcTime returns without moving or reorienting the missile.
    /// </summary>
    private    bool                      m_bBlow;
    //=================================================================================== 
    public        abstract    void Update();

    //=================================================================================== 
    public  void    UpdateRotation() 
    {
        // Zero vectors are treated as unset positions, and a zero step is skipped because
        // LookRotation needs a non-zero direction.
        if( false == m_bSelfPosition &&
            m_pMove.vPrePosition != Vector3.zero && 
            m_pMove.vPosition != Vector3.zero && 
            m_pMove.vPosition - m_pMove.vPrePosition != Vector3.zero )
        {
            m_pMove.vRotation = Quaternion.LookRotation( m_pMove.vPosition - m_pMove.vPrePosition ).eulerAngles;
        }
        // Spin is applied on every call, even for self-positioned missiles. The code adds
        // v3AddRotation * 360 * m_fScaledTime degrees, so at scaled time 0.5 a v3AddRotation.y of
        // 1 adds 180 degrees in that call.
        m_pMove.vRotation += m_sMissileInfo.v3AddRotation * 360.0f * m_fScaledTime;
    }
    //=================================================================================== 
    public void UpdateColor()
    {
        // No color name means no tint work at all, and visuals using the "Outlined/Toon2" shader
        // are left alone.
        if(string.IsNullOrEmpty(m_sMissileInfo.strColor) == true)
        {
            return;
        }
        // Manager must return the visual manager for MI_START_INIT, so lstManager has to be set
        // and long enough before this runs.
        CVisualManager pVisualManger = (CVisualManager)(Manager( CManager.EManagerID.MI_START_INIT ));
        if (pVisualManger.GetShaderName(m_pVisual.sVisualIndex) == "Outlined/Toon2")
        {
            return;
        }
        // Unlisted names keep white with full outline alpha and are still sent to the shader
        // below.
        Color color = Color.white;
        Color outlineColor = Color.white;
        switch (m_sMissileInfo.strColor)
        {
            case "black":
                color = Color.black;
                outlineColor = Color.black;
                break;
            case "blue":
                color = Color.blue;
                outlineColor = Color.blue;
                break;
            case "clear":
                color = Color.clear;
                outlineColor = Color.clear;
                break;
            case "cyan":
                color = Color.cyan;
                outlineColor = Color.cyan;
                break;
            case "gray":
                color = Color.gray;
                outlineColor = Color.cyan;
                break;
            case "green":
                color = Color.green;
                outlineColor = Color.green;
                break;
            case "grey":
                color = Color.grey;
                outlineColor = Color.grey;
                break;
            case "magenta":
                color = Color.magenta;
                outlineColor = Color.magenta;
                break;
            case "red":
                color = Color.red;
                outlineColor = Color.red;
                break;
            case "white":
                color = Color.black;
                outlineColor = Color.black;
                break;
            case "yellow":
                color = Color.yellow;
                outlineColor = Color.yellow;
                break;
            default:
                break;
        }
        // Cycle example with m_fChangeTime 0.5: the timer runs from 0 to just past 1 second, then
        // resets to 0.
        m_fColorTime += Time.deltaTime;
        if(m_fChangeTime * 2 < m_fColorTime)
        {
            m_fColorTime = 0.0f;
        }

        // First half: t = m_fColorTime / m_fChangeTime rises from 0 to 1, and outline alpha is 1 -
        // t, so the outline fades out. At 0.25 s, t is 0.5 and alpha is 0.5.
        if (m_fColorTime < m_fChangeTime)
        {            
            switch (m_sMissileInfo.strColor)
            {
                case "black":                    
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "blue":
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "clear":
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "cyan":
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "gray":
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "green":
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "grey":
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "magenta":
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "red":
                    // Red also raises green and blue with t, moving from pure red toward white.
                    // Yellow does the same with blue only.
                    color.g = color.b = m_fColorTime / m_fChangeTime;
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "white":
                    // "white" ramps an emission gray from 0 up to 0.3 across the half cycle.
                    color.r = color.g = color.b = (m_fColorTime / m_fChangeTime) * 0.3f;
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "yellow":
                    color.b = m_fColorTime / m_fChangeTime;
                    outlineColor.a = m_fColorTime / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Second half: (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime falls
            // from 1 to 0, so outline alpha climbs back. At exactly 0.5 s the ratio is 1 and alpha
            // 0; at 0.75 s the ratio is 0.5.
            switch (m_sMissileInfo.strColor)
            {
                case "black":
                    outlineColor.a = (m_fChangeTime - (m_fColorTime  - m_fChangeTime ))  / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "blue":
                    outlineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "clear":
                    outlineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "cyan":
                    outlineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "gray":
                    outlineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "green":
                    outlineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "grey":
                    outlineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "magenta":
                    outlineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "red":
                    color.g = color.b = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "white":
                    color.r = color.g = color.b = ((m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime) * 0.3f;
                    outlineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                case "yellow":
                    color.b = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = (m_fChangeTime - (m_fColorTime - m_fChangeTime)) / m_fChangeTime;
                    outlineColor.a = 1 - outlineColor.a;
                    break;
                default:
                    break;
            }
        }

        // "white" drives _EmissionColor and every other name drives _TintColor. Both use the
        // "FB/CharacterCutOff" shader with outline width 0.001.
        if (m_sMissileInfo.strColor == "white")
        {
            pVisualManger.ChangeShaderColor(m_pVisual.sVisualIndex, "FB/CharacterCutOff", "_EmissionColor", color,
                                             "_OutlineColor", outlineColor, "_OutlineWidth", 0.001f, false);
        }
        else
        {
            pVisualManger.ChangeShaderColor(m_pVisual.sVisualIndex, "FB/CharacterCutOff", "_TintColor", color,
                "_OutlineColor", outlineColor, "_OutlineWidth", 0.001f, false);
        }
    }

    //=================================================================================== 
    float GetHeight()
    {
        // Checks for a box, then a sphere, then a capsule collider and uses the first one found:
        // box size.y, sphere radius or capsule height. Returns 0 when pVisual's object has none of
        // them.
        BoxCollider boxCollider = (BoxCollider)pVisual.pGameObject.GetComponent(typeof(BoxCollider));
        if (boxCollider != null)
        {
            return boxCollider.size.y;
        }

        SphereCollider sphereCollider = (SphereCollider)pVisual.pGameObject.GetComponent(typeof(SphereCollider));
        if (sphereCollider != null)
        {
            return sphereCollider.radius;
        }

        CapsuleCollider capsuleCollider = (CapsuleCollider)pVisual.pGameObject.GetComponent(typeof(CapsuleCollider));
        if (capsuleCollider != null)
        {
            return capsuleCollider.height;
        }

        return 0;
    }

    //=================================================================================== 
    public void UpdateGround()
    {
        // Only missiles with the ground keep type follow the navmesh; others keep their height.
        if (sMissileInfo.eKeepType == stMissileInfo.e_KeepType.ground)
        {
            Vector3 pos = Vector3.zero;

            // Searches up to 100 units around the current position on all navmesh areas, writing
            // the result into the shared CDefine.pNavMeshHit.
            if (UnityEngine.AI.NavMesh.SamplePosition(m_pMove.vPosition, out CDefine.pNavMeshHit, 100.0f, UnityEngine.AI.NavMesh.AllAreas))
                pos = CDefine.pNavMeshHit.position;

            // A sample exactly at the origin is treated like no sample, and y is left unchanged.
            if (pos != Vector3.zero)
            {
                // Height becomes the navmesh surface plus v3Target.y as an offset; x and z are not
                // touched.
                m_pMove.vPosition.y = pos.y + m_sMissileInfo.v3Target.y;
                return;
            }
        }
    }

    //=================================================================================== 
    public bool UpdateBound()
    {
        // The ray starts GetHeight() below the missile and may travel y + 100 units downward.
        Ray ray = new Ray(m_pMove.vPosition + new Vector3(0, -GetHeight(), 0), Vector3.down);
        RaycastHit hit;
        Physics.Raycast(ray, out hit, m_pMove.vPosition.y + 100.0f);
        // No hit means no surface below, and the missile does not bounce in this call.
        if( null == hit.transform )
        {
            return  false;
        }
        CDefine.DebugLog(m_pMove.vPosition.y + "  :  " + hit.point.y + " : " + hit.transform.name);
        if( null == hit.collider )
        {
            return  false;
        }
        // Bouncing latches: once the missile is below the hit point, it stays in bounce mode on
        // later calls until bBounding is cleared through the property.
        if( false == m_bBounding )
        {
            if(m_pMove.vPosition.y < hit.point.y )
            {
                m_bBounding = true;   
            }
        }
        if( false == m_bBounding)
        {
            return  false;
        }
        // Bounce step: a fixed speed of 30 with constant angle terms on x, y and z, and gravity
        // CDefine.GT subtracted from y as 0.5 * GT * dt squared on each call.
        m_pMove.vPosition.x = (30.0f * Mathf.Cos(30.0f) * Time.deltaTime) + m_pMove.vPosition.x;
        m_pMove.vPosition.y = (30.0f * Mathf.Sin(30.0f) * Time.deltaTime ) - (0.5f * CDefine.GT * Time.deltaTime * Time.deltaTime) + m_pMove.vPosition.y;
        m_pMove.vPosition.z = (30.0f * Mathf.Sin(30.0f) * Time.deltaTime) + m_pMove.vPosition.z;

        return  true;	
    }

    //=================================================================================== 

    public List<CManager> lstManager { get { return m_lstManager; } set { m_lstManager = value; } }
    /// <summary>
    /// Indexes the list by the enum's integer value. Returns null when no list is set or when the
    /// id is at or beyond the list's count.
    /// </summary>
    public CManager Manager( CManager.EManagerID eManagerID )
    {
        if(null == m_lstManager)
        {
            return  null;
        }
        if( eManagerID < (CManager.EManagerID)(m_lstManager.Count))
        {
            return m_lstManager[(int)eManagerID];
        }
        return  null;
    }

    //=================================================================================== 
    public void CalcTime(Vector3 v3Start)
    {
        // A missile already flagged Blow keeps its current position, power and facing.
        if(Blow == true)
        {
            return;
        }
        // The visual, the move and the start point all snap to v3Start in one chained assignment.
        m_pVisual.pTransform.position = m_pMove.vPosition = m_v3StartPos = v3Start;
        m_fDistance = Vector3.Distance(m_v3StartPos, m_v3EndPos);
        // Power is distance per unit of duration: 10 units over fDurationTime 2 gives 5. A zero
        // duration makes it infinite, or NaN when the distance is also 0.
        m_fPower = (float)(m_fDistance / m_fDurationTime);

        // Self-positioned missiles replace the end with a point 0.001 above the start and a power
        // of 0.001, so start and end never coincide.
        if(m_bSelfPosition == true)
        {
            m_v3EndPos = m_v3StartPos;
            m_v3EndPos.y += 0.001f;
            m_fPower = 0.001f;
        }
        
        // Straight missiles are flattened after power is computed, so m_fPower still reflects the
        // 3D distance.
        if( m_sMissileInfo.eType == stMissileInfo.e_Type.straight )
        {
            m_v3EndPos.y = m_v3StartPos.y; 
        }
        // Uses the same zero checks as UpdateRotation. The facing is also pushed to the visual
        // manager after its rotation is reset.
        if( m_bSelfPosition == false  &&
            m_v3StartPos != Vector3.zero && 
            m_v3EndPos != Vector3.zero && 
            m_v3EndPos - m_v3StartPos != Vector3.zero )
        {
            m_pMove.vRotation = Quaternion.LookRotation( m_v3EndPos - m_v3StartPos ).eulerAngles;

            CVisualManager pVisualManger = (CVisualManager)(Manager( CManager.EManagerID.MI_START_INIT ));
            pVisualManger.ResetRotation(m_sVisualIndex);
            pVisualManger.SetRotation(m_sVisualIndex, m_pMove.vRotation);
            
        }
    }

    //=================================================================================== 
    protected float GetVelocity()
    {
        // Maps m_fScaledTime s to a progress factor: NORMAL gives s, ADD s², SUB s(1.5 - 0.5s),
        // ADD2 s³ and SUB2 s(2 - s). At s = 0.5 these give 0.5, 0.25, 0.625, 0.125 and 0.75, all
        // five give 1 at s = 1, and unlisted types give 0.
        float fVelocity = 0.0f;
        switch( m_sMissileInfo.eMissileLevelType )
        {
            case stMissileInfo.MISSILEVELTYPE.NORMAL:
                fVelocity = m_fScaledTime;
                break;
            case stMissileInfo.MISSILEVELTYPE.ADD:
                fVelocity = m_fScaledTime * m_fScaledTime;
                break;
            case stMissileInfo.MISSILEVELTYPE.SUB:
                fVelocity = m_fScaledTime * (1.5f - (m_fScaledTime * 0.5f));
                break;
            case stMissileInfo.MISSILEVELTYPE.ADD2:
                fVelocity = m_fScaledTime * m_fScaledTime * m_fScaledTime;
                break;
            case stMissileInfo.MISSILEVELTYPE.SUB2:
                fVelocity = m_fScaledTime * (2.0f - m_fScaledTime);
                break;
        }
        return  fVelocity;
    }

    //=================================================================================== 
    public Vector3 GetDirection( Vector3 _dir )
    {
        // The argument is a point, and the result is the unit vector from it to v3EndPos. When the
        // point equals the end, the point itself is returned unnormalized.
        Vector3 dir = _dir;
        dir.x = m_v3EndPos.x - _dir.x;
        dir.z = m_v3EndPos.z - _dir.z;
        dir.y = m_v3EndPos.y - _dir.y;
        if( dir.x == 0 && dir.y == 0 && dir.z == 0 )
        {
            return _dir;
        }
        dir.Normalize();
        return  dir;        
    }

    //===================================================================================
    protected  Vector3    GetCurPos( Vector3 _pos, float fVelocity )
    {
        // Direction always runs from v3StartPos to the end, whatever _pos is, and the step is
        // m_fPower * fVelocity along it. With power 5, velocity 0.5 and direction (1,0,0), x grows
        // by 2.5.
        Vector3 dir = GetDirection( m_v3StartPos );
        Vector3 cpos = Vector3.zero;        
        cpos.x = _pos.x + dir.x * m_fPower * fVelocity;
        cpos.y = _pos.y + dir.y * m_fPower * fVelocity;
        cpos.z = _pos.z + dir.z * m_fPower * fVelocity;
        return  cpos;      
    }


    //===================================================================================
    public  void    AddCollisionProcess(CCollisionProcess pCollisionProcess)
    {
        m_lstCollisionProcess.Add(pCollisionProcess);
    }
    //===================================================================================
    public  void    EnableAllCollision(bool bValue)
    {
        // Passes 0 as the second argument to every process.
        for (int i = 0; i < m_lstCollisionProcess.Count; ++i) 
        { 
            m_lstCollisionProcess[i].EnableCollider(bValue, 0); 
        }
    }
    //===================================================================================
    public  List<CCollisionProcess>  GetAllCollision()
    {
        // Returns the live list, so changes made by the caller affect this missile.
        return  m_lstCollisionProcess;
    }
    //===================================================================================
    public  float    fStartTime { get { return m_fStartTime; } set { m_fStartTime = value; } }
    public  float    fEndTime { get { return m_fEndTime; } set { m_fEndTime = value; } }
    public  float    fMoveEndTime { get { return m_fMoveEndTime; } set { m_fMoveEndTime = value; } }
    public  float    fDurationTime { get { return m_fDurationTime; } set { m_fDurationTime = value; } }
    public  float    fScaledTime { get { return m_fScaledTime; } set { m_fScaledTime = value; } }
    public  float    fUpdateTime { get { return m_fUpdateTime; } set { m_fUpdateTime = value; } }

    public  int      iIndex { get { return m_iIndex; } set { m_iIndex = value; } }
    public  short    sVisualIndex { get { return m_sVisualIndex; } set { m_sVisualIndex = value; } }

    public  int      iMissileIndex { get { return m_iMissileIndex; } set { m_iMissileIndex = value; } }

    public  string   strLaunchSound { get { return m_strLaunchSound; } set { m_strLaunchSound = value; } }
    public  string   strStartPosition { get { return m_strStartPosition; } set { m_strStartPosition = value; } }
    //===================================================================================
    // 이펙트
    public  Vector3   v3RelativePosition { get { return m_v3RelativePosition; } set { m_v3RelativePosition = value; } }
    public  Vector3   v3AbsolutePosition { get { return m_v3AbsolutePosition; } set { m_v3AbsolutePosition = value; } }
    //===================================================================================
    // 미사일
    public  float    fPower { get { return m_fPower; } set { m_fPower = value; } }
    public  int      iSkillIndex { get { return m_iSkillIndex; } set { m_iSkillIndex = value; } }

    public  CMove      pMove { get { return m_pMove; } set { m_pMove = value; } }
    public  CVisual    pVisual { get { return m_pVisual; } set { m_pVisual = value; } }
    public  CVisual    pObjectShadowVisual { get { return m_pObjectShadowVisual; } set { m_pObjectShadowVisual = value; } }

    public  stMissileInfo    sMissileInfo { get { return m_sMissileInfo; } set { m_sMissileInfo = value; } }
    public  Vector3          v3StartPos { get { return m_v3StartPos; } set { m_v3StartPos = value; } }
    public  Vector3          v3EndPos { get { return m_v3EndPos; } set { m_v3EndPos = value; } }
    public  float            fDistance { get { return m_fDistance; } set { m_fDistance = value; } }

    public  CUnit            pUnit { get { return m_pUnit; } set { m_pUnit = value; } }
    public  bool             bBounding { get { return m_bBounding; } set { m_bBounding = value; } }

    public  float            fHitTime { get { return m_fHitTime; } set { m_fHitTime = value; } }

    public  CVisual          pDangerMark { get { return m_pDangerMark; } set { m_pDangerMark = value; } }

    public  bool              bLaunchSound { get { return m_bLaunchSound; } set { m_bLaunchSound = value; } }
    public  bool              bLaunchEnable { get { return m_bLaunchEnable; } set { m_bLaunchEnable = value; } }
    public  bool              bSelfPosition { get { return m_bSelfPosition; } set { m_bSelfPosition = value; } }

    public  float            fWarningTime { get { return m_fWarningTime; } set { m_fWarningTime = value; } }
    public  bool             bWaring { get { return  m_bWarning; } set { m_bWarning = value; } }
    public  bool             bSummonWaveMonster { get { return m_bSummonWaveMonster; } set { m_bSummonWaveMonster = value; } }

    public  bool             bParentMissile { get { return m_bParentMissile; } set { m_bParentMissile = value; } }
    public  List<bool>       lstLaunchExplosion { get { return m_lstLaunchExplosion; } set { m_lstLaunchExplosion = value; } }

    public  bool             bThePause { get { return m_bThePause; } set { m_bThePause = value; } }
    public  bool             bCalcFirstDelayPos { get { return m_bCalcFirstDelayPos; } set { m_bCalcFirstDelayPos = value; } }

    public bool              bRemove { get { return m_bRemove; } set { m_bRemove = value; } }

    public CMissile          pParentMissile { get { return m_pParentMissile; } set { m_pParentMissile = value; } }

    public Vector3            v3Interval { get { return m_v3Interval; } set { m_v3Interval = value; } }

    public Vector3            v3Target { get { return m_v3Target; } set { m_v3Target = value; } }

    public short             sWarningVisualIndex { get { return m_sWarningVisualIndex; } set { m_sWarningVisualIndex = value; } }

    public Vector2           v2RandPos { get { return m_v2RandPos; } set { m_v2RandPos = value; } }

    public bool              Blow { get { return m_bBlow; } set { m_bBlow = value; } }
}
//===================================================================================
public class CMissileStraightXZ : CMissile
{
    //===================================================================================
    public   CMissileStraightXZ()
    {
    }
    //=================================================================================== 
    public override void Update()
    {
        // Equal start and end leave nothing to move, so the position is left as is.
        if(m_v3StartPos == m_v3EndPos)
        {
            return;
        }
        // Linear interpolation on x and z only; y is not changed here. From start (0,_,0) to end
        // (8,_,4) at scaled time 0.25, this gives x 2 and z 1.
        m_pMove.vPosition.x = m_v3StartPos.x + ((m_v3EndPos.x - m_v3StartPos.x) * m_fScaledTime);
        m_pMove.vPosition.z = m_v3StartPos.z + ((m_v3EndPos.z - m_v3StartPos.z) * m_fScaledTime);        
    }
}

/*
 * Keeps a unit in one animator state: once SetAnim supplies the unit and state, each Update
 * re-applies that state whenever the unit's current state differs; with no unit set, it does
 * nothing.
 */
using UnityEngine;

public class CLockAnimState : MonoBehaviour
{
    //Private
    private CUnit m_pUnit;
    private CAnimatorController.e_State m_eState;

    //Default
    void Start()
    {
    }

    //Update
    public void Update()
    {
        if(m_pUnit == null)
            return ;

        CAnimatorController.e_State _state = m_pUnit.GetAnimState();

        if(_state == m_eState)
        {
        }
        else
        {
            m_pUnit.SetAnimState((int)m_eState, false);
        }
    }

    //Access
    public void SetAnim(CUnit pUnit, CAnimatorController.e_State eState)
    {
        m_pUnit = pUnit;
        m_eState = eState;
    }
}

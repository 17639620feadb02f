/*
 * Condition that is always met, returning true on every check.
 */
using UnityEngine;

public class CMapConNone : CMapCondition {

	public CMapConNone() {
		m_eCondition = e_Condition.none;
	}

	public override bool Condition( CGameMain pGameMain ) {

		return true;
	}
}

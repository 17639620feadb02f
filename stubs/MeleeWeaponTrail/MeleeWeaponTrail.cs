// Stand-in for the MeleeWeaponTrail kit: no trail is drawn; Emit keeps whether it is emitting.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	public bool Emit = false;
}

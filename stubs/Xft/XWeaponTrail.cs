// Stand-in for the Xft weapon-trail kit's XWeaponTrail: no trail is drawn; it keeps whether it is showing.
using UnityEngine;

namespace Xft
{
	public class XWeaponTrail : MonoBehaviour
	{
		public void Init() { }
		public void Activate() { gameObject.SetActive(true); }
		public void Deactivate() { gameObject.SetActive(false); }
	}
}

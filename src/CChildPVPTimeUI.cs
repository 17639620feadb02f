/*
 * Declares a child UI type that adds no members of its own to CChildUI.
 */
using UnityEngine;

public class CChildPVPTimeUI : CChildUI
{
}

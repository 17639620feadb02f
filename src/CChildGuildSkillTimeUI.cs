/*
 * Declares a child UI type that adds nothing to CChildUI.
 */
using UnityEngine;

public class CChildGuildSkillTimeUI : CChildUI
{
}

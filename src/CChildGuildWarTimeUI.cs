/*
 * Declares an empty CChildUI subclass with no members of its own.
 */
using UnityEngine;

public class CChildGuildWarTimeUI : CChildUI
{
}

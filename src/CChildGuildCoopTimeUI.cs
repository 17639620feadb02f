/*
 * Declares an empty subclass that inherits everything from CChildUI unchanged.
 */
using UnityEngine;

public class CChildGuildCoopTimeUI : CChildUI
{
}

/// <summary>
/// The team that plays after a return (rebirth) of a rotation run; the values line up with the
/// team slot bytes 0..2, none is no choice.
/// </summary>
public enum e_returnTeam
{
    pve = 0,
    none = 255,
}

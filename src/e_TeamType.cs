/// <summary>
/// The teams a user keeps, one per kind of play (and the buffer copies used while editing).
/// </summary>
public enum e_TeamType
{
    none = 0,
    pve,
    pve2,
    pve3,
    pveBuffer,
    pve2Buffer,
    pve3Buffer,
    pvp,
    pvpBuffer,
    chaos,
    chaosBuffer,
    challenge,
    gold,
    exp,
    illusion,
    boss,
    mirror,
    day_of_week,
    time,
    guild_raid,
    guild_newraid,
    guild_coop,
    guild_war,
    guild_war_Buffer,
    tournament,
    tournamentBuffer,
}

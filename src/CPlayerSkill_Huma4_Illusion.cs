using System.Collections.Generic;

/// <summary>
/// Huma's illusions: the slots the illusion copies stand in, so new copies take free slots.
/// </summary>
public class CPlayerSkill_Huma4_Illusion
{
    /// <summary>
    /// One illusion copy and the slot it holds.
    /// </summary>
    public class cIllusion
    {
        public byte btSlot;
    }
}

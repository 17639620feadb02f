/// <summary>
/// Gives a visual its own shaders and colours back at the start time.
/// </summary>
public class CTriggerRestoreShader : CTrigger
{
    public CTriggerRestoreShader(float fStartTime, float fDurationTime, short sVisualIndex)
        : base(fStartTime, fDurationTime, sVisualIndex)
    {
    }

    public override void Start()
    {
        CVisualManager pVisualManager = (CVisualManager)Manager(CManager.EManagerID.MI_START_INIT);
        pVisualManager.RestoreShader(sVisualIndex);
    }
}

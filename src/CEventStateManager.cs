/// <summary>
/// 이벤트 상태 매니저: steps the game's event state each frame, so a pending state change
/// (CState.ChangeEventState) takes effect at its change time even on frames where nothing
/// else asks for the state.
/// </summary>
public class CEventStateManager : CManager
{
    public CEventStateManager(EManagerID eManagerID, float fUpdateTime)
        : base(eManagerID, fUpdateTime)
    {
    }

    public override void Update()
    {
        _ = CSingleton<CState>.Instance.EventState;
    }
}

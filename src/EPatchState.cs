/// <summary>
/// Steps of the patch download, numbered on from CState.E_PATCH_STATE: after the device check
/// comes building the list of files that differ from the shipped base.
/// </summary>
public enum EPatchState
{
	EPS_GENERATE_BASE_DIFFERENT_LIST = (int)CState.E_PATCH_STATE.deviceCheck + 1,
}

using System.Collections.Generic;

/// <summary>
/// 애니메이션 정보: per animation set, the motion index and the playing speed of each motion
/// name, by animator state.
/// </summary>
public class CAnimInfo
{
    /// <summary>
    /// The motion names an animator state plays.
    /// </summary>
    public struct stAnimMotion
    {
        public CAnimatorController.e_State eState;
        public List<string> lstMotion;
    }

    public int iIndex;
    public string strName;
    public Dictionary<CAnimatorController.e_State, Dictionary<string, int>> dicAnimIndex = new Dictionary<CAnimatorController.e_State, Dictionary<string, int>>();
    public Dictionary<CAnimatorController.e_State, Dictionary<string, float>> dicAnimSpeed = new Dictionary<CAnimatorController.e_State, Dictionary<string, float>>();

    /// <summary>
    /// The motion indexes of a state, or null when the set has none for it.
    /// </summary>
    public Dictionary<string, int> GetAnimIndex(CAnimatorController.e_State eState)
    {
        Dictionary<string, int> dic;
        return dicAnimIndex.TryGetValue(eState, out dic) ? dic : null;
    }

    public Dictionary<string, float> GetAnimSpeed(CAnimatorController.e_State eState)
    {
        Dictionary<string, float> dic;
        return dicAnimSpeed.TryGetValue(eState, out dic) ? dic : null;
    }
}

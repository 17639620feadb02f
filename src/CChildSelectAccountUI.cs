/// <summary>
/// A child UI type that declares no members beyond those of CChildUI.
/// </summary>
public class CChildSelectAccountUI : CChildUI {


}

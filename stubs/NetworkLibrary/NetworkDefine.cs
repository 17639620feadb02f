// Stand-in for the network library's build settings (NetworkLibrary.NetworkDefine).
namespace NetworkLibrary
{
	public static class NetworkDefine
	{
		// Whether stage content is limited to what the player owns (CChildCharacterUI then lists
		// only owned pets and characters as selectable slots). On in this build.
		public static bool GetForbiddenStage()
		{
			return true;
		}
	}
}

// Stand-in for the protocol error codes (ArchLord.Protocols.ErrorNum) that CommonNet's CNetError
// carries; only SUCCESS is named by the game.
namespace ArchLord.Protocols
{
	public enum ErrorNum : short
	{
		SUCCESS = 0,
	}
}

/*
 * Holds an error code that starts at SUCCESS, and turns any code into a generic message that shows
 * its numeric value.
 */
using ArchLord.Protocols;

namespace CommonNet
{
public class CNetError {
	private CNetError() {
		m_sError = ErrorNum.SUCCESS;
	}

	public ErrorNum m_sError { get; set; }

	public static string GetErrorMessage(ErrorNum errNum) {
		var str = "예기치 않은 오류가 발생하였습니다. [" + (short)errNum + "]";

		return str;
	}
}

} // namespace CommonNet

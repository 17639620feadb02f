/*
 * Offers debug, trace, log and assert calls whose bodies are empty, so they do nothing, plus
 * __Function, which reads the stack trace to name a calling method and its line.
 */
using System.Diagnostics;

using ArchLord.Protocols;

namespace CommonNet
{
internal class CNetLog
{
	public CNetLog() { }

	#region Debuging

	public static void OutputDebugString(string str) {
	}
	
	public static void Trace(string str) {
	}
	
	// Logger
	private static void Log(string str) {
	}
	#endregion // Debuging

    public static string __Function() {
		return __Function(2);
	}

    public static string __Function(int nIndex)
    {
        StackTrace t = new StackTrace(true);
        if (t == null) {
			return null;
        }
        // Frame 0 is __Function(int) and frame 1 is the parameterless overload, so index 2 names
        // that overload's caller.
        StackFrame f = t.GetFrame(nIndex);
        if (f == null) {
			return null;
        }

        return string.Format("{0}({1})", f.GetMethod().Name, f.GetFileLineNumber());
    }

    public static void AssertX(bool b, string str = null) {
		AssertXA(b, str);
    }

    public static void AssertXLog(bool b, string str = null) {
    }

    public static void AssertXA(bool b, string str = null) {
    }
}

} // namespace CommonNet

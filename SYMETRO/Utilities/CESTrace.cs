using System.Diagnostics;

namespace SYMETRO.Utilities
{
	/// <summary>
	/// Traces the checks the code believes always hold. A check that fails is written to the
	/// trace listeners; the code carries on.
	/// </summary>
	public static class CESTrace
	{
		public static void Assert(bool condition)
		{
			Assert(condition, string.Empty);
		}

		public static void Assert(bool condition, string message)
		{
			if (!condition)
			{
				Trace.WriteLine("Assertion failed. " + message + "\n" + new StackTrace(1, true));
			}
		}
	}
}

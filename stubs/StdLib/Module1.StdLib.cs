// Stand-in for the game engine library (StdLib): its log streams and number parsing, as Module1
// calls them (LogToStdLog, ReportToStdErr, TryParseStringAsInt).
using System.IO;

internal unsafe partial class Module1
{
	/// <summary>The engine's log stream (standard output).</summary>
	internal static TextWriter StdLog() { return System.Console.Out; }

	/// <summary>The engine's error stream (standard error).</summary>
	internal static TextWriter StdErr() { return System.Console.Error; }

	/// <summary>Writes "caption: message" as one line to the stream.</summary>
	internal static void WriteLogLine(TextWriter stream, sbyte* caption, std.NativeString* message)
	{
		stream.WriteLine("{0}: {1}", caption == null ? "" : new string(caption), new string(GetCString(message)));
		stream.Flush();
	}

	/// <summary>Parses length chars as an integer into *v; false (v untouched) when they are not one.</summary>
	internal static bool TryParseInt(sbyte* chars, int length, int* v)
	{
		int n;
		if (chars == null || !int.TryParse(new string(chars, 0, length).Trim(), out n))
			return false;
		*v = n;
		return true;
	}
}

// Stand-in for the PSM runtime: system parameters, the host's event pump and its shell.
using Sce.PlayStation.StandIn;

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemParameters
	{
		// The device's language as "ll-CC", from the machine's LANG ("fr_FR.UTF-8" -> "fr-FR").
		public static string Language
		{
			get
			{
				string lang = global::System.Environment.GetEnvironmentVariable("LANG") ?? "";
				lang = lang.Split('.', '@')[0];
				return (lang == "" || lang == "C" || lang == "POSIX") ? "en-US" : lang.Replace('_', '-');
			}
		}
	}

	public static class SystemEvents
	{
		// Stand-in only: true from the frame at which the input script says quit.
		public static bool QuitRequested { get; internal set; }

		public static void CheckEvents()
		{
			InputScript.NextFrame();
		}
	}

	// The device's browser is a host program: the stand-in prints the URL it is asked to open.
	public static class Shell
	{
		public struct Action
		{
			internal string m_url;

			public static Action BrowserAction(string url)
			{
				return new Action { m_url = url };
			}
		}

		public static void Execute(ref Action action)
		{
			global::System.Console.WriteLine("Shell: browser " + action.m_url);
		}
	}
}

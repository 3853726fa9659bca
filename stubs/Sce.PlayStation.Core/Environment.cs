// Stand-in for the PSM runtime: system parameters and the host's event pump.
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
}

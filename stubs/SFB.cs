// Stand-in for the standalone file browser (SFB): its panels ask on the console. A panel prints
// its title, folder and extension and reads a path line; an empty line cancels.
using System;

namespace SFB {
	public class WindowWrapper {
		public WindowWrapper(IntPtr handle) { }
	}

	public static class StandaloneFileBrowser {
		public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect) {
			string path = Ask(title, directory, extension);
			return path == string.Empty ? new string[0] : new[] { path };
		}

		public static string SaveFilePanel(string title, string directory, string defaultName, string extension) {
			return Ask(title + " (" + defaultName + ")", directory, extension);
		}

		static string Ask(string title, string directory, string extension) {
			Console.WriteLine(title + " in " + directory + ", *." + extension + ":");
			return Console.ReadLine() ?? string.Empty;
		}
	}
}

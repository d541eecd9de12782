// Runs the built host as a player would: a command script on its standard input, its screen back.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

static class HostRun {
	/// <summary>The host's standard output for that script, one command a line.</summary>
	public static string Run(params string[] commands) {
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "host.dll") + "\"") {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
			WorkingDirectory = Path.GetTempPath(),
		};
		using (Process host = Process.Start(start)) {
			Task<string> output = host.StandardOutput.ReadToEndAsync();
			Task<string> errors = host.StandardError.ReadToEndAsync();
			try {
				host.StandardInput.Write(string.Join("\n", commands) + "\n");
				host.StandardInput.Close();
			} catch (IOException) {
				// The game quit before reading all of it.
			}
			if (!host.WaitForExit(60000)) {
				host.Kill();
				throw new TimeoutException("the host did not end");
			}
			return output.Result.Replace("\r\n", "\n") + errors.Result;
		}
	}

	/// <summary>What each `show` printed, in order.</summary>
	public static List<string> Shows(string output) {
		List<string> shows = new List<string>();
		string[] parts = output.Split("> show\n");
		for (int i = 1; i < parts.Length; i++) {
			int next = parts[i].IndexOf("\n> ");
			shows.Add(next < 0 ? parts[i] : parts[i].Substring(0, next));
		}
		return shows;
	}
}

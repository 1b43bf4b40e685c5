/*
 * Runs the built Host.exe under mono as a separate process, feeds it a command script on standard
 * input and matches what it writes to standard output. XDG_CONFIG_HOME points at the temporary
 * folder of the test file, so whatever the program stores stays out of the user's settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace ElneTra.Tests {
    public class HostProgramTests {
        // The host program starts the plug-in, drops a marker where the caret stands, draws it, and collects it.
        [Fact]
        public void DropAndCollectInTheHost() {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cs");
            File.WriteAllText(file, "class A {\n    int x;\n    int y;\n}");
            ProcessStartInfo start = new ProcessStartInfo("mono", "Host.exe") {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.GetDirectoryName(file);
            using(Process host = Process.Start(start)) {
                // The script ends with quit, so the program exits, and ReadToEnd, called before
                // WaitForExit, gets all of the output without the process blocking on a full pipe.
                host.StandardInput.Write("open " + file + "\ncaret 3 5\ndrop\nshow\nmarkers\ncaret 1 1\ncollect\nshow\nquit\n");
                string output = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                Assert.Matches(@"caret 3:5\n(.*\n)*Marker 3:5-3:5\n  polygon Red", output);
                Assert.Contains("stack, top first: 1\n  Standard 3:5", output);
                // Only the output from the collect's beacon onward is checked; if that text is
                // missing, IndexOf gives -1, Substring throws and the test fails.
                string collected = output.Substring(output.IndexOf("beacon circle at 3:5 Red 700 ms\nhint \"Collect Marker\"\n"));
                Assert.Contains(", caret 3:5", collected);
                Assert.DoesNotContain("Marker 3:5", collected);
            }
        }
    }
}

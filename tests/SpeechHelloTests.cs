/*
 * Runs SpeechHello.exe under mono from the test output directory, with SYVOLIN_DEFAULT_VOICE set
 * or unset. It checks the trimmed standard output and requires exit code 0. The expected outcome
 * is a plain "Now speaking..." for a known or absent voice, and for an unknown voice a message
 * that names it.
 */
using System;
using System.Diagnostics;
using Xunit;

namespace SyvoLin.Tests
{
    public class SpeechHelloTests
    {
        static string Run(string defaultVoice)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "SpeechHello.exe");
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            // This clears any inherited value, so a null argument really means the variable is
            // unset.
            start.EnvironmentVariables.Remove("SYVOLIN_DEFAULT_VOICE");
            if (defaultVoice != null) start.EnvironmentVariables["SYVOLIN_DEFAULT_VOICE"] = defaultVoice;
            using (Process hello = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit, so a full pipe cannot
                // block the child while the test waits for it.
                string output = hello.StandardOutput.ReadToEnd().Trim();
                hello.WaitForExit();
                Assert.Equal(0, hello.ExitCode);
                return output;
            }
        }

        [Fact]
        public void SpeaksWithTheDefaultVoiceOrTheFallbackAndReportsAnUnknownOne()
        {
            Assert.Equal("Now speaking...", Run("anna-en"));
            Assert.Equal("Now speaking...", Run(null));
            // Even an unknown voice must exit with 0, so only the output tells this case apart.
            string error = Run("nobody");
            Assert.Contains("nobody", error);
            Assert.DoesNotContain("Now speaking", error);
        }
    }
}

/*
 * Exercises THSynthesizer through the BelnoNo interface: the Init and Free guard, voice listing
 * and selection, speaking status, setting ranges, and file output. A failing call returns false or
 * an empty value and leaves a message for GetError, and a successful Init clears that message.
 * Started gives each test a synthesizer that has already been initialized.
 */
using System;
using System.IO;
using SyvoLin;
using Xunit;

namespace SyvoLin.Tests
{
    public class SynthesizerTests
    {
        static BelnoNo Started()
        {
            BelnoNo synth = new THSynthesizer();
            Assert.True(synth.Init("", ""));
            return synth;
        }

        [Fact]
        public void InitRefusesKeysAndGuardsEveryCallOutsideInitAndFree()
        {
            BelnoNo synth = new THSynthesizer();
            Assert.False(synth.SetRate(1));
            Assert.Contains("Init", synth.GetError());
            // A non-empty key makes Init fail. The next call is still refused, which shows the
            // object stays uninitialized.
            Assert.False(synth.Init("", "ABCD-1234"));
            Assert.NotEqual("", synth.GetError());
            Assert.False(synth.AdjustDialog(7));
            Assert.True(synth.Init("", ""));
            Assert.Equal("", synth.GetError());
            Assert.True(synth.AdjustDialog(7));
            // Free returns the synthesizer to the state before Init, so calls are guarded again.
            synth.Free();
            Assert.False(synth.Stop());
            Assert.Contains("Init", synth.GetError());
        }

        [Fact]
        public void VoicesAreListedDescribedAndSelected()
        {
            BelnoNo synth = Started();
            Assert.Equal(2, synth.GetVoiceCount());
            // The voice name holds a tab, and the id is the text after it. Without a tab, IndexOf
            // gives -1 and the whole name is used.
            string name = (string)synth.GetVoiceName(1);
            string id = name.Substring(name.IndexOf('\t') + 1);
            // Index 2 is out of range when the count is 2, so the call gives an empty name and
            // sets an error.
            Assert.Equal("", synth.GetVoiceName(2));
            Assert.NotEqual("", synth.GetError());
            // GetDefaultVoice reflects the environment variable. It is reset to null so the value
            // does not leak into other tests.
            Environment.SetEnvironmentVariable("SYVOLIN_DEFAULT_VOICE", id);
            Assert.Equal(id, synth.GetDefaultVoice());
            Environment.SetEnvironmentVariable("SYVOLIN_DEFAULT_VOICE", null);
            Assert.Equal("", synth.GetDefaultVoice());
            Assert.True(synth.SelectVoice(id));
            Assert.Equal(id, synth.GetVoiceParam("id"));
            Assert.False(synth.SelectVoice("nobody"));
            Assert.Contains("nobody", synth.GetError());
        }

        [Fact]
        public void SpeakingPausesResumesAndStops()
        {
            BelnoNo synth = Started();
            Assert.True(synth.Speak("", "A text long enough to be still speaking while the test runs.", 1));
            // Status 1 is asserted while speaking, 2 after Pause and 0 after Stop.
            Assert.Equal(1, synth.GetStatus());
            Assert.True(synth.Pause(true));
            Assert.Equal(2, synth.GetStatus());
            Assert.True(synth.Resume(true));
            Assert.Equal(1, synth.GetStatus());
            Assert.True(synth.Stop());
            Assert.Equal(0, synth.GetStatus());
            // Resume fails once speech has stopped, and Speak with empty text fails with an error.
            Assert.False(synth.Resume(false));
            Assert.False(synth.Speak("", "", 2));
            Assert.NotEqual("", synth.GetError());
        }

        [Fact]
        public void SettingsAreKeptWithinTheirRanges()
        {
            BelnoNo synth = Started();
            Assert.True(synth.SetRate(5));
            Assert.True(synth.SetPitch(-3));
            Assert.True(synth.SetVolume(40));
            Assert.Equal(5, synth.GetRate());
            Assert.Equal(-3, synth.GetPitch());
            // A volume of 101 is rejected and the earlier 40 is kept.
            Assert.False(synth.SetVolume(101));
            Assert.NotEqual("", synth.GetError());
            Assert.Equal(40, synth.GetVolume());
        }

        [Fact]
        public void FilesAreSpokenEncodedReadAndDeleted()
        {
            BelnoNo synth = Started();
            // A fresh GUID-named directory keeps each run's files apart.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            // A temp path that does not exist is refused.
            Assert.False(synth.SetTempPath(Path.Combine(dir, "missing")));
            Assert.True(synth.SetTempPath(dir));
            // With an empty target, the WAV file is created in the temp path and starts with a
            // RIFF header.
            string wav = (string)synth.SpeakToFile("", "Hello world!", "");
            Assert.Equal(dir, Path.GetDirectoryName(wav));
            Assert.Equal("RIFF", File.ReadAllText(wav).Substring(0, 4));
            string mp3 = (string)synth.WavToMp3("", wav, Path.Combine(dir, "hello.mp3"));
            Assert.True(new FileInfo(mp3).Length > 0);
            File.WriteAllText(Path.Combine(dir, "note.txt"), "Read me");
            Assert.Equal("Read me", synth.ReadFile(Path.Combine(dir, "note.txt")));
            // DeleteFile must remove both outputs before the directory is cleaned up.
            Assert.True(synth.DeleteFile(wav));
            Assert.True(synth.DeleteFile(mp3));
            Assert.False(File.Exists(wav) || File.Exists(mp3));
            Directory.Delete(dir, true);
        }
    }
}

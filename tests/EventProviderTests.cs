/*
 * Tests that handlers attached through the event provider around a THSynthesizer get the speech
 * callbacks in text order, that each removal takes out a single registration, and that Dispose
 * detaches them all. xUnit builds a new instance for every test, so each test starts with its own
 * initialized synthesizer, provider and empty log. Every handler appends a line to the shared log,
 * and SpeakAndStop speaks with data 5, so each assertion compares the whole log.
 */
using System.Collections.Generic;
using SyvoLin;
using Xunit;

namespace SyvoLin.Tests
{
    public class EventProviderTests
    {
        readonly THSynthesizer synth = new THSynthesizer();
        readonly List<string> log = new List<string>();
        readonly _BelnoNoEvents_EventProvider provider;
        readonly _BelnoNoEvents_Event events;

        public EventProviderTests()
        {
            synth.Init("", "");
            // As the .NET Framework runtime does for "synth.OnViseme += ..." on the COM object.
            provider = new _BelnoNoEvents_EventProvider(synth);
            events = provider;
        }

        void Bookmark(int data, int mark) { log.Add("bookmark " + data + " " + mark); }

        void SpeakAndStop(string text)
        {
            synth.Speak("", text, 5);
            synth.Stop();
        }

        [Fact]
        public void HandlersGetTheSpeakDataInTextOrder()
        {
            events.OnAudioStart += () => log.Add("start");
            events.OnTextDataStarted += data => log.Add("started " + data);
            // string.Join formats every argument and separates them with single spaces.
            events.OnViseme += (data, index, viseme, ms, next, stress) => log.Add(string.Join(" ", "viseme", data, index, viseme, ms, next, stress));
            events.OnBookmark += Bookmark;
            events.OnTextDataDone += data => log.Add("done " + data);
            events.OnAudioStop += () => log.Add("stop");
            // The mark sits between "Hi " and "there". The expected log has the bookmark between
            // the two visemes. The second viseme is at index 10, which is the length of "Hi
            // \mrk=7\".
            SpeakAndStop(@"Hi \mrk=7\there");
            Assert.Equal(new[] { "start", "started 5", "viseme 5 0 8 120 20 0", "bookmark 5 7", "viseme 5 10 20 300 0 0", "done 5", "stop" }, log);
        }

        [Fact]
        public void RemoveTakesOutOneRegistrationAndTheLastDropsTheConnection()
        {
            // Removing before any registration is expected to do nothing. After two adds and one
            // remove, one registration is left, so mark 1 is logged once.
            events.OnBookmark -= Bookmark;
            events.OnBookmark += Bookmark;
            events.OnBookmark += Bookmark;
            events.OnBookmark -= Bookmark;
            SpeakAndStop(@"\mrk=1\");
            Assert.Equal(new[] { "bookmark 5 1" }, log);
            // The second removal runs when nothing is registered, and mark 2 adds no line.
            events.OnBookmark -= Bookmark;
            events.OnBookmark -= Bookmark;
            SpeakAndStop(@"\mrk=2\");
            Assert.Single(log);
            // Adding again after the last removal reconnects the handler, so mark 3 is logged.
            events.OnBookmark += Bookmark;
            SpeakAndStop(@"\mrk=3\");
            Assert.Equal(new[] { "bookmark 5 1", "bookmark 5 3" }, log);
        }

        [Fact]
        public void DisposeUnadvisesEveryHandler()
        {
            events.OnBookmark += Bookmark;
            events.OnAudioStart += () => log.Add("start");
            // Dispose runs while two handlers are registered, and neither of them fires
            // afterwards.
            provider.Dispose();
            SpeakAndStop(@"\mrk=1\");
            Assert.Empty(log);
        }
    }
}

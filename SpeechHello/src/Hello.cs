using System;
using SyvoLin;

namespace SpeechHello
{
	class Hello
	{
		/// <summary>
		/// COM engine runs in a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			BelnoNo synth = new THSynthesizer();
			synth.Init("","");
			string v = synth.GetDefaultVoice().ToString();
			if (v.Equals(""))
			{
				v = synth.GetVoiceName(1).ToString();
				// Keeps the voice id after the first tab; without a tab IndexOf returns -1, which
				// keeps the whole text.
				v = v.Substring(v.IndexOf('\t') + 1);
			}
			synth.SelectVoice(v);
			if (synth.GetError().Equals(""))
			{
				Console.WriteLine("Now speaking...");
				synth.Speak("", "Hello world!", 0);
				while (synth.GetStatus().Equals(1)) System.Threading.Thread.Sleep(100);
			}
			else Console.WriteLine(synth.GetError());
			synth.Free();
		}
	}
}

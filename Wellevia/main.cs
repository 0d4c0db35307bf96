using MonoMac.AppKit;
using MonoMac.Foundation;

namespace Wellevia
{
	internal class MainClass
	{
		public MainClass()
		{
		}

		private static void Main(string[] args)
		{
			// Init must precede Main, which runs the event loop until exit.
			NSApplication.Init();
			NSApplication.Main(args);
		}
	}
}

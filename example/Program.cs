using System;
using System.IO;

namespace AutoVerUp.Example
{
	internal static class Program
	{
		// Shows the notice read from the file named by the first argument; a second argument,
		// even an empty one, is the template URL the notice is put into.
		[STAThread]
		private static void Main(string[] args)
		{
			Dialog1 dialog = new Dialog1();
			string fragment = File.ReadAllText(args[0]);
			if (args.Length > 1)
			{
				dialog.LoadTemplateHtml(args[1], fragment);
			}
			else
			{
				dialog.TargetHtml = fragment;
			}

			dialog.ShowDialog();
		}
	}
}

/*
 * Tests a dialog's window behaviour and how it loads HTML into its web view, driving the form on
 * the test thread. NewDialog installs a Windows Forms synchronization context before the dialog is
 * built, so awaited continuations come back to this thread, where Application.DoEvents in
 * WaitUntilVisible can run them. ShowTemplate swaps Console.Out for a StringWriter because the
 * view writes each script it is given to standard output. The page tests treat the view turning
 * visible as the sign that loading finished, and read the shown page from its Text.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AutoVerUp.Tests
{
	public class Dialog1Tests
	{
		[Fact]
		public void CloseHidesTheDialogSoItCanBeShownAgain()
		{
			using (Dialog1 dialog = new Dialog1())
			{
				dialog.Show();
				dialog.Close();
				Assert.False(dialog.IsDisposed);
				Assert.False(dialog.Visible);

				dialog.Show();
				Assert.True(dialog.Visible);
				// A second close, through the cancel button, must leave DialogResult as OK and
				// again only hide the dialog.
				dialog.CancelButton.PerformClick();
				Assert.Equal(DialogResult.OK, dialog.DialogResult);
				Assert.False(dialog.Visible);
			}
		}

		[Fact]
		public void WebViewHeightFollowsTheWindow()
		{
			using (Dialog1 dialog = new Dialog1())
			{
				dialog.Height = 600;
				// The view stays 83 pixels shorter than the window: a height of 600 gives 517.
				Assert.Equal(600 - 83, dialog.Controls["WebView21"].Height);
			}
		}

		[Fact]
		public void TargetHtmlShowsEachPageOnlyOnceItHasLoaded()
		{
			using (Dialog1 dialog = NewDialog())
			{
				Control view = dialog.Controls["WebView21"];
				dialog.TargetHtml = "<p>first</p>";
				// Repeated calls must return the same task, so the view is set up only once.
				Assert.Same(dialog.EnsureWebViewInitializedAsync(), dialog.EnsureWebViewInitializedAsync());
				dialog.Show();
				WaitUntilVisible(view);
				Assert.Equal("<p>first</p>", view.Text);

				dialog.TargetHtml = "<p>second</p>";
				// A new page hides the view at once; it shows again only after navigation
				// completes.
				Assert.False(view.Visible);
				WaitUntilVisible(view);
				Assert.Equal("<p>second</p>", view.Text);
			}
		}

		[Fact]
		public void LoadTemplateHtmlShowsTheTemplateAndWritesOneScriptWithTheEscapedFragment()
		{
			string template = Path.GetTempFileName();
			File.WriteAllText(template, "<body><!-- INSERT_HERE --></body>");
			string output;
			Assert.Equal("<body><!-- INSERT_HERE --></body>", ShowTemplate(new Uri(template).AbsoluteUri, "<p id=\"a\">C:\\x\r\nit's</p>", out output));
			string script = Assert.Single(output.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
			// The quote gains a backslash, the backslash doubles, CR LF becomes backslash n, and
			// the slash in the closing tag is escaped; the apostrophe stays as it is.
			Assert.Contains("(\"<p id=\\\"a\\\">C:\\\\x\\nit's<\\/p>\");", script);
			File.Delete(template);
		}

		[Fact]
		public void TemplateFallsBackToTheFragmentOrShowsTheFailedPageWithoutAScript()
		{
			string output;
			// An empty template URL shows the fragment itself and writes no script.
			Assert.Equal("<p>notice</p>", ShowTemplate("", "<p>notice</p>", out output));
			Assert.Equal("", output);

			string missing = new Uri(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".html")).AbsoluteUri;
			// A template file that doesn't exist gives an empty, failed page and no script.
			Assert.Equal("", ShowTemplate(missing, "<p>notice</p>", out output));
			Assert.Equal("", output);

			// A URL that the view refuses at once must not leave it hidden.
			Assert.Equal("", ShowTemplate("template.html", "<p>notice</p>", out output));
		}

		private static Dialog1 NewDialog()
		{
			// xunit's own context would take the continuations off the UI thread.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			return new Dialog1();
		}

		private static void WaitUntilVisible(Control view)
		{
			// The ten-second cap turns a page that never loads into a failed assert instead of a
			// hang.
			DateTime deadline = DateTime.Now.AddSeconds(10);
			while (!view.Visible && DateTime.Now < deadline)
			{
				Application.DoEvents();
			}

			Assert.True(view.Visible);
		}

		// Returns the page the view shows once it is visible, and the scripts written meanwhile.
		private static string ShowTemplate(string templateUrl, string fragment, out string output)
		{
			TextWriter console = Console.Out;
			StringWriter scripts = new StringWriter();
			Console.SetOut(scripts);
			try
			{
				using (Dialog1 dialog = NewDialog())
				{
					Control view = dialog.Controls["WebView21"];
					dialog.LoadTemplateHtml(templateUrl, fragment);
					dialog.Show();
					WaitUntilVisible(view);
					output = scripts.ToString();
					return view.Text;
				}
			}
			finally
			{
				Console.SetOut(console);
			}
		}
	}
}

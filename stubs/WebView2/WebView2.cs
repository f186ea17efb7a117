// A stand-in for the WebView2 control and its runtime, for machines without Windows' WebView2
// runtime. It renders no page and runs no script: it shows the page's HTML source as plain text
// and writes each script it is given to standard output. It holds only what Dialog1 uses.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
	public class CoreWebView2
	{
		private readonly WinForms.WebView2 _view;

		internal CoreWebView2(WinForms.WebView2 view)
		{
			_view = view;
		}

		public void Navigate(string uri)
		{
			// As the runtime does, a URI that is not absolute is refused at once.
			Uri target;
			if (!Uri.TryCreate(uri, UriKind.Absolute, out target))
			{
				throw new ArgumentException("The URI must be absolute.", nameof(uri));
			}

			string page = "";
			bool isSuccess = false;
			try
			{
				if (target.IsFile)
				{
					page = File.ReadAllText(target.LocalPath);
					isSuccess = true;
				}
			}
			catch (Exception)
			{
				// A page that can't be read loads as an empty, failed navigation.
			}

			_view.ShowPage(page, isSuccess);
		}

		public Task<string> ExecuteScriptAsync(string script)
		{
			// There is no script engine: the script is only written out, and its result is null.
			Console.WriteLine(script);
			return Task.FromResult<string>(null);
		}
	}

	public class CoreWebView2NavigationCompletedEventArgs : EventArgs
	{
		internal CoreWebView2NavigationCompletedEventArgs(bool isSuccess)
		{
			IsSuccess = isSuccess;
		}

		public bool IsSuccess { get; }
	}

	public class CoreWebView2Environment
	{
	}

	public class CoreWebView2ControllerOptions
	{
	}

	public class CoreWebView2CreationProperties
	{
	}
}

namespace Microsoft.Web.WebView2.WinForms
{
	public class WebView2 : Control, ISupportInitialize
	{
		public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

		public bool AllowExternalDrop { get; set; }

		public CoreWebView2CreationProperties CreationProperties { get; set; }

		public Color DefaultBackgroundColor
		{
			get
			{
				return BackColor;
			}

			set
			{
				BackColor = value;
			}
		}

		public double ZoomFactor { get; set; }

		public CoreWebView2 CoreWebView2 { get; private set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public async Task EnsureCoreWebView2Async(CoreWebView2Environment environment, CoreWebView2ControllerOptions controllerOptions)
		{
			// The runtime starts later, on the message loop: a page set before the form is shown
			// must load only after the form's Load handler has run.
			await Task.Yield();
			if (CoreWebView2 is null)
			{
				CoreWebView2 = new CoreWebView2(this);
			}
		}

		public void NavigateToString(string htmlContent)
		{
			if (CoreWebView2 is null)
			{
				throw new InvalidOperationException("CoreWebView2 is not initialized yet.");
			}

			ShowPage(htmlContent, true);
		}

		internal async void ShowPage(string page, bool isSuccess)
		{
			Text = page;
			Invalidate();
			// Navigation completes later on the UI thread, never inside the call that started it.
			await Task.Yield();
			NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(isSuccess));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
		}
	}
}

/*
 * Shows a notice dialog whose content is drawn in a WebView2 control, either as a raw HTML string
 * or by loading a template page and replacing its INSERT_HERE comment with that HTML. TargetHtml
 * and LoadTemplateHtml store the content and mode in shared fields, hide the view and start
 * LoadHtmlAsync, which awaits the single cached initialization task before navigating. The
 * NavigationCompleted handler then injects the HTML in template mode and reveals the view. A close
 * by the user only hides the form, so the same instance can be shown again.
 */
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace AutoVerUp
{
	[DesignerGenerated]
	public class Dialog1 : Form
	{
		private System.ComponentModel.IContainer components;

		[AccessedThroughProperty("OK_Button")]
		private Button _OK_Button;

		[AccessedThroughProperty("WebBrowser1")]
		private WebBrowser _WebBrowser1;

		[AccessedThroughProperty("WebView21")]
		private WebView2 _WebView21;

		private string _targetHtml;

		private string _templateUrl;

		/// <summary>
		/// Chooses the render path in LoadHtmlAsync and whether NavigationCompleted injects script;
		/// it is true only when a non-empty template URL was given.
		/// </summary>
		private bool _useTemplateNavigation;

		/// <summary>
		/// Cached initialization shared by Load and every content load, so callers await the same
		/// EnsureCoreWebView2Async call instead of starting another.
		/// </summary>
		private System.Threading.Tasks.Task _initializationTask;

		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && components is not null)
				{
					components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dialog1));
			OK_Button = new Button();
			WebBrowser1 = new WebBrowser();
			WebView21 = new WebView2();
			((System.ComponentModel.ISupportInitialize)WebView21).BeginInit();
			SuspendLayout();
			OK_Button.Anchor = AnchorStyles.Bottom;
			OK_Button.DialogResult = DialogResult.Cancel;
			OK_Button.Location = new Point(401, 281);
			OK_Button.Name = "OK_Button";
			OK_Button.Size = new Size(165, 23);
			OK_Button.TabIndex = 0;
			OK_Button.Text = "閉じる [Esc]";
			WebBrowser1.Location = new Point(800, 254);
			WebBrowser1.Name = "WebBrowser1";
			WebBrowser1.Size = new Size(1160, 272);
			WebBrowser1.TabIndex = 1;
			WebBrowser1.Visible = false;
			WebView21.AllowExternalDrop = true;
			WebView21.CreationProperties = null;
			WebView21.DefaultBackgroundColor = Color.White;
			WebView21.Location = new Point(0, 0);
			WebView21.Name = "WebView21";
			WebView21.Size = new Size(960, 272);
			WebView21.TabIndex = 2;
			WebView21.ZoomFactor = 1.0d;
			AcceptButton = OK_Button;
			AutoScaleDimensions = new SizeF(6.0f, 12.0f);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = OK_Button;
			ClientSize = new Size(964, 316);
			Controls.Add(WebView21);
			Controls.Add(OK_Button);
			Controls.Add(WebBrowser1);
			Icon = (Icon)resources.GetObject("$this.Icon");
			MaximizeBox = false;
			MaximumSize = new Size(980, 1200);
			MinimizeBox = false;
			MinimumSize = new Size(980, 355);
			Name = "Dialog1";
			ShowInTaskbar = false;
			SizeGripStyle = SizeGripStyle.Show;
			StartPosition = FormStartPosition.CenterParent;
			Text = "お知らせ";
			((System.ComponentModel.ISupportInitialize)WebView21).EndInit();
			ResumeLayout(false);
		}

		internal virtual Button OK_Button
		{
			get
			{
				return _OK_Button;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				// Removes the handler from the old button before adding it to the new one, so a
				// reassignment never leaves a double subscription; the assignment in
				// InitializeComponent is what wires the click.
				EventHandler handler = OK_Button_Click;
				if (_OK_Button is not null)
				{
					_OK_Button.Click -= handler;
				}

				_OK_Button = value;
				if (_OK_Button is not null)
				{
					_OK_Button.Click += handler;
				}
			}
		}

		public virtual WebBrowser WebBrowser1
		{
			get
			{
				return _WebBrowser1;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				_WebBrowser1 = value;
			}
		}

		internal virtual WebView2 WebView21
		{
			get
			{
				return _WebView21;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			set
			{
				// Same pattern as OK_Button: the completion handler follows whichever control is
				// assigned, without duplicates.
				EventHandler<Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs> handler = WebView21_NavigationCompleted;
				if (_WebView21 is not null)
				{
					_WebView21.NavigationCompleted -= handler;
				}

				_WebView21 = value;
				if (_WebView21 is not null)
				{
					_WebView21.NavigationCompleted += handler;
				}
			}
		}

		/// <summary>
		/// Gets or sets the target HTML fragment to inject into the template.
		/// Marker: "INSERT_HERE"
		/// </summary>
		public string TargetHtml
		{
			get
			{
				return _targetHtml;
			}

			set
			{
				_targetHtml = value;
				// Reset template state
				_templateUrl = "";
				_useTemplateNavigation = false;
				// Hidden until NavigationCompleted, or until the navigation fails to start, so the
				// previous page or an unfilled template is not shown while loading.
				WebView21.Visible = false;
				LoadHtmlAsync();
			}
		}

		/// <summary>
		/// ローカルHTMLテンプレートを読み込み、軽量マーカー方式でターゲット内容を差し込みます。
		/// </summary>
		public void LoadTemplateHtml(string templateUrl, string targetHtml)
		{
			_targetHtml = targetHtml;
			_templateUrl = templateUrl;
			_useTemplateNavigation = !string.IsNullOrEmpty(templateUrl);
			WebView21.Visible = false;
			LoadHtmlAsync();
		}

		private void OK_Button_Click(object sender, EventArgs e)
		{
			// Hides rather than closes, which keeps the instance and its initialized WebView for
			// reuse; the button is both AcceptButton and CancelButton, so Enter and Esc also come
			// here.
			DialogResult = DialogResult.OK;
			Hide();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only a close by the user becomes a hide; other reasons, such as application exit,
			// let the form close.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}

		/// <summary>
		/// ウィンドウ表示直前に WebView2 を初期化します（Form_Load 相当）。
		/// </summary>
		private async void Dialog1_Load(object sender, EventArgs e)
		{
			WebView21.Visible = false;
			await EnsureWebViewInitializedAsync();
		}

		/// <summary>
		/// WebView2 の初期化が完了してるか（未完了ならここで initializer を実行）
		/// </summary>
		public System.Threading.Tasks.Task EnsureWebViewInitializedAsync()
		{
			if (_initializationTask is null)
			{
				_initializationTask = InitializeWebViewCoreAsync();
			}

			return _initializationTask;
		}

		private async System.Threading.Tasks.Task InitializeWebViewCoreAsync()
		{
			try
			{
				// Leaves 83 pixels for the button row; at the minimum form height of 355 this
				// gives 272, the designer height of the view.
				WebView21.Height = Height - 83;
				await WebView21.EnsureCoreWebView2Async(null, null);
			}
			catch (Exception)
			{
				// Clears the cache after a failed initialization; the task still completes without
				// a fault, so a waiting caller goes on to navigate and fails there instead.
				_initializationTask = null;
			}
		}

		/// <summary>
		/// TargetHtml にセットされたコンテンツを描画します
		/// </summary>
		private async void LoadHtmlAsync()
		{
			// Any failure here, including a null CoreWebView2 after a failed initialization, goes
			// to the catch below.
			try
			{
				await EnsureWebViewInitializedAsync();
				if (_useTemplateNavigation)
				{
					// テンプレートURLに遷移するナビゲーションイベントで JS を注入
					WebView21.CoreWebView2.Navigate(_templateUrl);
				}
				else
				{
					// 従来通りの方法: HTML 文字列をそのまま描画
					WebView21.NavigateToString(_targetHtml);
				}
			}
			catch (Exception)
			{
				// No navigation will complete, so the view is shown here or it stays hidden.
				WebView21.Visible = true;
			}
		}

		/// <summary>
		/// JavaScriptの文字列リテラル用のエスケープ処理
		/// </summary>
		private string EscapeJavaScriptString(string value)
		{
			// Backslashes are doubled first so the escapes added afterward are not doubled again;
			// CRLF is replaced before lone CR and LF so it becomes one \n, not two. For example,
			// say "hi" becomes say \"hi\".
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r\n", "\\n").Replace("\r", "\\n").Replace("\n", "\\n").Replace("</", "<\\/");
		}

		/// <summary>
		/// WebView2 の NavigationCompleted で Execute JS し、挿入後に表示します
		/// </summary>
		private async void WebView21_NavigationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
		{
			// A failed template navigation skips the injection but still reveals the view, as does
			// raw-string mode.
			if (_useTemplateNavigation && e.IsSuccess)
			{
				try
				{
					string escaped = "\"" + EscapeJavaScriptString(_targetHtml) + "\"";
					// Walks comment nodes (filter 128), replaces only the first whose trimmed text
					// is INSERT_HERE with the HTML parsed in that node's context, and returns
					// whether one was found; the result is not read.
					string script = "(function (html) { var walker = document.createTreeWalker(document, 128, null, false); var marker; while (marker = walker.nextNode()) { if (marker.nodeValue.trim() === 'INSERT_HERE') { var range = document.createRange(); range.selectNode(marker); marker.parentNode.replaceChild(range.createContextualFragment(html), marker); return true; } } return false; })(" + escaped + ");";
					await WebView21.CoreWebView2.ExecuteScriptAsync(script);
				}
				catch (Exception)
				{
				}
			}

			WebView21.Visible = true;
		}

		private void Dialog1_Resize(object sender, EventArgs e)
		{
			// Keeps the height of the view tied to the form, using the same offset as
			// initialization.
			WebView21.Height = Height - 83;
		}

		public Dialog1()
		{
			// The handlers are attached in code rather than by the designer, and the fields start
			// empty rather than null.
			Load += Dialog1_Load;
			Resize += Dialog1_Resize;
			_targetHtml = "";
			_templateUrl = "";
			InitializeComponent();
		}
	}
}

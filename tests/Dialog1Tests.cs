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
				Assert.Equal(600 - 83, dialog.Controls["WebView21"].Height);
			}
		}
	}
}

/*
 * Obtains a Facebook access token either from an embedded browser or from a callback address
 * copied out of the system browser. On load the embedded browser opens the OAuth login URL, and
 * its callback navigations are caught and parsed. After the Go button, the login page opens in the
 * default browser, and clipboard changes or the text box with the Login button feed the callback
 * address in. TryProcessUrl is the shared parser: on success it stores the token, shows a message,
 * waits and closes the window, after which callers read the token through GetAccessToken.
 * _isBrowserLaunched picks the message target and enables the clipboard path.
 */
namespace App
{
	using System;

	using DorsaTia.Logic.Engine;
	using DorsaTia.Core.Services;
	using DorsaTia.UI.Common;
	using System.Dynamic;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media.Animation;

	using Facebook;

	using MvvmCross.Platform;

	/// <summary>
	/// Interaction logic for FacebookLoginWindow.xaml
	/// </summary>
	public sealed partial class FacebookLoginWindow : Window
	{
		#region Fields

		/// <summary>
		/// Both values come from the constructor and are reused each time the login URL is built.
		/// </summary>
		private readonly string _appId;
		private readonly string _returnUrl;

		/// <summary>
		/// Set only by the Go button and never reset; it sends messages to MessageText and lets
		/// clipboard changes be examined.
		/// </summary>
		private bool _isBrowserLaunched;
		/// <summary>
		/// Stays null until a successful callback is parsed with storeToken true.
		/// </summary>
		private string _lastAccessToken;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the FacebookLoginWindow class.
		/// </summary>
		public FacebookLoginWindow(string appId, string returnUrl)
		{
			this.InitializeComponent();
			this._appId = appId;
			this._returnUrl = returnUrl;

			Mvx.Resolve<IClipboardService>().ClipboardContentChanged += this.OnClipboardContentChanged;
			this.Closed += (sender, e) => Mvx.Resolve<IClipboardService>().ClipboardContentChanged -= this.OnClipboardContentChanged;

			// Navigation waits for Loaded, where cookies are cleared and the browser handlers are
			// attached before the first Navigate.
			this.Loaded += this.OnWindowLoadedEventHandler;
		}

		#endregion

		#region Public Methods and Operators

		public string GetAccessToken()
		{
			return this._lastAccessToken;
		}

		public void SetAccessToken(string accessToken)
		{
			this._lastAccessToken = accessToken;
		}

		#endregion

		#region Methods

		private Uri GetFacebookLoginUrl()
		{
			// An ExpandoObject lets GetLoginUrl read the parameters by name; response_type token
			// asks for the token in the callback address itself.
			dynamic parameters = new ExpandoObject();
			parameters.client_id = this._appId;
			parameters.next = "http://m.facebook.com/connect/uiserver.php";
			parameters.response_type = "token";
			parameters.display = "popup";
			// A blank return URL leaves redirect_uri out of the login URL entirely.
			if (!string.IsNullOrWhiteSpace(this._returnUrl))
			{
				parameters.redirect_uri = this._returnUrl;
			}

			var fb = new FacebookClient();
			return fb.GetLoginUrl(parameters);
		}

		private async void OnBrowserNavigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
		{
			var url = e.Uri.ToString();

			// Cancelling the callback keeps the browser off that page and sends it to the gettoken
			// page, while the caught address is parsed and stored.
			if (url.StartsWith("http://m.facebook.com/connect/uiserver.php", StringComparison.OrdinalIgnoreCase))
			{
				e.Cancel = true;
				this.LoginBrowser.Navigate("https://facebook.com/gettoken");
				await this.TryProcessUrl(url, true);
			}
		}

		private async void OnBrowserNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			var url = e.Uri.ToString();

			// The login_success page also counts as a callback here, though the Navigating handler
			// ignores it.
			if (url.StartsWith(@"http://m.facebook.com/connect/uiserver.php", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://www.facebook.com/connect/login_success.html", StringComparison.OrdinalIgnoreCase))
			{
				// Cleared only here, so the result of an intercepted callback stays visible after
				// the page that replaces it has loaded.
				this.ShowMessage(string.Empty);
				await this.TryProcessUrl(url);
			}
		}

		private static void ClearFacebookCookies()
		{
			// A cookie dated one day in the past removes c_user, so the login page does not reuse
			// an earlier session. The date is written in the cookie date format (RFC 1123).
			var mockExpireDate = DateTime.UtcNow.AddDays(-1);
			var setCookieValue = string.Format("c_user=; expires={0}; path=/; domain=.facebook.com; httponly", mockExpireDate.ToString("R"));
			Application.SetCookie(new Uri("https://www.facebook.com"), setCookieValue);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			// While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
			// Escape is still recognised.
			var key = (e.Key == Key.System ? e.SystemKey : e.Key);
			if (key == Key.Escape)
			{
				this.Close();
			}
		}

		private void ShowMessage(string message)
		{
			if (this._isBrowserLaunched)
			{
				this.MessageText.Text = message;
			}
			else
			{
				this.StatusText.Text = message;
			}
		}

		/// <summary>
		/// The callbackUrl parameter holds a whole callback address. With storeToken false this only
		/// probes: it shows no message, stores nothing and never closes. A malformed address throws
		/// inside the try and yields false.
		/// </summary>
		private async Task<bool> TryProcessUrl(string callbackUrl, bool storeToken = true)
		{
			try
			{
				var client = new FacebookClient();
				var url = new Uri(callbackUrl);
				FacebookOAuthResult result;

				// An address that is not an OAuth callback returns false without any message, even
				// when storeToken is true.
				if (!client.TryParseOAuthCallbackUrl(url, out result))
				{
					return false;
				}

				// The success flag is returned whether or not anything is stored, so probing
				// callers learn whether the address carries a token.
				var isSuccess = result.IsSuccess;

				if (storeToken)
				{
					if (isSuccess)
					{
						this.SetAccessToken(result.AccessToken);
						this.ShowMessage("Logged In Successfully!");

						// The short delay keeps the success message visible before the window
						// closes.
						await Task.Delay(777);

						this.Close();
					}
					else
					{
						this.ShowMessage(string.Format("ERROR: {0} - {1} - {2}", result.Error, result.ErrorReason, result.ErrorDescription));
					}
				}

				return isSuccess;
			}
			catch (Exception ex)
			{
				if (storeToken)
				{
					this.ShowMessage(string.Format("Unable to process url.\n{0}", ex.Message));
				}
			}

			return false;
		}

		/// <summary>
		/// Animates the row height in pixels over duration milliseconds, then calls
		/// completionCallback; for example expand true, finalHeight 500 and duration 500 grow the
		/// row from 0 to 500 px in half a second.
		/// </summary>
		private void AnimateGridRow(RowDefinition gridRow, bool expand, int finalHeight, int duration, Action completionCallback)
		{
			var gridLengthAnimation = new GridLengthAnimation
			{
				Name = "LikeAnimation",
				Duration = new TimeSpan(0, 0, 0, 0, duration),
				From = new GridLength(expand ? 0 : finalHeight, GridUnitType.Pixel),
				To = new GridLength(expand ? finalHeight : 0, GridUnitType.Pixel)
			};

			var storyboard = new Storyboard { AutoReverse = false };
			Storyboard.SetTarget(gridLengthAnimation, gridRow);
			Storyboard.SetTargetProperty(gridLengthAnimation, new PropertyPath(RowDefinition.HeightProperty));
			storyboard.Children.Add(gridLengthAnimation);

			storyboard.Completed += (sender, e) =>
			{
				// Removing the animation releases its hold on Height, so the local value set next
				// takes effect.
				gridRow.BeginAnimation(RowDefinition.HeightProperty, null);
				gridRow.Height = new GridLength(finalHeight);

				if (completionCallback != null)
				{
					completionCallback();
				}
			};

			this.BeginStoryboard(storyboard);
		}

		private async void OnClipboardContentChanged(object sender, ClipboardContentChangedEventArgs e)
		{
			if (!this._isBrowserLaunched)
			{
				return;
			}

			// The probe runs with storeToken false, so arbitrary clipboard text shows nothing;
			// error callbacks also return false and are dropped.
			var clipboardContent = e.Clip.Content.ToString();

			var result = await this.TryProcessUrl(clipboardContent, false);

			if (!result)
			{
				return;
			}

			// After a successful probe the address is shown, the window is restored, and the same
			// text is parsed again, this time storing the token and closing.
			this.ClipboardTextBox.Text = clipboardContent;
			this.MessageText.Text = "Facebook OAuth Uri Was Found In The Clipboard";

			this.WindowState = WindowState.Normal;

			await this.TryProcessUrl(this.ClipboardTextBox.Text);
		}

		private void OnWindowLoadedEventHandler(object sender, RoutedEventArgs e)
		{
			ClearFacebookCookies();

			this.LoginBrowser.Navigating += this.OnBrowserNavigating;
			this.LoginBrowser.Navigated += this.OnBrowserNavigated;

			var url = this.GetFacebookLoginUrl();
			this.StatusText.Text = "Please find your access token via Facebook Login Popup!";
			this.LoginBrowser.Navigate(url);
		}

		private void OnGoButtonClick(object sender, RoutedEventArgs e)
		{
			this._isBrowserLaunched = true;

			var url = this.GetFacebookLoginUrl();

			// Row 2 expands from 0 to 500 px; the callback then opens the system browser, waits
			// about 2.8 s and minimises the window so the user can copy the callback address.
			this.AnimateGridRow(this.LayoutGrid.RowDefinitions[2], true, 500, 500, async () =>
				{
					this.ShowMessage("Opening the Facebook login page in your default browser...");

					Mvx.Resolve<IBrowsingService>().TryToOpenUrl(url.ToString(), null, null);

					await Task.Delay(2777);

					this.WindowState = WindowState.Minimized;
					this.ShowMessage(string.Empty);
				});
		}

		private async void OnLoginButtonClick(object sender, RoutedEventArgs e)
		{
			// Handles an address pasted into the text box by hand, and shows any error through
			// ShowMessage.
			await this.TryProcessUrl(this.ClipboardTextBox.Text, true);
		}
		#endregion
	}
}

/*
 * Shows a web login page in an embedded browser and keeps the access token it returns. When the
 * window loads, the constructor's handler expires a cookie, hooks the browser's navigation events
 * and opens a login URL that FacebookClient builds through cached dynamic call sites. Each
 * finished navigation is checked as an OAuth callback: success stores the token and closes the
 * window after a second, and failure shows the error in the status text. Callers read the token
 * through GetAccessToken after the window closes; it stays null if login never succeeded.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Facebook;
using Microsoft.CSharp.RuntimeBinder;

namespace App.FacebookLogin
{
   /// <summary>
   /// Window hosting the web login page and capturing the resulting access token.
   /// </summary>
   public sealed partial class FacebookLoginWindow : Window
   {
      private string accessToken;

      public FacebookLoginWindow (string appId, string permissions)
      {
         InitializeComponent ();
         statusText.Text = LocalizedStrings.asu (1017251939);
         // The setup runs on Loaded, once the browser exists, and the cookie is expired before the
         // first Navigate call so the request goes out without it.
         Loaded += (sender, args) =>
         {
            ExpireCookies ();
            browser.Navigating += OnBrowserNavigating;
            browser.Navigated += OnBrowserNavigated;
            var loginUrl = BuildLoginUrl (appId, permissions);
            browser.Navigate (loginUrl);
         };
      }

      public string GetAccessToken ()
      {
         return accessToken;
      }

      public void SetAccessToken (string token)
      {
         accessToken = token;
      }

      private static Uri BuildLoginUrl (string appId, string permissions)
      {
         // An ExpandoObject is used as a plain dictionary, and the scope entry is added only when
         // permissions has non-whitespace text.
         var parameters = (IDictionary<string, object>) new ExpandoObject ();
         parameters[LocalizedStrings.asu (1017252159)] = appId;
         parameters[LocalizedStrings.asu (1017252143)] = LocalizedStrings.asu (1017252114);
         parameters[LocalizedStrings.asu (1017251548)] = LocalizedStrings.asu (1017251520);
         parameters[LocalizedStrings.asu (1017251516)] = LocalizedStrings.asu (1017251498);
         if (!string.IsNullOrWhiteSpace (permissions))
            parameters[LocalizedStrings.asu (1017251494)] = permissions;

         var client = new FacebookClient ();

         // Both call sites are created on first use, stored in static fields and reused by every
         // later call, so the member is bound at run time only once.
         if (DynamicCallSites.InvokeLoginSite == null)
         {
            DynamicCallSites.InvokeLoginSite = CallSite<Func<CallSite, FacebookClient, object, object>>.Create (
               Binder.InvokeMember (
                  CSharpBinderFlags.None,
                  LocalizedStrings.asu (1017251474),
                  null,
                  typeof (FacebookLoginWindow),
                  new[]
                  {
                     CSharpArgumentInfo.Create (CSharpArgumentInfoFlags.UseCompileTimeType, null),
                     CSharpArgumentInfo.Create (CSharpArgumentInfoFlags.None, null)
                  }));
         }
         if (DynamicCallSites.ConvertToUriSite == null)
         {
            DynamicCallSites.ConvertToUriSite = CallSite<Func<CallSite, object, Uri>>.Create (
               Binder.Convert (CSharpBinderFlags.None, typeof (Uri), typeof (FacebookLoginWindow)));
         }

         var invokeSite = DynamicCallSites.InvokeLoginSite;
         var convertSite = DynamicCallSites.ConvertToUriSite;
         // The parameters dictionary is passed as a dynamic argument to a member invoked by name
         // on the client, and the second site converts the object result to a Uri.
         var loginUrl = invokeSite.Target (invokeSite, client, parameters);
         return convertSite.Target (convertSite, loginUrl);
      }

      private static void OnBrowserNavigating (object sender, NavigatingCancelEventArgs e)
      {
         // Only navigations to one exact local path are stopped; for those, an information box is
         // shown and the browser stays on the current page.
         if (e.Uri.LocalPath != LocalizedStrings.asu (1017251460))
            return;

         MessageBox.Show (LocalizedStrings.asu (1017251440), LocalizedStrings.asu (1017251397), MessageBoxButton.OK, MessageBoxImage.Asterisk);
         e.Cancel = true;
      }

      private async void OnBrowserNavigated (object sender, NavigationEventArgs e)
      {
         FacebookOAuthResult result;
         // Navigations whose URL is not an OAuth callback are ignored, so the window keeps
         // waiting.
         if (!new FacebookClient ().TryParseOAuthCallbackUrl (e.Uri, out result))
            return;

         if (result.IsSuccess)
         {
            SetAccessToken (result.AccessToken);
            statusText.Text = LocalizedStrings.asu (1017252839);
            // The one-second delay leaves the success text on screen before the window closes.
            await Task.Delay (1000);
            Close ();
         }
         else
         {
            statusText.Text = string.Format (LocalizedStrings.asu (1017251990), result.ErrorReason, result.ErrorDescription);
         }
      }

      private static void ExpireCookies ()
      {
         var format = LocalizedStrings.asu (1017251361);
         // The expiry is one day before the current UTC time, so the cookie is already expired
         // when it is set.
         var expiry = DateTime.UtcNow.AddDays (-1d);
         var cookie = string.Format (format, expiry.ToString (LocalizedStrings.asu (1017251818)));
         Application.SetCookie (new Uri (LocalizedStrings.asu (1017251810)), cookie);
      }

      protected override void OnKeyUp (KeyEventArgs e)
      {
         base.OnKeyUp (e);
         // When Alt is held, WPF reports Key.System and puts the real key in SystemKey, so Escape
         // still closes the window in that case.
         var key = e.Key == Key.System ? e.SystemKey : e.Key;
         if (key == Key.Escape)
            Close ();
      }

      private static class DynamicCallSites
      {
         public static CallSite<Func<CallSite, FacebookClient, object, object>> InvokeLoginSite;
         public static CallSite<Func<CallSite, object, Uri>> ConvertToUriSite;
      }
   }
}

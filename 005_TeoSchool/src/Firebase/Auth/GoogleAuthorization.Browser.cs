namespace TeoSchool.Firebase.Auth
{
    using System.Configuration;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    public partial class GoogleAuthorization
    {
        /// <summary>
        /// The sign-in domain; the setting FirebaseAuthDomain of the application's .config overrides it.
        /// </summary>
        private static readonly string RedirectDomain = ConfigurationManager.AppSettings["FirebaseAuthDomain"] ?? "auth-domain.example";

        /// <summary>
        /// Shows the provider's sign-in page in a browser window and completes with the address the
        /// page redirects to on the auth domain, or with null when the window is closed first.
        /// </summary>
        private Task<string> OpenBrowserAndWaitForRedirectToAuthDomain(string uri)
        {
            var result = new TaskCompletionSource<string>();
            var browser = new WebBrowser();
            var window = new Window { Title = "Вход", Width = 600, Height = 700, Content = browser };
            browser.Navigating += (s, e) =>
            {
                if (e.Uri.Host != RedirectDomain) return;
                e.Cancel = true;
                result.TrySetResult(e.Uri.ToString());
                window.Close();
            };
            window.Closed += (s, e) => result.TrySetResult(null);
            browser.Navigate(uri);
            window.Show();
            return result.Task;
        }
    }
}

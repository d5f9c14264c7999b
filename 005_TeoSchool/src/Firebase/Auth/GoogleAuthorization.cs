/*
 * Sets up a Firebase authentication client and signs a user in with email and password.
 */
namespace TeoSchool.Firebase.Auth
{
    using System;
    using System.Threading.Tasks;
    using global::Firebase.Auth;
    using global::Firebase.Auth.Providers;
    using global::Firebase.Auth.Repository;

    public partial class GoogleAuthorization
    {
        public FirebaseAuthClient Client { get; }

        public GoogleAuthorization()
        {
            // Enables Google sign-in with the email scope as well as email-and-password sign-in,
            // and keeps signed-in users in a file repository named FirebaseSample.
            var config = new FirebaseAuthConfig
            {
                ApiKey = "YOUR_FIREBASE_API_KEY",
                AuthDomain = RedirectDomain,
                Providers = new FirebaseAuthProvider[]
                {
                    new GoogleProvider().AddScopes("email"),
                    new EmailProvider()
                },
                UserRepository = new FileUserRepository("FirebaseSample")
            };

            Client = new FirebaseAuthClient(config);
        }

        /// <summary>
        /// Returns the email-and-password sign-in task. The redirect call before it hands the
        /// provider URI to OpenBrowserAndWaitForRedirectToAuthDomain, and its own task is not
        /// awaited here.
        /// </summary>
        public Task<UserCredential> SignIn(string email, string password)
        {
            Client.SignInWithRedirectAsync(FirebaseProviderType.Github, async (uri) => {
                return await OpenBrowserAndWaitForRedirectToAuthDomain(uri);
            });
            return Client.SignInWithEmailAndPasswordAsync(email, password);
        }
    }
}

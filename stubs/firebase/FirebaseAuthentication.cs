// Stand-in for the FirebaseAuthentication.net 4.x sign-in library, which no package registry here
// serves. It is not Firebase: it holds only the members TeoSchool's GoogleAuthorization calls, and
// signs in without asking any server (e-mail sign-in accepts any address; redirect sign-in succeeds
// once the browser reaches the auth domain). TeoSchool.csproj compiles it in.
using System;
using System.Threading.Tasks;
using Firebase.Auth.Repository;

namespace Firebase.Auth
{
    public enum FirebaseProviderType
    {
        Github
    }

    public abstract class FirebaseAuthProvider
    {
    }

    public class FirebaseAuthConfig
    {
        public string ApiKey { get; set; }

        public string AuthDomain { get; set; }

        public FirebaseAuthProvider[] Providers { get; set; }

        public FileUserRepository UserRepository { get; set; }
    }

    public class UserCredential
    {
    }

    public class FirebaseAuthClient
    {
        private readonly FirebaseAuthConfig config;

        public FirebaseAuthClient(FirebaseAuthConfig config)
        {
            this.config = config;
        }

        public Task<UserCredential> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            return Task.FromResult(new UserCredential());
        }

        /// <summary>
        /// Hands the provider's sign-in page on the auth domain to redirectDelegate, which shows it
        /// and returns the address the browser was sent back to; null means the user gave up.
        /// </summary>
        public async Task<UserCredential> SignInWithRedirectAsync(FirebaseProviderType providerType, Func<string, Task<string>> redirectDelegate)
        {
            var redirectUri = await redirectDelegate($"https://{config.AuthDomain}/__/auth/handler?providerId={providerType}");
            return redirectUri == null ? null : new UserCredential();
        }
    }
}

namespace Firebase.Auth.Providers
{
    public class GoogleProvider : FirebaseAuthProvider
    {
        public GoogleProvider AddScopes(params string[] scopes) => this;
    }

    public class EmailProvider : FirebaseAuthProvider
    {
    }
}

namespace Firebase.Auth.Repository
{
    public class FileUserRepository
    {
        public FileUserRepository(string folderName)
        {
        }
    }
}

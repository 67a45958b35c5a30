/*
 * Signs a user in to Google through the installed-app OAuth flow, then validates the returned ID
 * token to read the user's claims. LoginAsync must run first, because GetUserInfoAsync reads the
 * ID token from the credential it returns.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Auth; // Para GoogleJsonWebSignature

namespace TrayIcon.Views
{
    public class GoogleAuthService
    {
        private readonly string _clientId = "YOUR_CLIENT_ID.apps.googleusercontent.com";
        private readonly string _clientSecret = "YOUR_CLIENT_SECRET";

        public async Task<UserCredential> LoginAsync()
        {
            var initializer = new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = new ClientSecrets
                {
                    ClientId = _clientId,
                    ClientSecret = _clientSecret
                },
                Scopes = new[] { "email", "profile", "openid" }
            };

            var flow = new GoogleAuthorizationCodeFlow(initializer);
            // Listens on a local loopback address for the browser redirect that carries the
            // authorization code.
            var receiver = new LocalServerCodeReceiver();
            var app = new AuthorizationCodeInstalledApp(flow, receiver);

            return await app.AuthorizeAsync("user", CancellationToken.None);
        }

        public async Task<GoogleJsonWebSignature.Payload> GetUserInfoAsync(UserCredential credential)
        {
            // The ID token exists because the "openid" scope was requested; ValidateAsync checks
            // its signature and expiry and throws if either check fails.
            return await GoogleJsonWebSignature.ValidateAsync(credential.Token.IdToken);
        }
    }
}

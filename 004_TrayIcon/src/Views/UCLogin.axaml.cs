/*
 * Login user control that restores remembered credentials at construction, saves them encrypted
 * when the user logs in with remember-me checked, clears them on reset, and runs a Google sign-in
 * flow. The keys "User", "Password", "RememberMe" and "Google" in Shared's secure store are
 * written by the login and reset handlers and read back by LoadCredentials. Encryption and
 * decryption both use Constants.PasswordEncrypt, so stored values only round-trip under that same
 * key.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using System;
using System.Threading.Tasks;
using TrayIcon.Util;

namespace TrayIcon.Views
{
    public partial class UCLogin : UserControl
    {
        public UCLogin()
        {
            InitializeComponent();
            // LoadCredentials sets TxtUsername, TxtPassword and ChkRememberMe, so it must run
            // after InitializeComponent has created them.
            LoadCredentials();
        }

        private void LoadCredentials()
        {
            string remember = Shared.SecureLoad("RememberMe");

            // Only the exact value "1", written by OnNormalLogin, restores the fields; the empty
            // string left by OnReset or a missing entry keeps them blank.
            if (remember == "1")
            {
                string? u = Shared.SecureLoad("User");
                string? p = Shared.SecureLoad("Password");

                ChkRememberMe.IsChecked = true;

                // A missing username becomes "" before decrypting, matching the p ?? "" handling
                // of the password.
                if (u == null)
                    u = "";

                string? username = Shared.Decrypt(u, Constants.PasswordEncrypt);
                string? plainPassword = Shared.Decrypt(p ?? "", Constants.PasswordEncrypt);

                TxtUsername.Text = username;
                TxtPassword.Text = plainPassword;
            }
        }

        private void OnGoogleLoginPointerPressed(object sender, Avalonia.Input.PointerPressedEventArgs e)
        {
            LoginWithGoogleAsync();
        }


        public void OnNormalLogin(object sender, RoutedEventArgs args)
        {
            // IsChecked is bool?, so a null state counts as unchecked and nothing is saved.
            if (ChkRememberMe.IsChecked == true)
            {
                string? u = Shared.Encrypt(TxtUsername.Text ?? "", Constants.PasswordEncrypt);
                string? p = Shared.Encrypt(TxtPassword.Text ?? "", Constants.PasswordEncrypt);

                Shared.SecureSave("User", u);
                Shared.SecureSave("Password", p);
                Shared.SecureSave("RememberMe", "1");
                Shared.SecureSave("Google", "0");
            }
        }


        public void OnReset(object sender, RoutedEventArgs args) 
        {
            // Empty strings are written rather than entries removed, which makes LoadCredentials
            // skip restoring on the next start.
            Shared.SecureSave("User", "");
            Shared.SecureSave("Password", "");
            Shared.SecureSave("RememberMe", "");
            Shared.SecureSave("Google", "");

            TxtUsername.Text = "";
            TxtPassword.Text = "";
            ChkRememberMe.IsChecked = false;

            var topLevel = TopLevel.GetTopLevel(this) as Window;
            var box = MessageBoxManager
                .GetMessageBoxStandard(
                    "Credentials",
                    "Your credentials was reseted, You have to put again to login again!",
                    ButtonEnum.Ok
                );

            box.ShowWindowDialogAsync(topLevel);
        }

        public void OnGoogleLogin(object sender, RoutedEventArgs args)
        {
            LoginWithGoogleAsync();
        }


        private readonly GoogleAuthService _authService = new GoogleAuthService();

        public async System.Threading.Tasks.Task LoginWithGoogleAsync()
        {
            var credential = await _authService.LoginAsync();

            // User info is fetched with the credential returned by the awaited sign-in, so it
            // cannot start before that sign-in finishes.
            var user = await _authService.GetUserInfoAsync(credential);

            Console.WriteLine("Nome: " + user.Name);
            Console.WriteLine("Email: " + user.Email);

            if (!Shared.IsNullOrEmptyString(user.Email))
            {
                string login_user = Shared.Encrypt(user.Email ?? "", Constants.PasswordEncrypt);
                string pass_user = Shared.Encrypt(user.Email ?? "", Constants.PasswordEncrypt);
            }
        }
    }
}

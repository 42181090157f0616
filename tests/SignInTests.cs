/*
 * In-process tests of sign-in, sign-out and remember-me through MainWindowViewModel, checking what
 * reaches the credential store. SetSetting points the app at another server by writing into
 * ConfigurationManager.AppSettings. It returns the previous value so the caller can restore it.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CYROTO.Services;
using CYROTO.Services.Credentials;
using CYROTO.Client;
using CYROTO.ViewModels;
using Xunit;

public class SignInTests
{
    public static string SetSetting(string key, string value)
    {
        var settings = ConfigurationManager.AppSettings;
        string previous = settings[key];
        // AppSettings is read-only by default; clearing the non-public IsReadOnly flag through
        // reflection allows the write.
        typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(settings, false);
        settings[key] = value;
        return previous;
    }

    [Fact]
    public async Task SignInSavesTheTokenAndSignOutDeletesIt()
    {
        var viewModel = new MainWindowViewModel();
        var tokenController = new TokenController(new IdentityServerClient());
        Assert.True(await viewModel.Login("player", "secret", false));
        string token = await tokenController.GetToken();
        Assert.False(string.IsNullOrEmpty(token));

        // After the cache is cleared the same token still comes back, so it is read from the
        // credential store, where the stored value is not the plain token.
        CacheManagerController.DeleteAllCredential();
        Assert.Equal(token, await tokenController.GetToken());
        Assert.NotEqual(token, CredentialManagerController.ReadCredential(CredentialManagerController.ApplicationTokenName).Password);

        Assert.True(await viewModel.Logout());
        Assert.Null(await tokenController.GetToken());
    }

    [Fact]
    public async Task UnknownUserAndWrongPasswordAreRefused()
    {
        var viewModel = new MainWindowViewModel();
        Assert.Equal("invalid_client", (await Assert.ThrowsAsync<HttpRequestException>(() => viewModel.Login("nobody", "secret", false))).Message);
        Assert.Equal("invalid_grant", (await Assert.ThrowsAsync<HttpRequestException>(() => viewModel.Login("player", "wrong", false))).Message);

        // Clears the cached static discovery document so the next sign-in contacts the new URL;
        // nothing is expected to answer on port 1.
        typeof(IdentityServerClient).GetField("_discoveryDocument", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        string identityServer = SetSetting("IdentityServerUrl", "http://127.0.0.1:1");
        try
        {
            await Assert.ThrowsAnyAsync<System.Exception>(() => viewModel.Login("player", "secret", false));
        }
        finally
        {
            SetSetting("IdentityServerUrl", identityServer);
        }
        // Once the setting is restored, sign-in must succeed again.
        Assert.True(await viewModel.Login("player", "secret", false));
    }

    [Fact]
    public async Task RememberMeSavesRestoresAndRemovesTheLoginAndPassword()
    {
        var viewModel = new MainWindowViewModel();
        Assert.True(await viewModel.SaveLoginPasswordCredentials("player", "secret"));
        Assert.Equal(("player", "secret"), await viewModel.GetLoginPasswordCredentials());
        // The stored password must not be the plain one.
        Assert.NotEqual("secret", CredentialManagerController.ReadCredential(CredentialManagerController.ApplicationName).Password);

        Assert.True(await viewModel.RemoveLoginPasswordCredentials());
        Assert.Equal(((string)null, (string)null), await viewModel.GetLoginPasswordCredentials());

        // Signing in with remember set saves the login pair; RemoveAllCredentials must then clear
        // both that pair and the token.
        Assert.True(await viewModel.Login("player", "secret", true));
        Assert.True(await viewModel.RemoveAllCredentials());
        Assert.Equal(((string)null, (string)null), await viewModel.GetLoginPasswordCredentials());
        Assert.Null(CredentialManagerController.ReadCredential(CredentialManagerController.ApplicationTokenName));
    }
}

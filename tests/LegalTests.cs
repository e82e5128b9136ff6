using UnityEngine;
using Xunit;

public class LegalTests : GameTest
{
    const string Url = "https://www.publisher.example/legal/priv_tou.html#textBox_";

    static UniWebView ModalView() { return GameObject.Find("WebViewPresenter").GetComponent<UniWebView>(); }
    static bool ModalShown() { return GameObject.Find("WebViewModal").GetComponent<Canvas>().enabled; }
    static string Bundled(string name) { return Resources.Load<TextAsset>(name).text; }

    static void Click(string name) { Commands.Run("click " + name); }

    static void Title()
    {
        Scenes.RegisterAll();
        Commands.Start("Title");
        Commands.Wait(0.5f);
        Click("SettingsButton");
    }

    // Offline, the settings' terms and privacy buttons show the bundled texts in the web view modal; Close hides it.
    [Fact]
    public void TermsAndPrivacyShowOfflineFromTheBundledText()
    {
        Title();
        Click("TermsButton");
        Assert.True(ModalShown());
        Assert.Equal(Bundled("terms"), ModalView().Html);
        Assert.True(ModalView().Shown);

        Click("WebViewCloseButton");
        Assert.False(ModalShown());
        Assert.Null(ModalView());

        Click("PrivacyButton");
        Assert.Equal(Bundled("privacy"), ModalView().Html);
    }

    // A page shown online has both pages fetched for the cache (only those that loaded replace it); the cache is shown
    // offline from the next launch on.
    [Fact]
    public void OnlinePagesAreCachedForTheNextLaunch()
    {
        Title();
        Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Engine.WebPages[Url + "tou_a"] = "Terms, new";
        Click("TermsButton");
        Commands.Wait(0.1f);
        Assert.Equal("Terms, new", ModalView().Html);
        Click("WebViewCloseButton");
        Engine.InternetReachability = NetworkReachability.NotReachable;
        Click("TermsButton");
        Assert.Equal(Bundled("terms"), ModalView().Html);
        Commands.Quit();

        Restart();
        Title();
        Click("TermsButton");
        Assert.Equal("Terms, new", ModalView().Html);
        Click("WebViewCloseButton");
        Click("PrivacyButton");
        Assert.Equal(Bundled("privacy"), ModalView().Html);
    }

    // The agreement's links open the web panel: the page when online, the bundled terms offline, an error for other pages.
    [Fact]
    public void AgreementLinksFallBackToTheBundledTextOffline()
    {
        Title();
        var view = Object.FindObjectOfType<UniWebView>();
        Click("AgreementTermsButton");
        Assert.True(GameObject.Find("WebPanel") != null && view.Shown);
        Assert.Equal(Bundled("terms"), view.Html);
        Click("WebCloseButton");
        Assert.False(view.Shown || GameObject.Find("WebPanel") != null);

        Engine.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Engine.WebPages["http://www.publisher.example/legal/priv_tou.html#textBox_priv_a"] = "Privacy, online";
        Click("AgreementPrivacyButton");
        Assert.Equal("Privacy, online", view.Html);
        Click("WebCloseButton");
        Click("HelpButton");
        Click("MoreGamesButton");
        Assert.Equal("Error: Could not load URL.", view.Html);
    }
}

using System;
using System.IO;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;
using static TestHelpers;

// BGM and the PreGame scene: settings kept on the device, splash, screen switching, messages, options, the main
// menu's layout, themes and sounds. Each test starts the program afresh on the example's scenes.
public class PreGameTests : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "pregame-" + Guid.NewGuid().ToString("N") + ".txt");

    public void Dispose()
    {
        File.Delete(prefs);
        File.Delete(prefs + ".empty");
    }

    // A new start of the program (the example's) on the given PlayerPrefs file: a new engine, the settings read from the file.
    void Restart(string _prefs = null) => Player.Restart(null, _prefs ?? prefs);

    // Starts the program and waits for the Play screen (the splash goes on by itself).
    Scenes.PreGameScene Open(string _user = null)
    {
        Restart();
        if (_user != null) BGM.username.Value = _user;
        EngineHost.LoadScene("PreGame");
        Assert.True(EngineHost.RunUntil(() => Scenes.PreGame.main.contents.activeInHierarchy, 10f));
        return Scenes.PreGame;
    }

    // A service that logs in anyone: the account holds 250 gold and 450 experience.
    static GSData Service(GSRequestData _req)
    {
        if (_req.GetString("@class") == ".AccountDetailsRequest")
            return new GSRequestData().AddString("displayName", "Alice")
                .AddObject("currencies", new GSRequestData().AddNumber("GOLD", 250))
                .AddObject("scriptData", new GSRequestData().AddNumber("exp", 450));
        return new GSRequestData().AddString("userId", "u1").AddString("displayName", "Alice");
    }

    [Fact]
    public void SettingsAreKeptAcrossARestart()
    {
        Open();
        BGM.username.Value = "alice";
        BGM.password.Value = "secret";
        BGM.curCardBack.Value = "card_01";
        BGM.curTable.Value = "table_01";
        BGM.curTheme.Value = "theme_01";
        BGM.musicOnGame.Value = true;

        // another device's empty settings: the defaults
        Restart(prefs + ".empty");
        Assert.Equal("", BGM.username.Value);
        Assert.Equal("", BGM.curTheme.Value);
        Assert.False(BGM.musicOnGame.Value);

        Restart();
        Assert.Equal(new[] { "alice", "secret", "card_01", "table_01", "theme_01" },
            new[] { BGM.username.Value, BGM.password.Value, BGM.curCardBack.Value, BGM.curTable.Value, BGM.curTheme.Value });
        Assert.True(BGM.musicOnGame.Value);

        // an empty card, table or theme is not stored: the last choice stays; an empty user name is
        BGM.username.Value = "";
        BGM.curTheme.Value = "";
        Restart();
        Assert.Equal("", BGM.username.Value);
        Assert.Equal("theme_01", BGM.curTheme.Value);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void SplashGoesToPlayAfterItsWaitWithOrWithoutNetwork()
    {
        foreach (bool online in new[] { false, true })
        {
            Restart();
            EngineHost.LoadScene("PreGame");
            Scenes.PreGameScene s = Scenes.PreGame;
            EngineHost.Step();
            if (online) GS.SetService(Service);

            EngineHost.RunFor(1.9f);
            Assert.True(s.splash.contents.activeSelf);
            Assert.False(s.main.contents.activeSelf);

            // online or offline, the splash leaves once its wait is over
            Assert.True(EngineHost.RunUntil(() => s.main.contents.activeSelf, 0.2f));
            Assert.False(s.splash.contents.activeSelf);
            Assert.False(s.splash.cardFlipping.activeSelf);
            Assert.Equal(online, NM.authenticated.Value);
            Assert.Null(EngineHost.LastException);
        }
    }

    [Fact]
    public void SwitchScreenFromTheMainMenu()
    {
        Restart();
        AdsHost.SetReady(true);
        EngineHost.LoadScene("PreGame");
        Scenes.PreGameScene s = Scenes.PreGame;
        // the Play screen's TransitionComplete after the splash: the banner ad for a guest
        Assert.True(EngineHost.RunUntil(() => AdsHost.BannerShowing, 10f));
        Assert.True(s.main.contents.activeSelf);

        int started = 0;
        PreGameSceneController.transitionStartedDelegate count = () => started++;
        PreGameSceneController.OnTransitionStarted += count;
        try
        {
            // a guest's register button opens the Play screen on its register form
            Tap(s.main.guestRegister.GetComponent<UnityEngine.UI.Button>());
            Assert.True(s.account.accountBox.activeSelf);
            Assert.Equal(1, started);
            Assert.True(s.main.contents.activeSelf);

            // a named user's shop button: the main menu hides, the store shows
            BGM.username.Value = "alice";
            Tap(s.main.shopButton);
            Assert.Equal(2, started);
            Assert.False(s.main.contents.activeSelf);
            Assert.True(s.screens.store.gameObject.activeSelf);

            // back to Play: the store hides; a named user's TransitionComplete hooks up the video button
            BGM.SwitchScreen(ScreenDef.Play);
            Assert.Equal(3, started);
            Assert.False(s.screens.store.gameObject.activeSelf);
            Assert.True(s.main.contents.activeSelf);
            Assert.Same(s.main.watchVideoButton.GetComponent<UnityEngine.UI.Button>(), VideoAddManager.Instance.videoButton);
            Assert.Same(s.main.coinDialog, AssetLoaderManager.instance.coinRewardDialog);
        }
        finally { PreGameSceneController.OnTransitionStarted -= count; }
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void ShowMSGShowsATimedMessageThenRunsItsAction()
    {
        Scenes.PreGameScene s = Open();
        int after = 0;
        BGM.ShowMSG("Welcome back", 1.5, () => after++);
        Assert.True(s.dialog.content.activeSelf);
        Assert.Equal("Welcome back", s.dialog.msg.text);
        Assert.False(s.dialog.okButton.gameObject.activeSelf || s.dialog.yesButton.gameObject.activeSelf || s.dialog.noButton.gameObject.activeSelf);

        EngineHost.RunFor(1.4f);
        Assert.Equal(0, after);
        EngineHost.RunFor(0.2f);
        Assert.False(s.dialog.content.activeSelf);
        Assert.Equal(1, after);

        // an Ok dialog opened before the message's time is up stays until it is answered
        BGM.ShowMSG("Welcome back", 1.5, () => after++);
        s.dialog.Show("Saved", () => { });
        EngineHost.RunFor(1.6f);
        Assert.Equal((true, "Saved", 2), (s.dialog.content.activeSelf, s.dialog.msg.text, after));
        Tap(s.dialog.okButton);
        Assert.False(s.dialog.content.activeSelf);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void DialogOkAndYesNoFormsRunThePressedButtonsAction()
    {
        Scenes.PreGameScene s = Open("alice");
        int ok = 0;
        s.dialog.Show("Saved", () => ok++);
        Assert.False(s.dialog.yesButton.gameObject.activeSelf);
        Tap(s.dialog.okButton);
        Assert.Equal(1, ok);
        Assert.False(s.dialog.content.activeSelf);

        // a friend invite arrives; declining it asks yes or no
        GS.RaiseMessage(new GSRequestData().AddString("@class", ".ScriptMessage").AddString("extCode", "FriendInviteMSG")
            .AddObject("data", new GSRequestData().AddString("username", "bob")));
        FriendInviteController invite = s.main.feedList.GetComponentInChildren<FriendInviteController>();
        Assert.Equal("bob", invite._name);

        invite.OnDecline();
        Assert.True(s.dialog.yesButton.gameObject.activeSelf && s.dialog.noButton.gameObject.activeSelf);
        Assert.False(s.dialog.okButton.gameObject.activeSelf);
        Tap(s.dialog.noButton);
        Assert.False(s.dialog.content.activeSelf);
        Assert.True(invite != null);
        Assert.Single(s.main.friendInvites);

        invite.OnDecline();
        Tap(s.dialog.yesButton);
        Assert.True(invite == null);
        Assert.Empty(s.main.friendInvites);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void OptionsTogglesLinksQuitAndLogout()
    {
        Scenes.PreGameScene s = Open("alice");
        OptionsController o = s.options;
        Assert.Same(o.soundImageOn, o.soundImage.sprite);
        Assert.Same(o.musicImageOn, o.musicImage.sprite);

        Tap(s.soundButton);
        Tap(s.musicButton);
        Assert.False(BGM.soundEffectsOn.Value);
        Assert.Same(o.soundImageOff, o.soundImage.sprite);
        Assert.Same(o.musicImageOff, o.musicImage.sprite);

        Tap(s.privacyButton);
        Assert.Equal("http://www.cardgames.example/privacypolicy.html", EngineHost.LastOpenedURL);
        Tap(s.quitButton);
        Assert.True(EngineHost.QuitRequested);

        // logout clears the account and the menu turns to a guest's
        Tap(s.logoutButton);
        EngineHost.RunFor(0.1f);
        Assert.Equal("", BGM.username.Value);
        Assert.Equal("Guest Account", s.main.friendsUserName.text);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void MainMenuLayoutForGuestAndNamedUser()
    {
        Scenes.PreGameScene s = Open();
        MainController m = s.main;
        Assert.Equal("Guest Account", m.friendsUserName.text);
        Assert.True(m.guestRegister.activeSelf);
        Assert.False(m.goldOb.activeSelf || m.experienceOb.activeSelf || m.multiplayerButton.interactable || m.shopButton.interactable);

        // a named user who logs in: the account's gold and experience (450 toward 700)
        BGM.username.Value = "alice";
        GS.SetService(Service);
        EngineHost.RunFor(0.2f);
        Assert.Equal("User: alice", m.friendsUserName.text);
        Assert.False(m.guestRegister.activeSelf);
        Assert.True(m.goldOb.activeSelf && m.experienceOb.activeSelf && m.multiplayerButton.interactable && m.shopButton.interactable);
        Assert.Equal("250", m.goldText.text);
        Assert.Equal(450f / 700f, m.expFill.localScale.x, 4);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void ExperienceCrownTierBounds()
    {
        MainController m = Open("alice").main;
        int[] exp = { 0, 99, 100, 299, 300, 699, 700, 1199, 1200, 5000 };
        int[] crown = { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 };
        int[] max = { 100, 100, 300, 300, 700, 700, 1200, 1200, 2000, 2000 };
        for (int i = 0; i < exp.Length; i++)
        {
            BGM.expPoints.Value = exp[i];
            Assert.Same(m.expCrowns[crown[i]], m.expCrown.sprite);
            Assert.Equal(exp[i] + "/" + max[i], m.expText.text);
        }
    }

    [Fact]
    public void ChosenThemeTableAndCardBackDressTheGameTable()
    {
        Scenes.PreGameScene s = Open();
        BGM.curTheme.Value = "theme_01";
        BGM.curTable.Value = "table_01";
        BGM.curCardBack.Value = "card_01";
        AssetLoaderManager al = AssetLoaderManager.instance;

        Tap(s.kingdomsButton);
        Tap(s.quickButton);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Game" && CardManager.instance != null, 5f));
        EngineHost.Step();

        GameManager gm = Scenes.Game.manager;
        Assert.Same(al.themes[1].scoreBox, gm._scoreBoxImage.sprite);
        Assert.All(gm._playerBoxImages, i => Assert.Same(al.themes[1].playerNameBox, i.sprite));
        // the table's picture closest to the 16:9 screen
        Assert.Same(al.tables[1].aspectRatios[0].background, gm._backgroundImage.sprite);
        Assert.Same(al.cards[1].cardBack, CardManager.instance.cardBack);
        Assert.False(AssetLoaderManager.isPreGame);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void SplashBackgroundIsTheClosestAspectRatio()
    {
        Restart();
        EngineHost.LoadScene("PreGame");
        AssetLoaderManager al = AssetLoaderManager.instance;
        AspectRatioImages a = al.curAspectRatioImages;
        Assert.Same(a.splashBG.aspectRatios[0].background, a.splashBGImage.sprite);

        // the splash redoes it as it starts, and the screens get theirs: a 1.5 screen is nearer 4:3 (1.33) than 16:9 (1.78)
        al.preGameCanvas.sizeDelta = new Vector2(1620, 1080);
        EngineHost.Step();
        Assert.Same(a.splashBG.aspectRatios[1].background, a.splashBGImage.sprite);
        Assert.Same(a.mainBG.aspectRatios[1].background, a.MainBGImage.sprite);
        Assert.Same(a.playBG.aspectRatios[1].background, a.playBGImage.sprite);
        Assert.Same(a.shopBG.aspectRatios[1].background, a.shopBGImage.sprite);
    }

    [Fact]
    public void SoundsOnlyWhileOnAndMusicFollowsTheSetting()
    {
        Scenes.PreGameScene s = Open();
        AudioSource audio = UnityEngine.Object.FindObjectOfType<AudioSource>();
        Assert.True(audio.isPlaying);

        // AssetLoaderManager plays a sound at full volume: a lowered volume shows whether it did
        audio.volume = 0.25f;
        Tap(s.soundButton);
        SoundManager.PlaySound(AudioDef.Notification);
        Assert.Equal(0.25f, audio.volume);
        Tap(s.soundButton);
        SoundManager.PlaySound(AudioDef.Notification);
        Assert.Equal(1f, audio.volume);

        Tap(s.musicButton);
        Assert.False(audio.isPlaying);
        Tap(s.musicButton);
        Assert.True(audio.isPlaying);

        // music off is kept: PreGame starts silent
        Tap(s.musicButton);
        s = Open();
        Assert.False(UnityEngine.Object.FindObjectOfType<AudioSource>().isPlaying);
        Assert.Null(EngineHost.LastException);
    }
}

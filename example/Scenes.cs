/*
 * Builds the PreGame and Game scenes in code as trees of engine objects, and keeps handles to the
 * buttons, labels and controllers that a driving script taps or reads. Register clears both
 * handles, makes the card prefab and gives BuildPreGame and BuildGame to EngineHost.RegisterScene;
 * a builder runs when its scene loads and sets PreGame or Game last. Both builders use the same
 * few helpers (Node, Label, Picture, Btn, Timer, Dialog). Each button's onClick goes to a method
 * of a game script, or to a lambda that shows or hides a panel and sets the launcher's flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The two scenes the game loads, "PreGame" and "Game", as the engine would read them from their scene files: every
/// object and component the scripts use, with the references and values they read. Blank sprites stand in for the
/// art. No game logic lives here; buttons call the handlers of the scripts as the scenes wire them.
/// </summary>
public static class Scenes
{
    /// <summary>What a player of the PreGame scene touches or looks at.</summary>
    public class PreGameScene
    {
        /// <summary>
        /// Switches between the splash, the Play screen and the store; BuildPreGame sets its three
        /// screens further down.
        /// </summary>
        public PreGameSceneController screens;
        public SplashController splash;
        /// <summary>
        /// Its contents start inactive; Player.Launch waits until they show before it taps the
        /// single-player menu.
        /// </summary>
        public MainController main;
        public MatchLaunchController launcher;
        public DialogController dialog;
        // single-player menu: the contract set, then quick or full
        public Button kingdomsButton;
        /// <summary>
        /// Player.Launch taps one of kingdomsButton and complexButton, then one of quickButton and
        /// fullButton. For example, "quick-complex" taps complexButton (SetIsKingdoms(false)) and
        /// then quickButton (SetIsQuick(true)).
        /// </summary>
        public Button complexButton;
        public Button quickButton;
        public Button fullButton;
        // networked (a named user): matchmaking (in the choice Multiplayer opens), or a friend match with the checked
        // friends (in the choice InvitePlay opens); then quick or full (the team buttons, MainController's, pick a partner first)
        public Button onlineKingdomsButton;
        public Button onlineComplexButton;
        public Button friendsKingdomsButton;
        public Button friendsComplexButton;
        // the friends tab (the feed tab's button is MainController's)
        public Button friendsButton;
        // the friend match waiting window's cancel (the loading box's is MatchLaunchController.closeButton)
        public Button cancelFriendMatchButton;
        // options: sound and music toggles, privacy link, quit, logout
        public OptionsController options;
        public Button soundButton, musicButton, privacyButton, quitButton, logoutButton;
        // the Play screen's account box (a guest's Register opens it): its login box's "Forgot password", the recovery
        // box's send
        public PlayController account;
        public Button forgotPasswordButton, sendPasswordButton;
        // the account settings panel (the Play screen's UpdateAccount button opens it) and its close
        public AccountSettingsController accountSettings;
        public Button closeAccountSettingsButton;
        // the store screen: each item's Buy button (in StoreController.allItems order) and Back to Play
        public Button[] buyButtons;
        /// <summary>
        /// Returns to the Play screen through BGM.SwitchScreen(ScreenDef.Play).
        /// </summary>
        public Button storeBackButton;
    }

    /// <summary>What a player of the Game scene touches or looks at.</summary>
    public class GameScene
    {
        public GameManager manager;
        public DialogController dialog;
        public OkDialogController okDialog;
        public KingdomController kingdoms;
        public HandController[] hands;
        public PlayerController[] players;
        public ScoreWindowController scoreWindow;
        public Text remainingKingdoms;
        public RewardsDialogController rewards;
        // the table's buttons: score window, quick help (and its close), settings with music, sound and leave
        public Button scoresButton, helpButton, closeHelpButton, settingsButton, musicButton, soundButton, leaveButton;
    }

    /// <summary>The latest build of each scene (rebuilt on every load, as the engine does).</summary>
    public static PreGameScene PreGame;
    /// <summary>
    /// Player.InGame checks this for null as well as the scene name, so the table is read only
    /// after BuildGame has finished.
    /// </summary>
    public static GameScene Game;

    /// <summary>
    /// Built once per Register and reused by every Game build through CardManager.cardPrefab.
    /// </summary>
    static GameObject cardPrefab;
    /// <summary>
    /// Every canvas gets this size through its sizeDelta.
    /// </summary>
    static readonly Vector2 screenSize = new Vector2(1920, 1080);

    // the strings the kingdom buttons pass, in Kingdom order
    static readonly string[] kingdomKeys = { "king of hearts", "queens", "diamonds", "collection", "lorvilio", "complex" };

    /// <summary>
    /// Registers both scenes and the card prefab with the engine; call once after each EngineHost.Reset().
    /// </summary>
    public static void Register()
    {
        // After an EngineHost.Reset, both handles stay null until a scene is built again on the
        // new engine. Code that tests them for null therefore never reaches objects of the
        // previous engine.
        PreGame = null;
        Game = null;
        // Made before the builders are registered, because BuildGame reads cardPrefab.
        cardPrefab = MakeCardPrefab();
        // Only hands over the builders; no scene object exists until a scene is loaded.
        EngineHost.RegisterScene("PreGame", BuildPreGame);
        EngineHost.RegisterScene("Game", BuildGame);
    }

    // ------------------------------------------------------------------ PreGame

    static void BuildPreGame()
    {
        var s = new PreGameScene();

        // Each scene has its own root EventSystem; Player.Tap builds its PointerEventData from
        // EventSystem.current.
        Node("EventSystem", null).AddComponent<EventSystem>();
        Sound().clip = new AudioClip { name = "pregame_music" };

        RectTransform canvas = Canvas("PreGameCanvas");

        // the asset loader (kept across scenes) with the rewarded-video manager beside it
        var persistent = Node("AssetLoader", null);
        // Parented with the network object at 539 and given the canvas, the sound list, the table
        // and card images and the themes below.
        AssetLoaderManager al = persistent.AddComponent<AssetLoaderManager>();
        persistent.AddComponent<VideoAddManager>();
        Network(persistent.transform); // kept with it, so the realtime session lives on into the Game scene
        al.preGameCanvas = canvas;
        al.sounds = new List<AudioItem>();
        // One AudioItem per AudioDef value, with a clip of the same name, so a lookup of any
        // AudioDef finds a clip.
        foreach (AudioDef sound in Enum.GetValues(typeof(AudioDef)))
            al.sounds.Add(new AudioItem { name = sound, audio = new AudioClip { name = sound.ToString() } });
        CustomBackgroundImages table = Backgrounds("table_00");
        CustomCardImage back = new CustomCardImage { name = "card_00", cardBack = Blank("card_00") };
        // a second table, card back and theme, as the store offers
        CustomBackgroundImages table1 = Backgrounds("table_01");
        CustomCardImage back1 = new CustomCardImage { name = "card_01", cardBack = Blank("card_01") };
        al.tables = new List<CustomBackgroundImages> { table, table1 };
        al.cards = new List<CustomCardImage> { back, back1 };
        // Both themes use the first card back and the first table; only their score box and name
        // box sprites differ.
        al.themes = new List<ThemeEntry> {
            new ThemeEntry { name = "theme_00", scoreBox = Blank("scoreBox"), playerNameBox = Blank("playerNameBox"), cardBack = back, gameBackground = table },
            new ThemeEntry { name = "theme_01", scoreBox = Blank("scoreBox_01"), playerNameBox = Blank("playerNameBox_01"), cardBack = back, gameBackground = table }
        };
        al.curTheme = new GameThemeInfo();
        // Backgrounds gives each of these a 16x9 and a 4x3 entry, and the four Images are made on
        // the PreGame canvas.
        al.curAspectRatioImages = new AspectRatioImages {
            mainBG = Backgrounds("main"), playBG = Backgrounds("play"), shopBG = Backgrounds("shop"), splashBG = Backgrounds("splash"),
            MainBGImage = Picture("MainBG", canvas), playBGImage = Picture("PlayBG", canvas),
            shopBGImage = Picture("ShopBG", canvas), splashBGImage = Picture("SplashBG", canvas)
        };

        // The one message box of this scene; the Play screen uses it for both coin and other
        // messages (622-623), and Player.Watch reads its text.
        s.dialog = Dialog(canvas);

        // splash
        var splashGo = Node("Splash", canvas);
        s.splash = splashGo.AddComponent<SplashController>();
        s.splash.contents = Node("Contents", splashGo.transform);
        s.splash.cardFlipping = Node("CardFlipping", s.splash.contents.transform);
        // The splash waits this long before going on; Player.Launch allows 120 s of engine time
        // for the Play screen to show.
        s.splash.initialWaitTime = 2f;
        s.splash.canvas = canvas;
        s.splash.al = al;

        // match launcher
        var launchGo = Node("MatchLaunch", canvas);
        // The launcher's darken layer, box and friend box start inactive.
        MatchLaunchController ml = s.launcher = launchGo.AddComponent<MatchLaunchController>();
        ml.darken = Node("Darken", launchGo.transform, false);
        ml.box = Node("Box", launchGo.transform, false);
        ml.boxTransform = Rect(ml.box);
        ml.statusLabel = Label("Status", ml.box.transform);
        ml.title = Rect(Node("Title", ml.box.transform));
        ml.closeButton = Rect(Btn("Close", ml.box.transform, ml.CancelMatchmaking).gameObject);
        ml.friendBox = Node("FriendBox", launchGo.transform, false);
        Transform fb = ml.friendBox.transform;
        ml.cardAnimation = Rect(Node("CardAnimation", fb));
        ml.friendMatchPlayButton = Rect(Btn("Play", fb, ml.OnLaunchFriendMatchButtonClicked).gameObject);
        s.cancelFriendMatchButton = Btn("Cancel", fb, ml.CancelFriendMatching);
        // The friend match Play button starts hidden.
        ml.friendMatchPlayButton.gameObject.SetActive(false);
        ml.users = new Text[3];
        ml.waitingAnimations = new GameObject[3];
        ml.userAnimationFill = new Image[3];
        ml.userChecked = new Image[3];
        ml.userNotChecked = new Image[3];
        ml.closeButtons = new Button[3];
        // Three friend slots, each with a name label, a waiting animation, checked and unchecked
        // images and a Remove button; the labels, images and buttons start hidden or disabled.
        for (int i = 0; i < 3; i++)
        {
            // A per-iteration copy for the lambda. A C# for loop shares i across iterations, so
            // capturing i itself would make every Remove button pass 3, the value i has when the
            // loop ends.
            int x = i;
            ml.users[i] = Label("User" + i, fb);
            ml.users[i].gameObject.SetActive(false);
            ml.waitingAnimations[i] = Node("Waiting" + i, fb);
            ml.userAnimationFill[i] = Picture("Fill", ml.waitingAnimations[i].transform);
            ml.userChecked[i] = Picture("Checked" + i, fb);
            ml.userNotChecked[i] = Picture("NotChecked" + i, fb);
            ml.userChecked[i].enabled = ml.userNotChecked[i].enabled = false;
            ml.closeButtons[i] = Btn("Remove" + i, fb, () => ml.OnRemoveButtonClicked(x));
            ml.closeButtons[i].gameObject.SetActive(false);
        }
        // Each layout array holds three entries, like the slot arrays above.
        ml.closeButtonPos = new float[] { 120, 160, 200 };
        ml.friendWindowPos = new float[] { 0, -20, -40 };
        ml.boxHeights = new float[] { 300, 380, 460 };
        ml.boxHeightPositions = new float[] { 0, -40, -80 };
        ml.waitingAnimPositions = new float[] { -80, -120, -160 };
        ml.playButtonPositions = new float[] { -80, -120, -160 };
        ml.waitingIncrement = 0.1f;
        ml.waitingFrameSpeed = 0.05f;

        // main menu (the Play screen); its contents show once the splash has gone
        var mainGo = Node("Main", canvas);
        MainController mc = s.main = mainGo.AddComponent<MainController>();
        // Starts inactive, so the Play screen shows nothing until its contents are switched on
        // after the splash.
        mc.contents = Node("Contents", mainGo.transform, false);
        Transform c = mc.contents.transform;
        mc.iPhoneXobjects = Node("iPhoneX", c).transform;
        mc.coinDialog = s.dialog;
        mc.dialog = s.dialog;
        mc.launcher = ml;
        mc.videoTitle = Node("VideoTitle", c);
        // Btn adds no listener for a null action, so taps on this button reach only listeners
        // added later.
        mc.watchVideoButton = Btn("WatchVideo", c, null).gameObject;
        mc.guestRegister = Btn("Register", c, mc.OnNewRegister).gameObject;
        mc.shopObject = Btn("Shop", c, mc.GoToStore).gameObject;
        mc.shopButton = mc.shopObject.GetComponent<Button>();
        mc.friendCounter = Node("FriendCounter", c);
        mc.experienceOb = Node("Experience", c);
        mc.goldOb = Node("Gold", c);
        mc.removeOb = Node("Remove", c);
        mc.inviteOb = Node("Invite", c);
        mc.addFriendsOb = Node("AddFriends", c);
        mc.updateAccountOb = Btn("UpdateAccount", c, null).gameObject;
        mc.numOnlineFriendsOb = Node("NumOnlineFriends", c);
        // Shared by the Feed and Friends buttons. tab(true) shows the feed tab, hides the friends
        // tab and hides the feed notification; tab(false) does the reverse with the friends tab
        // and its notification.
        Action<bool> tab = feed => { mc.feedTab.SetActive(feed); mc.friendsTab.SetActive(!feed); (feed ? mc.feedNotification : mc.friendsNotification).SetActive(false); };
        mc.feedButton = Btn("Feed", c, () => tab(true));
        s.friendsButton = Btn("Friends", c, () => tab(false));
        mc.numOnlineFriendsText1 = Label("NumOnline1", c, "0");
        mc.numOnlineFriendsText2 = Label("NumOnline2", c, "0");
        mc.feedTab = Node("FeedTab", c);
        mc.friendsTab = Node("FriendsTab", c);
        mc.feedList = Node("FeedList", mc.feedTab.transform).AddComponent<VerticalLayoutGroup>();
        mc.friendsList = Node("FriendsList", mc.friendsTab.transform).AddComponent<VerticalLayoutGroup>();
        mc.feedNotification = Node("FeedNotification", c, false);
        mc.friendsNotification = Node("FriendsNotification", c, false);
        mc.friendInvitePrefab = FriendInvitePrefab();
        mc.friendPrefab = FriendPrefab();
        mc.matchInvitePrefab = MatchInvitePrefab();
        mc.expFill = Node("ExpFill", c).transform;
        mc.friendsUserName = Label("UserName", c);
        mc.expText = Label("Exp", c);
        mc.goldText = Label("GoldText", c);
        mc.expCrowns = new Sprite[5];
        for (int i = 0; i < 5; i++) mc.expCrowns[i] = Blank("crown" + i);
        mc.expCrown = Picture("Crown", c);
        // the online-match choice: matchmaking for kingdoms or complex
        GameObject onlineMatch = Node("OnlineMatchSelect", c, false);
        mc.multiplayerButton = Btn("Multiplayer", c, () => onlineMatch.SetActive(true));
        mc.addFriendButton = Btn("AddFriend", c, null);
        mc.removeFriendButton = Btn("RemoveFriends", c, mc.OnDeleteFriendsButtonClicked);
        mc.inviteFriendsFB = Btn("InviteFriendsFB", c, null);
        // the friend-match choice: plain or team, kingdoms or complex
        GameObject friendMatch = Node("FriendMatchSelect", c, false);
        // The checked friends are cleared before the friend-match choice opens, so a new choice
        // starts with no friends checked.
        mc.invitePlayButton = Btn("InvitePlay", c, () => { mc.ClearCheckedFriends(); friendMatch.SetActive(true); });
        // Both start non-interactable, so Player.Tap does nothing on them; Tap invokes onClick
        // only on an interactable button.
        mc.removeFriendButton.interactable = mc.invitePlayButton.interactable = false;
        // Made without a listener here; they are wired at 696-697, after the online lambda exists.
        mc.teamComplexButton = Btn("TeamComplex", friendMatch.transform, null);
        mc.teamKingdomsButton = Btn("TeamKingdoms", friendMatch.transform, null);
        mc.partnerSelectPopUp = Node("PartnerSelect", c, false);
        mc.teamChoice = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            // Per-iteration copy, as at 596, so Pick0 to Pick2 pass 0, 1 and 2 to PickTeammate
            // after the popup closes.
            int x = i;
            mc.teamChoice[i] = Label("TeamChoice" + i, mc.partnerSelectPopUp.transform);
            Btn("Pick" + i, mc.partnerSelectPopUp.transform, () => { mc.partnerSelectPopUp.SetActive(false); mc.PickTeammate(x); });
        }

        // single-player: pick the contract set, then quick or full (which launches)
        mc.quickFullSelectPopup = Node("QuickFullSelect", c, false);
        GameObject popup = mc.quickFullSelectPopup;
        s.kingdomsButton = Btn("SinglePlayerKingdoms", c, () => { ml.SetNetworked(false); ml.SetIsTeam(false); ml.SetIsKingdoms(true); popup.SetActive(true); });
        s.complexButton = Btn("SinglePlayerComplex", c, () => { ml.SetNetworked(false); ml.SetIsTeam(false); ml.SetIsKingdoms(false); popup.SetActive(true); });
        s.quickButton = Btn("Quick", popup.transform, () => { popup.SetActive(false); ml.SetIsQuick(true); });
        s.fullButton = Btn("Full", popup.transform, () => { popup.SetActive(false); ml.SetIsQuick(false); });
        // Sets every launcher flag, then closes both choice panels. For example, TeamKingdoms
        // calls online(true, true, true): a networked friend match for a team with kingdoms, which
        // goes to SelectPartner instead of opening the quick/full popup.
        Action<bool, bool, bool> online = (friends, team, kingdoms) => {
            ml.SetNetworked(true); ml.SetIsFriends(friends); ml.SetIsTeam(team); ml.SetIsKingdoms(kingdoms);
            friendMatch.SetActive(false); onlineMatch.SetActive(false);
            if (team) mc.SelectPartner(); else popup.SetActive(true);
        };
        s.onlineKingdomsButton = Btn("OnlineKingdoms", onlineMatch.transform, () => online(false, false, true));
        s.onlineComplexButton = Btn("OnlineComplex", onlineMatch.transform, () => online(false, false, false));
        s.friendsKingdomsButton = Btn("FriendsKingdoms", friendMatch.transform, () => online(true, false, true));
        s.friendsComplexButton = Btn("FriendsComplex", friendMatch.transform, () => online(true, false, false));
        mc.teamKingdomsButton.onClick.AddListener(() => online(true, true, true));
        mc.teamComplexButton.onClick.AddListener(() => online(true, true, false));

        // store screen: a few items of the app store's products, each with its price and Buy button
        var storeGo = Node("Store", canvas, false);
        storeGo.AddComponent<LobbyController>();
        StoreController sc = storeGo.AddComponent<StoreController>();
        sc.allItems = new List<ShopItemController>();
        s.buyButtons = new Button[3];
        // Three items with IDs "vip_1" to "vip_3". buyButtons[i] belongs to allItems[i] and calls
        // that item's own OnBuyButton.
        for (int i = 0; i < 3; i++)
        {
            ShopItemController item = Node("Item" + (i + 1), storeGo.transform).AddComponent<ShopItemController>();
            item.itemID.Value = "vip_" + (i + 1);
            item.androidID = "com.braterio.trexvip." + (i + 1);
            item.priceField = Label("Price", item.transform);
            s.buyButtons[i] = Btn("Buy", item.transform, item.OnBuyButton);
            sc.allItems.Add(item);
        }
        s.storeBackButton = Btn("Back", storeGo.transform, () => BGM.SwitchScreen(ScreenDef.Play));

        var screensGo = Node("Screens", canvas);
        // Given the splash, the Play screen (the MainController) and the store's LobbyController.
        s.screens = screensGo.AddComponent<PreGameSceneController>();
        s.screens.splash = s.splash;
        s.screens.play = mc;
        s.screens.store = storeGo.GetComponent<LobbyController>();

        // options
        var optGo = Node("Options", canvas);
        OptionsController oc = optGo.AddComponent<OptionsController>();
        oc.soundImageOn = Blank("soundOn");
        oc.soundImageOff = Blank("soundOff");
        oc.musicImageOn = Blank("musicOn");
        oc.musicImageOff = Blank("musicOff");
        oc.soundImage = Picture("Sound", optGo.transform);
        oc.musicImage = Picture("Music", optGo.transform);
        s.options = oc;
        // Each options button calls the matching OptionsController method; the on and off sprites
        // above are the images it can show.
        s.soundButton = Btn("ToggleSound", optGo.transform, oc.ToggleSound);
        s.musicButton = Btn("ToggleMusic", optGo.transform, oc.ToggleMusic);
        s.privacyButton = Btn("Privacy", optGo.transform, oc.ViewPrivacyPolicy);
        s.quitButton = Btn("Quit", optGo.transform, oc.OnQuitButton);
        s.logoutButton = Btn("Logout", optGo.transform, oc.Logout);

        // account settings
        var accGo = Node("AccountSettings", canvas, false);
        AccountSettingsController ac = s.accountSettings = accGo.AddComponent<AccountSettingsController>();
        Transform a = accGo.transform;
        ac.displayNameInput = Node("DisplayNameInput", a).AddComponent<InputField>();
        ac.emailInput = Node("EmailInput", a).AddComponent<InputField>();
        ac.passwordInput = Node("PasswordInput", a).AddComponent<InputField>();
        ac.verifyPasswordInput = Node("VerifyPasswordInput", a).AddComponent<InputField>();
        ac.displayNameTextActive = Label("DisplayName", a);
        ac.emailAddressTextActive = Label("Email", a);
        ac.displayNameSave = Btn("SaveDisplayName", a, ac.UpdateDisplayName);
        ac.emailAddressSave = Btn("SaveEmail", a, ac.UpdateEmailAddress);
        ac.changePasswordSave = Btn("SavePassword", a, ac.UpdatePassword);
        ac.displayNameEdit = Btn("EditDisplayName", a, ac.EditDisplayNameClicked);
        ac.emailAddressEdit = Btn("EditEmail", a, ac.EditEmailAddressClicked);
        ac.changePasswordEdit = Btn("EditPassword", a, ac.ChangePasswordClicked);
        ac.nonValidPasswordImage = Picture("NonValidPassword", a);
        ac.nonValidEmailImage = Picture("NonValidEmail", a);
        ac.showReenterPasswordLabel = Node("ReenterPassword", a);
        // Each change to a field runs its own check; per the comment at 761, these checks set the
        // Save buttons and the re-entry field.
        ac.displayNameInput.onValueChanged.AddListener(_ => ac.ValidifyDisplayName());
        ac.emailInput.onValueChanged.AddListener(_ => ac.ValidifyEmail());
        ac.passwordInput.onValueChanged.AddListener(_ => ac.ValidifyPassword());
        ac.verifyPasswordInput.onValueChanged.AddListener(_ => ac.ValidifyPasswordReentry());
        // nothing to save or re-enter yet (the Validify methods set these as the fields change)
        ac.displayNameSave.interactable = ac.emailAddressSave.interactable = ac.changePasswordSave.interactable = false;
        ac.verifyPasswordInput.interactable = false;
        ac.nonValidPasswordImage.gameObject.SetActive(false);
        ac.nonValidEmailImage.enabled = false;
        // Wired here because the account settings panel is built after the Play screen; Btn gave
        // the UpdateAccount button no listener at 636.
        mc.updateAccountOb.GetComponent<Button>().onClick.AddListener(() => accGo.SetActive(true));
        s.closeAccountSettingsButton = Btn("Close", a, () => accGo.SetActive(false));

        // the Play screen's account box: log in or register while the user name and password hold something, or the
        // password recovery box (mail goes to this machine)
        var accountGo = Node("Account", c);
        // Its account box starts inactive, with the login box inside it active and the recovery
        // box inactive.
        PlayController pc = s.account = accountGo.AddComponent<PlayController>();
        pc.accountBox = Node("Box", accountGo.transform, false);
        pc.LoginBox = Node("LoginBox", pc.accountBox.transform);
        pc.RecoveryBox = Node("RecoveryBox", pc.accountBox.transform, false);
        pc.usernameInput = Node("UserName", pc.LoginBox.transform).AddComponent<InputField>();
        pc.passwordInput = Node("Password", pc.LoginBox.transform).AddComponent<InputField>();
        // Either field changing re-checks the login; Login and Register start non-interactable
        // until that check allows them.
        pc.usernameInput.onValueChanged.AddListener(_ => pc.ValidifyLogin());
        pc.passwordInput.onValueChanged.AddListener(_ => pc.ValidifyLogin());
        pc.loginButton = Btn("Login", pc.LoginBox.transform, pc.Login);
        pc.registerButton = Btn("Register", pc.LoginBox.transform, pc.Register);
        pc.loginButton.interactable = pc.registerButton.interactable = false;
        s.forgotPasswordButton = Btn("ForgotPassword", pc.LoginBox.transform, pc.ForgotPassword);
        // Shares the login and recovery boxes with the PlayController, so both controllers show or
        // hide the same objects.
        ForgotEmailController fe = accountGo.AddComponent<ForgotEmailController>();
        fe.LoginBox = pc.LoginBox;
        fe.RecoveryBox = pc.RecoveryBox;
        fe.To = Node("To", fe.RecoveryBox.transform).AddComponent<InputField>();
        fe.SMTPClient = "localhost";
        fe.SMTPPort = 25;
        fe.UserName = "";
        fe.UserPass = "";
        fe.Subject = "Your password";
        fe.Body = "";
        s.sendPasswordButton = Btn("Send", fe.RecoveryBox.transform, fe.sendEmail);

        var initGo = Node("GameInitialization", canvas);
        // The black-out object starts inactive.
        initGo.AddComponent<GameInitializationController>().blackOut = Node("BlackOut", initGo.transform, false);

        // Set last, so Scenes.PreGame stays null while the build runs; Player.Watch reads its
        // dialog through ?. for that reason.
        PreGame = s;
    }

    static GameObject FriendPrefab()
    {
        // EngineHost.NewPrefab makes the object that MainController copies for each friend row.
        GameObject p = EngineHost.NewPrefab("FriendEntry");
        p.AddComponent<RectTransform>();
        FriendEntryController f = p.AddComponent<FriendEntryController>();
        f.statusImage = Picture("Status", p.transform);
        f.usernameText = Label("UserName", p.transform);
        f.checkBox = Node("Check", p.transform).AddComponent<Toggle>();
        // through a component of the prefab, so that each copy's toggle calls its own entry
        CheckBoxListener listener = f.checkBox.gameObject.AddComponent<CheckBoxListener>();
        // Points at the entry on the same prefab, the link that the comment at 810 relies on for
        // each copy.
        listener.entry = f;
        f.checkBox.onValueChanged.AddListener(listener.OnValueChanged);
        return p;
    }

    /// <summary>The friend entry toggle's listener, as the prefab file wires it: the entry's OnCheck on each change.</summary>
    public class CheckBoxListener : MonoBehaviour
    {
        public FriendEntryController entry;
        /// <summary>
        /// The new toggle value is dropped; OnCheck takes no argument.
        /// </summary>
        public void OnValueChanged(bool _isOn) { entry.OnCheck(); }
    }

    static GameObject FriendInvitePrefab()
    {
        // The Accept and Decline buttons are not kept in any field; they exist only to call this
        // invite's handlers.
        GameObject p = EngineHost.NewPrefab("FriendInvite");
        p.AddComponent<RectTransform>();
        FriendInviteController f = p.AddComponent<FriendInviteController>();
        f.text = Label("Text", p.transform);
        Btn("Accept", p.transform, f.OnAccept);
        Btn("Decline", p.transform, f.OnDecline);
        return p;
    }

    static GameObject MatchInvitePrefab()
    {
        // Built like the friend invite prefab, with a details label and buttons that call the
        // match invite's accept and decline handlers.
        GameObject p = EngineHost.NewPrefab("MatchInvite");
        p.AddComponent<RectTransform>();
        GameInviteController g = p.AddComponent<GameInviteController>();
        g.details = Label("Details", p.transform);
        Btn("Accept", p.transform, g.OnAcceptMatch);
        Btn("Decline", p.transform, g.OnDeclineMatch);
        return p;
    }

    // ------------------------------------------------------------------ Game

    static void BuildGame()
    {
        var s = new GameScene();

        // The Game scene gets its own EventSystem and a sound object with no clip.
        Node("EventSystem", null).AddComponent<EventSystem>();
        Sound();

        RectTransform canvas = Canvas("GameCanvas");
        Transform cv = canvas;

        var gmGo = Node("GameManager", cv);
        GameManager gm = s.manager = gmGo.AddComponent<GameManager>();
        gm.gameCanvas = canvas;
        gm._backgroundImage = Picture("Background", cv);
        // An AspectRatioFitter sits on the background image beside it, for the game manager's use.
        gm._backgroundScaler = gm._backgroundImage.gameObject.AddComponent<AspectRatioFitter>();
        gm._scoreBoxImage = Picture("ScoreBox", cv);
        gm.iPhoneXobjects = Node("iPhoneX", cv).transform;
        // Starts inactive; its Reconnect button calls gm.OnReconnectNow.
        gm.reconnectDialog = Node("ReconnectDialog", cv, false);
        Btn("Reconnect", gm.reconnectDialog.transform, gm.OnReconnectNow);

        // the turn manager scores a played card before the table ends the turn, so it comes first
        var turnGo = Node("TurnManager", cv);
        TurnManager tm = turnGo.AddComponent<TurnManager>();
        // Wait times the TurnManager gets here: 0.5 s for autoplay and normal turns, 1 s for
        // passing.
        tm.autoPlayWait = 0.5f;
        tm.normalWait = 0.5f;
        tm.passingWait = 1f;

        // the table: where played cards land, the four Lorvilio stacks, the turn timer
        var tableGo = Node("Table", cv);
        TableController tc = tableGo.AddComponent<TableController>();
        tc.gameCanvas = canvas;
        // One collider, shared with the CardManager at 911.
        gm.tableCollider = tableGo.AddComponent<BoxCollider2D>();
        tc.cardPositions = new Transform[4];
        // Seat 0 at the bottom, 1 at the left, 2 at the top and 3 at the right, in the same order
        // as the hands at 916.
        Vector3[] spots = { new Vector3(0, -120), new Vector3(-180, 0), new Vector3(0, 120), new Vector3(180, 0) };
        for (int i = 0; i < 4; i++)
        {
            tc.cardPositions[i] = Node("CardPosition" + i, tableGo.transform).transform;
            tc.cardPositions[i].localPosition = spots[i];
        }
        var stacksGo = Node("Stacks", tableGo.transform);
        tc.stacks = new LorvilioStackController[4];
        for (int i = 0; i < 4; i++)
        {
            // Stacks sit at x = -300 + 200·i, which gives -300, -100, 100 and 300. Stack i holds
            // (Suit)i, so in Player.CardName's letters stack 0 is H, 1 is S, 2 is D and 3 is C.
            LorvilioStackController st = tc.stacks[i] = Node("Stack" + i, stacksGo.transform).AddComponent<LorvilioStackController>();
            st.transform.localPosition = new Vector3(-300 + 200 * i, 0);
            st.stackSuit = (Suit)i;
            st.expandedSeparation = 60;
            st.shrunkSeparation = 20;
        }
        // A Timer made by the helper below: 20 s runs and a limit of 3 completions. Reaching that
        // limit calls gm.CardPlayTimerReachedMax.
        tc.timer = Timer("TurnTimer", tableGo.transform);
        tc.timer.OnTimerCompletionsReachedMax.AddListener(gm.CardPlayTimerReachedMax);

        // the 52 cards live under the card manager (nothing else may be its child: the shuffle splits its children)
        var cmGo = Node("Cards", cv);
        CardManager cm = cmGo.AddComponent<CardManager>();
        // Thirteen faces per suit, from Faces.
        cm.cardImageCatalogueHearts = Faces("hearts");
        cm.cardImageCatalogueSpades = Faces("spades");
        cm.cardImageCatalogueDiamonds = Faces("diamonds");
        cm.cardImageCatalogueClubs = Faces("clubs");
        cm.cardBack = Blank("card_back");
        cm.doubleDownColor = new Color(1f, 0.85f, 0.3f);
        cm.unplayableColor = new Color(0.6f, 0.6f, 0.6f);
        cm.highCardColor = new Color(0.7f, 1f, 0.7f);
        cm.tableCollider = gm.tableCollider;
        cm.dealSpeed = 0.05f;
        // The prefab from Register, shared by every build of this scene.
        cm.cardPrefab = cardPrefab;

        // the four seats: hand, name box, hidden timer
        Vector3[] seats = { new Vector3(0, -420), new Vector3(-820, 0), new Vector3(0, 420), new Vector3(820, 0) };
        // Turns each hand to face the centre: seat 0 upright, seat 1 at -90°, seat 2 at 180° and
        // seat 3 at 90°.
        float[] turns = { 0, -90, 180, 90 };
        // The scene handle and the game manager share the same arrays; Player.Act reads
        // hands[0].cards to find a playable card.
        s.hands = gm.hands = new HandController[4];
        s.players = gm.players = new PlayerController[4];
        gm.hiddenTimers = new HiddenTimerController[4];
        gm._playerBoxImages = new List<Image>();
        for (int i = 0; i < 4; i++)
        {
            HandController h = gm.hands[i] = Node("Hand" + i, cv).AddComponent<HandController>();
            h.transform.localPosition = seats[i];
            h.transform.localRotation = Quaternion.Euler(0, 0, turns[i]);
            h.playerIndex = i;
            h.passObject = Node("Pass", h.transform).transform;
            h.passobjectSeparation = 20;
            // The player's own hand (seat 0) spreads its cards 60 apart; the other hands use 25.
            h.desiredSeparation = i == 0 ? 60 : 25;
            h.radius = 2000;
            h.raiseHeight = 30;
            h.expandRaiseAmount = 1.15f;
            h.raiseSeparation = 10;
            h.dealSpeed = 0.05f;
            h.reArrangeSpeed = 0.2f;

            // Each name box sits at 0.8 of its hand's position; seat 0's box lands at (0, -336)
            // and seat 1's at (-656, 0).
            gm.players[i] = Seat(i, cv, seats[i] * 0.8f, gm._playerBoxImages);

            gm.hiddenTimers[i] = Node("HiddenTimer" + i, cv).AddComponent<HiddenTimerController>();
            gm.hiddenTimers[i].playerIndex = i;
        }

        // kingdom picker: a title per kingdom and a button per kingdom, in Kingdom order
        var kGo = Node("Kingdoms", cv);
        KingdomController kc = s.kingdoms = kGo.AddComponent<KingdomController>();
        kc.timer = Timer("KingdomTimer", kGo.transform);
        // Title i must stand for (Kingdom)i, because Player.WatchTable turns the index of the
        // active title into a Kingdom name.
        kc.kingdomTitle = new GameObject[kingdomKeys.Length];
        for (int i = 0; i < kingdomKeys.Length; i++)
        {
            kc.kingdomTitle[i] = Node("Title " + kingdomKeys[i], kGo.transform, false);
            Label("Text", kc.kingdomTitle[i].transform, kingdomKeys[i]);
        }
        // Starts inactive. Player treats the picker as open while internalObjects is active, and
        // then taps the first active kingdom button.
        kc.internalObjects = Node("Picker", kGo.transform, false);
        kc.box = Rect(Node("Box", kc.internalObjects.transform));
        kc.box.sizeDelta = new Vector2(860.78f, 300);
        kc.layoutGroup = Node("Buttons", kc.box).AddComponent<HorizontalLayoutGroup>();
        kc.kingdomButtons = new GameObject[kingdomKeys.Length];
        for (int i = 0; i < kingdomKeys.Length; i++)
        {
            // Per-iteration copy, so each button passes its own key to SelectKingdom. Each button
            // is named by its key, and these names make up Player's "Pick a kingdom" line.
            string key = kingdomKeys[i];
            kc.kingdomButtons[i] = Btn(key, kc.layoutGroup.transform, () => kc.SelectKingdom(key)).gameObject;
        }

        // score window: hidden at y scale 0, a row per seat (seat 0's name is fixed)
        var swGo = Node("ScoreWindow", cv);
        // Hidden by a y scale of 0; Player.WatchTable reads any y scale above 0 as the window
        // being open.
        swGo.transform.localScale = new Vector3(0.35f, 0f, 1f);
        ScoreWindowController sw = s.scoreWindow = swGo.AddComponent<ScoreWindowController>();
        sw.players = new Transform[4];
        sw.names = new Text[4];
        sw.scores = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            sw.players[i] = Node("Row" + i, swGo.transform).transform;
            // Seat 0's row is named "You", the others start blank and every score starts at "0".
            // Player sorts the rows by sibling index, not by seat, to read them top to bottom.
            sw.names[i] = Label("Name", sw.players[i], i == 0 ? "You" : "");
            sw.scores[i] = Label("Score", sw.players[i], "0");
        }
        s.scoresButton = Btn("ToggleScores", cv, sw.ToggleScoreWindow);

        // The label is shared with the game manager, which writes the count Player prints for each
        // new kingdom.
        gm.remainingKingdoms = s.remainingKingdoms = Label("RemainingKingdoms", cv);

        var lastGo = Node("LastHand", cv);
        LastHandController lh = lastGo.AddComponent<LastHandController>();
        // The content starts inactive and its four card images start disabled.
        lh.content = Node("Content", lastGo.transform, false);
        lh.cardImages = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            lh.cardImages[i] = Picture("Card" + i, lh.content.transform);
            lh.cardImages[i].enabled = false;
        }

        // help, settings and the three dialogs
        gm.quickHelpObject = Node("QuickHelp", cv, false);
        gm.quickHelpImage = Picture("Image", gm.quickHelpObject.transform);
        gm.collectionsHelp = Blank("help_collection");
        gm.complexHelp = Blank("help_complex");
        gm.diamondsHelp = Blank("help_diamonds");
        gm.kingHeartsHelp = Blank("help_kingofhearts");
        gm.queensHelp = Blank("help_queens");
        gm.lorvilioHelp = Blank("help_lorvilio");
        s.helpButton = Btn("Help", cv, gm.ToggleQuickHelp);
        s.closeHelpButton = Btn("CloseHelp", gm.quickHelpObject.transform, gm.CloseQuickHelp);

        gm.settingsDialog = Node("Settings", cv, false);
        gm.musicImage = Picture("Music", gm.settingsDialog.transform);
        gm.soundImage = Picture("Sound", gm.settingsDialog.transform);
        gm.musicOnSprite = Blank("musicOn");
        gm.musicOffSprite = Blank("musicOff");
        gm.soundOnSprite = Blank("soundOn");
        gm.soundOffSprite = Blank("soundOff");
        s.settingsButton = Btn("SettingsButton", cv, gm.OnSettingsButtonClicked);
        s.musicButton = Btn("ToggleMusic", gm.settingsDialog.transform, gm.ToggleMusic);
        s.soundButton = Btn("ToggleSound", gm.settingsDialog.transform, gm.ToggleSound);
        // The settings Leave button calls CloseSessionButton(true).
        s.leaveButton = Btn("Leave", gm.settingsDialog.transform, () => gm.CloseSessionButton(true));

        var progGo = Node("Progress", cv);
        ProgressDialogController pd = gm.progressDialog = progGo.AddComponent<ProgressDialogController>();
        // Its content and card-flipping objects start inactive.
        pd.content = Node("Content", progGo.transform, false);
        pd.dialogText = Label("Text", pd.content.transform);
        pd.cardFlipping = Node("CardFlipping", pd.content.transform, false);

        // the end-of-match box: grows from scale 0 when shown
        var okGo = Node("OkDialog", cv);
        // Zero scale hides it; Player reads any x scale above 0 as the final standings showing.
        okGo.transform.localScale = Vector3.zero;
        OkDialogController ok = s.okDialog = gm.okDialog = okGo.AddComponent<OkDialogController>();
        ok.textField = Label("Text", okGo.transform);
        // The Ok button gets no listener here.
        ok.okButton = Btn("Ok", okGo.transform, null);
        ok.okButtonCorrection = 40;
        ok.boxScaleAmount = 1;

        // Built after the OkDialog, so it is a later sibling. Player.Act taps its Yes button
        // whenever its content and Yes are active.
        s.dialog = Dialog(cv);

        // the rewards box: coins and experience won, and a video that doubles the coins
        var rwGo = Node("Rewards", cv);
        RewardsDialogController rw = s.rewards = rwGo.AddComponent<RewardsDialogController>();
        rw.contents = Node("Contents", rwGo.transform, false);
        // Ok calls rw.LeaveMatch; the Video button gets no listener here.
        rw.okButton = Btn("Ok", rw.contents.transform, rw.LeaveMatch).gameObject;
        rw.videoButton = Btn("Video", rw.contents.transform, null).gameObject;
        rw.crownImage = Picture("Crown", rw.contents.transform);
        rw.addedExpText = Label("AddedExp", rw.contents.transform);
        rw.addedCoinsText = Label("AddedCoins", rw.contents.transform);
        rw.expText = Label("Exp", rw.contents.transform);
        rw.sliderBar = Node("Slider", rw.contents.transform).transform;
        rw.maxScale = 1;

        // Set last, for the same reason as PreGame at 799; Player.InGame needs it non-null.
        Game = s;
    }

    /// <summary>
    /// Builds one seat's name box, which is added to the shared list in seat order, along with its
    /// name and table score labels, crown, heart and queen icons, shine and knock.
    /// </summary>
    static PlayerController Seat(int i, Transform canvas, Vector3 pos, List<Image> boxes)
    {
        var go = Node("Player" + i, canvas);
        go.transform.localPosition = pos;
        PlayerController p = go.AddComponent<PlayerController>();
        p.playerIndex = i;
        boxes.Add(Picture("NameBox", go.transform));
        p.nameLabel = Label("Name", go.transform);
        // Player parses this label with int.TryParse; text that is not a number reads as 0.
        p.tableScoreLabel = Label("TableScore", go.transform);
        p.crown = Picture("Crown", go.transform).gameObject;
        // A 90° turn about y sets the flat crown image edge-on.
        p.crown.transform.localRotation = Quaternion.Euler(0, 90, 0);
        p.kingHeartsIcon = Picture("KingHearts", go.transform).gameObject;
        p.queenHeartsIcon = Picture("QueenHearts", go.transform).gameObject;
        p.queenSpadesIcon = Picture("QueenSpades", go.transform).gameObject;
        p.queenClubsIcon = Picture("QueenClubs", go.transform).gameObject;
        p.queenDiamondsIcon = Picture("QueenDiamonds", go.transform).gameObject;
        foreach (GameObject icon in new[] { p.kingHeartsIcon, p.queenHeartsIcon, p.queenSpadesIcon, p.queenClubsIcon, p.queenDiamondsIcon })
            icon.SetActive(false);

        // The shine starts inactive; its three frames play through an Image on the same object.
        p.shine = Node("Shine", go.transform, false);
        ShineController sh = p.shine.AddComponent<ShineController>();
        sh.shineImg = p.shine.AddComponent<Image>();
        sh.shineFrames = new[] { Blank("shine0"), Blank("shine1"), Blank("shine2") };

        var knockGo = Node("Knock", go.transform);
        // The seat's pass knock: five frames, at most 2 knocks, and an image that starts disabled.
        KnockController k = p.pass = knockGo.AddComponent<KnockController>();
        k.curImage = knockGo.AddComponent<Image>();
        k.curImage.enabled = false;
        k.frames = new[] { Blank("knock0"), Blank("knock1"), Blank("knock2"), Blank("knock3"), Blank("knock4") };
        k.maxKnocks = 2;
        return p;
    }

    static GameObject MakeCardPrefab()
    {
        // Every card copied from this prefab has an Image, a CardController and a Back image as a
        // child.
        GameObject p = EngineHost.NewPrefab("Card");
        p.AddComponent<RectTransform>();
        p.AddComponent<Image>();
        CardController cc = p.AddComponent<CardController>();
        cc.backImage = Picture("Back", p.transform);
        return p;
    }

    /// <summary>
    /// Its Image starts disabled, and it gets ten ticks that start inactive, a 20 s run time, 1 s
    /// of silent time and a limit of 3 completions. It also gets a new event, which the turn timer
    /// at 898 listens on.
    /// </summary>
    static TimerController Timer(string name, Transform parent)
    {
        var go = Node(name, parent);
        go.AddComponent<Image>().enabled = false;
        TimerController t = go.AddComponent<TimerController>();
        t.ticks = new GameObject[10];
        for (int i = 0; i < t.ticks.Length; i++) t.ticks[i] = Node("Tick" + i, go.transform, false);
        t.runTime = 20;
        t.silentTime = 1;
        t.maxTimerCompletions = 3;
        t.OnTimerCompletionsReachedMax = new UnityEvent();
        return t;
    }

    // ------------------------------------------------------------------ shared pieces

    // the message box that BGM.ShowMSG shows
    static DialogController Dialog(Transform parent)
    {
        var go = Node("Dialog", parent);
        DialogController d = go.AddComponent<DialogController>();
        d.content = Node("Content", go.transform, false);
        d.msg = Label("Message", d.content.transform);
        d.okButton = Btn("Ok", d.content.transform, d.OnOkButton);
        d.yesButton = Btn("Yes", d.content.transform, d.OnYesButton);
        d.noButton = Btn("No", d.content.transform, d.OnNoButton);
        return d;
    }

    /// <summary>
    /// A root object with a SoundManager; the AudioSource is returned so the PreGame scene can set
    /// its music clip.
    /// </summary>
    static AudioSource Sound()
    {
        var go = Node("Sound", null);
        go.AddComponent<SoundManager>();
        return go.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Puts the network and realtime session managers together on one object under the given
    /// parent.
    /// </summary>
    static void Network(Transform parent)
    {
        var go = Node("Network", parent);
        go.AddComponent<NetworkManager>();
        go.AddComponent<RTSessionManager>();
    }

    /// <summary>
    /// A root node whose RectTransform is set to 1920 by 1080.
    /// </summary>
    static RectTransform Canvas(string name)
    {
        RectTransform r = Rect(Node(name, null));
        r.sizeDelta = screenSize;
        return r;
    }

    /// <summary>
    /// For example, "main" gives the entries "main_16x9" (16 by 9) and "main_4x3" (4 by 3).
    /// </summary>
    static CustomBackgroundImages Backgrounds(string name)
    {
        return new CustomBackgroundImages {
            name = name,
            aspectRatios = new List<CustomBackgroundImageEntry> {
                new CustomBackgroundImageEntry { width = 16, height = 9, background = Blank(name + "_16x9") },
                new CustomBackgroundImageEntry { width = 4, height = 3, background = Blank(name + "_4x3") }
            }
        };
    }

    // one blank face per rank, 2 to ace
    static Sprite[] Faces(string suit)
    {
        var faces = new Sprite[13];
        // Face i is named after rank i + 2, so faces[0] is "2_of_hearts" and faces[12] is
        // "14_of_hearts".
        for (int i = 0; i < 13; i++) faces[i] = Blank((i + 2) + "_of_" + suit);
        return faces;
    }

    static Sprite Blank(string name)
    {
        return new Sprite { name = name };
    }

    /// <summary>
    /// Every node gets a RectTransform. It is parented with worldPositionStays false, so it keeps
    /// its local values, and only then set inactive when asked.
    /// </summary>
    static GameObject Node(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    static RectTransform Rect(GameObject go) => go.GetComponent<RectTransform>();

    /// <summary>
    /// The text defaults to empty.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Node(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Picture(string name, Transform parent)
    {
        return Node(name, parent).AddComponent<Image>();
    }

    /// <summary>
    /// A button object with an Image and a Button; a null onClick adds no listener.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        var go = Node(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }
}

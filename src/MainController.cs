/*
 * Runs the main menu screen. It shows either the registered or the guest layout, keeps the gold
 * and experience displays current, and builds list entries for friends, friend invites and match
 * invites. Reactive subscriptions to BGM and NM values are made in OnEnable and disposed in
 * OnDisable. NM event handlers are attached in Start and detached in OnDestroy. The friends,
 * invite and match-invite lists are shared state and must stay in step with the spawned UI
 * objects, so every add or remove touches both, and Logout destroys and clears them all. Friend
 * entries are ordered online first, then other states, then offline, and checked friends feed
 * match setup through NM.matchConfig.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Core;
using GameSparks.Api.Messages;
using UniRx;

/// <summary>
/// Inspector references are used without null checks, so every field touched by OnEnable's username
/// callback must be assigned.
/// </summary>
public class MainController : MonoBehaviour
{
    [Header("References")]
    public Transform iPhoneXobjects;
    public DialogController coinDialog;
    public GameObject contents;
    public GameObject videoTitle;
    public GameObject guestRegister;
    public GameObject shopObject;
    public GameObject friendCounter;
    public GameObject experienceOb;
    public GameObject goldOb;
    public GameObject removeOb;
    public GameObject inviteOb;
    public GameObject addFriendsOb;
    public GameObject updateAccountOb;
    public GameObject numOnlineFriendsOb;
    public Button feedButton;        
    public Text numOnlineFriendsText1 = null;
    public Text numOnlineFriendsText2 = null;

    public VerticalLayoutGroup feedList = null;
    public VerticalLayoutGroup friendsList = null;
    public GameObject feedNotification = null;
    public GameObject friendsNotification = null;

    //Prefabs to be instantiated
    public GameObject  friendInvitePrefab = null;
    public GameObject friendPrefab = null;
    public GameObject matchInvitePrefab = null;
    
    //List of friends/friend Requests
    public static List<FriendEntryController> friends;
    public List<FriendInviteEntry> friendInvites;
    public List<MatchInviteEntry> matchInvites;
    /// <summary>
    /// Snapshot of the friends whose isChecked is set, recomputed by OnFriendChecked and read by
    /// ClearCheckedFriends when building a match.
    /// </summary>
    public List<FriendEntryController> checkedFriends;

    //To be deleted
    public static List<GameInviteController> matchInviteObjects;
    public static List<GameObject> friendInviteObjects;
    
    [Header("Main Page")]
    public Transform expFill;
    public Text friendsUserName;
    public Text expText;
    public Text goldText = null;
    /// <summary>
    /// Indexed 0 to 4 by the experience thresholds in OnEnable, so it needs at least five sprites.
    /// </summary>
    public Sprite[] expCrowns = null;
    public Image expCrown = null;

    public Button shopButton = null;
    public Button multiplayerButton = null;
    public Button addFriendButton = null;
    public Button removeFriendButton = null;
    public Button inviteFriendsFB;
    public Button invitePlayButton = null;
    public Button teamComplexButton = null;
    public Button teamKingdomsButton = null;
    public GameObject watchVideoButton = null;
    public GameObject feedTab;
    public GameObject friendsTab;

    

    public bool feedTabShowing = true;

    //Team Select
    public GameObject partnerSelectPopUp;
    public GameObject quickFullSelectPopup;
    public MatchLaunchController launcher;

    /// <summary>
    /// ClearCheckedFriends writes one name per checked friend here, so it needs at least three
    /// labels.
    /// </summary>
    public Text[] teamChoice;
    public DialogController dialog = null;

    VideoAddManager videoManager;

    /// <summary>
    /// Holds the UniRx subscriptions made in OnEnable so that OnDisable can dispose them.
    /// </summary>
    List<System.IDisposable> subscriberList;

    /// <summary>
    /// videoManager is only set in OnEnable or TransitionComplete, and the button may be absent, so
    /// both null checks are needed before stopping the jiggle and hiding the button.
    /// </summary>
    public void HideScreen() {
        
        contents.SetActive(false);

        if (videoManager != null && videoManager.videoButton != null)
        {
            videoManager.StopJiggling();
            videoManager.videoButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A non-empty username means a registered user: the coin dialog is handed to the asset loader,
    /// the video button is wired so that its callback opens the store, and friend statuses are
    /// refreshed. Guests instead get the video button stopped and hidden.
    /// </summary>
    public void TransitionComplete() {
        VideoAddManager.ShowBannerAdNow();
        if (BGM.username.Value != "")
        {
            AssetLoaderManager.instance.coinRewardDialog = coinDialog;

            videoManager = FindObjectOfType<VideoAddManager>();

            videoManager.AttachButton(watchVideoButton.GetComponent<Button>(), videoTitle, () =>
            {
                BGM.SwitchScreen(ScreenDef.Store);
            });

            SyncFriendStatus();
        }
        else {
            if (videoManager != null && videoManager.videoButton != null) {
                videoManager.StopJiggling();
                videoManager.videoButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Lists are created here rather than in OnEnable because OnEnable adds to subscriberList, and
    /// Awake runs before it.
    /// </summary>
    private void Awake() {
        subscriberList = new List<System.IDisposable>();
        friends = new List<FriendEntryController>();
        friendInvites = new List<FriendInviteEntry>();
        matchInvites = new List<MatchInviteEntry>();
        checkedFriends = new List<FriendEntryController>();

        friendInviteObjects = new List<GameObject>();
        matchInviteObjects = new List<GameInviteController>();
    }

    private void OnEnable() {
        videoManager = FindObjectOfType<VideoAddManager>();
        // Each callback reads .Value instead of its argument. An empty username means a guest, who
        // sees the register prompt with multiplayer, friends, shop, feed and account controls
        // disabled or hidden, and the friends tab shown instead of the feed tab.
        subscriberList.Add(BGM.username.Subscribe(_ => {
            if (BGM.username.Value != "") {
                multiplayerButton.interactable = true;
                expText.gameObject.SetActive(true);
                goldText.gameObject.SetActive(true);
                guestRegister.SetActive(false);
                friendCounter.SetActive(true);
                friendsUserName.text = "User: " + BGM.username.Value;
                feedTab.SetActive(true);
                friendsTab.SetActive(false);
                addFriendButton.interactable = true;
                shopObject.GetComponent<Button>().interactable = true;
                friendCounter.SetActive(true);
                experienceOb.SetActive(true);
                goldOb.SetActive(true);
                removeOb.SetActive(true);
                inviteOb.SetActive(true);
                addFriendsOb.SetActive(true);
                updateAccountOb.GetComponent<Button>().interactable = true;
                feedButton.interactable = true;
            }
            else {
                guestRegister.SetActive(true);
                multiplayerButton.interactable = false;
                addFriendButton.interactable = false;
                expText.gameObject.SetActive(false);
                goldText.gameObject.SetActive(false);
                friendsUserName.text = "Guest Account";
                feedTab.SetActive(false);
                friendsTab.SetActive(true);
                shopObject.GetComponent<Button>().interactable = false;
                friendCounter.SetActive(false);
                friendCounter.SetActive(false);
                experienceOb.SetActive(false);
                goldOb.SetActive(false);
                removeOb.SetActive(false);
                inviteOb.SetActive(false);
                addFriendsOb.SetActive(false);
                updateAccountOb.GetComponent<Button>().interactable = false;
                feedButton.interactable = false;
            }
        }));
        subscriberList.Add(BGM.gold.Subscribe(_ => {
            goldText.text = "" + BGM.gold.Value;
        }));
        // maxExp starts at 100 and is raised by threshold. For example, exp 450 falls in 300–699,
        // so crown 2 and maxExp 700 are chosen, the text reads "450/700" and the fill is about
        // 0.64. Exp below 100 keeps crown 0 and max 100, and exp of 1200 or more uses max 2000.
        subscriberList.Add(BGM.expPoints.Subscribe(_ => {
            BGM.maxExp = 100;
            int exp = BGM.expPoints.Value;
            expCrown.sprite = expCrowns [0];
            if (exp >= 100 && exp < 300) {
                expCrown.sprite = expCrowns [1];
                BGM.maxExp = 300;
            }
            else if (exp >= 300 && exp < 700) {               
                expCrown.sprite = expCrowns [2];
                BGM.maxExp = 700;
            }
            else if (exp >= 700 && exp < 1200) {            
                expCrown.sprite = expCrowns [3];
                BGM.maxExp = 1200;
            }
            else if (exp >= 1200) {              
                expCrown.sprite = expCrowns [4];
                BGM.maxExp = 2000;
            }
            expText.text = "" + BGM.expPoints.Value + "/" + BGM.maxExp;
            // Both operands are cast to float so the ratio is not truncated to 0 by integer
            // division; values above maxExp give a scale above 1.
            float fillVal = (float)BGM.expPoints.Value / (float)BGM.maxExp;
            expFill.localScale = new Vector3(fillVal, 1f, 1f);
        }));
        // After login, friend invites, friends and match invites are requested separately, and
        // each arrives through its own callback, so they may fill in any order.
        subscriberList.Add(NM.isLoggedIn.Subscribe(_ => {
            if (NM.isLoggedIn.Value) {
                NM.GetFriendInvites(s =>
                {
                    SyncFriendInviteList(s);
                });

                SyncFriendList();

                NM.GetMatchInvites(d =>
                {
                    SyncMatchInviteList(d);
                });
            }
        }));

        // Friend entries may survive from an earlier enable, so a registered user's statuses are
        // refreshed at once instead of waiting for TransitionComplete.
        if (BGM.username.Value != "")
            SyncFriendStatus();
    }

    /// <summary>
    /// Disposing stops the reactive callbacks from touching this screen while it is disabled; the
    /// next OnEnable subscribes again.
    /// </summary>
    private void OnDisable() {
        foreach (System.IDisposable item in subscriberList)
            item.Dispose();
    }

    /// <summary>
    /// NM events are static, so the handlers are added once per instance here and removed in
    /// OnDestroy; otherwise a destroyed instance would still be called.
    /// </summary>
    private void Start() {
        NM.OnFriendInviteMSGreceived += OnFriendInviteMSG;
        NM.OnFriendInviteResponseMSGreceived += OnFriendInviteResponseMSG;

        NM.OnFriendUpdateMSGreceived += OnFriendUpdateMSG; 

        NM.OnMatchInviteMSGreceived += OnMatchInviteMSG; 
        NM.OnMatchInviteResponseMSGreceived += OnMatchInviteResponseMSG;

        NM.OnFriendDeleted += OnFriendDeleted;

        NM.OnLogout += Logout;
    }

    private void OnDestroy() {
        NM.OnFriendInviteMSGreceived -= OnFriendInviteMSG;
        NM.OnFriendInviteResponseMSGreceived -= OnFriendInviteResponseMSG;

        NM.OnFriendUpdateMSGreceived -= OnFriendUpdateMSG;

        NM.OnMatchInviteMSGreceived -= OnMatchInviteMSG;
        NM.OnMatchInviteResponseMSGreceived -= OnMatchInviteResponseMSG;

        NM.OnFriendDeleted -= OnFriendDeleted;
        NM.OnLogout -= Logout;
    }

    public void OnNewRegister() {
        // The startMSG value is set before switching screens so the Play screen can read it on
        // arrival.
        PlayController.startMSG = "register";
        BGM.SwitchScreen(ScreenDef.Play);
    }

    /// <summary>
    /// Sets both online counters, then reorders entries by state, sorting names alphabetically
    /// within each group. For example, with Bob online, Cal in another state and Amy offline, the
    /// sibling indices become Bob 1, Cal 2, Amy 3.
    /// </summary>
    public void UpdateFriendListStatus() {        
        numOnlineFriendsText1.text = "" + friends.FindAll(fr => fr.state == "online").Count;
        numOnlineFriendsText2.text = "" + friends.FindAll(fr => fr.state == "online").Count;

        List<string> onlineFriends = new List<string>();
        List<string> otherStateFriends = new List<string>();
        List<string> offlineFriends = new List<string>();

        foreach (FriendEntryController fr in friends) {
            if (fr.state == "online")
                onlineFriends.Add(fr.friendName);
            else if (fr.state == "offline")
                offlineFriends.Add(fr.friendName);
            else
                otherStateFriends.Add(fr.friendName);

            // Match invites from friends who are no longer online are dropped, along with their UI
            // objects.
            if (fr.state != "online") {
                if (matchInvites.Exists(org => org.controller == fr.friendName))
                    RemoveMatchInviteFromList(fr.friendName);
            }
        }
        onlineFriends.Sort();
        offlineFriends.Sort();
        otherStateFriends.Sort();

        // Entries are placed from sibling index 1 upward, so index 0 is never assigned to a friend
        // entry.
        int pos = 1;
        foreach (string fr in onlineFriends) {
            if (friends.Exists(curF => curF.friendName == fr))
                friends.Find(curF => curF.friendName == fr).gameObject.transform.SetSiblingIndex(pos++);
        }

        foreach (string fr in otherStateFriends) {
            if (friends.Exists(curF => curF.friendName == fr))
                friends.Find(curF => curF.friendName == fr).gameObject.transform.SetSiblingIndex(pos++);
        }

        foreach (string fr in offlineFriends) {
            if (friends.Exists(curF => curF.friendName == fr))
                friends.Find(curF => curF.friendName == fr).gameObject.transform.SetSiblingIndex(pos++);
        }
   }

    /// <summary>
    /// Logout
    /// Clean out the screen and make sure all data is cleansed
    /// </summary>
    void Logout() {
        // Destroys every spawned invite and friend object, resets the online counters, then clears
        // all tracking lists so a later login starts empty.
        Debug.LogError("LOGGING OUT OF MAIN CONTROLLER");
        numOnlineFriendsText1.text = "0";
        numOnlineFriendsText2.text = "0";

        foreach (GameObject fi in friendInviteObjects) {
            Destroy(fi);
        }

        foreach (GameInviteController gic in matchInviteObjects) {
            Destroy(gic.gameObject);
        }

        foreach (FriendEntryController fr in friends) {
            Debug.LogError("Removing entry for friend ==> " + fr.friendName);
            Destroy(fr.gameObject);
        }

        friends.Clear();
        friendInviteObjects.Clear();
        matchInviteObjects.Clear();
        friendInvites.Clear();
        matchInvites.Clear();
        checkedFriends.Clear();
    }

    public void SelectPartner() {
        partnerSelectPopUp.SetActive(true);
    }

    public void GoToStore() {
        BGM.SwitchScreen(ScreenDef.Store);
    }



    /// <summary>
    /// Window: Add Remove Friend
    /// </summary>

    private void OnFriendDeleted(ScriptMessage_FriendDeletedMSG _msg) {
        // Every entry named by the message's "user" key is removed, but only the first match's
        // GameObject is destroyed; the list is then re-sorted and recounted.
        if (friends.Exists(f => f.friendName == _msg.Data.GetString("user"))) {
            Destroy(friends.Find(f => f.friendName == _msg.Data.GetString("user")).gameObject);
            friends.RemoveAll(f => f.friendName == _msg.Data.GetString("user"));
            UpdateFriendListStatus();
        }
    }

    /// <summary>
    /// Remove is enabled for any checked friend. Invite is enabled only for one to three checked
    /// friends who are all online: two online friends enable it, while adding an offline friend or
    /// a fourth friend disables it.
    /// </summary>
    public void OnFriendChecked() {
        checkedFriends = friends.FindAll(f => f.isChecked);
        bool allOnline = true;
        foreach (FriendEntryController fr in checkedFriends) {
            if (fr.state != "online") {
                allOnline = false;
                break;
            }
        }
        removeFriendButton.interactable = checkedFriends.Count > 0;
        invitePlayButton.interactable = checkedFriends.Count > 0 && checkedFriends.Count <= 3 && allOnline;
    }

    /// <summary>
    /// Accepts the request through NM with no callback; _focus switches the view from the feed tab
    /// to the friends tab.
    /// </summary>
    private void AddFriend(string _input, bool _focus) {
        NM.AcceptFriend(_input, true, null);

        if (_focus) {
            friendsTab.SetActive(true);
            feedTab.SetActive(false);
        }
    }

    /// <summary>
    /// After confirmation, each checked friend is deleted through NM, and the local entry is
    /// removed, destroyed and the list reordered only in NM's completion callback. Cancelling does
    /// nothing.
    /// </summary>
    public void OnDeleteFriendsButtonClicked() {
        dialog.Show("Do you wish to delete the selected friend(s)?", () => {
            foreach (FriendEntryController fr in friends.FindAll(fr => fr.isChecked)) {
                NM.DeleteFriend(fr, () =>
                {
                    checkedFriends.Remove(fr);
                    friends.Remove(fr);
                    Destroy(fr.gameObject);
                    UpdateFriendListStatus();
                });
            }
        }, () => {
        });
    }

    /// <summary>
    /// Duplicate names do not get a second entry, but the status request runs either way, so
    /// calling again for an existing friend just refreshes its state.
    /// </summary>
    public void AddFriendEntry(string _userName, string _userID) {
        if (!friends.Exists(fr => fr.friendName == _userName)) {
            GameObject newFriendProfile = Instantiate(friendPrefab, friendsList.transform);
            FriendEntryController fp = newFriendProfile.GetComponent<FriendEntryController>();
            fp.gameObject.name = "Friend Entry - " + _userName;
            fp.SetName(_userName);
            fp.pID = _userID;
            fp.checkedAction = () => OnFriendChecked();
            friends.Add(fp);
        }
        NM.GetFriendStatus(_userName, friends, () => {
            UpdateFriendListStatus();
        });
    }

    /// <summary>
    /// Removes every entry with the given name and destroys the first one found.
    /// </summary>
    private void DeleteFriend(string _input) {
        if (friends.Exists(fr => fr.friendName == _input)) {
            FriendEntryController friend = friends.Find(fr => fr.friendName == _input);
            friends.RemoveAll(fr => fr.friendName == _input);
            Destroy(friend.gameObject);
        }
    }

    /// <summary>
    /// Invites are de-duplicated by sender name. Accepting removes the tracking entry and adds the
    /// friend with focus. Declining asks for confirmation, then rejects through NM and destroys the
    /// invite object.
    /// </summary>
    private void AddFriendInvite(string _input) {
        if (!friendInvites.Exists(f => f.name == _input)) {

            GameObject newFriendInvite = Instantiate(friendInvitePrefab, feedList.transform);
            FriendInviteController fi = newFriendInvite.GetComponent<FriendInviteController>();
            fi.text.text = _input + " would like to add you to their friend list";
            fi._name = _input;
            fi.gameObject.name = "Friend Invite => " + _input;
            fi.OnAcceptButton = (s) => {
                friendInvites.RemoveAll(f => f.name == s);
                AddFriend(s, true);
            };
            fi.OnDeclineButton = (s) => {
                dialog.Show("Do you wish to decline this friend request?", () => {
                    friendInvites.RemoveAll(f => f.name == s);
                    NM.AcceptFriend(_input, false, null);
                    Destroy(fi.gameObject);
                }, () => {
                });
            };

            friendInvites.Add(new FriendInviteEntry(fi.transform, _input));
            friendInviteObjects.Add(fi.gameObject);
        }
    }

    private void AddMatchInvite(GSData _input) {
        // DETAILS must have at least three characters; each of the first three yields a flag, true
        // only for 'T'. For example, "TFT" gives true, false, true. ONE, TWO and THREE are added
        // as players unless empty or equal to this user's name.
        MatchInviteEntry matchInv = new MatchInviteEntry(_input.GetString("ORGANIZER"), (_input.GetString("DETAILS")[0] == 'T'), (_input.GetString("DETAILS")[1] == 'T'), (_input.GetString("DETAILS")[2] == 'T'));

        if (_input.GetString("ONE") != "" && _input.GetString("ONE") != BGM.username.Value)
            matchInv.players.Add(_input.GetString("ONE"));
        if (_input.GetString("TWO") != "" && _input.GetString("TWO") != BGM.username.Value)
            matchInv.players.Add(_input.GetString("TWO"));
        if (_input.GetString("THREE") != "" && _input.GetString("THREE") != BGM.username.Value)
            matchInv.players.Add(_input.GetString("THREE"));


        // One invite per organizer: a second invite from the same organizer is ignored while the
        // first is listed.
        if (!matchInvites.Exists(mi => mi.controller == matchInv.controller)) {
            GameObject g = Instantiate(matchInvitePrefab, feedList.transform);
            GameInviteController gic = g.GetComponent<GameInviteController>();
            gic.SyncData(matchInv);
            gic.MainAcceptHandler = (m) =>
            {
                MatchInviteAccept(m);
            };
            gic.MainDeclineHandler = (s) => {
                dialog.Show("Do you wish to decline this match request?", () => {
                    // The local invite is removed only once NM confirms the decline; on failure
                    // the invite stays and an error is logged.
                    NM.DeclineFriendMatchRequest(gic.data.controller, () => {
                        RemoveMatchInviteFromList(s);
                        Destroy(gic.gameObject);
                    }, () => {
                        Debug.LogError("Error declining match request");
                    });
                }, () => {
                });
            };
            matchInvites.Add(matchInv);
            matchInviteObjects.Add(gic);
        }
    }

    /// <summary>
    /// AddFriendEntry also skips names already in friends and still refreshes their status.
    /// </summary>
    private void SyncFriendList() {
        NM.GetFriends((_uName, _uID) => {
            if (!friends.Exists(fr => fr.gameObject.name == _uName))
                AddFriendEntry(_uName, _uID);
        });
    }

    /// <summary>
    /// Each friend's status is requested on its own, and the list is reordered after each reply.
    /// </summary>
    private void SyncFriendStatus() {
        foreach (FriendEntryController fr in friends) {
            NM.GetFriendStatus(fr, () => UpdateFriendListStatus());
        }
    }

    private void SyncFriendInviteList(List<string> _friendInvites) {
        foreach (string fi in _friendInvites) {
            AddFriendInvite(fi);
        }
    }

    private void SyncMatchInviteList(List<GSData> _matchInvites) {
        foreach (GSData mi in _matchInvites) {
            AddMatchInvite(mi);
        }
    }

    /// <summary>
    /// The sound and badge only appear when the feed tab is hidden; the invite is added either way.
    /// </summary>
    private void OnFriendInviteMSG(ScriptMessage_FriendInviteMSG _msg) {
        if (!feedTab.activeSelf) {
            SoundManager.PlaySound(AudioDef.Notification);
            feedNotification.SetActive(true);
        }
        AddFriendInvite(_msg.Data.GetString("username"));
    }

    /// <summary>
    /// Removes both the data entries and the spawned objects for the organizer. If that organizer
    /// also owns the current match config, the launcher's friend window and the config are reset
    /// too.
    /// </summary>
    private void RemoveMatchInviteFromList(string _controller) {
        if (matchInvites.Exists(mi => mi.controller == _controller))
            matchInvites.RemoveAll(mi => mi.controller == _controller);

        if (matchInviteObjects.Exists(mi => mi.data.controller == _controller)) {
            Debug.LogError("Attempting to remove the GameInvite Object");
            GameInviteController gic = matchInviteObjects.Find(mi => mi.data.controller == _controller);
            matchInviteObjects.RemoveAll(mi => mi.data.controller == _controller);

            Destroy(gic.gameObject);
        }

        //If we remove the friend invite fro the organizer perspective, we clear out the CVC
        if (NM.matchConfig.organizer == _controller) {
            launcher.ResetFriendWindow();
            NM.matchConfig.Reset();
            //Reset Custom Match Config
        }
    }

    /// <summary>
    /// The invite is removed before the wait window opens, so it cannot be accepted twice from the
    /// feed.
    /// </summary>
    public void MatchInviteAccept(MatchInviteEntry _invite) {
         RemoveMatchInviteFromList(_invite.controller);
        launcher.LaunchFriendMatchWaitWindow(_invite);
    }

    public void MatchInviteDecline(string _controller) {
        RemoveMatchInviteFromList(_controller);
    }

    /// <summary>
    /// The message must carry "accepted", since .Value on an empty nullable bool throws. The badge
    /// is shown only while the feed tab is active, where the friends list is not on screen.
    /// </summary>
    private void OnFriendInviteResponseMSG(ScriptMessage_FriendInviteResponseMSG _msg) {
        bool accepted = _msg.Data.GetBoolean("accepted").Value;
        string un = _msg.Data.GetString("userName");
        if (accepted) {
            AddFriendEntry(un, _msg.Data.GetString("userID"));
            if (feedTab.activeSelf) {
                SoundManager.PlaySound(AudioDef.Notification);
                friendsNotification.SetActive(true);
            }
        }
    }

    /// <summary>
    /// With three or fewer checked friends, pickedIDs and the teamChoice labels are rebuilt from
    /// them; with more, both are left as they were. Team buttons need exactly three, and all
    /// checkboxes are then cleared.
    /// </summary>
    public void ClearCheckedFriends() {
        if (checkedFriends.Count <= 3) {
            NM.matchConfig.pickedIDs.Clear();
            for (int i = 0; i < checkedFriends.Count; i++) {
                NM.matchConfig.pickedIDs.Add(checkedFriends [i].friendName);
                teamChoice [i].text = checkedFriends [i].friendName;
            }
        }
        teamKingdomsButton.interactable = teamComplexButton.interactable = (checkedFriends.Count == 3);

        foreach (FriendEntryController fr in friends.FindAll(f => f.isChecked)) {
            fr.checkBox.isOn = false;
        }
    }

    /// <summary>
    /// Window: Team Ranking Select Window
    /// </summary>
    public void PickTeammate(int _ind) {
        // The label at _ind must match a friend's name, or Find returns null and dereferencing it
        // throws.
        NM.matchConfig.currentPlayerPartnerID = friends.Find(f => f.friendName == teamChoice [_ind].text).usernameText.text;
        quickFullSelectPopup.SetActive(true);
    }

    /// <summary>
    /// Invites Commands
    /// </summary>
    private void OnFriendUpdateMSG(ScriptMessage_FriendUpdateMSG _msg) {
        // A state change can affect both list order and whether the checked selection can still be
        // invited, so both are recomputed.
        if (friends.Exists(f => f.friendName == _msg.Data.GetString("user"))) {
            FriendEntryController fr = friends.Find(f => f.friendName == _msg.Data.GetString("user"));
            fr.SetState(_msg.Data.GetString("state"));
            UpdateFriendListStatus();
            OnFriendChecked();
        }
    }

    /// <summary>
    /// Same rule as friend invites: the badge and sound only appear when the feed tab is hidden,
    /// and the "info" data is added either way.
    /// </summary>
    private void OnMatchInviteMSG(ScriptMessage_MatchInviteMSG _msg) {
        if (!feedTab.activeSelf) {
            SoundManager.PlaySound(AudioDef.Notification);
            feedNotification.SetActive(true);
        }
        AddMatchInvite(_msg.Data.GetGSData("info"));
    }

    private void OnMatchInviteResponseMSG(ScriptMessage_MatchInviteResponseMSG _msg) {
        // Only invites currently listed for the organizer are handled. The first rule removes the
        // invite when the organizer deleted it or when this user declined.
        if (_msg.Data.GetString("organizer") != null && matchInvites.Exists(mi => mi.controller == _msg.Data.GetString("organizer"))) {
            //The invite is removed when it was deleted, or when this player declined it
            bool declined = _msg.Data.GetBoolean("accepted").HasValue && !_msg.Data.GetBoolean("accepted").Value;
            bool isPlayer = _msg.Data.GetString("player") != null && _msg.Data.GetString("player") == BGM.username.Value;
            bool deleted = _msg.Data.GetBoolean("delete").HasValue && _msg.Data.GetBoolean("delete").Value;
            if ((deleted || (isPlayer && declined)) && _msg.Data.GetString("organizer") != null) {

                RemoveMatchInviteFromList(_msg.Data.GetString("organizer"));
            }
            // Comparing the nullable bool to false holds only when "accepted" is present and
            // false, so any player declining a team invite removes it here.
            if (_msg.Data.GetBoolean("accepted") == false && matchInvites.Exists(mi => mi.controller == _msg.Data.GetString("organizer")) && matchInvites.Find(mi => mi.controller == _msg.Data.GetString("organizer")).isTeam) {
                RemoveMatchInviteFromList(_msg.Data.GetString("organizer"));
            }
        }
    }

    /// <summary>
    /// Records focus on the shared flag and re-fetches friends when focus returns.
    /// </summary>
    void OnApplicationFocus(bool focus) {
        GM.isFocused = focus;
        if (focus ) SyncFriendList();
    }
    /// <summary>
    /// Re-fetches friends when the app resumes from pause.
    /// </summary>
    void OnApplicationPause(bool pause ) { if(!pause ) SyncFriendList(); }
}

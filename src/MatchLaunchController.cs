/*
 * Runs the pre-game launch flow. The Set* handlers write choices into NM.matchConfig, and
 * SetIsQuick ends by calling LaunchMatch, which either fades straight into the Game scene, starts
 * ordinary networked matchmaking, or opens the friend-match waiting window. That window tracks up
 * to three rows through parallel arrays indexed 0 to 2: users, the checked and not-checked images,
 * the playerWaiting flags and one pulse coroutine per row. Event handlers, subscribed only while
 * the component is enabled, react to invite responses, launch messages, rejections and session
 * setup. Most exit paths reset both the window and NM.matchConfig.
 */
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatchLaunchController : MonoBehaviour
{
    /// <summary>
    /// The loading overlay: darken, box and statusLabel are shown together with "Loading..." when
    /// matchmaking starts, and hidden again on rejection or cancel.
    /// </summary>
    public GameObject box;
    public GameObject darken;
    public Text statusLabel;
    /// <summary>
    /// Panel holding the friend waiting rows; ResizeFriendWindow switches it on and
    /// ResetFriendWindow switches it off.
    /// </summary>
    public GameObject friendBox;
    /// <summary>
    /// cardAnimation and friendMatchPlayButton are swapped: the card animation shows while answers
    /// are still due, and the organizer's play button replaces it once every row has answered.
    /// </summary>
    public RectTransform cardAnimation;
    public RectTransform friendMatchPlayButton;
    public RectTransform boxTransform;
    public RectTransform closeButton;
    public RectTransform title;
    /// <summary>
    /// Row labels for up to three names; a row counts as present while its label's GameObject is
    /// active, and its text is the key getFriendIndex searches.
    /// </summary>
    public Text[] users;
    public GameObject[] waitingAnimations;
    public Image[] userAnimationFill;
    /// <summary>
    /// With userNotChecked, the per-row answer icons: checked means accepted, not-checked means
    /// declined, and both disabled means no answer yet.
    /// </summary>
    public Image[] userChecked;
    public Image[] userNotChecked;
    /// <summary>
    /// These layout tables are all indexed by curFriendsMatching - 1, so each needs one entry per
    /// possible row count; with two rows shown, element 1 of each is used.
    /// </summary>
    public float[] closeButtonPos;
    public float[] friendWindowPos;
    public float[] boxHeights;
    public float[] boxHeightPositions;
    public float[] waitingAnimPositions;
    public float[] playButtonPositions;

    /// <summary>
    /// Per-row remove buttons, shown only to the organizer and made non-interactive once that row's
    /// player has answered.
    /// </summary>
    public Button[] closeButtons;

    /// <summary>
    /// Number of rows shown; ResizeFriendWindow uses it as a 1-based index, so it must be at least
    /// 1 whenever a resize runs.
    /// </summary>
    public int curFriendsMatching;

    /// <summary>
    /// One coroutine handle per row, kept so a reset or a removal can stop that row's pulse.
    /// </summary>
    Coroutine[] waitingCoroutines;
    /// <summary>
    /// Loop condition of each row's PlayerWaitingAnimation; clearing it lets the coroutine finish
    /// and hide the fill.
    /// </summary>
    public bool[] playerWaiting = new bool[3];
    /// <summary>
    /// Alpha step per pulse frame; waitingFrameSpeed is the seconds between frames.
    /// </summary>
    public float waitingIncrement;
    public float waitingFrameSpeed;

    /// <summary>
    /// Rows that have answered either way; compared with curFriendsMatching to decide when the play
    /// button appears.
    /// </summary>
    int friendsCheckedIn;
    /// <summary>
    /// Raised on each accept and lowered on each decline.
    /// </summary>
    int matchedPlayers;

    public float curAlpha;

    /// <summary>
    /// SetIsQuick reads this field, not matchConfig.isKingdoms, and only SetIsKingdoms writes it.
    /// </summary>
    bool isKingdoms = false;

    MatchDetailsResponse curMatchDetails;

    /// <summary>
    /// Allocates the three coroutine slots before OnEnable or any launch call can use them.
    /// </summary>
    private void Awake()
    {
        //players 0,1,2
        waitingCoroutines = new Coroutine[3];
    }

    /// <summary>
    /// The four handlers are attached only while enabled; messages that arrive while disabled are
    /// not handled here, and OnDisable detaches the same four.
    /// </summary>
    private void OnEnable()
    {
        RTSessionManager.OnRTSessionEstablished += OnMatchEstablished;
        NM.OnMatchRejected += OnMatchRejected;
        NM.OnMatchInviteResponseMSGreceived += OnFriendMatchInviteMessage;
        NM.OnLaunchFriendMatchReceived += ReceivedFriendLaunchMSG;
    }

    private void OnDisable()
    {
        RTSessionManager.OnRTSessionEstablished -= OnMatchEstablished;
        NM.OnMatchRejected -= OnMatchRejected;
        NM.OnMatchInviteResponseMSGreceived -= OnFriendMatchInviteMessage;
        NM.OnLaunchFriendMatchReceived -= ReceivedFriendLaunchMSG;
    }

    /// <summary>
    /// The organizer is read from matchConfig before Reset runs; the window is cleared afterwards.
    /// </summary>
    public void CancelFriendMatching()
    {
        NM.DeclineFriendMatch(NM.matchConfig.organizer);
        NM.matchConfig.Reset();

        ResetFriendWindow();
    }

    /// <summary>
    /// Shows exactly one of the row's two icons; only ResetFriendWindow hides both, which is the
    /// "no answer yet" state.
    /// </summary>
    void SetChecked(bool _isChecked, int _ind)
    {
        userChecked[_ind].enabled = _isChecked;
        userNotChecked[_ind].enabled = !_isChecked;
    }

    /// <summary>
    /// Returns the waiting window to its empty state by stopping the pulses, clearing and hiding
    /// every row, zeroing the counters and hiding friendBox. curFriendsMatching goes back to 1, not
    /// 0, so a later ResizeFriendWindow still reads element 0 of the layout tables.
    /// </summary>
    public void ResetFriendWindow()
    {
        // Slots that never had a coroutine started are null and are skipped.
        foreach(var c in waitingCoroutines)
        {
            if (c != null)
                StopCoroutine(c);
        }

        for(int x = 0; x < 3; x++)
        {
            playerWaiting[x] = false;
            userChecked[x].enabled = false;
            userNotChecked[x].enabled = false;
            users[x].text = "";
            closeButtons[x].interactable = true;
            closeButtons[x].gameObject.SetActive(false);

            users[x].gameObject.SetActive(false);
            // Alpha is zeroed so the fill is invisible and the next pulse starts from transparent.
            var tempColor = userAnimationFill[x].color;
            tempColor.a = 0f;
            userAnimationFill[x].color = tempColor;
        }

        matchedPlayers = 0;
        curFriendsMatching = 1;
        friendsCheckedIn = 0;
        cardAnimation.gameObject.SetActive(true);
        friendMatchPlayButton.gameObject.SetActive(false);
        friendBox.SetActive(false); 

    }

    /// <summary>
    /// Entry point on the invited side: it copies the invite's players, organizer and mode flags
    /// into matchConfig, then SetIsQuick sets gameType and calls LaunchMatch. That reaches
    /// StartFriendWaiting only if matchConfig.isFriend and isNetworked are already true, because
    /// nothing here sets them.
    /// </summary>
    public void LaunchFriendMatchWaitWindow(MatchInviteEntry _data)
    {
        Debug.LogError("Starting the friend match launch sequence with # players => " + _data.players.Count);

        NM.matchConfig.pickedIDs = _data.players;
        NM.matchConfig.organizer = _data.controller;
        NM.matchConfig.isKingdoms = _data.isKingdoms;
        NM.matchConfig.isTeam = _data.isTeam;

        Debug.LogError("Are we kingdoms?? => " + NM.matchConfig.isKingdoms);
        Debug.LogError("Picked ID size => " + NM.matchConfig.pickedIDs.Count);

        SetIsQuick(_data.isQuick);       
    }


    /// <summary>
    /// Organizer's play button. It shows the overlay, counts rows that are present and accepted,
    /// and passes that count both to NM.LaunchNetworkedMatch and to the launch request for the
    /// others. For example, three rows with two accepted and one declined gives 2. On success the
    /// waiting window is hidden and reset; on failure only a log line is written and the overlay
    /// stays up.
    /// </summary>
    public void OnLaunchFriendMatchButtonClicked()
    {
        darken.SetActive(true);
        statusLabel.text = "Loading...";
        box.SetActive(true);

        int numChecked = 0;

        for (int x = 0; x < 3; x++)
            if (users[x].gameObject.activeSelf && userChecked[x].enabled)
                numChecked++;


        NM.LaunchNetworkedMatch(numChecked);

        NM.SendLaunchFriendMatchRequest(NM.matchConfig.currentPlayerPartnerID, numChecked, () =>
        {
            friendBox.SetActive(false);

            ResetFriendWindow();

        }, () =>
        {
            Debug.LogError("Error sending a launch friend match request");
        });
    }

    /// <summary>
    /// Removes one row. The row is hidden first so the recount below leaves it out, its pulse is
    /// stopped, and then friendsCheckedIn and curFriendsMatching are rebuilt from the rows still
    /// visible.
    /// </summary>
    public void OnRemoveButtonClicked(int _ind)
    {
        users[_ind].gameObject.SetActive(false);
        int curFriendNum = 0;
        int numChecked = 0;
        var playerName = users[_ind].text;

        if (waitingCoroutines[_ind] != null)
            StopCoroutine(waitingCoroutines[_ind]);


        for (int x = 0; x < 3; x++)
            if (users[x].gameObject.activeSelf)
            {
                // A row counts as answered when either icon is on.
                if (userChecked[x].enabled || userNotChecked[x].enabled)
                    numChecked++;

                curFriendNum++;
            }
               
        friendsCheckedIn = numChecked;
        curFriendsMatching = curFriendNum;

        // With no rows left, the whole friend match is declined, and matchConfig and the window
        // are reset only inside the decline callback. Otherwise the window shrinks to the new row
        // count and the removed player is booted by name.
        if(curFriendsMatching <= 0)
        {
            NM.DeclineFriendMatch(NM.matchConfig.organizer, () =>
            {
                NM.matchConfig.Reset();
                ResetFriendWindow();
            });
        }
        else
        {
            // Here curFriendsMatching is at least 1, so the layout index is valid.
            ResizeFriendWindow(true);
            //if we are the organizer of this person, remove them..
            NM.BootFromFriendMatchmaking(playerName, () =>
            {
                Debug.LogError("Successfully booted the player");
            }, () =>
            {
                Debug.LogError("Error booting player from the match");
            });

        }

    }

    /// <summary>
    /// Linear search of the row labels by exact text. A name that is not found yields 0, so it maps
    /// to the first row.
    /// </summary>
    int getFriendIndex(string _uname)
    {
        for(int x = 0; x < users.Length; x++)
        {
            if(users[x].text == _uname)
                return x;
        }

        return 0;
    }

    void DoneWaitingForFriends()
    {
       
    }

    /// <summary>
    /// Handles each invite response. A delete flag, or a decline naming the local player, tears
    /// everything down. A response about another player ends that row's wait, locks its remove
    /// button, counts it as checked in on its first answer and sets its icon. On the organizer's
    /// side, an accept broadcasts the accepted names, a team decline cancels the match, and
    /// otherwise the play button appears once every row has answered.
    /// </summary>
    void OnFriendMatchInviteMessage(ScriptMessage_MatchInviteResponseMSG _msg)
    {
        // Messages without a player name are ignored.
        if(_msg.Data.GetString("player") != null)
        {
            

            bool _isYou = _msg.Data.GetString("player") == BGM.username.Value;
            // GetBoolean returns a nullable value, so a missing accepted field compares unequal to
            // false and is not treated as a decline.
            bool _acceptedIsFalse = _msg.Data.GetBoolean("accepted") == false;
            // A missing delete field counts as false.
            bool _shouldDelete = _msg.Data.GetBoolean("delete") != null && _msg.Data.GetBoolean("delete").Value;

            // This reduces to delete, or local player and declined. For example, delete=true
            // resets whoever sent it; no delete, local player, accepted=false also resets; a local
            // accept falls to the else branch and changes nothing, because only other players'
            // rows are updated.
            if ((!_shouldDelete && _isYou && _acceptedIsFalse) || _shouldDelete)
            {
                ResetFriendWindow();
                NM.matchConfig.Reset();
            }
            else
            {
                if (_isYou == false)
                {
                    // Responses lacking an accepted field change nothing.
                    if (_msg.Data.GetBoolean("accepted") != null)
                    {
                        //player stops waiting no matter what
                        playerWaiting[getFriendIndex(_msg.Data.GetString("player"))] = false;
                        closeButtons[getFriendIndex(_msg.Data.GetString("player"))].interactable = false;

                        bool _canLaunch = true;

                        //they haven't checked in before
                        if (!userChecked[getFriendIndex(_msg.Data.GetString("player"))].enabled && !userNotChecked[getFriendIndex(_msg.Data.GetString("player"))].enabled)
                        {
                            friendsCheckedIn++;
                        }

                        if (_msg.Data.GetBoolean("accepted").Value)
                        {
                            matchedPlayers++;
                            SetChecked(true, getFriendIndex(_msg.Data.GetString("player")));

                            // Only the organizer reports acceptances, with an empty string for
                            // each row not checked. For example, rows 0 and 2 accepted sends
                            // (name0, "", name2, sender).
                            if (NM.matchConfig.organizer == BGM.username.Value)
                            {

                                string _p1Name = "";
                                string _p2Name = "";
                                string _p3Name = "";


                                if (userChecked[0].enabled)
                                    _p1Name = users[0].text;

                                if (userChecked[1].enabled)
                                    _p2Name = users[1].text;

                                if (userChecked[2].enabled)
                                    _p3Name = users[2].text;

                                NM.SendMatchAcceptedStatus(_p1Name, _p2Name, _p3Name, _msg.Data.GetString("player"));


                            }

                        }
                        else
                        {
                            matchedPlayers--;
                            SetChecked(false, getFriendIndex(_msg.Data.GetString("player")));

                            //if it's a team and someone declines, terminate the match
                            if (NM.matchConfig.isTeam && NM.matchConfig.organizer == BGM.username.Value)
                            {
                                _canLaunch = false;
                                CancelFriendMatching();
                            }

                        }

                        //start the match
                        if (NM.matchConfig.organizer == BGM.username.Value && _canLaunch)
                        {
                            int _numFriendsChecked = 0;
                            int _numFriendsMatching = 0;

                            for (int x = 0; x < 3; x++)
                                if (users[x].gameObject.activeSelf)
                                {
                                    _numFriendsMatching++;

                                    //somebody has either checked in or out
                                    if (userChecked[x] || userNotChecked[x])
                                        _numFriendsChecked++;

                                }

                            // The play button appears once answers, accepted or declined, reach
                            // the row count. For example, with 3 rows and 2 answers the card
                            // animation stays. If the button was showing and the count is no
                            // longer met, the card animation is put back.
                            if (friendsCheckedIn >= curFriendsMatching)
                            {
                                cardAnimation.gameObject.SetActive(false);
                                friendMatchPlayButton.gameObject.SetActive(true);
                            }
                            else
                            {
                                if (friendMatchPlayButton.gameObject.activeSelf)
                                {
                                    cardAnimation.gameObject.SetActive(true);
                                    friendMatchPlayButton.gameObject.SetActive(false);
                                }
                            }

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the box height and the y positions of the box, friendBox, close button, card animation
    /// and play button from the layout tables at index curFriendsMatching - 1, keeping each x as it
    /// was.
    /// </summary>
    public void ResizeFriendWindow(bool _showBox)
    {
        Vector2 tempSize = boxTransform.sizeDelta;

        tempSize.y = boxHeights[curFriendsMatching - 1];

        boxTransform.sizeDelta = tempSize;

        // Casting to Vector2 drops z, so assigning back to localPosition sets z to 0 on every
        // element moved here.
        Vector2 tempPos = (Vector2)boxTransform.localPosition;

        tempPos.y = boxHeightPositions[curFriendsMatching - 1];

        boxTransform.localPosition = tempPos;


        tempPos = (Vector2)friendBox.transform.localPosition;

        tempPos.y = friendWindowPos[curFriendsMatching - 1];

        friendBox.transform.localPosition = tempPos;


        tempPos = (Vector2)closeButton.localPosition;
        tempPos.y = closeButtonPos[curFriendsMatching - 1];

        closeButton.localPosition = tempPos;

        tempPos = (Vector2)cardAnimation.localPosition;

        tempPos.y = waitingAnimPositions[curFriendsMatching - 1];

        cardAnimation.localPosition = tempPos;

        tempPos = (Vector2)friendMatchPlayButton.localPosition;

        tempPos.y = playButtonPositions[curFriendsMatching - 1];

        friendMatchPlayButton.localPosition = tempPos;

        // friendBox is only ever switched on here; passing false leaves its visibility unchanged.
        if (!friendBox.activeSelf && _showBox)
            friendBox.SetActive(true);

    }



    /// <summary>
    /// Fills one row per name in order, marks the organizer's row as checked and not waiting, shows
    /// the remove buttons only when the local player is the organizer, and starts a pulse on every
    /// row. The names must number 1 to 3: more would overrun the three-slot arrays, and none leaves
    /// curFriendsMatching at 0, which ResizeFriendWindow cannot index.
    /// </summary>
    public void StartFriendWaiting(string[] _userNames)
    {
        curFriendsMatching = _userNames.Length;

        // Rows beyond the name count stay not waiting.
        playerWaiting[0] = playerWaiting[1] = playerWaiting[2] = false;

        for (int x = 0; x < _userNames.Length; x++)
        {
            users[x].gameObject.SetActive(true);
            users[x].text = _userNames[x];

            //it's the organizer, so they're automatically checked in
            if(_userNames[x] == NM.matchConfig.organizer)
            {
                SetChecked(true, x);
            }

            // For the organizer's row this is false, so its coroutine skips the loop at once and
            // hides its fill.
            playerWaiting[x] = _userNames[x] != NM.matchConfig.organizer;

            closeButtons[x].gameObject.SetActive(BGM.username.Value == NM.matchConfig.organizer);

            //Turn off the animation / hide them
            var tempColor = userAnimationFill[x].color;
            tempColor.a = 0f;
            userAnimationFill[x].color = tempColor;
            // the fill of a row whose wait ended earlier was turned off
            userAnimationFill[x].gameObject.SetActive(true);

            waitingCoroutines[x] = StartCoroutine(PlayerWaitingAnimation(x, waitingFrameSpeed, waitingIncrement));
        }


        ResizeFriendWindow(true);
    }



    /// <summary>
    /// Pulses a row's fill alpha while that row's playerWaiting flag stays true. It waits
    /// _waitingFrameSpeed seconds per step and reverses direction whenever alpha reaches 0 or 1.
    /// With an increment of 0.25 starting at 0, the first step flips to -0.25 and clamps to 0, the
    /// next flips back, and then alpha runs 0.25, 0.5, 0.75, 1, flips, and falls to 0.75. A
    /// coroutine ended by StopCoroutine never reaches the line that hides the fill.
    /// </summary>
    IEnumerator PlayerWaitingAnimation(int _player, float _waitingFrameSpeed, float _waitingIncrement)
    {
        while (playerWaiting[_player])
        {
            yield return new WaitForSeconds(_waitingFrameSpeed);

            Color tempColor = userAnimationFill[_player].color;
            if (tempColor.a >= 1f || tempColor.a <= 0f)
                _waitingIncrement *= -1f;

            tempColor.a = Mathf.Clamp01(tempColor.a + _waitingIncrement);
            userAnimationFill[_player].color = tempColor;



        }


        userAnimationFill[_player].gameObject.SetActive(false);


    }

    /// <summary>
    /// Copies the chosen mode from matchConfig into GM and then branches. A game that is not
    /// networked fades straight to the Game scene with the saved theme, table and card back. A
    /// friend match organized locally sends invites first, and one organized by someone else opens
    /// the waiting rows directly. Anything else shows the overlay and starts ordinary matchmaking.
    /// </summary>
    public void LaunchMatch()
    {
        GM.gameType = NM.matchConfig.gameType;

        GM.isSinglePlayer = !NM.matchConfig.isNetworked;
        GM.isTeam = NM.matchConfig.isTeam;

        // Organizer names are copied only for team games.
        if (GM.isTeam)
        {
            GM.orgPartnerUname = NM.matchConfig.currentPlayerPartnerID;
            GM.orgUname = NM.matchConfig.organizer;
        }

        //Locally launch a single player game
        if (GM.isSinglePlayer)
        {
            //set local asset replacements
            AssetLoaderManager.instance.SetCustomTheme(BGM.curTheme.Value);
            AssetLoaderManager.instance.SetCustomTable(BGM.curTable.Value);
            AssetLoaderManager.instance.SetCustomCard(BGM.curCardBack.Value);

            Initiate.Fade("Game", Color.black, 2f);
        }
        else
        {

            //If this is a friends match, send the friend match invites
            if (NM.matchConfig.isFriend && NM.matchConfig.organizer == BGM.username.Value)
            {
                // The waiting rows open only in the success callback; the failure callback is
                // empty, so a failed send shows nothing.
                NM.SendFriendMatchInvite(() =>
                {

                    StartFriendWaiting(NM.matchConfig.pickedIDs.ToArray());

                }, () =>
                {

                });
            }
            else
            {
                if (NM.matchConfig.isFriend)
                {
                    StartFriendWaiting(NM.matchConfig.pickedIDs.ToArray());
                }
                //otherwise, launch a normal matchmaking game
                else
                {
                    //Find a networked match 
                    Debug.LogError("Launching a normal networked game => " + box.name);
                    darken.SetActive(true);
                    statusLabel.text = "Loading...";
                    box.SetActive(true);

                    NM.LaunchNetworkedMatch();
                }

            }

        }
    }

    /// <summary>
    /// Session ready: hides the loading box, applies the saved theme, table and card back, and
    /// fades into the Game scene.
    /// </summary>
    void OnMatchEstablished(MatchDetailsResponse _matchDetails)
    {
        box.SetActive(false);
        //set local asset replacements
        AssetLoaderManager.instance.SetCustomTheme(BGM.curTheme.Value);
        AssetLoaderManager.instance.SetCustomTable(BGM.curTable.Value);
        AssetLoaderManager.instance.SetCustomCard(BGM.curCardBack.Value);

        Initiate.Fade("Game", Color.black, 2f);
    }

    /// <summary>
    /// For a match that is not a friend match, a rejection does not return to the menu: GM is
    /// switched to a single-player, non-team game with showFakeNames set, and the Game scene loads.
    /// For a friend match, the overlay is hidden and both the window and matchConfig are cleared.
    /// </summary>
    void OnMatchRejected()
    {
        if (NM.matchConfig.isFriend == false)
        {
            //set local asset replacements
            AssetLoaderManager.instance.SetCustomTheme(BGM.curTheme.Value);
            AssetLoaderManager.instance.SetCustomTable(BGM.curTable.Value);
            AssetLoaderManager.instance.SetCustomCard(BGM.curCardBack.Value);

            GM.isSinglePlayer = true;
            GM.isTeam = false;
            GM.showFakeNames = true;
            Initiate.Fade("Game", Color.black, 2f);
        }
        else
        {
            darken.SetActive(false);
            box.SetActive(false);
            ResetFriendWindow();
            NM.matchConfig.Reset();
        }
    }

    /// <summary>
    /// The overlay and the config are cleared only in the success callback; until it runs, the
    /// loading box stays up.
    /// </summary>
    public void CancelMatchmaking()
    {
        NM.CancelMatchmaking(() =>
        {
            darken.SetActive(false);
            box.SetActive(false);
            NM.matchConfig.Reset();
        });
    }

    public void SetNetworked(bool _isNetworked)
    {
        NM.matchConfig.isNetworked = _isNetworked;
    }

    /// <summary>
    /// Also makes the local player the organizer, which LaunchMatch checks to decide whether to
    /// send invites, so it must run before LaunchMatch.
    /// </summary>
    public void SetIsFriends(bool _isFriends)
    {
        NM.matchConfig.isFriend = _isFriends;
        NM.matchConfig.organizer = BGM.username.Value;
    }

    public void SetIsTeam(bool _isTeam)
    {
        NM.matchConfig.isTeam = _isTeam;
    }

    /// <summary>
    /// Writes both the field SetIsQuick reads and matchConfig, so it has to be called before
    /// SetIsQuick.
    /// </summary>
    public void SetIsKingdoms(bool _iskingdoms)
    {
        isKingdoms = NM.matchConfig.isKingdoms = _iskingdoms;
    }

    /// <summary>
    /// Maps the two flags to a game type: quick and kingdoms gives QuickKingdoms, quick alone gives
    /// QuickComplex, kingdoms alone gives Kingdoms, neither gives Complex. It then launches at
    /// once, so it must be the last setting applied.
    /// </summary>
    public void SetIsQuick(bool _isQuick)
    {
        NM.matchConfig.isQuick = _isQuick;

        if (isKingdoms && _isQuick)
            NM.matchConfig.gameType = GameType.QuickKingdoms;
        else if (!isKingdoms && _isQuick)
            NM.matchConfig.gameType = GameType.QuickComplex;
        else if (isKingdoms && !_isQuick)
            NM.matchConfig.gameType = GameType.Kingdoms;
        else
            NM.matchConfig.gameType = GameType.Complex;

        LaunchMatch();
    }

    /// <summary>
    /// Launch message for the players in a friend match. It replaces pickedIDs with the message's
    /// idList, works out the team partner, shows the overlay, recomputes gameType from
    /// matchConfig's own flags, and starts networked matchmaking with the message's player count. A
    /// message without idList does nothing.
    /// </summary>
    void ReceivedFriendLaunchMSG(ScriptMessage_LaunchFriendMatchMSG _msg)
    {
        List<string> _allIDs = _msg.Data.GetStringList("idList");

        if(_allIDs != null)
        {
            NM.matchConfig.pickedIDs.Clear();

            //add all players to the local match data..
            foreach (var pid in _allIDs)
            {
                NM.matchConfig.pickedIDs.Add(pid);
            }

            if (NM.matchConfig.isTeam)
            {
                GM.isTeam = true;
                // Takes the first listed name that is neither the organizer nor the organizer's
                // partner; if the local player is the organizer's partner, the organizer is used
                // instead.
                NM.matchConfig.currentPlayerPartnerID = NM.matchConfig.pickedIDs.Find(p => p != _msg.Data.GetString("organizer partner") && p != _msg.Data.GetString("organizer"));
                
                if(_msg.Data.GetString("organizer partner") == BGM.username.Value)
                {
                    NM.matchConfig.currentPlayerPartnerID = _msg.Data.GetString("organizer");
                }
            }

            friendBox.SetActive(false);
            darken.SetActive(true);
            statusLabel.text = "Loading...";
            box.SetActive(true);

            GM.orgPartnerUname = _msg.Data.GetString("organizer partner");
            GM.orgUname = _msg.Data.GetString("organizer");

            Debug.LogError("ABOUT TO LAUNCH,,,,,  IS_KINGDOMS => " + NM.matchConfig.isKingdoms);

            if (NM.matchConfig.isKingdoms && NM.matchConfig.isQuick)
                NM.matchConfig.gameType = GameType.QuickKingdoms;
            else if (!NM.matchConfig.isKingdoms && NM.matchConfig.isQuick)
                NM.matchConfig.gameType = GameType.QuickComplex;
            else if (NM.matchConfig.isKingdoms && !NM.matchConfig.isQuick)
                NM.matchConfig.gameType = GameType.Kingdoms;
            else
                NM.matchConfig.gameType = GameType.Complex;

            GM.gameType = NM.matchConfig.gameType;

            // The message must carry "number of players"; casting the nullable result throws when
            // it is missing.
            NM.LaunchNetworkedMatch((int)_msg.Data.GetInt("number of players"));
            // friendBox was already hidden above; this clears the rows and counters for the next
            // invite while the overlay stays up.
            ResetFriendWindow();
        }
        

    }

    public void ClearMatchConfig()
    {
        NM.matchConfig.Reset();
    }

}

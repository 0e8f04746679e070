/*
 * Runs the four-seat card match scene. Awake links the seats into a ring and registers with GM.
 * Start resets shared state, then either sets up the match locally, with this device as
 * controller, or asks the network controller to initialize it. OnEnable ties UI to reactive values
 * and hooks network events, and OnDisable undoes all of it and resets GM and GStatus, so the two
 * must stay paired. After a resync, RestartPlay waits for every sync point and then resumes
 * kingdom picking, double-down, or the current turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using System.Linq;
using UniRx;

using GameSparks.RT;
using GameSparks.Api.Requests;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using GameSparks.Api.Responses;

public class GameManager : MonoBehaviour
{

    public GameType gameType;
    public bool isTeam;

    public Transform iPhoneXobjects;
    public GameObject reconnectDialog;

    public HiddenTimerController[] hiddenTimers;

    public ProgressDialogController progressDialog;

    public HandController[] hands;
    public BoxCollider2D tableCollider;
    public PlayerController[] players;

    public Text remainingKingdoms;

    public GameObject quickHelpObject;

    // settings
    public GameObject settingsDialog;
    public Image musicImage;
    public Image soundImage;
    public Sprite musicOnSprite;
    public Sprite musicOffSprite;
    public Sprite soundOnSprite;
    public Sprite soundOffSprite;
    /// <summary>
    /// Mirrors BGM.musicOnGame: the button handler flips it and writes it to BGM, and the BGM
    /// subscription writes it back.
    /// </summary>
    public bool isMusicOn;
    public bool isSoundOn;

    // quick help
    public Image quickHelpImage;
    public Sprite collectionsHelp;
    public Sprite complexHelp;
    public Sprite diamondsHelp;
    public Sprite kingHeartsHelp;
    public Sprite queensHelp;
    public Sprite lorvilioHelp;

    //for end of match
    public OkDialogController okDialog;

    /// <summary>
    /// Built in Awake because OnEnable runs after Awake and adds to this list at once; OnDisable
    /// disposes each entry.
    /// </summary>
    List<IDisposable> subscriberList;

    BGM bgm;

    // theme
    public Image _scoreBoxImage;
    /// <summary>
    /// Theme targets handed to AssetLoaderManager's current theme in Start, which then marks that
    /// theme initialized.
    /// </summary>
    public List<Image> _playerBoxImages;
    public Image _backgroundImage;
    public AspectRatioFitter _backgroundScaler;
    public RectTransform gameCanvas;

    // Use this for initialization
    void Awake()
    {
        // The ad manager may be absent from the scene, so it is looked up and checked before use.
        if(FindObjectOfType<VideoAddManager>() != null)
        {
            FindObjectOfType<VideoAddManager>().StopJiggling();
        }

        subscriberList = new List<IDisposable>();
        GM.AttachGameManager(this);
        bgm = BGM.Instance; 
        
        for (int p = 0; p < 4; p++)
        {
            // Adding 4 keeps the dividend non-negative, because C# % keeps the sign. For seat 3,
            // next is (4+3+1)%4 = 0; for seat 0, prev is (4+0-1)%4 = 3.
            GStatus.players[p].next = GStatus.players[(4 + p + 1) % 4];
            GStatus.players[p].prev = GStatus.players[(4 + p - 1) % 4];
        }

        // With no remote peers, the local player always deals.
        if (GM.isSinglePlayer)
        {
            GM.me.isDealer = true;
            
        }
    }

    void Start()
    {
        VideoAddManager.HideBannerAdNow();
        GStatus.InitialReset();

        EndOfMatchController.isShowing = false;

        //These are for reconnects
        GM.originalKingdomChooserIndex = 0;

        GM.autoplay = false;
        GM.lorvilioRedeal = false;
        GM.kingdomPlaying = false;
        GM.isController = false;
        GM.kingdomList = new List<Kingdom>();
        GM.simulate = false;


        // A single-player game drives itself and starts the deal at once; multiplayer sends
        // QueryInit and waits for the controller's reply.
        if (GM.isSinglePlayer)
        {
            GM.isController = true;

            InitMatch();
        }
        else
        {
            NM.SendControllerPacket(MsgType.QueryInit);
        }




        // The theme hookup and aspect update are skipped when no asset loader exists.
        if(AssetLoaderManager.instance != null)
        {
            AssetLoaderManager.isGame = true;

            AssetLoaderManager.instance.curTheme.scoreBoxImage = _scoreBoxImage;
            AssetLoaderManager.instance.curTheme.playerBoxImages = _playerBoxImages;
            AssetLoaderManager.instance.curTheme.backgroundImage = _backgroundImage;
            AssetLoaderManager.instance.curTheme.backgroundScaler = _backgroundScaler;
            AssetLoaderManager.instance.curTheme._isInitialized = true;
            AssetLoaderManager.instance.gameCanvas = gameCanvas;
        }

        //get screen size and assign player clear positions
        TableController.playerClearPositions[1].x = gameCanvas.rect.width + 200;
        // Places seats 1 and 3 off the right and left edges, 200 units past the canvas width. For
        // example, a 1200-wide canvas gives x = 1400 and x = -1400; seat 2 goes above, and seat
        // 0's y is set to -1400 from the same width value.
        TableController.playerClearPositions[3].x = TableController.playerClearPositions[1].x * -1;
        TableController.playerClearPositions[2].y = gameCanvas.rect.height + 200;
        TableController.playerClearPositions[0].y = TableController.playerClearPositions[1].x * -1;

        if(AssetLoaderManager.instance != null) AssetLoaderManager.UpdateAspectRatio("game");
    }


    void OnEnable()
    {

        // UniRx reactive properties push their current value on subscribe, so the count and the
        // sprites are correct as soon as the scene enables.
        subscriberList.Add(GStatus.remainingKingdoms.Subscribe(_ =>
        {
            UpdateKingdomsRemaining();
        }));

        subscriberList.Add(BGM.soundEffectsOn.Subscribe(_ =>
        {
            // Calls the bool overloads, which set the flag and sprite without writing back to BGM,
            // so a change does not loop.
            ToggleSound(BGM.soundEffectsOn.Value);
        }));

        subscriberList.Add(BGM.musicOnGame.Subscribe(_ =>
        {
            ToggleMusic(BGM.musicOnGame.Value);
        }));

        

        NM.nMan.AttachNetworkGameListeners();
        // Paired with the removal in OnDisable so a disabled manager is not called on a resync.
        NM.OnUnSync += UnSync;
    }

    void OnDisable()
    {
        if(AssetLoaderManager.instance != null) AssetLoaderManager.isGame = false;

        // Disposing ends the GStatus and BGM callbacks that would otherwise touch this object's UI
        // after disable.
        foreach(IDisposable s in subscriberList)
        {
            s.Dispose();
        }

        NM.nMan.DetachNetworkGameListeners();
        GM.ResetVars();
        GStatus.ResetVars();
        NM.OnUnSync -= UnSync;
    }

    /// <summary>
    /// StopAllCoroutines also cancels a pending WaitForSyncDone. Clearing the four hands, the card
    /// buffers, and the waiting state lets a later RestartPlay resume from the resynced GStatus
    /// alone.
    /// </summary>
    void UnSync()
    {
        // Something bad has happened
        // let's reset and try to start a new round

        StopAllCoroutines();

        GM.handsHolder[0].Clear();
        GM.handsHolder[1].Clear();
        GM.handsHolder[2].Clear();
        GM.handsHolder[3].Clear();
        GM.doubledCardBuffer.Clear();
        GM.cardBuffer.Clear();
        GM.receivedKingdom = Kingdom.None;
        GM.waitingState = PlayState.None;
        GM.isPickingKingdom = false;
    }

    public void RestartPlay()
    {
        StartCoroutine(WaitForSyncDone());

    }

    /// <summary>
    /// Polls every 0.1 seconds until syncPoints reaches maxSyncPoints. It then zeroes the counter
    /// for the next resync and marks the game synced before choosing where to resume.
    /// </summary>
    IEnumerator WaitForSyncDone()
    {
        while (GM.syncPoints < GM.maxSyncPoints)
        {
            yield return new WaitForSeconds(0.1f);

        }
        GM.syncPoints = 0;
        GM.isSynced = true;

        // No kingdom chosen yet means the resync happened between rounds, so picking starts again.
        if (GStatus.curKingdom.Value == Kingdom.None)
        {
            GM.ReadyToPickKingdom();
        }
        else
        {
            // Four cards on the table means the trick is complete but was not scored before the
            // resync, so it is closed immediately; Lorvilio is excluded from this check.
            if (GStatus.curKingdom.Value != Kingdom.Lorvilio && GStatus.tableCards.Count >= 4)
            {
                GM.EndTurn(EndTurnWaitType.Immediate, GStatus.curPlayer.Value.playerIndex, GM.countPoints);
            }
            else
            {
                switch (GStatus.curKingdom.Value)
                {
                    case Kingdom.Complex:
                        //Resync the double downed state
                        if (GM.waitingState == PlayState.DoublingDown && !(GM.ddCheckedIn[0] && GM.ddCheckedIn[1] && GM.ddCheckedIn[2] && GM.ddCheckedIn[3]))
                        {
                            //HACK: On restart, need to see who has not doubled down

                            //First, set AI's to checked in
                            for (int i = 0; i < 4; i++)
                            {
                                if (GStatus.players[i].isAI)
                                {
                                    GM.ddCheckedIn[i] = true;
                                }
                            }


                            // If seat 0 has not checked in, it is asked to double down; otherwise
                            // the game waits on the seats still missing.
                            if (!GM.ddCheckedIn[0])
                            {
                                GM.PickDoubleDown();
                            }
                            else
                            {
                                GM.WaitForDD();
                            }
                        }
                        else
                        {
                            GM.StartTurn();
                        }

                        break;

                    // Every kingdom other than Complex resumes simply by starting the current
                    // player's turn.
                    default:

                        GM.StartTurn();
                        break;
                }
            }
        }

    }

    /// <summary>
    /// Opening does nothing while no kingdom is in play. A kingdom without a case keeps whichever
    /// help sprite was shown last.
    /// </summary>
    public void ToggleQuickHelp()
    {
        if (quickHelpObject.activeSelf)
        {
            quickHelpObject.SetActive(false);
        }
        else
        {
            if (GStatus.curKingdom.Value != Kingdom.None) {
                switch (GStatus.curKingdom.Value)
                {
                    case Kingdom.Collection:
                        quickHelpImage.sprite = collectionsHelp;
                        break;
                    case Kingdom.Complex:
                        quickHelpImage.sprite = complexHelp;
                        break;
                    case Kingdom.KingOfHearts:
                        quickHelpImage.sprite = kingHeartsHelp;
                        break;
                    case Kingdom.Diamonds:
                        quickHelpImage.sprite = diamondsHelp;
                        break;
                    case Kingdom.Lorvilio:
                        quickHelpImage.sprite = lorvilioHelp;
                        break;
                    case Kingdom.Queens:
                        quickHelpImage.sprite = queensHelp;
                        break;

                }
                quickHelpObject.SetActive(true);
            }
        }
    }

    public void CloseQuickHelp()
    {
        quickHelpObject.SetActive(false);
    }

    /// <summary>
    /// Button handler: swaps the sprite, flips the flag, and publishes to BGM. The BGM subscription
    /// then calls ToggleMusic(bool) with the same value, so the sprite ends consistent.
    /// </summary>
    public void ToggleMusic()
    {
        if (isMusicOn)
        {
            musicImage.sprite = musicOffSprite;
        }
        else
        {
            musicImage.sprite = musicOnSprite;
        }

        isMusicOn = !isMusicOn;
        // Deselects the pressed button so it does not keep UI focus.
        EventSystem.current.SetSelectedGameObject(null);
        BGM.musicOnGame.Value = isMusicOn;
    }

    public void ToggleSound()
    {
        if (isSoundOn)
        {
            soundImage.sprite = soundOffSprite;
        }
        else
        {
            soundImage.sprite = soundOnSprite;
        }

        isSoundOn = !isSoundOn;
        EventSystem.current.SetSelectedGameObject(null);
        BGM.soundEffectsOn.Value = isSoundOn;
    }

    /// <summary>
    /// Used by the BGM subscription; it only reflects the given state and never writes to BGM.
    /// </summary>
    public void ToggleMusic(bool _isToggled)
    {
        isMusicOn = _isToggled;
        if (isMusicOn)
        {
            musicImage.sprite = musicOnSprite;
        }
        else
        {
            musicImage.sprite = musicOffSprite;
        }
    }

    public void ToggleSound(bool _isToggled)
    {
        isSoundOn = _isToggled;
        if (isSoundOn)
        {
            soundImage.sprite = soundOnSprite;
        }
        else
        {
            soundImage.sprite = soundOffSprite;
        }
    }

    /// <summary>
    /// Counts AI among seats 1 to 3. The match is left at once for single player, for three AI
    /// opponents, or when no punishment is requested. For example, one human opponent with
    /// _showPunishment true plays the punishment ad first, with LeaveMatch as its completion
    /// callback.
    /// </summary>
    public void CloseSessionButton(bool _showPunishment)
    {
        Debug.LogError("Closing session in preparation to exit");
        int aiCount = 0;

        for (int p=1;p<4;p++)
        {
            if(GStatus.players[p].isAI)
            {
                aiCount++;
            }
        }

        //Leave the match
        if (GM.isSinglePlayer || aiCount == 3 || !_showPunishment)
        {
            GM.LeaveMatch();
        }
        else
        {
            FindObjectOfType<VideoAddManager>().StartPunishmentAdd(GM.LeaveMatch);
        }
    }

    public void OnSettingsButtonClicked()
    {
        settingsDialog.SetActive(!settingsDialog.activeSelf);
    }

    /// <summary>
    /// A negative count blanks the label: -1 shows "" while 0 shows "0".
    /// </summary>
    void UpdateKingdomsRemaining()
    {
        if (GStatus.remainingKingdoms.Value >= 0)
        {
            remainingKingdoms.text = "" + GStatus.remainingKingdoms.Value;
        }else
        {
            remainingKingdoms.text = "";
        }
    }

    /// <summary>
    /// Rebuilds the kingdom list and the remaining-round count from GM.gameType, then deals. The
    /// nickname request is asynchronous, so the deal can begin before server names arrive; the
    /// forced notify updates the UI whenever they land.
    /// </summary>
    public void InitMatch()
    {

        GM.kingdomList.Clear();

        //if it's private locally, give bots human names
        if(GM.isSinglePlayer)
        {
            //try to grab the names from the server
            if (GM.showFakeNames)
            {
                new LogEventRequest_RetrieveNickNames().Send((resp) =>
                {
                    // On a failed request the bots fall back to fixed names, so seats 1 to 3 are
                    // never left unnamed by an error.
                    if (resp.HasErrors)
                    {
                        GStatus.players[1].name.SetValueAndForceNotify("Bill");
                        GStatus.players[2].name.SetValueAndForceNotify("Henry");
                        GStatus.players[3].name.SetValueAndForceNotify("Bob");
                    }
                    else
                    {
                        // Keys "one", "two" and "three" in the response's ScriptData map to seats
                        // 1, 2 and 3.
                        GStatus.players[1].name.SetValueAndForceNotify(resp.ScriptData.GetString("one"));
                        GStatus.players[2].name.SetValueAndForceNotify(resp.ScriptData.GetString("two"));
                        GStatus.players[3].name.SetValueAndForceNotify(resp.ScriptData.GetString("three"));
                    }
                });
            }else
            {
                GStatus.players[1].name.SetValueAndForceNotify("Bill");
                GStatus.players[2].name.SetValueAndForceNotify("Henry");
                GStatus.players[3].name.SetValueAndForceNotify("Bob");
            }
        }

        // Both Kingdoms variants use the five-kingdom list; every other game type uses Complex
        // plus Lorvilio.
        if( GM.gameType == GameType.QuickKingdoms || GM.gameType == GameType.Kingdoms )
        {
            GM.kingdomList.Add(Kingdom.KingOfHearts);
            GM.kingdomList.Add(Kingdom.Queens);
            GM.kingdomList.Add(Kingdom.Diamonds);
            GM.kingdomList.Add(Kingdom.Collection);
            GM.kingdomList.Add(Kingdom.Lorvilio);
            // Full games start at 20 rounds for five kingdoms and 8 for Complex plus Lorvilio; the
            // quick variants below override these with 5 and 2.
            GStatus.remainingKingdoms.SetValueAndForceNotify(20);
        }else
        {
            GM.kingdomList.Add(Kingdom.Complex);
            GM.kingdomList.Add(Kingdom.Lorvilio);
            GStatus.remainingKingdoms.SetValueAndForceNotify(8);
        }

        // Quick variants keep the list chosen above and only shorten the count.
        if (GM.gameType == GameType.QuickComplex)
        {
            GStatus.remainingKingdoms.SetValueAndForceNotify(2);
        }else if(GM.gameType == GameType.QuickKingdoms)
        {
            GStatus.remainingKingdoms.SetValueAndForceNotify(5);
        }

        GM.StartDeal();
    }


    /// <summary>
    /// Only logs; it does not act on the autoplay limit.
    /// </summary>
    public void CardPlayTimerReachedMax()
    {
        Debug.LogError("Naughty boy, too many auto plays!!");
    }

    /// <summary>
    /// GM.isFocused tracks whether the app window has focus.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        GM.isFocused = focus;
    }

    //all reconnect code
    public void OnReconnectNow()
    {
        // The prompt is hidden before the reconnect is attempted.
        if (reconnectDialog.activeSelf)
        {
            reconnectDialog.SetActive(false);
        }
        RTSessionManager.Reconnect();
       
    }

    /// <summary>
    /// Drops the real-time session first, then shows the message; leaving the match happens in the
    /// message's callback.
    /// </summary>
    public void BootedFromMatch()
    {
        if (reconnectDialog.activeSelf)
        {
            reconnectDialog.SetActive(false);
        }

        //if we're disconnected for this long, we've been booted or the match has been won
        RTSessionManager.Disconnect();

        BGM.ShowMSG("You've been disconnected for too long and are now being sent back to the main menu.", 3, delegate { GM.LeaveMatch(); });
    }

    /// <summary>
    /// Applies only to multiplayer: pausing drops the real-time session and resuming reconnects
    /// through OnReconnectNow. Single-player games ignore pause here.
    /// </summary>
    void OnApplicationPause(Boolean pause)
    {
        if (!GM.isSinglePlayer)
        {
            GM.isPaused = pause;

            if (GM.isPaused)
            {
                RTSessionManager.Disconnect();
            }else
            {
                OnReconnectNow();
            }
        }
    }

    //remote player has elected to quit and is no longer in session
    public void PlayerHasDisconnected(int _pInd)
    {
        Debug.LogError("We have disconnected Player #" + _pInd);
        // Seat 0 losing its connection opens the reconnect prompt on this device.
        if(_pInd == 0)
        {
            reconnectDialog.SetActive(true);
        }

        string _otherpID = GStatus.players[_pInd].pID;

        // For any seat, the PlayerNotActive message carries that seat's pID and peer number.
        NM.SendStringIntPacket(MsgType.PlayerNotActive, _otherpID, GStatus.players[_pInd].peerNum);

    }

}

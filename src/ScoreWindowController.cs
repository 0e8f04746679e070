/*
 * PlayerEntry takes a plain snapshot of a PlayerInfo. ScoreWindowController keeps four score rows
 * in step with the players' names and scores through UniRx subscriptions, and re-sorts the rows by
 * score after every score change. The window folds when a kingdom starts and opens when one ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;


/// <summary>
/// Copies the name's value at construction time, so later name changes don't reach it.
/// </summary>
public struct PlayerEntry
{
    public string name;
    public string pID;
    public int peerNum;
    public string uName;
    public bool isDealer;
    public bool isOrg;


    public PlayerEntry(PlayerInfo p)
    {
        name = p.name.Value;
        pID = p.pID;
        peerNum = p.peerNum;
        uName = "";
        isDealer = p.isDealer;
        isOrg = false;

    }
}


public class ScoreWindowController : MonoBehaviour
{
    public Transform[] players;
    public Text[] names;
    public Text[] scores;

    private List<IDisposable> subscriberList;

    private void Awake()
    {
        subscriberList = new List<IDisposable>();
    }

    private void Start()
    {

    }

    private void OnEnable()
    {
        GM.OnEndKingdom += EndKingdom;
        GM.OnStartKingdom += StartKingdom;
        GM.OnCloseSession += CloseSession;

        // Seat 0's name label is never updated. Each subscription fires at once with the current
        // value, so the rows fill when the window is enabled.
        subscriberList.Add(GStatus.players[1].name.Subscribe(_ => ChangePlayerName(1)));
        subscriberList.Add(GStatus.players[2].name.Subscribe(_ => ChangePlayerName(2)));
        subscriberList.Add(GStatus.players[3].name.Subscribe(_ => ChangePlayerName(3)));

        subscriberList.Add(GStatus.players[0].score.Subscribe(_ => ChangeScore(0)));
        subscriberList.Add(GStatus.players[1].score.Subscribe(_ => ChangeScore(1)));
        subscriberList.Add(GStatus.players[2].score.Subscribe(_ => ChangeScore(2)));
        subscriberList.Add(GStatus.players[3].score.Subscribe(_ => ChangeScore(3)));
    }

    private void OnDisable()
    {
        GM.OnEndKingdom -= EndKingdom;
        GM.OnStartKingdom -= StartKingdom;
        GM.OnCloseSession -= CloseSession;

        foreach (IDisposable subscriber in subscriberList)
        {
            subscriber.Dispose();
        }
    }

    private void CloseSession(bool _isEarly)
    {
        gameObject.SetActive(false);
    }

    private void StartKingdom()
    {
        ToggleScoreWindow(false);
    }

    private void EndKingdom()
    {
    	ToggleScoreWindow(true);
    }

    /// <summary>
    /// Folds by scaling Y to 0 while keeping X at 0.35. It opens only from fully folded (Y exactly
    /// 0), and first refreshes the names of seats 1 to 3 and all four scores.
    /// </summary>
    private void ToggleScoreWindow(bool isToggled)
    {
		if (transform.localScale.y > 0 && !isToggled)
		{
			gameObject.ScaleTo(new Vector3(0.35f, 0f, 1f), 0.5f, 0f);
		}
		else if (isToggled && transform.localScale.y == 0f)
		{
            for (int i = 0; i < 4; i++)
            {
                if (i != 0)
                {
                    ChangePlayerName(i);
                }
                ChangeScore(i);
            }

			gameObject.ScaleTo(new Vector3(0.35f, 0.35f, 1f), 0.5f, 0f);
		}

    }

    /// <summary>
    /// Flips between folded and open from the current Y scale, without refreshing names or scores.
    /// </summary>
    public void ToggleScoreWindow()
    {
        if (transform.localScale.y > 0)
        {
            gameObject.ScaleTo(new Vector3(0.35f, 0f, 1f), 0.5f, 0f);
        }
        else
        {
            gameObject.ScaleTo(new Vector3(0.35f, 0.35f, 1f), 0.5f, 0f);
        }
    }

    private void ChangePlayerName(int _ind)
    {
        names[_ind].text = GStatus.players[_ind].name.Value;
    }

    private void ChangeScore(int _ind)
    {
        scores[_ind].text = "" + GStatus.players[_ind].score.Value;
        // Caches the score per seat, because ReOrder reads only this array.
        scoreList[_ind] = GStatus.players[_ind].score.Value;
        ReOrder();

    }
        /// <summary>
        /// Last score seen for each seat, indexed by seat; it starts at zero until ChangeScore
        /// fills it.
        /// </summary>
        int[] scoreList = new int[4];

    private void ReOrder ()
    {
        // Seats by score, highest first; tied scores keep seat order, so each row gets a place.
        int[] order = Enumerable.Range(0, 4).OrderByDescending(i => scoreList[i]).ToArray();
        // With scores {10, 30, 20, 30}, order is {1, 3, 2, 0}, so seat 1 goes on top and seat 0 at
        // the bottom.
        int min = order[3];
        int second = order[2];
        int third = order[1];
        int max = order[0];

        // Placing rows from the bottom sibling slot up leaves the four rows, top to bottom, in
        // order from highest to lowest score.
        players[min].SetSiblingIndex(3);
        players[second].SetSiblingIndex(2);
        players[third].SetSiblingIndex(1);
        players[max].SetSiblingIndex(0);
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

/// <summary>
/// The scene object of a card: shows its face or back, tints it, moves it over time and takes the
/// local player's taps.
/// </summary>
public class CardController : MonoBehaviour, IPointerClickHandler
{
    public Card info;
    public Image backImage;

    // seconds a move takes
    const float moveTime = 0.25f;

    private Image frontImage;
    private CardManager manager;
    private List<IDisposable> subscriberList = new List<IDisposable>();
    // a move that is no longer the latest stops
    private int moveId = 0;

    /// <summary>
    /// Makes the card object from the prefab under the parent and the live card that goes with it.
    /// </summary>
    public static Card CreateCard(GameObject prefab, Transform parent, CardManager m, int face, Suit suit, BoxCollider2D table)
    {
        GameObject go = Instantiate(prefab, parent);
        go.name = face + " of " + suit;

        CardController cc = go.GetComponent<CardController>();
        if (cc == null)
        {
            cc = go.AddComponent<CardController>();
        }

        Card c = new Card(suit, face);
        c.transform = go.transform;
        c.controller = cc;

        cc.info = c;
        cc.manager = m;
        cc.frontImage = go.GetComponent<Image>();

        if (cc.frontImage != null)
        {
            cc.frontImage.sprite = m.cardImageCatalogue[(int)suit, face - 2];
        }
        if (cc.backImage != null)
        {
            cc.backImage.sprite = m.cardBack;
        }

        cc.subscriberList.Add(c.isFlipped.Subscribe(_ => cc.ShowSide()));
        cc.subscriberList.Add(c.isWaiting.Subscribe(_ => cc.Tint()));
        cc.subscriberList.Add(c.isHighlighted.Subscribe(_ => cc.Tint()));
        cc.subscriberList.Add(c.isDoubled.Subscribe(_ => cc.Tint()));
        cc.subscriberList.Add(c.isHighCard.Subscribe(_ => cc.Tint()));

        return c;
    }

    void OnDestroy()
    {
        foreach (IDisposable s in subscriberList)
        {
            s.Dispose();
        }
        subscriberList.Clear();
    }

    void ShowSide()
    {
        if (backImage != null)
        {
            backImage.enabled = info.isFlipped.Value;
        }
    }

    void Tint()
    {
        if (frontImage == null || manager == null)
        {
            return;
        }

        Color col = new Color(1f, 1f, 1f, 1f);

        if (info.isHighCard.Value)
        {
            col = manager.highCardColor;
        }
        else if (info.isDoubled.Value || (info.isHighlighted.Value && GM.ddOffer == info))
        {
            col = manager.doubleDownColor;
        }
        else if (!info.isWaiting.Value && info.state == CardState.NonPlayable)
        {
            col = manager.unplayableColor;
        }

        frontImage.color = col;
    }

    /// <summary>
    /// Moves the card to the local position, rotation and scale over moveTime, then calls done. A new
    /// move replaces the one under way.
    /// </summary>
    public void MoveCard(Vector3 _localPos, Quaternion _rot, Vector3 _scale, Action<Card> _done)
    {
        // a zero quaternion stands for no rotation
        if (_rot.x == 0f && _rot.y == 0f && _rot.z == 0f && _rot.w == 0f)
        {
            _rot = Quaternion.Euler(0f, 0f, 0f);
        }

        int id = ++moveId;

        if (!gameObject.activeInHierarchy)
        {
            transform.localPosition = _localPos;
            transform.localRotation = _rot;
            transform.localScale = _scale;
            if (_done != null)
            {
                _done(info);
            }
            return;
        }

        StartCoroutine(Move(id, _localPos, _rot, _scale, _done));
    }

    IEnumerator Move(int _id, Vector3 _pos, Quaternion _rot, Vector3 _scale, Action<Card> _done)
    {
        Vector3 startPos = transform.localPosition;
        Quaternion startRot = transform.localRotation;
        Vector3 startScale = transform.localScale;
        float t = 0f;

        while (t < moveTime)
        {
            yield return null;
            if (_id != moveId)
            {
                yield break;
            }
            t += Time.deltaTime;
            float k = Mathf.Clamp01(t / moveTime);
            transform.localPosition = Vector3.Lerp(startPos, _pos, k);
            transform.localRotation = Quaternion.Lerp(startRot, _rot, k);
            transform.localScale = Vector3.Lerp(startScale, _scale, k);
        }

        transform.localPosition = _pos;
        transform.localRotation = _rot;
        transform.localScale = _scale;

        // last, so the callback may start a new move
        if (_done != null)
        {
            _done(info);
        }
    }

    /// <summary>
    /// Sends the card to a player's clear position, then reports it gathered.
    /// </summary>
    public void ClearToPlayer(Vector3 _pos)
    {
        MoveCard(_pos, transform.localRotation, transform.localScale, c => CardManager.instance.OnGathered(c));
    }

    /// <summary>
    /// A tap answers yes to the double-down offer of this card, or plays it when it is a playable
    /// card of the local player on its turn.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (info == null || GM.sessionClosed)
        {
            return;
        }

        if (GM.ddOffer == info)
        {
            GM.AnswerDoubleDown(true);
            return;
        }

        if (info.playerIndex == 0 && info.state == CardState.Playable && GM.isSynced &&
            GM.waitingState != PlayState.DoublingDown &&
            GStatus.curKingdom.Value != Kingdom.None &&
            GStatus.curPlayer.Value.playerIndex == 0)
        {
            info.state = CardState.Playing;
            GM.PlayCard(info);
        }
    }
}

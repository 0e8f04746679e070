/*
 * Shows a countdown as a row of tick objects over an Image whose enabled flag marks a running
 * timer. When time runs out it either calls a callback or raises OnTimerCompletionsReachedMax.
 * StartTimer runs for runTime and only in multiplayer, while StartOtherTimer always runs 30
 * seconds with no callback. RunTimer lights one tick per interval, bounces the lit ticks near the
 * end and counts completions. StopTimer cancels it and hides everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TimerController : MonoBehaviour
{
    public float silentTime = 1.0f;
    public float bumpMultiplier = 1.2f;
    public GameObject[] ticks;
    private int curIndex;
    public float runTime;

    public int timerCompletedCount = 0;
    public int maxTimerCompletions;
    public UnityEngine.Events.UnityEvent OnTimerCompletionsReachedMax;

    void OnEnable()
    {
        // The completion count resets only when the component is enabled again.
        timerCompletedCount = 0;
        GM.OnCloseSession += CloseSession;
        NM.OnUnSync += UnSync;
    }

    void OnDisable()
    {
        GM.OnCloseSession -= CloseSession;
        NM.OnUnSync -= UnSync;
    }

    void UnSync()
    {
        StopTimer();
    }

    private void CloseSession(bool _isEarly)
    {
        gameObject.SetActive(false);
        StopTimer();
        StopAllCoroutines();
    }

    public void StartOtherTimer()
    {
        curIndex = 0;

        GetComponent<Image>().enabled = true;
        StartCoroutine(RunTimer(30, null));
    }

    // start the timer and call the given action when it's over
    public void StartTimer(System.Action a)
    {
        if (!GM.isSinglePlayer)
        {
            curIndex = 0;

            GetComponent<Image>().enabled = true;
            StartCoroutine(RunTimer(runTime, a));
        }
    }

    public void StopTimer()
    {
        // An idle timer is left alone. StopAllCoroutines also ends any running Bounce.
        if (GetComponent<Image>().enabled)
        {
            StopAllCoroutines();

            foreach (GameObject g in ticks)
            {
                g.SetActive(false);
            }

            GetComponent<Image>().enabled = false;
        }
    }

    System.Collections.IEnumerator RunTimer(float _runTime, System.Action _a)
    {
        yield return new WaitForSeconds(silentTime);
        while (curIndex < ticks.Length)
        {
            yield return new WaitForFixedUpdate();
            yield return new WaitForSeconds(_runTime / ticks.Length);

            // The last five ticks each trigger a bounce. Example: 10 ticks and a runTime of 30
            // give 3 seconds per tick, indices 5 to 9 bounce for 0.75 seconds, and a run lasts
            // about silentTime plus 33 seconds.
            if (curIndex > (ticks.Length - 6))
            {
                StartCoroutine(Bounce((_runTime / ticks.Length) / 4.0f));
            }
            ticks[curIndex++].SetActive(true);
        }

        yield return new WaitForSeconds(_runTime / ticks.Length);

        SoundManager.PlaySound(AudioDef.Timeout);

        timerCompletedCount++;

        // Once the count reaches maxTimerCompletions, the event replaces the callback and _a is
        // not called.
        if (timerCompletedCount >= maxTimerCompletions && OnTimerCompletionsReachedMax != null)
        {
            OnTimerCompletionsReachedMax.Invoke();
        }
        else if (_a != null)
        {
            _a();
        }

        foreach (GameObject g in ticks)
        {
            g.SetActive(false);
        }

        GetComponent<Image>().enabled = false;
    }

    System.Collections.IEnumerator Bounce(float bouncebackTime)
    {
        yield return new WaitForFixedUpdate();

        foreach (GameObject g in ticks)
        {
            if (g.activeSelf)
            {
                g.ScaleTo(new Vector3(1.2f, 1.2f, 1.2f), bouncebackTime - 0.1f, 0f);
            }
        }

        yield return new WaitForSeconds(bouncebackTime);
        yield return new WaitForFixedUpdate();

        foreach (GameObject g in ticks)
        {
            if (g.activeSelf)
            {
                g.ScaleTo(Vector3.one, bouncebackTime - 0.1f, 0f);
            }
        }
    }
}

/*
 * Wall-clock countdown that calls its callback with true when time runs out, or with false when
 * stopped early by StopTimer, session close or unsync. The parameterless-time overload waits
 * GM.otherPlayerWaitTimer seconds.
 */
using UnityEngine;
using System;
using System.Collections;

public class HiddenTimerController : MonoBehaviour
{
	public int playerIndex;

	public bool isRunning = false;

	private Action<bool> OnComplete = null;

	private DateTime endTime;

	private void Start()
	{
		OnComplete = null;
	}

	private void OnEnable()
	{
		GM.OnCloseSession += CloseSession;
		NM.OnUnSync += UnSync;
	}

	private void OnDisable()
	{
		GM.OnCloseSession -= CloseSession;
		NM.OnUnSync -= UnSync;
	}

	private void UnSync()
	{
		StopTimer();
	}

	private void CloseSession(bool _isEarly)
	{
		StopTimer();
	}

	public void StartTimer(Action<bool> _action)
	{
		OnComplete = _action;
		StartTimer(DateTime.Now.AddSeconds(GM.otherPlayerWaitTimer));
	}

	public void StartTimer(float _time, Action<bool> _action)
	{
		OnComplete = _action;
		StartTimer(DateTime.Now.AddSeconds(_time));
	}

	private void StartTimer(DateTime _endTime)
	{
		isRunning = true;
		endTime = _endTime;

		StartCoroutine(RunTimer());
	}

	public void StopTimer()
	{
		isRunning = false;

		if (OnComplete != null)
			OnComplete(false);

		OnComplete = null;

		StopAllCoroutines();
	}

	/// <summary>
	/// OnComplete is cleared before it is called, so a later StopTimer does not call it again.
	/// </summary>
	private void OnTimerComplete()
	{
		isRunning = false;

		Action<bool> complete = OnComplete;
		OnComplete = null;
		if (complete != null)
			complete(true);

	}

	IEnumerator RunTimer()
	{
		// Uses DateTime.Now and polls every 0.1 s, so completion can arrive up to about 0.1 s
		// late.
		while (DateTime.Now < endTime)
		{
			yield return new WaitForSeconds(.1f);
		}

		OnTimerComplete();
	}
}

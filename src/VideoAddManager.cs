/*
 * Runs rewarded video and banner ads through Unity Ads. AttachButton wires a given button to
 * OnVideoAddButton and starts a jiggle that stays hidden until BGM.nextVideoViewTime. Showing the
 * video pushes that time forward. HandleShowResult shows a reward message, grants curReward
 * through NM.AddGold and runs actionAfter. Visitor and punishment ads reuse the same result path
 * with zero reward. The static banner helpers go through the first instance registered in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UniRx;

public class VideoAddManager : MonoBehaviour {

	//HOW TO USE THIS AD DISPLAY - 
	//1) Start by calling AttachButton to add an action to the button
	//2) Call the RestartJiggle to play the video button jiggle animation and start the timer

	public Button videoButton;
	public GameObject title;
	Coroutine jiggleC = null;


	public int curReward = 10;

	/// <summary>
	/// Set once in Start to the first instance; the static banner methods dereference it, so an
	/// instance must have started first.
	/// </summary>
	public static VideoAddManager Instance;
	Action actionAfter;
	Action actionBefore;

 	bool showDouble = false;
	/// <summary>
	/// Set only after a banner has loaded and shown, and cleared on hide; the static helpers use it
	/// to skip redundant calls.
	/// </summary>
	public static bool showingBanner = false;

	// Use this for initialization
	void Start() {
		
		if (Instance == null)
			Instance = this;
		}

	public void AttachButton(Button _button, GameObject _title, Action _actionAfter) {
		
		// The plain overload clears the before action and the doubling left over from an earlier
		// attachment, and resets the reward to 10.
		actionBefore = null;
		showDouble = false;

		if (jiggleC != null) {
			StopCoroutine (jiggleC);
		}
		jiggleC = null;	
				
		videoButton = _button;
		title = _title;
		actionAfter = _actionAfter;
		curReward = 10;
			
		// Removing all listeners first keeps repeated attachments from stacking several
		// OnVideoAddButton calls on one click.
		videoButton.onClick.RemoveAllListeners();
		videoButton.onClick.AddListener(OnVideoAddButton);

		RestartJiggle();
	}

	public void AttachButton(Button _button, GameObject _title, int _reward, Action _actionAfter, Action _actionBefore) {
		
		StopJiggling();

		showDouble = true;

		videoButton = _button;
		title = _title;
		actionAfter = _actionAfter;
		curReward = _reward;
			
		videoButton.onClick.RemoveAllListeners();
		videoButton.onClick.AddListener(OnVideoAddButton);

		jiggleC = StartCoroutine(Jiggle (videoButton.transform));

		actionBefore = _actionBefore;

		RestartJiggle();
	}
		
	void OnVideoAddButton() {

		// With a ready video, the button is hidden, the next allowed view moves videoAddDelayTime
		// seconds ahead and RestartJiggle is scheduled for then; e.g. a delay of 300 brings the
		// button back five minutes later if a PreGameSceneController is present. Otherwise a plain
		// ad is requested without a result callback, so no reward follows.
		if (Advertisement.IsReady("rewardedVideo")) {
			StopJiggling();
			if (actionBefore != null) {
				actionBefore ();
			}
			BGM.nextVideoViewTime = System.DateTime.Now.AddSeconds (BGM.videoAddDelayTime);
			Invoke ("RestartJiggle", BGM.videoAddDelayTime);
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show ("rewardedVideo", options);
		} else {
			Advertisement.Show ();
		}
	}



	// Update is called once per frame
	void Update() {

		if (Input.GetKeyDown(KeyCode.Alpha1)) {
			if (Advertisement.IsReady ("BannerAd")) {
				Advertisement.Banner.Show("BannerAd");
			}
		} else if (Input.GetKeyDown(KeyCode.Alpha2)) {
			Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", true);
			StartCoroutine(ShowBannerAd());
		}
	}
		
	public static void ShowBannerAdNow() {
		if (!showingBanner)
			Instance.InitBannerAd ();
	}

	public static void HideBannerAdNow() {
		if (showingBanner)
			Instance.HideBannerAd ();
	}

	public void InitBannerAd () {
		StartCoroutine (ShowBannerAd ());
	}

	public void HideBannerAd() {
		showingBanner = false;
		Advertisement.Banner.Hide ();
	}

	IEnumerator ShowBannerAd() {
		Advertisement.Banner.Load("BannerAd");

		// Polls every half second until the banner loads and only then marks it showing;
		// StopAllCoroutines in StopJiggling also ends this loop.
		while (!Advertisement.Banner.isLoaded) {
			yield return new WaitForSeconds (0.5f);
		}

		showingBanner = true;
		Advertisement.Banner.Show ("BannerAd");
	}

	public void StartVisitorAdd(Action _actionAfter) {
		Debug.LogError ("Showing visitor add ==> " + Advertisement.IsReady ("rewardedVideo").ToString ());
		curReward = 0;
		actionAfter = _actionAfter;
		// With no ready video the after action runs at once, so the caller's flow still continues.
		if (Advertisement.IsReady ("rewardedVideo")) {
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show ("rewardedVideo", options);
		} else {
			if (_actionAfter != null) {
				_actionAfter.Invoke ();
			}
		}
	}

	public void StartPunishmentAdd(Action _actionAfter) {
		Debug.LogError ("Showing punishment add");
		curReward = 0;
		actionAfter = _actionAfter;
		if (Advertisement.IsReady ("rewardedVideo")) {
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show ("rewardedVideo", options);
		} else {
			if (_actionAfter != null) {
				_actionAfter.Invoke ();
			}
		}
	}
		
	private void HandleShowResult(ShowResult result) {
		switch (result) {
		case ShowResult.Finished:
			// The message goes to AssetLoaderManager's coin reward dialog when it has one, else to
			// BGM.ShowMSG, and actionAfter is passed along with it; with zero reward and no
			// doubling, actionAfter runs at once.
			if (showDouble) {
				if (AssetLoaderManager.instance.coinRewardDialog != null) { 
					AssetLoaderManager.instance.gameObject.SetActive (true);
					AssetLoaderManager.instance.coinRewardDialog.transform.localPosition = Vector3.zero;
					if (AssetLoaderManager.instance.coinRewardDialog != null) {
						AssetLoaderManager.instance.coinRewardDialog.Show ("Thank you for watching this video, you've been rewarded " + (curReward * 2) + " coins", 3, actionAfter);
					}
				} else {
					BGM.ShowMSG ("Thank you for watching this video, you've been rewarded " + (curReward * 2) + " coins", 3, actionAfter);
				}
			} else if (curReward > 0) {
				if (AssetLoaderManager.instance.coinRewardDialog != null) { 
					AssetLoaderManager.instance.gameObject.SetActive (true);
					AssetLoaderManager.instance.coinRewardDialog.transform.localPosition = Vector3.zero;
					if (AssetLoaderManager.instance.coinRewardDialog != null) {
						AssetLoaderManager.instance.coinRewardDialog.Show ("Thank you for watching this video, you've been rewarded " + curReward + " coins", 3, actionAfter);
					}
				} else {
					BGM.ShowMSG ("Thank you for watching this video, you've been rewarded " + curReward + " coins", 3, actionAfter);
				}
			} else {
				if (actionAfter != null) {
					actionAfter.Invoke ();
				}
			}
			// Gold is added whenever the reward is positive, as soon as the message has been
			// started.
			if (curReward > 0) {
				NM.AddGold (curReward);
			}
			break;
		// a visitor, punishment or end-of-match ad's flow waits for its action, so it goes on without the reward
		case ShowResult.Skipped:
			BGM.ShowMSG ("The video was skipped early, watch entire video for your reward", 2f, showDouble || curReward == 0 ? actionAfter : null);
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown");
			if ((showDouble || curReward == 0) && actionAfter != null) {
				actionAfter.Invoke ();
			}
			break;
		}

	}

	public void RestartJiggle() {

		// The button only cycles while a PreGameSceneController exists; elsewhere this does
		// nothing and nothing is rescheduled.
		PreGameSceneController pre = FindObjectOfType<PreGameSceneController> ();

		if (pre != null) {
			if (System.DateTime.Now >= BGM.nextVideoViewTime) {
				title.SetActive (true);
				if (jiggleC != null) {
					StopCoroutine (jiggleC);
				}
				jiggleC = StartCoroutine (Jiggle (videoButton.transform));
			} else {
				title.SetActive (false);
				videoButton.gameObject.SetActive (false);
				// Before the allowed time, the button and title are hidden and this method
				// reschedules itself for the remaining time; e.g. 42.5 seconds left gives Invoke a
				// 42.5 second delay.
				Invoke ("RestartJiggle", (float)(BGM.nextVideoViewTime - System.DateTime.Now).TotalSeconds);
			}
		}

	}

	public void StopJiggling() {
		if (jiggleC != null) {
			StopCoroutine (jiggleC);
			jiggleC = null;
		}
	

		// StopAllCoroutines also ends any banner loader running on this component, not only the
		// jiggle.
		StopAllCoroutines ();
		if (title != null) {
			title.SetActive (false);
		}
		if (videoButton != null) {
			videoButton.gameObject.SetActive (false);
		}
	}
		
	/// <summary>
	/// Each cycle eases the z rotation to 25, 15 and then 20 degrees, three times over, at 180
	/// degrees per second; it then rests one second and repeats until the transform is destroyed.
	/// </summary>
	IEnumerator Jiggle (Transform _t) {

		float speed = 180;
		if(_t != null) {
			if (!_t.gameObject.activeSelf) {
				_t.gameObject.SetActive (true);
			}
			while (true) {
				yield return new WaitForFixedUpdate ();

				if (_t == null) {
					break;
				}
								
				for (int i = 0; i < 3; i++) {

					float dest = 25;

					while (_t != null) {
						yield return new WaitForFixedUpdate ();
						_t.localEulerAngles = Vector3.MoveTowards (_t.localEulerAngles, new Vector3 (0, 0, dest), Time.deltaTime * speed);

						if (Mathf.Abs (_t.localEulerAngles.z - dest) < 0.1f) {
							break;
						}
					}

					dest = 15;

					while (_t != null) {
						yield return new WaitForFixedUpdate ();
						_t.localEulerAngles = Vector3.MoveTowards (_t.localEulerAngles, new Vector3 (0, 0, dest), Time.deltaTime * speed);

						if (Mathf.Abs (_t.localEulerAngles.z - dest) < 0.1f) {
							break;
						}
					}

					dest = 20;

					while (_t != null) {
						yield return new WaitForFixedUpdate ();
						_t.localEulerAngles = Vector3.MoveTowards (_t.localEulerAngles, new Vector3 (0, 0, dest), Time.deltaTime * speed);

						if (Mathf.Abs (_t.localEulerAngles.z - dest) < 0.1f) {
							break;
						}
					}
				}
				yield return new WaitForSeconds (1);
			}
		}

	}

}

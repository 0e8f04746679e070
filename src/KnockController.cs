/*
 * Plays a knock animation on an Image by cycling through the sprites in frames, then hides the
 * image and runs the given callback. Closing the session stops it and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class KnockController : MonoBehaviour 
{
	public Sprite[] frames;
	private int frameIndex;
	public int maxKnocks;
	private int numKnocks;
	public Image curImage;

	private Action actionAfterDone;

	private void OnEnable()
	{
		GM.OnCloseSession += CloseSession;
	}

	private void OnDisable()
	{
		GM.OnCloseSession -= CloseSession;
	}

	private void UnSync()
	{
		gameObject.SetActive(false);
	}

	private void CloseSession(bool _isEarly)
	{
	    StopAllCoroutines();
		gameObject.SetActive(false);
	}

	public void StartKnocking(Action a)
	{
		actionAfterDone = a;
		curImage.sprite = frames[0];
		frameIndex = 0;
		numKnocks = 0;
		curImage.enabled = true;

		StartCoroutine(LetsKnock());
	}

	IEnumerator LetsKnock()
	{
		// The loop shows frames.Length·maxKnocks+1 frames. For example, 4 sprites and 2 knocks
		// give 9 frames, each about 0.075 s apart.
		while (frameIndex <= frames.Length * maxKnocks)
		{
			yield return new WaitForSeconds(.075F);
			curImage.sprite = frames[frameIndex++ % frames.Length];

			// The sound plays on the 4th, 9th, 14th and so on frame shown, no matter how many
			// sprites there are.
			if (frameIndex % 5 == 4)
				SoundManager.PlaySound(AudioDef.Knock);
			
			yield return new WaitForFixedUpdate();
		}

		yield return new WaitForSeconds(.1f);

		curImage.enabled = false;

		if (actionAfterDone != null)
			actionAfterDone();
	}
}

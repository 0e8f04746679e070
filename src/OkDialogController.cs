/*
 * Shows a timed message box: ShowMessage sets the text, scales the box up to boxScaleAmount over
 * half a second, then shrinks it to zero after _time plus that half second. At that same moment a
 * UniRx timer runs _actionAfter. Closing a session hides the object.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class OkDialogController : MonoBehaviour
{
	public Button okButton;
	public Text textField;
	public float okButtonCorrection;
	public float boxScaleAmount;
	private Vector3 okTextPos;
	private Vector3 noOkTextPos;

	private void Start()
	{
		okTextPos = noOkTextPos = transform.localPosition;
		noOkTextPos.y -= okButtonCorrection;
	}

	private void OnEnable()
	{
		GM.OnCloseSession += CloseSession;
	}

	private void OnDisable()
	{
		GM.OnCloseSession -= CloseSession;
	}

	private void CloseSession(bool _isEarly)
	{
		gameObject.SetActive(false);
	}

	public void ShowMessage(string _msg, double _time, Action _actionAfter)
	{
		textField.text = _msg ?? "";

		gameObject.ScaleTo(new Vector3(boxScaleAmount, boxScaleAmount, boxScaleAmount), 0.5f, 0f);
		gameObject.ScaleTo(Vector3.zero, 0.3f, (float)_time+0.5f);

		Observable.Timer(System.TimeSpan.FromSeconds(_time+0.5)).Subscribe(_ =>
				   {
					   _actionAfter();
				   });
	}
}

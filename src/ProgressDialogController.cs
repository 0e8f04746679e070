/*
 * Shows a busy dialog with text and a card-flipping animation via Show. Stop clears and hides it,
 * and also runs on its own when the session closes or NM reports a loss of sync.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ProgressDialogController : MonoBehaviour
{
    public GameObject content;
    public Text dialogText;
    public GameObject cardFlipping;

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
        Stop();
    }

    private void CloseSession(bool _isEarly)
    {
        Stop();
    }

    public void Show(string _text)
    {
        dialogText.text = _text;
        content.SetActive(true);
        cardFlipping.SetActive(true);
    }

    public void Stop()
    {
        dialogText.text = "";
        cardFlipping.SetActive(false);
        content.SetActive(false);
    }
}

/*
 * Fills in the end-of-match rewards panel and credits the added gold and experience through NM as
 * soon as it is shown. It then sets the experience bar and, if the scene has a VideoAddManager,
 * wires the video button through it.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Purchasing;

public class RewardsDialogController : MonoBehaviour
{
    public GameObject okButton;
    public GameObject videoButton;
    public GameObject contents;
    public Image crownImage;
    public Text addedExpText;
    public Text addedCoinsText;
    public Text expText;

    public Transform sliderBar;
    public float maxScale;


    public void ShowDialog(int _addedExp, int _addedCoins, int curExp, int maxExp, Sprite _crownImage)
    {
        addedExpText.text = "+"+_addedExp;
        addedCoinsText.text = "+"+_addedCoins;
        expText.text = curExp+"/"+maxExp;

        crownImage.sprite = _crownImage;

        contents.SetActive(true);

        NM.AddGold(_addedCoins);
        NM.AddExp(_addedExp);

        if (FindObjectOfType<VideoAddManager>() != null)
        {
            // Of the two callbacks, the first hides the panel and leaves the match, and the second
            // deactivates the whole dialog object.
            FindObjectOfType<VideoAddManager>().AttachButton(videoButton.GetComponent<Button>(), null, _addedCoins, () => 
            {
                contents.SetActive(false);
                GM.LeaveMatch();
            }, () => 
            {
                gameObject.SetActive(false);
            });
        }

        // With curExp 30 and maxExp 120, the bar's X scale becomes 0.25. Float division makes
        // maxExp 0 give infinity, or NaN when curExp is also 0.
        float percentage = ((float)curExp)/((float)maxExp);
        SlideTo(percentage);
    }

    private void SlideTo(float _percentage)
    {
        sliderBar.localScale = new Vector3(_percentage, 1f, 1f);
    }

    public void WatchVideo()
    {

    }

    public void LeaveMatch()
    {
        contents.SetActive(false);
        GM.LeaveMatch();
    }
}

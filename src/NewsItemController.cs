using UnityEngine;

/// <summary>
/// Gives a news item a click sound handler to call on press.
/// </summary>
public class NewsItemController : MonoBehaviour
{
    public void PlayClick()
    {
        SoundManager.PlaySound(AudioDef.ButtonClick);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

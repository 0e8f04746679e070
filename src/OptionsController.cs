/*
 * Keeps the music and sound-effect icons in step with the BGM.musicOn and BGM.soundEffectsOn
 * flags. The toggle buttons only flip those flags, and subscriptions made while the panel is
 * enabled redraw the icons on each change. The icons are also set once on enable, so they match
 * before any change. The other handlers open the privacy policy page, quit, or call NM.Logout.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class OptionsController : MonoBehaviour
{
    public Sprite soundImageOn;
    public Sprite soundImageOff;
    public Sprite musicImageOn;
    public Sprite musicImageOff;
    public Image soundImage;
    public Image musicImage;

    /// <summary>
    /// Holds the subscriptions made in OnEnable so OnDisable can dispose them and stop redraws
    /// while the panel is hidden.
    /// </summary>
    List<IDisposable> subscriberList;

    void Awake()
    {
        subscriberList = new List<IDisposable>();
    }

    private void OnEnable()
    {
        UpdateSoundImage();
        UpdateMusicImage();

        subscriberList.Add(BGM.musicOn.Subscribe(_ => UpdateMusicImage()));
        subscriberList.Add(BGM.soundEffectsOn.Subscribe(_ => UpdateSoundImage()));
    }

    private void OnDisable()
    {
        foreach(IDisposable _disp in subscriberList)
        {
            _disp.Dispose();
        }
    }

    private void UpdateSoundImage()
    {
        if(BGM.soundEffectsOn.Value)
        {
            soundImage.sprite = soundImageOn;
        }
        else
        {
            soundImage.sprite = soundImageOff;
        }
    }

    private void UpdateMusicImage()
    {
        if (BGM.musicOn.Value)
        {
            musicImage.sprite = musicImageOn;
        }
        else
        {
            musicImage.sprite = musicImageOff;
        }
    }

    public void ViewPrivacyPolicy()
    {
        Application.OpenURL("http://www.cardgames.example/privacypolicy.html");
    }

    public void OnQuitButton()
    {
        Debug.LogError("Exiting......");
        Application.Quit();
    }

    #region Setting Buttons
    /// <summary>
    /// Flipping the value is enough; the subscription redraws the icon.
    /// </summary>
    public void ToggleMusic()
    {
        BGM.musicOn.Value = !BGM.musicOn.Value;
    }

    public void ToggleSound()
    {
        BGM.soundEffectsOn.Value = !BGM.soundEffectsOn.Value;
    }
    #endregion

    public void Logout()
    {
        Debug.LogError("LOGGING OUT!!!!!!!!!");
        NM.Logout();
    }

}

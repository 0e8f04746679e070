/*
 * Holds the game's art and sound catalogues in one object that is kept across scenes, and applies
 * them to the UI on request. Serializable plain classes describe themes, card backs and background
 * sets, and a background set picks the sprite whose width-to-height ratio is nearest to the canvas
 * ratio. AssetLoaderManager keeps the chosen theme in GameThemeInfo, which must receive a theme
 * through UpdateTheme before a card or table is set or its images are refreshed. The static
 * UpdateAspectRatio reads the size of the pre-game or game canvas, according to the isPreGame and
 * isGame flags, and hands it to the matching image holder. Sound events and the music setting are
 * played through an AudioSource found with FindObjectOfType.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AspectRatioImages
{
    public CustomBackgroundImages mainBG;
    public CustomBackgroundImages playBG;
    public CustomBackgroundImages shopBG;
    public CustomBackgroundImages splashBG;

    public Image MainBGImage;
    public Image playBGImage;
    public Image shopBGImage;
    public Image splashBGImage;

    /// <summary>
    /// Sizes one screen's background and picks its sprite, chosen by _screen; "pregame" refreshes
    /// all four, images left unassigned are skipped, and any other screen name changes nothing.
    /// </summary>
    public void UpdateImages(float w, float h, string _screen)
    {
        if (MainBGImage != null)
        {
            if (_screen == "main" || _screen == "pregame")
            {
                // GetComponentInParent checks the image's own object before its parents, so a UI
                // image resizes its own RectTransform to the full canvas size.
                MainBGImage.GetComponentInParent<RectTransform>().sizeDelta = new Vector2(w, h);
                MainBGImage.sprite = mainBG.GetBackground(w / h);
            }
        }
        if (playBGImage != null)
        {
            if (_screen == "play" || _screen == "pregame")
            {
                playBGImage.GetComponentInParent<RectTransform>().sizeDelta = new Vector2(w, h);
                playBGImage.sprite = playBG.GetBackground(w / h);
            }
        }
        if (shopBGImage != null)
        {
            if (_screen == "shop" || _screen == "pregame")
            {
                shopBGImage.GetComponentInParent<RectTransform>().sizeDelta = new Vector2(w, h);
                shopBGImage.sprite = shopBG.GetBackground(w / h);
            }
        }
        if (splashBGImage != null)
        {
            if (_screen == "splash" || _screen == "pregame")
            {
                splashBGImage.GetComponentInParent<RectTransform>().sizeDelta = new Vector2(w, h);
                splashBGImage.sprite = splashBG.GetBackground(w / h);
            }
        }
    }
}

[System.Serializable]
public class ThemeEntry
{
    public string name;
    public Sprite scoreBox;
    public Sprite playerNameBox;
    public CustomCardImage cardBack;
    public CustomBackgroundImages gameBackground;
}

[System.Serializable]
public class CustomGameImages
{
    public List<ThemeEntry> themes;
    public ThemeEntry curTheme;
    public Image scoreBoxImage;
    public AspectRatioFitter backgroundScaler;
    public List<Image> playerBoxImages;
    public Image backgroundImage;

    /// <summary>
    /// Applies curTheme to the table scene: the card back, the score box, a background chosen by
    /// ratio, and the same name box sprite on every player box. curTheme and its card back and
    /// background must be filled in.
    /// </summary>
    public void UpdateImages(float w, float h)
    {
        CardManager.instance.cardBack = curTheme.cardBack.cardBack;
        scoreBoxImage.sprite = curTheme.scoreBox;
        backgroundImage.sprite = curTheme.gameBackground.GetBackground(w / h);
        if (backgroundScaler != null)
        {
            backgroundScaler.aspectRatio = w / h;
        }
        foreach(Image _img in playerBoxImages)
        {
            _img.sprite = curTheme.playerNameBox;
        }
    }
}


[System.Serializable]
public class CustomBackgroundImageEntry
{
    public float width;
    public float height;
    public Sprite background;
}

[System.Serializable]
public class CustomBackgroundImages
{
    public string name;

    public List<CustomBackgroundImageEntry> aspectRatios;

    /// <summary>
    /// A linear scan for the entry whose width / height is nearest to _aspectRatio. For a 16:9
    /// canvas (about 1.78), entries of 4:3 (1.33), 16:9 (1.78) and 2:1 (2.0) differ by 0.44, 0 and
    /// 0.22, so the 16:9 sprite wins. The strict &lt; keeps the earlier entry on a tie. An empty
    /// list, or a ratio that is infinite or NaN because the height is zero, returns null, since
    /// such a difference is never below the 1000000 start.
    /// </summary>
    public Sprite GetBackground(float _aspectRatio)
    {
        Sprite tBackground = null;
        float tClosest = 1000000;

        foreach (CustomBackgroundImageEntry _entry in aspectRatios)
        {
            if(Math.Abs(_entry.width / _entry.height - _aspectRatio) < tClosest)
            {
                tBackground = _entry.background;
                tClosest = Math.Abs(_entry.width / _entry.height - _aspectRatio);
            }
        }
        return tBackground;
    }

    public override string ToString()
    {
        return "Custom Background: " + name;
    }
}

[System.Serializable]
public class CustomCardImage
{
    public string name;
    public Sprite cardBack;

    public override string ToString()
    {
        return "Card Image: " + name;
    }
}

[System.Serializable]
public class GameThemeInfo
{
    public Image scoreBoxImage;
    public List<Image> playerBoxImages;
    public Image backgroundImage;
    public AspectRatioFitter backgroundScaler;

    /// <summary>
    /// Holds a reference to the ThemeEntry passed in, not a copy, so SetCard and SetTable also
    /// change that entry inside the themes list. Switching to another theme and back keeps the card
    /// and table last set on it.
    /// </summary>
    private ThemeEntry _images;
    public bool _isInitialized;

    public GameThemeInfo()
    {
        _isInitialized = false;
        playerBoxImages = new List<Image>();
    }

    /// <summary>
    /// Pushes the held theme to the game scene and sends the card back through
    /// CardManager.UpdateCardBacks. UpdateTheme must have run first, because _images starts as
    /// null.
    /// </summary>
    public void UpdateImages(float w, float h)
    {
        CardManager.instance.UpdateCardBacks(_images.cardBack.cardBack);
        scoreBoxImage.sprite = _images.scoreBox;
        backgroundImage.sprite = _images.gameBackground.GetBackground(w / h);
        if (backgroundScaler != null)
        {
            backgroundScaler.aspectRatio = w / h;
        }
        foreach (Image _img in playerBoxImages)
        {
            _img.sprite = _images.playerNameBox;
        }
    }

    public void UpdateTheme(ThemeEntry _theme)
    {
        _images = _theme;
    }

    /// <summary>
    /// The new back is drawn only on the next UpdateImages call.
    /// </summary>
    public void SetCard(CustomCardImage _back)
    {
        _images.cardBack = _back;
    }
    public void SetTable(CustomBackgroundImages _back)
    {
        _images.gameBackground = _back;
    }
}

public class AssetLoaderManager : MonoBehaviour {
    public static AssetLoaderManager instance;

    public DialogController coinRewardDialog;

    public List<AudioItem> sounds;
    public List<CustomBackgroundImages> tables;
    public List<CustomCardImage> cards;

    public List<ThemeEntry> themes;
    public GameThemeInfo curTheme;
    public AspectRatioImages curAspectRatioImages;

    public static bool isPreGame = false;
    public static bool isGame = false;
    public RectTransform preGameCanvas;
    public RectTransform gameCanvas;
    IDisposable musicSubscription;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // The default theme must be in place before any SetCustom call or UpdateImages,
            // because they all work on the entry held by curTheme.
            curTheme.UpdateTheme(themes.Find(_entry => _entry.name == "theme_00"));
            // Only the first instance is kept across scene loads. A later copy is destroyed at once,
            // before the other components of its object and the network object under it wake.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // The scene loaded again hands its own canvas and backgrounds to the kept instance.
            instance.preGameCanvas = preGameCanvas;
            instance.curAspectRatioImages = curAspectRatioImages;
            DestroyImmediate(gameObject);
        }
    }

    void OnEnable()
    {
        SoundManager.OnPlaySound += OnPlaySound;
        // Disposed at OnDisable, so one handler follows the setting while enabled.
        musicSubscription = BGM.musicOn.Subscribe(_ =>
        {
            // A UniRx ReactiveProperty sends its current value on subscribe, so this runs once at
            // enable and again on each change. Music is started or stopped only while a
            // PreGameSceneController is present.
            AudioSource musicSource = FindObjectOfType<AudioSource>();

            if(FindObjectOfType<PreGameSceneController>() != null && musicSource != null)
            {
                if(BGM.musicOn.Value)
                {
                    musicSource.volume = 1.0f;
                    musicSource.Play();
                }
                else
                {
                    if(musicSource.isPlaying)
                        musicSource.Stop();
                }
            }
        });
    }

    void OnDisable()
    {
        SoundManager.OnPlaySound -= OnPlaySound;
        musicSubscription.Dispose();
    }

    public void OnPlaySound(AudioDef _name)
    {
        // An unknown name, or a scene with no AudioSource, plays nothing. PlayOneShot lets effects
        // overlap on one source, and the volume is set back to 1 each time.
        if(sounds.Exists(s => s.name == _name) && FindObjectOfType<AudioSource>() != null)
        {
            FindObjectOfType<AudioSource>().volume = 1.0f;
            FindObjectOfType<AudioSource>().PlayOneShot(sounds.Find(s => s.name == _name).audio);
        }
    }

    /// <summary>
    /// Uses the pre-game canvas size without checking isPreGame, so preGameCanvas must be assigned.
    /// </summary>
    public void UpdateSplashScreen()
    {
        float w = preGameCanvas.rect.width;
        float h = preGameCanvas.rect.height;

        curAspectRatioImages.UpdateImages(w, h, "splash");
    }

    /// <summary>
    /// An unknown id is ignored. The change is drawn only when UpdateAspectRatio next runs with
    /// isGame set.
    /// </summary>
    public void SetCustomCard(string _id)
    {
        if (cards.Exists(c => c.name == _id))
        {
            curTheme.SetCard(cards.Find(c => c.name == _id));
        }
    }

    public void SetCustomTable(string _id)
    {
        if (tables.Exists(c => c.name == _id))
        {
            curTheme.SetTable(tables.Find(c => c.name == _id));
        }
    }

    /// <summary>
    /// Replaces the whole entry. A card or table set earlier stays on the previous entry and does
    /// not carry over to the new one.
    /// </summary>
    public void SetCustomTheme(string _id)
    {
        if (themes.Exists(c => c.name == _id))
        {
            curTheme.UpdateTheme(themes.Find(c => c.name == _id));
        }
    }

    /// <summary>
    /// Does nothing until an instance exists. Both branches run when both flags are set; the
    /// pre-game images use the screen name, and the game images ignore it.
    /// </summary>
    public static void UpdateAspectRatio(string _scene)
    {
        if (instance != null)
        {
            float w, h;

            if (instance.preGameCanvas != null && isPreGame)
            {
                w = instance.preGameCanvas.rect.width;
                h = instance.preGameCanvas.rect.height;
                instance.curAspectRatioImages.UpdateImages(w, h, _scene);
            }
            if (instance.gameCanvas != null && isGame)
            {
                w = instance.gameCanvas.rect.width;
                h = instance.gameCanvas.rect.height;
                instance.curTheme.UpdateImages(w, h);
            }
        }
    }
}

/*
 * Plays a looping sprite animation. Each enable restarts the coroutine at frame 0, then every 0.05
 * seconds it shows the next frame, wrapping around, and resizes the image to that sprite.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ShineController : MonoBehaviour
{
    int shine;
    public Sprite[] shineFrames;
    int currFrame;
    public Image shineImg;

    IEnumerator StartShine()
    {
        float rate = 0.05f;

        while(true)
        {
            yield return new WaitForSeconds(rate);

            shineImg.sprite = shineFrames[(currFrame++) % shineFrames.Length];
            shineImg.SetNativeSize();
        }
    }

    void OnEnable()
    {
        shine = 0;
        currFrame = 0;

        StartCoroutine(StartShine());
    }
}

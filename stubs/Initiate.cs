// Stand-in for the Initiate scene-fade helper: a plain replacement so the game's scripts run without Unity. Fade
// fades out over 1/speed seconds of engine time, loads the scene, fades back in; a call while a fade runs is ignored.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Initiate
{
    internal static bool fading;

    public static void Fade(string scene, Color color, float speed)
    {
        if (fading)
        {
            Debug.Log("Already fading");
            return;
        }
        fading = true;
        var go = new GameObject("Fader");
        Object.DontDestroyOnLoad(go);
        var fader = go.AddComponent<Fader>();
        fader.scene = scene;
        fader.speed = speed;
    }

    sealed class Fader : MonoBehaviour
    {
        internal string scene;
        internal float speed;
        float alpha;
        bool loaded;

        void Update()
        {
            alpha += (loaded ? -1f : 1f) * Time.deltaTime * speed;
            if (!loaded && alpha >= 1f)
            {
                loaded = true;
                SceneManager.LoadScene(scene);
            }
            else if (loaded && alpha <= 0f)
            {
                fading = false;
                Destroy(gameObject);
            }
        }
    }
}

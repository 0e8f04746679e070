// Stand-in for the iTween tweening library and the GameObject.ScaleTo extension the scripts call: a plain
// replacement so the game's scripts run without Unity. Each tween is an iTween component on the object while it
// runs; it moves with the engine clock (in Update) on iTween's default ease-out curve and removes itself when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    string kind;
    Hashtable args;
    float time = 1f, delay, elapsed;
    bool isLocal, running, finished;
    Vector3 from, to;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    // Keys: "rotation" (Euler angles) or "scale", "time" (1 s by default), "delay", "islocal".
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, "rotation", args);
    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, "scale", args);

    public static void Stop(GameObject target)
    {
        foreach (var t in target.GetComponents<iTween>()) t.End(false);
    }

    static void Launch(GameObject target, string kind, Hashtable args)
    {
        var t = target.AddComponent<iTween>();
        t.kind = kind;
        t.args = args;
        if (args.Contains("time")) t.time = Convert.ToSingle(args["time"]);
        if (args.Contains("delay")) t.delay = Convert.ToSingle(args["delay"]);
        if (args.Contains("islocal")) t.isLocal = (bool)args["islocal"];
    }

    void Update()
    {
        if (finished) return;
        elapsed += Time.deltaTime;
        if (!running)
        {
            if (elapsed < delay) return;
            elapsed -= delay;
            Begin();
        }
        float p = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
        if (p >= 1f) End(true);
        else Apply(1f - Mathf.Pow(2f, -10f * p));
    }

    // A tween that starts stops the running tween of the same kind on the object; rotations take the short way.
    void Begin()
    {
        running = true;
        foreach (var other in GetComponents<iTween>())
            if (other != this && other.running && other.kind == kind) other.End(false);
        to = (Vector3)args[kind];
        if (kind == "scale") from = transform.localScale;
        else
        {
            from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
            to = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
        }
    }

    void Apply(float e)
    {
        Vector3 v = e >= 1f ? to : from + (to - from) * e;
        if (kind == "scale") transform.localScale = v;
        else if (isLocal) transform.localEulerAngles = v;
        else transform.eulerAngles = v;
    }

    void End(bool complete)
    {
        if (finished) return;
        finished = true;
        if (complete) Apply(1f);
        Destroy(this);
    }
}

public static class iTweenExtensions
{
    public static void ScaleTo(this GameObject go, Vector3 scale, float time, float delay) =>
        iTween.ScaleTo(go, iTween.Hash("scale", scale, "time", time, "delay", delay));
}

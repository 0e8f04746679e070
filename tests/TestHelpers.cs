using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// What the test files share (each has `using static TestHelpers;`).
public static class TestHelpers
{
    public static void NoError() => Assert.True(EngineHost.LastException == null, EngineHost.LastException?.ToString());

    // a tap on a button on screen (as the example's player taps), then the frames in which the service answers
    public static void Tap(Button b)
    {
        Assert.True(b.gameObject.activeInHierarchy && b.interactable, b.name + " can't be tapped");
        Player.Tap(b.gameObject);
        EngineHost.RunFor(0.06f);
    }

    // GameSparks data from keys and values (numbers, strings, booleans, GSData, lists; a null value reads as none)
    public static GSData D(params object[] kv)
    {
        var d = new Dictionary<string, object>();
        for (int i = 0; i < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
        return new GSRequestData(d);
    }

    public static GSData Error() => D("error", D("DETAILS", "refused"));
}

using System;
using TMPro;
using UnityEngine;

// The host: builds a table in code as a scene would hold it, runs the frame loop and turns typed
// commands into a player's clicks and key presses.
public static class Program
{
    public static int Main(string[] args)
    {
        switch (args.Length > 0 ? args[0] : "")
        {
            case "blackjack": BlackjackExample.Run(); return 0;
            case "slots": SlotsExample.Run(); return 0;
            default:
                Console.WriteLine("usage: dotnet run --project example -- blackjack|slots");
                return 1;
        }
    }
}

/// <summary>What both tables are built from: a child object with one component, and a text.</summary>
static class SceneParts
{
    public static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        var component = go.AddComponent<T>();
        if (go.transform is RectTransform rect) rect.anchoredPosition = new Vector2(x, y);
        return component;
    }

    public static TMP_Text Text(string name, Transform parent, string text = "", float x = 0, float y = 0)
    {
        var t = Add<TextMeshProUGUI>(name, parent, x, y);
        t.text = text;
        return t;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Scenes
{
    static void BuildDrive()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var gm = new GameObject("GameManager");
        var scripts = new Component[] { gm.AddComponent<GameManager>(), gm.AddComponent<LevelChanger>() };
        WireFader((LevelChanger)scripts[1]);
        Filler.Fill(scripts);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Scenes
{
    static void BuildVehicles()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var scripts = new Component[] { Make<LevelChanger>(), Make<IAPManager>() };
        WireFader((LevelChanger)scripts[0]);
        Filler.Fill(scripts);
    }
}

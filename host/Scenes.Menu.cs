using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Scenes
{
    static void BuildMenu()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var scripts = new Component[] { Make<LevelChanger>(), Make<LoginManager>(), Make<LicenseManager>(), Make<TrialManager>() };
        WireFader((LevelChanger)scripts[0]);
        Filler.Fill(scripts);
    }
}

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
        var levelChanger = (LevelChanger)scripts[0];
        WireFader(levelChanger);
        Filler.Fill(scripts);
        ApplyInspector(scripts);

        // The menu buttons call their handlers; the panels the code opens start hidden, holding their texts.
        levelChanger.menuStartButton.onClick.AddListener(levelChanger.HandleMenuStartButton);
        levelChanger.menuQuitButton.onClick.AddListener(levelChanger.HandleMenuQuitButton);
        levelChanger.menuAboutUsButton.onClick.AddListener(levelChanger.HandleMenuAboutButton);
        Panel(levelChanger, "upgradePanel");
        Panel(levelChanger, "loadscreen", "loadingTipText");
        Panel(scripts[1], "loginPanel", "usernameLoginInput", "passwordLoginInput", "loginButton", "loginMessageText");
        Panel(scripts[1], "registerPanel", "usernameRegisterInput", "passwordRegisterInput", "registerButton", "backToLoginButton", "registerMessageText");
        Panel(scripts[2], "accessDeniedPanel");
    }
}

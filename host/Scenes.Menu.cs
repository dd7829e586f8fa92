using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Scenes
{
    /// <summary>
    /// The Menu scene's Inspector values of another build ("LevelChanger.isCafe" → true, "LoginManager.requireLogin"
    /// → true), set before the scene loads; left empty, the scene is the shipped build with the code's own values.
    /// </summary>
    public static readonly Dictionary<string, object> MenuBuild = new();

    static void BuildMenu()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var scripts = new Component[] { Make<LevelChanger>(), Make<LoginManager>(), Make<LicenseManager>(), Make<TrialManager>() };
        var levelChanger = (LevelChanger)scripts[0];
        WireFader(levelChanger);
        Filler.Fill(scripts);
        foreach (var (path, value) in MenuBuild)
            SetField(scripts.First(s => s.GetType().Name == path.Split('.')[0]), path.Split('.')[1], value);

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

    /// <summary>Hides the panel held in the script's field and puts the objects of the other fields under it.</summary>
    static void Panel(Component script, string panel, params string[] children)
    {
        var panelObject = (GameObject)Field(script, panel);
        panelObject.SetActive(false);
        foreach (var child in children) ((Component)Field(script, child)).transform.SetParent(panelObject.transform);
    }

    static object Field(object target, string field) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(target);
}

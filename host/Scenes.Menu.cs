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
        Button(null, "Beginner Lesson", levelChanger.Beginner);
        Button(null, "Quick Drive", levelChanger.FadeToNextLevelDrive);
        Button(levelChanger.aboutUsPanel.transform, "Site Link", levelChanger.k53SIMSite);
        levelChanger.demoBuyLinkObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(levelChanger.OpenDemoBuyLink);
        levelChanger.drivingSchoolBuyLinkObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(levelChanger.OpenDrivingSchoolBuyLink);
        levelChanger.freeTrialButtonObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(levelChanger.ActivateFreeTrial);
        // The code entry sits in the upgrade panel, which a successful activation closes (closeThis).
        Panel(levelChanger, "upgradePanel", "adminInputField");
        Button(((GameObject)Field(levelChanger, "upgradePanel")).transform, "Submit Code", levelChanger.SubmitSubscriptionCode);
        Panel(levelChanger, "loadscreen", "loadingTipText");
        Panel(scripts[1], "loginPanel", "usernameLoginInput", "passwordLoginInput", "loginButton", "loginMessageText");
        Panel(scripts[1], "registerPanel", "usernameRegisterInput", "passwordRegisterInput", "registerButton", "backToLoginButton", "registerMessageText");
        Panel(scripts[2], "accessDeniedPanel");
    }
}

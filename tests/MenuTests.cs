using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Menu scene tests.</summary>
public abstract class MenuTest : HostTest
{
    protected static LevelChanger Menu => UnityEngine.Object.FindObjectOfType<LevelChanger>();
    protected static string Scene => SceneManager.GetActiveScene().name;
}

public class MenuTests : MenuTest
{
    [Fact]
    public void StartHotkeyLoadsVehiclesShowingATipButNotWhileAboutIsOpen()
    {
        Start("Menu");
        Assert.True(Logged("LicenseManager: No restriction flags found."));
        Run("key f12 down", "key f12 up", "key enter down", "key enter up", "wait 1.2");
        Assert.True(Menu.aboutUsPanel.activeSelf);
        Assert.Equal("Menu", Scene);
        Run("key escape down", "key escape up", "key enter down", "key enter up");
        Assert.False(Menu.aboutUsPanel.activeSelf);
        Assert.True(Shown("loadingTipText: "));
        Run("wait 1");
        Assert.Equal("Vehicles", Scene);
    }

    [Fact]
    public void QuitHotkeyEndsTheProgram()
    {
        Start("Menu");
        Assert.False(Host.Execute("key escape down"));
        Assert.True(Application.QuitRequested);
        Run("key escape up");
    }

    [Fact]
    public void AnUnactivatedSchoolBuildAsksForActivationAndRefusesStart()
    {
        Build(("LevelChanger.isDrivingSchool", true));
        Start("Menu");
        Assert.True(Shown("Activation Required"));
        Run("key enter down", "key enter up", "wait 1.2");
        Assert.True(Shown("Activation Required or Code Expired."));
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void DemoTrialIsActiveAndOnceExpiredDisablesStartInAStoreBuild()
    {
        Build(("LevelChanger.isDemo", true));
        Start("Menu");
        Assert.True(Shown("Trial Active"));
        Engine.Reset();
        PlayerPrefs.SetString("DemoStartTime", DateTime.Now.AddHours(-2).ToString());
        Build(("LevelChanger.isIAPEnabled", true));
        Start("Menu");
        Assert.True(Shown("Trial Expired"));
        Assert.False(Menu.menuStartButton.interactable);
    }

    [Fact]
    public void TheShownBuyLinkOpensItsPage()
    {
        Build(("LevelChanger.isDemo", true));
        Start("Menu");
        Run("click LevelChanger.demoBuyLinkObject", "call LevelChanger OpenDemoBuyLink"); // hidden while the trial is active
        Assert.False(Logged("Application.OpenURL"));
        Engine.Reset();
        PlayerPrefs.SetString("DemoStartTime", DateTime.Now.AddHours(-2).ToString());
        Start("Menu");
        Run("click LevelChanger.demoBuyLinkObject");
        Assert.True(Logged("Application.OpenURL: " + Menu.demoBuyURL));
        Engine.Reset();
        Scenes.Inspector.Clear();
        PlayerPrefs.DeleteAll(); // another device: the first run saves its edition
        Build(("LevelChanger.isDrivingSchool", true));
        Start("Menu");
        Run("click LevelChanger.drivingSchoolBuyLinkObject");
        Assert.True(Logged("Application.OpenURL: " + Menu.drivingSchoolBuyURL));
    }

    [Fact]
    public void CodesAndTheFreeTrialAreRefusedByTheServer()
    {
        Build(("LevelChanger.isDrivingSchool", true)); // an unactivated school build opens the upgrade panel with the code entry
        Start("Menu");
        Run("call LevelChanger SubmitSubscriptionCode");
        Assert.True(Shown("noiceText: Please enter a code."));
        Run("set LevelChanger.adminInputField SCH-2024-0001", "call LevelChanger SubmitSubscriptionCode");
        Assert.True(Shown("noiceText: Invalid or Used Code."));
        Run("wait 3.1");
        Assert.False(Shown("noiceText"));
        Run("call LevelChanger ActivateFreeTrial");
        Assert.True(Shown("noiceText: Invalid or Used Code."));
        Assert.False(Menu.isSubscribed);
        foreach (var key in new[] { "subd", "life", "DSExpirationDate", "DemoExpiry" }) Assert.False(PlayerPrefs.HasKey(key));
    }

    [Fact]
    public void RestrictedBuildIsDeniedByTheLicenceServerFrozenAndQuitsFiveRealSecondsLater()
    {
        Build(("LevelChanger.isCafe", true), ("LicenseManager.checkUrl", "http://127.0.0.1:9/"));
        Start("Menu");
        Run("frames 1");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(UnityEngine.Object.FindObjectOfType<LicenseManager>().accessDeniedPanel.activeSelf);
        Run("key enter down", "key enter up", "wait 4.9");
        Assert.False(Application.QuitRequested);
        Assert.Equal("Menu", Scene);
        Run("wait 0.2");
        Assert.True(Application.QuitRequested);
        Engine.Reset();
        Build(("LicenseManager.useHardDeadline", false));
        Start("Menu");
        Run("frames 1", "key enter down", "key enter up", "wait 2");
        Assert.Equal(("Menu", 0f), (Scene, Time.timeScale));
    }
}

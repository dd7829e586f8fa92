using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 9: premium locks, the free trial, the store and the licence check in "Drive".</summary>
public class SubscriptionTests : HostTest
{
    const string SubscriptionId = "com.mycompany.mygame.my_vip_pass_subscription";
    static readonly string[] premiumControls = { "trafficToggle", "pedToggle", "Difficulty", "autoTranny", "controller" };

    static T Get<T>(string field) => Scenes.Field<T>(Object.FindObjectOfType<GameManager>(), field);

    static void AssertLocked()
    {
        Assert.All(premiumControls, c => Assert.False(Get<Selectable>(c).interactable, c));
        Assert.False(Get<Toggle>("mirrorsToggler").isOn);
        Assert.True(Get<GameObject>("highWayBlock1").activeSelf);
        Assert.False(Get<bool>("subscribed"));
    }

    static void AssertOpen()
    {
        Assert.All(premiumControls, c => Assert.True(Get<Selectable>(c).interactable, c));
        Assert.False(Get<GameObject>("highWayBlock1").activeSelf);
        Assert.True(Get<bool>("subscribed"));
    }

    [Fact]
    public void PremiumFeaturesLockWithoutSubscriptionAndLockedSignsSayWhy()
    {
        Start("Drive", ("mode", 1));
        Run("wait 1");
        AssertLocked();
        Run("enter lockedSign(Clone)", "wait 4");
        Assert.Equal("You may kindly upgrade to unlock that sign", Get<string>("lastNoticeMessage"));
    }

    [Fact]
    public void FirstRunTrialIsRefusedByTheServerAndFeaturesStayLocked()
    {
        Start("Drive", ("mode", 1));
        Run("wait 1");
        Assert.True(Shown("This device has already used a trial."));
        AssertLocked();
        Run("key escape down", "key escape up", "call LevelChanger Restart", "wait 3");
        Assert.True(Shown("Trial ended - Kindly Upgrade"));
        AssertLocked();
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UnpaidPurchaseUnlocksNothingAndPaidOneUnlocksAfterTheRestart()
    {
        Start("Drive", ("mode", 1));
        Run("wait 1", "call IAPManager BuyProduct " + SubscriptionId);
        Assert.True(Shown("the subscription attempt was unsuccessful"));
        Assert.False(PlayerPrefs.HasKey("subd") || PlayerPrefs.HasKey("life"));
        AssertLocked();
        StoreController.PayForTests = true;
        Run("call IAPManager BuyProduct life", "wait 6");
        Assert.Equal(1, PlayerPrefs.GetInt("subd"));
        AssertOpen();
    }

    [Fact]
    public void PaidPurchaseOfTheConfiguredProductSavesTheLifetimeFlag()
    {
        Start("Drive", ("mode", 1));
        StoreController.PayForTests = true;
        Run("wait 1", "call IAPManager BuyProduct " + SubscriptionId, "wait 6");
        Assert.Equal(1, PlayerPrefs.GetInt("life"));
        Assert.False(Get<bool>("monthlySub"));
        AssertOpen();
    }

    [Fact]
    public void LicenceServerRefusesTheSynoroBuild()
    {
        Build(("GameManager.isSynoro", true));
        Start("Drive", ("mode", 1));
        Run("wait 1");
        Assert.True(Logged("KILL SWITCH TRIGGERED: Account Suspended by Server."));
        Assert.Equal(0f, Time.timeScale);
        Run("wait 6");
        Assert.True(Application.QuitRequested);
    }
}

using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 9: premium locks, the temporary subscription, the free trial, the store and the licence check in "Drive".</summary>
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

    [Theory]
    [InlineData("subd")]
    [InlineData("life")]
    public void SavedSubscriptionOpensPremiumFeaturesOnFirstStart(string key)
    {
        Start("Drive", ("mode", 1), (key, 1));
        Run("wait 1");
        AssertOpen();
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TrialTimeCountsDownIsSavedOnDisableAndAtZeroLocksAndRestarts()
    {
        PlayerPrefs.SetFloat("tempsubtime", 5f);
        Start("Drive", ("mode", 1), ("K53TrialActivated", 1), ("HasAttemptedAutoTrial", 1), ("tempsub", 0));
        Run("wait 1");
        Assert.True(Shown("Trial is active."));
        Assert.True(Get<bool>("tempsub"));
        AssertOpen();
        Run("call LevelChanger Restart", "wait 2");
        Assert.InRange(PlayerPrefs.GetFloat("tempsubtime"), 1f, 4f);
        Run("wait 3");
        Assert.True(Get<GameObject>("canceSubPanel").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("tempsub"));
        Run("wait 8");
        Assert.True(Shown("Trial ended - Kindly Upgrade"));
        AssertLocked();
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FirstRunTrialIsRefusedByTheServerAndFeaturesStayLocked()
    {
        Start("Drive", ("mode", 1));
        Run("wait 1");
        Assert.True(Shown("This device has already used a trial."));
        AssertLocked();
        Run("call LevelChanger Restart", "wait 3");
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
        Start("Drive", ("mode", 1));
        Run("wait 1");
        Assert.True(Logged("LicenseManager: No restriction flags found."));
        Run("set GameManager.isSynoro true", "spawn LicenseManager", "wait 1");
        Assert.True(Logged("KILL SWITCH TRIGGERED: Account Suspended by Server."));
        Assert.Equal(0f, Time.timeScale);
        Run("wait 6");
        Assert.True(Application.QuitRequested);
    }
}

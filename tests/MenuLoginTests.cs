using UnityEngine;
using Xunit;

public class MenuLoginTests : MenuTest
{
    static void Login(string name, string password) =>
        Run($"set LoginManager.usernameLoginInput {name}", $"set LoginManager.passwordLoginInput {password}", "call LoginManager HandleLogin");

    static void Restart()
    {
        Engine.Reset();
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Start("Menu");
    }

    [Fact]
    public void AdminAddsAUserWhoLogsInAndTheAccountSurvivesARestart()
    {
        Build(("LoginManager.requireLogin", true));
        Start("Menu");
        Assert.True(Shown("loginMessageText: Please log in."));
        Assert.False(Menu.enabled);
        Run("key enter down", "key enter up", "wait 1.2");
        Assert.Equal("Menu", Scene);
        Run("call LoginManager HandleLogin");
        Assert.True(Shown("Please enter credentials."));
        Login("admin", "wrong");
        Assert.True(Shown("Invalid username or password."));
        Login("admin", "admin123");
        Assert.True(Menu.enabled);
        Assert.False(Shown("loginMessageText"));
        Run("call LoginManager ShowRegisterPanel", "set LoginManager.usernameRegisterInput Thabo",
            "set LoginManager.passwordRegisterInput s3cret", "call LoginManager HandleRegister");
        Assert.True(Shown("User 'Thabo' added!"));
        Run("set LoginManager.usernameRegisterInput THABO", "set LoginManager.passwordRegisterInput other", "call LoginManager HandleRegister");
        Assert.True(Shown("User already exists."));
        Run("call LoginManager HandleLogout");
        Assert.True(Shown("loginMessageText: Please log in."));
        Assert.False(Menu.enabled);
        Restart();
        Login("thabo", "s3cret");
        Assert.True(Menu.enabled);
        Restart();
        Assert.True(Menu.enabled);
        Assert.False(Shown("loginMessageText"));
    }

    [Fact]
    public void PlainTextPasswordIsAcceptedAndSavedHashed()
    {
        PlayerPrefs.SetString("k53_user_database", "{\"users\":[{\"username\":\"Lerato\",\"password\":\"pass1\",\"salt\":\"\"}]}");
        Build(("LoginManager.requireLogin", true));
        Start("Menu");
        Login("Lerato", "pass1");
        Assert.True(Menu.enabled);
        var stored = JsonUtility.FromJson<UserList>(PlayerPrefs.GetString("k53_user_database")).users[0];
        Assert.NotEqual("pass1", stored.password);
        Assert.NotEmpty(stored.salt);
        Run("call LoginManager HandleLogout");
        Login("Lerato", "pass1");
        Assert.True(Menu.enabled);
    }

    [Fact]
    public void WithoutRequireLoginTheManagerDisablesItselfAndLocksNothing()
    {
        Start("Menu");
        Assert.False(Object.FindObjectOfType<LoginManager>(true).enabled);
        Assert.True(Menu.enabled);
        Assert.False(Shown("loginMessageText"));
    }
}

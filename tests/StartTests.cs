using UnityEngine;
using Xunit;

public class StartTests : HostTest
{
    [Fact]
    public void MenuStartsAndShowsItsTexts()
    {
        Start("Menu");
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<LevelChanger>());
        Assert.Empty(Engine.Errors);
        Assert.NotEmpty(Host.Show());
    }
}

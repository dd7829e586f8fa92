using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The yard exercises (Drive, mode 2), driven with a manual gearbox and automatic clutch.</summary>
public class YardTests : HostTest
{
    static void Yard(int test, int timer = 1) => Start("Drive", ("mode", 2), ("test", test), ("useyardtime", timer), ("auto", 0));

    static string[] Keys(params string[] keys) => keys.SelectMany(k => new[] { $"key {k} down", $"key {k} up" }).ToArray();

    /// <summary>Taps the keys (gear, parking brake), gives throttle for a while, coasts, then brakes to a stop.</summary>
    static string[] Move(string keys, float throttle, float coast, params string[] whileBraking) =>
        Keys(keys.Split(' ')).Concat(new[] { "key w down", $"wait {throttle}", "key w up", $"wait {coast}", "key s down" })
            .Concat(whileBraking).Concat(new[] { "wait 1.5", "key s up" }).ToArray();

    /// <summary>Parking brake on, neutral.</summary>
    static string[] Park => Keys("space", "n").Append("wait 0.5").ToArray();

    static bool Panel(string field) => Scenes.Field<GameObject>(Object.FindObjectOfType<GameManager>(), field).activeSelf;

    static string Timer() => Host.Show().FirstOrDefault(l => l.StartsWith("timerText: "));

    [Fact]
    public void ParallelParkingReversedIntoTheBayPasses()
    {
        Yard(1);
        Run("wait 1.5", "key r down", "key r up", "wait 0.3", "key d down", "key w down", "wait 0.5", "key w up", "wait 1.2", "key d up",
            "key a down", "wait 1.5", "key a up", "key s down", "wait 1", "enter SideParkBay", "key s up");
        Run(Park);
        Run("wait 4");
        Assert.True(Shown("parallelParkMovementsText: 1/3 Movements"));
        Assert.True(Panel("arrivedYardPanel"));
        Assert.False(Panel("gameOverPanel"));
        var timer = Timer(); // the yard timer stops at the result
        Run("wait 2");
        Assert.Equal(timer, Timer());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ParallelParkingFailsOnAPoleOrAFourthMovement()
    {
        Yard(1);
        Run(Move("r", 0.3f, 0));
        Run("hit SideParkPole", "wait 1.5");
        Assert.True(Shown("subTextPanel: You hit a pole") && Panel("gameOverPanel"));

        Engine.Reset();
        Yard(1);
        foreach (var gear in new[] { "r", "f1", "r", "f1" }) Run(Move(gear, 0.3f, 0));
        Assert.True(Shown("4/3 Movements") && Panel("gameOverPanel"));
        Assert.True(Shown("subTextPanel: You exceeded the maximum of 3 forward/backward movements!"));
    }

    [Fact]
    public void AlleyDockingForwardThenReversedMissionDocks()
    {
        Yard(0);
        Run("wait 1.5");
        Run(Move("r", 0.5f, 2.5f, "enter centerTrigger"));
        Run(Park);
        Run(Move("f1 space", 0.8f, 2.5f, "exit centerTrigger", "enter rightTrigger"));
        Run(Park);
        Assert.True(Shown("Task 1 completed! Please do get ready for Task 2."));
        Run("wait 2");
        Assert.True(Logged("Starting new mission 2: Reversed mode."));
        Run(Move("r space", 0.8f, 2.5f, "exit rightTrigger", "enter centerTrigger"));
        Run(Park);
        Assert.True(Shown("There! Now drive out to the block by the left end of the alley."));
        Run(Move("r space", 0.5f, 2.5f, "exit centerTrigger", "enter leftTrigger"));
        Run(Park);
        Run("wait 3");
        Assert.True(Panel("arrivedYardPanel"));
        Assert.False(Panel("gameOverPanel"));
    }

    [Fact]
    public void AlleyDockingRetestDocksAtTheCentreAgain()
    {
        Yard(0);
        Run("wait 1.5");
        Run(Move("r", 0.5f, 2.5f, "enter centerTrigger"));
        Run(Park);
        Run("wait 200", "call GameManager resetAfterGameOver", "wait 3", "exit centerTrigger", "key space down", "key space up", "key r down", "key r up", "wait 0.5");
        Run(Move("r", 0.5f, 2.5f, "enter centerTrigger"));
        Run(Park);
        Assert.True(Shown("There! Now drive out to the block by the right end of the alley."));
    }

    [Fact]
    public void AlleyDockingFailsOnDrivingForwardBeforeTheCentre()
    {
        Yard(0);
        Run("wait 1.5");
        Run(Move("f1", 0.3f, 0));
        Assert.True(Shown("subTextPanel: Forward driving not permitted until parked at the first demacated area") && Panel("gameOverPanel"));
    }

    [Fact]
    public void ThreePointTurnRetriedAfterTooManyMovementsPasses()
    {
        Yard(2);
        Run("wait 1.5");
        foreach (var gear in new[] { "f1", "r", "f1", "r" }) Run(Move(gear, 0.6f, 0));
        Assert.True(Shown("subTextPanel: 3-Point Turn must be completed in no more than 3 movements!") && Panel("gameOverPanel"));

        Run("call GameManager resetAfterGameOver", "wait 3");
        Assert.False(Panel("gameOverPanel"));
        Run(Keys("e", "f1"));
        Run("key d down", "key w down", "key space down", "key space up", "wait 0.7", "key w up", "wait 1.6", "enter TurnPoint1", "key d up");
        Run(Move("r", 0.4f, 1, "exit TurnPoint1", "enter TurnPoint2").Prepend("key a down").Append("key a up").ToArray());
        Run(Move("f1", 0.4f, 1, "exit TurnPoint2", "enter TurnPoint3").Prepend("key d down").Append("key d up").ToArray());
        Run("wait 2");
        Assert.True(Shown("parallelParkMovementsText: 3/3 Movements"));
        Assert.True(Shown("subTextPanel: 3 point turn completed successfully!") && Panel("arrivedYardPanel"));
    }

    [Fact]
    public void HiddenTurnPointTakesNoContact()
    {
        Yard(2);
        Run("wait 1.5", "enter TurnPoint2", "wait 0.5");
        Assert.False(Panel("gameOverPanel"));
    }

    /// <summary>Up the incline onto the stop line, parking brake on until the countdown ends.</summary>
    static readonly string[] StopAtTheLine = new[] { "wait 1.5" }.Concat(Keys("f1"))
        .Concat(new[] { "key w down", "wait 2.5", "enter stopIncline", "key w up", "key s down", "wait 1.5" }).Concat(Keys("space"))
        .Concat(new[] { "key s up", "wait 1" }).ToArray();

    [Fact]
    public void StartUpProcedureLeavesTheParkingBrakeOnOrOff()
    {
        var brakes = new System.Collections.Generic.HashSet<bool>();
        for (int i = 0; i < 16; i++)
        {
            Engine.Reset();
            Random.InitState(i); // the same sixteen draws on every run
            Yard(7);
            Run("wait 1.5");
            brakes.Add(Object.FindObjectOfType<GameManager>().playerVeh.pbrakeon);
        }
        Assert.Equal(2, brakes.Count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void InclineStartStopsAtTheLineCountsDownAndPullsOff()
    {
        Yard(3);
        Run(StopAtTheLine);
        Assert.True(Shown("countDown: 2"));
        Run("wait 2.5");
        Assert.True(Shown("Great! Release the parking brake and drive on without rolling backwards"));
        Run("key space down", "key space up", "key w down", "wait 1", "exit stopIncline", "enter InclineStart", "wait 0.5", "exit InclineStart", "key w up", "wait 2");
        Assert.True(Shown("subTextPanel: Incline start completed successfully!") && Panel("arrivedYardPanel"));
        Assert.False(Panel("gameOverPanel"));
    }

    [Fact]
    public void RollingBackFailsTheInclineStartOnly()
    {
        Yard(3);
        Run(StopAtTheLine);
        Run("wait 2.5", "key space down", "key space up", "wait 1.5");
        Assert.True(Shown("subTextPanel: You rolled backwards!") && Panel("gameOverPanel"));

        Engine.Reset();
        Yard(3);
        Run("wait 1.5", "key f1 down", "key f1 up", "key w down", "wait 2.5", "enter InclineStart", "key w up");
        Assert.True(Shown("subTextPanel: You did not stop before the stop sign") && Panel("gameOverPanel"));

        Engine.Reset();
        Yard(2); // the turn in the road's street slopes too, and the car rolls back from its start
        Run("wait 2");
        Assert.True(Shown("subTextPanel: You rolled backwards!"));
        Assert.False(Panel("gameOverPanel"));
    }

    [Fact]
    public void YardTimerCountsDownAndRunsOutOnlyWhenOn()
    {
        Yard(1);
        Run("wait 1");
        Assert.Equal("timerText: 03:17", Timer());
        Run("wait 199");
        Assert.True(Shown("subTextPanel: Allocated time ran out") && Panel("gameOverPanel"));
        Assert.Equal("timerText: 00:00", Timer());

        Engine.Reset();
        Yard(1, timer: 0);
        Run("wait 200");
        Assert.Null(Timer());
        Assert.False(Panel("gameOverPanel"));
    }
}

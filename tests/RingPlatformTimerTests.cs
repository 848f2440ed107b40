using UnityEngine;
using Xunit;

public class RingPlatformTimerTests : SceneTest
{
    [Fact]
    public void RingOrdersNumbersAndLinksItsPlatforms()
    {
        Transform ringTransform = new GameObject("Ring 7").transform;
        foreach (string name in new[] { "Platform 2", "Platform 1_1", "Platform 0", "Platform 1_0" })
        {
            Level.addPlatform<Platform>(ringTransform, name, 0, 10, 10);
        }
        new GameObject("Lamp").transform.parent = ringTransform;
        Ring ring = ringTransform.gameObject.AddComponent<Ring>();
        PlayerLoop.Run(0);

        Assert.Equal(7, ring.ringID);
        Assert.Equal(new[] { "Platform 0", "Platform 1_0", "Platform 1_1", "Platform 2" }, ring.platforms.Select(p => p.name));
        Assert.Equal(new[] { 0, 1, 2, 3 }, ring.platforms.Select(p => p.platformIndexID));
        Platform first = ring.platforms[0].Value, last = ring.platforms[3].Value;
        Assert.Same(ring.platforms[1].Value, first.clockwisePlatform);
        Assert.Same(last, first.anticlockwisePlatform);
        Assert.Same(first, last.clockwisePlatform);
    }

    [Fact]
    public void LonePlatformGetsNoLinks()
    {
        Transform ringTransform = new GameObject("Ring 1").transform;
        Platform platform = Level.addPlatform<Platform>(ringTransform, "Platform 0", 0, 10, 10);
        ringTransform.gameObject.AddComponent<Ring>();
        PlayerLoop.Run(0);

        Assert.Null(platform.clockwisePlatform);
        Assert.Null(platform.anticlockwisePlatform);
    }

    [Fact]
    public void RingNameThatDoesNotParseIsLogged()
    {
        new GameObject("Ring A").AddComponent<Ring>();

        Assert.Contains("Ring ID could not be parsed", logOf(() => PlayerLoop.Run(0)));
    }

    // A platform whose surfaces are turned a quarter anticlockwise and moved to (5, 0)
    private static Platform turnedPlatform(string name)
    {
        Transform platform = new GameObject(name).transform;
        platform.parent = new GameObject("Ring 4").transform;
        foreach (string surfaceName in new[] { "Outer Surface", "Inner Surface" })
        {
            Transform surface = Level.addEdge(platform, surfaceName, new[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(2, 1) }).transform;
            surface.position = new Vector3(5, 0, 0);
            surface.rotation = Quaternion.Euler(0, 0, 90);
        }
        return platform.gameObject.AddComponent<Platform>();
    }

    [Fact]
    public void PlatformReadsItsIdsAndItsEdgePointsInWorldSpace()
    {
        Platform connected = turnedPlatform("Platform 3_1");
        Platform single = Level.addPlatform<Platform>(new GameObject("Ring 2").transform, "Platform 3", 0, 10, 10);
        PlayerLoop.Run(0);

        Assert.Equal((4, 3, 1), (connected.ringID, connected.platformMainID, connected.platformSubID));
        Assert.Equal((3, -1), (single.platformMainID, single.platformSubID));
        near(new Vector2(4, 0), connected.outerAnticlockwisePoint);
        near(new Vector2(4, 2), connected.outerClockwisePoint);
        near(new Vector2(4, 0), connected.innerClockwisePoint);
        near(new Vector2(4, 2), connected.innerAnticlockwisePoint);
        Assert.Equal((0, 2, 0, 2), (connected.outerAnticlockwiseEdgeIndex, connected.outerClockwiseEdgeIndex, connected.innerClockwiseEdgeIndex, connected.innerAnticlockwiseEdgeIndex));
    }

    [Fact]
    public void OverrideIndexInRangePicksAnotherPoint()
    {
        Platform platform = turnedPlatform("Platform 0");
        platform.overrideOuterClockwiseEdgeIndex = 1;
        platform.overrideInnerAnticlockwiseEdgeIndex = 3;
        PlayerLoop.Run(0);

        near(new Vector2(4, 1), platform.outerClockwisePoint);
        Assert.Equal(1, platform.outerClockwiseEdgeIndex);
        near(new Vector2(4, 2), platform.innerAnticlockwisePoint);
    }

    [Fact]
    public void PlatformNameThatDoesNotParseIsLogged()
    {
        foreach (string name in new[] { "Platform x", "Platform 1_y", "Platform 1_2_3" })
        {
            turnedPlatform(name);
        }

        string log = logOf(() => PlayerLoop.Run(0));

        Assert.Equal(3, log.Split("Platform ID could not be parsed").Length - 1);
    }

    [Fact]
    public void TimerCountsStopsRestartsResetsAndFormats()
    {
        Timer timer = new GameObject("Clock").AddComponent<Timer>();
        PlayerLoop.Run(50);
        Assert.Equal(1f, timer.getTime(), 3);
        Assert.True(timer.isRunning());

        timer.stopTimer();
        PlayerLoop.Run(10);
        timer.restartTimer();
        PlayerLoop.Run(10);
        Assert.Equal(1.2f, timer.getTime(), 3);

        timer.resetTimer();
        Assert.Equal(0, timer.getTime());
        timer.timer = 61.5f;
        Assert.Equal("01:01:500", timer.getTimeStr());
    }

    [Fact]
    public void TimerStopsAtItsLimitAndCountdownAtZero()
    {
        Timer limited = new GameObject("Limited").AddComponent<Timer>();
        limited.timeLimit = true;
        limited.maxTime = 0.1f;
        Timer countdown = new GameObject("Countdown").AddComponent<Timer>();
        countdown.countdown = true;
        countdown.timer = 0.05f;
        PlayerLoop.Run(10);

        Assert.Equal((0.1f, false, true), (limited.getTime(), limited.isRunning(), limited.hasReachedMaxTime()));
        Assert.Equal((0f, false), (countdown.getTime(), countdown.isRunning()));
    }
}

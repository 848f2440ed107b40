using UnityEngine;
using Xunit;

public class GameplayTests : SceneTest
{
    private Level level;
    private PlayerController player;
    private Rigidbody2D playerBody;

    // The example's level, the player (and the NPC, if an angle is given) standing where it says, and a few frames to settle
    private void start(float playerDegreesClockwiseFromTop = 0, float radius = Level.outerRadius + Level.characterRadius, float npcDegreesClockwiseFromTop = float.NaN)
    {
        level = new Level();
        player = level.player;
        playerBody = player.GetComponent<Rigidbody2D>();
        player.transform.position = Level.pointAt(playerDegreesClockwiseFromTop, radius);
        if (!float.IsNaN(npcDegreesClockwiseFromTop))
        {
            level.npc.transform.position = Level.pointAt(npcDegreesClockwiseFromTop, radius);
        }
        PlayerLoop.Run(5);
    }

    private float outwardSpeed() => Vector2.Dot(playerBody.velocity, ((Vector2)player.transform.position).normalized);

    [Fact]
    public void HorizontalWalksThePlayerClockwiseOnTheGroundUnderItsCap()
    {
        start();
        hold("Horizontal", 1, 40, () =>
        {
            Assert.True(player.grounded);
            Assert.True(player.transversalVelocity.magnitude <= player.maxTransversalVelocity + player.maxForce * Time.fixedDeltaTime);
        });

        Assert.InRange(angle(player), 10, 30);
        Assert.InRange(playerBody.velocity.magnitude, 4, 5.7f);
    }

    [Fact]
    public void PlayerOnTheCoreIsGrounded()
    {
        start(90, 3.5f);

        Assert.True(player.grounded);
    }

    [Fact]
    public void PlayerJumpsOnceMoreInTheAirButNotAThirdTime()
    {
        start();
        press("Jump");
        PlayerLoop.Run(10);
        Assert.False(player.grounded);

        float beforeSecond = outwardSpeed();
        press("Jump");
        PlayerLoop.Run(1);
        float afterSecond = outwardSpeed();
        Assert.True(afterSecond > beforeSecond);

        press("Jump");
        PlayerLoop.Run(1);
        Assert.True(outwardSpeed() < afterSecond);
    }

    [Fact]
    public void VerticalClimbsTheLadderAndThePlayerHangsStillWithNoKey()
    {
        start(15);
        hold("Vertical", 1, 40);
        Assert.True(player.isClimbing);
        float climbed = radius(player);
        Assert.InRange(climbed, 12, 12.6f);

        PlayerLoop.Run(20);
        Assert.Equal(climbed, radius(player), 3);
    }

    [Fact]
    public void JumpingOffTheLadderKeepsThePlayerOffItUntilItLands()
    {
        start(15);
        hold("Vertical", 1, 40);
        press("Jump");
        PlayerLoop.Run(10);
        Assert.False(player.canClimb);
        Assert.True(player.jumpedOffLadder);

        runUntil(() => player.grounded, 150);
        PlayerLoop.Run(2);
        Assert.True(player.canClimb);
        Assert.False(player.jumpedOffLadder);
    }

    [Fact]
    public void LadderJumpTimerLetsThePlayerGrabAgainBeforeItLands()
    {
        start(15);
        player.GetComponent<Timer>().maxTime = 0.2f;
        hold("Vertical", 1, 40);
        press("Jump");
        hold("Horizontal", -1, 20);

        Assert.False(player.grounded);
        Assert.False(player.jumpedOffLadder);
    }

    [Fact]
    public void PlayerAndNpcRideTheMovingPlatformAndThePlayerLeavesIt()
    {
        start(320, 6.5f, 340);
        MovingPlatform platform = level.movingPlatform;
        Transform surface = platform.transform.Find("Outer Surface");
        Assert.Same(surface, player.transform.parent);
        Assert.Same(surface, level.npc.transform.parent);
        Assert.Same(platform, player.currentPlatform);

        float before = angle(player);
        PlayerLoop.Run(50);
        Assert.Equal(before + platform.angularSpeed, angle(player), 0.3);
        platform.calculateComponentVelocities();
        near(platform.getTransversalVelocity(), player.platformTransversalVelocity);
        near(platform.getTransversalVelocity(), level.npc.platformTransversalVelocity);
        Assert.True(player.platformTransversalVelocity.magnitude > 0.5f);
        near(platform.outerAnticlockwisePoint, level.npc.edgeToReach);
        float turned = platform.angularSpeed * Time.frameCount * Time.fixedDeltaTime;
        Assert.InRange(Vector2.Distance(Level.pointAt(280 + turned, 6), platform.outerAnticlockwisePoint), 0, 1e-3f);

        hold("Horizontal", -1, 100);
        Assert.Null(player.transform.parent);
        Assert.Null(player.currentPlatform);
        near(Vector2.zero, player.platformTransversalVelocity);
    }

    [Fact]
    public void PlayerAndNpcCrossBetweenTheMovingPlatformAndAStaticOneItTurnsInto()
    {
        start(350, 6.5f);
        MovingPlatform moving = level.movingPlatform;
        Platform still = Level.addPlatform<Platform>(new GameObject("Ring 2").transform, "Platform 0", 0, 40, 6);
        level.npc.transform.position = Level.pointAt(1, 6.5f);
        level.npc.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        PlayerLoop.Run(5);
        Assert.Same(still, level.npc.currentPlatform);

        Input.axes["Horizontal"] = 1;
        runUntil(() => player.transform.parent == null, 100);
        Assert.Same(still, player.currentPlatform);
        Input.axes["Horizontal"] = -1;
        runUntil(() => player.transform.parent != null, 100);
        hold("Horizontal", 0, 20);
        Assert.Same(moving, player.currentPlatform);
    }

    [Fact]
    public void CapsSwitchAndControllerCallsTakeEffect()
    {
        start();
        IPlayerController controller = player;
        controller.setPlatformTransversalVelocity(new Vector2(1, 0));
        hold("Horizontal", 1, 30);
        controller.useLadderMaxTransversalVelocity();
        Assert.Equal(player.maxLadderTransversalVelocity + 1, player.maxTransversalVelocity);
        hold("Horizontal", 1, 5, () => Assert.True(playerBody.velocity.magnitude <= player.maxTransversalVelocity + 1 + player.maxForce * Time.fixedDeltaTime));

        controller.useNormalMaxTransversalVelocity();
        Assert.Equal(player.maxNormalTransversalVelocity + 1, player.maxTransversalVelocity);

        foreach (IController each in new IController[] { player, level.npc })
        {
            each.setActivePlatforms("Nowhere");
        }
        PlayerLoop.Run(1);
        Assert.False(level.npc.grounded);
        Assert.False(player.grounded);
    }

    [Fact]
    public void GemsAreCountedAndTheHudShowsTheSumWithThePlatform()
    {
        start();
        player.addGem();
        player.addGem();
        player.setPlatformTransversalVelocity(new Vector2(0, 1.5f));
        hold("Horizontal", 1, 10);

        Assert.Equal(new[] { "GEMS", "Sideways", "Transversal", "Radial", "Trans+Plat", "Pos", "Vel x" }, GUI.labels.Select(label => label.Split(':')[0]));
        Assert.Equal("GEMS: 2", GUI.labels[0]);
        Assert.Equal("Sideways: 1", GUI.labels[1]);
        Assert.Equal("Trans+Plat: " + (player.transversalVelocity.magnitude + 1.5f), GUI.labels[4]);
    }

    [Fact]
    public void NpcTurnsAtTheEdgeCrossesToTheConnectedPlatformAndBack()
    {
        start();
        Level.addEdge(null, "Ground Without A Parent", Level.arc(105, 125, Level.outerRadius));
        WalkingNPC npc = level.npc;
        Platform first = npc.currentPlatform;
        Assert.Equal("Platform 2_0", first.name);

        runUntil(() => npc.lookingClockwise, 200);
        Assert.InRange(Vector2.Distance(npc.groundedCheck.position, first.outerAnticlockwisePoint), 0, 0.6f);
        Assert.True(npc.transform.localScale.x < 0);
        Assert.True(npc.GetComponent<Animator>().GetFloat("speed") > 0);

        runUntil(() => npc.currentPlatform == first.connectedClockwise, 300);
        Assert.True(npc.groundedCheck.position.magnitude < radius(npc));
        runUntil(() => !npc.lookingClockwise, 300);
        runUntil(() => npc.currentPlatform == first, 300);
        near(first.outerAnticlockwisePoint, npc.edgeToReach);
    }

    [Fact]
    public void WithGravityTurnedRoundThePlayerWalksInnerSurfacesAndTheNpcHeadsForInnerEdges()
    {
        LevelManager.gravityDirToggle = -1;
        start(0, Level.innerRadius - Level.characterRadius);
        hold("Horizontal", 1, 10);

        Assert.True(player.grounded);
        Assert.True(angle(player) > 1);
        Assert.Equal(Level.innerRadius - Level.characterRadius, radius(player), 1);
        Assert.True(level.npc.transform.localScale.x < 0);
        near(level.npc.currentPlatform.innerClockwisePoint, level.npc.edgeToReach);
    }

    [Fact]
    public void ClickOnTheGroundMovesTheCharacterAndRightClickAttacks()
    {
        start();
        MouseController mouse = level.mouse;
        Animator animator = mouse.GetComponent<Animator>();
        Input.mousePosition = new Vector3(400, 590, 0);
        Input.mouseButtonsDown.Add(0);
        PlayerLoop.Run(5);
        near(new Vector2(30, 0), mouse.transform.position);

        Input.mousePosition = new Vector3(340, 300, 0);
        Input.mouseButtonsDown.Add(0);
        PlayerLoop.Run(5);
        near(new Vector2(29.5f, 0), mouse.transform.position);
        Assert.Equal(-2.5f, mouse.transform.position.z);
        Assert.False(mouse.lookRight);
        Assert.True(mouse.transform.localScale.x < 0);
        Assert.Equal(mouse.speed, animator.GetFloat("speed"), 3);
        Input.mousePosition = new Vector3(460, 300, 0);
        Input.mouseButtonsDown.Add(0);
        PlayerLoop.Run(1);
        Assert.True(mouse.lookRight);

        Input.mouseButtonsDown.Add(1);
        PlayerLoop.Run(1);
        Assert.Contains(animator.lastTrigger, new[] { "attack", "special" });
    }

    [Fact]
    public void GizmoIconsStandHalfAUnitAboveTheEdgePoints()
    {
        start();
        WalkingNPC npc = level.npc;
        Platform platform = npc.currentPlatform;
        Vector3 above(Vector2 point) => point + new Vector2(0, 0.5f);

        Assert.Contains((above(platform.outerClockwisePoint), "Edge Point Red.png"), Gizmos.icons);
        Assert.Contains((above(platform.outerAnticlockwisePoint), "Edge Point Green.png"), Gizmos.icons);
        Assert.Contains((above(platform.innerClockwisePoint), "Edge Point Blue.png"), Gizmos.icons);
        Assert.Contains((above(platform.innerAnticlockwisePoint), "Edge Point Yellow.png"), Gizmos.icons);
        Assert.Contains((above(npc.edgeToReach), "Edge Point Pink.png"), Gizmos.icons);
        string folder = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(folder, "Gizmos")))
        {
            folder = Path.GetDirectoryName(folder);
        }
        Assert.All(Gizmos.icons, icon => Assert.True(File.Exists(Path.Combine(folder, "Gizmos", icon.name))));
    }
}

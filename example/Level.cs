using UnityEngine;

// Builds the level in code, as a scene made in the editor would hold it, with every value set before the
// first run of the player loop. The example and the tests run it.
public class Level
{
    public const float outerRadius = 10, innerRadius = 9, characterRadius = 0.5f;

    public PlayerController player;
    public WalkingNPC npc;
    public MovingPlatform movingPlatform;
    public MouseController mouse;

    public Level()
    {
        LayerMask.names = new[] { "Default", "Ring 1", "Core", "Ground" };
        bool inverted = LevelManager.gravityDirToggle == -1;
        float standing = inverted ? innerRadius - characterRadius : outerRadius + characterRadius;

        // The ring's platforms, numbered clockwise from the top; the Ring is added after them, so that their Awake runs first
        Transform ringTransform = new GameObject("Ring 1").transform;
        ringTransform.gameObject.layer = LayerMask.NameToLayer("Ring 1");
        addPlatform<Platform>(ringTransform, "Platform 0", -25, 25, outerRadius);
        addPlatform<Platform>(ringTransform, "Platform 1", 35, 85, outerRadius);
        Platform connectedFirst = addPlatform<Platform>(ringTransform, "Platform 2_0", 95, 135, outerRadius);
        Platform connectedSecond = addPlatform<Platform>(ringTransform, "Platform 2_1", 135, 175, outerRadius);
        connectedFirst.connectedClockwise = connectedSecond;
        connectedSecond.connectedAnticlockwise = connectedFirst;
        addPlatform<Platform>(ringTransform, "Platform 3", 185, 255, outerRadius);
        addPlatform<Platform>(ringTransform, "Platform 4", 265, 315, outerRadius);
        movingPlatform = addPlatform<MovingPlatform>(ringTransform, "Platform 5", 280, 360, 6);
        movingPlatform.gameObject.tag = "Moving Platform";
        ringTransform.gameObject.AddComponent<Ring>();

        GameObject core = addEdge(new GameObject("Centre").transform, "Core", arc(0, 360, 3));
        core.layer = LayerMask.NameToLayer("Core");

        Transform ladder = addEdge(null, "Ladder", new[] { pointAt(15, outerRadius), pointAt(15, outerRadius + 6) }).transform;
        ladder.gameObject.tag = "Ladder";
        ladder.GetComponent<EdgeCollider2D>().isTrigger = true;

        GameObject playerObject = addCharacter("Player", 0, standing);
        playerObject.AddComponent<Timer>().maxTime = 1;
        player = playerObject.AddComponent<PlayerController>();
        player.groundedCheck = playerObject.transform.Find("Ground Check");
        player.activePlatforms = "Ring 1";
        player.gravityOn = true;
        player.gravityForce = 20;
        player.maxNormalTransversalVelocity = 5;
        player.maxLadderTransversalVelocity = 2;
        player.jumpForce = 500;

        // WalkingNPC.Start mirrors the NPC when gravity is turned round, which turns its walk clockwise
        GameObject npcObject = addCharacter("NPC", 115, standing);
        npcObject.AddComponent<Animator>();
        npc = npcObject.AddComponent<WalkingNPC>();
        npc.groundedCheck = npcObject.transform.Find("Ground Check");
        npc.activePlatforms = "Ring 1";
        npc.gravityOn = true;
        npc.gravityForce = 20;
        npc.maxTransversalVelocity = 2;
        npc.edgeProximityDistance = 0.5f;
        npc.lookingClockwise = inverted;

        // Click to move, away from the ring
        GameObject ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("Ground");
        ground.transform.position = new Vector3(30, -1, 0);
        ground.AddComponent<BoxCollider>().size = new Vector3(10, 4, 1);
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(30, 0, -10);
        cameraObject.AddComponent<Camera>();
        GameObject knight = new GameObject("Knight");
        knight.transform.position = new Vector3(30, 0, -2.5f);
        knight.AddComponent<Animator>();
        mouse = knight.AddComponent<MouseController>();
        mouse.ground = 1 << ground.layer;
    }

    public static Vector2 pointAt(float degreesClockwiseFromTop, float radius)
    {
        float radians = degreesClockwiseFromTop * Mathf.PI / 180;
        return new Vector2(radius * Mathf.Sin(radians), radius * Mathf.Cos(radians));
    }

    public static Vector2[] arc(float from, float to, float radius)
    {
        int segments = (int)Mathf.Abs(to - from) / 5;
        Vector2[] points = new Vector2[segments + 1];
        for (int i = 0; i <= segments; i++)
        {
            points[i] = pointAt(from + (to - from) * i / segments, radius);
        }
        return points;
    }

    // An edge collider whose points are in world space
    public static GameObject addEdge(Transform parent, string name, Vector2[] points)
    {
        GameObject edge = new GameObject(name);
        edge.transform.parent = parent;
        edge.AddComponent<EdgeCollider2D>().points = points;
        return edge;
    }

    // A platform set in the middle of its arc, its outer surface from its anticlockwise end to its clockwise end,
    // its inner surface the other way
    public static T addPlatform<T>(Transform ring, string name, float from, float to, float outer) where T : Platform, new()
    {
        GameObject platform = new GameObject(name);
        platform.transform.parent = ring;
        platform.transform.position = pointAt((from + to) / 2, outer);
        platform.transform.rotation = Quaternion.Euler(0, 0, -(from + to) / 2);
        foreach (GameObject surface in new[] { addEdge(platform.transform, "Outer Surface", arc(from, to, outer)), addEdge(platform.transform, "Inner Surface", arc(to, from, outer - 1)) })
        {
            surface.tag = "Platform";
            surface.layer = ring.gameObject.layer;
        }
        return platform.AddComponent<T>();
    }

    // A body standing on a surface, with its ground check inside it, towards its feet
    private static GameObject addCharacter(string name, float degreesClockwiseFromTop, float radius)
    {
        GameObject character = new GameObject(name);
        character.transform.position = pointAt(degreesClockwiseFromTop, radius);
        character.AddComponent<Rigidbody2D>();
        character.AddComponent<CircleCollider2D>().radius = characterRadius;
        Transform groundCheck = new GameObject("Ground Check").transform;
        groundCheck.parent = character.transform;
        groundCheck.localPosition = new Vector3(0, -0.4f, 0);
        return character;
    }
}

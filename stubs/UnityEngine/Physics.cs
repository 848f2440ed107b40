// Stands in for the Unity engine and is not Unity: a simple 2D physics step (circles on bodies against edge
// colliders), line casts, and ray casts against axis-aligned boxes, written from the scripts' calls.
namespace UnityEngine;

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float angularVelocity;
    public float angularDrag;
    private Vector2 force;

    // A force, with a mass of 1: it changes the velocity by force × Δt at the next physics step.
    public void AddForce(Vector2 force) => this.force += force;

    /// <summary>
    /// Only added forces change the velocity: unlike a default dynamic body in Unity, nothing pulls
    /// it by Physics2D.gravity, and no drag or rotation is applied.
    /// </summary>
    internal void move()
    {
        velocity += force * Time.fixedDeltaTime;
        force = Vector2.zero;
        transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
    }
}

public class Collider2D : Component
{
    public bool isTrigger;
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
}

public class EdgeCollider2D : Collider2D
{
    public Vector2[] points;

    /// <summary>
    /// The transform's scale is not applied, unlike in Unity.
    /// </summary>
    internal Vector2[] worldPoints() => points.Select(point => (Vector2)(transform.rotation * point + transform.position)).ToArray();

    internal Vector2 closestPoint(Vector2 to)
    {
        Vector2[] world = worldPoints();
        Vector2 closest = world[0];
        for (int i = 1; i < world.Length; i++)
        {
            Vector2 along = world[i] - world[i - 1];
            float t = Mathf.Clamp(Vector2.Dot(to - world[i - 1], along) / Vector2.Dot(along, along), 0, 1);
            Vector2 point = world[i - 1] + along * t;
            if (Vector2.Distance(point, to) < Vector2.Distance(closest, to)) closest = point;
        }
        return closest;
    }
}

public class Collision2D
{
    public Collider2D collider { get; internal set; }
    public Transform transform => collider.transform;
}

public struct RaycastHit2D
{
    internal Collider2D collider;
    public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
}

public struct LayerMask
{
    // The project's layers, by index, as the host names them.
    public static string[] names = { "Default" };
    private int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    public static int NameToLayer(string name) => Array.IndexOf(names, name);
}

public static class Physics2D
{
    private const float contactMargin = 0.01f, friction = 0.4f;
    private static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

    /// <summary>
    /// Returns the first edge in component order that crosses the line, not the one nearest start
    /// as in Unity, and tests edge colliders only.
    /// </summary>
    public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask)
    {
        foreach (EdgeCollider2D edge in PlayerLoop.components.OfType<EdgeCollider2D>().Where(edge => (layerMask & 1 << edge.gameObject.layer) != 0))
        {
            Vector2[] world = edge.worldPoints();
            for (int i = 1; i < world.Length; i++)
                if (crosses(start, end, world[i - 1], world[i])) return new RaycastHit2D { collider = edge };
        }
        return new RaycastHit2D();
    }

    private static float cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

    private static bool crosses(Vector2 p, Vector2 p2, Vector2 q, Vector2 q2)
    {
        Vector2 r = p2 - p, s = q2 - q;
        float d = cross(r, s);
        if (d == 0) return false;
        float t = cross(q - p, s) / d, u = cross(q - p, r) / d;
        return t >= 0 && t <= 1 && u >= 0 && u <= 1;
    }

    // Moves each body by its velocity, pushes its circle out of solid edges, taking away its velocity into them
    // and, by friction, some of its velocity along them, and sends the collision and trigger messages.
    internal static void step()
    {
        foreach (Rigidbody2D body in PlayerLoop.components.OfType<Rigidbody2D>().ToList())
        {
            body.move();
            CircleCollider2D circle = body.GetComponent<CircleCollider2D>();
            if (circle == null) continue;
            // Bodies meet edges only, so two circles pass through each other, unlike in Unity.
            foreach (EdgeCollider2D edge in PlayerLoop.components.OfType<EdgeCollider2D>().ToList())
            {
                Vector2 centre = body.transform.position;
                Vector2 closest = edge.closestPoint(centre);
                float distance = Vector2.Distance(centre, closest);
                if (!edge.isTrigger && distance < circle.radius)
                {
                    Vector2 normal = (centre - closest).normalized;
                    body.transform.position = closest + normal * circle.radius;
                    float into = Vector2.Dot(body.velocity, normal);
                    if (into < 0)
                    {
                        Vector2 along = body.velocity - normal * into;
                        body.velocity = along * Mathf.Clamp(1 + friction * into / Math.Max(along.magnitude, 1e-5f), 0, 1);
                    }
                }
                bool touching = distance < circle.radius + contactMargin;
                bool touched = touching ? !contacts.Add((circle, edge)) : contacts.Remove((circle, edge));
                string phase = touching ? (touched ? "Stay" : "Enter") : touched ? "Exit" : null;
                if (phase == null) continue;
                // Messages go to the body's object only, while Unity also sends them to the edge's
                // object.
                if (edge.isTrigger) PlayerLoop.send(body.gameObject, "OnTrigger" + phase + "2D", edge);
                else PlayerLoop.send(body.gameObject, "OnCollision" + phase + "2D", new Collision2D { collider = edge });
            }
        }
    }

    internal static void clear() => contacts.Clear();
}

public struct Ray
{
    internal Vector3 origin, direction;

    internal Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = direction.normalized;
    }
}

public struct RaycastHit
{
    public Vector3 point;
}

// An axis-aligned box of the given size, centred on its transform.
public class BoxCollider : Component
{
    public Vector3 size = new Vector3(1, 1, 1);
}

public static class Physics
{
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        hitInfo = new RaycastHit();
        float nearest = maxDistance;
        bool hit = false;
        foreach (BoxCollider box in PlayerLoop.components.OfType<BoxCollider>().Where(box => (layerMask & 1 << box.gameObject.layer) != 0))
        {
            Vector3 centre = box.transform.position;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z }, direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] low = { centre.x - box.size.x / 2, centre.y - box.size.y / 2, centre.z - box.size.z / 2 };
            float[] high = { centre.x + box.size.x / 2, centre.y + box.size.y / 2, centre.z + box.size.z / 2 };
            // Because enter starts at 0, a ray that begins inside a box hits it at its own origin,
            // whereas Unity's Raycast does not report a collider the ray starts inside.
            float enter = 0, exit = nearest;
            for (int axis = 0; axis < 3 && enter <= exit; axis++)
            {
                if (direction[axis] == 0)
                {
                    if (origin[axis] < low[axis] || origin[axis] > high[axis]) exit = -1;
                    continue;
                }
                float t1 = (low[axis] - origin[axis]) / direction[axis], t2 = (high[axis] - origin[axis]) / direction[axis];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (enter > exit) continue;
            nearest = enter;
            hit = true;
            hitInfo.point = ray.origin + ray.direction * enter;
        }
        return hit;
    }
}

/*
 * Reads a platform's ring ID and main and sub IDs from its GameObject names, finds its "Outer
 * Surface" and "Inner Surface" child colliders, and in Awake stores a world-space end point and
 * point index for each surface in each direction. Override indices can pick those ends; otherwise
 * the first or last collider point is used. Ring later sets platformIndexID and calls
 * setAdjacentPlatforms, which reads the ring's sorted circular list to fill the neighbour fields.
 * The rotateAroundOrigin overloads turn local collider points into rotated offsets. OnDrawGizmos
 * marks the four stored points in the editor.
 */
using System;
using UnityEngine;

public class Platform : MonoBehaviour
{
    [SerializeField] protected int _ringID;
    public int ringID { get { return _ringID; } }

    [SerializeField] protected int _platformIndexID;
    /// <summary>
    /// The setter is public because Ring assigns each platform its position in the sorted list;
    /// Awake resets it to -1 until then.
    /// </summary>
    public int platformIndexID { get { return _platformIndexID; } set { _platformIndexID = value; } }
    [SerializeField] protected int _platformMainID;
    public int platformMainID { get { return _platformMainID; } }
    [SerializeField] protected int _platformSubID;
    public int platformSubID { get { return _platformSubID; } }

    /// <summary>
    /// Both colliders are fetched in Awake from the children named "Outer Surface" and "Inner
    /// Surface".
    /// </summary>
    public EdgeCollider2D outerCollider;
    public EdgeCollider2D innerCollider;
    /// <summary>
    /// These four points are in world space, computed once in Awake from the surface collider
    /// points.
    /// </summary>
    public Vector2 outerClockwisePoint;
    public Vector2 outerAnticlockwisePoint;
    public Vector2 innerClockwisePoint;
    public Vector2 innerAnticlockwisePoint;
    /// <summary>
    /// Each index is the position, in that collider's points array, of the matching stored point.
    /// </summary>
    public int outerClockwiseEdgeIndex;
    public int outerAnticlockwiseEdgeIndex;
    public int innerClockwiseEdgeIndex;
    public int innerAnticlockwiseEdgeIndex;

    /// <summary>
    /// -1 means no override; any value outside 0 to points.Length - 1 also falls back to the
    /// default end.
    /// </summary>
    public int overrideOuterClockwiseEdgeIndex = -1;
    public int overrideOuterAnticlockwiseEdgeIndex = -1;
    public int overrideInnerClockwiseEdgeIndex = -1;
    public int overrideInnerAnticlockwiseEdgeIndex = -1;

    public Platform connectedClockwise;
    public Platform connectedAnticlockwise;

    /// <summary>
    /// Set by setAdjacentPlatforms from the ring's list order; left as they are when the ring has
    /// only one platform.
    /// </summary>
    public Platform clockwisePlatform;
    public Platform anticlockwisePlatform;

    protected Transform outerSurface;
    protected Transform innerSurface;

    protected virtual void Awake()
    {
        // Substring(5) skips the "Ring " prefix of the parent's name, so a parent named "Ring 3"
        // gives ringID 3.
        if (!int.TryParse(transform.parent.name.Substring(5), out _ringID))
        {
            Debug.LogError("Ring ID could not be parsed. Ensure each ring GameObject has the following format: 'Ring <num>'");
        }
        // Determining the platform's ID starts by finding the character after the set prefix "Platform "
        String[] platformNameSplit = transform.name.Substring(9).Split('_');
        // For "Platform 4_2" the text after the prefix is "4_2", which splits into main ID 4 and
        // sub ID 2; "Platform 4" gives one part, so main ID 4 and sub ID -1.
        if (platformNameSplit.Length == 1)
        {
            if (!int.TryParse(platformNameSplit[0], out _platformMainID))
            {
                Debug.LogError("Platform ID could not be parsed. Ensure each platform GameObject has the following format: 'Platform <clockwise from vertical num>(_<clockwise connected number>)'");
            }
            // A sub ID of -1 makes an unsuffixed platform sort before suffixed ones that share its
            // main ID, since Ring orders by main ID and then by sub ID ascending.
            _platformSubID = -1;
        }
        else if (platformNameSplit.Length == 2)
        {
            if (!int.TryParse(platformNameSplit[0], out _platformMainID))
            {
                Debug.LogError("Platform ID could not be parsed. Ensure each platform GameObject has the following format: 'Platform <clockwise from vertical num>(_<clockwise connected number>)'");
            }
            if (!int.TryParse(platformNameSplit[1], out _platformSubID))
            {
                Debug.LogError("Platform ID could not be parsed. Ensure each platform GameObject has the following format: 'Platform <clockwise from vertical num>(_<clockwise connected number>)'");
            }
        }
        else
        {
            Debug.LogError("Platform ID could not be parsed. Ensure each platform GameObject has the following format: 'Platform <clockwise from vertical num>(_<clockwise connected number>)'");
        }

        platformIndexID = -1;

        outerSurface = transform.Find("Outer Surface");
        outerCollider = outerSurface.GetComponent<EdgeCollider2D>();

        innerSurface = transform.Find("Inner Surface");
        innerCollider = innerSurface.GetComponent<EdgeCollider2D>();

        Debug.Log("Setting platform edges");

        // The override is taken only when it indexes a real point; the default outer anticlockwise
        // end is point 0.
        if (overrideOuterAnticlockwiseEdgeIndex > -1 && overrideOuterAnticlockwiseEdgeIndex < outerCollider.points.Length)
        {
            outerAnticlockwisePoint = outerCollider.points[overrideOuterAnticlockwiseEdgeIndex];
            // The local point is rotated by the surface's world rotation and offset by its world
            // position; scale is not applied.
            outerAnticlockwisePoint = rotateAroundOrigin(outerAnticlockwisePoint, outerSurface.rotation) + (Vector2)outerSurface.position;
            outerAnticlockwiseEdgeIndex = overrideOuterAnticlockwiseEdgeIndex;
        }
        else
        {
            outerAnticlockwisePoint = outerCollider.points[0];
            outerAnticlockwisePoint = rotateAroundOrigin(outerAnticlockwisePoint, outerSurface.rotation) + (Vector2)outerSurface.position;
            outerAnticlockwiseEdgeIndex = 0;
        }

        if (overrideOuterClockwiseEdgeIndex > -1 && overrideOuterClockwiseEdgeIndex < outerCollider.points.Length)
        {
            outerClockwisePoint = outerCollider.points[overrideOuterClockwiseEdgeIndex];
            outerClockwisePoint = rotateAroundOrigin(outerClockwisePoint, outerSurface.rotation) + (Vector2)outerSurface.position;
            outerClockwiseEdgeIndex = overrideOuterClockwiseEdgeIndex;
        }
        else
        {
            // The default outer clockwise end is the last point, e.g. index 9 for a ten-point
            // collider.
            outerClockwisePoint = outerCollider.points[outerCollider.points.Length - 1];
            outerClockwisePoint = rotateAroundOrigin(outerClockwisePoint, outerSurface.rotation) + (Vector2)outerSurface.position;
            outerClockwiseEdgeIndex = outerCollider.points.Length - 1;
        }

        if (overrideInnerAnticlockwiseEdgeIndex > -1 && overrideInnerAnticlockwiseEdgeIndex < innerCollider.points.Length)
        {
            innerAnticlockwisePoint = innerCollider.points[overrideInnerAnticlockwiseEdgeIndex];
            innerAnticlockwisePoint = rotateAroundOrigin(innerAnticlockwisePoint, innerSurface.rotation) + (Vector2)innerSurface.position;
            innerAnticlockwiseEdgeIndex = overrideInnerAnticlockwiseEdgeIndex;
        }
        else
        {
            // The inner surface takes its default ends the other way round from the outer one:
            // anticlockwise is the last point and clockwise is point 0.
            innerAnticlockwisePoint = innerCollider.points[innerCollider.points.Length - 1];
            innerAnticlockwisePoint = rotateAroundOrigin(innerAnticlockwisePoint, innerSurface.rotation) + (Vector2)innerSurface.position;
            innerAnticlockwiseEdgeIndex = innerCollider.points.Length - 1;
        }

        if (overrideInnerClockwiseEdgeIndex > -1 && overrideInnerClockwiseEdgeIndex < innerCollider.points.Length)
        {
            innerClockwisePoint = innerCollider.points[overrideInnerClockwiseEdgeIndex];
            innerClockwisePoint = rotateAroundOrigin(innerClockwisePoint, innerSurface.rotation) + (Vector2)innerSurface.position;
            innerClockwiseEdgeIndex = overrideInnerClockwiseEdgeIndex;
        }
        else
        {
            innerClockwisePoint = innerCollider.points[0];
            innerClockwisePoint = rotateAroundOrigin(innerClockwisePoint, innerSurface.rotation) + (Vector2)innerSurface.position;
            innerClockwiseEdgeIndex = 0;
        }
    }

    /// <summary>
    /// Needs platformIndexID already set to this platform's position in ring.platforms; it reads
    /// that node and takes the values of its Next and Previous nodes.
    /// </summary>
    public void setAdjacentPlatforms(Ring ring)
    {
        if(ring.platforms.Count > 1)
        {
            clockwisePlatform = ring.platforms[platformIndexID].Next.Value;
            anticlockwisePlatform = ring.platforms[platformIndexID].Previous.Value;
        }
    }

    protected Vector2 rotateAroundOrigin(Vector2 v, Quaternion rotation)
    {
        return rotation * v;
    }

    /// <summary>
    /// The angle is in degrees about the z axis, so 90 turns (1, 0) into (0, 1).
    /// </summary>
    protected Vector2 rotateAroundOrigin(Vector2 v, float rotation)
    {
        return Quaternion.Euler(new Vector3(0, 0, rotation)) * v;
    }

    protected Vector2 rotateAroundOrigin(Vector2 v, Quaternion rotation, float offsetAngle)
    {
        // The offset angle is applied to v first, then the main rotation.
        return rotation * Quaternion.Euler(new Vector3(0, 0, offsetAngle)) * v;
    }

    protected Vector2 rotateAroundOrigin(Vector2 v, Quaternion rotation, Quaternion offsetRotation)
    {
        return rotation * offsetRotation * v;
    }

    /// <summary>
    /// Each icon sits half a unit above its point: red for outer clockwise, green for outer
    /// anticlockwise, blue for inner clockwise and yellow for inner anticlockwise.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(new Vector2(outerClockwisePoint.x, outerClockwisePoint.y + 0.5f), "Edge Point Red.png", true);
        Gizmos.DrawIcon(new Vector2(outerAnticlockwisePoint.x, outerAnticlockwisePoint.y + 0.5f), "Edge Point Green.png", true);
        Gizmos.DrawIcon(new Vector2(innerClockwisePoint.x, innerClockwisePoint.y + 0.5f), "Edge Point Blue.png", true);
        Gizmos.DrawIcon(new Vector2(innerAnticlockwisePoint.x, innerAnticlockwisePoint.y + 0.5f), "Edge Point Yellow.png", true);
    }
}

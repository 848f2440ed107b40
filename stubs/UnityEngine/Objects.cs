// Stands in for the Unity engine and is not Unity: game objects, components and transforms, written from the
// scripts' calls. A child follows its parent's position and rotation; scale stays local.
using System.Collections;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute { }

public class GameObject
{
    public string name;
    public string tag = "Untagged";
    public int layer;
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public Transform transform { get; }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        PlayerLoop.components.Add(component);
        return component;
    }

    internal T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string name => gameObject.name;
    public string tag => gameObject.tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component { }

public class Transform : Component, IEnumerable
{
    private Transform parentTransform;
    private readonly List<Transform> children = new List<Transform>();
    private Quaternion localRotation;
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);

    public Vector3 position
    {
        get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
        set { localPosition = parent == null ? value : Quaternion.Euler(0, 0, -parent.rotation.angle) * (value - parent.position); }
    }

    public Quaternion rotation
    {
        get { return parent == null ? localRotation : parent.rotation * localRotation; }
        set { localRotation = parent == null ? value : Quaternion.Euler(0, 0, value.angle - parent.rotation.angle); }
    }

    // Setting the parent keeps the world position and rotation.
    public Transform parent
    {
        get { return parentTransform; }
        set
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    /// <summary>
    /// Matches the name of a direct child only; Unity's Find also takes a path through
    /// grandchildren, such as "a/b".
    /// </summary>
    public Transform Find(string name) => children.Find(child => child.name == name);

    public IEnumerator GetEnumerator() => children.GetEnumerator();
}

public class Animator : Component
{
    private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    public string lastTrigger;

    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.GetValueOrDefault(name);
    /// <summary>
    /// Only records the name: no animation state machine runs, and nothing resets the trigger as
    /// Unity's Animator does when a transition uses it.
    /// </summary>
    public void SetTrigger(string name) => lastTrigger = name;
}

// An orthographic camera looking along +z, pixelWidth by pixelHeight pixels, orthographicSize half its height in units.
public class Camera : Component
{
    private const float orthographicSize = 5;
    private const int pixelWidth = 800, pixelHeight = 600;

    public static Camera main => PlayerLoop.components.OfType<Camera>().FirstOrDefault(camera => camera.tag == "MainCamera");

    public Ray ScreenPointToRay(Vector3 pixel)
    {
        float unitsPerPixel = 2 * orthographicSize / pixelHeight;
        Vector3 offset = new Vector3((pixel.x - pixelWidth / 2f) * unitsPerPixel, (pixel.y - pixelHeight / 2f) * unitsPerPixel, 0);
        return new Ray(transform.position + transform.rotation * offset, new Vector3(0, 0, 1));
    }
}

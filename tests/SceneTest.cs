using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its scene and leaves the scene, the input and LevelManager.gravityDirToggle as it found them.
public abstract class SceneTest : IDisposable
{
    public void Dispose()
    {
        SceneManager.ClearScene();
        LevelManager.gravityDirToggle = 1;
        Input.axes.Clear();
    }

    protected static string logOf(Action action)
    {
        TextWriter standardError = Console.Error;
        StringWriter log = new StringWriter();
        Console.SetError(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(standardError);
        }
        return log.ToString();
    }

    // Holds an axis for some frames, checking each frame
    protected static void hold(string axis, float value, int frames, Action eachFrame = null)
    {
        Input.axes[axis] = value;
        for (int frame = 0; frame < frames; frame++)
        {
            PlayerLoop.Run(1);
            eachFrame?.Invoke();
        }
        Input.axes[axis] = 0;
    }

    protected static void press(string button)
    {
        Input.buttonsDown.Add(button);
        PlayerLoop.Run(1);
    }

    protected static void runUntil(Func<bool> condition, int maxFrames)
    {
        for (int frame = 0; frame < maxFrames && !condition(); frame++)
        {
            PlayerLoop.Run(1);
        }
        Assert.True(condition());
    }

    protected static void near(Vector2 expected, Vector2 actual) => Assert.True(expected == actual, $"expected {expected}, was {actual}");

    protected static float angle(Component component)
    {
        Vector3 position = component.transform.position;
        return Mathf.Atan2(position.x, position.y) * 180 / Mathf.PI;
    }

    protected static float radius(Component component) => component.transform.position.magnitude;
}

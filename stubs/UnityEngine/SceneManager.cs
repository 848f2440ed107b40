// Stands in for the Unity engine and is not Unity: empties the scene that the host built, for the next one.
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    public static void ClearScene()
    {
        PlayerLoop.components.Clear();
        PlayerLoop.started = 0;
        Physics2D.clear();
        GUI.labels.Clear();
        Gizmos.icons.Clear();
        Time.frameCount = 0;
    }
}

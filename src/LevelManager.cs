using UnityEngine;

public class LevelManager : MonoBehaviour
{
    // 1 pulls every character towards the centre, -1 away from it
    public static float gravityDirToggle = 1;
}

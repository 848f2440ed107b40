/*
 * Lets foreach and LINQ treat a Transform's direct children as a typed sequence, without
 * grandchildren.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
    // The transform's direct children
    public static IEnumerable<Transform> Children(this Transform transform)
    {
        foreach (Transform child in transform)
        {
            yield return child;
        }
    }
}

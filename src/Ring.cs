/*
 * Gathers the child Platforms of a ring, sorts them by main and then sub ID into a circular list,
 * then numbers them from 0 in that order and has each one look up its neighbours in the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Ring : MonoBehaviour
{
    [SerializeField] protected int _ringID;
    public int ringID { get { return _ringID; } }

    public CircularLinkedList<Platform> platforms = new CircularLinkedList<Platform>();

    private void Awake()
    {
        // The ID is the number after the "Ring " prefix of this object's own name.
        if (!int.TryParse(transform.name.Substring(5), out _ringID))
        {
            Debug.LogError("Ring ID could not be parsed. Ensure each ring GameObject has the following format: 'Ring <num>'");
        }

        List<Transform> platformsFound = transform.Children().Where(x => x.name.Contains("Platform ")).ToList();
        foreach(Transform t in platformsFound)
        {
            platforms.AddLast(t.GetComponent<Platform>());
        }

        // Sorting yields a List, so the circular list is rebuilt from it in sorted order.
        List<Platform> sortedPlatforms = platforms.OrderBy(m => m.platformMainID).ThenBy(s => s.platformSubID).ToList();
        platforms = new CircularLinkedList<Platform>();
        foreach(Platform p in sortedPlatforms)
        {
            platforms.AddLast(p);
        }

        int platformIndexID = 0;
        foreach(Platform p in platforms)
        {
            // The index is set before setAdjacentPlatforms because that call looks the platform up
            // by it.
            p.platformIndexID = platformIndexID;
            p.setAdjacentPlatforms(this);
            platformIndexID += 1;
        }
    }
}

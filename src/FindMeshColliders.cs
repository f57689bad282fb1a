/*
 * Sorts every MeshCollider that FindObjectsOfType returns into six public arrays. Because the
 * class runs in edit mode, ticking the find flag in the Inspector makes the next Update clear the
 * flag and call Find, so each tick runs exactly one scan. Find splits colliders into trigger or
 * physical and into convex or not, then rebuilds all six arrays from scratch.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class FindMeshColliders : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // The flag is reset before the scan, so one tick gives a single scan and not one scan per
        // frame.
        if (find)
        {
            find = false;
            Find();
        }
    }

    private void Find()
    {
        MeshCollider[] t_coliders = FindObjectsOfType<MeshCollider>();
        List<MeshCollider> l_all = new List<MeshCollider>();
        List<MeshCollider> l_convex = new List<MeshCollider>();
        List<MeshCollider> l_allTriggers = new List<MeshCollider>();
        List<MeshCollider> l_convexTriggers = new List<MeshCollider>();
        List<MeshCollider> l_allPhysical = new List<MeshCollider>();
        List<MeshCollider> l_convexPhysical = new List<MeshCollider>();

        // Each collider goes into l_all and into exactly one of the trigger or physical lists, and
        // a convex collider also goes into the matching convex list. For example, a convex trigger
        // ends up in all, convex, allTriggers and convexTriggers.
        foreach (MeshCollider col in t_coliders)
        {
            // Colliders
            l_all.Add(col);

            // Convex
            if (col.convex)
            {
                l_convex.Add(col);
            }

            if (col.isTrigger)
            {
                // Trigger
                l_allTriggers.Add(col);
                if (col.convex)
                {
                    l_convexTriggers.Add(col);
                }
            }
            else
            {
                // Physical
                l_allPhysical.Add(col);
                if (col.convex)
                {
                    l_convexPhysical.Add(col);
                }
            }
        }

        // The arrays are replaced, not appended to, so colliders that no longer exist drop out on
        // the next scan. If no colliders are found, all six arrays become empty.
        array_allMeshes = l_all.ToArray();
        array_convexMeshes = l_convex.ToArray();
        array_allTriggers = l_allTriggers.ToArray();
        array_convexTriggers = l_convexTriggers.ToArray();
        array_allPhysical = l_allPhysical.ToArray();
        array_convexPhysical = l_convexPhysical.ToArray();
    }

    public bool find;

    public MeshCollider[] array_allMeshes;
    public MeshCollider[] array_convexMeshes;
    public MeshCollider[] array_allTriggers;
    public MeshCollider[] array_convexTriggers;
    public MeshCollider[] array_allPhysical;
    public MeshCollider[] array_convexPhysical;
}

/*
 * Collects the direct children of this object as waypoints in Awake and hands out random waypoint
 * positions. Two variants prefer a point far from, or near to, a given position. Each makes ten
 * random draws and falls back to an unconstrained random pick when no draw qualifies.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyWaypoints : MonoBehaviour
{
    public List<Transform> Waypoints = new List<Transform>();
    
    void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var waypoint = transform.GetChild(i);
            Waypoints.Add(waypoint);
        }
    }

    public Vector3 GetRandomWaypoint()
    {
        // The int overload of Random.Range excludes the upper bound, so index is in 0..Count-1. An
        // empty list makes the indexer throw.
        var index = Random.Range(0, Waypoints.Count);
        return Waypoints[index].position;
    }

    public Vector3 GetRandomWaypointFarAway(Vector3 pos, float minDist = 50f)
    {
        var tries = 10;
        for (int i = 0; i < tries; i++)
        {
            var p = GetRandomWaypoint();
            // A distance exactly equal to minDist counts as far enough.
            var tooCloseToCurPos = Vector3.Distance(pos, p) < minDist;
            if (!tooCloseToCurPos)
            {
                return p;
            }
        }
        
        Debug.Log("Didn't find far away waypoint, giving up and returning random point");
        // The fallback ignores minDist, so the point returned can be close.
        return GetRandomWaypoint();
    }

    public Vector3 GetRandomWaypointClose(Vector3 pos, float maxDist = 50f)
    {
        var tries = 10;
        for (int i = 0; i < tries; i++)
        {
            var p = GetRandomWaypoint();
            // A distance exactly equal to maxDist counts as close enough.
            var tooFarFromCurPos = Vector3.Distance(pos, p) > maxDist;
            if (!tooFarFromCurPos)
            {
                return p;
            }
        }
        
        Debug.Log("Didn't find a clost waypoint, giving up and returning random point");
        return GetRandomWaypoint();
    }
    
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}

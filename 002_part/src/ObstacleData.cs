/*
 * Holds an obstacle's asset name, position and rotation, which callers can read, and only the
 * constructor assigns them.
 */
using UnityEngine;

public class ObstacleData
{
    public ObstacleData(string name, Vector3 position, Vector3 rotation)
    {
        ObstacleAssetName = name;
        Position = position;
        Rotation = rotation;
    }

    public string ObstacleAssetName { get; private set; }
    public Vector3 Position { get; private set; }
    public Vector3 Rotation { get; private set; }
}

/*
 * A serializable record of a 2D coordinate with a 3D scale and rotation, all set together by its
 * one constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class transformConfigBuild
{
    public Vector2 coord;
    public Vector3 scale;
    public Vector3 rotation;

    public transformConfigBuild(Vector2 _coord, Vector3 _scale, Vector3 _rotation)
    {
        coord = _coord;
        scale = _scale;
        rotation = _rotation;
    }
}

/*
 * Four gizmo shapes: a sphere and a cube, each in wire or solid form.
 */
using UnityEngine;

namespace ExitGames.Client.GUI
{
    public enum GizmoType
    {
        WireSphere,
        Sphere,
        WireCube,
        Cube
    }
}

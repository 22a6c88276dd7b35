namespace ExitGames.Client.GUI
{
  using UnityEngine;


    /// <summary>
    /// For internal use only. Primitives to draw for debugging.
    /// </summary>
    public enum GizmoType
    {
        /// <summary>
        /// Wire and solid kinds alternate: even values are wire, odd values are solid.
        /// </summary>
        WireSphere,
        Sphere,
        WireCube,
        Cube,
    }
}

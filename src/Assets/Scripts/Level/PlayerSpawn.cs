/*
 * Marks the spawn point for the player whose ControllerMapping it holds, drawing a small magenta
 * cube there in the editor.
 */
using UnityEngine;
using WaveShooter.Controller;

namespace WaveShooter.Level
{
    public class PlayerSpawn : MonoBehaviour
    {
        public ControllerMapping ControllerMapping;

        void OnDrawGizmos()
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawCube(transform.position, Vector3.one * 0.2f);
        }
    }
}

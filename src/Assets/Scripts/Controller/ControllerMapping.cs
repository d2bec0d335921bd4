using UnityEngine;

namespace WaveShooter.Controller
{
    /// <summary>
    /// Per-player asset. Player and Game read it, so one asset stands for one player slot.
    /// </summary>
    public class ControllerMapping : ScriptableObject
    {
        //This asset is used to map the controlls on different controllers to names in the actual game

        public string Horizontal;
        /// <summary>
        /// The axis and button strings are passed straight to Input.GetAxis, so they must match
        /// axis names set up in the Input Manager.
        /// </summary>
        public string Verticle;
        public string AimHorizontal;
        public string AimVerticle;
        public string Fire;
        /// <summary>
        /// Looked up with LayerMask.NameToLayer when the player is spawned.
        /// </summary>
        public string PlayerLayer;

        /// <summary>
        /// Limits which layers the player's attack raycasts can hit.
        /// </summary>
        public LayerMask AttackLayerMask;
        public Color Color;

        /// <summary>
        /// Not serialized, so it is not stored in the asset. Game.Start sets it to 5 every time the
        /// level loads.
        /// </summary>
        [System.NonSerialized]
        public int Score;
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WaveShooter.Controller;

namespace WaveShooter.Level
{
    /// <summary>
    /// Per-scene wave controller. Players find it by the root object name "/Game" and reach it with
    /// SendMessage.
    /// </summary>
    public class Game : MonoBehaviour
    {
        // ------------
        // Variables
        // ------------
        public static int MonstersKilled; // How much monsters have been killed

        /// <summary>
        /// Not used by the methods shown.
        /// </summary>
        public static int MonstersToKill; // How much monsters have to killed to win this wave

        public GameObject PlayerPrefab; // Instantiated if player is connected

        public ControllerMapping Player1Mapping; // Not the best way, but works

        public ControllerMapping Player2Mapping;

        public ControllerMapping Player3Mapping;

        public ControllerMapping Player4Mapping;

        public int WaveCount; // Current the n-th wave of the game

        private int _numAlivePlayers; // How much players are alive?

        // ------------
        // Methods
        // ------------
        private void Start() // Is executed when 3D Scene is loaded
        {
            // Each slot starts with 5 points, and every death of that slot's player subtracts one.
            Player1Mapping.Score = 5;
            Player2Mapping.Score = 5;
            Player3Mapping.Score = 5;
            Player4Mapping.Score = 5;
            StartWave(); // Start first wave
        }

        private void Update()
        {
        }

        /// <summary>
        /// Only mappings that have a matching PlayerSpawn in the scene get a player, so the scene's
        /// spawns decide how many players there are.
        /// </summary>
        private void StartWave() // Start Spawning Game
        {
            var allPlayers = new List<ControllerMapping>
            {
                Player1Mapping,
                Player2Mapping,
                Player3Mapping,
                Player4Mapping
            };
            var playerSpawns = FindObjectsOfType<PlayerSpawn>();

            foreach (var mapping in allPlayers)
            {
                // Matches by asset reference, so a spawn pointing at a different asset with the
                // same settings will not match.
                var spawn = playerSpawns.FirstOrDefault(p => p.ControllerMapping == mapping);
                if (spawn)
                {
                    // Spawned as a child of the spawn point, then detached and moved onto the
                    // spawn position just below.
                    var player = Instantiate(PlayerPrefab, spawn.transform, true);
                    _numAlivePlayers++;
                    // The name takes the first digit of the mapping asset's name, so asset names
                    // are expected to contain the slot number.
                    player.name = "Player" + mapping.name.FirstOrDefault(char.IsDigit);
                    player.GetComponent<Player>().ControllerMapping = mapping;
                    player.transform.parent = null;
                    player.transform.position = spawn.transform.position;
                    player.layer = LayerMask.NameToLayer(mapping.PlayerLayer); //Set player layer (collission)
                    //Set player color (arrow)
                    var arrowRenderer = player.transform.FindChild("Arrow").GetComponent<MeshRenderer>();
                    // Each player gets its own material copy, so one player's tint does not spread
                    // to the other arrows that share the original.
                    arrowRenderer.material = new Material(arrowRenderer.sharedMaterial);
                    arrowRenderer.material.SetColor("_TintColor", mapping.Color);
                }
            }
            var camera = GameObject.Find("PlayerCamera");
            if (!object.Equals(camera, null))
            {
                // The camera caches its player list, so it must be refreshed after spawning or it
                // keeps following the old players.
                camera.SendMessage("ReloadPlayers");
            }

            // Monster.KillMonster increments this static counter, so it is reset for every new
            // wave.
            MonstersKilled = 0;
        }

        public void EndWave()
        {
            var players = FindObjectsOfType<Player>();
            foreach (var p in players)
            {
                Destroy(p);
            }
            var monsters = FindObjectsOfType<Monster>();
            foreach (var m in monsters)
            {
                Destroy(m.gameObject);
            }
            var camera = GameObject.Find("/PlayerCamera");
            camera.SendMessage("ReloadPlayers");
        }

        /// <summary>
        /// Reached through SendMessage from Player.Update when a player falls below DeadHeight.
        /// </summary>
        public void KillPlayer(ControllerMapping player)
        {
            player.Score--;
            _numAlivePlayers--;
            // The wave restarts only when every player spawned in this wave is gone. The counter
            // then ends at 0, and StartWave counts it up again.
            if (_numAlivePlayers == 0)
            {
                EndWave(); // End wave -> Start new wave
                StartWave();
            }
        }
    }
}

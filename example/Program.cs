// Unity's part as host of WaveShooter: settings, assets, prefabs, scenes, controller input and the frame loop.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using WaveShooter.Controller;
using WaveShooter.Level;

namespace WaveShooter.Example
{
    public static class Program
    {
        public static void Start() // Unity's settings, assets, prefabs and scenes, then the engine's start
        {
            // Layer 12 is the monsters' layer: the monster prefab is put on it below, and bit 12
            // of each player's attack mask selects it.
            LayerMask.Names[12] = "Monster";
            // Covers x and z from -10 to 10 at height 0; Engine.OnFloor tests against it, so a
            // body that moves past an edge starts to fall, and a NavMeshAgent is held inside it.
            Engine.Floor = new Rect(-10, -10, 20, 20); // the arena and its NavMesh

            var colors = new[] { Color.red, Color.blue, Color.green, Color.yellow };
            // One mapping for each controller, 1 to 4; the axis names it holds, such as
            // P1Horizontal, are the names a Step line sets with AXIS=VALUE.
            var mappings = Enumerable.Range(1, 4).Select(i =>
            {
                var m = ScriptableObject.CreateInstance<ControllerMapping>();
                m.name = "Player" + i;
                m.Horizontal = "P" + i + "Horizontal";
                m.Verticle = "P" + i + "Verticle";
                m.AimHorizontal = "P" + i + "AimHorizontal";
                m.AimVerticle = "P" + i + "AimVerticle";
                m.Fire = "P" + i + "Fire";
                // Names the layer and stores the same name in the mapping in one chained
                // assignment: i = 1 gives layer 8, named Player1.
                m.PlayerLayer = LayerMask.Names[7 + i] = "Player" + i; // layers 8-11
                // 0x1F00 sets bits 8 to 12, the four player layers and Monster; 7 + i is added
                // before the shift, so for i = 1 the bit 1 << 8 is cleared, leaving 0x1E00, layers
                // 9 to 12.
                m.AttackLayerMask = new LayerMask { value = 0x1F00 & ~(1 << 7 + i) }; // the monsters and the other players
                m.Color = colors[i - 1];
                return m;
            }).ToArray();

            // Each prefab stays inactive, so the frame loop leaves it alone, and Instantiate makes
            // the live copies; at the fixed 1/60 s frame, a lifetime of 0.3 s lasts 18 frames.
            var attack = Prefab("Attack");
            attack.AddComponent<AttackWave>().AttackLifeTime = 0.3f;
            attack.AddComponent<ParticleSystem>();

            var player = Prefab("Player");
            var script = player.AddComponent<Player>();
            script.AttackParticleSystem = attack;
            script.PlayerSpeed = 25;
            script.PushForce = 10;
            player.AddComponent<Rigidbody>().drag = 5;
            player.AddComponent<Animator>();
            // The Arrow child carries a material whose _TintColor Print reads back for each
            // player.
            var arrow = new GameObject("Arrow");
            arrow.transform.parent = player.transform;
            arrow.AddComponent<MeshRenderer>().material = new Material();

            var monster = Prefab("Monster");
            monster.layer = 12;
            monster.AddComponent<NavMeshAgent>().speed = 2;
            monster.AddComponent<Rigidbody>().drag = 3;
            monster.AddComponent<Animator>();
            monster.AddComponent<Monster>();

            // A builder runs only when a load of its scene is queued and a frame ends, so this
            // runs once something loads Level, not here.
            Engine.Scenes["Level"] = () =>
            {
                var game = new GameObject("Game").AddComponent<Game>();
                game.PlayerPrefab = player;
                game.Player1Mapping = mappings[0];
                game.Player2Mapping = mappings[1];
                game.Player3Mapping = mappings[2];
                game.Player4Mapping = mappings[3];
                // Player1 spawns at x = -3 and Player2 at x = 3, both at the origin's height and
                // depth.
                Spawn(mappings[0], -3); // no spawns for Player3 and Player4 in this level
                Spawn(mappings[1], 3);
                var spawner = new GameObject("MonsterSpawner");
                // The spawner sits 8 along z, near the far edge of the floor.
                spawner.transform.position = new Vector3(0, 0, 8);
                spawner.AddComponent<MonsterSpawner>().MonsterPrefab = monster;
                var camera = new GameObject("PlayerCamera");
                camera.transform.position = new Vector3(0, 20, 0);
                camera.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0)); // looking down
                camera.AddComponent<Camera>();
                camera.AddComponent<PlayerCamera>();
            };
            // The GUI scene adds only the PlayerActivate object.
            Engine.Scenes["LevelGUI"] = () => new GameObject("LevelGUI").AddComponent<PlayerActivate>();
            // Must come last: it calls every [RuntimeInitializeOnLoadMethod] method in the game's
            // assembly and then ends a frame, which loads any scene those methods queued, so the
            // builders and prefabs above have to exist by then.
            Engine.Start(typeof(GameManager).Assembly);
        }

        static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            // Find, FindObjectsOfType and the frame loop skip an inactive object; Instantiate sets
            // activeSelf on the copy.
            prefab.SetActive(false); // not in the scene
            return prefab;
        }

        static void Spawn(ControllerMapping mapping, float x)
        {
            // The spawn object is named after the mapping plus Spawn, so Player1 gets
            // Player1Spawn.
            var spawn = new GameObject(mapping.name + "Spawn");
            spawn.transform.position = new Vector3(x, 0, 0);
            spawn.AddComponent<PlayerSpawn>().ControllerMapping = mapping;
        }

        public static void Main()
        {
            // Input values are then parsed, and printed numbers formatted, with '.' as the decimal
            // point whatever the machine's locale.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Start();
            string line;
            // Runs one Step for each line until input ends.
            while ((line = Console.ReadLine()) != null)
            {
                Step(line);
            }
        }

        /// <summary>
        /// Example: 30 P1Horizontal=-1 sets that axis, runs 30 frames, then prints the state; the
        /// axis keeps its value through later lines until it is set again.
        /// </summary>
        public static void Step(string line) // FRAMES [AXIS=VALUE ...]
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var inputs = words.Skip(1).Select(w => w.Split('=')).ToList();
            // Any bad part rejects the whole line before anything is applied: a missing, negative
            // or non-numeric frame count, a pair without exactly one '=', or a value that is not a
            // float. A count of 0 is accepted and only sets the inputs and prints.
            if (words.Length == 0 || !uint.TryParse(words[0], out var frames) ||
                inputs.Any(p => p.Length != 2 || !float.TryParse(p[1], out _)))
            {
                Console.WriteLine("usage: FRAMES [AXIS=VALUE ...]");
                return;
            }
            // Inputs are set before the frames run, so the first of those frames already sees the
            // new values.
            inputs.ForEach(p => Engine.SetInput(p[0], float.Parse(p[1])));
            for (var i = 0; i < frames; i++)
            {
                Engine.Frame();
            }
            Print();
        }

        static void Print()
        {
            // One line for each live player, in the order the engine lists its objects.
            foreach (var p in UnityEngine.Object.FindObjectsOfType<Player>())
            {
                var t = p.transform;
                var c = t.FindChild("Arrow").GetComponent<MeshRenderer>().material.GetColor("_TintColor");
                // facing is the y Euler angle, 0 to 360 degrees, rounded to whole degrees.
                Console.WriteLine($"{p.gameObject.name} layer {LayerMask.Names[p.gameObject.layer]} at {Show(t.position)} facing {t.rotation.eulerAngles.y:0}" +
                    $" scale {t.localScale.x:0.00} score {p.ControllerMapping.Score} arrow {c.r:0.##},{c.g:0.##},{c.b:0.##}");
            }
            foreach (var m in UnityEngine.Object.FindObjectsOfType<Monster>())
            {
                Console.WriteLine($"Monster at {Show(m.transform.position)} agent {(m.GetComponent<NavMeshAgent>().enabled ? "on" : "off")}");
            }
            // Relies on the Level scene being loaded: with no live PlayerCamera, Find gives null
            // and the next line throws.
            var camera = GameObject.Find("PlayerCamera");
            Console.WriteLine($"MonstersKilled {Game.MonstersKilled}\nCamera at {Show(camera.transform.position)} size {camera.GetComponent<Camera>().orthographicSize:0.00}");
        }

        static string Show(Vector3 v) => $"({v.x:0.00}, {v.y:0.00}, {v.z:0.00})";
    }
}

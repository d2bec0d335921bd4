// The game's jobs, run through the example as a player types to it.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using WaveShooter.Example;
using WaveShooter.Level;
using Xunit;

namespace WaveShooter.Tests
{
    public class GameTests // one class, so its tests, sharing the engine's static state, run one at a time
    {
        public GameTests() // each test starts the game afresh and runs its first frame
        {
            Program.Start();
            Program.Step("1");
        }

        static void Run(string line) => Program.Step(line);
        /// <summary>
        /// Throws if no live object has the name, since GameObject.Find then gives null.
        /// </summary>
        static Transform Find(string name) => GameObject.Find(name).transform;
        static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

        [Fact]
        public void StartSpawnsPlayer1AndPlayer2AtTheirSpawnsOnly()
        {
            // Only Player1 and Player2 have spawns in the Level scene, so only those two are
            // checked.
            foreach (var spawn in All<PlayerSpawn>())
            {
                var mapping = spawn.ControllerMapping;
                var player = GameObject.Find(mapping.name);
                Assert.Equal(spawn.transform.position, player.transform.position);
                Assert.Equal(mapping.PlayerLayer, LayerMask.Names[player.layer]);
                Assert.Equal(mapping.Color, player.transform.FindChild("Arrow").GetComponent<MeshRenderer>().material.GetColor("_TintColor"));
                // Each mapping starts the level with 5 points.
                Assert.Equal(5, mapping.Score);
            }
            // Sorted, because FindObjectsOfType follows the engine's object order.
            Assert.Equal(new[] { "Player1", "Player2" }, All<Player>().Select(p => p.gameObject.name).OrderBy(n => n));
        }

        [Fact]
        public void FallenPlayersLoseAPointAndANewWaveStartsWhenTheLastIsDown()
        {
            // 600 frames at 1/60 s are 10 seconds.
            Run("600"); // the spawner has released all its monsters
            var player1 = GameObject.Find("Player1");
            var player2 = GameObject.Find("Player2");
            var mapping1 = player1.GetComponent<Player>().ControllerMapping;
            // Player1 starts at x = -3 and walks left toward the floor's edge at x = -10, then
            // past it.
            Run("360 P1Horizontal=-1");
            Assert.InRange(player1.transform.localScale.x, 0.01f, 0.99f); // falling, it shrinks
            Run("300");
            // A destroyed object converts to false.
            Assert.False(player1);
            Assert.Equal(4, mapping1.Score); // Player2 is up, so the wave goes on
            // Player2 has stayed at its spawn, x = 3; compared to two decimal places.
            Assert.Equal(3, Find("PlayerCamera").position.x, 2); // following Player2 alone
            // Player1's axis is reset, so that once respawned it stays on its spawn as checked
            // below, while Player2 walks right off the floor.
            Run("400 P1Horizontal=0 P2Horizontal=1");
            Run("150 P2Horizontal=0");
            Assert.False(player2);
            Assert.Empty(All<NavMeshAgent>()); // the old wave's monsters are gone
            Assert.Equal(new Vector3(-3, 0, 0), Find("Player1").position);
            Assert.Equal(new Vector3(3, 0, 0), Find("Player2").position);
            Assert.All(All<Player>(), p => Assert.Equal(4, p.ControllerMapping.Score));
        }

        [Fact]
        public void AxesMoveAndTurnThePlayer()
        {
            var player = Find("Player1");
            Run("60 P1Verticle=-1 P1AimVerticle=-1"); // up, as on a gamepad
            Assert.True(player.position.z > 2);
            // forward is the rotation applied to +z, compared to three decimal places.
            Assert.Equal(1, player.forward.z, 3);
            Run("60 P1Verticle=0 P1AimVerticle=0 P1Horizontal=1 P1AimHorizontal=1");
            // Starting from x = -3, the player has gone more than 2 units in one second.
            Assert.True(player.position.x > -1);
            Assert.Equal(1, player.forward.x, 3);
        }

        [Fact]
        public void AttackStunsAndPushesWhatIsInFrontOncePerTimeout()
        {
            var prefab = All<MonsterSpawner>()[0].MonsterPrefab;
            // Player1 stands at x = -3; aimed along +x, front at x = -1.5 is ahead of it and
            // behind at x = -5 is at its back.
            var front = Object.Instantiate(prefab, new Vector3(-1.5f, 0, 0), Quaternion.identity);
            var behind = Object.Instantiate(prefab, new Vector3(-5, 0, 0), Quaternion.identity);
            var player2 = Find("Player2");
            // Player2 is put ahead of Player1 too, 0.5 off the line along z, to check that players
            // are pushed as well.
            player2.position = new Vector3(-1, 0, -0.5f);
            // Aim is set a frame before Fire, so the attack goes along +x; Fire turning nonzero in
            // the next frame is what GetButtonDown reports as a press.
            Run("1 P1AimHorizontal=1");
            Run("1 P1Fire=1");
            Assert.Single(All<AttackWave>());
            Assert.False(front.GetComponent<NavMeshAgent>().enabled);
            Assert.True(behind.GetComponent<NavMeshAgent>().enabled);
            Assert.True(player2.GetComponent<Rigidbody>().velocity.x > 0); // pushed, with no Stun
            // Half a second, more than the 0.3 s AttackLifeTime; Fire is still 1 from the earlier
            // line.
            Run("30");
            Assert.Empty(All<AttackWave>()); // gone, and Fire held does not attack yet
            Assert.True(front.transform.position.x > 0);
            // 71 frames after the first attack, about 1.18 s.
            Run("40");
            Assert.Single(All<AttackWave>()); // again after AttackTimeout
        }

        [Fact]
        public void SpawnerReleasesItsMonstersOneATimeout()
        {
            // One monster is out after the first frame.
            Assert.Single(All<Monster>());
            Run("50");
            // 50 frames later a second one is out.
            Assert.Equal(2, All<Monster>().Length);
            Run("600");
            Assert.Equal(All<MonsterSpawner>()[0].CountToSpawn, All<Monster>().Length);
        }

        [Fact]
        public void MonstersChaseTheNearestPlayer()
        {
            var player2 = Find("Player2");
            // Measured from the spawner at (0, 0, 8), Player2 at (6, 0, 6) is about 6.3 away and
            // Player1 at (-3, 0, 0) about 8.5, so Player2 is the nearer.
            player2.position = new Vector3(6, 0, 6);
            Run("1");
            var monster = All<Monster>()[0].transform;
            var before = Vector3.Distance(monster.position, player2.position);
            Run("60");
            // In 60 frames an agent of speed 2 covers at most 2 units; the test asks for more than
            // 1.5.
            Assert.True(Vector3.Distance(monster.position, player2.position) < before - 1.5f);
        }

        [Fact]
        public void StunnedMonsterRecoversOnTheArenaAndIsKilledOffIt()
        {
            // After 60 frames the spawner has released a second monster.
            Run("60");
            var onFloor = All<Monster>()[0];
            var offArena = All<Monster>()[1];
            // x = 12 is past the floor's edge at x = 10, so this one falls.
            offArena.transform.position = new Vector3(12, 0, 0);
            onFloor.Stun();
            offArena.Stun();
            Assert.False(onFloor.GetComponent<NavMeshAgent>().enabled);
            // 125 frames are about 2.08 s.
            Run("125");
            Assert.True(onFloor.GetComponent<NavMeshAgent>().enabled);
            // The kill is counted by now, before the fallen body is removed, and its removal later
            // adds none.
            Assert.Equal(1, Game.MonstersKilled);
            Run("300");
            Assert.False(offArena); // gone once below -10
            Assert.Equal(1, Game.MonstersKilled);
        }

        [Fact]
        public void CameraCentresOnTheLivingPlayersAndFitsThem()
        {
            // With Player1 at (-3, 0, 0), the midpoint of the two in x and z is (2, 3), which the
            // camera takes from 20 above.
            Find("Player2").position = new Vector3(7, 0, 6);
            Run("180");
            Assert.Equal(new Vector3(2, 20, 3), Find("PlayerCamera").position);
            Assert.InRange(Find("PlayerCamera").GetComponent<Camera>().orthographicSize, 8.5f, 9f);
        }

        [Fact]
        public void FireReloadsTheLevelOnce()
        {
            var game = GameObject.Find("Game");
            Find("Player1").position = new Vector3(5, 0, 5);
            // Fire, with no player prefix, is an axis apart from P1Fire.
            Run("2 Fire=1"); // reloaded at the end of the first frame; the new Game starts in the second
            Assert.False(game);
            Assert.Equal(new Vector3(-3, 0, 0), Find("Player1").position);
            game = GameObject.Find("Game");
            Run("30");
            // Fire is still held from the earlier line.
            Assert.True(game); // holding Fire does not reload again
            // The GUI scene has not been loaded a second time.
            Assert.Single(All<PlayerActivate>());
        }
    }
}

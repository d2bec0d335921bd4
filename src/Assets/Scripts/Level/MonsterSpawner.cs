/*
 * Spawns CountToSpawn copies of MonsterPrefab at this object's position and rotation, one every
 * EnemySpawnTimeout seconds, starting when the object starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WaveShooter.Level
{
    public class MonsterSpawner : MonoBehaviour
    {
        public GameObject MonsterPrefab;
        public int CountToSpawn = 10;
        public float EnemySpawnTimeout = 0.8f;

        public void Start()
        {
            StartCoroutine(RunSpawner());
        }

        IEnumerator RunSpawner()
        {
            for (var i = 0; i < CountToSpawn; i++)
            {
                // spawn mob on spawner
                Instantiate(MonsterPrefab, transform.position, transform.rotation);
                // The wait comes after each spawn, so with the defaults monsters appear at 0, 0.8,
                // … 7.2 seconds.
                yield return new WaitForSeconds(EnemySpawnTimeout);
            }
        }
    }
}

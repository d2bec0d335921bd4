/*
 * Removes an attack effect after its animation time: Start launches a coroutine that waits
 * AttackLifeTime seconds, then destroys this game object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WaveShooter
{
    public class AttackWave : MonoBehaviour
    {
        public float AttackLifeTime; //How long does this wave last? (Animation time)

        void Start()
        {
            StartCoroutine(AttackAnimation());
        }

        IEnumerator AttackAnimation()
        {
            yield return new WaitForSeconds(AttackLifeTime);
            Destroy(gameObject);
        }
    }
}

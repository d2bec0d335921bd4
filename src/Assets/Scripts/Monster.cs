using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using WaveShooter.Level;

namespace WaveShooter
{
    /// <summary>
    /// Chases the nearest living player with its NavMeshAgent. When stunned the agent is off, and
    /// when killed it falls under its own simulated gravity.
    /// </summary>
    [RequireComponent(typeof(NavMeshAgent))]
    public class Monster : MonoBehaviour
    {
        private NavMeshAgent _agent; // Self Reference

        private Player _targetPlayer; // Target to follow
        private Animator _animator;
        private Vector3 _velocity; // Used for falling after it gets killed

        private bool _isStunned;
        private bool _killed;

        private float _stunTime; // At which time was the monster stunned?
        public float StunTime = 2f; // How long can be monster stunned?
        

        void Start()
        {
            _agent = GetComponent<NavMeshAgent>();
            StartCoroutine(FindNearestPlayer());
            _animator = GetComponentInChildren<Animator>();
        }

        void Update()
        {
            //Set animation
            Vector3 velocity = _agent.velocity;
            Vector3 horizontalVelocity = new Vector3(velocity.x, 0, velocity.z);
            _animator.SetFloat("RunSpeed", horizontalVelocity.magnitude);

            // Only moves the agent while it is enabled, so a stunned or killed monster keeps its
            // position.
            if (!object.Equals(_targetPlayer, null) && !_targetPlayer.IsDead && _agent.enabled)
            {
                _agent.destination = _targetPlayer.transform.position;
            }

            if (_killed) // Monster is killed -> use transform travel
            {
                // With the agent off, its position is moved by hand. Gravity is 9.82 units/s², so
                // after 1 s the monster has fallen about 4.9 units.
                _agent.enabled = false;
                _velocity += Vector3.down * Time.deltaTime * 9.82f;
                transform.position += _velocity * Time.deltaTime;
            }

            // The stun lasts StunTime seconds from the last Stun call. A new hit during the stun
            // starts the timer again.
            if (_isStunned && _stunTime + StunTime < Time.time) //Enable Monster if monster ist stunned and stun is over
            {
                Debug.Log("ReEnable");
                _isStunned = false;
                _agent.enabled = true;
                try
                {
                    // Fallback, if NavMesh is not available
                    if (!_agent.isOnNavMesh)
                    {
                        KillMonster();
                    }
                }
                catch
                {
                    // Any exception while re-enabling the agent is handled the same way as being
                    // off the mesh.
                    KillMonster();
                }
            }
        }

        /// <summary>
        /// Counts toward Game.MonstersKilled, and the flag makes it fall from now on.
        /// </summary>
        private void KillMonster()
        {
            _agent.enabled = false;
            _killed = true;
            Game.MonstersKilled++;
        }

        /// <summary>
        /// Retargets every 2 seconds instead of every frame. When no living player is left, the
        /// target is cleared.
        /// </summary>
        IEnumerator FindNearestPlayer() // Resets the TargetPlayer variable to nearest player repeadtly
        {
            // This loop also removes the monster. A killed monster drops below -10 after about 1.4
            // s, so it is destroyed at the next 2-second check.
            while (transform.position.y > -10) // As long as monsters is not underneath map.
            {
                var position = transform.position;
                var nearestPlayer =
                    FindObjectsOfType<Player>()
                        .Where(p => !p.IsDead)
                        .OrderBy(p => Vector3.Distance(p.transform.position, position))
                        .FirstOrDefault();
                if (!object.Equals(nearestPlayer, null))
                {
                    _targetPlayer = nearestPlayer;
                }
                else // No player found
                {
                    _targetPlayer = null;
                }
                yield return new WaitForSeconds(2);
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Has no effect on a monster that is already killed. Player.Attack sends it with
        /// SendMessage.
        /// </summary>
        public void Stun()
        {
            if (!_killed)
            {
                _agent.enabled = false;
                _isStunned = true;
                _stunTime = Time.time;
                Debug.Log("Stunned!");
            }
        }
    }
}

/*
 * Drives one player from the input axes named in its ControllerMapping. Update picks a state by
 * height each frame: below DeadHeight the player is marked dead, the Game and PlayerCamera objects
 * are messaged and the object destroyed; between FallHeight and DeadHeight it shrinks; otherwise
 * it moves, aims and may attack. An attack spawns an effect, casts a fan of five rays, stuns and
 * pushes what they hit, and a coroutine blocks new attacks until AttackTimeout has passed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using WaveShooter.Controller;

namespace WaveShooter
{
    public class Player : MonoBehaviour
    {
        public GameObject AttackParticleSystem;

        [HideInInspector]
        public bool IsDead;

        public ControllerMapping ControllerMapping;

        /// <summary>
        /// Attack triggers when the absolute Fire axis value exceeds this, so at 0 any nonzero
        /// input attacks.
        /// </summary>
        public float TriggerThreshold = 0f;
        private Rigidbody _rigidbody;

        private bool _isAttacking; // Prevent multiple attacks in a row
        private Animator _animator;

        public float PlayerSpeed = 1f;
        public float FallHeight = -8; // At which height does the player start falling?
        public float DeadHeight = -30; // At which height is the player considered dead?
        public float AttackTimeout = 1f;
        public int PushForce = 3;
        public float UpPushMultiplier = 0.6f;

        void OnEnable()
        {
            _rigidbody = GetComponent<Rigidbody>();
            _animator = GetComponentInChildren<Animator>();
        }

        void Update()
        {
            //Set animation
            Vector3 velocity = _rigidbody.velocity;
            Vector3 horizontalVelocity = new Vector3(velocity.x, 0, velocity.z);
            _animator.SetFloat("RunSpeed", horizontalVelocity.magnitude);

            // Tested before FallHeight because DeadHeight lies lower and must win.
            if (transform.position.y < DeadHeight)
            {
                IsDead = true;
                var game = GameObject.Find("/Game");
                // Passes the mapping so Game can lower that player's score; the camera reload then
                // leaves this player out because IsDead is already set.
                game.SendMessage("KillPlayer", ControllerMapping);
                GameObject.Find("/PlayerCamera").SendMessage("ReloadPlayers");
                Destroy(gameObject);
            }
            else if (transform.position.y < FallHeight)
            {
                // With the defaults (-8, -30), y = -8 gives -16 / -38 ≈ 0.42 and y = -30 gives 1,
                // so the scale below goes from about 0.58 down to 0.
                float fallProgress = (transform.position.y + FallHeight)/(DeadHeight + FallHeight);
                float scale = Mathf.Lerp(1, 0, fallProgress);
                transform.localScale = Vector3.one*scale;
                _rigidbody.drag = 0; // Avoid weird movement
            }
            else
            {
                DoPlayerMovement();
                if (Mathf.Abs(Input.GetAxis(ControllerMapping.Fire)) > TriggerThreshold)
                {
                    Attack();
                }
            }
        }

        private void DoPlayerMovement()
        {
            // Vertical input is negated to map onto world Z; force grows with deltaTime and
            // PlayerSpeed.
            var playerForce = new Vector3(Input.GetAxis(ControllerMapping.Horizontal), 0, -Input.GetAxis(ControllerMapping.Verticle));
            _rigidbody.AddForce(playerForce * Time.deltaTime * PlayerSpeed, ForceMode.Impulse); // Player moves

            var aimVector = new Vector3(-Input.GetAxis(ControllerMapping.AimHorizontal), -Input.GetAxis(ControllerMapping.AimVerticle), 0);
            // Only the yaw is replaced below; the other Euler angles keep their current values.
            var rotation = transform.localRotation.eulerAngles;
            aimVector.Normalize();


            // Vector3.Angle is unsigned, so the cross product's z sign restores the side; e.g.
            // aimVector (0,1,0) gives cross z = -1 and angle 90, so yaw = -90 + 90 = 0.
            var signedAngle = Vector3.Cross(Vector3.left, aimVector).z < 0 ? -1 : 1;
            rotation.y = signedAngle*Vector3.Angle(Vector3.left, aimVector) + 90;

            transform.localRotation = Quaternion.Euler(rotation); // Player rotates on aim
        }

        public void Attack()
        {
            // _isAttacking is cleared only by WaitForAttack, which makes this a cooldown.
            if (!_isAttacking && !object.Equals(AttackParticleSystem, null))
            {
                _isAttacking = true; // Prevent multiple preformes attacks

                StartCoroutine(WaitForAttack());
                var position = transform.position;
                // The effect is placed 6 units above the player with the player's rotation.
                var attack = Instantiate(AttackParticleSystem, position + Vector3.up*6, transform.rotation);
                var particles = attack.GetComponent<ParticleSystem>();
                if (!object.Equals(particles, null))
                {
                    var main = particles.main;
                    // Particle start rotation is in radians, hence the conversion of the yaw.
                    main.startRotation = new ParticleSystem.MinMaxCurve(transform.rotation.eulerAngles.y*Mathf.Deg2Rad);
                }

                //Cast rays in player direction
                position += Vector3.up;
                // Rays start one unit above the player and fan from -30 to 30 degrees in 15-degree
                // steps around world up, each 4 units long and limited to AttackLayerMask.
                var hit1 = TestRay(position, -30);
                var hit2 = TestRay(position, -15);
                var hit3 = TestRay(position, 0);
                var hit4 = TestRay(position, 15);
                var hit5 = TestRay(position, 30);

                var hits =
                    hit1.Concat(hit2).Concat(hit3).Concat(hit4).Concat(hit5).Distinct();
                foreach (var hit in hits)
                {
                    // DontRequireReceiver lets hit objects without a Stun method pass without an
                    // error.
                    hit.transform.SendMessage("Stun", SendMessageOptions.DontRequireReceiver);
                    // Push follows the facing plus an upward part; forward (0,0,1) gives
                    // (0,0.6,1), normalized ≈ (0,0.51,0.86), times PushForce 3 ≈ (0,1.54,2.57).
                    hit.rigidbody.AddForce((CenterVector + Vector3.up*UpPushMultiplier).normalized*PushForce,
                        ForceMode.Impulse);
                }
            }
        }

        RaycastHit[] TestRay(Vector3 pos, float angle)
        {
            var ray = new Ray(pos, GetOffsetVector(angle));
            // RaycastAll returns every collider along the ray, not only the first.
            var hits = Physics.RaycastAll(ray, 4f, ControllerMapping.AttackLayerMask.value);
            return hits;
        }

        Vector3 CenterVector
        {
            get { return transform.forward; }
        }

        Vector3 GetOffsetVector(float angle)
        {
            // Turns the facing direction about world up by the given degrees.
            return Quaternion.AngleAxis(angle, Vector3.up)*transform.forward;
        }

        IEnumerator WaitForAttack()
        {
            // Started inside Attack, so the cooldown counts from the moment of the attack.
            yield return new WaitForSeconds(AttackTimeout);
            _isAttacking = false;
        }

        /// <summary>
        /// The centre and ±30 lines use the 4-unit attack length; the yellow ±60 lines are only one
        /// unit long.
        /// </summary>
        private void OnDrawGizmos()
        {
            //Draw debug raycasts
            Gizmos.color = Color.green;
            var position = transform.position + Vector3.up;
            Gizmos.DrawLine(position, position + CenterVector*4);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(position, position + GetOffsetVector(-30)*4);
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(position, position + GetOffsetVector(-60));
            Gizmos.DrawLine(position, position + GetOffsetVector(60));
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(position, position + GetOffsetVector(30)*4);
        }
    }
}

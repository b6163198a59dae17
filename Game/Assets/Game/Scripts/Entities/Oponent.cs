/*
 * Drives a computer-controlled competitor on a circular stage whose radius is the static
 * Stage.StageSize, with positions measured from the world origin. Start scales size, mass, drag
 * and decision rate by _size and _difficulty, then begins with a random rest. Each Update, unless
 * the competitor is dead or resting, it checks for falling off, picks and chases a target seen
 * straight ahead, or heads for a random point near the center when idle or about to leave. The
 * flags _isAttacking and _isCentering, plus _target and _destination, are the shared state that
 * LookForTarget, Centerize, MoveTo and StopAttack switch between. Movement is only ever toggled on
 * the Turn component.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Game.Scripts.Gameplay;
using JellyTools.Extensions;
using UnityEngine;

namespace Assets.Game.Scripts.Entities
{
    [RequireComponent(typeof(Turn))]
    public class Oponent : MonoBehaviour
    {
        #region private fields

        private Turn _turnController;
        private Player _player;

        public PlayerName PlayerName;
        public LayerMask _collisionMask;

        [Range(0, 1)] [SerializeField] private float _difficulty;

        private float lastDistance = 100f;

        private Collider _collider;
        private Transform _target;
        private bool _isAttacking;
        private bool _isCentering;
        private Vector3 _destination;

        private float _decisionRate = 0.5f;
        private float _nextDecisionTime;
        private bool _isDead;

        #endregion

        public static Action<string, string, string> Died;
        public bool DebugBehavior;
        public string Name = "Steve";
        public bool IsResting;

        [Range(0, 2)] [SerializeField] private float _size = 1;
        private Vector3 lastPos;

        /// <summary>
        /// Iniciar referencias
        /// </summary>
        private void Awake()
        {
            _turnController = GetComponent<Turn>();
            _collider = GetComponent<Collider>();
            PlayerName = GetComponent<PlayerName>();
        }

        /// <summary>
        /// Configurar el objeto
        /// </summary>
        void Start()
        {
            _player = FindObjectOfType<Player>();
            transform.localScale = Vector3.one * _size;
            // Mass grows with the square of size and gets lighter at low difficulty: size 1 at
            // difficulty 0 gives 1 - 0.25 = 0.75, at difficulty 1 gives 1; size 2 at difficulty
            // 0.5 gives 4 - 0.25 = 3.75.
            _turnController.RB.mass = Mathf.Pow(_size, 2) + (-1 + _difficulty) * _size / 4f;
            _turnController.RB.drag *= _size;
            _turnController.CharacterSize = _size;

            // Higher difficulty shortens the rate: 0.5 at difficulty 0.5 becomes 0.275, and at
            // difficulty 1 it becomes 0.05, the floor applied next.
            _decisionRate = _decisionRate - _decisionRate * _difficulty * 0.9f;
            if (_decisionRate < 0.05f)
                _decisionRate = 0.05f;

            // The first idle check comes 0.8 to 1.5 seconds after start.
            _nextDecisionTime = Time.time + UnityEngine.Random.Range(0.8f, 1.5f);
            IsResting = true;
            // Update does nothing until this rest ends, 1.8 to 3.6 seconds in.
            StartCoroutine(StopResting(UnityEngine.Random.Range(1.8f, 3.6f)));
        }

        /// <summary>
        /// Ignored once dead, so a fallen competitor cannot be set moving again.
        /// </summary>
        public void SetMovement(bool movement)
        {
            if (_isDead)
            {
                return;
            }

            _turnController.SetMovement(movement);
        }

        public void SetDifficulty(float difficulty)
        {
            _difficulty = difficulty;
        }

        public void SetSize(float size)
        {
            _size = size;
        }

        /// <summary>
        /// Order matters: centering returns early, so while heading to a destination no attack or
        /// edge check runs.
        /// </summary>
        void Update()
        {
            if (_isDead || IsResting)
            {
                return;
            }

            // Die does not return here; the rest of this frame still runs, and later frames stop
            // on _isDead.
            if (transform.position.magnitude > Stage.StageSize)
            {
                Die();
            }

            if (!_isAttacking && !_isCentering)
            {
                LookForTarget();
            }

            // Only when not attacking; a stalled competitor picks a point within 70% of the stage
            // radius.
            if (!_isAttacking && CheckIfIdle())
            {
                _destination = RandomPointOnStage(0.7f);
                _isCentering = true;
                if (DebugBehavior)
                {
                    print("Was idle, now centering");
                }
            }

            if (_isCentering)
            {
                MoveTo(_destination);
                if (DebugBehavior)
                {
                    print("Is centering");
                }

                return;
            }

            if (_isAttacking)
            {
                AttackTarget();
            }

            var shouldCenter = PredictOutOfStage();
            // Centering starts when the edge is predicted or past 80% of the radius, e.g. beyond
            // 20 units on a stage of radius 25.
            if (shouldCenter || transform.position.magnitude > Stage.StageSize * 0.8f)
            {
                Centerize();
            }
        }

        /// <summary>
        /// Samples position every 2 to 3 seconds and reports idle when it moved less than 0.01
        /// since the last sample; lastPos starts at the origin, so the first sample compares
        /// against it.
        /// </summary>
        private bool CheckIfIdle()
        {
            if (Time.time > _nextDecisionTime)
            {
                _nextDecisionTime = Time.time + UnityEngine.Random.Range(2f, 3f);
                if (Vector3.Distance(lastPos, transform.position) < 0.01f)
                {
                    lastPos = transform.position;
                    return true;
                }
                else
                {
                    lastPos = transform.position;
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps its target until cleared. If none is held, it picks a random Turn inside the stage
        /// other than itself, and gives up for this frame if that pick is null.
        /// </summary>
        private void LookForTarget()
        {
            if (_target == null)
            {
                var possibleTargets =
                    FindObjectsOfType<Turn>().ToList()
                        .FindAll(
                            c => c.transform.position.magnitude < Stage.StageSize && c != _turnController);

                Turn target = possibleTargets.GetRandom();

                if (target != null)
                {
                    _target = target.transform;
                }
                else
                {
                    return;
                }
            }

            Vector3 dir = _target.position - transform.position;
            // The zero check avoids LookRotation on a zero vector. The aiming cone is 20 - 19 ×
            // difficulty degrees: 20° at 0, 10.5° at 0.5 and 1° at 1.
            if (dir != Vector3.zero &&
                Quaternion.Angle(transform.rotation, Quaternion.LookRotation(dir)) < 20f - 19f * _difficulty)
            {
                // Attacks only if the first ray hit is on layer 8; otherwise the target is dropped
                // so a new one is chosen next frame.
                var bumperInTheWay = ObjectInForwardLine(8);
                if (bumperInTheWay)
                {
                    if (DebugBehavior)
                    {
                        print("oponent found, attacking");
                    }

                    _isAttacking = true;
                    _isCentering = false;
                    _destination = _target.position;
                }
                else
                {
                    _target = null;
                    _isAttacking = false;
                }
            }
        }

        /// <summary>
        /// Casts 100 units along forward on _collisionMask from a point 8 forward-scales ahead and
        /// 2 units up. It is true only when the first hit is on the given layer and, if a tag is
        /// passed, carries that tag.
        /// </summary>
        private bool ObjectInForwardLine(int layer, string tag = null)
        {
            Ray ray = new Ray();
            ray.direction = transform.forward;
            ray.origin = transform.position + transform.forward * transform.lossyScale.z * 8 + Vector3.up * 2;

            if (DebugBehavior)
            {
                Debug.DrawRay(ray.origin, ray.direction * 100, Color.red, 0.3f);
            }

            Physics.IgnoreCollision(_collider, _collider);
            Physics.Raycast(ray, out var hit, 100, _collisionMask);
            if (hit.collider != null)
            {
                if (hit.collider.gameObject.layer == layer)
                {
                    if (tag != null)
                    {
                        return hit.collider.CompareTag(tag);
                    }

                    return true;
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Drives forward toward the target. It cancels and recenters when the target has moved
        /// more than 5 units from where the attack began (_destination) or is within 1 unit. The
        /// debug log casts an extra ray only when DebugBehavior is set.
        /// </summary>
        private void AttackTarget()
        {
            if (_target == null)
            {
                return;
            }

            if (DebugBehavior)
                print("Attacking");
            SetMovement(true);

            bool TargetOpenedDistance = Vector3.Distance(_destination, _target.position) > 5;
            bool TargetTooClose = Vector3.Distance(_target.position,
                transform.position) < 1;
            if (TargetOpenedDistance ||
                TargetTooClose)
            {
                if (DebugBehavior)
                    Debug.LogFormat(
                        "Canceling attack, Target excaped: {0}, Too close: {1}, Bumper on the way: {2}",
                        TargetOpenedDistance, TargetTooClose, ObjectInForwardLine(10, "Bumper"));
                StopAttack();
                Centerize();
            }
        }

        private bool PredictOutOfStage()
        {
            // Remaining distance to the edge minus half the speed: radius 30, distance 26 and
            // speed 10 give 30 - 26 - 5 = -1, so it predicts leaving.
            float timeToOut = Stage.StageSize -
                              transform.position.magnitude -
                              _turnController.RB.velocity.magnitude / 2f;
            // A held target with a layer-8 object ahead suppresses the prediction, so the chase is
            // not interrupted.
            if (_target != null && ObjectInForwardLine(8))
            {
                return false;
            }

            if (timeToOut >= 0)
            {
                return false;
            }

            return true;
        }

        private void Centerize()
        {
            // This guard keeps the destination from being re-rolled every frame while already
            // centering.
            if (_isCentering)
            {
                return;
            }

            if (DebugBehavior)
            {
                print("Centering");
            }

            // Picks a point within 30% of the radius and cancels the attack; _target is kept.
            _destination = RandomPointOnStage(0.3f);

            _isCentering = true;
            _isAttacking = false;
        }

        private Vector3 RandomPointOnStage(float size)
        {
            // Scales a unit-sphere point and flattens y, so the result lies within size ×
            // StageSize of the origin horizontally.
            Vector3 point = UnityEngine.Random.insideUnitSphere * (Stage.StageSize * size);
            point.y = 0;
            return point;
        }

        /// <summary>
        /// Speeds up only when facing within 10° of the destination and stops when more than 90°
        /// off; in between the previous movement state stays.
        /// </summary>
        private void MoveTo(Vector3 dest)
        {
            var destDir = Quaternion.LookRotation(dest - transform.position, Vector3.up);

            if (Quaternion.Angle(transform.rotation, destDir) < 10)
            {
                SetMovement(true);
            }
            else if (Quaternion.Angle(transform.rotation, destDir) > 90)
            {
                SetMovement(false);
            }

            // Arrival is within 5 units, or a Bumper-tagged object on layer 10 is ahead. Clearing
            // both flags lets the next Update look for targets again.
            if (Vector3.Distance(transform.position, dest) < 5 || ObjectInForwardLine(10, "Bumper"))
            {
                SetMovement(false);

                _isCentering = false;
                _isAttacking = false;
                if (DebugBehavior)
                {
                    print("Arrived destination, stop centering");
                }
            }
        }

        private void StopAttack()
        {
            SetMovement(false);
            _target = null;
            _isAttacking = false;
        }

        /// <summary>
        /// Guarded so Died fires once, passing the last toucher's tag and name and this
        /// competitor's own name.
        /// </summary>
        private void Die()
        {
            if (_isDead)
            {
                return;
            }

            _turnController.SetMovement(false);
            _isDead = true;
            Died.Invoke(_turnController.LastTouchedCompetitorTag, _turnController.LastTouchedCompetitorName,
                PlayerName.Name);
        }

        /// <summary>
        /// Ignored while already resting, so rest coroutines never stack. Duration shrinks with
        /// difficulty: 0.5 at difficulty 0.6 becomes 0.2.
        /// </summary>
        public void Rest(float duration = 0.5f)
        {
            if (IsResting)
            {
                return;
            }

            IsResting = true;
            duration = duration - (duration * _difficulty);
            StartCoroutine(StopResting(duration));
        }

        private IEnumerator StopResting(float delay)
        {
            yield return new WaitForSeconds(delay);
            IsResting = false;
        }
    }
}

using Assets.Game.Scripts.Entities;
using Assets.Game.Scripts.Logic;
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    /// <summary>
    /// Drives the car forward while moving and turns it in place about y while not.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Turn : MonoBehaviour
    {
        public Rigidbody RB;
        public float CharacterSize = 1;
        public string LastTouchedCompetitorTag;
        public string LastTouchedCompetitorName;

        /// <summary>
        /// Degrees per second while turning in place.
        /// </summary>
        [SerializeField] private float _turnSpeed = 90f;
        /// <summary>
        /// Scaled by the body's mass, so cars of every mass reach the same top speed against their
        /// drag.
        /// </summary>
        [SerializeField] private float _driveForce = 30f;

        private bool _isMoving;
        private float _speedFactor = 1;
        private UpgradesManager _upgradesManager;

        private void Awake()
        {
            RB = GetComponent<Rigidbody>();
        }

        /// <summary>
        /// Only the player's car takes the Speed and Mass upgrades. Oponent sets a bot's mass.
        /// </summary>
        private void Start()
        {
            if (GetComponent<Player>() == null)
            {
                return;
            }

            _upgradesManager = FindObjectOfType<UpgradesManager>();
            _upgradesManager.UpgradeDone += ApplyUpgrades;
            ApplyUpgrades();
        }

        public void SetMovement(bool movement)
        {
            _isMoving = movement;
        }

        private void ApplyUpgrades()
        {
            var upgrades = PlayerProgression.GetPlayerProgress().Upgrades;
            _speedFactor = _upgradesManager.GetUpgradeValue(UpgradeTypes.Speed, upgrades.SpeedLevel);
            RB.mass = _upgradesManager.GetUpgradeValue(UpgradeTypes.Mass, upgrades.MassLevel);
        }

        private void FixedUpdate()
        {
            if (!GameManager.GameIsLive)
            {
                return;
            }

            if (_isMoving)
            {
                RB.AddForce(transform.forward * _driveForce * _speedFactor * CharacterSize * RB.mass);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0, _turnSpeed * Time.deltaTime, 0) * transform.rotation;
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.GetComponent<Turn>() == null)
            {
                return;
            }

            LastTouchedCompetitorTag = collision.gameObject.tag;
            LastTouchedCompetitorName = collision.gameObject.GetComponent<PlayerName>().Name;
        }

        private void OnDestroy()
        {
            if (_upgradesManager != null)
            {
                _upgradesManager.UpgradeDone -= ApplyUpgrades;
            }
        }
    }
}

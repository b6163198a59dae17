/*
 * Represents the human competitor. It publishes itself through the static instance and forwards
 * movement to Turn while alive. Once its distance from the origin exceeds Stage.StageSize, it
 * stops moving and raises the static Died event.
 */
using System;
using Assets.Game.Scripts.Gameplay;
using UnityEngine;

namespace Assets.Game.Scripts.Entities
{
    [RequireComponent(typeof(Turn))]
    public class Player : MonoBehaviour
    {
        public static Player instance;

        public PlayerName PlayerName;
        private Turn _turnController;
        private bool _isDead;
        public static Action Died;
        public bool IsDead => _isDead;

        private void Awake()
        {
            // The most recently awakened Player overwrites instance.
            instance = this;
            PlayerName = GetComponent<PlayerName>();
        }

        public void SetMovement(bool movement)
        {
            if (_isDead)
            {
                return;
            }

            _turnController.SetMovement(movement);
        }

        void Start()
        {
            _turnController = GetComponent<Turn>();
        }

        // Update is called once per frame
        void Update()
        {
            if (transform.position.magnitude > Stage.StageSize)
            {
                Die();
            }
        }

        /// <summary>
        /// The _isDead guard makes the death run once, although Update keeps calling it every frame
        /// off-stage.
        /// </summary>
        private void Die()
        {
            if (_isDead)
            {
                return;
            }
            _turnController.SetMovement(false);
            _isDead = true;
            Died.SafeInvoke(true);
        }
    }
}

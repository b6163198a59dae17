/*
 * Produces a decaying shake as data, outputMovement and outputRotation, for other code to read;
 * the shown code never moves its own transform. Shake adds force and restarts a LeanTween value
 * from 1 to 0 over shakeDuration, which drives decay. While shouldShake is true, Update recomputes
 * the outputs each frame. When the tween completes, force and movement reset to zero but
 * outputRotation keeps its last value.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    //should be attached to an object and removed wherever it is to not be shaken anymore.
    public class Shakeable : MonoBehaviour
    {
        [Range(0.001f, 5f)] public float masterSpeed = 1f;
        [Range(0.001f, 5f)] public float masterSize = 1f;
        [Range(0.001f, 5f)] public float shakeDuration = 1f;
        [Range(0.001f, 5f)] public float rotationAmount = 2f;
        private float decay = 1f;

        [HideInInspector] public Vector3 outputMovement;
        [HideInInspector] public Quaternion outputRotation;
        [HideInInspector] public bool shouldShake;

        private float timeOfShake;
        private float shakeForce;

        private float rotor1 = 0;
        private float rotor2 = 0;
        private float rotor3 = 0;
        private float rotor4 = 0;

        [Header("Configuration")]
        public static Shakeable instance;

        private void Awake()
        {
            // The static instance points at whichever Shakeable ran Awake last.
            instance = this;
        }

        private void Update()
        {
            if (!shouldShake)
                return;

            WorkIt();
        }

        public void Shake(float force)
        {
            LeanTween.cancel(gameObject);
            // Force accumulates across overlapping calls, because the cancel above also drops the
            // pending reset; Shake(1) then Shake(0.5) before completion gives 1.5.
            shakeForce += force;

            decay = 1;
            timeOfShake = Time.time;
            shouldShake = true;

            LeanTween.value(gameObject, 1, 0, shakeDuration)
                .setEase(LeanTweenType.easeOutSine)
                .setOnUpdate(val =>
                {
                    decay = val;
                })
                .setOnComplete(() =>
                {
                    shouldShake = false;
                    shakeForce = 0;
                    outputMovement = Vector3.zero;
                });
        }

        private void WorkIt()
        {
            // Decay scales both the frequency and the amplitude, so the shake slows as it shrinks.
            // At decay 0.5 and masterSpeed 1, rotor1 runs at 100 rad/s with amplitude 0.5.
            rotor1 = Mathf.Sin((Time.time - timeOfShake) * (200f * decay) * masterSpeed) * decay;
            rotor2 = Mathf.Sin((Time.time - timeOfShake) * (300f * decay) * masterSpeed) * decay;
            rotor3 = Mathf.Sin((Time.time - timeOfShake) * (220f * decay) * masterSpeed) * decay;
            rotor4 = Mathf.Sin((Time.time - timeOfShake) * (150f * decay) * masterSpeed) * decay;

            outputMovement.x = (rotor1) * masterSize * shakeForce;
            outputMovement.y = (rotor2) * masterSize * shakeForce;

            // Rotor4 tilts the rotation axis away from Vector3.back, so the axis itself wobbles.
            outputRotation = Quaternion.AngleAxis((rotor3) * shakeForce * rotationAmount, Vector3.back + Vector3.up * rotor4 * rotationAmount);
        }
    }
}

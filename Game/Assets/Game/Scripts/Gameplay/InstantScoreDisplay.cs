/*
 * Shows a floating text that drifts and fades over _showTime, then destroys its own object.
 */
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    public class InstantScoreDisplay : MonoBehaviour
    {
        [SerializeField] private Vector3 generalMoveDirection;

        [SerializeField] private TextAdapter scoreText;
        [SerializeField] private float _showTime = 0.7f;

        [SerializeField] private float randomPosFactor = 0.3f;

        public void Show(string text)
        {
            if (scoreText == null)
            {
                return;
            }

            scoreText.text = text;
            Color baseColor = scoreText.color;
            Vector3 basePos = transform.position;
            // The random offset radius is the move direction's length times randomPosFactor, e.g.
            // length 2 and factor 0.3 give up to 0.6.
            Vector3 randomPos = Random.insideUnitSphere * generalMoveDirection.magnitude * randomPosFactor;
            if (gameObject == null)
            {
                return;
            }

            // The value runs from 1 to 0, so Lerp starts at basePos and ends at basePos plus the
            // direction and random offset, while alpha falls from 1 to 0.
            LeanTween.value(1, 0, _showTime).setEase(LeanTweenType.easeOutSine)
                .setOnUpdate(val =>
                {
                    transform.position = Vector3.Lerp(basePos + generalMoveDirection + randomPos, basePos, val);
                    scoreText.color =
                        new Color(baseColor.r, baseColor.g, baseColor.b, val);
                });

            // Destroyed after twice the show time, so the text sits fully transparent for the
            // second half.
            Destroy(gameObject, _showTime * 2);
        }
    }
}

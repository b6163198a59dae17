/*
 * Pins a shadow object to a fixed ground height directly below a target and shrinks it as the
 * target moves further away than it was at Start. The baseline distance and scale are captured
 * once in Start. Update then repositions and rescales the shadow each frame.
 */
#pragma warning disable 168
#pragma warning disable 219

using UnityEngine;

namespace ELBELIA.Motion
{
    public class ToonShadow : MonoBehaviour
    {
        [SerializeField] private Transform _target;
        [SerializeField] private Color _shadowColor;
        [SerializeField] private float _groundHeight;
        [SerializeField] private float _scaleDownAmount = .3f;
        private Vector3 _baseScale;
        private Vector3 _pos;
        private float _baseTargetHeight;
        private float _baseDistance;

        void Start()
        {
            if (_target == null)
            {
                MonoBehaviour.print("Didn't attach target for shadow..");
                enabled = false;
                return;
            }

            // The baseline is the starting gap, so the shadow stays at full scale until the target
            // gets further away than this.
            _baseDistance = Vector3.Distance(transform.position, _target.transform.position);
            _baseScale = transform.localScale;
        }
   
        void Update()
        {
            if (_target == null)
            {
                return;
            }

            _pos = _target.transform.position;
            _pos.y = _groundHeight;
            transform.position = _pos;

            float dif = Vector3.Distance(transform.position, _target.transform.position) - _baseDistance;
            // With base scale 1, dif 5 and _scaleDownAmount 0.3, the shrink is 1 * 5 * 0.3 * 0.12
            // = 0.18, giving a scale of 0.82. Vector3.Min caps the shrink at the base scale, so
            // the scale stops at zero instead of going negative.
            var scale = _baseScale * dif * _scaleDownAmount * .12f;

            if(dif > 0)
                transform.localScale = _baseScale - Vector3.Min(scale, _baseScale);
            else
                transform.localScale = _baseScale;
        }
    }
}

// Stand-in for the RSG promise library (not served by the package registry): a promise of one value,
// with Resolve and Done only.
using System;

namespace RSG
{
    public interface IPromise<T>
    {
        void Done(Action<T> onResolved);
    }

    public class Promise<T> : IPromise<T>
    {
        private bool _isResolved;
        private T _value;
        private Action<T> _onResolved;

        public void Resolve(T value)
        {
            _isResolved = true;
            _value = value;
            var onResolved = _onResolved;
            _onResolved = null;
            onResolved?.Invoke(value);
        }

        /// <summary>
        /// A handler added after the promise is resolved runs at once.
        /// </summary>
        public void Done(Action<T> onResolved)
        {
            if (_isResolved)
            {
                onResolved(_value);
            }
            else
            {
                _onResolved += onResolved;
            }
        }
    }
}

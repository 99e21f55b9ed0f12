using System;

namespace Branevia.Util
{
    /// <summary>
    /// A value made by its factory on first use and kept from then on.
    /// </summary>
    public class LazyObject<T>
    {
        private readonly Func<T> _factory;
        private T _value;
        private bool _created;

        public LazyObject(Func<T> factory)
        {
            _factory = factory;
        }

        public T Value
        {
            get
            {
                if (!_created)
                {
                    _value = _factory();
                    _created = true;
                }

                return _value;
            }
        }
    }
}

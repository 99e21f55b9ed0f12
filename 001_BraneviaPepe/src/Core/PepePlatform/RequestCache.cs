/*
 * Holds one value with a time-based expiry plus an extra check supplied by the caller. Set stamps
 * the value with Time.time plus the expiration time. IsValid requires a non-null value, an
 * unexpired stamp and a false result from the check func. Get returns the stored value whether or
 * not it is still valid.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform
{
    public class RequestCache<T>
    {
        readonly Func<bool> _expireCheckFunc;
        readonly float _expirationTime;
        
        T _value;
        float _expireDate;

        public RequestCache(Func<bool> expireCheckFunc, float expirationTime)
        {
            _expireCheckFunc = expireCheckFunc;
            _expirationTime = expirationTime;
        }
        
        public bool IsValid
        {
            get
            {
                return _value != null && _expireDate > Time.time && !_expireCheckFunc.Invoke();
            }
        }

        public T Get()
        {
            return _value;
        }
        
        public void Set(T value)
        {
            _expireDate = Time.time + _expirationTime;
            _value = value;
        }
    }
}

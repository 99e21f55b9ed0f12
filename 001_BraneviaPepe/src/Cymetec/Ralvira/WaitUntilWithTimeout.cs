/*
 * Coroutine yield instruction that resumes once the predicate returns true or a time limit passes,
 * whichever comes first.
 */
using System;
using UnityEngine;

namespace Cymetec.Ralvira
{
    public class WaitUntilWithTimeout : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        private readonly float _timeout;

        public WaitUntilWithTimeout(Func<Boolean> predicate, float maxSeconds)
        {
            _predicate = predicate;
            _timeout = Time.time + maxSeconds;
        }

        public override bool keepWaiting
        {
            // The predicate runs on every check until the timeout. Example: created at Time.time 4
            // with 2 seconds, it stops waiting at 6 at the latest.
            get { return !_predicate() && Time.time < _timeout; }
        }
    }
}

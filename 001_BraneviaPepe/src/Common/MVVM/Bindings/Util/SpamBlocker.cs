using System;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.Util
{
    /// <summary>
    /// Shared guard against repeated taps: an accepted tap blocks every other one for a short
    /// window of real time. OnBlockingChanged tells when a window opens (true) and closes (false).
    /// </summary>
    public static class SpamBlocker
    {
        private const float BlockSeconds = 0.5f;

        private static float _blockedUntil = -1f;

        public static event Action<bool> OnBlockingChanged;

        public static bool IsBlocking
        {
            get { return Time.realtimeSinceStartup < _blockedUntil; }
        }

        /// <summary>
        /// True when no window is open; the tap is then accepted and opens one.
        /// </summary>
        public static bool IsSpamFree()
        {
            if (IsBlocking)
            {
                return false;
            }

            BlockSpam();
            return true;
        }

        public static void BlockSpam()
        {
            bool wasBlocking = IsBlocking;
            _blockedUntil = Time.realtimeSinceStartup + BlockSeconds;
            if (!wasBlocking)
            {
                Notify(true);
            }

            EventProxy.InvokeLater(BlockSeconds, Unblock, false);
        }

        private static void Unblock()
        {
            if (IsBlocking)
            {
                EventProxy.InvokeLater(_blockedUntil - Time.realtimeSinceStartup, Unblock, false);
            }
            else if (_blockedUntil >= 0f)
            {
                _blockedUntil = -1f;
                Notify(false);
            }
        }

        private static void Notify(bool blocking)
        {
            Action<bool> handler = OnBlockingChanged;
            if (handler != null)
            {
                handler(blocking);
            }
        }
    }
}

/*
 * An exception derived from UnityException, with an empty constructor and a message constructor.
 */
using System;

namespace Cymetec {
  public class NotInitializedException : UnityEngine.UnityException {

    public NotInitializedException() {
    }

    public NotInitializedException(String message)
      : base(message) {
    }
  }
}

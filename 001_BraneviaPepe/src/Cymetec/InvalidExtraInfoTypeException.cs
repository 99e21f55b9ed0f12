/*
 * An exception derived from UnityException, with an empty constructor and a message constructor.
 */
using System;

namespace Cymetec {
  public class InvalidExtraInfoTypeException : UnityEngine.UnityException {
    public InvalidExtraInfoTypeException() {
    }

    public InvalidExtraInfoTypeException(String message)
      : base(message) {
    }
  }
}

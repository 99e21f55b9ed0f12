/*
 * Carries registration properties as a string-to-string map, tagged as MessagePack member 0.
 */
using System.Collections.Generic;
using Cymetec.Platform.MessagePack;

namespace Cymetec {
  public class RegisterRequest {

    public RegisterRequest() {
    }

    [MessagePackMember(0)]
    public Dictionary<string, string> RegistrationProperties { get; set; }
  }
}

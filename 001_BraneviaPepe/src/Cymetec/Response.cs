/*
 * A general result with a success flag and an error message as MessagePack members 0 and 1.
 * ToString formats it with the invariant culture for logging.
 */
using Cymetec.Platform.MessagePack;
using System.Globalization;

namespace Cymetec {
  public class Response {

    public Response() {
    }

    [MessagePackMember(0)]
    public bool Success { get; set; }
    [MessagePackMember(1)]
    public string ErrorMessage { get; set; }

    public override string ToString() {
      return string.Format(CultureInfo.InvariantCulture,
                           "[Response: Success={0}, ErrorMessage={1}]", Success, ErrorMessage);
    }
  }
}

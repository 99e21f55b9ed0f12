/*
 * The result of a registration call: a success flag, an error message, a device token and an id
 * source, tagged as MessagePack members 0 to 3.
 */
using System.Globalization;
using Cymetec.Platform.MessagePack;

namespace Cymetec {
  public class RegisterResponse {

    public RegisterResponse() {
    }

    [MessagePackMember(0)]
    public bool Success { get; set; }
    [MessagePackMember(1)]
    public string ErrorMessage { get; set; }
    [MessagePackMember(2)]
    public string DeviceToken { get; set; }
    [MessagePackMember(3)]
    public string IdSource { get; set; }

    /// <summary>
    /// Formats with the invariant culture, so the log text does not depend on the device locale.
    /// </summary>
    public override string ToString() {
      return string.Format(CultureInfo.InvariantCulture,
                           "[RegisterResponse: Success={0}, ErrorMessage={1}, DeviceToken={2}, IdSource={3}]",
                           Success, ErrorMessage, DeviceToken, IdSource);
    }
  }
}

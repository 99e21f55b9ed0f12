/*
 * Callbacks for native request results: permission status, device token, and user info success or
 * error.
 */
namespace Branevia.Native
{
  public interface IBraneviaNativeListener
  {
    void OnPermissionRequestComplete(bool status);
    void OnDeviceTokenRequestComplete(string token);
    void OnUserInfoRequestSuccess(BraneviaUserInfo userInfo);
    void OnUserInfoRequestError(string error);
  }
}

namespace Branevia.Native
{
    /// <summary>
    /// A listener of the native plugin, registered with it for its lifetime; subclasses override
    /// the callbacks they care about.
    /// </summary>
    public abstract class BaseBraneviaNative : IBraneviaNativeListener
    {
        protected BaseBraneviaNative()
        {
            BraneviaNative.AddListener(this);
        }

        public virtual void OnPermissionRequestComplete(bool status)
        {
        }

        public virtual void OnDeviceTokenRequestComplete(string token)
        {
        }

        public virtual void OnUserInfoRequestSuccess(BraneviaUserInfo userInfo)
        {
        }

        public virtual void OnUserInfoRequestError(string error)
        {
        }

        public virtual void OnNativeError(string error)
        {
        }
    }
}

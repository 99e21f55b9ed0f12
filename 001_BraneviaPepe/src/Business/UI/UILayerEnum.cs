namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// Named UI layers, for the callers that enable or disable a layer by its role.
    /// </summary>
    public enum UILayerEnum
    {
        Popups       = UILayerConstants.LAYER_ONE,
        Confirmation = UILayerConstants.YES_NO_DIALOGUE_LAYER,
    }
}

/*
 * Names chat channels with fixed values: global 0, personal 1 and alliance 2.
 */
namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public enum EChatChannelType
    {
        Global = 0,
        Personal = 1,
        Alliance = 2
    }
}

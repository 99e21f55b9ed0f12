/*
 * A requirement that reports whether it is met.
 */
namespace Branevia.Pepe.Common.FSM
{
    public interface IRequirement
    {
        bool IsMet();
    }
}

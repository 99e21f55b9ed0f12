/*
 * Marks something as a buff or a debuff, with None first.
 */
namespace Branevia.Pepe.Battle.Skills
{
    public enum EBuffPolarity
    {
        None,
        Buff,
        Debuff,
    }
}

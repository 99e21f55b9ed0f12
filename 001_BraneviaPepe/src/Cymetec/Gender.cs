/*
 * Gender choices, with Unknown at 0 and therefore the default value.
 */
namespace Cymetec
{
    public enum Gender
    {
        Unknown,
        Male,
        Female,
        Other
    }
}

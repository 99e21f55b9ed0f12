/*
 * Groups the gender and store enums used by the platform.
 */
namespace Cymetec
{
    public class CymetecPlatformEnums
    {
        public enum Gender { Unknown, Male, Female, Other };
        public enum Store { Apple, Google, Amazon };
    }
}

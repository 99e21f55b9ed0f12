/*
 * Command lifecycle states stored as ints, from Waiting 0 through Failure 3.
 */
namespace Cymetec.Ralvira
{
    public enum RalviraCommandStatus : int
    {
        Waiting = 0,
        Running = 1,
        Success = 2,
        Failure = 3
    }
}

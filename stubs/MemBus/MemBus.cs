// Stand-in for the MemBus message bus: the code only names its namespace (a using in IState.cs) and calls none of it; see README.md.
namespace MemBus
{
}

// Stand-in for the MovementEffects coroutine library: the code only names its namespace (usings in three files) and calls none of it; see README.md.
namespace MovementEffects
{
}

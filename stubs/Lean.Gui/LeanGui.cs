// Stand-in for the Lean GUI library: the code only names its namespace (a using in UIViewModel.cs) and calls none of it; see README.md.
namespace Lean.Gui
{
}

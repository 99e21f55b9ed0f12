// Stand-in for the TeamUtility input manager: the code only names its namespace (a using in PrizeCharacterPieceViewModel.cs) and calls none of it; see README.md.
namespace TeamUtility.IO
{
}

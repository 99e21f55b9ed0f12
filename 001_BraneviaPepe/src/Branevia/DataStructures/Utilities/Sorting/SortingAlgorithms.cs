namespace Branevia.DataStructures.Utilities.Sorting
{
    /// <summary>
    /// How ListUtilities sorts: MergeSort is stable (equal items keep their order).
    /// </summary>
    public enum SortingAlgorithms
    {
        MergeSort
    }
}

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Provides miscellaneous utilities related to common types in the BasicApi.
    /// </summary>
    public class CommonTypesUtil
    {
        /// <summary>
        /// Returns true if the <see cref="T:GooglePlayGames.BasicApi.ResponseStatus" /> is a success.
        /// </summary>
        /// <param name="status">ResponseStatus.</param>
        public static bool StatusIsSuccess(ResponseStatus status)
        {
            // Only positive values count as success; zero and negative statuses are failures.
            return status > 0;
        }
    }
}

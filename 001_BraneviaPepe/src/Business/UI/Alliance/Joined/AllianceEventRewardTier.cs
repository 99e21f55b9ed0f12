/*
 * Holds one alliance event reward tier's score band and its progress within it.
 */
namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class AllianceEventRewardTier
    {
        public int Level;
        public int StartScore;
        public int EndScore;
        public int CurrentScore;
        public bool IsLastTier;

        public float GetNormalizedCurrentProgress()
        {
            // A start of 100, an end of 300 and a current score of 200 give 0.5 here, and about
            // 0.67 from GetNormalizedProgress.
            return (float)(CurrentScore - StartScore) / (EndScore - StartScore);
        }

        public float GetNormalizedProgress()
        {
            return (float) CurrentScore / EndScore;
        }
    }
}

/// <summary>
/// Holds constant strings for one leaderboard id and five achievement ids, to be passed wherever
/// Google Play Games Services calls take an id.
/// </summary>
public static class GPGSIds {
    public const string leaderboard_comaqupepgamespepeleaderboard1 = "YOUR_LEADERBOARD_ID_1";
    public const string achievement_comaqupepgamespepeachivement1 = "YOUR_ACHIEVEMENT_ID_1";
    public const string achievement_comaqupepgamespepeachivement2 = "YOUR_ACHIEVEMENT_ID_2";
    public const string achievement_comaqupepgamespepeachivement3 = "YOUR_ACHIEVEMENT_ID_3";
    public const string achievement_comaqupepgamespepeachivement4 = "YOUR_ACHIEVEMENT_ID_4";
    public const string achievement_comaqupepgamespepeachivement5 = "YOUR_ACHIEVEMENT_ID_5";
}

namespace Com.Google.Android.Gms.Games.Stats {
    /** <summary>
        <para>New client API for accessing the stats service by connecting through Google Play games.</para>
        <para>To get an instance of this interface, use Games.Stats. </para>
      </summary>
      <java-name>
        com/google/android/gms/games/stats/Stats
      </java-name>
    */
    public interface Stats
    {
        /** <summary>
          <para>Gets the player stats for the signed in player.</para>
        </summary>
        */
        global::Com.Google.Android.Gms.Common.Api.PendingResult<global::Com.Google.Android.Gms.Games.Stats.Stats_LoadPlayerStatsResultObject> loadPlayerStats ( global::Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2 ) ;
    }
    /** <summary>
        <para>A Result object for the list of stats for a player.</para>
      </summary>
      <java-name>
        com/google/android/gms/games/stats/Stats$LoadPlayerStatsResult
      </java-name>
    */
    public interface Stats_LoadPlayerStatsResult : global::Com.Google.Android.Gms.Common.Api.Result
    {
        /** <summary>
          <para>Gets the actual stats for the player.</para>
        </summary>
        <java-value>
          com.google.android.gms.games.stats.PlayerStats
        </java-value>
        */
        global::Com.Google.Android.Gms.Games.Stats.PlayerStats getPlayerStats ( ) ;
    }
}

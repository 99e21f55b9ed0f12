namespace Com.Google.Android.Gms.Common.Api {
    /** <summary>
        <para>Callbacks should implement this interface to receive a callback when a task completes.</para>
      </summary>
      <java-name>
        com/google/android/gms/common/api/ResultCallback
      </java-name>
    */
    public interface ResultCallback<R> where R : global::Com.Google.Android.Gms.Common.Api.Result
    {
        /** <summary>
          <para>Called when a Result is available.</para>
        </summary>
        */
        void onResult ( R arg_Result_1 ) ;
    }
}

namespace GooglePlayGames.BasicApi
{
    // Mirrors enum from Android java gravity
    // https://developer.android.com/reference/android/view/Gravity.html
    public enum Gravity
    {
        /// <summary>
        /// The values match the Android constants, so TOP | CENTER_HORIZONTAL gives 49.
        /// </summary>
        TOP = 48, // 0x30
        BOTTOM = 80, // 0x50
        LEFT = 3, // Gravity.LEFT.
        RIGHT = 5, // Gravity.RIGHT.
        CENTER_HORIZONTAL = 1 // Gravity.CENTER_HORIZONTAL = 1 
    }
}

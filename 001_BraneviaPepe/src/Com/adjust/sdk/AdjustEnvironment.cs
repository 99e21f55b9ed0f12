/*
 * Two environment choices: Sandbox has value 0 and Production has value 1.
 */
namespace com.adjust.sdk {
    public enum AdjustEnvironment {
        Sandbox,
        Production
    }
}

/*
 * Analytics build kinds, where PROD is an alias that equals Production (1).
 */
namespace Cymetec
{
    public enum AnalyticsBuildType
    {
        Debug,
        Production,
        AdHoc,
        PROD = Production
    }
}

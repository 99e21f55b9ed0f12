namespace Cymetec
{
    /// <summary>The arguments a message template declares when it registers; the app rating template has none.</summary>
    public class SPMessageArgs
    {
    }
}

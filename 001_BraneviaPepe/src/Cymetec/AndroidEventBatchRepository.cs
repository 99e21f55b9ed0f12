namespace Cymetec
{
    /// <summary>
    /// Android keeps its batches in the app's persistent data folder, as the desktop does.
    /// </summary>
    public class AndroidEventBatchRepository : DesktopEventBatchRepository
    {
    }
}

namespace Pepe.Client.Services.Common.Executor.Factory
{
    /// <summary>
    /// Makes a new executor for each request the platform facade sends.
    /// </summary>
    public interface IRequestExecutorFactory
    {
        IRequestExecutor CreateExecutor();
    }
}

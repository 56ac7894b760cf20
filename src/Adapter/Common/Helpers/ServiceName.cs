namespace dorvaFen.Adapter.Common.Helpers
{
    /// <summary>
    /// The service a fault is raised for.
    /// </summary>
    public enum ServiceName
    {
        Gateway
    }
}

namespace BrasaTro.Support
{
    public enum ItemResult
    {
        Ok,
        Error,
        Warning,
        Skipped
    }
}

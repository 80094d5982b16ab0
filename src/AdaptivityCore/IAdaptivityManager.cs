namespace AdaptivityCore
{
    /// <summary>
    /// Runs one estimation session per ability and serves the games their items.
    /// </summary>
    public interface IAdaptivityManager
    {
    }
}

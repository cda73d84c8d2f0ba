namespace NorsaRex.Contracts
{
    /// <summary>
    /// The outcome of a join: the server answers Success or GeneralError; the client sets Timeout itself when no answer comes.
    /// </summary>
    public enum JoinSessionStatus
    {
        Success = 1,

        GeneralError = 2,

        Timeout = 3
    }
}

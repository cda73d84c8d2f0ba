namespace Dratavo.SocketInterface
{
    /// <summary>
    /// Generic method declaration for message build operations.
    /// 
    /// A ByteBuffer and a contextual object MUST be provided.
    /// </summary>
    public delegate MessageBuildResult MessageBuilder<in T>(T ctx, ByteBuffer buf);
}

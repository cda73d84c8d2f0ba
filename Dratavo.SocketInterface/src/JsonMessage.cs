/*
 * Holds a message envelope with a type number and a body, either untyped or typed, plus a
 * read-only pair of an endpoint and a length.
 */
using Dratavo.SocketInterface.Exceptions;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Dratavo.SocketInterface
{
  public class JsonMessage
  {
    public int TypeID { get; set; }
    public object Body { get; set; }
  }

  public class JsonMessage<T>
  {
    public int TypeID { get; set; }
    public T Body { get; set; }
  }
  
  public struct MessageBuildResult
  {
    public readonly System.Net.IPEndPoint EndPoint;
    public readonly int Length;

    public MessageBuildResult(System.Net.IPEndPoint endPoint, int length)
    {
      this.EndPoint = endPoint;
      this.Length = length;
    }
  }
}

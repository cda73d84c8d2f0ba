using System.Linq;
using EvtaZa.Common;
using Xunit;

namespace Dratavo.Tests.Audio
{
	public class CircularBufferTests
	{
		[Fact]
		public void WritesAndReadsWrapAroundTheEndAndNeverOverwriteUnreadBytes()
		{
			var buffer = new CircularBuffer(8);
			var read = new byte[8];
			Assert.Equal(6, buffer.Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 0, 6));
			Assert.Equal(4, buffer.Read(read, 0, 4));

			// 6 free: 5 bytes go in, 2 at the end and 3 from the start.
			Assert.Equal(5, buffer.Write(new byte[] { 7, 8, 9, 10, 11 }, 0, 5));
			Assert.Equal(1, buffer.Write(new byte[] { 12, 13, 14 }, 0, 3));
			Assert.Equal(8, buffer.Count);

			Assert.Equal(8, buffer.Read(read, 0, 10));
			Assert.Equal(new byte[] { 5, 6, 7, 8, 9, 10, 11, 12 }, read);
			Assert.Equal(0, buffer.Read(read, 0, 1));
		}
	}
}

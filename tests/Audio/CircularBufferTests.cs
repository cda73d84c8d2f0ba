/*
 * Tests CircularBuffer: writes and reads that wrap past the end, writes cut short when the buffer
 * is full, and a reader that reads and skips bytes while another thread writes.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
			// With capacity 8, six bytes go in. Reading 4 leaves 5 and 6, so 2 bytes are held and
			// 6 are free.
			Assert.Equal(6, buffer.Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 0, 6));
			Assert.Equal(4, buffer.Read(read, 0, 4));

			// 6 free: 5 bytes go in, 2 at the end and 3 from the start.
			Assert.Equal(5, buffer.Write(new byte[] { 7, 8, 9, 10, 11 }, 0, 5));
			// Only one byte is free, so only 12 is taken and the write returns 1.
			Assert.Equal(1, buffer.Write(new byte[] { 12, 13, 14 }, 0, 3));
			Assert.Equal(8, buffer.Count);

			// Asks for 10 bytes but gets the 8 held.
			Assert.Equal(8, buffer.Read(read, 0, 10));
			Assert.Equal(new byte[] { 5, 6, 7, 8, 9, 10, 11, 12 }, read);
			Assert.Equal(0, buffer.Read(read, 0, 1));
		}

		[Fact]
		public void AdvanceWhileAnotherThreadWritesKeepsTheBytesInOrder()
		{
			const int total = 200000;
			var buffer = new CircularBuffer(64);
			bool done = false;
			var writer = Task.Run(() =>
			{
				var chunk = new byte[7];
				int next = 0;
				while (next < total && !Volatile.Read(ref done))
				{
					for (int i = 0; i < chunk.Length; i++)
						chunk[i] = (byte) (next + i);
					// The counter advances only by the bytes accepted, so a short write resumes at
					// the first byte not taken.
					next += buffer.Write(chunk, 0, chunk.Length);
				}
				return next;
			});

			// The reader alone removes bytes, so a count above 3 stays above 3 until Advance(3).
			var read = new byte[5];
			int expected = 0;
			try
			{
				while (expected < total - 8 && !writer.IsFaulted)
				{
					int count = buffer.Read(read, 0, read.Length);
					for (int i = 0; i < count; i++, expected++)
						Assert.Equal((byte) expected, read[i]);
					if (buffer.Count > 3)
					{
						buffer.Advance(3);
						expected += 3;
					}
				}
			}
			finally
			{
				Volatile.Write(ref done, true);
			}
			// The writer's total minus the bytes the reader consumed is what should still be held.
			Assert.Equal(writer.Result - expected, buffer.Count);
		}
	}
}

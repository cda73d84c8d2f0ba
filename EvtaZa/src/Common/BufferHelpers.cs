/*
 * Grow-only buffer reuse: each Ensure returns the given array when it already holds the required
 * length, and otherwise a new zeroed array of exactly that size, so callers must keep the returned
 * reference.
 */
namespace EvtaZa.Common
{
    public static class BufferHelpers
    {
        public static byte[] Ensure(byte[] buffer, int bytesRequired)
        {
            if (buffer == null || buffer.Length < bytesRequired)
            {
                buffer = new byte[bytesRequired];
            }
            return buffer;
        }

        public static float[] Ensure(float[] buffer, int samplesRequired)
        {
            if (buffer == null || buffer.Length < samplesRequired)
            {
                buffer = new float[samplesRequired];
            }
            return buffer;
        }
    }
}

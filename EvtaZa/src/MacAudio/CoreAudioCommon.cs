/*
 * Holds the constants used to address hardware-layer audio objects: scopes, wildcards, the system
 * object, a success code, a level threshold and device-change notification names. Code-valued
 * fields are computed through FOURCC during static initialization, and ToFOURCC unpacks a code
 * back to text.
 */
using System;
using System.Linq;
using System.Text;

namespace EvtaZa.MacAudio
{
    public static class CoreAudioCommon
    {
        /// <summary>
        /// The selector, scope and class wildcards share one packed code, while the element
        /// wildcard has every bit set.
        /// </summary>
        public static uint kAudioObjectPropertySelectorWildcard = FOURCC("????");
        public static uint kAudioObjectPropertyScopeWildcard = FOURCC("????");
        public static uint kAudioObjectPropertyElementWildcard = UInt32.MaxValue;
        public static uint kAudioObjectClassIDWildcard = FOURCC("????");

        public static uint kAudioObjectSystemObject = 1;
        public static uint kAudioObjectPropertyScopeGlobal = FOURCC("glob");
        public static uint kAudioObjectPropertyElementMaster = 0;

        public static uint kAudioHardwareNoError = 0;

        public static uint kAudioObjectPropertyScopeInput = FOURCC("inpt");
        public static uint kAudioObjectPropertyScopeOutput = FOURCC("outp");
        public static uint kAudioDevicePropertyScopeInput = kAudioObjectPropertyScopeInput;
        public static uint kAudioDevicePropertyScopeOutput = kAudioObjectPropertyScopeOutput;

        public static float kAudioThresholdLimit = 0.35f;

        public static string kAudioDeviceChangeNotification = "AudioDeviceChangeNotification";
        public static string kAudioOutputDeviceChangeNotification = "AudioOutputDeviceChangeNotification";
        public static string kAudioInputDeviceChangeNotification = "AudioInputDeviceChangeNotification";

        public static uint FOURCC(string fourChars)
        {
            // Text of any other length yields 0, the same value as the no-error code; null text
            // throws when Length is read.
            if (fourChars.Length != 4)
            {
                return 0;
            }
            // Only each character's low byte is kept, and the first character lands in the top
            // byte.
            var b = fourChars[0] & 0xFF;
            uint c = (uint)(fourChars[1] & 0xFF);
            uint d = (uint)(fourChars[2] & 0xFF);
            uint e = (uint)(fourChars[3] & 0xFF);
            var value = (uint)((b << 24) | (c << 16) | (d << 8) | e);
            return value;
        }

        public static string ToFOURCC(uint value)
        {
            var s = new StringBuilder();
            // Bytes are unpacked most significant first, giving the four characters FOURCC packs.
            s.Append((char)((value >> 24) & 0xFF));
            s.Append((char)((value >> 16) & 0xFF));
            s.Append((char)((value >> 8) & 0xFF));
            s.Append((char)((value >> 0) & 0xFF));
            var result = s.ToString();
            return result;
        }
    }
}

/*
 * Bit flags that combine: Audio | Video gives 3, and 0 matches no member.
 */
using System;

namespace NorsaRex.Contracts
{
    [Flags]
    public enum VoiceInstanceMode
    {
        Audio = 1,

        Video = 2
    }
}

using System;
using System.Runtime.CompilerServices;
using EvtaZa.AudioMixer.Structures;

namespace EvtaZa.AudioMixer
{
    public class AudioMixerException : Exception
    {
        private string mNativeAudioMixerCall;
        private MMResult mNativeAudioMixerResult;
        
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public AudioMixerException(MMResult nativeResult, String nativeCallName)
            : base(FormatExceptionDetails(nativeResult, nativeCallName))
        {
            NativeAudioMixerResult = nativeResult;
            NativeAudioMixerCallName = nativeCallName;
        }

        /// <summary>
        /// Gets the native audio mixer call which caused the exception.
        /// </summary>
        /// <value>
        /// Name of the native audio mixer call.
        /// </value>
        public String NativeAudioMixerCallName
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mNativeAudioMixerCall;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            private set
            {
                mNativeAudioMixerCall = value;
            }
        }
        
        /// <summary>
        /// Gets the <see cref="MMResult"/> the native audio mixer call.
        /// </summary>
        /// <value>
        /// <see cref="MMResult"/> specifying the error which occurred during the native audio mixer call.
        /// </value>
        public MMResult NativeAudioMixerResult
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return mNativeAudioMixerResult;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            private set
            {
                mNativeAudioMixerResult = value;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return FormatExceptionDetails(NativeAudioMixerResult, NativeAudioMixerCallName);
        }

        /// <summary>
        /// Builds the description of a failed native audio mixer call.
        /// </summary>
        /// <param name="nativeResult">The result returned by the native call.</param>
        /// <param name="nativeCallName">The name of the native call.</param>
        /// <returns>The description of the failure.</returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static String FormatExceptionDetails(MMResult nativeResult, String nativeCallName)
        {
            String exceptionDetails = "Native Audio Mixer call: ";
            exceptionDetails += nativeCallName;
            exceptionDetails += " caused the following result: ";
            exceptionDetails += nativeResult.ToString();
            return exceptionDetails;
        }
    }
}

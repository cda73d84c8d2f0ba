/*
 * Carries the reason a session was disconnected to SessionDisconnected subscribers. The reason is
 * stored once by the constructor through a private setter and can only be read afterwards.
 */
namespace EvtaZa.CoreAudio.Sessions {
        using System;
        using System.Runtime.CompilerServices;

        public class OnSessionDisconnectedArgs : EventArgs {
                private AudioSessionDisconnectReason disconnectReason;
                public AudioSessionDisconnectReason DisconnectReason {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get {
                                return this.disconnectReason;
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        private set {
                                this.disconnectReason = value;
                        }
                }
                /// <summary>
                /// The reason is stored as given, with no check that it is a defined enum member.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public OnSessionDisconnectedArgs(AudioSessionDisconnectReason disconnectReason) {
                        this.DisconnectReason = disconnectReason;
                }
        }

}

/*
 * Holds the event data for StateChanged: the session state passed to the constructor, settable
 * only inside the class and read through SessionState.
 */
namespace EvtaZa.CoreAudio.Sessions {
        using System;
        using System.Runtime.CompilerServices;

        public class OnStateChangedArgs : EventArgs {
                private AudioSessionState sessionState;
                public AudioSessionState SessionState {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get {
                                return this.sessionState;
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        private set {
                                this.sessionState = value;
                        }
                }
                /// <summary>
                /// Built by CoreSessionEvents.OnStateChanged, one instance per state notification.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public OnStateChangedArgs(AudioSessionState sessionState) {
                        this.SessionState = sessionState;
                }
        }

}

/*
 * Wraps one audio session control COM interface so managed code can read and change a session's
 * state, display name, icon path and grouping GUID, and can register for its change callbacks.
 * Every member forwards to the interface and passes the returned HRESULT to
 * Marshal.ThrowExceptionForHR, so a failing call surfaces as a .NET exception and a successful one
 * returns the out value. The wrapper holds the interface reference until Dispose hands it to
 * ComObject.Release and nulls the field; after that, any member call throws
 * NullReferenceException.
 */
namespace EvtaZa.CoreAudio.Sessions {
        using System;
        using System.Runtime.InteropServices;
        using System.Runtime.CompilerServices;
        using EvtaZa.CoreAudio.Interfaces;

        public class CoreSessionControl : IDisposable {
                /// <summary>
                /// Set once by the constructor and cleared only by Dispose(true). Every member
                /// dereferences it without a null check.
                /// </summary>
                private IAudioSessionControl audioSessionControl;

                /// <summary>
                /// Internal, so instances are created only inside this assembly, from an interface
                /// obtained elsewhere. Releasing that reference then falls to this wrapper's
                /// Dispose.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                internal CoreSessionControl(IAudioSessionControl ctrl) {
                        this.audioSessionControl = ctrl;
                }


                // Properties
                public AudioSessionState State {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get {
                                AudioSessionState state;
                                // ThrowExceptionForHR does nothing for a success code and throws
                                // for a failure code, so the out value is returned only when the
                                // call succeeded.
                                Marshal.ThrowExceptionForHR(this.audioSessionControl.GetState(out state));
                                return state;
                        }
                }

                public string DisplayName {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get {
                                string displayName;
                                Marshal.ThrowExceptionForHR(this.audioSessionControl.GetDisplayName(out displayName));
                                return displayName;
                        }
                        // Property setters always send the all-zero GUID as event context. Call
                        // SetDisplayName directly to tag the change with a context GUID that
                        // change notifications carry back.
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set {
                                this.SetDisplayName(value, new Guid());
                        }
                }

                public string IconPath {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get {
                                string iconPath;
                                Marshal.ThrowExceptionForHR(this.audioSessionControl.GetIconPath(out iconPath));
                                return iconPath;
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set {
                                this.SetIconPath(value, new Guid());
                        }
                }

                public Guid GroupingParam {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get {
                                Guid groupingId;
                                Marshal.ThrowExceptionForHR(this.audioSessionControl.GetGroupingParam(out groupingId));
                                return groupingId;
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        set {
                                this.SetGroupingParam(value, new Guid());
                        }
                }


                // Methods
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void SetDisplayName(string value, Guid eventContext = default(Guid)) {
                        // default(Guid) is the all-zero GUID, the same value the property setter
                        // passes.
                        Marshal.ThrowExceptionForHR(this.audioSessionControl.SetDisplayName(value, eventContext));
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public void SetIconPath(string value, Guid eventContext = default(Guid)) {
                        Marshal.ThrowExceptionForHR(this.audioSessionControl.SetIconPath(value, eventContext));
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public void SetGroupingParam(Guid groupingId, Guid eventContext = default(Guid)) {
                        Marshal.ThrowExceptionForHR(this.audioSessionControl.SetGroupingParam(groupingId, eventContext));
                }

                /// <summary>
                /// The client instance becomes the session's callback sink, and its On... methods
                /// are called for session changes from then on.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public void RegisterAudioSessionNotification(CoreSessionEvents client) {
                        Marshal.ThrowExceptionForHR(this.audioSessionControl.RegisterAudioSessionNotification(client));
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public void UnregisterAudioSessionNotification(CoreSessionEvents client) {
                        // Must be given the same CoreSessionEvents instance that was registered.
                        Marshal.ThrowExceptionForHR(this.audioSessionControl.UnregisterAudioSessionNotification(client));
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public void Dispose() {
                        // Finalization is suppressed only after the release, so the finalizer's
                        // Dispose(false) never runs for an object that was disposed explicitly.
                        this.Dispose(true);
                        GC.SuppressFinalize(this);
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                protected virtual void Dispose(bool disposing) {
                        // The interface is released only on the explicit Dispose path. When called
                        // from the finalizer, disposing is false and nothing is released.
                        if (disposing && (this.audioSessionControl != null)) {
                                ComObject.Release(this.audioSessionControl);
                                // Nulling the field makes a second Dispose call skip the release.
                                this.audioSessionControl = null;
                        }
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                ~CoreSessionControl() {
                        // Runs only if Dispose was never called. With disposing false, it leaves
                        // the field untouched.
                        this.Dispose(false);
                }
        }


}

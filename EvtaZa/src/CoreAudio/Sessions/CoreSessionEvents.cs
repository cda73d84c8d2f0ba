/*
 * Acts as a COM callback sink for session notifications and republishes each one as a .NET event.
 * Each of the seven notifications has three parts: a private delegate field; a public event whose
 * add and remove accessors replace that field with a lock-free compare-and-swap loop; and an On...
 * method. That method snapshots the field, raises the event with a freshly built args object and
 * returns 0. An instance is passed to CoreSessionControl.RegisterAudioSessionNotification, after
 * which the session calls the On... methods. Subscribers can be added or removed at any time, and
 * handlers run synchronously on the thread that makes the callback.
 */
namespace EvtaZa.CoreAudio.Sessions {
        using System;
        using System.Runtime.CompilerServices;
        using System.Threading;
        using EvtaZa.CoreAudio.Interfaces;

        /// <summary>
        /// Declares no constructor, so the implicit parameterless one applies. All delegate fields
        /// start null, meaning no subscribers.
        /// </summary>
        public class CoreSessionEvents : IAudioSessionEvents {
                /// <summary>
                /// Each field holds the whole invocation list for its event, or null when there are
                /// no subscribers. Delegates are immutable, so the field is only ever replaced
                /// whole, and a reference read from it stays consistent.
                /// </summary>
                private EventHandler<OnDisplayNameChangedArgs> displayNameChanged;
                private EventHandler<OnIconPathChangedArgs> iconPathChanged;
                private EventHandler<OnSimpleVolumeChangedArgs> simpleVolumeChanged;
                private EventHandler<OnChannelVolumeChangedArgs> channelVolumeChanged;
                private EventHandler<OnGroupingParamChangedArgs> groupingParamChanged;
                private EventHandler<OnStateChangedArgs> stateChanged;
                private EventHandler<OnSessionDisconnectedArgs> sessionDisconnected;


                // Events
                public event EventHandler<OnDisplayNameChangedArgs> DisplayNameChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                // Read the current list once; after that, each retry starts from
                                // the value CompareExchange reports rather than re-reading the
                                // field.
                                EventHandler<OnDisplayNameChangedArgs> handler = this.displayNameChanged;
                                EventHandler<OnDisplayNameChangedArgs> previous;
                                do {
                                        // The object casts in the loop condition force a reference
                                        // comparison. Delegate equality compares invocation lists
                                        // by value and could end the loop even though another
                                        // thread had swapped in an equal but distinct list.
                                        previous = handler;
                                        // Delegate.Combine returns a new delegate and treats a
                                        // null list as empty, so the first subscriber simply
                                        // becomes the list. Adding the same handler twice puts it
                                        // in the list twice.
                                        EventHandler<OnDisplayNameChangedArgs> updated = (EventHandler<OnDisplayNameChangedArgs>)Delegate.Combine(previous, value);
                                        // CompareExchange stores the new list only if the field
                                        // still holds previous, and it always returns what the
                                        // field held. Example: threads A and B both read list L,
                                        // and A swaps in L+a. B's exchange then returns L+a
                                        // instead of L, so B loops, combines onto L+a and stores
                                        // L+a+b, and neither handler is lost.
                                        handler = Interlocked.CompareExchange<EventHandler<OnDisplayNameChangedArgs>>(ref this.displayNameChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnDisplayNameChangedArgs> handler = this.displayNameChanged;
                                EventHandler<OnDisplayNameChangedArgs> previous;
                                do {
                                        previous = handler;
                                        // Delegate.Remove takes out the last occurrence of value.
                                        // If value is absent, the list comes back unchanged;
                                        // removing the only handler yields null, which makes the
                                        // raise method skip the event.
                                        EventHandler<OnDisplayNameChangedArgs> updated = (EventHandler<OnDisplayNameChangedArgs>)Delegate.Remove(previous, value);
                                        // Same retry rule as in add: the loop repeats until the
                                        // swap happens against the exact reference it was computed
                                        // from.
                                        handler = Interlocked.CompareExchange<EventHandler<OnDisplayNameChangedArgs>>(ref this.displayNameChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                }

                /// <summary>
                /// Same compare-and-swap add and remove pattern as DisplayNameChanged, applied to
                /// iconPathChanged.
                /// </summary>
                public event EventHandler<OnIconPathChangedArgs> IconPathChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnIconPathChangedArgs> handler = this.iconPathChanged;
                                EventHandler<OnIconPathChangedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnIconPathChangedArgs> updated = (EventHandler<OnIconPathChangedArgs>)Delegate.Combine(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnIconPathChangedArgs>>(ref this.iconPathChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnIconPathChangedArgs> handler = this.iconPathChanged;
                                EventHandler<OnIconPathChangedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnIconPathChangedArgs> updated = (EventHandler<OnIconPathChangedArgs>)Delegate.Remove(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnIconPathChangedArgs>>(ref this.iconPathChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                }

                /// <summary>
                /// Same pattern over simpleVolumeChanged. Each subscriber receives the level, mute
                /// flag and context of every volume notification.
                /// </summary>
                public event EventHandler<OnSimpleVolumeChangedArgs> SimpleVolumeChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnSimpleVolumeChangedArgs> handler = this.simpleVolumeChanged;
                                EventHandler<OnSimpleVolumeChangedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnSimpleVolumeChangedArgs> updated = (EventHandler<OnSimpleVolumeChangedArgs>)Delegate.Combine(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnSimpleVolumeChangedArgs>>(ref this.simpleVolumeChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnSimpleVolumeChangedArgs> handler = this.simpleVolumeChanged;
                                EventHandler<OnSimpleVolumeChangedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnSimpleVolumeChangedArgs> updated = (EventHandler<OnSimpleVolumeChangedArgs>)Delegate.Remove(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnSimpleVolumeChangedArgs>>(ref this.simpleVolumeChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                }

                /// <summary>
                /// Same pattern over channelVolumeChanged. Subscribers receive the raw
                /// channel-volume pointer handed to OnChannelVolumeChanged.
                /// </summary>
                public event EventHandler<OnChannelVolumeChangedArgs> ChannelVolumeChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnChannelVolumeChangedArgs> handler = this.channelVolumeChanged;
                                EventHandler<OnChannelVolumeChangedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnChannelVolumeChangedArgs> updated = (EventHandler<OnChannelVolumeChangedArgs>)Delegate.Combine(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnChannelVolumeChangedArgs>>(ref this.channelVolumeChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnChannelVolumeChangedArgs> handler = this.channelVolumeChanged;
                                EventHandler<OnChannelVolumeChangedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnChannelVolumeChangedArgs> updated = (EventHandler<OnChannelVolumeChangedArgs>)Delegate.Remove(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnChannelVolumeChangedArgs>>(ref this.channelVolumeChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                }

                /// <summary>
                /// Same pattern over groupingParamChanged.
                /// </summary>
                public event EventHandler<OnGroupingParamChangedArgs> GroupingParamChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnGroupingParamChangedArgs> handler = this.groupingParamChanged;
                                EventHandler<OnGroupingParamChangedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnGroupingParamChangedArgs> updated = (EventHandler<OnGroupingParamChangedArgs>)Delegate.Combine(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnGroupingParamChangedArgs>>(ref this.groupingParamChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnGroupingParamChangedArgs> handler = this.groupingParamChanged;
                                EventHandler<OnGroupingParamChangedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnGroupingParamChangedArgs> updated = (EventHandler<OnGroupingParamChangedArgs>)Delegate.Remove(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnGroupingParamChangedArgs>>(ref this.groupingParamChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                }

                /// <summary>
                /// Same pattern over stateChanged. The event carries only the new state, with no
                /// context GUID.
                /// </summary>
                public event EventHandler<OnStateChangedArgs> StateChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnStateChangedArgs> handler = this.stateChanged;
                                EventHandler<OnStateChangedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnStateChangedArgs> updated = (EventHandler<OnStateChangedArgs>)Delegate.Combine(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnStateChangedArgs>>(ref this.stateChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnStateChangedArgs> handler = this.stateChanged;
                                EventHandler<OnStateChangedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnStateChangedArgs> updated = (EventHandler<OnStateChangedArgs>)Delegate.Remove(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnStateChangedArgs>>(ref this.stateChanged, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                }

                /// <summary>
                /// Same pattern over sessionDisconnected. The event carries only the disconnect
                /// reason.
                /// </summary>
                public event EventHandler<OnSessionDisconnectedArgs> SessionDisconnected {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnSessionDisconnectedArgs> handler = this.sessionDisconnected;
                                EventHandler<OnSessionDisconnectedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnSessionDisconnectedArgs> updated = (EventHandler<OnSessionDisconnectedArgs>)Delegate.Combine(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnSessionDisconnectedArgs>>(ref this.sessionDisconnected, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnSessionDisconnectedArgs> handler = this.sessionDisconnected;
                                EventHandler<OnSessionDisconnectedArgs> previous;
                                do {
                                        previous = handler;
                                        EventHandler<OnSessionDisconnectedArgs> updated = (EventHandler<OnSessionDisconnectedArgs>)Delegate.Remove(previous, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnSessionDisconnectedArgs>>(ref this.sessionDisconnected, updated, previous);
                                }
                                while ((object)handler != (object)previous);
                        }
                }


                // Methods
                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnDisplayNameChanged(string displayName, ref Guid eventContext) {
                        // Copy the field to a local first. A concurrent remove could set the field
                        // to null between the check and the call, and the local keeps the list
                        // that was checked.
                        EventHandler<OnDisplayNameChangedArgs> handler = this.displayNameChanged;
                        // With no subscribers, the notification is simply acknowledged.
                        if (handler != null) {
                                // Handlers run one after another before this method returns. An
                                // exception from a handler propagates out of the callback instead
                                // of reaching the return.
                                handler(this, new OnDisplayNameChangedArgs(displayName, eventContext));
                        }
                        // 0 is S_OK, the success HRESULT returned to the COM caller.
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnIconPathChanged(string iconPath, ref Guid eventContext) {
                        // eventContext arrives by reference but is copied into the args as a Guid
                        // value, so handlers cannot change the caller's GUID.
                        EventHandler<OnIconPathChangedArgs> handler = this.iconPathChanged;
                        if (handler != null) {
                                handler(this, new OnIconPathChangedArgs(iconPath, eventContext));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnSimpleVolumeChanged(float volume, bool isMuted, ref Guid eventContext) {
                        // volume and isMuted are forwarded as received; no range check is made on
                        // the level here.
                        EventHandler<OnSimpleVolumeChangedArgs> handler = this.simpleVolumeChanged;
                        if (handler != null) {
                                handler(this, new OnSimpleVolumeChangedArgs(volume, isMuted, eventContext));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnChannelVolumeChanged(uint channelCount, IntPtr newVolumes, uint channelIndex, ref Guid eventContext) {
                        // newVolumes is an unmanaged pointer forwarded as is, together with
                        // channelCount and channelIndex. This method reads no volume values from
                        // it.
                        EventHandler<OnChannelVolumeChangedArgs> handler = this.channelVolumeChanged;
                        if (handler != null) {
                                handler(this, new OnChannelVolumeChangedArgs(channelCount, newVolumes, channelIndex, eventContext));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnGroupingParamChanged(ref Guid groupingId, ref Guid eventContext) {
                        // Both GUIDs come by reference and are copied by value into the args,
                        // grouping GUID first.
                        EventHandler<OnGroupingParamChangedArgs> handler = this.groupingParamChanged;
                        if (handler != null) {
                                handler(this, new OnGroupingParamChangedArgs(groupingId, eventContext));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnStateChanged(AudioSessionState state) {
                        // State notifications carry no context GUID, so the args hold only the new
                        // state.
                        EventHandler<OnStateChangedArgs> handler = this.stateChanged;
                        if (handler != null) {
                                handler(this, new OnStateChangedArgs(state));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnSessionDisconnected(AudioSessionDisconnectReason disconnectReason) {
                        // Nothing here clears the delegate fields, so subscribers stay attached
                        // after a disconnect notification.
                        EventHandler<OnSessionDisconnectedArgs> handler = this.sessionDisconnected;
                        if (handler != null) {
                                handler(this, new OnSessionDisconnectedArgs(disconnectReason));
                        }
                        return 0;
                }
        }


}

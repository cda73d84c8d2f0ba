namespace EvtaZa.CoreAudio.Sessions {
        using System;
        using System.Runtime.CompilerServices;
        using System.Threading;
        using EvtaZa.CoreAudio.Interfaces;

        public class CoreSessionEvents : IAudioSessionEvents {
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
                                EventHandler<OnDisplayNameChangedArgs> handler = this.displayNameChanged;
                                EventHandler<OnDisplayNameChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnDisplayNameChangedArgs> handler3 = (EventHandler<OnDisplayNameChangedArgs>)Delegate.Combine(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnDisplayNameChangedArgs>>(ref this.displayNameChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnDisplayNameChangedArgs> handler = this.displayNameChanged;
                                EventHandler<OnDisplayNameChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnDisplayNameChangedArgs> handler3 = (EventHandler<OnDisplayNameChangedArgs>)Delegate.Remove(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnDisplayNameChangedArgs>>(ref this.displayNameChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                }

                public event EventHandler<OnIconPathChangedArgs> IconPathChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnIconPathChangedArgs> handler = this.iconPathChanged;
                                EventHandler<OnIconPathChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnIconPathChangedArgs> handler3 = (EventHandler<OnIconPathChangedArgs>)Delegate.Combine(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnIconPathChangedArgs>>(ref this.iconPathChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnIconPathChangedArgs> handler = this.iconPathChanged;
                                EventHandler<OnIconPathChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnIconPathChangedArgs> handler3 = (EventHandler<OnIconPathChangedArgs>)Delegate.Remove(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnIconPathChangedArgs>>(ref this.iconPathChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                }

                public event EventHandler<OnSimpleVolumeChangedArgs> SimpleVolumeChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnSimpleVolumeChangedArgs> handler = this.simpleVolumeChanged;
                                EventHandler<OnSimpleVolumeChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnSimpleVolumeChangedArgs> handler3 = (EventHandler<OnSimpleVolumeChangedArgs>)Delegate.Combine(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnSimpleVolumeChangedArgs>>(ref this.simpleVolumeChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnSimpleVolumeChangedArgs> handler = this.simpleVolumeChanged;
                                EventHandler<OnSimpleVolumeChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnSimpleVolumeChangedArgs> handler3 = (EventHandler<OnSimpleVolumeChangedArgs>)Delegate.Remove(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnSimpleVolumeChangedArgs>>(ref this.simpleVolumeChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                }

                public event EventHandler<OnChannelVolumeChangedArgs> ChannelVolumeChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnChannelVolumeChangedArgs> handler = this.channelVolumeChanged;
                                EventHandler<OnChannelVolumeChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnChannelVolumeChangedArgs> handler3 = (EventHandler<OnChannelVolumeChangedArgs>)Delegate.Combine(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnChannelVolumeChangedArgs>>(ref this.channelVolumeChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnChannelVolumeChangedArgs> handler = this.channelVolumeChanged;
                                EventHandler<OnChannelVolumeChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnChannelVolumeChangedArgs> handler3 = (EventHandler<OnChannelVolumeChangedArgs>)Delegate.Remove(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnChannelVolumeChangedArgs>>(ref this.channelVolumeChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                }

                public event EventHandler<OnGroupingParamChangedArgs> GroupingParamChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnGroupingParamChangedArgs> handler = this.groupingParamChanged;
                                EventHandler<OnGroupingParamChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnGroupingParamChangedArgs> handler3 = (EventHandler<OnGroupingParamChangedArgs>)Delegate.Combine(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnGroupingParamChangedArgs>>(ref this.groupingParamChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnGroupingParamChangedArgs> handler = this.groupingParamChanged;
                                EventHandler<OnGroupingParamChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnGroupingParamChangedArgs> handler3 = (EventHandler<OnGroupingParamChangedArgs>)Delegate.Remove(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnGroupingParamChangedArgs>>(ref this.groupingParamChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                }

                public event EventHandler<OnStateChangedArgs> StateChanged {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnStateChangedArgs> handler = this.stateChanged;
                                EventHandler<OnStateChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnStateChangedArgs> handler3 = (EventHandler<OnStateChangedArgs>)Delegate.Combine(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnStateChangedArgs>>(ref this.stateChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnStateChangedArgs> handler = this.stateChanged;
                                EventHandler<OnStateChangedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnStateChangedArgs> handler3 = (EventHandler<OnStateChangedArgs>)Delegate.Remove(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnStateChangedArgs>>(ref this.stateChanged, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                }

                public event EventHandler<OnSessionDisconnectedArgs> SessionDisconnected {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        add {
                                EventHandler<OnSessionDisconnectedArgs> handler = this.sessionDisconnected;
                                EventHandler<OnSessionDisconnectedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnSessionDisconnectedArgs> handler3 = (EventHandler<OnSessionDisconnectedArgs>)Delegate.Combine(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnSessionDisconnectedArgs>>(ref this.sessionDisconnected, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        remove {
                                EventHandler<OnSessionDisconnectedArgs> handler = this.sessionDisconnected;
                                EventHandler<OnSessionDisconnectedArgs> handler2;
                                do {
                                        handler2 = handler;
                                        EventHandler<OnSessionDisconnectedArgs> handler3 = (EventHandler<OnSessionDisconnectedArgs>)Delegate.Remove(handler2, value);
                                        handler = Interlocked.CompareExchange<EventHandler<OnSessionDisconnectedArgs>>(ref this.sessionDisconnected, handler3, handler2);
                                }
                                while ((object)handler != (object)handler2);
                        }
                }


                // Methods
                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnDisplayNameChanged(string displayName, ref Guid eventContext) {
                        EventHandler<OnDisplayNameChangedArgs> handler1 = this.displayNameChanged;
                        if (handler1 != null) {
                                handler1(this, new OnDisplayNameChangedArgs(displayName, eventContext));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnIconPathChanged(string iconPath, ref Guid eventContext) {
                        EventHandler<OnIconPathChangedArgs> handler1 = this.iconPathChanged;
                        if (handler1 != null) {
                                handler1(this, new OnIconPathChangedArgs(iconPath, eventContext));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnSimpleVolumeChanged(float volume, bool isMuted, ref Guid eventContext) {
                        EventHandler<OnSimpleVolumeChangedArgs> handler1 = this.simpleVolumeChanged;
                        if (handler1 != null) {
                                handler1(this, new OnSimpleVolumeChangedArgs(volume, isMuted, eventContext));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnChannelVolumeChanged(uint channelCount, IntPtr newVolumes, uint channelIndex, ref Guid eventContext) {
                        EventHandler<OnChannelVolumeChangedArgs> handler1 = this.channelVolumeChanged;
                        if (handler1 != null) {
                                handler1(this, new OnChannelVolumeChangedArgs(channelCount, newVolumes, channelIndex, eventContext));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnGroupingParamChanged(ref Guid groupingId, ref Guid eventContext) {
                        EventHandler<OnGroupingParamChangedArgs> handler1 = this.groupingParamChanged;
                        if (handler1 != null) {
                                handler1(this, new OnGroupingParamChangedArgs(groupingId, eventContext));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnStateChanged(AudioSessionState state) {
                        EventHandler<OnStateChangedArgs> handler1 = this.stateChanged;
                        if (handler1 != null) {
                                handler1(this, new OnStateChangedArgs(state));
                        }
                        return 0;
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public int OnSessionDisconnected(AudioSessionDisconnectReason disconnectReason) {
                        EventHandler<OnSessionDisconnectedArgs> handler1 = this.sessionDisconnected;
                        if (handler1 != null) {
                                handler1(this, new OnSessionDisconnectedArgs(disconnectReason));
                        }
                        return 0;
                }
        }


}

/*
 * Holds the event data for a grouping-parameter change, built by
 * CoreSessionEvents.OnGroupingParamChanged from the new grouping GUID and the context GUID of the
 * notification. Both values are set once through private setters in the constructor and are
 * readable only afterwards.
 */
namespace EvtaZa.CoreAudio.Sessions {
        using System;
        using System.Runtime.CompilerServices;

        public class OnGroupingParamChangedArgs : EventArgs {
                private Guid eventContext;
                private Guid groupingId;
                public Guid EventContext {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get {
                                return this.eventContext;
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        private set {
                                this.eventContext = value;
                        }
                }

                public Guid GroupingId {
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        get {
                                return this.groupingId;
                        }
                        [MethodImpl(MethodImplOptions.NoInlining)]
                        private set {
                                this.groupingId = value;
                        }
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public OnGroupingParamChangedArgs(Guid groupingId, Guid eventContext) {
                        this.EventContext = eventContext;
                        this.GroupingId = groupingId;
                }
        }

}

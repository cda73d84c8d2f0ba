using Xunit;

// The loopback servers (sockets, voice, overlay, updater) each start threads of their own: run the test classes one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

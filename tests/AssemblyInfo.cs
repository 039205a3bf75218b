// The host processes the tests start share one X display, which refuses connections when many open at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

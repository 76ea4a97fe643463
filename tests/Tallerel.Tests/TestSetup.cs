using Xunit;

// SystemTime, IoC and the ASP.NET cache are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

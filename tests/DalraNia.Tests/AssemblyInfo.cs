using Xunit;

// The tests run WinForms message loops and share static state (settings, languages, the active control).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

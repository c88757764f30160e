using Xunit;

// The game keeps its state in statics, and a GraphicsDevice must not be shared between threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

using System.Runtime.CompilerServices;

// The tests check the frame encoding directly.
[assembly: InternalsVisibleTo("Chipmunk.Tests")]

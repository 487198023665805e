using System.Runtime.CompilerServices;

// The tests drive the command tree, event engine and Lua host through their internal members.
[assembly: InternalsVisibleTo("Chipmunk.Tests")]

// Stand-in for CielaSpike (threaded coroutines): only the namespace that Level.cs imports.
namespace CielaSpike { internal static class NamespaceMarker { } }

// Stand-in for the Photon client library: only the namespace that UILogList.cs imports.
namespace ExitGames.Client.Photon.LoadBalancing { internal static class NamespaceMarker { } }

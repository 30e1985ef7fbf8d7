/// <summary>
/// The namespace of the server's shared definitions, which files import; the client holds none of
/// them, so it is empty here but for this marker.
/// </summary>
namespace SERVER
{
	internal static class NamespaceMarker
	{
	}
}

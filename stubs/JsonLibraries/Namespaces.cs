// Stand-in for two JSON libraries the game imports (MiniJSON, JsonFx): the game's files name their
// namespaces but call none of their members (its JSON goes through JSONSerializer and Newtonsoft.Json).
// A namespace reaches another assembly only through a type, so each holds its library's main class,
// with no members.
namespace MiniJSON
{
	public static class Json { }
}

namespace JsonFx.Json
{
	public class JsonReader { }
}

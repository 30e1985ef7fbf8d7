// Stand-in for two JSON libraries the game imports (MiniJSON, JsonFx): the game's files name their
// namespaces but call none of their members (its JSON goes through JSONSerializer and Newtonsoft.Json),
// so only the namespaces stand here.
namespace MiniJSON { }
namespace JsonFx.Json { }

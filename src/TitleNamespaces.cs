// The namespaces that the title's files import and use nothing of, and the setting type UI_Title
// names in an alias it does not use.
namespace GAME { internal static class NamespaceMarker { } }
namespace TownCommon { internal static class NamespaceMarker { } }
namespace ModuleMaterial { internal static class NamespaceMarker { } }

namespace SettingLocal
{
	public class Setting
	{
	}
}

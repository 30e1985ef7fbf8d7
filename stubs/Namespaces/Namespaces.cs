// Stands in for outside libraries that the game names only in `using` lines and never calls
// (game frameworks, SDKs, JSON readers, an anti-cheat kit, Spine). A namespace exists in a
// referenced assembly only through a type, so each holds one internal marker class and nothing else.
namespace XeSys { internal static class NamespaceMarker { } }
namespace XeApp.Game.Common { internal static class NamespaceMarker { } }
namespace TnTLib { internal static class NamespaceMarker { } }
namespace TorroRo { internal static class NamespaceMarker { } }
namespace ValraLix { internal static class NamespaceMarker { } }
namespace ValraLix.Web { internal static class NamespaceMarker { } }
namespace ValraLix.Net.API { internal static class NamespaceMarker { } }
namespace live { internal static class NamespaceMarker { } }
namespace Draretro.TcpClientImplementation { internal static class NamespaceMarker { } }
namespace DeviceKit { internal static class NamespaceMarker { } }
namespace gcloud { internal static class NamespaceMarker { } }
namespace WcatSdk { internal static class NamespaceMarker { } }
namespace CodeStage.AntiCheat.ObscuredTypes { internal static class NamespaceMarker { } }
namespace JsonFx.Json { internal static class NamespaceMarker { } }
namespace MiniJSON { internal static class NamespaceMarker { } }
namespace Elements { internal static class NamespaceMarker { } }
namespace ElementListInspector { internal static class NamespaceMarker { } }
namespace Spine { internal static class NamespaceMarker { } }

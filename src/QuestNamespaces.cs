// Namespaces that quest, scene and gacha files import (using UI; using UI.Common; using
// Common.Enum; using ReprintTables;) with no type of theirs in use here.
namespace UI { }
namespace UI.Common { }
namespace Common.Enum { }
namespace ReprintTables { }

namespace DebugXml
{
	/// <summary>
	/// The log of the AI actions (imported as "dbg"): writes to the engine's log.
	/// </summary>
	public static class Logger
	{
	}
}

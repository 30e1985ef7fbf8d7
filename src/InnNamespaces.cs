// The game's own namespaces that the inn screens and the unit model import; nothing in them is
// called, so they hold no types.
namespace ModelNs { }
namespace GameDataStore { }
namespace TodoListDataStore { }
namespace ExtensionMethod { }
namespace GameInput { }
namespace CommonSetting { }
namespace Assets.Scripts.OutGame { }
namespace Assets.Scripts.Common.util { }
namespace Assets.Scripts.Common.vo.launcher { }

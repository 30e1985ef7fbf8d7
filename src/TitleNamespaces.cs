// Namespaces that the title screen's files import (UI_Title: GAME, SettingLocal.Setting as
// "Setting"; UI_AccountLoginCN: ResourceLoad; UI_TitleBack: ModuleMaterial; UI_ServerPartitionItem:
// TownCommon) with no type of theirs in use.
namespace GAME { }
namespace SettingLocal.Setting { }
namespace ResourceLoad { }
namespace ModuleMaterial { }
namespace TownCommon { }

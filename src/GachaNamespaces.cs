// Namespaces that gacha files import (UI_Gacha.Tutorial: MasterData, UI_Gacha.WeaponResult:
// UIGuideManagerData); no member of them is used.
namespace MasterData
{
}

namespace UIGuideManagerData
{
}

// Namespaces that gacha files import (UI_Gacha.2: MasterData, UI_Gacha.7: UIGuideManagerData); no
// member of them is used.
namespace MasterData
{
}

namespace UIGuideManagerData
{
}

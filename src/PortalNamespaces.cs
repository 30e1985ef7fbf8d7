// Names that portal files import without using a member of them: UI_Portal (using MasterDataTable),
// the lobby player item and the online dialog (using ServerDataDefine), and the location, mission
// item and mission list files (using Message = MessageBase).
namespace MasterDataTable { }
namespace ServerDataDefine { }
namespace MessageBase { }

// Namespaces of the network layer that game files import (using Network; ...) without needing a
// type from them here; their requests and models are the classes beside this file.
namespace Network { }
namespace Network.ApiRequestArgument { }
namespace PacketHandler { }
namespace response { }

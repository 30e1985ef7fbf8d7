// Namespaces that the town's models and buildings import (using Quest; using Master;) without
// needing a type from them; their models are the classes beside this file.
namespace Quest { }
namespace Master { }

// Namespaces that the menu's files import and take nothing from.
namespace TutorialFlow { }
namespace CallbackDefs { }

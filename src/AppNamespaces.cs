// The game's App.Msg namespace, which files import (using App.Msg;) without needing a type from it
// here: the message texts are read through Message.Common_msg and MessageManager.
namespace App.Msg { }

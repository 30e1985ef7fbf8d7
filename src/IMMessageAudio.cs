/// <summary>
/// Audio chat message that shows its clip length as whole seconds followed by a quote mark, and
/// picks a different prefab for the user's own messages.
/// </summary>
public class IMMessageAudio : IMMessageBase {
    [System.NonSerialized]
    public gotye.GotyeMessage gotyeMessage;

    public IMMessageAudio() { Type = IMMessageType.Audio; }

    public override string getContent() {
        try {
            // Clips under 1000 show as 1 so they never read 0.
            if (gotyeMessage.media.Duration < 1000) {
                return "1\"";
            } else {
                // Integer division truncates, so 2500 gives "2\"".
                return string.Format("{0}\"", gotyeMessage.media.Duration / 1000);
            }
        } catch (System.Exception) {
        }
        // Reached when reading the duration throws, such as with no message attached.
        return "1\"";
    }

    public override string getPrefabPath() {
        return "Resources_CN/UI/Prefabs/IM/UI_IMMessageAudio" + (isMyself() ? "Me" : string.Empty);
    }
}

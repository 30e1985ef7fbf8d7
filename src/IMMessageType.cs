/// <summary>
/// メッセージ種類 (IMMessageBase.type): which IMMessage class a received message is read as.
/// </summary>
public enum IMMessageType
{
    Text = 0,
    Emotion = 1,
    Portal = 2,
    Offical = 3,
    Audio = 4,
}

/// <summary>
/// 表情消息
/// </summary>
public class IMMessageEmotion : IMMessageBase
{
    [System.Serializable]
    public class Param
    {
        public string filePath;
    };
    public Param content = new Param();

    public IMMessageEmotion()
    {
        // Setting Type puts the discriminator into the JSON, and CreateMessageWithJson switches on
        // it when rebuilding.
        Type = IMMessageType.Emotion;
    }

    public override string getContent()
    {
        return content.filePath;
    }

    public override string getPrefabPath()
    {
        // The "Me" suffix picks the prefab variant for the local player's own messages.
        return "Resources_CN/UI/Prefabs/IM/UI_IMMessageEmotion" + ( isMyself() ? "Me" : string.Empty );
    }
}

/// <summary>
/// 文本消息
/// </summary>
public class IMMessageText : IMMessageBase
{
    [System.Serializable]
    public class Param
    {
        public string text;
    };
    public Param content = new Param();

    /// <summary>
    /// 构造函数
    /// </summary>
    public IMMessageText()
    {
        // This type makes the factory build an IMMessageText and overwrite its text from the SDK
        // message's text field.
        Type = IMMessageType.Text;
    }

    /// <summary>
    /// see comment in base class
    /// </summary>
    public override string getContent()
    {
        return content.text;
    }

    /// <summary>
    /// see comment in base class
    /// </summary>
    public override string getPrefabPath()
    {
        // Uses the same prefab pair as portal messages, with "Me" for the local sender.
        return "Resources_CN/UI/Prefabs/IM/UI_IMMessage" + ( isMyself() ? "Me" : string.Empty );
    }
}

/// <summary>
/// 系统公告消息
/// </summary>
public class IMMessageOffical : IMMessageBase
{
    [System.Serializable]
    public class Param
    {
        /// <summary>
        /// 文本消息
        /// </summary>
        public string text;
        /// <summary>
        /// 种类
        /// </summary>
        public int category;
    }

    public Param content = new Param();

    public IMMessageOffical()
    {
        // The Offical type tells CreateMessageWithJson to rebuild this subclass.
        Type = IMMessageType.Offical;
    }

    public override string getContent()
    {
        return content.text;
    }

    public override string getPrefabPath()
    {
        // There is no "Me" variant here: every sender's notice uses the same prefab.
        return "Resources_CN/UI/Prefabs/IM/UI_IMMessageOffical";
    }
}

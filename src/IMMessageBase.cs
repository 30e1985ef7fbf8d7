/*
 * Holds the common part of a chat message payload that is serialized to JSON and sent with SDK
 * messages. The constructor stamps a new guid, the sender's account and nickname, the UTC send
 * time and the player's current leader card. It therefore needs GameCommunication and a loaded
 * player with a current deck. Subclasses add a content object and override getContent and
 * getPrefabPath. Two messages count as equal when sender and guid match.
 */
using System;
using System.Globalization;

/// <summary>
/// 消息
/// </summary>
public class IMMessageBase
{
    /// <summary>
    /// 卡片信息
    /// </summary>
    public class CardInfo
    {
        /// <summary>
        /// These fields copy the current deck's leader card, so the receiving side can show the
        /// sender's card.
        /// </summary>
        public int cardId;
        public int rarity;
        public int ismajor;
        public int evolstep;
    }
    /// <summary> guid </summary>
    public String guid;
    /// <summary>玩家网络账号</summary>
    public String gotyeUserName;
    /// <summary>玩家昵称</summary>
    public String name;
    /// <summary>卡片信息</summary>
    public CardInfo card;
    /// <summary>整个消息的顺序</summary>
    public String wholeSeq;
    /// <summary> 消息的发送时间，参照UTC时间</summary>
    public String sendTime;
    /// <summary> 消息类型 </summary>
    public int type;

    /// <summary>
    /// 构造函数
    /// </summary>
    public IMMessageBase()
    {
        // A new guid for each instance is half of the identity used by Equals.
        guid = Guid.NewGuid().ToString();
        gotyeUserName = Singleton<GameCommunication>.I.GetUserName();
        name = Singleton<GlobalDataManager>.I.m_Player.info.name;
        // The invariant culture keeps the string readable by the SendTime getter whatever the
        // device's locale.
        sendTime = DateTime.UtcNow.ToString( CultureInfo.InvariantCulture );
        card = new CardInfo();
        card.cardId = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.cardId;
        card.rarity = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.rarity;
        card.ismajor = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.isMajorChara;
        // evolveStep is cast to int so it serializes as a plain number.
        card.evolstep = (int)Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.evolveStep;
        wholeSeq = string.Empty;
    }

    /// <summary>
    /// 消息的发送时间，参照本地时间
    /// </summary>
    public DateTime SendTime
    {
        // Convert.ToDateTime returns an Unspecified kind. SpecifyKind marks it as UTC so that
        // ToLocalTime shifts it by the local offset.
        get { return DateTime.SpecifyKind( Convert.ToDateTime( sendTime, CultureInfo.InvariantCulture ), DateTimeKind.Utc ).ToLocalTime(); }
        set { sendTime = value.ToString( CultureInfo.InvariantCulture ); }
    }

    /// <summary>
    /// 消息类型
    /// </summary>
    public IMMessageType Type
    {
        // The int field is what gets serialized. This property only casts it to and from the enum.
        get { return (IMMessageType)type; }
        set { type = (int)value; }
    }

    /// <summary>
    /// 获取整条消息的序列
    /// </summary>
    /// <returns></returns>
    public string getWholeSequence()
    {
        return wholeSeq;
    }

    /// <summary>
    /// 获取是否为该消息的拥有者
    /// </summary>
    /// <returns></returns>
    public bool isMyself()
    {
        // A message is the local player's own when its stored account matches the current user
        // name.
        return gotyeUserName.Equals( Singleton<GameCommunication>.I.GetUserName() );
    }

    /// <summary>
    /// 获取格式化后的名称
    /// </summary>
    /// <returns></returns>
    public virtual string getFormatName()
    {
        // The time is shown as local 24-hour time after two spaces, for example "name  14:03:09".
        return string.Format( "{0}  {1:HH:mm:ss}", name, SendTime );
    }

    /// <summary>
    /// 获取消息的实际显示内容
    /// </summary>
    /// <returns></returns>
    public virtual string getContent()
    {
        return string.Empty;
    }

    /// <summary>
    /// 获取用于实例化的预制体路径
    /// </summary>
    /// <returns></returns>
    public virtual string getPrefabPath()
    {
        return string.Empty;
    }

    /// <summary>
    /// 重载Object类的equals方法
    /// </summary>
    /// <param name="obj">需要比较的消息</param>
    /// <returns>true:相同的消息(同一个发送者且都拥有同一个guid时)
    /// false:guid或发送者不一样时，就判定为不同的消息</returns>
    public override bool Equals( object obj )
    {
        //发送者和guid相同时，才是同一个消息
        if ( obj is IMMessageBase )
        {
            IMMessageBase msg = (IMMessageBase)obj;
            // Both sender and guid must match, so a resent copy of the same message compares
            // equal.
            return msg.gotyeUserName.Equals( gotyeUserName ) && msg.guid.Equals( guid );
        }
        return false;
    }
}

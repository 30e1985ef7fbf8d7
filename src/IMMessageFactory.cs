/*
 * Turns chat payloads into wire strings and back again. Serialize writes the JSON of the runtime
 * type and by default encrypts it with the chat key and IV. CreateMessageWithGotyeMessage reads
 * the SDK message's UTF-8 extra data, decrypts it and parses it in two passes. The first pass
 * reads only the type; the second builds the matching subclass. Text bodies come from the SDK
 * text, and audio messages keep the SDK message. Every failure gives null or an empty string
 * instead of an exception.
 */
using gotye;
using System;
using System.Text;
/// <summary>
/// 消息工厂
/// </summary>
public class IMMessageFactory
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public IMMessageFactory()
    {
    }

    /// <summary>
    /// 创建一个实体
    /// </summary>
    /// <typeparam name="T">类型名称。类型不存在会报错</typeparam>
    /// <returns></returns>
    public static T createMessage<T>() where T : IMMessageBase, new()
    {
        return new T();
    }

    /// <summary>
    /// 序列化消息
    /// </summary>
    /// <param name="message">需要序列化的消息</param>
    /// <param name="encrypt">是否需要加密发送</param>
    /// <returns></returns>
    public static string Serialize( IMMessageBase message, bool encrypt = true )
    {
        try
        {
            // Passing GetType() rather than the declared type makes subclass content fields
            // serialize as well.
            string message_json = JSONSerializer.Serialize( message, message.GetType() );
            if ( encrypt )
                message_json = Cipher.EncryptRJ128(Cipher.DEFAULT_NETWORKHASH, Cipher.DEFAULT_IV_128_CHAT, message_json );
            return message_json;
        }
        catch ( Exception )
        {
            // Any serialization or encryption failure gives an empty string, which is then sent as
            // an empty payload.
            return string.Empty;
        }
    }

    /// <summary>
    /// 从GotyeMessage中读取消息
    /// </summary>
    /// <param name="gotyeMessage"></param>
    /// <returns></returns>
    public static IMMessageBase CreateMessageWithGotyeMessage( GotyeMessage gotyeMessage )
    {
        string formatJson;
        try
        {
            formatJson = Encoding.UTF8.GetString( gotyeMessage.GetExtraData() );
        }
        catch ( Exception )
        {
            return null;
        }

        // The extra data is assumed to be encrypted, since the decrypt default is used.
        IMMessageBase message = CreateMessageWithJson( formatJson );

        //对text消息是不能使用extraData方式传递的，只能使用text传递。所以这里当做特例简单处理了。
        if ( message != null && message.Type == IMMessageType.Text )
        {
            // The SDK's "Not utf8 text!" marker is replaced with a localized alert, so the raw
            // marker is never shown.
            if ( gotyeMessage.text.Contains( "Not utf8 text!" ) )
                ( (IMMessageText)message ).content.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MESSAGE_ILLEGAL_ALERT );
            else
                ( (IMMessageText)message ).content.text = gotyeMessage.text;
        }


        if ( message != null && message.Type == IMMessageType.Audio )
        {
            ( (IMMessageAudio)message ).gotyeMessage = gotyeMessage;
        }
        return message;
    }

    /// <summary>
    /// 从json数据中创建类
    /// </summary>
    /// <param name="json">json数据</param>
    /// <param name="decrypt">是否解密（默认会对消息加密）</param>
    /// <returns></returns>
    public static IMMessageBase CreateMessageWithJson( string json, bool decrypt = true )
    {
        if ( decrypt )
        {
            byte[] decJson = null;
            //解密消息
            try
            {
                decJson = Cipher.DecryptRJ128Byte(Cipher.DEFAULT_NETWORKHASH, Cipher.DEFAULT_IV_128_CHAT, json );
                json = Encoding.UTF8.GetString( decJson );
            }
            catch ( Exception )
            {
                return null;
            }
        }
        IMMessageBase result = null;

        // Text without both braces cannot be JSON from this game, so it gives null before any
        // parse is tried.
        if ( json.Contains( "{" ) && json.Contains( "}" ) )
        {
        }
        else
        {
            //代表这是个非Gotye服务器的字符串。
            return result;
        }

        try
        {

            // The first pass uses the base type only to read the type discriminator. The chosen
            // subclass then parses the same JSON again to fill its content.
            IMMessageBase message = JSONSerializer.Deserialize<IMMessageBase>( json );

            switch ( message.Type )
            {
                case IMMessageType.Portal:
                    result = JSONSerializer.Deserialize<IMMessagePortal>( json );
                    break;
                case IMMessageType.Text:
                    result = JSONSerializer.Deserialize<IMMessageText>( json );
                    break;
                case IMMessageType.Emotion:
                    result = JSONSerializer.Deserialize<IMMessageEmotion>( json );
                    break;
                case IMMessageType.Offical:
                    result = JSONSerializer.Deserialize<IMMessageOffical>( json );
                    break;
                case IMMessageType.Audio:
                    result = JSONSerializer.Deserialize<IMMessageAudio>( json );
                    break;
                // Unknown type values give null, so callers must handle unrecognised messages.
                default:
                    result = null;
                    break;
            }
        }
        catch ( Exception )
        {
             
        }
        
        // A parse failure in either pass leaves result null.
        return result;
    }
}

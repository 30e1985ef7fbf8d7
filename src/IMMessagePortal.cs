/*
 * Carries a co-op invitation: the party number, quest, difficulty and location. Its display text
 * is chosen from a localized template that depends on the game type. The message is drawn with the
 * same prefab pair as plain text.
 */
using System;

/// <summary>
/// 传送门消息
/// </summary>
public class IMMessagePortal : IMMessageBase
{
    [System.Serializable]
    public class Param
    {
        public int gameType;
        public string partyNumber;
        public int questId;
        public int difficulty;
        public string questName;
        public int locationId;
        public string locationName;
    }

    public Param content = new Param();

    public IMMessagePortal()
    {
        Type = IMMessageType.Portal;
    }

    public override string getContent()
    {
        // gameType is stored as an int for serialization and cast back to the co-op enum here.
        CoopManager.GameType gameType = (CoopManager.GameType)content.gameType;
        string message = string.Empty;

        switch ( gameType )
        {
            case CoopManager.GameType.Coop2p:
                message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.IMMESSAGE_PORTAL_2P ), content.partyNumber, content.difficulty, content.questName );
                break;
            case CoopManager.GameType.Coop4:
                message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.IMMESSAGE_PORTAL_4P ), content.partyNumber, content.difficulty, content.questName );
                break;
            case CoopManager.GameType.Single2p:
                // The single-player template takes no arguments, so none of the content fields
                // appear in it.
                message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.IMMESSAGE_PORTAL_S2P ) );
                break;
            case CoopManager.GameType.Point4p:
                message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.IMMESSAGE_PORTAL_POINT_4P ), content.locationName, content.questName );
                break;
        }

        // Game types not listed above leave the message empty.
        return message;
    }

    public override string getPrefabPath()
    {
        // This shares the text message prefabs, with "Me" for the local player's own invitations.
        return "Resources_CN/UI/Prefabs/IM/UI_IMMessage" + ( isMyself() ? "Me" : string.Empty );
    }
}

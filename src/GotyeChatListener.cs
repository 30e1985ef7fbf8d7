/*
 * Receives the chat SDK's callbacks and passes successful results on to Action fields that the
 * owner assigns. Send, report and decode results all share onMessageOperateCall. Voice recording
 * ends in onStopTalk, which restores the game's sound. It then either shows a "too short" dialog
 * when no message was produced, or attaches an encrypted game payload to the recorded message and
 * sends it through the API given to the constructor.
 */
using gotye;
using System.Collections.Generic;
using System;

public class GotyeChatListener : ChatListener, GotyeListener
{
    private GotyeAPI m_GotyeAPI;
    public Action<List<GotyeMessage>> onGetMessageListCall;
    public Action<GotyeMessage> onMessageOperateCall;
    public Action<GotyeMessage> onMessageDownloadCall;
    public Action<GotyeMessage> onMessageReceiveCall;

    public GotyeChatListener( GotyeAPI api )
    {
        m_GotyeAPI = api;
    }

    public void onSendMessage( GotyeStatusCode code, GotyeMessage message )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onSendMessage : " + code );

        // Results with any code other than CODE_OK are logged and then dropped, so subscribers see
        // only successes.
        if ( code == GotyeStatusCode.CODE_OK )
        {
            if ( onMessageOperateCall != null )
                onMessageOperateCall( message );
        }
    }

    public void onReceiveMessage( GotyeStatusCode code, GotyeMessage message )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onReceiveMessage : " + code );

        if ( code == GotyeStatusCode.CODE_OK )
        {
            if ( onMessageReceiveCall != null )
                onMessageReceiveCall( message );
        }
    }

    public void onDownloadMessage( GotyeStatusCode code, GotyeMessage message )
    {
        if ( code == GotyeStatusCode.CODE_OK )
        {
            if ( onMessageDownloadCall != null )
                onMessageDownloadCall( message );
        }
    }

    public void onReleaseMessage( GotyeStatusCode code )
    {
    }

    public void onReport( GotyeStatusCode code, GotyeMessage message )
    {
        if ( code == GotyeStatusCode.CODE_OK )
        {
            if ( onMessageOperateCall != null )
                onMessageOperateCall( message );
        }
    }

    public void onStartTalk( GotyeStatusCode code, bool isRealTime, int targetType, GotyeChatTarget target )
    {
    }

    public void onStopTalk( GotyeStatusCode code, GotyeMessage message, bool isVoiceReal )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onStopTalk : " + code.ToString() );
        Singleton<GameCommunication>.I.CheckSound();
        Singleton<SoundManager>.I.ReopenVolumeAfterChat();

        // A null message means the recording produced nothing. The dialog appears only while
        // GameCommunication reports no audio message as sent, and setting that flag stops it from
        // appearing again.
        if ( message == null )
        {
            Singleton<GameCommunication>.I.DebugGotyeLog( "onStopTalk : shit happened" );
            //会话时间太短
            if ( !Singleton<GameCommunication>.I.GetAudioMessageSent() )
            {
                Singleton<GameCommunication>.I.SetAudioMessageSent();
                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.IMMESSAGE_TALK_TIME_SHORT ), null );
            }
            return;
        }

        // Only non-real-time voice is sent here. Real-time voice only reaches the flag update
        // below.
        if ( !isVoiceReal && message != null )
        {
            // The base constructor stamps the sender, time and leader card. The Audio type lets
            // the receiving side's factory rebuild this as an IMMessageAudio.
            IMMessageBase audioMessage = IMMessageFactory.createMessage<IMMessageBase>();

            audioMessage.Type = IMMessageType.Audio;
            Singleton<GameCommunication>.I.DebugGotyeLog("onStopTalk : send out audio message");
            // The payload is encrypted JSON stored as UTF-8 extra data.
            // CreateMessageWithGotyeMessage reverses exactly these steps on receipt.
            message.PutExtraData( System.Text.Encoding.UTF8.GetBytes( IMMessageFactory.Serialize( audioMessage, true ) ) );
            m_GotyeAPI.SendMessage( message );

            // Sends into the public room are recorded on GameCommunication through SentPublicMsg.
            if (message.receiver.ID == Singleton<GameCommunication>.I.GetPublicRoomID())
            {
                Singleton<GameCommunication>.I.SentPublicMsg = true;
            }
        }

        Singleton<GameCommunication>.I.SetAudioMessageSent();
    }

    public void onDecodeMessage( GotyeStatusCode code, GotyeMessage message )
    {
        if ( code == GotyeStatusCode.CODE_OK )
        {
            if ( onMessageOperateCall != null )
                onMessageOperateCall( message );
        }
    }

    public void onGetMessageList( GotyeStatusCode code, List<GotyeMessage> list )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onGetMessageList : " + code );
        if ( code == GotyeStatusCode.CODE_OK )
        {
            if ( onGetMessageListCall != null )
                onGetMessageListCall( list );
        }
    }
}

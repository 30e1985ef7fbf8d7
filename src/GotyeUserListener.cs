/*
 * Handles the SDK's user and friend callbacks as a one-shot listener. Each callback logs its name
 * and then removes this instance from the API given to the constructor. So one registration
 * receives only the first user-related response, whichever kind it is. The friend and add-friend
 * callbacks also log nicknames; no other result data is used.
 */
using gotye;
using System.Collections.Generic;
using System;

public class GotyeUserListener : GotyeListener, UserListener
{
    private GotyeAPI m_GotyeAPI;
    public Action onFinishOperateCall;

    public GotyeUserListener( GotyeAPI api )
    {
        m_GotyeAPI = api;
    }

    public void onRequestUserInfo( GotyeStatusCode code, GotyeUser user )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onRequestUserInfo" );
        // Removing itself on any result, success or not, ends this listener's single use. A new
        // request must register a listener again.
        m_GotyeAPI.RemoveListener( this );
    }

    public void onModifyUserInfo( GotyeStatusCode code, GotyeUser user )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onModifyUserInfo" );
        m_GotyeAPI.RemoveListener( this );
    }

    public void onSearchUserList( GotyeStatusCode code, List<GotyeUser> mList, int pagerIndex )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onSearchUserList" );
        m_GotyeAPI.RemoveListener( this );
    }

    public void onAddFriend( GotyeStatusCode code, GotyeUser user )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onAddFriend" );
        // The nickname is read without checking the status code, so this depends on the SDK always
        // passing a user.
        Singleton<GameCommunication>.I.DebugGotyeLog( "add friend: " + user.NickName );
        m_GotyeAPI.RemoveListener( this );
    }

    public void onGetFriendList( GotyeStatusCode code, List<GotyeUser> mList )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onGetFriendList" );
        // Every friend's nickname is logged before the listener removes itself.
        foreach ( GotyeUser user in mList )
        {
            Singleton<GameCommunication>.I.DebugGotyeLog( "friend: " + user.NickName );
        }
        m_GotyeAPI.RemoveListener( this );
    }

    public void onAddBlocked( GotyeStatusCode code, GotyeUser user )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onAddBlocked" );
        m_GotyeAPI.RemoveListener( this );
    }

    public void onRemoveFriend( GotyeStatusCode code, GotyeUser user )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onRemoveFriend" );
        m_GotyeAPI.RemoveListener( this );
    }

    public void onRemoveBlocked( GotyeStatusCode code, GotyeUser user )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onRemoveBlocked" );
        m_GotyeAPI.RemoveListener( this );
    }

    public void onGetBlockedList( GotyeStatusCode code, List<GotyeUser> mList )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onGetBlockedList" );
        m_GotyeAPI.RemoveListener( this );
    }

    public void onGetProfile( GotyeStatusCode code, GotyeUser user )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onGetProfile" );
        m_GotyeAPI.RemoveListener( this );
    }
}

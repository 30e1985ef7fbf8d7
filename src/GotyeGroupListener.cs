/*
 * Passes the SDK's group callbacks on to four Action fields; all other group events are ignored.
 * Results of this client's own requests are passed on only with CODE_OK. Dismiss and kick
 * notifications about other users are passed on with no status check. Both kinds share
 * onDismissGroupCall and onKickedGroupCall, so subscribers must accept either a null or a real
 * user in the second argument.
 */
using gotye;
using System.Collections.Generic;
using System;

public class GotyeGroupListener : GotyeListener,GroupListener
{
    public Action<GotyeGroup> onJoinGroupCall;
    public Action<GotyeGroup> onLeaveGroupCall;
    public Action<GotyeGroup, GotyeUser> onDismissGroupCall;
    public Action<GotyeGroup, GotyeUser> onKickedGroupCall;

    public void onCreateGroup( GotyeStatusCode code, GotyeGroup group )
    {
    }

    public void onJoinGroup( GotyeStatusCode code, GotyeGroup group )
    {

        if ( code == GotyeStatusCode.CODE_OK )
        {
            if ( onJoinGroupCall != null )
                onJoinGroupCall( group );
        }
    }

    public void onLeaveGroup( GotyeStatusCode code, GotyeGroup group )
    {
        if ( code == GotyeStatusCode.CODE_OK )
        {
            if ( onLeaveGroupCall != null )
                onLeaveGroupCall( group );
        }
    }

    public void onDismissGroup( GotyeStatusCode code, GotyeGroup group )
    {
        if ( code == GotyeStatusCode.CODE_OK )
        {
            // The user is null here because the status callback gives no user. This is how
            // subscribers can tell this case apart from the onUserDismissGroup notification.
            if ( onDismissGroupCall != null )
                onDismissGroupCall( group, null );
        }
    }

    public void onKickOutUser( GotyeStatusCode code, GotyeGroup group )
    {
        if ( code == GotyeStatusCode.CODE_OK )
        {
            if ( onKickedGroupCall != null )
                onKickedGroupCall( group, null );
        }
    }

    public void onGetGroupList( GotyeStatusCode code, List<GotyeGroup> grouplist )
    {
    }

    public void onRequestGroupInfo( GotyeStatusCode code, GotyeGroup group )
    {
    }

    public void onGetGroupMemberList( GotyeStatusCode code, List<GotyeUser> allList, List<GotyeUser> curList, GotyeGroup group, int pagerIndex )
    {
    }

    public void onReceiveGroupInvite( GotyeStatusCode code, GotyeGroup group, GotyeUser sender, string message )
    {
    }

    public void onReceiveRequestJoinGroup( GotyeStatusCode code, GotyeGroup group, GotyeUser sender, string message )
    {
    }

    public void onReceiveReplayJoinGroup( GotyeStatusCode code, GotyeGroup group, GotyeUser sender, string message, bool isAgree )
    {
    }

    public void onGetOfflineMessageList( GotyeStatusCode code, List<GotyeMessage> messagelist )
    {
    }

    public void onSearchGroupList( GotyeStatusCode code, List<GotyeGroup> mList, List<GotyeGroup> curList, int pageIndex )
    {
    }

    public void onModifyGroupInfo( GotyeStatusCode code, GotyeGroup gotyeGroup )
    {
    }

    public void onChangeGroupOwner( GotyeStatusCode code, GotyeGroup group )
    {
    }

    public void onUserJoinGroup( GotyeGroup group, GotyeUser user )
    {
    }

    public void onUserLeaveGroup( GotyeGroup group, GotyeUser user )
    {
    }

    public void onUserDismissGroup( GotyeGroup group, GotyeUser user )
    {
        // This is a push notification with no status code, so it is always passed on when a
        // subscriber exists, together with the acting user.
        if ( onDismissGroupCall != null )
            onDismissGroupCall( group, user );
    }

    public void onUserKickdFromGroup( GotyeGroup group, GotyeUser kicked, GotyeUser actor )
    {
        // Only the kicked user is passed on; the actor argument is dropped.
        if ( onKickedGroupCall != null )
            onKickedGroupCall( group, kicked );
    }

    public void onSendNotify( GotyeStatusCode code, GotyeNotify notify )
    {
    }
}

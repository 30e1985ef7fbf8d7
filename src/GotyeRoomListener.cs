/*
 * Handles room callbacks. Entering a room and room-info results are passed on to Action fields. A
 * room-list result picks the game's special rooms by name and enters each of them. The rooms found
 * are stored on GameCommunication as PortalRoom, OfficalRoom and PublicRoom.
 */
using gotye;
using System.Collections.Generic;
using System;

public class GotyeRoomListener : GotyeListener, RoomListener
{
    public Action<GotyeRoom> onGetRoomInfoCall;
    public Action<GotyeRoom,GotyeStatusCode> onEnterRoomCall;

    public void onEnterRoom( GotyeStatusCode code, GotyeRoom room )
    {
        // The status code is passed on unchecked, so the subscriber decides whether the entry
        // succeeded. A null room is dropped.
        if ( onEnterRoomCall != null && room != null )
            onEnterRoomCall( room, code );
    }

    public void onLeaveRoom( GotyeStatusCode code, GotyeRoom room )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onLeaveRoom" );
        Singleton<GameCommunication>.I.DebugGotyeLog( room.ID );
    }

    public void onGetRoomList( GotyeStatusCode code, List<GotyeRoom> gotyeroom )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onGetRoomList" );
        Singleton<GameCommunication>.I.DebugGotyeLog( code );

        // The list is walked whatever the code. A name containing several markers is stored in
        // each matching slot and entered once per match.
        foreach ( GotyeRoom item in gotyeroom )
        {
            Singleton<GameCommunication>.I.DebugGotyeLog( item.ID + "|" + item.Name );

            // The match is a case-sensitive substring, so any room name that contains the marker
            // is accepted, and a later match replaces an earlier one.
            if ( item.Name.Contains( "PORTAL" ) )
            {
                Singleton<GameCommunication>.I.DebugGotyeLog( "set PortalRoom" );
                Singleton<GameCommunication>.I.PortalRoom = item;
                Singleton<GameCommunication>.I.EnterRoom( item );
            }
            if ( item.Name.Contains( "OFFICAL" ) )
            {
                Singleton<GameCommunication>.I.DebugGotyeLog( "set OfficalRoom" );
                Singleton<GameCommunication>.I.OfficalRoom = item;
                Singleton<GameCommunication>.I.EnterRoom( item );
            }
            if ( item.Name.Contains( "PUBLIC" ) )
            {
                Singleton<GameCommunication>.I.DebugGotyeLog( "set PublicRoom" );
                Singleton<GameCommunication>.I.PublicRoom = item;
                Singleton<GameCommunication>.I.EnterRoom( item );
            }
        }
    }

    public void onGetRoomMemberList( GotyeStatusCode code, GotyeRoom room, List<GotyeUser> totalMembers, List<GotyeUser> currentPageMembers, int pageIndex )
    {
    }

    public void onRequestRoomInfo( GotyeStatusCode code, GotyeRoom room )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( "onGetRoomList = " + code.ToString() );
        // A null room is not passed on. The status code is only logged.
        if ( onGetRoomInfoCall != null && room != null )
            onGetRoomInfoCall( room );
    }
}

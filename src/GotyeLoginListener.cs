/*
 * Logs login and logout status codes and passes them on to two Action fields. A reconnect reuses
 * the login callback, so subscribers see it as a completed login.
 */
using gotye;
using System;

public class GotyeLoginListener : GotyeListener,LoginListener
{
    public Action onLoginFinishCall;
    public Action<bool> onLogoutFinishCall;

    public void onLogin( GotyeStatusCode code, GotyeUser loginUser )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( " onLogin=" + code.ToString() );
        // This fires whatever the status code, so subscribers must not take it as proof of a
        // successful login.
        if ( onLoginFinishCall != null )
            onLoginFinishCall();
    }

    public void onLogout( GotyeStatusCode code )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( " onLogout=" + code.ToString() );
        if ( onLogoutFinishCall != null )
            onLogoutFinishCall( code == GotyeStatusCode.CODE_FORCELOGOUT );
    }

    public void onReconnecting( GotyeStatusCode code, GotyeUser loginUser )
    {
        Singleton<GameCommunication>.I.DebugGotyeLog( " onReconnect=" + code.ToString() );
        if ( onLoginFinishCall != null )
            onLoginFinishCall();
    }
}

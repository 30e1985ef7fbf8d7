/*
 * Handles audio playback callbacks. Only the stop event does anything: it clears
 * GameCommunication's playing state when that singleton still exists.
 */
using gotye;


public class GotyePlayListener : GotyeListener, PlayListener
{
    public void onPlayStart( GotyeStatusCode code, GotyeMessage message )
    {
    }

    public void onPlaying( GotyeStatusCode code, int position )
    {
    }

    public void onPlayStop( GotyeStatusCode code )
    {
        // The IsValid check lets a late stop callback arrive safely after GameCommunication has
        // gone.
        if (Singleton<GameCommunication>.IsValid())
        {
            Singleton<GameCommunication>.I.ResetAudioPlayingState();
        }
    }

    public void onPlayStartReal( GotyeStatusCode code, GotyeRoom room, GotyeUser who )
    {
    }
}

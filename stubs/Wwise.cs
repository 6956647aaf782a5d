// Stand-in for Wwise's AkSoundEngine, the game's audio engine: posting an event prints it and returns a new
// playing id; stopping prints the id.
using UnityEngine;

public static class AkSoundEngine
{
    static uint lastPlayingId;
    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        lastPlayingId++;
        Debug.Log("sound " + eventName + " playing id " + lastPlayingId);
        return lastPlayingId;
    }
    public static void StopPlayingID(uint playingId) { Debug.Log("sound stopped playing id " + playingId); }
}

// Replacement for the outside first-person kit's PlayAudioAtPos: plays a clip from a new object at
// a position, and removes that object afterwards.
using UnityEngine;

public static class PlayAudioAtPos
{
    public static void PlayClipAt(AudioClip clip, Vector3 position, float volume, float blend, float pitch, float minDistance, float maxDistance)
    {
        GameObject player = new GameObject("One shot audio");
        player.transform.position = position;
        AudioSource source = player.AddComponent<AudioSource>();
        source.volume = volume;
        source.PlayOneShot(clip);
        Object.Destroy(player);
    }
}

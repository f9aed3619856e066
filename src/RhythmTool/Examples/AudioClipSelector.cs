/*
 * Cycles through the clip list in a loop, replacing the player's rhythm data with a fresh analysis
 * of each next clip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RhythmTool.Examples
{

public class AudioClipSelector : SongSelector
{

    public List<AudioClip> songs;

    /// <summary>
    /// Starts at -1 so the first call, made from Start, selects index 0.
    /// </summary>
    int currentSong = -1;

    void Start() => NextSong();

    public override void NextSong()
    {
        base.NextSong();

        Destroy(player.rhythmData);

        currentSong++;

        if(currentSong >= songs.Count)
        {
            currentSong = 0;
        }

        AudioClip clip = songs[currentSong];

        RhythmData data = analyzer.Analyze(clip, 6);
        player.rhythmData = data;
    }
}

}

/*
 * Checks the generated ambience clip, the four bird clips and the first bird one-shot, then that
 * quitting stops and destroys them.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public sealed class NatureAudioTests
{
    [Fact]
    public void TheAmbienceLoopsSeamlesslyBirdsSingAndQuittingFreesTheSound()
    {
        Game.Start();
        AudioSource ambience = GameObject.FindObjects<AudioSource>().Single(source => source.loop);
        AudioClip clip = ambience.clip;
        Assert.True(ambience.isPlaying);
        // 793800 samples at 44100 per second make an 18-second clip.
        Assert.Equal(793800, clip.samples);
        Assert.Equal(44100, clip.frequency);
        float[] samples = new float[clip.samples];
        clip.GetData(samples, 0);
        // The loop is seamless only if the last sample lands within 0.005 of the first.
        Assert.InRange(Mathf.Abs(samples[samples.Length - 1] - samples[0]), 0f, 0.005f);

        AudioClip[] birds = (AudioClip[])typeof(ProceduralNatureAudio)
            .GetField("birdClips", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(Game.Find<ProceduralNatureAudio>());
        Assert.Equal(4, birds.Distinct().Count(bird => bird != null));

        Game.Run("539");
        Assert.Empty(AudioSource.OneShots);
        // 539 frames give no bird, but 1200 frames in all give exactly one.
        Game.Run("661");
        (AudioClip bird, float pitch, float pan) = Assert.Single(AudioSource.OneShots);
        Assert.Contains(bird, birds);
        Assert.InRange(pitch, 0.93f, 1.08f);
        Assert.InRange(pan, -0.72f, 0.72f);

        UnityPlayer.Quit();
        Assert.False(ambience.isPlaying);
        // Destroyed objects compare equal to null, so this checks that Quit destroyed every clip.
        Assert.True(clip == null && birds.All(destroyed => destroyed == null));
    }
}

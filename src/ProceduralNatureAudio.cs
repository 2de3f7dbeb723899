/*
 * Synthesizes all its sound at startup and plays it through two non-spatial AudioSources on a
 * child object: a looping bed of water and wind noise, and short chirps at random intervals. Awake
 * seeds one System.Random, creates the sources, and renders the ambience clip and four bird clips.
 * The same generator also drives bird timing, pan and pitch, so the whole sequence repeats each
 * run. OnEnable starts the loop and schedules the first bird. Update fires a bird when its time
 * comes and reschedules. OnDestroy stops and destroys everything generated, once.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
[AddComponentMenu("Lake Walk/Procedural Nature Audio")]
public sealed class ProceduralNatureAudio : MonoBehaviour
{
    private const int SampleRate = 44100;
    private const int AmbienceLengthSeconds = 18;
    private const int BirdClipCount = 4;

    [Header("Громкость")]
    [SerializeField, Range(0f, 1f)] private float ambienceVolume = 0.4f;
    [SerializeField, Range(0f, 1f)] private float birdsVolume = 0.28f;

    [Header("Птицы")]
    [SerializeField, Min(2f)] private float minimumBirdDelay = 9f;
    [SerializeField, Min(3f)] private float maximumBirdDelay = 20f;

    private GameObject audioRoot;
    private AudioSource ambienceSource;
    private AudioSource birdSource;
    private AudioClip ambienceClip;
    /// <summary>
    /// Filled by CreateAudioClips. Update treats a null first entry as not ready and plays nothing.
    /// </summary>
    private readonly AudioClip[] birdClips = new AudioClip[BirdClipCount];
    private System.Random random;
    private float nextBirdTime;
    /// <summary>
    /// Makes CleanupGeneratedAudio run its teardown only once.
    /// </summary>
    private bool cleanedUp;

    private void Awake()
    {
        // Fixed seed, so the generated audio and the bird schedule come out the same on every run.
        random = new System.Random(20903);
        CreateAudioSources();
        // Sources are created first because CreateAudioClips assigns the ambience clip to
        // ambienceSource.
        CreateAudioClips();
    }

    private void OnEnable()
    {
        if (ambienceSource != null && ambienceSource.clip != null && !ambienceSource.isPlaying)
        {
            ambienceSource.Play();
        }

        ScheduleNextBird();
    }

    private void Update()
    {
        // Uses unscaled time so birds keep sounding while Time.timeScale is 0.
        if (birdSource == null || birdClips[0] == null || Time.unscaledTime < nextBirdTime)
        {
            return;
        }

        int variation = random.Next(0, birdClips.Length);
        // A random stereo position between -0.72 and 0.72 and a pitch between 0.93 and 1.08 vary
        // each call of the four clips.
        birdSource.panStereo = Mathf.Lerp(-0.72f, 0.72f, NextFloat());
        birdSource.pitch = Mathf.Lerp(0.93f, 1.08f, NextFloat());
        birdSource.PlayOneShot(birdClips[variation]);

        ScheduleNextBird();
    }

    private void OnDisable()
    {
        if (ambienceSource != null)
        {
            ambienceSource.Stop();
        }

        if (birdSource != null)
        {
            birdSource.Stop();
        }
    }

    private void OnDestroy()
    {
        CleanupGeneratedAudio();
    }

    private void OnValidate()
    {
        // Keeps at least one second between the minimum and maximum delay.
        maximumBirdDelay = Mathf.Max(maximumBirdDelay, minimumBirdDelay + 1f);

        if (ambienceSource != null)
        {
            ambienceSource.volume = ambienceVolume;
        }

        if (birdSource != null)
        {
            birdSource.volume = birdsVolume;
        }
    }

    private void CreateAudioSources()
    {
        audioRoot = new GameObject("Generated Nature Audio");
        audioRoot.transform.SetParent(transform, false);

        ambienceSource = audioRoot.AddComponent<AudioSource>();
        ambienceSource.playOnAwake = false;
        ambienceSource.loop = true;
        ambienceSource.volume = ambienceVolume;
        ambienceSource.spatialBlend = 0f;
        ambienceSource.dopplerLevel = 0f;
        // Lower priority numbers are kept first when voices run short, so birds at 160 outrank the
        // ambience at 180.
        ambienceSource.priority = 180;

        birdSource = audioRoot.AddComponent<AudioSource>();
        birdSource.playOnAwake = false;
        birdSource.loop = false;
        birdSource.volume = birdsVolume;
        birdSource.spatialBlend = 0f;
        birdSource.dopplerLevel = 0f;
        birdSource.priority = 160;
    }

    private void CreateAudioClips()
    {
        ambienceClip = CreateAmbienceClip();
        ambienceSource.clip = ambienceClip;

        for (int index = 0; index < birdClips.Length; index++)
        {
            birdClips[index] = CreateBirdClip(index);
        }
    }

    private AudioClip CreateAmbienceClip()
    {
        // 18 s at 44100 Hz is 793800 samples. One extra second is rendered for the loop crossfade.
        int sampleCount = SampleRate * AmbienceLengthSeconds;
        int fadeSamples = SampleRate;
        float[] longBuffer = new float[sampleCount + fadeSamples];
        float[] clip = new float[sampleCount];

        float lake = 0f;
        float lakeTone = 0f;
        float wind = 0f;
        float windTone = 0f;

        for (int sample = 0; sample < longBuffer.Length; sample++)
        {
            float time = sample / (float)SampleRate;
            float white = NextFloat() * 2f - 1f;
            float airWhite = NextFloat() * 2f - 1f;

            // Two one-pole low-pass filters at different rates. Their difference keeps a band of
            // the noise, without the hiss or the slow drift.
            lake += (white - lake) * 0.014f;
            lakeTone += (white - lakeTone) * 0.0014f;
            // Two slow sine swells move the level between about 0.24 and 0.92.
            float lakeSlowSwell = 0.58f
                                  + 0.22f * Mathf.Sin(0.071f * 2f * Mathf.PI * time + 0.8f)
                                  + 0.12f * Mathf.Sin(0.037f * 2f * Mathf.PI * time + 2.1f);
            float lakeMotion = (lake - lakeTone) * lakeSlowSwell;

            wind += (airWhite - wind) * 0.052f;
            windTone += (airWhite - windTone) * 0.006f;
            float windSwell = 0.5f + 0.5f * Mathf.Sin(0.135f * 2f * Mathf.PI * time + 1.4f);
            // Squaring the swell shapes gusts: the level ranges from 0.18 in calm to 1 at the
            // peak.
            float gustEnvelope = 0.18f + 0.82f * windSwell * windSwell;
            float airMotion = (wind - windTone) * gustEnvelope;

            float distantWaterTone = Mathf.Sin(92f * 2f * Mathf.PI * time) * 0.0035f * gustEnvelope;
            // Peaks are limited to ±0.42.
            longBuffer[sample] = Mathf.Clamp(
                lakeMotion * 0.52f + airMotion * 0.27f + distantWaterTone,
                -0.42f,
                0.42f);
        }

        for (int sample = 0; sample < sampleCount; sample++)
        {
            // Makes the loop seamless by crossfading the extra rendered second into the start. At
            // sample 0 the blend is 0, so the clip takes longBuffer[793800], the sample right
            // after the clip's last one, and the wrap continues the same signal. By sample 44099
            // the blend reaches 1 and the clip is the original start, with smoothstep shaping the
            // curve.
            if (sample < fadeSamples)
            {
                float blend = sample / (float)(fadeSamples - 1);
                blend = blend * blend * (3f - 2f * blend);
                clip[sample] = Mathf.Lerp(longBuffer[sampleCount + sample], longBuffer[sample], blend);
            }
            else
            {
                clip[sample] = longBuffer[sample];
            }
        }

        AudioClip result = AudioClip.Create("Procedural Water and Wind", sampleCount, 1, SampleRate, false);
        result.SetData(clip, 0);
        return result;
    }

    private AudioClip CreateBirdClip(int variation)
    {
        // Each variation is longer, with more widely spaced notes. Variation 0 lasts 0.82 s with 2
        // notes 0.16 s apart; variation 2 lasts 0.96 s with 4 notes 0.184 s apart.
        float duration = 0.82f + variation * 0.07f;
        int sampleCount = Mathf.CeilToInt(SampleRate * duration);
        float[] clip = new float[sampleCount];

        int noteCount = 2 + variation % 3;
        float noteSpacing = 0.16f + variation * 0.012f;

        for (int note = 0; note < noteCount; note++)
        {
            float noteStart = 0.07f + note * noteSpacing;
            float noteDuration = 0.105f + (note % 2) * 0.025f;
            // Each note sweeps upward; for example, variation 0, note 0 goes from 1550 to 2190 Hz.
            float startFrequency = 1550f + variation * 145f + note * 105f;
            float endFrequency = startFrequency + 640f - note * 70f;
            int startSample = Mathf.RoundToInt(noteStart * SampleRate);
            // Clamped so a note cannot run past the end of the clip.
            int endSample = Mathf.Min(sampleCount, startSample + Mathf.RoundToInt(noteDuration * SampleRate));
            float phase = 0f;

            for (int sample = startSample; sample < endSample; sample++)
            {
                // local runs from 0 to 1 across the note. The divisor is at least 1, so a
                // one-sample note does not divide by zero.
                float local = (sample - startSample) / (float)Mathf.Max(1, endSample - startSample - 1);
                float smooth = local * local * (3f - 2f * local);
                float frequency = Mathf.Lerp(startFrequency, endFrequency, smooth);
                // Accumulating phase keeps the waveform continuous while the frequency sweeps,
                // which sin(frequency*time) would not.
                phase += 2f * Mathf.PI * frequency / SampleRate;

                // A squared sine envelope starts and ends at zero, so notes do not click.
                float envelope = Mathf.Sin(Mathf.PI * local);
                envelope *= envelope;
                float waveform = Mathf.Sin(phase) + 0.22f * Mathf.Sin(phase * 2.01f + 0.4f);
                // Added rather than assigned, so samples from overlapping notes would sum.
                clip[sample] += waveform * envelope * 0.16f;
            }
        }

        AudioClip result = AudioClip.Create("Procedural Bird " + (variation + 1), sampleCount, 1, SampleRate, false);
        result.SetData(clip, 0);
        return result;
    }

    private void ScheduleNextBird()
    {
        if (random == null)
        {
            return;
        }

        float minimum = Mathf.Max(2f, minimumBirdDelay);
        float maximum = Mathf.Max(minimum + 1f, maximumBirdDelay);
        // With defaults 9 and 20 and a draw of 0.5, the next bird is scheduled 14.5 s ahead. The 2
        // s floor and the minimum-plus-one gap hold even if the serialized values are lower.
        nextBirdTime = Time.unscaledTime + Mathf.Lerp(minimum, maximum, NextFloat());
    }

    private float NextFloat()
    {
        return (float)random.NextDouble();
    }

    private void CleanupGeneratedAudio()
    {
        if (cleanedUp)
        {
            return;
        }

        cleanedUp = true;

        if (ambienceSource != null)
        {
            ambienceSource.Stop();
            // The clip is detached from the source before it is destroyed below.
            ambienceSource.clip = null;
        }

        if (birdSource != null)
        {
            birdSource.Stop();
        }

        DestroyGeneratedObject(ambienceClip);
        ambienceClip = null;

        for (int index = 0; index < birdClips.Length; index++)
        {
            DestroyGeneratedObject(birdClips[index]);
            birdClips[index] = null;
        }

        DestroyGeneratedObject(audioRoot);
        audioRoot = null;
    }

    private static void DestroyGeneratedObject(UnityEngine.Object generatedObject)
    {
        if (generatedObject == null)
        {
            return;
        }

        // Destroy is not allowed outside play mode, so edit-mode teardown uses DestroyImmediate.
        if (Application.isPlaying)
        {
            Destroy(generatedObject);
        }
        else
        {
            DestroyImmediate(generatedObject);
        }
    }
}

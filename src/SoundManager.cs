/*
 * A static sound player over a SoundList asset loaded at Init. One-shot sounds go through a single
 * reserved source, or through a positioned one-shot when a position is given. Looped sounds each
 * take a free pooled SoundEntity and return an integer link that Stop uses later. PrepareAudioClip
 * finds the entry by hashing the requested string, applies the entry's volume and picks a variant,
 * either at random with a throttle or in sequence. Init must run before any other call.
 */
#region Using Directives

using UnityEngine;
using System.Collections.Generic;

using Scripts.Background;
using Scripts.Common;

#endregion

public static class SoundManager
{
    #region Variables

    private static SoundEntity[] sourceList;
    private static Dictionary<int, SoundEntity> sourceLinks;

    static int link;

    private static SoundList list;
    private static AudioSource reservedSource;
    #endregion

    #region Public Methods

    /// <summary>
    /// Returns the first entity not playing a loop, or null with a warning when every entity is
    /// busy.
    /// </summary>
    private static SoundEntity GetSoundEntity()
    {
        SoundEntity soundEntity = null;
        for (int index = 0, len = sourceList.Length; index < len; index++)
        {
            if (sourceList[index].IsReady())
            {
                soundEntity = sourceList[index];
                break;
            }
        }

        if (soundEntity == null)
        {
            Debug.LogWarning("No free AudioSource!");
        }

        return soundEntity;
    }

    /// <summary>
    /// Builds one container holding the reserved one-shot source and `length` pooled sources named
    /// by index. Calling it again replaces the pool and forgets all links.
    /// </summary>
    public static void Init(int length)
    {
        sourceList = new SoundEntity[length];
        sourceLinks = new Dictionary<int, SoundEntity>();

        GameObject container = new GameObject("SoundManagerContainer");
        reservedSource = container.AddComponent<AudioSource>();

        list = (SoundList)Resources.Load("SoundData/SoundListData");

        for (int i = 0; i < length; i++)
        {
            GameObject g = new GameObject(i.ToString());
            g.transform.SetParent(container.transform, false);

            AudioSource audioSource = g.AddComponent<AudioSource>();
            sourceList[i] = new SoundEntity();
            sourceList[i].SetSource(audioSource);
        }
    }
	#endregion

	#region Play, Loop

    public static void Play(string name, Vector3? pos = null)
    {
        float volume = 0;
        AudioClip clip = PrepareAudioClip(name, ref volume);
        if (clip == null)
        {
            return;
        }

        if (pos != null)
        {
            AudioSource.PlayClipAtPoint(clip, pos.Value, volume);
        }
        else
        {
            reservedSource.PlayOneShot(clip, volume);
        }
    }

    public static int? PlayLooped(string name, Vector3? pos = null)
    {
        float volume = 0;
        AudioClip clip = PrepareAudioClip(name, ref volume);
        if (clip == null)
        {
            return null;
        }

        // If no entity is free, nothing plays, but a link is still issued and mapped to null; Stop
        // accepts such a link.
        SoundEntity soundEntity = GetSoundEntity();
        if (soundEntity != null)
        {
            soundEntity.Play(clip, volume, pos);
        }

        link++;
        sourceLinks.Add(link, soundEntity);

        return link;
    }

	public static void Stop(int? link)
    {
        if (link == null)
        {
            return;
        }

        // A stopped link is forgotten, so stopping it again cannot stop a later sound on the reused
        // source; an unknown link does nothing.
        SoundEntity soundEntity;
        if (!sourceLinks.TryGetValue(link.Value, out soundEntity))
        {
            return;
        }
        sourceLinks.Remove(link.Value);
        if (soundEntity != null)
        {
            soundEntity.Stop();
        }
    }

    private static AudioClip PrepareAudioClip(string name, ref float volume)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        // The string is matched against the hash of each entry's key, not its name, so callers
        // must pass the key.
        int hash = name.GetHashCode();
        SoundList.Clip clip = list.GetClip(hash);
        if (clip == null)
        {
            Debug.LogWarning("AudioClip is null");
            return null;
        }

        volume = clip.volumeScale;
        AudioClip result;
        // In random mode, a request within trottle seconds of the previous play returns null; for
        // example, with trottle 0.1 a second call 0.05 s later plays nothing.
        if (clip.options.random)
        {
            if (Time.time - clip.options.lastPlay < clip.options.trottle)
                return null;

            result = clip.variants[Random.Range(0, clip.variants.Length)];
        }
        else
        {
            // In sequence mode, variants play in order and restart at the first when the list runs
            // out or more than delay seconds have passed. With delay 1, calls at 0, 0.5 and 2 s
            // play variants 0, 1 and 0.
            if (clip.options.lastIndex >= clip.variants.Length || Time.time - clip.options.lastPlay > clip.options.delay) //In delay sound begin
            {
                clip.options.lastIndex = 0;
            }

            result = clip.variants[clip.options.lastIndex];
            clip.options.lastIndex++;
        }
        // This is stored only when a clip is chosen, so a throttled call doesn't extend the
        // throttle window.
        clip.options.lastPlay = Time.time;

        return result;
    }
    #endregion
}

/// <summary>
/// Wraps one pooled source for looped playback; it counts as busy from Play until Stop.
/// </summary>
class SoundEntity
{
    private AudioSource audioSource;
    private bool ready = true;

    public void SetSource(AudioSource source)
    {
        audioSource = source;

        // With linear rolloff, 3D playback is at full volume within 15 units and silent at 20.
        audioSource.maxDistance = 20;
        audioSource.minDistance = 15;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
    }

    public bool IsReady()
    {
        return ready;
    }

    public void Play(AudioClip clip, float volume, Vector3? pos)
    {
        if (pos != null)
        {
            audioSource.transform.position = pos.Value;
            audioSource.spatialBlend = 1; //3D
        }
        else
        {
            audioSource.spatialBlend = 0; //2D
        }

        audioSource.loop = true;
        audioSource.clip = clip;

        audioSource.volume = volume;
        audioSource.Play();

        ready = false;
    }

    public void Stop()
    {
        ready = true;
        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }
}

/*
 * Per-clip playback settings: random mode with a throttle, the sequence reset delay, and
 * runtime-only tracking state that is not saved.
 */
#region Using Directives

using System;
using UnityEngine;

#endregion

[Serializable]
public class SoundOptions
{
    public float trottle;
    public bool random = true;
    public float delay;

    [NonSerialized] public float lastPlay;
	[NonSerialized] public int lastIndex;
}

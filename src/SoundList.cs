/*
 * An asset holding named sound entries, each with variants, play options, a volume scale and a
 * stored hash of its key used for lookup. Save recomputes every hash and sorts the entries by
 * name. Edits only set the changed flag, so the hashes stay stale until Save runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SoundListData", menuName = "SoundListData", order = 2)]
public class SoundList : ScriptableObject {
	
	[Serializable]
	public class Clip {
		public string name;
		public string key;
		[HideInInspector]
		public int hash;

        [SerializeField]
        public SoundOptions options;

        public AudioClip[] variants;

		[Range( 0, 1f )]
		public float volumeScale = 1f;
	}

    [HideInInspector]
    public bool changed;

    public List<Clip> clips;

    /// <summary>
    /// A linear search that returns the first entry with a matching hash, or null.
    /// </summary>
    public Clip GetClip(int hash)
    {
        Clip result = null;
        foreach (Clip clip in clips)
        {
            if (clip.hash == hash)
            {
                result = clip;
                break;
            }
        }

        return result;
    }
    #region Private Methods

    public void Save()
	{
		CalcHash ();
		Sort ();
	}

	private void CalcHash() {
		foreach ( Clip clip in clips ) {
			clip.hash = clip.key.GetHashCode();
		}
	}

	private void Sort() {
		clips.Sort(
			delegate(Clip x, Clip y) {
				return string.CompareOrdinal( x.name, y.name );
			}
		);
	}

    #endregion

    void OnValidate() {
        this.changed = true;
    }
}

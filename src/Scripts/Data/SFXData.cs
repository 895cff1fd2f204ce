/*
 * Editor-created asset describing one sound: its clip, whether it plays in 3D, a random pitch
 * range and a 0..1 volume, exposed as read-only properties that AudioPlayer reads when it sets up
 * and scales its sources.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "newSFX", menuName = "Game Data/SFX")]
public class SFXData : ScriptableObject {
    [SerializeField]
    private AudioClip audioClip;

    public AudioClip AudioClip {
        get {
            return audioClip;
        }
    }

    [SerializeField]
    private bool spatial;

    public bool Spatial {
        get {
            return spatial;
        }
    }

    [SerializeField]
    private float randomizedPitch;

    public float RandomizedPitch {
        get {
            return randomizedPitch;
        }
    }

    [SerializeField]
    [Range(0, 1)]
    private float volume = 1.0f;

    public float Volume {
        get {
            return volume;
        }
    }
}

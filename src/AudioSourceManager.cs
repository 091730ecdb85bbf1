/*
 * A plain helper, built by GameManager, that plays background music on GameManager's AudioSource
 * and spawns one-shot clip players under a persistent "Audios" root object. StopAudio and
 * PlayAudio toggle both the music and the most recently spawned clip, and set FairyGUI's UI sound
 * volume to 0 or 0.3.
 */
using UnityEngine;

public class AudioSourceManager {
    Transform parent;

    private GameManager _gameManager;
    AudioSource audioSourceClip;

    public AudioSourceManager (GameManager gameManager) {
        _gameManager = gameManager;
        parent = new GameObject("Audios").transform;
        GameObject.DontDestroyOnLoad(parent.gameObject);
    }

    public void ChangeVolume (int value) {
        // Maps a 0–100 percentage to Unity's 0–1 volume; GameManager passes 40, which gives 0.4.
        _gameManager.audioSource.volume = value / 100f;
    }

    public void ChangeBGM () {
        _gameManager.audioSource.clip = _gameManager.AudioClips[0];
        _gameManager.audioSource.Play();
        _gameManager.audioSource.loop = true;
    }

    public void StopAudio () {
        if (_gameManager.audioSource.isPlaying) {
            _gameManager.audioSource.Pause();
            if (audioSourceClip != null)
                audioSourceClip.Pause();
            FairyGUI.Stage.inst.soundVolume = 0;
        }

    }
    public void PlayAudio () {
        if (!_gameManager.audioSource.isPlaying) {
            _gameManager.audioSource.Play();
            if (audioSourceClip != null)
                audioSourceClip.Play();
            FairyGUI.Stage.inst.soundVolume = 0.3f;
        }
    }
    public void OnPlayClip (string clipPath) {
        // Each call creates a new player object, but the field keeps only the latest one, so
        // StopAudio and PlayAudio reach only that clip.
        audioSourceClip = new GameObject().AddComponent<AudioSource>();
        audioSourceClip.clip = Resources.Load<AudioClip>(clipPath);
        audioSourceClip.Play();
        audioSourceClip.transform.SetParent(parent);
        // The delay equals the clip length, so the player object is removed once playback ends.
        GameObject.Destroy(audioSourceClip.gameObject, audioSourceClip.clip.length);
    }
}

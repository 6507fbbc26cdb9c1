/*
 * Keeps one music player alive across scene loads and crossfades between two AudioSources. Menu
 * scenes play the menu clip, and a level plays the clip of its world. On each scene load the idle
 * source gets the new clip and fades in while the playing source fades out over fadingTime; then
 * the two swap roles. startMusic and stopMusic act only on the source being heard and read their
 * settings from SaveManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicManager : MonoBehaviour {

    /// <summary>
    /// The first instance is kept; later copies destroy themselves in Awake.
    /// </summary>
    public static MusicManager instance = null;

    public int menuSceneID;

    public AudioClip audioClipsMenu;
    public AudioClip[] audioClipsWorld;
    public AudioSource[] audioSources;
    
    public float fadingTime;
    
    /// <summary>
    /// Index of the source being heard. The other one is 1 - this value, so only entries 0 and 1 of
    /// audioSources are used.
    /// </summary>
    private int currentAudioSource;
    /// <summary>
    /// Zero-based world of the current clip. It is -1 while the menu clip plays, so entering any
    /// world triggers a crossfade.
    /// </summary>
    private int lastWorld;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            currentAudioSource = 0;
            audioSources[currentAudioSource].clip = audioClipsMenu;

            lastWorld = -1;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    void Start ()
    {
        if (SaveManager.instance.saveState.music)
            startMusic();
    }

    /// <summary>
    /// Calling it again while music is playing only updates the volume, which the music slider
    /// relies on.
    /// </summary>
    public void startMusic()
    {
        audioSources[currentAudioSource].volume = SaveManager.instance.saveState.musicVol;

        if (!audioSources[currentAudioSource].isPlaying)
            audioSources[currentAudioSource].Play();
    }

    public void stopMusic()
    {
        if (audioSources[currentAudioSource].isPlaying)
            audioSources[currentAudioSource].Stop();
    }

    /// <summary>
    /// Unity runs this scene-load message as a coroutine, so the fade below advances one frame per
    /// yield.
    /// </summary>
    IEnumerator OnLevelWasLoaded(int scene)
    {
        int world = 0;
        

        // Scenes with an index up to menuSceneID count as menu. For a level with 20 levels per
        // world, levelID 20 gives 19 / 20 = 0 and levelID 21 gives 1, which picks
        // audioClipsWorld[1].
        if(scene <= menuSceneID)
        {
            world = lastWorld;
        }
        else if (GameManager.instance != null)
        {
            world = (GameManager.instance.levelID - 1) / GameManager.instance.levelByWorld;
        }

        float dTime = 0f;

        // Staying in the same world skips the fade, while returning to a menu scene always fades
        // to the menu clip.
        if (world != lastWorld || scene <= menuSceneID)
        {
            if (scene <= menuSceneID)
            {
                audioSources[1 - currentAudioSource].clip = audioClipsMenu;
            }
            else
            {
                audioSources[1 - currentAudioSource].clip = audioClipsWorld[world];
            }
            
            // The new source starts only when it is enabled and music is on. Its volume is zeroed
            // in the same frame, before any yield, so it starts silent.
            if (audioSources[1 - currentAudioSource].enabled && SaveManager.instance.saveState.music)
                audioSources[1 - currentAudioSource].Play();

            audioSources[1 - currentAudioSource].volume = 0.0f;
            
            while (dTime < fadingTime)
            {
                // Square-root curves keep combined loudness steadier than a linear fade; at a
                // quarter of the time the new source is at half volume, the old one at 0.87.
                float percent = dTime / fadingTime;
                
                audioSources[1 - currentAudioSource].volume = SaveManager.instance.saveState.musicVol * Mathf.Sqrt(percent);
                audioSources[currentAudioSource].volume = SaveManager.instance.saveState.musicVol * Mathf.Sqrt(1 - percent);

                yield return null;

                dTime += Time.deltaTime;
            }

            // The end values are set explicitly because the loop stops as soon as dTime passes
            // fadingTime, before percent reaches exactly 1.
            audioSources[1 - currentAudioSource].volume = SaveManager.instance.saveState.musicVol;
            audioSources[currentAudioSource].volume = 0.0f;

            audioSources[currentAudioSource].Stop();
            
            currentAudioSource = 1 - currentAudioSource;
            
            if (scene <= menuSceneID)
            {
                lastWorld = -1;
            }
            else
            {
                lastWorld = world;
            }
        }
    }
}

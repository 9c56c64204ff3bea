/*
 * Central sound control built on the Wwise sound engine: a single live AudioManager, reached
 * through the static instance, posts named events and sets the SFXVolume and MusicVolume game
 * parameters. Mute flags and volumes are read from PlayerPrefs in Start, pushed to Wwise every
 * frame in Update, and written back in OnDestroy. The static music, ambient and stop helpers look
 * up the object tagged Map and pick an event from its theme text, so they need both a registered
 * instance and a loaded map.
 */
using UnityEngine;
using SimpleJSON;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Volume settings on a 0–100 scale; Update pushes them every frame, so changing these fields
    /// is enough to change what is heard.
    /// </summary>
    public float sfxVolume;
    public float musicVolume;

    /// <summary>
    /// Raised only while the private mute helpers post their event, and lowered again right after.
    /// </summary>
    public static bool IsProcessing = false;

    public bool musicOn = true;
    public bool sfxOn = true;

    /// <summary>
    /// Set in Awake to the newest manager; the static getters return false and the setters do
    /// nothing while it is null.
    /// </summary>
    public static AudioManager instance = null;

    public static bool MusicOn
    {
        get
        {
            if (instance == null)
            {
                return false;
            }

            return instance.musicOn;
        }
        // Stores the flag and immediately posts the matching mute or unmute music event, so
        // assigning the current value again re-sends the event.
        set
        {
            if (instance != null)
            {
                instance.musicOn = value;

                if (instance.musicOn)
                {
                    AkSoundEngine.PostEvent("UnMute_Music", instance.gameObject);
                }
                else
                {
                    AkSoundEngine.PostEvent("Mute_Music", instance.gameObject);
                }
            }
        }
    }

    private void UnMuteMusic()
    {
        IsProcessing = true;
        AkSoundEngine.PostEvent("UnMute_Music", instance.gameObject);
        IsProcessing = false;
        return;
    }

    private void MuteMusic()
    {
        IsProcessing = true;
        AkSoundEngine.PostEvent("Mute_Music", instance.gameObject);
        IsProcessing = false;
    }

    /// <summary>
    /// Same pattern as MusicOn, for the SFX mute events.
    /// </summary>
    public static bool SFXOn
    {
        get
        {
            if (instance == null)
            {
                return false;
            }

            return instance.sfxOn;
        }
        set
        {
            if (instance != null)
            {
                instance.sfxOn = value;

                if (instance.sfxOn)
                {
                    AkSoundEngine.PostEvent("UnMute_SFX", instance.gameObject);
                }
                else
                {
                    AkSoundEngine.PostEvent("Mute_SFX", instance.gameObject);
                }
            }
        }
    }

    private void Awake()
    {
        // The in-memory bank loader on this object is switched on before the singleton check.
        this.GetComponent<AkInMemBankLoader>().enabled = true;
        // A newer manager wins: the older one's AudioManager component is destroyed and the static
        // reference moves to this one.
        if (instance != null && instance != this)
        {
            Destroy(instance);
        }

        instance = this;
    }

	// Use this for initialization
    private void Start()
    {
        // Missing keys default to on (1) and to volume 50; assigning through the properties posts
        // the mute or unmute events for the stored choice.
        SFXOn = System.Convert.ToBoolean((PlayerPrefs.HasKey("SFXOn") ? PlayerPrefs.GetInt("SFXOn") : 1));
        MusicOn = System.Convert.ToBoolean((PlayerPrefs.HasKey("MusicOn") ? PlayerPrefs.GetInt("MusicOn") : 1));

        sfxVolume = (PlayerPrefs.HasKey("SFXVolume") ? PlayerPrefs.GetInt("SFXVolume") : 50);
        musicVolume = (PlayerPrefs.HasKey("MusicVolume") ? PlayerPrefs.GetInt("MusicVolume") : 50);
        
        AkSoundEngine.PostEvent(sfxOn ? "UnMute_SFX" : "Mute_SFX", instance.gameObject);
    }

    private void OnDestroy()
    {
        // Booleans are stored as 1 or 0 and volumes truncated to int, matching the GetInt reads in
        // Start.
        PlayerPrefs.SetInt("SFXOn", System.Convert.ToInt32(sfxOn));
        PlayerPrefs.SetInt("MusicOn", System.Convert.ToInt32(musicOn));
        PlayerPrefs.SetInt("SFXVolume", (int)sfxVolume);
        PlayerPrefs.SetInt("MusicVolume", (int)musicVolume);
        PlayerPrefs.Save();
    }

    private void  Update()
    {
        // Runs every frame so any edit to the volume fields reaches Wwise on the next frame.
        SetSFXVolume(sfxVolume);
        SetMusicVolume(musicVolume);
    }

    public static void SetSFXVolume(float volume)
    {
        // Out-of-range input is clamped before it reaches the game parameter, e.g. 150 becomes 100
        // and -5 becomes 0.
        volume = Mathf.Clamp(volume, 0, 100);
        AkSoundEngine.SetRTPCValue("SFXVolume", volume);
    }

    public static void SetMusicVolume(float volume)
    {
        volume = Mathf.Clamp(volume, 0, 100);
        AkSoundEngine.SetRTPCValue("MusicVolume", volume);
    }

    /// <summary>
    /// Posts both the combat and the explore stop events for the current map theme.
    /// </summary>
    public static void StopMusic()
    {
        StopCombatMusic();
        StopExploreMusic();
    }

    public static void StopAll()
    {
        AkSoundEngine.PostEvent("Stop_All", instance.gameObject);
    }

    /// <summary>
    /// Theme matching is a case-insensitive substring search checked in the order grass, desert,
    /// int, snowy, and the first hit wins; a theme of "Snowy_Interior" contains "int" and so plays
    /// the interior explore music, not the snowy one.
    /// </summary>
    public static void PlayExploreMusic()
    {
        string musicEvent = string.Empty;
        MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
        // Returns without posting anything when the Map object has no MapInstance component.
        if (map == null)
        {
            return;
        }

        if (map.theme.ToLower().Contains("grass"))
        {
            musicEvent = "Play_MusicGrassExplore";
        }
        else if (map.theme.ToLower().Contains("desert"))
        {
            musicEvent = "Play_MusicDesertExplore";
        }
        else if (map.theme.ToLower().Contains("int"))
        {
            musicEvent = "Play_MusicIntExplore";
        }
        else if (map.theme.ToLower().Contains("snowy"))
        {
            // Snowy maps reuse the title music event.
            musicEvent = "Play_MusicTitle";
        }
        
        AkSoundEngine.PostEvent(musicEvent, instance.gameObject);
    }

    public static void StopExploreMusic()
    {
        string musicEvent = string.Empty;
        MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
        if (map == null)
        {
            return;
        }

        if (map.theme.ToLower().Contains("grass"))
        {
            musicEvent = "Stop_MusicGrassExplore";
        }
        else if (map.theme.ToLower().Contains("desert"))
        {
            musicEvent = "Stop_MusicDesertExplore";
        }
        else if (map.theme.ToLower().Contains("int"))
        {
            musicEvent = "Stop_MusicIntExplore";
        }
        else if (map.theme.ToLower().Contains("snowy"))
        {
            musicEvent = "Stop_MusicTitle";
        }
        
        AkSoundEngine.PostEvent(musicEvent, instance.gameObject);
    }

    /// <summary>
    /// Mirrors PlayExploreMusic but has no snowy branch, so only grass, desert and int themes get a
    /// combat track.
    /// </summary>
    public static void PlayCombatMusic()
    {
        string musicEvent = string.Empty;
        MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
        if (map == null)
        {
            return;
        }

        if (map.theme.ToLower().Contains("grass"))
        {
            musicEvent = "Play_MusicGrassCombat";
        }
        else if (map.theme.ToLower().Contains("desert"))
        {
            musicEvent = "Play_MusicDesertCombat";
        }
        else if (map.theme.ToLower().Contains("int"))
        {
            musicEvent = "Play_MusicIntCombat";
        }
        
        AkSoundEngine.PostEvent(musicEvent, instance.gameObject);
    }

    public static void StopCombatMusic()
    {
        string musicEvent = string.Empty;
        MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
        if (map == null)
        {
            return;
        }

        if (map.theme.ToLower().Contains("grass"))
        {
            musicEvent = "Stop_MusicGrassCombat";
        }
        else if (map.theme.ToLower().Contains("desert"))
        {
            musicEvent = "Stop_MusicDesertCombat";
        }
        else if (map.theme.ToLower().Contains("int"))
        {
            musicEvent = "Stop_MusicIntCombat";
        }
        
        AkSoundEngine.PostEvent(musicEvent, instance.gameObject);
    }

    /// <summary>
    /// Same theme lookup as the music helpers, choosing an ambient loop for grass, desert or
    /// interior themes.
    /// </summary>
    public static void PlayAmbientSound()
    {
        string musicEvent = string.Empty;
        MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
        if (map == null)
        {
            return;
        }

        if (map.theme.ToLower().Contains("grass"))
        {
            musicEvent = "Play_AmbientGrass";
        }
        else if (map.theme.ToLower().Contains("desert"))
        {
            musicEvent = "Play_AmbientDesert";
        }
        else if (map.theme.ToLower().Contains("int"))
        {
            musicEvent = "Play_AmbientInterior";
        }
        
        AkSoundEngine.PostEvent(musicEvent, instance.gameObject);
    }

    public static void StopAmbientSound()
    {
        string musicEvent = string.Empty;
        HeroInstance hero = GameObject.FindGameObjectWithTag("Hero").GetComponent<HeroInstance>();
        // On the hub map the hub ambience is stopped and the map theme is not consulted.
        if (hero.HUBMap)
        {
            musicEvent = "Stop_AmbientHub";
        }
        else
        {
            MapInstance map = GameObject.FindGameObjectWithTag("Map").GetComponent<MapInstance>();
            if (map == null)
            {
                return;
            }

            if (map.theme.ToLower().Contains("grass"))
            {
                musicEvent = "Stop_AmbientGrass";
            }
            else if (map.theme.ToLower().Contains("desert"))
            {
                musicEvent = "Stop_AmbientDesert";
            }
            else if (map.theme.ToLower().Contains("int"))
            {
                musicEvent = "Stop_AmbientInterior";
            }
        }
        
        AkSoundEngine.PostEvent(musicEvent, instance.gameObject);
    }

    /// <summary>
    /// Returns silently if no manager exists; otherwise it re-assigns both mute flags to their
    /// current values, which re-posts the mute or unmute events, before posting the requested
    /// event.
    /// </summary>
    public static void TriggerEvent(string soundName, GameObject src = null)
    {
        if (instance == null)
        {
            return;
        }

        if (src == null)
        {
            src = instance.gameObject;
        }

        MusicOn = instance.musicOn;
        SFXOn = instance.sfxOn;

        AkSoundEngine.PostEvent(soundName, instance.gameObject);
    }
}

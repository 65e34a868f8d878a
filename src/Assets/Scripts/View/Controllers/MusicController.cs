/*
 * Plays one looping music track at a time over a pool of audio sources, cross-fading when the
 * track changes. Init wraps each source from AudioSourceController.Music in a
 * SoundControllerObject. Play then does one of two things: if the same file is requested again, it
 * resumes the current object; otherwise it loads the new file onto another object while the
 * current one fades out. Update restarts the current and fading-out sources from their loopTime
 * once they stop or reach the clip end, which is what makes tracks loop. FadeInEnum and
 * FadeOutEnum coordinate through each object's isFadingIn and isFadingOut flags, and _masterVolume
 * scales every source volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicController : MonoSingleton<MusicController>
{
    public const float DEFAULT_FADE_TIME = 3.0f;
    public const string MAIN_LOOP        = "Main_loop";

    private const string MUSIC_FOLDER = "Music/";

    /// <summary>
    /// Multiplier applied on top of each object's own volume; SetMasterVolume changes it.
    /// </summary>
    private float _masterVolume = 1;
    /// <summary>
    /// Volume read from the first source in Init; Play scales requested volumes by it, so a volume
    /// argument of 1 means that source's configured level.
    /// </summary>
    private float _sourceMaxVolume;
    private bool _isEnabled = true;
    private bool _isPlaying;
    /// <summary>
    /// Realtime of the last Play call that actually ran; starting at -1 means the first call is
    /// never throttled.
    /// </summary>
    private float _lastPlayCallTime = -1;

    private List<SoundControllerObject> _objects;
    /// <summary>
    /// Object holding the newest track, set by LoadAudioFile; Play compares against it to choose
    /// between resuming and switching.
    /// </summary>
    private SoundControllerObject      _currentObject;


    #region GETTERS & SETTERS

    public bool isPlaying { get { return _isPlaying; } }

    public bool isEnabled
    {
        get { return _isEnabled; }
        set
        {
            // Only a real change calls Enable or Disable, so assigning the current value again
            // does nothing.
            if (value && !_isEnabled)
                Enable();
            else if (!value && _isEnabled)
                Disable();
        }
    }
    public float masterVolume { get { return _masterVolume; } }

    #endregion

    #region API

    public override void Init()
    {
        // An existing pool means Init already ran; Play calls Init on every call, so this guard
        // keeps the pool and its state intact.
        if (_objects != null)
            return;

        List<AudioSource> list = AudioSourceController.Music;

        _objects = new List<SoundControllerObject>();

        int      len      = list.Count;
        for (int i        = 0; i < len; i++)
        {
            AudioSource          source = list[i];
            SoundControllerObject obj   = new SoundControllerObject(source);
            obj.id = ToString() + i;
            _objects.Add(obj);

            // The first source's volume stands for the maximum of the whole pool.
            if (i == 0)
                _sourceMaxVolume = source.volume;
        }
    }

    void Update()
    {
        if (!_isPlaying)
            return;

        int      len      = _objects.Count;
        for (int i        = 0; i < len; i++)
        {
            SoundControllerObject obj = _objects[i];
            if (!obj.source)
                continue;
            // Sources with no clip, and any source that is neither current nor fading out, are
            // left alone so finished tracks do not restart.
            if (!obj.source.clip || (obj != _currentObject && !obj.isFadingOut))
                continue;

            // A source that stopped or reached its clip end jumps to loopTime and plays again;
            // with loopTime 0 the track restarts from the top.
            if (!obj.source.isPlaying || obj.source.time >= obj.source.clip.length)
            {
                obj.source.time = obj.loopTime;
                obj.source.Play();
            }
        }
    }

    public void Play(string filename, float fadeTime = DEFAULT_FADE_TIME, float loopTime = 0, float volume = -1, float startTime = -1)
    {
        Init();

        // A call less than 0.1s after the previous one is retried 0.1s later through DelayedPlay.
        // The retry passes this check again, so a burst of requests is spread out instead of all
        // switching at once.
        float timeSinceLastCall = Time.realtimeSinceStartup - _lastPlayCallTime;
        if(timeSinceLastCall < 0.1f)
        {
            StartCoroutine( DelayedPlay(0.1f, filename, fadeTime, volume, loopTime, startTime));
            return;
        }


        // Names are stored with the Music/ prefix, e.g. "Main_loop" becomes "Music/Main_loop",
        // which is the form Stop and FadeOut compare against.
        if (!filename.Contains(MUSIC_FOLDER))
            filename = MUSIC_FOLDER + filename;

        // Example: volume 0.5 with a source maximum of 0.8 gives 0.4; -1 means the full source
        // maximum.
        if (volume != -1)
            volume *= _sourceMaxVolume;
        else
            volume = _sourceMaxVolume;


        SoundControllerObject current  = _currentObject;
        bool  hasAssigned = false;

        int len = _objects.Count;
        for (int i = 0; i < len; i++)
        {
            SoundControllerObject obj     = _objects[i];

            // Same file as the current object: resume it instead of reloading.
            if (obj == current && obj.filename == filename)
            {
                _isPlaying = true;

                if (!obj.source.isPlaying)
                {
                    // A main loop stopped without forcing resumes at the elapsedTime Stop saved,
                    // unless startTime is given.
                    if (startTime != -1)
                        obj.source.time = startTime;
                    else
                        obj.source.time = obj.elapsedTime;
                    obj.source.Play();
                }

                // Fade-in time shrinks by how close the source already is to its target. Example:
                // source at 0.2, target 0.4, master 1 gives dif 0.5, so a 3s fade runs 1.5s. A
                // source already at or above target gets no fade.
                float dif = 1 - obj.source.volume / (volume * _masterVolume);
                if (dif > 0)
                    StartCoroutine(FadeInEnum(obj, fadeTime * dif));

                hasAssigned = true;
                break;
            }
        }

        if (!hasAssigned)
        {
            for (int i = 0; i < len; i++)
            {
                SoundControllerObject obj = _objects[i];
                // Only the first object other than the current one gets the new track. The current
                // object fades out if it holds a clip and is not already fading; other objects
                // keep whatever they were doing.
                if (obj != current)
                {
                    if (!hasAssigned)
                    {
                        hasAssigned = true;

                        obj.volume = volume;
                        obj.filename = filename;
                        obj.fadeInTime = fadeTime;
                        obj.loopTime = loopTime;

                        float delay = 0;
                        // When music is already playing, the new track starts after a fifth of the
                        // fade time (0.6s for the default 3s), so the old track has partly faded
                        // first.
                        if (_isPlaying)
                            delay = fadeTime * 0.2f;

                        LoadAudioFile(obj, delay);

                    }
                }
                else if (obj.source.clip != null && !obj.isFadingOut)
                {
                    StartCoroutine(FadeOutEnum(obj, fadeTime));
                }
            }
        }

        // Reached when the pool has no object besides the current one, including an empty pool.
        if (!hasAssigned)
            D.Warn("Trying to play a new music track, but there are no available sources to play from.");

        // Only calls that ran update the timestamp; deferred calls do not.
        _lastPlayCallTime = Time.realtimeSinceStartup;
    }

    public void Stop()
    {
        int len = _objects.Count;
        for (int i             = 0; i < len; i++)
        {
            SoundControllerObject obj = _objects[i];
            Stop(obj, true);
        }

        _isPlaying = false;
    }

    public void Stop(SoundControllerObject obj, bool isForcing = false)
    {
        // The main loop keeps its clip and remembers its position when stopped without forcing, so
        // a later Play of it resumes there; forcing, or any other track, clears the clip.
        if (obj.filename == MUSIC_FOLDER + MAIN_LOOP)
        {
            if (isForcing)
            {
                obj.source.clip = null;
                obj.elapsedTime = 0;
            }
            else
            {
                obj.elapsedTime = obj.source.time;
            }
        }
        else
        {
            obj.source.clip = null;

        }
        obj.source.Stop();
    }

    public void SetMasterVolume(float volume)
    {
        _masterVolume = volume;

        int len = _objects.Count;
        for (int i = 0; i < len; i++)
        {
            SoundControllerObject obj = _objects[i];
            // Example: object volume 0.4 with master 0.5 gives a source volume of 0.2.
            obj.source.volume = obj.volume * _masterVolume;
        }
    }

    public void FadeOut(float fadeTime = DEFAULT_FADE_TIME, string filename = null)
    {
        // A null filename skips the prefix and fades out every object.
        if (filename != null && !filename.Contains(MUSIC_FOLDER))
            filename = MUSIC_FOLDER + filename;

        int len = _objects.Count;
        for (int i = 0; i < len; i++)
        {
            SoundControllerObject obj = _objects[i];
            if (filename == null || filename == obj.filename)
                StartCoroutine(FadeOutEnum(obj, fadeTime));
        }
    }


    public bool CheckFilenamePlaying(string filename)
    {
        // The name is compared as given, so it must carry the Music/ prefix Play stores; objects
        // fading out count as not playing.
        int len = _objects.Count;
        for (int i = 0; i < len; i++)
        {
            SoundControllerObject obj = _objects[i];
            if (obj.filename == filename && obj.source.isPlaying && !obj.isFadingOut)
                return true;
        }

        return false;
    }

    #endregion

    #region HELPERS

    void Enable()
    {
        _isEnabled = true;
    }

    void Disable()
    {
        _isEnabled = false;
        if (isPlaying)
            Stop();
    }

    void LoadAudioFile(SoundControllerObject obj, float delay = 0)
    {
        // Set before loading, so the object becomes current even when the clip is missing and
        // nothing plays.
        _currentObject = obj;

        // Load new sound file
        AudioClip clip = (AudioClip)Resources.Load("Audio/" + obj.filename);

        // A missing resource leaves the object silent without any error.
        if (clip != null)
        {
            // Apply stuff to the sound
            obj.source.volume = obj.volume * _masterVolume;
            obj.source.time = 0;
            obj.elapsedTime = 0;

            // Play
            StartCoroutine(DelayedAudioSourcePlay(obj.source, clip, delay));
            _isPlaying = true;
        }
    }

    IEnumerator DelayedAudioSourcePlay(AudioSource source, AudioClip clip, float delay)
    {
        // The clip is assigned only after the delay, giving the outgoing track time to fade.
        yield return new WaitForSeconds(delay);
        source.clip = clip;
        source.Play();
    }

    IEnumerator DelayedPlay(float delay, string filename, float fadeTime = DEFAULT_FADE_TIME, float volume = -1, float loopTime = 0, float startTime = -1)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        // Re-enters Play with the arguments in Play's own order, so the throttle check runs again.
        Play(filename, fadeTime, loopTime, volume, startTime);
        yield return null;
    }

    IEnumerator FadeOutEnum(SoundControllerObject obj, float fadeTime)
    {
        obj.isFadingIn  = false;
        obj.isFadingOut = true;

        float start = obj.source.volume;
        float end   = 0;
        float i     = 0;
        // step is the fraction of the fade covered per second; i grows by deltaTime/fadeTime each
        // pass until it exceeds 1.
        float step  = 1 / fadeTime;

        while (i <= 1)
        {
            i += step * Time.deltaTime;
            obj.source.volume = Mathf.Lerp(start, end, i);
            yield return new WaitForSeconds(step * Time.deltaTime);
            // A FadeInEnum started on the same object clears isFadingOut and ends this loop; if
            // neither fade is active the volume returns to obj.volume.
            if (!obj.isFadingOut)
            {
                if (!obj.isFadingIn)
                    obj.source.volume = obj.volume;
                break;
            }
        }

        // Only a fade that ran to completion stops the source and rechecks whether any music is
        // still playing.
        if (obj.isFadingOut)
        {
            obj.isFadingOut = false;
            Stop(obj);

            CheckIsPlaying();
        }
    }

    IEnumerator FadeInEnum(SoundControllerObject obj, float fadeTime)
    {
        obj.isFadingOut = false;
        obj.isFadingIn  = true;

        float start = obj.source.volume;
        float end   = obj.volume * _masterVolume;
        float i     = 0;
        float step  = 1 / fadeTime;

        while (i <= 1)
        {
            i += step * Time.deltaTime;
            obj.source.volume = Mathf.Lerp(start, end, i);
            yield return new WaitForSeconds(step * Time.deltaTime);
            // A later fade-out clears isFadingIn; if neither fade is active the source snaps to
            // its target volume.
            if (!obj.isFadingIn)
            {
                if (!obj.isFadingOut)
                    obj.source.volume = obj.volume * _masterVolume;
                break;
            }
        }

        if (obj.isFadingIn)
        {
            obj.isFadingIn = false;
        }
    }

    void CheckIsPlaying()
    {
        // _isPlaying is cleared only when no source in the pool is playing.
        bool allChecked = true;

        int len = _objects.Count;
        for (int i = 0; i < len; i++)
        {
            SoundControllerObject obj = _objects[i];
            if (obj.source.isPlaying)
            {
                allChecked = false;
                break;
            }
        }

        if (allChecked)
            _isPlaying = false;
    }

    #endregion
}

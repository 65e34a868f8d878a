/*
 * Plays short sound effects on a pool of sources from AudioSourceController.Effects, starting each
 * one on the first idle source. _queue lists busy objects in the order they were started. When
 * every source is busy, Play reuses the first queued object whose priority is not above the new
 * one, so the oldest eligible sound is cut.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundEffectsController : MonoSingleton<SoundEffectsController>
{
    private const float DEFAULT_FADE_TIME = 2;

    private bool  _isEnabled = true;
    private float _sourceMaxVolume;
    private bool  _isPlaying;
    private float _masterVolume = 1;

    List<SoundControllerObject> _objects;
    List<SoundControllerObject> _queue;

    #region GETTERS & SETTERS
    public bool isPlaying { get{ return _isPlaying; } }
    public bool isEnabled
    {
        get { return _isEnabled; }
        set
        {
            if (value && !_isEnabled)
                Enable();
            else if (!value && _isEnabled)
                Disable();
        }
    }
    public float masterVolume { get{ return _masterVolume; } }
    #endregion

    #region API

    /// <summary>
    /// Rebuilds both lists on every call; Play calls it only while _objects is null.
    /// </summary>
    public override void Init()
    {
        List<AudioSource> list = AudioSourceController.Effects;

        _objects = new List<SoundControllerObject>();

        int      len      = list.Count;
        for (int i        = 0; i < len; i++)
        {
            AudioSource          source = list[i];
            SoundControllerObject obj   = new SoundControllerObject(source);
            obj.id = ToString() + i;
            _objects.Add(obj);

            if (i == 0)
                _sourceMaxVolume = source.volume;
        }

        _queue = new List<SoundControllerObject>();
    }

    void Update()
    {

    }

    public void Play(string filename, int priority = -1, float volume = -1)
    {
        if (_objects == null)
            Init();

        if (volume != -1)
            volume *= _sourceMaxVolume;
        else
            volume = _sourceMaxVolume;

        // Drop finished sounds from the queue
        int len = _objects.Count;
        // Idle sources leave the queue before assigning, so the queue holds only sounds still
        // playing.
        for (int i = 0; i < len; i++)
        {
            SoundControllerObject obj = _objects[i];
            if (!obj.source.isPlaying)
                _queue.Remove(obj);
        }

        // Queue new sound
        bool assigned = false;
        len = _objects.Count;
        for (int i = 0; i < len; i++)
        {
            SoundControllerObject obj = _objects[i];
            if (!obj.source.isPlaying)
            {
                assigned = true;
                obj.priority = priority;
                obj.filename = filename;
                obj.volume = volume;
                LoadAudioFile(obj);
                _queue.Add(obj);
                break;
            }
        }

        // Replace if higher priority
        if (!assigned)
        {
            len = _queue.Count;
            for (int i = 0; i < len; i++)
            {
                SoundControllerObject obj = _queue[i];

                // Equal priority also replaces. Example: queue priorities 2 then -1, new priority
                // 0: the first is kept, and the second is stopped, reloaded and moved to the end
                // of the queue. The default -1 only displaces other -1 sounds; if none qualify,
                // the request is dropped.
                if (priority >= obj.priority)
                {
                    obj.source.Stop();
                    obj.priority = priority;
                    obj.filename = filename;
                    obj.volume = volume;
                    LoadAudioFile(obj);
                    _queue.Remove(obj);
                    _queue.Add(obj);
                    break;
                }
            }
        }
    }

    public void Stop()
    {
        int len = _objects.Count;
        for (int i = 0; i < len; i++)
        {
            SoundControllerObject obj = _objects[i];
            obj.source.Stop();
        }

        // Nothing is playing after this, so the queue is emptied.
        _queue.RemoveRange(0, _queue.Count);
        _isPlaying = false;
    }

    public void SetMasterVolume(float volume)
    {
        _masterVolume = volume;

        int len = _objects.Count;
        for (int i = 0; i < len; i++)
        {
            SoundControllerObject obj = _objects[i];
            obj.source.volume = obj.volume * _masterVolume;
        }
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
        // _isPlaying is set by LoadAudioFile and cleared only by Stop.
        if (isPlaying)
            Stop();
    }

    void LoadAudioFile(SoundControllerObject obj)
    {
        obj.source.volume = obj.volume * _masterVolume;
        obj.source.clip = (AudioClip)Resources.Load("Audio/" + obj.filename);

        // A missing resource leaves a null clip and does not mark playback.
        if (obj.source.clip != null)
        {
            obj.source.Play();
            // For effects, elapsedTime holds the clip length rather than a position.
            obj.elapsedTime = obj.source.clip.length;
            _isPlaying = true;
        }
    }


    #endregion
}

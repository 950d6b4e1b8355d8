/*
 * Stand-in for the engine's assets (sprites, audio clips, text files) and media components: sound is not
 * heard but keeps its playing state, animations only raise their events, renderers and cameras keep values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    // Plays for the clip's length in game time (or until Stop when looping); no sound device.
    public class AudioSource : Behaviour
    {
        [NonSerialized]
        private bool _playing;

        [NonSerialized]
        private double _endTime;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool isPlaying => _playing && (loop || Time._time < _endTime);

        public void Play()
        {
            _playing = clip != null;
            _endTime = _playing ? Time._time + clip.length : 0;
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    // Holds the clip's events (method names); Play raises them one per frame on the next frames, on every
    // MonoBehaviour of the object that has a parameterless method of that name (private ones too).
    public class Animation : Behaviour
    {
        public string[] clipEvents;

        [NonSerialized]
        private int _playId;

        [NonSerialized]
        private bool _playing;

        public void Play()
        {
            int playId = ++_playId;
            _playing = clipEvents != null && clipEvents.Length > 0;
            if (_playing)
            {
                EngineHost.RunLater(() => RaiseEvent(playId, 0));
            }
        }

        public void Stop()
        {
            _playId++;
            _playing = false;
        }

        private void RaiseEvent(int playId, int index)
        {
            if (this == null || playId != _playId)
            {
                return;
            }
            if (!isActiveAndEnabled)
            {
                _playing = false;
                return;
            }
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    MethodInfo method = type.GetMethod(clipEvents[index],
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                    if (method != null)
                    {
                        method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
                        break;
                    }
                }
            }
            if (playId != _playId)
            {
                return;
            }
            if (index + 1 < clipEvents.Length)
            {
                EngineHost.RunLater(() => RaiseEvent(playId, index + 1));
            }
            else
            {
                _playing = false;
            }
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized]
        private Dictionary<int, int> _integers;

        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name)
            {
                hash = unchecked(hash * 31 + c);
            }
            return hash;
        }

        public void SetInteger(int id, int value)
        {
            (_integers ?? (_integers = new Dictionary<int, int>()))[id] = value;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public int GetInteger(int id)
        {
            return _integers != null && _integers.TryGetValue(id, out int value) ? value : 0;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }
    }

    public class Renderer : Component
    {
        // Placeholder art has no size.
        public Bounds bounds => new Bounds();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;
    }
}

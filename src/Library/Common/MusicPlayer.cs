using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Common {
	/// <summary>
	/// Player for music in main channel
	/// </summary>
	public class MusicPlayer : MonoBehaviour {
		/// <summary>
		/// Preferences setting name
		/// </summary>
		public const string PrefName = "MusicPlayer_enabled";

		/// <summary>
		/// List of playing music
		/// </summary>
		[SerializeField]
		private AudioClip[] _audioClips;

		/// <summary>
		/// Value indicating if music enabled
		/// </summary>
		private bool _enabled;

		/// <summary>
		/// Available sources for playing
		/// </summary>
		private readonly Dictionary<Channel, AudioSource> _sources = new Dictionary<Channel, AudioSource>();

		/// <summary>
		/// Playing data
		/// </summary>
		private readonly Dictionary<Channel, ChannelData> _chanelDatas = new Dictionary<Channel, ChannelData>();

		/// <summary>
		/// Channel list, enum
		/// </summary>
		public enum Channel {
			Music,
			Ambient
		}

		/// <summary>
		/// Channel data
		/// </summary>
		private class ChannelData {
			private string _musicName;
			private float _volume;

			public string MusicName {
				get { return _musicName; }
				set { _musicName = value; }
			}

			public float Volume {
				get { return _volume; }
				set { _volume = value; }
			}
		}


		private void Awake() {
			_enabled = PlayerPrefs.GetInt(PrefName, 1) == 1;
			foreach (Channel channel in Enum.GetValues(typeof(Channel)).Cast<Channel>()) {
				_sources[channel] = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
			}
		}

		/// <summary>
		/// Play music
		/// </summary>
		/// <param name="musicName">Name of music for playing</param>
		/// <param name="channel">Channel</param>
		/// <param name="volume">Volume</param>
		public void PlayMusic(string musicName, Channel channel, float volume = .5f) {
			ChannelData channelData = new ChannelData() { MusicName = musicName, Volume = volume };
			Debug.Log("[MP] PlayMusic : " + musicName + " ; chanel=" + channel + " ; ");
			if (_enabled) {
				if (!_chanelDatas.ContainsKey(channel) || !musicName.Equals(_chanelDatas[channel].MusicName) || Math.Abs(_chanelDatas[channel].Volume - volume) > 0.0001f) {
					PlayMusic(channel, channelData);
				}
			}
			_chanelDatas[channel] = channelData;
		}

		/// <summary>
		/// Play music
		/// </summary>
		/// <param name="channel">Channel</param>
		/// <param name="channelData">Music name to play</param>
		private void PlayMusic(Channel channel, ChannelData channelData) {
			Debug.Log("[MP] PlayMusic 2 : " + channelData.MusicName + "; chanel=" + channel + " ; ");
			try {
				StopChannel(channel);
				_chanelDatas[channel] = channelData;
				_sources[channel].clip = _audioClips.FirstOrDefault(audioClip => audioClip.name.Equals(channelData.MusicName));
				_sources[channel].loop = true;
				_sources[channel].volume = Mathf.Clamp01(channelData.Volume);
				_sources[channel].Play();
			}
			catch (Exception ex) {
				Debug.LogError(ex.Message);
			}
		}

		/// <summary>
		/// Stop playing music in all channels
		/// </summary>
		public void StopMusic() {
			foreach (AudioSource audioSource in _sources.Values) {
				if (audioSource.isPlaying) {
					audioSource.Stop();
				}
			}
		}

		/// <summary>
		/// Stop playing music in channel
		/// </summary>
		/// <param name="channel">Channel</param>
		public void StopChannel(Channel channel) {
			if (_sources[channel].isPlaying) {
				_sources[channel].Stop();
			}
			_chanelDatas.Remove(channel);
		}

		public void SetEnabled(bool enabled) {
			_enabled = enabled;

			PlayerPrefs.SetInt(PrefName, enabled ? 1 : 0);
			PlayerPrefs.Save();

			if (enabled) {
				foreach (Channel channel in Enum.GetValues(typeof(Channel)).Cast<Channel>()) {
                    if (_chanelDatas.ContainsKey(channel)) {
                        PlayMusic(channel, _chanelDatas[channel]);
                    }
				}
			}
			else {
				StopMusic();
			}
		}

		public bool IsEnabled() {
			return _enabled;
		}
	}
}

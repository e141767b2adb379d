// Stand-in for Master Audio's MasterAudio: keeps what it is given (last sound, playlist fade, group pitches, mute), its mixer and music volumes being the saved settings; plays nothing.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		static Dictionary<string, float> groupPitches = new Dictionary<string, float>();

		public static string LastPlayedSound { get; private set; }
		public static float LastPlayedVolume { get; private set; }
		public static float LastPlayedPitch { get; private set; }
		public static Transform LastPlayedTransform { get; private set; }
		public static bool IsMuted { get; private set; }
		// The mixer and playlist volumes are the saved settings from the start, full while unset.
		public static float MasterVolumeLevel { get { return PersistentAudioSettings.MixerVolume ?? 1f; } }
		public static float PlaylistMasterVolume { get { return PersistentAudioSettings.MusicVolume ?? 1f; } }
		public static float PlaylistVolume { get; private set; } = 1f;

		// The one playlist controller in the scene, if any.
		public static PlaylistController OnlyPlaylistController
		{
			get { return Object.FindObjectOfType<PlaylistController>(); }
		}

		public static void PlaySound(string sType)
		{
			Play(sType, 1f, null, null);
		}

		public static void PlaySound(string sType, float volumePercentage, float? pitch = null)
		{
			Play(sType, volumePercentage, pitch, null);
		}

		public static void PlaySoundAndForget(string sType)
		{
			Play(sType, 1f, null, null);
		}

		public static void PlaySound3DAndForget(string sType, Transform sourceTrans)
		{
			Play(sType, 1f, null, sourceTrans);
		}

		public static void PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null)
		{
			Play(sType, volumePercentage, pitch, sourceTrans);
		}

		// A muted mixer plays (and so records) nothing; without a pitch the group's own pitch applies.
		static void Play(string sType, float volumePercentage, float? pitch, Transform sourceTrans)
		{
			if (IsMuted)
			{
				return;
			}
			float groupPitch;
			if (!groupPitches.TryGetValue(sType, out groupPitch))
			{
				groupPitch = 1f;
			}
			LastPlayedSound = sType;
			LastPlayedVolume = volumePercentage * MasterVolumeLevel;
			LastPlayedPitch = pitch.HasValue ? pitch.Value : groupPitch;
			LastPlayedTransform = sourceTrans;
		}

		public static void ChangeVariationPitch(string sType, bool changeAllVariations, string variationName, float pitch)
		{
			groupPitches[sType] = pitch;
		}

		public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
		{
			PlaylistVolume = targetVolume;
		}

		public static void ResumePlaylist()
		{
			// Nothing is paused here, so there is nothing to resume.
		}

		public static void MuteEverything()
		{
			IsMuted = true;
		}

		public static void UnmuteEverything()
		{
			IsMuted = false;
		}

		public static void StopMixer()
		{
			// Nothing plays here, so there is nothing to stop.
		}

		// Volumes kept between runs in PlayerPrefs; a volume never set has no value.
		public static class PersistentAudioSettings
		{
			const string MusicVolumeKey = "MasterAudio.MusicVolume";
			const string MixerVolumeKey = "MasterAudio.MixerVolume";

			public static float? MusicVolume
			{
				get { return Read(MusicVolumeKey); }
				set
				{
					Write(MusicVolumeKey, value);
				}
			}

			public static float? MixerVolume
			{
				get { return Read(MixerVolumeKey); }
				set
				{
					Write(MixerVolumeKey, value);
				}
			}

			static float? Read(string key)
			{
				if (!PlayerPrefs.HasKey(key))
				{
					return null;
				}
				return PlayerPrefs.GetFloat(key);
			}

			static void Write(string key, float? value)
			{
				if (value.HasValue)
				{
					PlayerPrefs.SetFloat(key, value.Value);
				}
				else
				{
					PlayerPrefs.DeleteKey(key);
				}
			}
		}
	}
}

using UnityEngine;

namespace ValroVio
{
	[RequireComponent(typeof(AudioSource))]
	public class BackgroundMusic : MonoBehaviour
	{
		// stop screen name that will trigger destruction of music object, null destroys with every scene load
		public string persistAcrossScene = string.Empty;

		// should this music wait for the game to start
		public bool waitForGameStart = false;

		// the audio player for this component
		private AudioSource source;

		// hold the music source of the most recently created instance of this music clip
		public static AudioSource currentSource;

		private bool firstLoad = true;

		void Awake()
		{
			this.source = this.GetComponent<AudioSource>();
			this.source.ignoreListenerVolume = true;

			// The newest instance always takes over as currentSource, even if an older one is
			// still playing.
			currentSource = this.source;

			// An empty name means no persistence, so the object is destroyed with the next scene
			// like any other.
			if (this.persistAcrossScene.Length > 0)
			{
				DontDestroyOnLoad(this.gameObject);
			}

			if (this.waitForGameStart)
			{
				EventManager.OnGameStart += this.OnGameStart;
			}
		}

		//callback when game is to be started
		private void OnGameStart()
		{
			this.source.Play();
		}

		//callback when GameObject is to be destroyed
		void OnDestroy()
		{
			if (this.source == currentSource)
			{
				currentSource = null;
			}

			if (this.waitForGameStart)
			{
				EventManager.OnGameStart -= this.OnGameStart;
			}
		}

		void OnLevelWasLoaded(int level)
		{
			//when the application loads, it is actually a level load, skip for first time
			if (this.firstLoad)
			{
				this.firstLoad = false;
				return;
			}

			// levels specify they want to persist across scene loads but could also be destroyed at any time
			if (Application.loadedLevelName != this.persistAcrossScene)
			{
				Destroy(this.gameObject);
			}
		}
	}
}

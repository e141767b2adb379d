using UnityEngine;

namespace ValroVio
{
	/// <summary>
	/// Trigger that hides the player and loads a minigame after transitionDelay.
	/// </summary>
	public class MinigameLaunch : MonoBehaviour
	{
		[Tooltip("Minigame to launch")]
		public LevelManager.Minigame type = LevelManager.Minigame.RandomSelection;	// minigame to launch
		
		[Tooltip("Minigame difficulty between 0 (easiest) and 1 (hardest)")]
		public float difficulty = 0.0f;				// minigame difficulty from 0 - 1
		
		[Tooltip("Checkpoint for return from minigame")]
		public Checkpoint returnCheckpoint;			// checkpoint in level to go to after minigame is complete
		
		[Tooltip("Prefab instantiated when triggered")]
		public Transform effectPrefab;				// effect played when minigame is launched
		
		[Tooltip("Sound when triggered")]
		public AudioClip triggerClip;				// sound to play when triggered
		
		[Tooltip("Delay before launching minigame")]
		public float transitionDelay = 2.0f;		// delay after level launches
		
		void OnTriggerEnter (Collider collider)
		{
			GameEnt ent = (GameEnt)collider.GetComponent(typeof(GameEnt));
			if (ent != null && (ent.Type & GameEnt.EntType.Player) != 0) {
				
				// play sound
				if (triggerClip != null) {
					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(triggerClip.name);
				}
				
				// play entry effect
				if (effectPrefab != null) {
					Instantiate(effectPrefab, transform.position, transform.rotation);
				}
				
				ent.gameObject.SetActive(false);

				Invoke("LaunchMinigame", transitionDelay);
			}
		}
		
		void LaunchMinigame ()
		{
			// set checkpoint
			if (returnCheckpoint != null) {
				// The return checkpoint is set before leaving so the level resumes there after the
				// minigame.
				returnCheckpoint.Trigger(true);
			}
			
			// RandomSelection picks among the Minigame values below Count; Random.Range with ints
			// excludes the upper bound.
			int minigame = ((type == LevelManager.Minigame.RandomSelection) ? Random.Range(0, (int)LevelManager.Minigame.Count) : (int)type);
			
			// start next minigame
			LevelManager.Singleton.LoadMinigame((LevelManager.Minigame)minigame, difficulty);
		}
	}
}

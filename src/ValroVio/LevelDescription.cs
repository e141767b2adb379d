/*
 * Holds per-level settings set in the inspector: the level's id and display name, the level that
 * unlocks it, collectable counts, and the star counts needed for bronze, silver and gold medals.
 * It has no methods of its own.
 */
using UnityEngine;

namespace ValroVio {
	public class LevelDescription : MonoBehaviour {
	
		public string levelId;

		[Tooltip("name used in game")]
		public string displayName;

		[Tooltip("level that must be completed to unlock this level or none/empty string")]
		public string requirementLevelId;

		[Tooltip("Number of collectable items in this level")]
		public int collectablesRequired;

		[Tooltip("Number of collectable items in this level")]
		public int collectableCount;

		[Tooltip("stars required for a bronze medal")]
		public int bronzeStarRequirement;

		[Tooltip("stars required for a silver medal")]
		public int silverStarRequirement;

		[Tooltip("stars required for a gold medal")]
		public int goldStarRequirement;
	}
}

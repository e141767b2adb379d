/*
 * Keeps every Collectable in a static list in Awake order, and each one's index in that list
 * serves as its saved ID. InitializeAll reads the saved string from LevelManager, then marks and
 * hides the collectables it names. UpdatePlayerPrefs writes the collected indices back as one
 * string. Restart keeps the collected state across player deaths, and OnEnable keeps collected
 * ones hidden.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ValroVio
{
	[RequireComponent(typeof(Collider))]
	public class Collectable : Collection 
	{
		/// <summary>
		/// Registration order decides each collectable's index, so the scene must register them in
		/// the same order for saved IDs to match.
		/// </summary>
		public static List<Collectable> Collectables = new List<Collectable>();
		private static int foundSinceLastUpdate = 0;

		public static int TotalCollectables 
		{
			get { return Collectables.Count; }
		}

		public static int RemainingCollectables
		{
			// Destroyed (null) entries still count toward the total but never as collected.
			get { return TotalCollectables - Collectables.FindAll(c => c != null && c.collected).Count; }
		}

		public static bool IsCompleted
		{
			get { return RemainingCollectables == 0; }
		}

		public static void InitializeAll()
		{
			if (LevelManager.Singleton == null)
			{
				return;
			}

			foundSinceLastUpdate = 0;

			string found = LevelManager.Singleton.GetStatString(LevelManager.LevelMetric.Collectables, string.Empty);
			for (int i = 0; i < Collectables.Count; ++i)
			{
				// An index counts as found when its decimal text appears anywhere in the saved
				// string; for a saved "03", indexes 0 and 3 match.
				if (found.Contains(i.ToString()))
				{
					Collectable collectable = Collectables[i];
					if (collectable != null)
					{
						collectable.collected = true;
						collectable.gameObject.SetActive(false);
					}
				}
			}
		}

		public static void UpdatePlayerPrefs()
		{
			if (LevelManager.Singleton == null)
			{
				return;
			}

			// With no registered collectables nothing is written, so the stored string is left as
			// it was.
			if (Collectables.Count <= 0)
			{
				return;
			}

			foundSinceLastUpdate = 0;

			LevelManager.Singleton.SetStatString(
				LevelManager.LevelMetric.Collectables,
				CollectablesFound,
				string.Empty);
		}

		static string CollectablesFound
		{
			get
			{
				string found = string.Empty;
				for (int i = 0; i < Collectables.Count; ++i)
				{
					Collectable collectable = Collectables[i];
					if (collectable != null)
					{
						if (collectable.collected)
						{
							// Indices are concatenated without a separator; for example, collected
							// indexes 0, 3 and 12 give "0312".
							found += i.ToString();
						}
					}
				}
				return found;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			Collectables.Add(this);
		}

		public override void Restart()
		{
			bool wasCollected = collected;
			base.Restart();

			// Restore collection if Player is killed.
			collected = wasCollected;
			// A collectable already taken stays hidden after the level restarts; otherwise it is
			// shown again.
			gameObject.SetActive(!wasCollected);
		}

		void OnEnable()
		{
			if (collected)
			{
				// Hides the collectable again if something reactivates it after it was collected.
				gameObject.SetActive(false);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Collectables.Remove(this);
		}

		public override void Collect(bool useMultiplier)
		{
			// The multiplier argument is ignored, and false is always passed to the base collect.
			base.Collect(false);
			foundSinceLastUpdate++;

			EventManager.TriggerCollectable(this);
		}
	}

}

// The device: reads a player's commands, one a line, and turns them into touches, clicks and frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DarkTonic.MasterAudio;
using Soomla.Store;
using UnityEngine;
using ValroVio;

namespace Host
{
	/// <summary>
	/// Commands that change input or game state run frames after the change, while show, log, quit,
	/// unknown commands and a click on a missing button run none.
	/// </summary>
	public static class Device
	{
		/// <summary>
		/// This is the text the default case prints, and square brackets mark the optional words as
		/// the cases below read them.
		/// </summary>
		public const string Help = "frames N | level NAME [SEED] | tilt X | click NAME | slide NAME V | tap | hold [NAME] | release [NAME] | swipe DX DY [FRAMES] | press BUTTON | show | log | quit";

		/// <summary>
		/// This counts the Engine.Log entries the log command has already written, so each log
		/// prints only the entries added since the previous one.
		/// </summary>
		static int logShown;

		/// <summary>Runs one command; false when the player quits.</summary>
		public static bool Run(string line, TextWriter output)
		{
			// Empty entries are dropped from the split, so words may be separated by any run of
			// spaces; the first word picks the command and the rest are its arguments.
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				// A blank or all-space line does nothing and keeps the session going.
				return true;
			}
			switch (words[0])
			{
				case "frames":
					Engine.Step(int.Parse(words[1]));
					break;
				case "tilt":
					// Tilt sets only the x of the acceleration, with y and z at zero, and one
					// frame runs so the game reads it.
					Input.acceleration = new Vector3(float.Parse(words[1]), 0, 0);
					Engine.Step();
					break;
				case "click":
					// The frame runs only when a button of that name exists, and TouchButton also
					// returns true for a disabled one, so a click on it still advances a frame.
					if (TouchButton(words[1], "OnClick", null, output))
					{
						Engine.Step();
					}
					break;
				case "slide":
					// First throws when no slider has that name; the value is set directly on the
					// slider, then one frame runs.
					UnityEngine.Object.FindObjectsOfType<UISlider>().First(u => u.name == words[1]).value = float.Parse(words[2]);
					Engine.Step();
					break;
				case "tap":
					// A tap presses and releases the first mouse button, each with its own frame,
					// so it takes two frames.
					Touch(true);
					Touch(false);
					break;
				case "press":
					// The named virtual button is down for exactly one frame and up for the next.
					Input.SetButton(words[1], true);
					Engine.Step();
					Input.SetButton(words[1], false);
					Engine.Step();
					break;
				case "hold":
				case "release":
					// With a name, OnPress carries true for hold and false for release to that
					// button before the mouse button changes; without a name only the mouse button
					// changes.
					if (words.Length > 1)
					{
						TouchButton(words[1], "OnPress", words[0] == "hold", output);
					}
					Touch(words[0] == "hold");
					break;
				case "swipe":
					// Without a frame count a swipe spreads its movement over five frames.
					Swipe(float.Parse(words[1]), float.Parse(words[2]), words.Length > 3 ? int.Parse(words[3]) : 5);
					break;
				case "level":
					if (words.Length > 2)
					{
						// The seed is set before the level loads, so whatever the load draws from
						// UnityEngine.Random follows it.
						UnityEngine.Random.seed = int.Parse(words[2]);
					}
					LevelManager.Singleton.LoadLevel(words[1]);
					Engine.Step();
					break;
				case "show":
					output.Write(Show());
					break;
				case "log":
					// Math.Min keeps Skip in range when the log now has fewer entries than were
					// shown before, and in that case every current entry is written.
					foreach (string logged in Engine.Log.Skip(Math.Min(logShown, Engine.Log.Count)))
					{
						output.WriteLine(logged);
					}
					logShown = Engine.Log.Count;
					break;
				case "quit":
					return false;
				default:
					output.WriteLine(Help);
					break;
			}
			return true;
		}

		static void Touch(bool down)
		{
			// Sets the first mouse button and runs one frame so the game sees the change.
			Input.SetMouseButton(0, down);
			Engine.Step();
		}

		static void Swipe(float dx, float dy, int frames)
		{
			// Every swipe starts at the centre of the screen.
			Vector3 start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
			Input.mousePosition = start;
			Touch(true);
			// Each frame moves the pointer a further 1/frames of the way, so with dx 100 and 5
			// frames it sits at +20, +40, +60, +80 and +100 before the release; with frames 0 or
			// less the loop is skipped and the touch goes down and up in place.
			for (int i = 1; i <= frames; i++)
			{
				Input.mousePosition = start + new Vector3(dx, dy, 0) * ((float)i / frames);
				Engine.Step();
			}
			Touch(false);
			// The pointer returns to the centre after the release.
			Input.mousePosition = start;
		}

		/// <summary>Sends a touch's message to the named button; one whose collider is off (or missing) takes no touch. False when there is no such button.</summary>
		static bool TouchButton(string name, string message, object arg, TextWriter output)
		{
			GameObject button = FindButton(name);
			if (button == null)
			{
				output.WriteLine("no button " + name);
				return false;
			}
			Collider collider = button.GetComponent<Collider>();
			// A button without a collider is treated like one whose collider is off, and neither
			// gets the message.
			if (collider == null || !collider.enabled)
			{
				output.WriteLine(name + " is disabled: it takes no touch");
			}
			else
			{
				UICamera.Notify(button, message, arg);
			}
			// True means only that the button exists, whether or not it took the touch.
			return true;
		}

		public static GameObject FindButton(string name)
		{
			// Searches both UIButton and UIToggle objects; OrderBy puts false before true, so a
			// match without a disabled collider wins and a disabled one is picked only when no
			// other object has the name.
			return UnityEngine.Object.FindObjectsOfType<UIButton>().Select(b => b.gameObject).Concat(UnityEngine.Object.FindObjectsOfType<UIToggle>().Select(t => t.gameObject)).Where(g => g.name == name).OrderBy(g => g.GetComponent<Collider>() != null && !g.GetComponent<Collider>().enabled).FirstOrDefault();
		}

		/// <summary>The current screen stack, its labels' texts, its buttons, the music volume and the last sound, and the balances.</summary>
		public static string Show()
		{
			StringBuilder b = new StringBuilder();
			// Every ScreenController in the scene is listed, not only the current screen.
			string[] screens = UnityEngine.Object.FindObjectsOfType<ScreenController>().Select(s => s.name).ToArray();
			b.AppendLine("screens: " + string.Join(" ", screens) + " (current " + ScreenManager.CurrentScreen + ")");
			foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			{
				b.AppendLine("label " + label.name + ": " + label.text);
			}
			b.AppendLine("buttons: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<UIButton>().Select(u => u.name)));
			// The player lines need both singletons, so outside a level this block is skipped.
			if (GameManager.Singleton != null && Player.Singleton != null)
			{
				Vector3 p = Player.Singleton.transform.position;
				// Stars here are GameManager's count of common collections, not the store's soft
				// currency written on the last line.
				b.AppendLine(string.Format("player: x {0:F1} y {1:F1} health {2} active {3} grounded {4}; game {5}, stars {6}, jumps {7}", p.x, p.y, Player.Singleton.health, Player.Singleton.gameObject.activeSelf, Player.Singleton.IsGrounded, GameManager.Singleton.State, GameManager.Singleton.NumCollections(Collection.Rarity.Common), GameManager.Singleton.Jumps));
				// Near keeps colliders within 10 units of the player along x only; y is not
				// limited.
				IEnumerable<Collider> near = UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.gameObject != Player.Singleton.gameObject && Mathf.Abs(c.transform.position.x - p.x) < 10f);
				b.AppendLine("near: " + string.Join(" ", near.Select(c => string.Format("{0} ({1:F0}, {2:F0})", c.name, c.transform.position.x, c.transform.position.y))));
			}
			// The overlay is written only when the last GL colour has any opacity.
			if (GL.LastColor.a > 0f)
			{
				b.AppendLine(string.Format("screen overlay: rgba {0:F2} {1:F2} {2:F2} {3:F2}", GL.LastColor.r, GL.LastColor.g, GL.LastColor.b, GL.LastColor.a));
			}
			b.AppendLine(string.Format("music volume {0:F2}; last sound {1} at {2:F2}", MasterAudio.PlaylistMasterVolume, MasterAudio.LastPlayedSound, MasterAudio.LastPlayedVolume));
			b.AppendLine("gems: " + Balance(StorePackages.MAIN_CURRENCY_ITEM_ID) + " stars: " + Balance(StorePackages.SOFT_CURRENCY_ITEM_ID) + " tokens: " + Balance(StorePackages.TOKEN_CURRENCY_ITEM_ID));
			return b.ToString();
		}

		static string Balance(string itemId)
		{
			// Any exception from the store gives "-", so a failing balance read still lets show
			// finish.
			try
			{
				return StoreInventory.GetItemBalance(itemId).ToString();
			}
			catch (Exception)
			{
				return "-";
			}
		}
	}
}

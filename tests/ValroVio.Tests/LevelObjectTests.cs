/*
 * Plays the objects1 and objects2 levels and checks that placed level objects react as the hero
 * runs past them. Tests pace the run by waiting on the hero's x through the X property, then
 * assert positions, scales, texts and camera settings at those points. Each wait has a frame cap,
 * so a missing reaction fails instead of hanging. Restarts through Play.Restart check that level
 * state is put back, and each test ends with an empty Play.Errors.
 */
using System;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class LevelObjectTests
	{
		/// <summary>
		/// Read afresh on each call, so the lambdas passed to Play.Until see the hero's current x
		/// on every check.
		/// </summary>
		static float X { get { return Player.Singleton.transform.position.x; } }

		[Fact]
		public void TriggersJumpTheHeroShowTextRaiseTheBridgeEachRunStartTheChaseAndTurnTheHero()
		{
			Play.StartLevel("objects1");
			Transform bridge = GameObject.Find("bridge").transform;
			Transform chaser = GameObject.Find("chaser").transform;
			Assert.True(bridge.position.y < -20f);
			Assert.Equal(25f, bridge.position.x, 1);
			// Exactly one of starA and starB must exist: the XOR of the two null checks is true
			// only when one is found and the other is not.
			Assert.True(GameObject.Find("starA") == null ^ GameObject.Find("starB") == null);
			Play.Until(() => GameObject.Find("signOff(Clone)") != null, 100);
			Play.Until(() => GameObject.Find("treeModel") != null && GameObject.Find("treeModel").transform.parent == null, 100);
			Play.Until(() => X > 4f, 200);
			Assert.Equal(1, GameManager.Singleton.Jumps);
			Play.Until(() => X > 15f, 200);
			Play.Until(() => GameObject.Find("key3").transform.localScale.y > 1.4f, 50);
			Assert.Equal("Mind the gap!", UnityEngine.Object.FindObjectOfType<GameInterface>().gameText.text);
			Play.Until(() => X > 24f, 300);
			// Once the hero passes x 24, the bridge that began below y -20 stands at y -0.5,
			// compared to one decimal place.
			Assert.Equal(-0.5f, bridge.position.y, 1);
			Assert.Equal(35f, GameObject.Find("tree").transform.position.x, 1);
			// The bridge model then has to sink slightly, below local y -0.1, within 30 frames.
			Play.Until(() => bridge.Find("bridgeModel").localPosition.y < -0.1f, 30);
			Play.Until(() => X > 30f, 300);
			// The chaser holds at x 20 until the hero is past x 30, and has moved on by the time
			// the hero passes x 34.
			Assert.Equal(20f, chaser.position.x, 1);
			Play.Until(() => X > 34f, 100);
			Assert.True(chaser.position.x > 20.5f);
			Play.Until(() => X > 37f, 100);
			Assert.True(GameObject.Find("dust").activeSelf);
			Vector3 rock = GameObject.Find("shakingRock").transform.position;
			Play.Until(() => X > 41f, 100);
			Assert.NotEqual(rock, GameObject.Find("shakingRock").transform.position);
			Play.Until(() => X > 44f, 100);
			Play.Until(() => GameObject.Find("bird").transform.position.y > 4f, 50);
			Play.Until(() => GameObject.Find("hatchling") != null && GameObject.Find("cracked") != null, 100);
			Assert.Null(GameObject.Find("shell"));
			Assert.Equal(Vector3.left, Player.Singleton.FacingDirection);

			// The hero's object deactivating ends the run. The level then restarts with the hero
			// under x 1 and the bridge back below y -20, and on the second pass the hero stays
			// above y 0 past x 30.
			Play.Until(() => !Player.Singleton.gameObject.activeSelf, 200);
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started && X < 1f, 600);
			Assert.True(bridge.position.y < -20f);
			Play.Until(() => X > 30f, 600);
			Assert.True(Player.Singleton.transform.position.y > 0f);
			Assert.Empty(Play.Errors());
		}

		[Fact]
		public void TheCameraSwitchTurnsTheCameraTheSmashLaunchesAtTheOwlAndTheSmallBehavioursRun()
		{
			Play.StartLevel("objects2");
			Camera view = GameObject.Find("runnerCamera").GetComponent<Camera>();
			// The camera starts with a far clip of 1000 and a field of view of 67.5 degrees.
			Assert.Equal(1000f, view.farClipPlane);
			Assert.Equal(67.5f, view.fieldOfView, 1);
			Assert.False(GameObject.Find("weaponRack").transform.Find("Bazooka").gameObject.activeSelf);
			Assert.Equal("Keep running!", GameObject.Find("signShadow").GetComponent<UILabel>().text);
			Play.Until(() => GameObject.Find("arrow") != null, 50);
			Vector3 star = GameObject.Find("floatingStar").transform.position;
			Quaternion spin = GameObject.Find("floatingStar").transform.rotation;
			Vector3 fish = GameObject.Find("fish").transform.position;
			Transform gull = GameObject.Find("gull").transform;
			// The gull's start x and Time.time are taken together so that its speed can be worked
			// out after the wait.
			float gullX = gull.position.x, since = Time.time;
			Play.Until(() => GameObject.Find("light1").transform.localScale.x > 1.9f, 60);
			Engine.Step(10);
			Assert.NotEqual(star, GameObject.Find("floatingStar").transform.position);
			Assert.NotEqual(spin, GameObject.Find("floatingStar").transform.rotation);
			Assert.NotEqual(fish.y, GameObject.Find("fish").transform.position.y);
			// Average gull speed over the wait: for example, 10 units in 2 seconds gives 5, which
			// lies inside the allowed 4.8 to 5.2.
			Assert.InRange((gull.position.x - gullX) / (Time.time - since), 4.8f, 5.2f);

			// The camera starts behind z -10. After the hero passes x 10 it must come forward past
			// z -3 with its forward x above 0.5, and it must be back behind z -20 once the hero is
			// past x 50.
			Assert.True(view.transform.position.z < -10f);
			Play.Until(() => X > 10f, 300);
			Play.Until(() => view.transform.position.z > -3f && view.transform.forward.x > 0.5f, 150);
			Play.Until(() => GameObject.Find("ballPrefab(Clone)") != null, 200);
			Rigidbody ball = GameObject.Find("ballPrefab(Clone)").GetComponent<Rigidbody>();
			Assert.True(ball.velocity.x > 0f && ball.velocity.y > 0f);
			Play.Until(() => GameObject.Find("lamp") != null, 300);
			Renderer lamp = GameObject.Find("lamp").GetComponent<Renderer>();
			Assert.Equal("lampFlash", lamp.material.name);
			Play.Until(() => lamp.material.name == "lampOff", 20);
			TrailRenderer spark = GameObject.Find("spark").GetComponent<TrailRenderer>();
			Assert.True(spark.time > 0f);
			Play.Until(() => !spark.gameObject.activeSelf, 60);
			// The spark's trail time goes from positive to negative once its object is
			// deactivated.
			Assert.True(spark.time < 0f);
			Transform owl = GameObject.Find("owl").transform;
			// A dot product above 0.99 between the owl's forward and the unit direction to the
			// hero means the owl faces the hero to within about 8 degrees.
			Assert.True(Vector3.Dot(owl.forward, (Player.Singleton.transform.position - owl.position).normalized) > 0.99f);
			// The last colour recorded through GL must reach white and then fall to zero alpha.
			Play.Until(() => GL.LastColor == Color.white, 300);
			Play.Until(() => GL.LastColor.a == 0f, 60);
			Play.Until(() => GameObject.Find("snake").transform.position.z > 1f, 300);
			Play.Until(() => GameObject.Find("arrow") == null, 300);
			Play.Until(() => X > 50f, 300);
			Play.Until(() => view.transform.position.z < -20f, 200);
			Assert.Empty(Play.Errors());
		}

		/// <summary>
		/// Counts every CurvySpline in the scene; the restart test compares this against the
		/// level's own count.
		/// </summary>
		static int Splines { get { return UnityEngine.Object.FindObjectsOfType<CurvySpline>().Length; } }

		[Fact]
		public void ARestartDuringTheCameraReturnReplacesItAndTheGameStartEndsIt()
		{
			Play.StartLevel("objects2");
			// levelSplines is the count before any restart. A restart 200 frames in adds one
			// spline, and a second restart keeps it at one extra, not two. Once the run has
			// started and one more frame passes, the count is back to levelSplines.
			int levelSplines = Splines;
			Engine.Step(200);
			Play.Restart();
			Engine.Step(50);
			Assert.Equal(levelSplines + 1, Splines);
			Play.Restart();
			Engine.Step(5);
			Assert.Equal(levelSplines + 1, Splines);
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started, 300);
			Engine.Step();
			Assert.Equal(levelSplines, Splines);
			Assert.Empty(Play.Errors());
		}
	}
}

/*
 * Plays the pickups1, rides1 and vehicle1 levels and checks the hero's ability pickups, rides and
 * vehicles by where the hero is and which state flags are set at points along the run. Local
 * helpers wait on the hero's x with a wider frame limit than Play.RunTo and show the device screen
 * on failure. They also read the hero's height, find the top of a rise and send taps. Many waits
 * have tight frame caps, so each asserted change must happen within that many frames of the one
 * before.
 */
using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class RideTests
	{
		/// <summary>
		/// If x is not reached within 4000 frames, the failure message is what Device.Show()
		/// reports at that moment.
		/// </summary>
		static void RunTo(float x)
		{
			Assert.True(Boot.RunUntil(() => Player.Singleton.transform.position.x >= x, 4000), Device.Show());
		}

		static float Y { get { return Player.Singleton.transform.position.y; } }

		/// <summary>The height the hero's next rise tops out at.</summary>
		static float Apex()
		{
			// Waits for an upward velocity over 1, then for the first frame with velocity at or
			// below 0. Y on that frame is taken as the apex, so it is at most one frame past the
			// true top.
			Play.Until(() => Player.Singleton.cachedRigidbody.velocity.y > 1f, 60);
			Play.Until(() => Player.Singleton.cachedRigidbody.velocity.y <= 0f, 200);
			return Y;
		}

		static void Tap()
		{
			Device.Run("tap", TextWriter.Null);
		}

		[Fact]
		public void AbilityPickupsWorkWhileHeldOrTappedAndEndAfterTheirDurationOrAtADeactivatePickup()
		{
			Player hero = Play.StartLevel("pickups1");
			RunTo(6);
			Assert.True(hero.IsJetpackActive);
			Device.Run("hold", TextWriter.Null);
			Engine.Step(20);
			// Holding must gain height between the 20th and 40th frame, and releasing must lose
			// that height again within 60 frames.
			float held = Y;
			Engine.Step(20);
			Assert.True(Y > held);
			Device.Run("release", TextWriter.Null);
			Assert.True(Boot.RunUntil(() => Y < held, 60));
			Assert.True(Boot.RunUntil(() => !hero.IsJetpackActive, 120));
			RunTo(25);
			Assert.True(hero.IsJetpackActive);
			// The second jetpack's counter reaches "1" before the jetpack ends within 120 frames.
			Play.Until(() => UnityEngine.Object.FindObjectOfType<GameInterface>().jetpackCounter.text == "1", 60);
			Assert.True(Boot.RunUntil(() => !hero.IsJetpackActive, 120));

			RunTo(41);
			Assert.True(hero.IsGliderActive);
			Assert.True(Boot.RunUntil(() => !hero.IsGliderActive, 120));

			RunTo(71);
			Assert.True(hero.IsPogoStickActive);
			// On the pogo stick the hero drops below y 1.5 and then bounces above y 4.
			Assert.True(Boot.RunUntil(() => Y < 1.5f, 200));
			Assert.True(Boot.RunUntil(() => Y > 4f, 100));

			RunTo(141);
			Assert.True(hero.IsGravityBootsActive);
			// Gravity boots lift the hero above y 6 and keep it inverted there. Each tap flips the
			// hero, first below y 1 and then back above 6. When the boots end, the hero comes down
			// below y 1.
			Assert.True(Boot.RunUntil(() => Y > 6f, 100));
			Engine.Step(60);
			Assert.True(hero.IsInverted && Y > 6f);
			Tap();
			Assert.True(Boot.RunUntil(() => Y < 1f, 100));
			Tap();
			Assert.True(Boot.RunUntil(() => Y > 6f, 100));
			Assert.True(Boot.RunUntil(() => !hero.IsGravityBootsActive, 200));
			Assert.True(Boot.RunUntil(() => Y < 1f, 200));

			RunTo(201);
			// The shooter uses the sidekick as a sidearm; when it ends, the sidearm flag clears
			// and no drone object remains.
			Assert.True(hero.IsShooterActive && hero.sidekick.useAsSidearm);
			Assert.True(Boot.RunUntil(() => !hero.IsShooterActive, 60));
			Assert.False(hero.sidekick.useAsSidearm);
			Assert.Null(GameObject.Find("drone"));

			RunTo(221);
			// The glider that is active at x 221 is off again by x 236.
			Assert.True(hero.IsGliderActive);
			RunTo(236);
			Assert.False(hero.IsGliderActive);

			RunTo(251);
			Assert.Equal("laser", hero.sidekick.weapon.iconName);
			UILabel countdown = UnityEngine.Object.FindObjectOfType<GameInterface>().weaponCountdown;
			// The weapon countdown is read at fixed step counts. It shows 3, then 2 fifty frames
			// later. Once it shows 4, seventy-five frames give 3 and fifty more give 2. When the
			// weapon is back to blaster, the text is empty.
			Play.Until(() => countdown.text == "3", 60);
			Engine.Step(50);
			Assert.Equal("2", countdown.text);
			Play.Until(() => countdown.text == "4", 60);
			Engine.Step(75);
			Assert.Equal("3", countdown.text);
			Engine.Step(50);
			Assert.Equal("2", countdown.text);
			Play.Until(() => hero.sidekick.weapon.name == "blaster", 100);
			Assert.Equal("", countdown.text);
			Assert.Empty(Play.Errors());
		}
	
		[Fact]
		public void RidesCarryTheHeroAndLetGoAndAfterwardsTheHeroRunsAndJumpsAgain()
		{
			Player hero = Play.StartLevel("rides1");
			RunTo(7);
			// Apex bounds the height of two rises: the first taken past x 7 and the second past x
			// 29.
			Assert.InRange(Apex(), 7.6f, 8f);
			RunTo(29);
			Assert.InRange(Apex(), 2.1f, 2.6f);
			RunTo(49);
			// The hero must be carried to within half a unit of x 70, y 3.
			Play.Until(() => Mathf.Abs(hero.transform.position.x - 70f) < 0.5f && Mathf.Abs(Y - 3f) < 0.5f, 100);

			RunTo(89);
			// The balloon must take the hero beyond x 129 before letting go; once grounded again,
			// a tap lifts the hero above y 2.
			Play.Until(() => hero.IsBallooning, 60);
			Play.Until(() => !hero.IsBallooning, 600);
			Assert.True(hero.transform.position.x > 129f);
			Play.Until(() => hero.IsGrounded, 100);
			Tap();
			Play.Until(() => Y > 2f, 30);

			Play.Until(() => hero.IsSwinging, 600);
			Engine.Step(20);
			Tap();
			// IsSwinging is read right after the tap with no frame between, so the tap must
			// release the rope at once.
			Assert.False(hero.IsSwinging);
			Play.Until(() => hero.IsClimbing, 600);
			Play.Until(() => GameObject.Find("ziplineBat").transform.position.y > 10f, 60);
			Play.Until(() => !hero.IsClimbing, 300);
			Assert.True(hero.transform.position.x > 194f);
			Play.Until(() => hero.IsSwimming, 600);
			Tap();
			Play.Until(() => !hero.IsSwimming, 600);
			Assert.True(hero.transform.position.x > 229f);

			// The hero turns kinematic and, 30 frames later, is held at x 250. A tap then launches
			// it above y 5 and past x 254, and it lands beyond x 256.
			Play.Until(() => hero.cachedRigidbody.isKinematic, 600);
			Engine.Step(30);
			Assert.Equal(250f, hero.transform.position.x, 1);
			Tap();
			Play.Until(() => Y > 5f && hero.transform.position.x > 254f, 60);
			Play.Until(() => hero.IsGrounded && hero.transform.position.x > 256f, 200);
			Assert.Empty(Play.Errors());
		}
	
		/// <summary>
		/// Restarts and waits up to 600 frames for the run to start again.
		/// </summary>
		static void Restart()
		{
			Play.Restart();
			Play.Until(() => GameManager.Singleton.State == GameManager.GameState.Started, 600);
		}

		[Fact]
		public void AfterARestartTheSwingingRopeSwingsForwardFirstAndTheRiddenBalloonIsBackToCarryTheHero()
		{
			Player hero = Play.StartLevel("rides1");
			Transform rope = GameObject.Find("swingingRope").transform;
			// The restart comes 110 frames into the run; five frames after it, the rope's right
			// axis must point upward.
			Engine.Step(110);
			Restart();
			Engine.Step(5);
			Assert.True(rope.right.y > 0f);
			Play.Until(() => hero.IsBallooning, 1500);
			Play.Until(() => !hero.IsBallooning, 600);
			// A second restart, after the balloon has been ridden, must bring the balloon back to
			// carry the hero again.
			Restart();
			Play.Until(() => hero.IsBallooning, 1500);
			Assert.Empty(Play.Errors());
		}

		[Fact]
		public void TheVehicleChangesLaneOnATapJumpsAtTheRampAndLetsTheHeroGoAtTheTrackEnd()
		{
			Player hero = Play.StartLevel("vehicle1");
			Transform vehicle = GameObject.Find("vehicle").transform;
			RunTo(15);
			// The vehicle moves with the hero, matching its x to one decimal place.
			Assert.Equal(hero.transform.position.x, vehicle.position.x, 1);
			Tap();
			// A tap moves the vehicle's z past 1.9; later it passes x 35 and rises above y 3.
			Play.Until(() => vehicle.position.z > 1.9f, 100);
			Play.Until(() => vehicle.position.x > 35f, 200);
			Play.Until(() => vehicle.position.y > 3f, 50);
			Play.Until(() => hero.transform.position.x > 71f, 400);
			// The hero runs past x 71 while the vehicle stays at x 70.
			Assert.Equal(70f, vehicle.position.x, 1);
			Play.Until(() => hero.IsGrounded, 200);
			RunTo(108);
			Assert.NotEqual(Quaternion.identity, GameObject.Find("seesaw").transform.rotation);
			RunTo(128);
			Assert.NotEqual(Quaternion.identity, GameObject.Find("wheel").transform.rotation);
			// Walls are counted at x 128 and again at x 160, where there must be more.
			int steps = UnityEngine.Object.FindObjectsOfType<Wall>().Length;
			RunTo(160);
			Assert.True(UnityEngine.Object.FindObjectsOfType<Wall>().Length > steps);
			Transform spiral = GameObject.Find("spiral").transform;
			Assert.Equal(3, spiral.childCount);
			// Each of the spiral's 3 children must face away from the spiral's centre in the
			// horizontal plane: its forward dotted with its flattened local position gives over
			// 0.99.
			foreach (Transform star in spiral)
			{
				Assert.True(Vector3.Dot(star.forward, new Vector3(star.localPosition.x, 0, star.localPosition.z).normalized) > 0.99f);
			}
			RunTo(180);
			Assert.NotEqual(Quaternion.identity, spiral.rotation);
			Assert.True(spiral.position.x > 175f);
			// The hero is kinematic at x 210, free past 211, kinematic again by 239, moving past
			// 244, and free again within 50 frames.
			Play.Until(() => hero.cachedRigidbody.isKinematic, 400);
			Assert.Equal(210f, hero.transform.position.x, 1);
			Play.Until(() => !hero.cachedRigidbody.isKinematic && hero.transform.position.x > 211f, 100);
			Play.Until(() => hero.cachedRigidbody.isKinematic && hero.transform.position.x > 239f, 600);
			Play.Until(() => hero.transform.position.x > 244f, 100);
			Play.Until(() => !hero.cachedRigidbody.isKinematic, 50);
			// A liftCar appears, raises the hero above y 6 and is then gone, leaving the hero at x
			// 278 to whole units.
			Play.Until(() => GameObject.Find("liftCar") != null, 400);
			Play.Until(() => hero.transform.position.y > 6f, 60);
			Play.Until(() => GameObject.Find("liftCar") == null, 60);
			Assert.Equal(278f, hero.transform.position.x, 0);
			Play.Until(() => hero.IsGrounded, 100);
			Assert.Empty(Play.Errors());
		}
	}
}

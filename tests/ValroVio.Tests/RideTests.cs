using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

namespace ValroVio.Tests
{
	public class RideTests
	{
		static void RunTo(float x)
		{
			Assert.True(Boot.RunUntil(() => Player.Singleton.transform.position.x >= x, 4000), Device.Show());
		}

		static float Y { get { return Player.Singleton.transform.position.y; } }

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
			float held = Y;
			Engine.Step(20);
			Assert.True(Y > held);
			Device.Run("release", TextWriter.Null);
			Assert.True(Boot.RunUntil(() => Y < held, 60));
			Assert.True(Boot.RunUntil(() => !hero.IsJetpackActive, 120));

			RunTo(41);
			Assert.True(hero.IsGliderActive);
			Assert.True(Boot.RunUntil(() => !hero.IsGliderActive, 120));

			RunTo(71);
			Assert.True(hero.IsPogoStickActive);
			Assert.True(Boot.RunUntil(() => Y < 1.5f, 200));
			Assert.True(Boot.RunUntil(() => Y > 4f, 100));

			RunTo(141);
			Assert.True(hero.IsGravityBootsActive);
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
			Assert.True(hero.IsShooterActive && hero.sidekick.useAsSidearm);
			Assert.True(Boot.RunUntil(() => !hero.IsShooterActive, 60));
			Assert.False(hero.sidekick.useAsSidearm);

			RunTo(221);
			Assert.True(hero.IsGliderActive);
			RunTo(236);
			Assert.False(hero.IsGliderActive);

			RunTo(251);
			Assert.Equal("laser", hero.sidekick.weapon.iconName);
			UILabel countdown = UnityEngine.Object.FindObjectOfType<GameInterface>().weaponCountdown;
			Until(() => countdown.text == "3", 60);
			Engine.Step(50);
			Assert.Equal("2", countdown.text);
			Until(() => hero.sidekick.weapon.name == "blaster", 100);
			Assert.Equal("", countdown.text);
			Assert.Empty(Play.Errors());
		}
	
		static void Until(Func<bool> condition, int frames)
		{
			Assert.True(Boot.RunUntil(condition, frames), Device.Show());
		}

		[Fact]
		public void RidesCarryTheHeroAndLetGoAndAfterwardsTheHeroRunsAndJumpsAgain()
		{
			Player hero = Play.StartLevel("rides1");
			RunTo(8);
			Until(() => Y > 4f, 60);
			RunTo(30);
			Until(() => Y > 3f, 40);
			RunTo(49);
			Until(() => Mathf.Abs(hero.transform.position.x - 70f) < 0.5f && Mathf.Abs(Y - 3f) < 0.5f, 100);

			RunTo(89);
			Until(() => hero.IsBallooning, 60);
			Until(() => !hero.IsBallooning, 600);
			Assert.True(hero.transform.position.x > 129f);
			Until(() => hero.IsGrounded, 100);
			Tap();
			Until(() => Y > 2f, 30);

			Until(() => hero.IsSwinging, 600);
			Engine.Step(20);
			Tap();
			Assert.False(hero.IsSwinging);
			Until(() => hero.IsClimbing, 600);
			Until(() => GameObject.Find("ziplineBat").transform.position.y > 10f, 60);
			Until(() => !hero.IsClimbing, 300);
			Assert.True(hero.transform.position.x > 194f);
			Until(() => hero.IsSwimming, 600);
			Tap();
			Until(() => !hero.IsSwimming, 600);
			Assert.True(hero.transform.position.x > 229f);

			Until(() => hero.cachedRigidbody.isKinematic, 600);
			Engine.Step(30);
			Assert.Equal(250f, hero.transform.position.x, 1);
			Tap();
			Until(() => Y > 5f && hero.transform.position.x > 254f, 60);
			Until(() => hero.IsGrounded && hero.transform.position.x > 256f, 200);
			Assert.Empty(Play.Errors());
		}
	
		[Fact]
		public void TheVehicleChangesLaneOnATapJumpsAtTheRampAndLetsTheHeroGoAtTheTrackEnd()
		{
			Player hero = Play.StartLevel("vehicle1");
			Transform vehicle = GameObject.Find("vehicle").transform;
			RunTo(15);
			Assert.Equal(hero.transform.position.x, vehicle.position.x, 1);
			Tap();
			Until(() => vehicle.position.z > 1.9f, 100);
			Until(() => vehicle.position.x > 35f, 200);
			Until(() => vehicle.position.y > 3f, 50);
			Until(() => hero.transform.position.x > 71f, 400);
			Assert.Equal(70f, vehicle.position.x, 1);
			Until(() => hero.IsGrounded, 200);
			RunTo(108);
			Assert.NotEqual(Quaternion.identity, GameObject.Find("seesaw").transform.rotation);
			RunTo(128);
			Assert.NotEqual(Quaternion.identity, GameObject.Find("wheel").transform.rotation);
			int steps = UnityEngine.Object.FindObjectsOfType<Wall>().Length;
			RunTo(160);
			Assert.True(UnityEngine.Object.FindObjectsOfType<Wall>().Length > steps);
			Transform spiral = GameObject.Find("spiral").transform;
			Assert.Equal(3, spiral.childCount);
			RunTo(180);
			Assert.NotEqual(Quaternion.identity, spiral.rotation);
			Assert.True(spiral.position.x > 175f);
			Until(() => hero.cachedRigidbody.isKinematic, 400);
			Assert.Equal(210f, hero.transform.position.x, 1);
			Until(() => !hero.cachedRigidbody.isKinematic && hero.transform.position.x > 211f, 100);
			Until(() => hero.cachedRigidbody.isKinematic && hero.transform.position.x > 239f, 600);
			Until(() => hero.transform.position.x > 244f, 100);
			Until(() => !hero.cachedRigidbody.isKinematic, 50);
			Until(() => GameObject.Find("liftCar") != null, 400);
			Until(() => hero.transform.position.y > 6f, 60);
			Until(() => GameObject.Find("liftCar") == null, 60);
			Assert.Equal(278f, hero.transform.position.x, 0);
			Until(() => hero.IsGrounded, 100);
			Assert.Empty(Play.Errors());
		}
	}
}

using System;
using System.Linq;
using App.Define.Battle;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class SkillTests : BattleTest
	{

		[Fact]
		public void AllyHitByTheShotFiresItsComboBulletsThatDamageTheEnemy()
		{
			((Newtonsoft.Json.Linq.JObject)Server.Seed.stages[0]["battle"]["enemy_dynamic_infos"][0])["hit_point"] = 5000;
			EnterTutorialBattle();
			var units = MasterController.Instance.unitsController;
			var enemy = units.enemies[0].battleUnitInfo;
			// The first player is shot sideways into its neighbour, away from the enemy: the neighbour's bullet combo fires.
			var from = units.GetActivePlayer().transform.position;
			var to = units.players[1].transform.position;
			// The direction from the active player to its neighbour, on the ground's x and z, as
			// 90 pixels.
			var aim = new Vector2(to.x - from.x, to.z - from.z).normalized * 90f;
			// The drag ends opposite the aim: the pull launches the unit toward the neighbour.
			Player.Drag(new Vector2(320, 568), new Vector2(320, 568) - aim, Pull);
			WaitFor("UnitsUI/quest_enemy(Clone)/damage_label(Clone)/grid/number [sprite");
			Engine.RunFrames(120);
			// Each bullet does half a normal attack; the shot itself (205 or more) never reached the enemy.
			Assert.InRange(5000 - enemy.hit_point, 10, 150);
		}

		[Fact]
		public void PowerUpSkillTappedBeforeTheShotRaisesItsDamageAndSpendsAUse()
		{
			EnterTutorialBattle();
			var skill = View + "Footer/Skills/battle_skill_0/";
			Assert.Contains(skill + "bs_name [label \"Power up\"]", Screen);
			// The skill starts with 2 uses.
			Assert.Contains(skill + "num_uses_label [label \"2\"]", Screen);
			var enemy = MasterController.Instance.unitsController.enemies[0].battleUnitInfo;
			Player.Tap(View + "Footer/Skills/battle_skill_0");
			WaitFor(skill + "skl_ico_effect001");
			ShootAtEnemy();
			WaitFor("UnitsUI/quest_enemy(Clone)/damage_label(Clone)/grid/number [sprite");
			Engine.RunFrames(60);
			// Without the skill this shot takes 205 to 214 (BattleTests); the skill adds a fifth of the attack to the whole party:
			// attack 120 gives 131.23, and the swing adds 95 to 104.
			Assert.InRange(300 - enemy.hit_point, 226, 235);
			// The shot spent one use: 2 becomes 1.
			Assert.Contains(skill + "num_uses_label [label \"1\"]", Screen);
		}
	}
}

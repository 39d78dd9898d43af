/*
 * Drives whole battles through the game's own input lines and checks their outcomes: rewards,
 * defeat, cover, buffs, aggro, damage and how often a monster uses a skill. Party starts a fresh
 * game and seats one member per class name in chairs 0 upward. Fight then queues monsters on the
 * battle screen's encounter and opens the battle panel, so Party must come first. MenuOpen
 * advances game time until a member's turn comes, because monsters may act before the menu shows.
 * NewBuff makes bare buffs whose fields each test sets before attaching them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Battles: a new game in the Forest (Quest-Rats started), members seated by the game.
public class BattleTests : GameTest
{
	GameManager gm { get { return GameManager.Instance; } }

	/// <summary>
	/// Member type i with the class named classes[i] goes into chair i, so there can be no more
	/// classes than the library has player types. The place is set to the Forest only after
	/// seating. The array is built from the players dictionary's values, and tests index it as
	/// chairs 0 and 1.
	/// </summary>
	Character[] Party (params string[] classes)
	{
		NewGame();
		for (int i = 0; i < classes.Length; i++)
			gm.CreateNewPlayer(GameLibrary.Instance.playersTypes[i], GameLibrary.Instance.GetClassByName(classes[i]), i);
		gm.place = "Forest";
		return gm.players.Values.ToArray();
	}

	/// <summary>
	/// Every name is looked up in the library and added to the encounter before the panel opens, so
	/// the whole encounter is in place when the battle starts. The returned monster is the one
	/// keyed 0 in the game's monsters, cast to MonsterCharacter.
	/// </summary>
	MonsterCharacter Fight (params string[] monsters)
	{
		foreach (string m in monsters) Panel("Panel-Battle").GetComponent<BattleScreen>().encounter.Add(GameLibrary.Instance.GetMonster(m));
		Do("open Panel-Battle");
		return (MonsterCharacter)gm.monsters[0];
	}

	/// <summary>
	/// The buff lives on its own new GameObject, has an empty audio effect and affects no one until
	/// Activate or AddBuff is called on it.
	/// </summary>
	static Buff NewBuff (int timer)
	{
		Buff b = new GameObject("Buff-Test").AddComponent<Buff>();
		b.audioEffect = "";
		b.timer = timer;
		return b;
	}

	// Lets the monsters act until the member's battle menu is open.
	void MenuOpen ()
	{
		// The loop stops after 40 waits of 0.2 seconds, 8 seconds of game time, so a menu that
		// never opens ends the loop instead of hanging; the asserts after it then fail.
		for (int i = 0; i < 40 && !Panel("Panel-PlayerBattle").activeSelf; i++) Do("wait 0.2");
	}

	[Fact]
	public void VictoryGivesExperienceGoldAndQuestKills ()
	{
		Character boy = Party("Warrior")[0];
		MonsterCharacter rat = Fight("MonsterRat", "MonsterWolf");
		Character wolf = gm.monsters[1];
		// Start cloned its skills at half its level (2).
		Assert.Equal(1, wolf.skills[0].level);
		Assert.Same(wolf, wolf.skills[0].caster);
		// With no skills the wolf only attacks, and an hpTarget of 1 on both monsters lets a
		// single attack kill each one.
		wolf.skills.Clear();
		rat.hpTarget = wolf.hpTarget = 1;
		Do("Panel-PlayerBattle Attack", "click MonsterSlot-0/MonsterRat", "wait 1");
		// The dead rat's slot is hidden and its key is removed from monsters at once, while the
		// wolf still fights.
		Assert.False(gm.monsterSlots[0].activeSelf || gm.monsters.ContainsKey(0));
		MenuOpen();
		Do("Panel-PlayerBattle Attack", "click MonsterSlot-1/MonsterWolf", "wait 1");
		Assert.False(Panel("Panel-Battle").activeSelf);
		Assert.True(Panel("Panel-Battle").GetComponent<BattleScreen>().victory);
		// Levels 1 and 2: 5 gold and 10 experience a level.
		Assert.Equal(15, gm.gold);
		Assert.Equal(30, boy.experienceTarget);
		// Only the rat kill counts toward Quest-Rats, so the count is 1 after both kills.
		Assert.Equal(1, gm.currentQuest.currentHowMany);
		Assert.Matches("We won|Another victory", Shown());
	}

	[Fact]
	public void WipedPartyOpensDefeatAndGameOver ()
	{
		Character boy = Party("Warrior")[0];
		// Without skills the Rat King has only its plain attacks.
		Fight("MonsterRatKing").skills.Clear();
		boy.hp = boy.hpTarget = 1;
		// Alone under cover it is still attacked; the second attack is dropped.
		Do("Panel-PlayerBattle Cover", "wait 2");
		Assert.True(boy.isDead);
		Assert.True(Panel("Panel-Defeat").activeSelf && Panel("Panel-GameOver").activeSelf);
		Assert.False(Panel("Panel-Battle").activeSelf);
		// Defeat gives no gold and leaves no monsters behind.
		Assert.Equal(0, gm.gold);
		Assert.Empty(gm.monsters);
	}

	[Fact]
	public void CoverAndBuffsEndWithTheBattle ()
	{
		Party("Warrior", "Cleric");
		MonsterCharacter rat = Fight("MonsterRat");
		rat.hp = rat.hpTarget = 1;
		MenuOpen();
		// The buff goes to whichever member's menu opened first, found by playerIndex, and that
		// member then takes cover.
		Character covered = gm.players[Panel("Panel-PlayerBattle").GetComponent<PlayerBattleScreen>().playerIndex];
		// A timer of 9 outlasts this short battle, so only the battle's end can empty the buff
		// list.
		NewBuff(9).Activate(covered, null);
		Do("Panel-PlayerBattle Cover");
		MenuOpen();
		Do("Panel-PlayerBattle Attack", "click MonsterSlot-0/MonsterRat", "wait 1");
		Assert.False(Panel("Panel-Battle").activeSelf);
		Assert.False(covered.underCover);
		Assert.Empty(covered.buffs);
	}

	[Fact]
	public void BattleMenuDimsUnusableButtonsAndAttacksTheChosenMonster ()
	{
		Character boy = Party("Warrior")[0];
		MonsterCharacter rat = Fight("MonsterRat");
		PlayerBattleScreen menu = Panel("Panel-PlayerBattle").GetComponent<PlayerBattleScreen>();
		// The warrior's attack button shows the sprite of its starting weapon.
		Assert.Equal("item_woodensword", menu.attackSprite.spriteName);
		// No item, no learned skill: dimmed until the menu comes back after a cancel.
		Assert.Equal(0.5f, menu.itemBtnSprite.color.a);
		Assert.Equal(0.5f, menu.skillBtnSprite.color.a);
		// The potion and the learned skill arrive while the menu is already open, so the buttons
		// stay dimmed until the menu is shown again.
		gm.AddItemToStash(GameLibrary.Instance.GetItem("HealthPotion"));
		boy.skills[0].level = 1;
		Do("Panel-PlayerBattle Attack");
		Assert.True(Panel("Panel-PlayerChooseTarget").activeSelf);
		Do("Panel-PlayerChooseTarget Cancel");
		Assert.True(Panel("Panel-PlayerBattle").activeSelf);
		Assert.Equal(1f, menu.itemBtnSprite.color.a);
		Assert.Equal(1f, menu.skillBtnSprite.color.a);
		// The attack hits the clicked rat: its hpTarget drops below its maximum.
		Do("Panel-PlayerBattle Attack", "click MonsterSlot-0/MonsterRat");
		Assert.True(rat.hpTarget < rat.maxHP);
	}

	[Fact]
	public void ItemsAndSkillsActOnTheChosenTarget ()
	{
		Character boy = Party("Cleric")[0];
		boy.level = 3;
		// Level 3 with the first two skills learned gives the cleric two usable skills.
		boy.skills[0].level = boy.skills[1].level = 1;
		gm.AddItemToStash(GameLibrary.Instance.GetItem("HealthPotion"));
		MonsterCharacter rat = Fight("MonsterRat");
		boy.mpTarget = 12;
		MenuOpen();
		// Hp is lowered after the menu opens so the potion has room to heal; a result above 10
		// shows it healed more than 7.
		boy.hpTarget = 3;
		Do("Panel-PlayerBattle UseItem", "Panel-PlayerUseItem Use", "click Player-Boy");
		Assert.Empty(gm.itemStash);
		Assert.True(boy.hpTarget > 10);
		MenuOpen();
		Do("Panel-PlayerBattle UseSkill", "Panel-PlayerUseSkill Use", "click Player-Boy");
		Assert.Single(boy.buffs);
		// The first skill costs 2 mana (12 down to 10) and leaves one buff on the member.
		Assert.Equal(10, boy.mpTarget);
		MenuOpen();
		// Next moves to the second skill, which costs 3 mana (10 down to 7) and is aimed at the
		// rat.
		Do("Panel-PlayerBattle UseSkill", "Panel-PlayerUseSkill Next", "Panel-PlayerUseSkill Use", "click MonsterSlot-0/MonsterRat", "wait 1");
		Assert.Equal(7, boy.mpTarget);
		Assert.True(rat.hpTarget < rat.maxHP);
	}

	[Fact]
	public void RunAsksRollsAndEndsTheBattleOnSuccess ()
	{
		Party("Warrior");
		Fight("MonsterRat");
		Do("Panel-PlayerBattle Run");
		Assert.True(Panel("Panel-Question").activeSelf);
		Random.seed = 0; // a roll of 15
		// The 4-second wait lets the flight finish before the panel is checked.
		Do("Panel-Question Yes", "wait 4");
		Assert.True(Panel("Panel-Battle").GetComponent<BattleScreen>().fled);
		Assert.False(Panel("Panel-Battle").activeSelf);
		Assert.Empty(gm.monsters);
	}

	[Fact]
	public void MonsterAttacksTheUncoveredMemberEachOfItsAttacks ()
	{
		Character[] p = Party("Warrior", "Cleric");
		// Full resistance: each hit does 1.
		Buff b = NewBuff(9);
		b.resistPhysical = 1;
		p[1].AddBuff(b);
		// The Rat King gets only plain attacks, and with the warrior under cover both of them go
		// to the cleric.
		Fight("MonsterRatKing").skills.Clear();
		Do("Panel-PlayerBattle Cover", "wait 2");
		// Both members start at 8 hp. The covered warrior takes nothing, and the cleric loses 1 to
		// each of the two attacks.
		Assert.Equal(8, p[0].hpTarget);
		Assert.Equal(8 - 2, p[1].hpTarget);
	}

	[Fact]
	public void AggroPicksTheTargetRespectsCoverAndDropsItWhenAllAreCovered ()
	{
		Character[] p = Party("Mage", "Warrior");
		Buff b = NewBuff(1);
		b.aggro = 1000;
		p[1].AddBuff(b);
		// The rat comes straight from the library and is not in battle; RandomAggro is called on
		// it directly.
		MonsterCharacter rat = (MonsterCharacter)GameLibrary.Instance.GetMonster("MonsterRat");
		// Chair 1 holds 1003 of 1004 aggro.
		Assert.Equal(1, rat.RandomAggro());
		// With the high-aggro member covered, chair 0 is the only one left to pick. Once both are
		// covered, cover is ignored and aggro decides again.
		p[1].underCover = true;
		Assert.Equal(0, rat.RandomAggro());
		p[0].underCover = true;
		Assert.Equal(1, rat.RandomAggro());
	}

	[Fact]
	public void CriticalDoublesDamageAndResistanceLowersIt ()
	{
		Character[] p = Party("Warrior", "Cleric");
		Buff b = NewBuff(1);
		b.critical = 1;
		p[0].AddBuff(b);
		// A critical chance of 1 makes every hit critical.
		p[0].AttackTarget(p[1], 0, "punch", DamageType.Physical);
		Assert.Equal(8 - 4, p[1].hpTarget); // attack 2, doubled
		b = NewBuff(1);
		b.resistPhysical = 0.5f;
		p[1].AddBuff(b);
		// The critical buff is still active, so the damage is 4, and a resistance of 0.5 halves it
		// to 2: hp goes from 4 to 2.
		p[0].AttackTarget(p[1], 0, "punch", DamageType.Physical);
		Assert.Equal(4 - 2, p[1].hpTarget);
	}

	[Fact]
	public void BuffGivesHpAndMpTicksEachTurnAndEndsClamped ()
	{
		Character boy = Party("Warrior")[0];
		Fight("MonsterRat");
		boy.mpTarget = 0;
		Buff b = NewBuff(2);
		b.hp = 5;
		b.mp = 3;
		b.recoverMana = 1;
		// Activate applies hp and mp at once: hp 8 + 5 = 13 and mp 0 + 3 = 3.
		b.Activate(boy, b.gameObject);
		Assert.Equal(13, boy.hpTarget);
		Assert.Equal(3, boy.mpTarget);
		Do("Panel-PlayerBattle Cover");
		MenuOpen();
		// After one turn, recoverMana adds 1: mp goes from 3 to 4.
		Assert.Equal(4, boy.mpTarget);
		Assert.Single(boy.buffs);
		Do("Panel-PlayerBattle Cover");
		MenuOpen();
		Assert.Empty(boy.buffs);
		// The second turn's tick makes mp 5, and the end of the 2-turn buff then takes back its 3
		// mp, leaving 2; hp falls back to the maximum of 8 or lower.
		Assert.Equal(2, boy.mpTarget);
		Assert.True(boy.hpTarget <= 8);
	}

	[Fact]
	public void SkillChanceGrowsEachTurnAndResetsAfterASkill ()
	{
		Character boy = Party("Warrior")[0];
		// Level 30 and full hp let the warrior survive 30 turns of rat attacks while doing nothing
		// but taking cover.
		boy.level = 30;
		boy.hpTarget = boy.maxHP;
		MonsterCharacter rat = Fight("MonsterRat");
		// Each skill the rat uses leaves a lasting buff on it.
		rat.skills[0].skillType = SkillType.SelfBuff;
		// A buff with a 99-turn timer never runs out during the loop, so the rat's buff count is
		// the number of skills it used.
		rat.skills[0].buff = NewBuff(99);
		for (int turns = 0; turns < 30; turns++) {
			MenuOpen();
			Do("Panel-PlayerBattle Cover");
		}
		// Certain by the fifth turn without one: at least 6; never reset: 26 or more.
		Assert.InRange(rat.buffs.Count, 6, 22);
	}
}

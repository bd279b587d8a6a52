/*
 * Covers experience and level-ups, the pending drops that settle counters, the daily bonus and the
 * rating prompt. Items added with a source entity wait as drops until DropReached settles them.
 */
using System;
using System.IO;
using Xunit;

public class ProgressTests {
	[Fact]
	public void ExpRaisesTheLevelWithItsBonusAndWindow() {
		Play.Free();
		// The exp is held back: the level stays 1 and the 25 is kept hidden.
		PlayerItems.AddItem("exp", 25, PlayerEntities.premade[0]);
		Assert.Equal(1, Player.instance.level);
		Assert.Equal(25, PlayerItems.expHid);
		// Settling the drop raises the level to 2, with a bonus of 20 coins and one ruby (500 →
		// 520, 20 → 21).
		Play.Send("DropReached -3 25 0");
		Assert.Equal(2, Player.instance.level);
		Assert.Equal(520, PlayerItems.itemCount("coin"));
		Assert.Equal(21, PlayerItems.itemCount("ruby"));
		Assert.True(GUID.levelUp.GetMember("isOpen").GetBool());
		Assert.Equal("Вы достигли уровня 2", Play.Text(GUID.levelUp, "txtText"));
		Assert.Contains("tr_apple", Shop.newNames);
		Assert.Equal("2", Play.Text(GUID.expBar, "txtLevel"));
		Assert.Equal("25/50", Play.Text(GUID.expBar, "txtExp"));
	}

	[Fact]
	public void DropReachedSettlesEachCounter() {
		Play.Free();
		PlayerItems.AddItem("coin", 30, PlayerEntities.premade[0]);
		PlayerItems.AddItem("ruby", 2, PlayerEntities.premade[0]);
		Assert.Equal("500", Play.Text(PlayerItems.money, "txtCoin"));
		// The coin display moves only when the drop lands, from 500 to 530.
		Play.Send("DropReached -2 30 0");
		Assert.Equal("530", Play.Text(PlayerItems.money, "txtCoin"));
		Assert.Equal("20", Play.Text(PlayerItems.money, "txtRuby"));
		Play.Send("DropReached -1 2 0");
		Assert.Equal("22", Play.Text(PlayerItems.money, "txtRuby"));
		// Kind 4 opens the storage bar.
		Play.Send("DropReached 4 1 0");
		Assert.True(GUID.storBar.GetMember("isOpen").GetBool());
	}

	[Fact]
	public void DailyBonusOnTheNextDayAndRowBrokenByAMissedDay() {
		string dir = Play.Free();
		// The day's bonus pays 50 coins once, and a second close adds nothing.
		Play.Send("BonusClose true");
		Assert.Equal(550, PlayerItems.itemCount("coin"));
		Play.Send("BonusClose true");
		Assert.Equal(550, PlayerItems.itemCount("coin"));

		// Days are counted as whole local days from DateTime ticks.
		long today = DateTime.Now.Ticks / TimeSpan.TicksPerDay;
		Player.lastDay = today - 1;
		Profile.instance.SaveNow(true, false);
		Play.Start(dir);
		// Coming back the next day starts the row at day 1 and pays 100 coins (550 → 650).
		Assert.Equal(1, Player.BonusDayNum);
		Assert.True(GUID.bonusMenu.GetMember("isOpen").GetBool());
		Play.Send("BonusClose true");
		Assert.Equal(650, PlayerItems.itemCount("coin"));

		Play.Start(dir);
		Assert.Null(Player.bonusVisuals);
		Player.lastDay = today - 2;
		// A missed day resets the row to 0.
		Player.checkNewDay();
		Assert.Equal(0, Player.BonusDayNum);
	}

	[Fact]
	public void RatingAskedFromLevelFiveUntilRated() {
		string dir = Play.Free();
		Player.instance.level = 5;
		Play.Send("online yes");
		// From level 5 and online, closing the level-up window asks for a rating; once rated, the
		// prompt does not return, even after a restart.
		Play.Send("LevelUpClose true");
		Assert.True(GUID.starMenu.GetMember("isOpen").GetBool());
		Play.Send("GoGoogle true");
		Assert.False(Player.needLike);
		Profile.instance.SaveNow(true, false);
		Play.Start(dir);
		Play.Send("online yes");
		Play.Send("LevelUpClose true");
		Assert.False(GUID.starMenu.GetMember("isOpen").GetBool());
	}
}

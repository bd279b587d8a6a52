/*
 * Checks friends, purchases, settings and push notifications, whose outside calls show up as text
 * on Console.Out. Printed captures that text for a single action so tests can assert on it.
 */
using System;
using System.IO;
using Xunit;

public class PhoneTests {
	static string Printed(Action act) {
		StringWriter w = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(w);
		// The finally block restores the old writer even if the action throws, so later output is
		// not swallowed.
		try { act(); }
		finally { Console.SetOut(old); }
		return w.ToString();
	}

	[Fact]
	public void FriendWorksInAFactoryAndCutsItsTime() {
		Play.Free();
		Entity bakery = Play.Find<Entity>("fc_bakery");
		bakery.action("bread");
		long left = bakery.currentTimer - Clocks.time;
		Play.Send("openUp " + bakery.ID);
		// A helping friend cuts the remaining time and is marked busy.
		Play.Send("callFriend false 101");
		Assert.Equal("101", bakery.worker);
		Assert.True(Friends.instance.friends["101"].busy);
		Assert.True(bakery.currentTimer - Clocks.time < left);
		Play.Run(0.2f);
		// A second call sends the friend away, and the time left returns to within two seconds of
		// where it was.
		Play.Send("callFriend false 101");
		Assert.Equal(string.Empty, bakery.worker);
		Assert.False(Friends.instance.friends["101"].busy);
		Assert.InRange(bakery.currentTimer - Clocks.time, left - 2, left);
		Play.Run(0.2f);
		// The third call leaves the remaining time at about 86 percent of the original.
		Play.Send("callFriend false 101");
		Assert.InRange(bakery.currentTimer - Clocks.time, left * 0.86f - 2, left * 0.86f + 1);
	}

	[Fact]
	public void FriendsListAndInvitesOfflineAndOnline() {
		Play.Free();
		Play.Send("callFriend true");
		Assert.Equal("Anna", GUID.friendMenu.GetMember("dataProvider").GetElement(0).GetMember("txtName").GetString());
		// Three friends are listed.
		Assert.Equal(3u, GUID.friendMenu.GetMember("dataProvider").GetArraySize());
		Play.Run(0.2f);
		Play.Send("callFriend false");
		// Offline, asking a friend opens the alert window.
		Assert.True(GUID.alertMenu.GetMember("isOpen").GetBool());
		Play.Send("online yes");
		Play.Run(0.2f);
		// Online, the login and the offer wall each print their result.
		Assert.Contains("facebook: login refused", Printed(() => Play.Send("callFriend false")));
		Assert.Contains("tapjoy: offer wall", Printed(() => Play.Send("TapTapJoy true")));
	}

	[Fact]
	public void PurchaseStaysUnpaid() {
		Play.Free();
		Play.Send("BankOpen false");
		// The bank's two tabs show different rewards in their first entry.
		Assert.Equal("10", Play.Text(GUID.bankMenu.GetMember("BankObject1"), "txtReward"));
		Play.Send("BankOpen true");
		Assert.Equal("500", Play.Text(GUID.bankMenu.GetMember("BankObject1"), "txtReward"));
		Play.Send("openOffer true");
		Scaleform.Value pack = GUID.specialMenu1.GetMember("specItem1");
		Assert.Equal("Скидка 50%", Play.Text(GUID.specialMenu1, "txtText"));
		Assert.Equal("55", Play.Text(pack, "txtReward"));
		Assert.Equal("4.99$", Play.Text(pack, "txtPrice"));
		Assert.Equal("2", pack.GetMember("dataProvider").GetElement(0).GetMember("txtCount").GetString());
		Play.Run(0.2f);
		// The purchase prints as unpaid, and the ruby count stays at 20.
		Assert.Contains("billing: purchase ruby_m: unpaid", Printed(() => Play.Send("BankBuy " + pack.GetMember("txtTag").GetString())));
		Assert.Equal(20, PlayerItems.itemCount("ruby"));
	}

	[Fact]
	public void LanguageAndSoundChangedAndKept() {
		string dir = Play.Free();
		// Language 2 is English, as the window titles show.
		Play.Send("changeLang 2");
		Assert.Equal("Settings", Play.Text(GUID.settingsMenu, "txtName"));
		Assert.Equal("Shop", Play.Text(Shop.visuals, "txtName"));
		Play.Send("turnSound false");
		// With sound off, playing a sound prints nothing.
		Assert.DoesNotContain("sound:", Printed(() => SoundControl.PlaySound("coin", true)));
		Assert.Equal("Level 3 needed", Language.GetValue("fc_addlvl", "3"));
		// A missing key comes back as the key itself.
		Assert.Equal("no_such_key", Language.GetValue("no_such_key"));
		Profile.instance.SaveNow(true, false);
		// After saving and restarting, English and the muted sound are kept.
		Play.Start(dir);
		Assert.Equal("en", Language.curLang);
		Assert.False(SoundControl.soundOn);
		Assert.Equal("Settings", Play.Text(GUID.settingsMenu, "txtName"));
	}

	[Fact]
	public void PushesScheduledFromTheFarmsTimers() {
		Play.Free();
		Play.Find<Entity>("fc_bakery").action("bread");
		string pushes = Printed(() => UnityEngine.Engine.Send("OnApplicationPause", true));
		// Pausing schedules a goods-ready push and a one-day reminder at 86400 seconds, and
		// resuming clears them.
		Assert.Contains("scheduleLocalNotification(Товары готовы, 1", pushes);
		Assert.Contains("scheduleLocalNotification(Ферма ждёт вас!, 86400)", pushes);
		Assert.Contains("clearLocalNotifications", Printed(() => UnityEngine.Engine.Send("OnApplicationPause", false)));
	}
}

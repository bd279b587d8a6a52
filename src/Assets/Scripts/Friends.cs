/*
 * Keeps the friends by id, loaded from the profile's "friends" part and saved back as a JSON
 * array. busy is not saved; Entity.init marks a friend busy again when an entity names them as
 * worker. Sorting helpers put the free friends first, then the higher levels.
 */
using System.Collections.Generic;

// the player's friends, kept in the save: those who play work in the factories, the others may be invited
public class Friends {
	/// <summary>
	/// The one shared instance; ResetStatics in the host recreates it through the type initializer.
	/// </summary>
	public static Friends instance = new Friends();
	public Dictionary<string, Friend> friends = new Dictionary<string, Friend>();
	public bool needResave = false;

	/// <summary>
	/// Clears the map first; a later record with the same id replaces an earlier one.
	/// </summary>
	public void unSerialize() {
		friends.Clear();
		foreach (JSONObject data in Profile.instance.part("friends").list) {
			Friend f = new Friend();
			f.FBid = data.GetField("id").str;
			f.Name = data.GetField("name").str;
			f.level = int.Parse(data.GetField("level").str);
			// Flags are saved as present-or-absent fields, so "plays" is read by presence alone.
			f.plays = data.HasField("plays");
			if (data.HasField("invite"))
				f.inviteState = (friendInviteState)System.Enum.Parse(typeof(friendInviteState), data.GetField("invite").str);
			friends[f.FBid] = f;
		}
	}

	public JSONObject serialize() {
		JSONObject res = new JSONObject(JSONObject.Type.ARRAY);
		foreach (Friend f in friends.Values) {
			JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
			data.AddField("id", f.FBid);
			data.AddField("name", f.Name);
			data.AddField("level", f.level.ToString());
			if (f.plays)
				data.AddField("plays", string.Empty);
			if (f.inviteState != friendInviteState.NONE)
				data.AddField("invite", f.inviteState.ToString());
			res.Add(data);
		}
		return res;
	}

	public List<Friend> realFriends() {
		List<Friend> res = new List<Friend>();
		foreach (Friend f in friends.Values)
			if (f.plays)
				res.Add(f);
		return res;
	}

	/// <summary>
	/// With notInvited set, only friends never invited are kept.
	/// </summary>
	public Friend[] notRealFriends(bool notInvited) {
		List<Friend> res = new List<Friend>();
		foreach (Friend f in friends.Values)
			if (!f.plays && (!notInvited || f.inviteState == friendInviteState.NONE))
				res.Add(f);
		return res.ToArray();
	}

	// invitations sent and saved are kept as made
	public void saveDoneHandler() {
		foreach (Friend f in friends.Values)
			if (f.inviteState == friendInviteState.SENT)
				f.inviteState = friendInviteState.INVITED;
		needResave = false;
	}

	/// <summary>
	/// Higher level first, then by name.
	/// </summary>
	public static int compByLvl(Friend x, Friend y) {
		if (x.level != y.level)
			return y.level.CompareTo(x.level);
		return string.Compare(x.Name, y.Name);
	}

	// the free ones first, then by level
	public static int compByWorks(Friend x, Friend y) {
		if (x.busy != y.busy)
			return x.busy ? 1 : -1;
		return compByLvl(x, y);
	}
}

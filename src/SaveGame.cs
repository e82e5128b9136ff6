/*
 * Persists game progress as one base64 string in PlayerPrefs. ByteSerializer appends fixed-width
 * values and length-prefixed UTF-8 strings to a byte list, then reads them back in the same order
 * from a snapshot. SaveGame is a lazily built singleton that holds item counts, event flags, zone
 * and gem state. It writes them through the serializer and restores them when constructed. Save
 * and LoadFromSaveData must list fields in the same order, because the format carries no field
 * names or version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ByteSerializer {
	private int marker;
	private byte[] read;
	/// <summary>
	/// Holds the written bytes. Reads use the separate snapshot in read, so values added after
	/// BeginRead are not seen until BeginRead is called again.
	/// </summary>
	private readonly List<byte> bytes = new List<byte>();

	public ByteSerializer() { }
	public ByteSerializer(byte[] bytes) {
		if (bytes == null) return;

		this.bytes.AddRange(bytes.ToArray());
	}

	public byte[] GetBytes() {
		return this.bytes.ToArray();
	}

	/// <summary>
	/// Must be called before any Get; marker then tracks the next unread byte.
	/// </summary>
	public void BeginRead() {
		this.read = this.bytes.ToArray();
		this.marker = 0;
	}

	public void Add(bool value) {
		this.bytes.Add((byte)(value ? 1 : 0));
	}
	public void Add(double value) {
		this.bytes.AddRange(BitConverter.GetBytes(value).ToArray());
	}
	public void Add(float value) {
		this.bytes.AddRange(BitConverter.GetBytes(value).ToArray());
	}
	/// <summary>
	/// BitConverter writes in the machine's byte order: 4 bytes for int, float and uint, 8 for long
	/// and double.
	/// </summary>
	public void Add(int value) {
		this.bytes.AddRange(BitConverter.GetBytes(value).ToArray());
	}
	public void Add(long value) {
		this.bytes.AddRange(BitConverter.GetBytes(value).ToArray());
	}
	public void Add(string value) {
		var b = System.Text.Encoding.UTF8.GetBytes(value);

		// The prefix is the UTF-8 byte count, not the character count. For example, "é" is written
		// as length 2 followed by two bytes.
		this.bytes.AddRange(BitConverter.GetBytes(b.Length).ToArray());
		this.bytes.AddRange(b.ToArray());
	}
	public void Add(uint value) {
		this.bytes.AddRange(BitConverter.GetBytes(value).ToArray());
	}

	public bool GetBoolean() {
		// Any byte other than 1 reads as false. Reading past the end throws from array indexing or
		// from BitConverter.
		var r = (this.read[this.marker] == 1);
		this.marker += 1;
		return r;
	}

	public double GetDouble() {
		var r = BitConverter.ToDouble(this.read, this.marker);
		this.marker += 8;
		return r;
	}
	public float GetFloat() {
		var r = BitConverter.ToSingle(this.read, this.marker);
		this.marker += 4;
		return r;
	}
	public int GetInt() {
		var r = BitConverter.ToInt32(this.read, this.marker);
		this.marker += 4;
		return r;
	}
	public long GetLong() {
		var r = BitConverter.ToInt64(this.read, this.marker);
		this.marker += 8;
		return r;
	}
	public string GetString() {
		var len = BitConverter.ToInt32(this.read, this.marker);
		this.marker += 4;
		var r = System.Text.Encoding.UTF8.GetString(this.read, this.marker, len);
		this.marker += len;
		return r;
	}
}

public class SaveGame {
	private long timestamp;
	// item name -> quantity
	private Dictionary<string, int> items;
	// event -> value
	private Dictionary<string, bool> events;

	public string zone;
	public string zoneEntrance;

	public int lastGem;

	private static SaveGame instance;
	/// <summary>
	/// If loading throws, every PlayerPrefs key is deleted, not only SaveData, and the defaults are
	/// loaded.
	/// </summary>
	private SaveGame() {
		try {
			Load();
		} catch (Exception xcp) {
			Debug.LogError(xcp.Message);
			PlayerPrefs.DeleteAll();
			Load();
		}
	}

	public int GetItem(string item) {
		int count;
		if (this.items.TryGetValue(item, out count)) {
			return count;
		}

		return 0;
	}

	public void SetItem(string item, int count) {
		this.items[item] = count;
	}

	public void IncItem(string item, int inc = 1) {
		this.SetItem(item, this.GetItem(item) + inc);
	}

	public void CheckSigils(string sigil) {
		// Acts only when the count is exactly 4. It adds a heart container and raises Steven's
		// maximum and current health by 4.
		if (this.GetItem(sigil) == 4) {
			this.IncItem(GM.ITEM_HEART_CONTAINER, 1);

			var s = (Steven)GM.C.Get(CharacterManager.Characters.Steven);
			s.maxHealth += 4;
			s.Health = s.Health + 4;
		}
	}

	public bool GetEvent(string eventId, bool defaultValue = false) {
		bool eventOccured;
		if (this.events.TryGetValue(eventId, out eventOccured)) {
			return eventOccured;
		}
		return defaultValue;
	}

	public void SetEvent(string eventId, bool eventOccured) {
		this.events[eventId] = eventOccured;
	}

	public bool CharacterUnlocked(CharacterManager.Characters charId) {
		// Characters and dialogs share the event table under prefixes; Connie's unlock is stored
		// as Character_Connie.
		return this.GetEvent("Character_" + charId, false);
	}

	public void UnlockCharacter(CharacterManager.Characters charId) {
		this.SetEvent("Character_" + charId, true);
	}

	public bool DialogPlayed(string dialogId) {
		return this.GetEvent("Dialog_" + dialogId, false);
	}

	public void MarkDialogPlayed(string dialogId) {
		this.SetEvent("Dialog_" + dialogId, true);
	}

	public static SaveGame Instance {
		get {
			if (instance == null) instance = new SaveGame();
			return instance;
		}
	}

	private bool Load() {
		var data = PlayerPrefs.GetString("SaveData", string.Empty);
		if (data != string.Empty) {
			if (!this.LoadFromSaveData(data)) return false;
		} else {
			// Defaults: health 100, no pals, costume 0, Steven and Connie unlocked, Zone_Barn set
			// and starting zone Barn.
			this.timestamp = 0;
			this.items = new Dictionary<string, int>();
			this.SetItem(GM.ITEM_STEVEN_HEALTH, 100);

			this.SetItem(GM.ITEM_PALS_COUNT, 0);

			this.SetItem(GM.ITEM_COSTUME_SELECT, 0);

			this.events = new Dictionary<string, bool>();
			this.UnlockCharacter(CharacterManager.Characters.Steven);
			this.UnlockCharacter(CharacterManager.Characters.Connie);
			this.SetEvent("Zone_Barn", true);
			this.zone = "Barn";
			this.zoneEntrance = string.Empty;
			this.lastGem = 0;
		}

		return true;
	}

	public void Reset() {
		PlayerPrefs.DeleteKey("SaveData");
		PlayerPrefs.Save();

		this.Load();

		// The key is already deleted at this point, so Load takes the defaults branch; nothing is
		// written until SaveToDisk.
		this.timestamp = DateTime.UtcNow.Ticks;
	}

	private bool LoadFromSaveData(string data) {
		var b = new ByteSerializer(Convert.FromBase64String(data));
		b.BeginRead();

		var timestamp = b.GetLong();
		// Data older than the timestamp already held is rejected with the fields left as they
		// were. On first load the held value is 0, so any non-negative stamp passes.
		if (timestamp < this.timestamp) return false;
		this.timestamp = timestamp;

		var numItems = b.GetInt();
		this.items = new Dictionary<string, int>(numItems);
		for (int i = 0; i < numItems; i++) {
			this.items[b.GetString()] = b.GetInt();
		}

		numItems = b.GetInt();
		this.events = new Dictionary<string, bool>(numItems);
		for (int i = 0; i < numItems; i++) {
			this.events[b.GetString()] = b.GetBoolean();
		}

		this.zone = b.GetString();
		this.zoneEntrance = b.GetString();
		this.lastGem = b.GetInt();


		// Health is set to 100 on every load, whatever was saved.
		this.SetItem(GM.ITEM_STEVEN_HEALTH, 100);

		return true;
	}

	public void SaveToDisk() {
		this.timestamp = DateTime.UtcNow.Ticks;

		// Save only stages the string in PlayerPrefs; PlayerPrefs.Save then writes it out.
		this.Save();

		PlayerPrefs.Save();
	}

	private void Save() {
		var b = new ByteSerializer();
		// Layout: long timestamp, item count with name/count pairs, event count with name/flag
		// pairs, then zone, zoneEntrance and lastGem.
		b.Add(this.timestamp);

		b.Add(this.items.Count);
		foreach (var kvp in this.items) {
			b.Add(kvp.Key);
			b.Add(kvp.Value);
		}

		b.Add(this.events.Count);
		foreach (var kvp in this.events) {
			b.Add(kvp.Key);
			b.Add(kvp.Value);
		}

		b.Add(this.zone);
		b.Add(this.zoneEntrance);
		b.Add(this.lastGem);

		var data = Convert.ToBase64String(b.GetBytes());

		PlayerPrefs.SetString("SaveData", data);
	}
}

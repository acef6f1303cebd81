using UnityEngine;

// The game's data files (the "sjis" table, maps, images, palettes), kept as TextAssets in Resources.
public static class sysFile {
	// Gives the bytes of the file and their count in len; a missing file gives null and 0.
	public static byte[] fread_buff(string name, out int len) {
		TextAsset file = Resources.Load(name) as TextAsset;
		if (file == null) {
			len = 0;
			return null;
		}
		byte[] buff = file.bytes;
		len = buff.Length;
		return buff;
	}
}

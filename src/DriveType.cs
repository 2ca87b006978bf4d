namespace Midafen.Tmd {
	/// <summary>
	/// Drive kinds with fixed numeric values running from zero to five.
	/// </summary>
	public enum DriveType {
		Remote = 0,
		Removable = 1,
		Fixed = 2,
		RamDisk = 3,
		CDRom = 4,
		UnkownType = 5
	}
}

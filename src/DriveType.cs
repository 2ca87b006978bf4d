/*
 * Drive kinds with explicit numeric codes; UnkownType, zero, is the enum's default value.
 */
namespace Midafen.Tmd {
	public enum DriveType {
		Remote = 3,
		Removable = 1,
		Fixed = 2,
		RamDisk = 5,
		CDRom = 4,
		UnkownType = 0
	}
}

/*
 * Enums for an IAP item's state, its kind and editor platform.
 */
namespace Stores.Core {
	public enum IapState {
		undef,
		available,
		purchased,
		hidden
	}

	public enum IapType {
		standard,
		bundle
	}

	public enum IapEditorPlatform {
		google
	}
}

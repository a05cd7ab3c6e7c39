/*
 * Delegate signatures: a text lookup by id and two bool notifications.
 */
namespace Stores.Util {
	public delegate string LocaDelegate(string _id);

	public delegate void IngameStoreLockFocusDelegate(bool _lock);

	public delegate void IngameStoreVisibilityDelegate(bool _visible);
}

/// <summary>
/// Signature of a handler that is given one bool, _online.
/// </summary>
public delegate void OnlineStateChangeDelegate(bool _online);

namespace DORNEVAN.Common.Async;

/// <summary>
/// Event handlers that are called synchronously with a typed sender.
/// </summary>
public delegate void SyncEventHandler<in TSender>(TSender sender);
public delegate void SyncEventHandler<in TSender, in TArgs>(TSender sender, TArgs args);
public delegate void SyncEventHandler<in TSender, in TArgs1, in TArgs2>(TSender sender, TArgs1 args1, TArgs2 args2);

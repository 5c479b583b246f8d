/*
 * Event handler delegates that return ValueTask so handlers can be awaited, with optional typed
 * sender and event arguments.
 */
namespace DORNEVAN.Common.Threading;

public delegate ValueTask AsyncEventHandler(object? sender, EventArgs args);
public delegate ValueTask AsyncEventHandler<in TEventArgs>(object? sender, TEventArgs args);

public delegate ValueTask AsyncTypedSenderEventHandler<in TSender>(TSender sender, EventArgs args);
public delegate ValueTask AsyncTypedSenderEventHandler<in TSender, in TEventArgs>(TSender sender, TEventArgs args);

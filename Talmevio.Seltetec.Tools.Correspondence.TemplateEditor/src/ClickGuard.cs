using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Microsoft.Office.Core;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
  /// <summary>
  /// Utility class for ensuring single-click semantics for toggle buttons.
  /// </summary>
  public static class ClickGuard
  {
    // Track currently executing handlers
    private static readonly ConcurrentDictionary<string, bool> activeGuards =
        new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Executes the handler only if no similar handler is currently running.
    /// </summary>
    /// <param name="ribbonControl">The ribbon control requesting the action.</param>
    /// <param name="handler">The async handler to execute if not blocked.</param>
    public static async Task GuardAsync(IRibbonControl ribbonControl, Func<Task> handler)
    {
      if (ribbonControl == null)
        throw new ArgumentNullException(nameof(ribbonControl));
      if (handler == null)
        throw new ArgumentNullException(nameof(handler));

      // The ribbon control ID is the guard key, compared without regard to case, so two controls
      // whose IDs differ only in case block each other.
      string controlId = ribbonControl.Id;

      // Check if this control already has an executing handler
      if (activeGuards.TryAdd(controlId, true))
      {
        // The key is removed in a continuation, so it is released even if the handler's task
        // faults or is canceled.
        await handler().ContinueWith(t => { activeGuards.TryRemove(controlId, out _); return t; }).Unwrap();
      }
    }

    /// <summary>
    /// Executes the handler only if no similar handler is currently running.
    /// </summary>
    /// <param name="owner">The object owning the handler.</param>
    /// <param name="handler">The async handler to execute if not blocked.</param>
    public static async Task GuardAsync(object owner, Func<Task> handler)
    {
      if (owner == null)
        throw new ArgumentNullException(nameof(owner));
      if (handler == null)
        throw new ArgumentNullException(nameof(handler));

      // Owners are keyed by hash code, so two different owners with equal hash codes block each
      // other while either is running.
      string id = $"{owner.GetHashCode()}";

      // Check if this owner already has an executing handler
      if (activeGuards.TryAdd(id, true))
      {
        // A click that arrives while this owner's handler is still running returns at once,
        // without queuing the handler.
        await handler().ContinueWith(t => { activeGuards.TryRemove(id, out _); return t; }).Unwrap();
      }
    }
  }
}

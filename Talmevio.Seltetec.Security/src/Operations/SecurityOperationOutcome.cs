namespace Talmevio.Seltetec.Security.Operations
{
  /// <summary>
  /// Captures the object of a security operation
  /// as well as the stamp impact to be applied
  /// via a security stamp service.
  /// </summary>
  /// <typeparam name="T"></typeparam>
  public class SecurityOperationOutcome<T> : SecurityOperationOutcome
  {
    /// <summary>
    /// The object of the operation.  This could
    /// be null if nothing is being returned from
    /// the operation.
    /// </summary>
    public T Result { get; set; }

    /// <summary>
    /// Leaves Impact with no user ids and an empty resource path, while ClearSecurityStamp still
    /// defaults to true.
    /// </summary>
    public SecurityOperationOutcome(T result)
    {
      Result = result;
    }

    public SecurityOperationOutcome(T result, int? seltetecUserId)
      : base(seltetecUserId)
    {
      Result = result;
    }
  }

  /// <summary>
  /// Indicates the item and the stamp impact that
  /// a security operation resulted in.
  /// </summary>
  public class SecurityOperationOutcome
  {
    public SecurityStampImpact Impact { get; set; } = new SecurityStampImpact();

    public SecurityOperationOutcome()
    {
    }

    public SecurityOperationOutcome(int? seltetecUserId)
    {
      // A null id adds nothing, so the impact list is left empty rather than holding a
      // placeholder.
      if (seltetecUserId.HasValue) Impact.SeltetecUserIds.Add(seltetecUserId.Value);
    }

    /// <summary>
    /// Records only the resource path. The user id list stays empty.
    /// </summary>
    public SecurityOperationOutcome(string resourcePath)
    {
      Impact.SecurableResource = resourcePath;
    }
  }
}

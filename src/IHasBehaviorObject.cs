  /// <summary>
  /// Exposes the behavior object associated with an implementing type.
  /// </summary>
  public interface IHasBehaviorObject
  {
    BehaviorObject Behavior { get; }
  }

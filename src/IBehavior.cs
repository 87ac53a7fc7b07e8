  /// <summary>
  /// Exposes the behavior object that serves as an implementing type's agent.
  /// </summary>
  public interface IBehavior
  {
    BehaviorObject Agent { get; }
  }

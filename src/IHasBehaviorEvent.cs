  /// <summary>
  /// Exposes the behavior event associated with an implementing type.
  /// </summary>
  public interface IHasBehaviorEvent
  {
    BehaviorEvent Behavior { get; }
  }

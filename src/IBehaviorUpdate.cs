/*
 * Defines an update step that takes elapsed time and returns a tree run status.
 */
using TreeSharpPlus;



  public interface IBehaviorUpdate
  {
    RunStatus BehaviorUpdate(float deltaTime);
  }

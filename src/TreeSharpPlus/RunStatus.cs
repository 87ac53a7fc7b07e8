/*
 * Defines the three outcomes a behavior tree node can report.
 */
namespace TreeSharpPlus
{
  public enum RunStatus
  {
    Success,
    Failure,
    Running
  }
}

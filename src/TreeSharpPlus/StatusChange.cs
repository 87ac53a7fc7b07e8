/*
 * Defines two change kinds, added and removed, with explicit numeric values.
 */
namespace TreeSharpPlus
{
  public enum StatusChange
  {
    Added = 0,
    Removed = 1
  }
}

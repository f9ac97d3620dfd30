namespace CALDEZO {
  public static partial class Logical {
    // bit based AND or bit tag matching
    public static bool HasFlag(int lhs, int rhs) => (lhs & rhs) != 0;
  }
}

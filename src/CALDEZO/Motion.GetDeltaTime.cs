namespace CALDEZO {
  public static partial class Motion {
    /// <summary>
    /// Supplies a tween's time step, e.g. () => Time.deltaTime.
    /// </summary>
    public delegate float GetDeltaTime();
  }
}

/// <summary>
/// How the shark target behaves: the first matches get the tutorial target, later ones free play.
/// </summary>
public enum SharkScenario
{
    Tutorial,
    Freeplay,
    DesignerTest,
    NormalPlay
}

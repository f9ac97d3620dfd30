/// <summary>
/// The screen shapes the art is made for. The names are appended to resource paths, so they match the
/// asset names' postfixes.
/// </summary>
public enum AspectRatio
{
	_4x3,
	_16x9,
	_19_5x9
}

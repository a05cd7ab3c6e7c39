/// <summary>
/// The font a text uses; FontManager.GetFont hands out one font per type.
/// </summary>
public enum FontType
{
	standard,
	bold,
	counter
}

/// <summary>
/// Display object whose color palette can be both read and replaced.
/// </summary>
public interface IColorDisplay
{
    ColorPalette Palette { get; set; }
}

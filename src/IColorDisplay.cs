public interface IColorDisplay
{
    ColorPalette ColorSource { get; set; }
}

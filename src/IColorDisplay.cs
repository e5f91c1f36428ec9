// A part of a player's highway or HUD drawn in the colours of the colour profile (BasePlayer hands it out).
public interface IColorDisplay
{
    ColorPalette ColorSource { get; set; }
}

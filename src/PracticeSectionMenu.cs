/*
 * Picks a practice range of chart sections in two selections. The first sets the start section,
 * and a second selection at or after it starts the song from that section for the span chosen.
 */
using UnityEngine;

public class PracticeSectionMenu : BaseMenu
{
    public GameManager Game;

    private int startSection = -1;

    private int openedFrame;

    protected override void OnEnable()
    {
        menuStrings = Game.Chart.Sections.ConvertAll(section => section.Name).ToArray();
        startSection = -1;
        openedFrame = Time.frameCount;
        base.OnEnable();
    }

    protected override void Update()
    {
        // Ignores the frame on which the menu was enabled, so input from that frame cannot make a
        // selection.
        if (Time.frameCount != openedFrame)
        {
            base.Update();
        }
    }

    public override void HandleMenuSelection()
    {
        if (startSection < 0)
        {
            startSection = selectedIndex;
        }
        else if (selectedIndex >= startSection)
        {
            Game.practiceStartTick = Game.practiceEndTick = 0u;
            // Example: start 2 and selection 5 call StartSongAt(2, 3, true).
            Game.StartSongAt(startSection, selectedIndex - startSection, true);
        }
    }

    public override void OnResumeSelected()
    {
        startSection = -1;
    }
}

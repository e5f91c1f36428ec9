using UnityEngine;

// The practice overlay: the chart's sections as a list. Green chooses the first section to practice, then the last, and the
// run starts over that range (any A/B points are dropped); red goes back to choosing the first.
public class PracticeSectionMenu : BaseMenu
{
    public GameManager Game;

    // The first section chosen, or -1 while it is being chosen.
    private int startSection = -1;

    // The press that opened the menu is not taken as a choice.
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
            Game.StartSongAt(startSection, selectedIndex - startSection, true);
        }
    }

    public override void OnResumeSelected()
    {
        startSection = -1;
    }
}

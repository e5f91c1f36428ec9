/// <summary>
/// Base for the per-state modules that IChannel switches between. Each module owns an EventManager,
/// registers its handlers once on Attach and receives event codes through Dispatch. Its lifecycle
/// hooks do nothing by default.
/// </summary>
public abstract class GameplayModule
{
    protected EventManager EventManager { get; } = new EventManager();

    protected abstract ClientContext Context { get; }

    internal void Attach()
    {
        RegisterHandlers();
    }

    internal void Dispatch(EventCode code)
    {
        EventManager.Invoke(code);
    }

    protected virtual void RegisterHandlers()
    {
    }

    public virtual void Enter()
    {
    }

    public virtual void Load()
    {
    }

    public virtual void Refresh()
    {
    }

    /// <summary>
    /// An override that skips base.Tick also stops Refresh from running on each tick.
    /// </summary>
    public virtual void Tick()
    {
        Refresh();
    }

    public virtual void ResetState()
    {
    }

    public virtual void OnPlayerLeft(int playerIndex)
    {
    }

    public virtual void OnPlayerReady(PlayerStatusMessage message)
    {
    }

    public virtual void OnSceneEventReceived(PlayerStatusMessage message)
    {
    }

    /// <summary>
    /// Returning false tells IChannel.TryEnterState that the command went unhandled.
    /// </summary>
    public virtual bool HandleButton(GameCommand command)
    {
        return false;
    }

    public virtual bool HandleCommand(GameCommand command)
    {
        return false;
    }

    public virtual void HideScoreSlot(int playerIndex)
    {
    }

    public virtual void ShowPauseMenu()
    {
    }
}

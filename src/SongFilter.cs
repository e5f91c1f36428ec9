/*
 * Pairs a display name with a predicate that decides whether a SongEntry passes, plus a privately
 * stored flag.
 */
using System;

public class SongFilter
{

    public string DisplayName { get; private set; }
    public Func<SongEntry, bool> Predicate { get; private set; }
    private bool multi;

    public SongFilter(Func<SongEntry, bool> _validator, string _name, bool _multi)
    {
        Predicate = _validator;
        DisplayName = _name;
        multi = _multi;
    }


}

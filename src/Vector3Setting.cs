/*
 * Keeps a Vector3 setting as three INI keys, the id plus "_x", "_y" and "_z", and registers itself
 * with Settings under a section when constructed. WriteIni and ReadIni both record the current
 * vector as the last saved one, and IsDirty compares against that record. ReadIni also writes any
 * missing key back with its default component.
 */
using StrikeCore;
using UnityEngine;

public class Vector3Setting : StrikeCore.IGameSetting
{
    string id;

    Vector3 value;
    Vector3 defaultValue;

    Vector3 lastSaved;

    /// <summary>
    /// Uses exact Equals, and lastSaved starts as the zero vector, so a setting with a non-zero
    /// default reports dirty until it is first read or written.
    /// </summary>
    public bool IsDirty => !lastSaved.Equals(value);
    [System.Runtime.CompilerServices.SpecialName]
    public void SetCurrentValue(Vector3 setting)
    {
        value = setting;
    }

    public void Reset()
    {
        Value = defaultValue;
    }

    /// <summary>
    /// Unity's Vector3 == tolerates tiny differences, unlike the exact check in IsDirty.
    /// </summary>
    public bool IsDefault => Value == defaultValue;

    public Vector3 Value { get => value; set => this.value = value; }

    public void WriteIni(INIParser parser, string Index)
    {
        parser.WriteValue(Index, id + "_x", value.x);
        parser.WriteValue(Index, id + "_y", value.y);
        parser.WriteValue(Index, id + "_z", value.z);

        lastSaved = value;
    }

    public bool ReadIni(INIParser parser, string Index)
    {
        // Each component falls back separately to the matching default component when its key is
        // absent.
        var x = (float)parser.ReadValue(Index, id + "_x", defaultValue.x);
        var y = (float)parser.ReadValue(Index, id + "_y", defaultValue.y);
        var z = (float)parser.ReadValue(Index, id + "_z", defaultValue.z);

        Value = new Vector3(x, y, z);

        // Recorded before missing keys are written back, so a freshly loaded value is not dirty.
        lastSaved = value;


        // Only absent keys are written, so stored values are left alone. The method returns true
        // in every case.
        if (!parser.IsKeyExists(Index, id + "_x"))
        {
            parser.WriteValue(Index, id + "_x", defaultValue.x);
        }
        if (!parser.IsKeyExists(Index, id + "_y"))
        {
            parser.WriteValue(Index, id + "_y", defaultValue.y);
        }
        if (!parser.IsKeyExists(Index, id + "_z"))
        {
            parser.WriteValue(Index, id + "_z", defaultValue.z);
        }
        return true;
    }

    public Vector3Setting(SectionKey sectionID, string id, Vector3 defaultvalue)
    {
        this.id = id;
        this.defaultValue = defaultvalue;
        this.value = defaultvalue;

        Settings.RegisterSetting(sectionID, this);
    }
}

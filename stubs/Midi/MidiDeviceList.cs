// Stand-in for the OS MIDI input API's device list: the named input devices plugged in, which the host or a test plugs
// and unplugs, and the short messages they send.
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MidiDeviceList : IDisposable
{
    public enum MidiDeviceMode
    {
        Default
    }

    internal static readonly List<string> devices = new List<string>();

    static MidiDeviceList()
    {
        Engine.AfterReset += () =>
        {
            devices.Clear();
            SourceSubscription.open.Clear();
        };
    }

    public MidiDeviceList(MidiDeviceMode mode)
    {
    }

    // Set by the host or a test: a device is plugged in, at the end of the list or at the index given.
    public static void Plug(string name, int index = -1)
    {
        devices.Insert(index < 0 ? devices.Count : index, name);
    }

    // Set by the host or a test: a device is pulled out; its open subscriptions get nothing more.
    public static void Unplug(string name)
    {
        devices.Remove(name);
        SourceSubscription.open.RemoveAll(s => s.DeviceName == name);
    }

    // Set by the host or a test: a short message from the device to each subscription open on it, stamped with the
    // engine's clock in microseconds.
    public static void Send(string name, byte status, byte data1, byte data2)
    {
        foreach (SourceSubscription subscription in SourceSubscription.open.ToArray())
        {
            if (subscription.DeviceName == name)
            {
                subscription.DataEventDelegate?.Invoke(name, Time.realtimeSinceStartup * 1000000d, status, data1, data2);
            }
        }
    }

    // "" when there is no device at the index.
    public string GetMIDIDeviceNameAt(int index)
    {
        return index >= 0 && index < devices.Count ? devices[index] : "";
    }

    public int GetDeviceCount()
    {
        return devices.Count;
    }

    // The list holds nothing of the OS's here.
    public void Dispose()
    {
    }
}

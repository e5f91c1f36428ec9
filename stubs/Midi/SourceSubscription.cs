// Stand-in for an open MIDI input port of the OS MIDI input API: it hands each short message of its device (device name,
// timestamp in microseconds, status, data1, data2) to DataEventDelegate until it is disposed or the device is unplugged.
using System;
using System.Collections.Generic;

public sealed class SourceSubscription : IDisposable
{
    internal static readonly List<SourceSubscription> open = new List<SourceSubscription>();

    public Action<string, double, byte, byte, byte> DataEventDelegate;

    public string DeviceName { get; }

    // Opens the device at the index in the device list.
    public SourceSubscription(int deviceIndex)
    {
        if (deviceIndex < 0 || deviceIndex >= MidiDeviceList.devices.Count)
        {
            throw new ArgumentOutOfRangeException(nameof(deviceIndex), "No MIDI input device " + deviceIndex);
        }
        DeviceName = MidiDeviceList.devices[deviceIndex];
        open.Add(this);
    }

    // Hands the port a fresh input buffer; the stand-in's never runs out.
    public void ReAdd()
    {
    }

    public void Dispose()
    {
        open.Remove(this);
    }
}

// Stand-ins for the BASS callback types: STREAMPROC (a user stream asks for data) and SYNCPROC (a sync fires).
using System;

// Writes up to length bytes at buffer; returns the bytes written, with 0x80000000 added at the end of the stream.
public delegate int StreamProc(int handle, IntPtr buffer, int length, IntPtr user);

public delegate void SyncProc(int handle, int channel, int data, IntPtr user);

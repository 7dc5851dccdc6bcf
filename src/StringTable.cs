/*
 * Resolves string ids to text through a concurrent cache. On type initialization it also inspects
 * the call stack that triggered it: the static constructor finds the calling frame, sets
 * FrameFlags by that frame's declaring type and adds a value derived from the case to checksum.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Linq.Expressions;
using System.Collections.Concurrent;


internal static partial class StringTable
{
    /// <summary>
    /// Keeps a source stream and a four-byte buffer, and has no methods.
    /// </summary>
    private sealed class StreamReaderBuffer
    {
        private Stream stream;

        private byte[] buffer;

        public StreamReaderBuffer(Stream source)
        {
            stream = source;
            this.buffer = new byte[4];
        }
    }

    private static byte[] data;
    private static int dataLength;
    private static FrameFlags flags;
    private static short marker;
    private static int position;
    private static byte[] key;
    private static StreamReaderBuffer reader;
    private static ConcurrentDictionary<int, String> cache;
    private static int checksum;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringTable()
    {
        int value;
        int baseValue = -560834517;
        int delta = -297339031 - baseValue;
        StringTable.cache = new System.Collections.Concurrent.ConcurrentDictionary<int, String>();
        int skip = 2;
        // Takes a trace that skips two frames and reads its frame at index 0. If that frame does
        // not exist, a full trace is taken and frame 1 is read, which skips the constructor
        // itself.
        StackTrace trace = new StackTrace(skip, false);
        skip -= 2;
        StackFrame frame = trace.GetFrame(skip);
        // frameIndex tracks whichever trace is in use, so the later bti check looks at the same
        // frame.
        int frameIndex = skip;
        if (frame == null)
        {
            trace = new StackTrace();
            frameIndex = 1;
            frame = trace.GetFrame(frameIndex);
        }
        value = ~-~-(-~~-~(baseValue ^ 994924409 ^ delta)) ^ -~-~~-(-~~(-16864588 + baseValue + delta));
        MethodBase method = frame != null ? frame.GetMethod() : null;
        if (frame != null)
            value ^= ~-(-~~-~-~-~((baseValue ^ 577292049) - delta));
        Type type = method != null ? method.DeclaringType : null;

        // There are three cases. A frame declared in RuntimeMethodHandle sets Reflection. A frame
        // with no declaring type sets Trusted if bti finds a method at that frame and Unverified
        // otherwise. Any other type sets Trusted. Each case XORs its own constant into value.
        if (type == typeof(System.RuntimeMethodHandle))
        {
            StringTable.flags |= FrameFlags.Reflection;
            value ^= (824329198 + baseValue ^ delta) + skip;
        }
        else if (type == null)
        {
            if (bti(trace, frameIndex))
            {
                StringTable.flags |= FrameFlags.Trusted;
                value ^= -~-~-~~-~((-786032272 ^ baseValue) - delta) - skip;
            }
            else
            {
                StringTable.flags = FrameFlags.Unverified | StringTable.flags;
                value ^= ~-~-(-~-~~-~(-824367051 - baseValue + delta));
            }
        }
        else
        {
            StringTable.flags = FrameFlags.Trusted | StringTable.flags;
            value ^= -~-~~-(-~~(824305968 + baseValue - delta)) - skip;
        }
        // checksum starts at zero, so after initialization it holds just this one value.
        StringTable.checksum += value;
    }

    /// <summary>
    /// Looks up the string of an id. The encrypted table is not part of this source, so the id's
    /// own invariant decimal text stands for it; each id is cached once.
    /// </summary>
    internal static string Get(int id)
    {
        // Under contention GetOrAdd may run the factory more than once, but only one string is
        // stored per id.
        return StringTable.cache.GetOrAdd(id, key => key.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// This overload forwards to Get; the other bti overload inspects stack frames.
    /// </summary>
    internal static string bti(int id)
    {
        return Get(id);
    }

    /// <summary>
    /// Tells whether the frame at the index holds a method, which the static constructor takes as a
    /// trusted caller.
    /// </summary>
    private static bool bti(StackTrace trace, int frameIndex)
    {
        StackFrame frame = trace.GetFrame(frameIndex);
        return frame != null && frame.GetMethod() != null;
    }
}

/// <summary>
/// The bits can combine, and the static constructor adds one of them to the default of none.
/// </summary>
[Flags]
internal enum FrameFlags
{
    Reflection = 1,
    Trusted = 2,
    Unverified = 4
}

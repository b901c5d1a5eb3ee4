// Stand-in for the Vibration plugin (Android): no device here, so every call does nothing.
public static class Vibration
{
    public static void Initialize() { }
    public static void Cancel() { }
    public static void CreateOneShot(long milliseconds) { }
    public static void CreateOneShot(long milliseconds, int amplitude) { }
    public static void CreateWaveform(long[] timings, int repeat) { }
    public static void CreateWaveform(long[] timings, int[] amplitudes, int repeat) { }
}

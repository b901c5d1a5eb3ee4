/*
 * Runs device vibrations after a delay. Each public method starts a coroutine on this component
 * that waits the given seconds and then makes one Vibration call. A static reference to the
 * instance whose Awake ran last lets other code reach it.
 */
using System.Collections;
using UnityEngine;

public class EffectManager : MonoBehaviour
{
    public static EffectManager effectManager;

    void Awake()
    {
        // A second instance overwrites this reference, and the reference is only set once Awake
        // has run.
        effectManager = this;
    }

    void Start()
    {
        Vibration.Initialize();
    }

    public void VibrationWithDelay(long milliseconds, float timer)
    {
        StartCoroutine(VibrateDelay(milliseconds, timer));
    }

    public void VibrationAmplitudeWithDelay(long milliseconds, float timer, int amplitude)
    {
        // The arguments are reordered here so that the int amplitude picks the three-argument
        // VibrateDelay overload.
        StartCoroutine(VibrateDelay(milliseconds, amplitude, timer));
    }

    public void WaveVibrationWithDelay(long[] timings, int repeat, float timer)
    {
        StartCoroutine(VibrateDelay(timings, repeat, timer));
    }

    public void WaveVibrationAmplitudeWithDelay(long[] timings, int[] amplitude, int repeat, float timer)
    {
        StartCoroutine(VibrateDelay(timings, amplitude, repeat, timer));
    }

    public void VibrationCancel()
    {
        // Coroutines that are still waiting are not stopped here, so a vibration scheduled earlier
        // still starts when its wait ends.
        Vibration.Cancel();
    }


    IEnumerator VibrateDelay(long milliseconds, float timer)
    {
        // WaitForSeconds counts scaled time, so a time scale of zero holds the vibration back.
        yield return new WaitForSeconds(timer);

        Vibration.CreateOneShot(milliseconds);
    }

    IEnumerator VibrateDelay(long milliseconds, int amplitude, float timer)
    {
        yield return new WaitForSeconds(timer);

        Vibration.CreateOneShot(milliseconds, amplitude);
    }


    IEnumerator VibrateDelay(long[] timings, int repeat, float timer)
    {
        yield return new WaitForSeconds(timer);

        Vibration.CreateWaveform(timings, repeat);
    }

    IEnumerator VibrateDelay(long[] timings, int[] amplitude, int repeat, float timer)
    {
        yield return new WaitForSeconds(timer);

        Vibration.CreateWaveform(timings, amplitude, repeat);
    }
}

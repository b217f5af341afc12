/*
 * Records frame timing from Awake until StopMeasurement is called. A coroutine resumes at the end
 * of each frame and takes the frame time from DateTime ticks (10,000,000 per second). It sorts
 * each frame into six buckets that are multiples of 1/30 s and tracks the longest single frame. It
 * also tracks the slowest run of 30 consecutive frames. StopMeasurement ends the loop, which then
 * destroys the object, and returns the statistics together with device and server details. Only
 * the first instance becomes Instance and starts the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using online.common.services.photon;
using UnityEngine;

public class FPSMeasurement : MonoBehaviour
{

    public static FPSMeasurement Instance = null;

    private UnityEngine.WaitForEndOfFrame waiter = new UnityEngine.WaitForEndOfFrame();

    /// <summary>
    /// Bucket i counts frames up to about (i + 1)/30 s; the last one also takes every longer frame.
    /// </summary>
    private int[] frameTimeBuckets = new int[6];

    /// <summary>
    /// Ring buffer of the tick stamps of the last 30 frames, used to measure the slowest 30-frame
    /// stretch.
    /// </summary>
    private long[] pastFramesCircular = new long[
            30
            ];
    private int circularOffset = 0;
    private int circularTotalCount = 0;
    private long longestWindowedFrameTime = 0;

    private long firstFrameTick = 0;
    private long longestFrame = 0;
    private int currentFrame = 0;

    private long lastFrameTick = 0;

    private bool running = true;

    /// <summary>
    /// 10,000,000 / 30 = 333,333 ticks, about 33.3 ms, one frame at 30 fps; the rounding margin is
    /// a tenth of that, 33,333 ticks.
    /// </summary>
    private const long maxFpsFrameTime = 10000000 / 30;
    private const long roundingEpsilon = maxFpsFrameTime / 10;

    public void Awake()
    {
        if (Instance == null) {
            Instance = this;

            for (int i = 0; i < frameTimeBuckets.Length; i++) {
                frameTimeBuckets[i] = 0;
            }

            StartCoroutine(Runner());
        }
    }

    public void OnDestroy()
    {
        Instance = null;
    }

    private IEnumerator Runner()
    {
        while (running) {
            // The first pass only records the start tick; no frame time exists yet to sort.
            if (currentFrame == 0) {
                lastFrameTick = System.DateTime.Now.Ticks;
                firstFrameTick = lastFrameTick;
            } else {
                long tick = System.DateTime.Now.Ticks;
                long thisFrameTime = tick - lastFrameTick;
                lastFrameTick = tick;

                long bucketMaxFrameTime = maxFpsFrameTime;
                bool placed = false;
                for (int i = 0; i < frameTimeBuckets.Length; i++) {
                    long diff = thisFrameTime - bucketMaxFrameTime;
                    if (diff < 0) {
                        diff = -diff;
                    }
                    // A frame lands in the first bucket whose limit it is under or within the
                    // margin of. A 36 ms frame (360,000 ticks) is 26,667 over 333,333, inside the
                    // margin, so it counts in bucket 0. A 40 ms frame (400,000) misses by 66,667
                    // and goes under the next limit, 666,666, so it counts in bucket 1.
                    if (diff < roundingEpsilon || thisFrameTime < bucketMaxFrameTime) {
                        frameTimeBuckets[i]++;
                        placed = true;
                        break;
                    }
                    bucketMaxFrameTime += maxFpsFrameTime;
                }

                // Frames longer than six limits, about 200 ms, fall through every check and are
                // counted in the last bucket.
                if (!placed) {
                    frameTimeBuckets[frameTimeBuckets.Length - 1]++;
                }

                if (thisFrameTime > longestFrame) {
                    longestFrame = thisFrameTime;
                }

                // The slot about to be overwritten holds the stamp from 30 frames ago.
                long pastTick = pastFramesCircular[circularOffset];
                pastFramesCircular[circularOffset] = tick;
                circularTotalCount++;
                circularOffset = (circularOffset + 1) % pastFramesCircular.Length;

                // The old stamp is only real after every slot has been written once. The 31st
                // write is the first to read a stamp from an earlier frame, so the difference is
                // the time taken by the last 30 frames.
                if (circularTotalCount > pastFramesCircular.Length) {
                    long windowFrameTime = tick - pastTick;
                    if (windowFrameTime > longestWindowedFrameTime) {
                        longestWindowedFrameTime = windowFrameTime;
                    }
                }
            }

            currentFrame++;

            yield return waiter;
        }

        // Reached on the resume after StopMeasurement clears running, so the object is destroyed
        // one frame later.
        Object.Destroy(gameObject);
    }

    public class Measurement
    {
        public string deviceName;
        public string gpuName;
        public int questId;
        public string serverCL;
        public string deviceQualitySetting;

        public float avgFPS;

        public float lowestAvgFPS;
        public float longestFrame;

        public int bucket0;
        public int bucket1;
        public int bucket2;
        public int bucket3;
        public int bucket4;
        public int bucket5;

        public override string ToString()
        {
            // Joins every field in a fixed order, each after a label string that
            // StopAllConnections returns for a numeric key.
            return AuthenticatePhotonClientResponse.StopAllConnections("", 8169) + deviceName + AuthenticatePhotonClientResponse.StopAllConnections("", 5244) + gpuName + AuthenticatePhotonClientResponse.StopAllConnections("", 7043) + questId + AuthenticatePhotonClientResponse.StopAllConnections("", 5005) + deviceQualitySetting + AuthenticatePhotonClientResponse.StopAllConnections("", 8704) + serverCL + AuthenticatePhotonClientResponse.StopAllConnections("", 6225) + avgFPS + AuthenticatePhotonClientResponse.StopAllConnections("", 6862) + lowestAvgFPS + AuthenticatePhotonClientResponse.StopAllConnections("", 8211) + longestFrame + AuthenticatePhotonClientResponse.StopAllConnections("", 7938) + bucket0 + AuthenticatePhotonClientResponse.StopAllConnections("", 5527) + bucket1 + AuthenticatePhotonClientResponse.StopAllConnections("", 7935) + bucket2 + AuthenticatePhotonClientResponse.StopAllConnections("", 8644) + bucket3 + AuthenticatePhotonClientResponse.StopAllConnections("", 8283) + bucket4 + AuthenticatePhotonClientResponse.StopAllConnections("", 9402) + bucket5;
        }
    }

    public Measurement StopMeasurement()
    {
        running = false;

        Measurement measurement = new Measurement();

        // Frames counted divided by seconds elapsed; 300 frames over 50,000,000 ticks (5 s) give
        // 60. The count includes the first pass, which had no frame time.
        measurement.avgFPS = ((float)(10 * 1000 * 1000) * currentFrame) / (lastFrameTick - firstFrameTick);

        measurement.bucket0 = frameTimeBuckets[0];
        measurement.bucket1 = frameTimeBuckets[1];
        measurement.bucket2 = frameTimeBuckets[2];
        measurement.bucket3 = frameTimeBuckets[3];
        measurement.bucket4 = frameTimeBuckets[4];
        measurement.bucket5 = frameTimeBuckets[5];

        // 10,000,000 ticks per second
        if (circularTotalCount > pastFramesCircular.Length) {
            // 30 frames over the longest 30-frame window gives the lowest windowed rate; a
            // 6,000,000 tick window is 0.6 s and gives 50. Dividing ticks by 10,000 gives
            // milliseconds, so 500,000 ticks is 50 ms.
            measurement.lowestAvgFPS = ((pastFramesCircular.Length * (float)(10 * 1000 * 1000)) / longestWindowedFrameTime);
            measurement.longestFrame = ((1.0f * longestFrame) / (10 * 1000));
        } else {
            // -1 marks that fewer than 31 frames were timed, so neither windowed value exists.
            measurement.lowestAvgFPS = -1;
            measurement.longestFrame = -1;
        }
        measurement.deviceName = SystemInfo.deviceModel;
        measurement.gpuName = SystemInfo.graphicsDeviceName;
        measurement.deviceQualitySetting = TalviNia.DeviceQualityManager.Instance.currentDeviceStats.name;

        // Uses the server build number from the health check when an account manager exists and a
        // health check is present; otherwise it falls back to a label string.
        measurement.serverCL = (GameAccountManager.Exists && BlackcombOnlineManager.Instance.HealthcheckClient.HealthCheck != null) ? BlackcombOnlineManager.Instance.HealthcheckClient.HealthCheck.serverBuildNumber.ToString() : AuthenticatePhotonClientResponse.StopAllConnections("", 7428);

        return measurement;
    }
}

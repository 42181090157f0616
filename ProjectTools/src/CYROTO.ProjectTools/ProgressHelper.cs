/*
 * Turns byte counts from one or more transfers into a running percentage. Each call adds the bytes
 * gained since the previous call, times a per-byte percent, and reports the total. A call at the
 * full size resets the baseline for the next transfer.
 */
using System;

namespace CYROTO.ProjectTools
{
    public class ProgressHelper
    {
        public IProgress<float> Progress;
        public float? BytesDone = 0;
        public float? PercentForOneByte;
        public float? previousCount = 0;
        public float? sum = 0;

        public ProgressHelper(IProgress<float> progress, float? percentForOneByte)
        {
            Progress = progress;
            PercentForOneByte = percentForOneByte;
        }

        public void ReportProcess(long actualProgressBytes, long? wholeByteSize)
        {
            // Once the total passes 100, further calls report nothing.
            if (BytesDone > 100)
                return;

            // Previous 400 and current 1000 give 600 new bytes. At 0.01 per byte, that adds 6 to
            // the total.
            float actualByteCount = (float)(actualProgressBytes - previousCount);

            BytesDone += (float)(actualByteCount * PercentForOneByte);

            Progress.Report((float)BytesDone);
            if (actualProgressBytes == wholeByteSize)
            {
                previousCount = 0;
                sum += (float)wholeByteSize;
            }
            else
                previousCount = actualProgressBytes;
        }
    }
}
